/*
 * When any listed message fires, creates every configured effect through FXManager and places each
 * one at this object's position plus that effect's offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXSpawner : MonoBehaviour {
    public List<FXManager.FXParameters> m_fx;
    public List<Message> m_spawnMessage;

    void Start() {
        // Every message registers the same spawn handler, and OnDestroy unregisters each of them.
        foreach (Message msg in m_spawnMessage) {
            msg.register(spawn);
        }
    }

    void OnDestroy() {
        foreach (Message msg in m_spawnMessage) {
            msg.unregister();
        }
    }

    void spawn() {
        foreach (FXManager.FXParameters fx in m_fx) {
            GameObject fxObj = FXManager.getInstance().createFX(fx);
            fxObj.transform.position = transform.position + fx.offset;
        }
    }

    /// <summary>
    /// A translucent red sphere marks the spawn point in the editor.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawSphere(transform.position, 0.1f);
    }
}
