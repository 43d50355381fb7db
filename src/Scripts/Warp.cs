using UnityEngine;

public class Warp : MonoBehaviour {

	// Tic Tac and the camera stand on the warp: it lets Tic Tac out at once (there is no exit to play here);
	// the scene manager announces the spawn on the next frame, as for any spawn
	public void prepareExit() {
	}
}
