using UnityEngine;

public class Warp : MessageSender {

	private bool	m_exitPrepared;

	// Tic Tac and the camera stand on the warp: let Tic Tac out on the next frame, as a spawn does,
	// to the warp's listeners and the global ones
	public void prepareExit() {
		m_exitPrepared = true;
	}

	private void Update () {
		if (m_exitPrepared == true) {
			sendMessage(MessageType.sceneSpawn);
			m_exitPrepared = false;
		}
	}
}
