/*
 * Registers each collectible object by ID in a static table so setActive can show or hide it by
 * ID. At start it hides itself if TicTacManager already records its fragment as picked up. On
 * contact with the TicTac object it records the pickup, plays an optional sound and hides itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Collectible : MonoBehaviour {
    public int m_ID = 0;
    public GameObject m_pickupSound;
    private static Dictionary<int, GameObject> ms_collectibles = new Dictionary<int, GameObject>();

    public static void setActive(int ID, bool active) {
        if (ms_collectibles.ContainsKey(ID)) {
            // Unknown IDs are ignored.
            ms_collectibles[ID].SetActive(active);
        }
    }

    void Start() {
        // Dictionary.Add throws on a duplicate key, so IDs must be unique among the collectibles
        // loaded at the same time.
        ms_collectibles.Add(m_ID, gameObject);

        if (TicTacManager.getInstance().hasPickedUpEmitterFragment(m_ID)) {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject == TicTacManager.getInstance().gameObject) {
            TicTacManager.getInstance().pickUpEmitterFragment(m_ID);
            if (m_pickupSound != null) {
                SoundManager.getInstance().createSound(m_pickupSound, gameObject.transform.position, null);
            }
            // The object is deactivated rather than destroyed, so its table entry remains and
            // setActive can show it again.
            gameObject.SetActive(false);
        }
    }

    void OnDestroy() {
        // Removes the entry by ID when the object is destroyed.
        ms_collectibles.Remove(m_ID);
    }
}
