using UnityEngine;

public class Warp : MonoBehaviour {

	private bool	m_exitPrepared;

	// Tic Tac and the camera stand on the warp: let Tic Tac out on the next frame, as a spawn does
	public void prepareExit() {
		m_exitPrepared = true;
	}

	private void Update () {
		if (m_exitPrepared == true) {
			MessageSender.broadcastMessage(MessageType.sceneSpawn);
			m_exitPrepared = false;
		}
	}
}
