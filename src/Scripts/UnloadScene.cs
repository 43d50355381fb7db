/*
 * Unloads the named scene through SceneManager when the message fires, if it has a sender.
 */
using UnityEngine;

public class UnloadScene : MonoBehaviour {
	public string	m_sceneName;
	public Message	m_unloadMessage;

	// Use this for initialization
	private void Start () {
		if (m_unloadMessage != null && m_unloadMessage.m_sender != null) {
			m_unloadMessage.register(() => { SceneManager.unloadScene(m_sceneName); });
		}
	}
}
