/*
 * Re-centers the camera through TicTacManager when the trigger reports enter, stay or exit, each
 * enabled by its own flag.
 */
using UnityEngine;

public class CameraResetTrigger : Trigger {
    public bool m_enter = true;
    public bool m_stay = false;
    public bool m_exit = false;

    void Start() {
        setupTrigger();

        // The flags are read once in Start, so changing them later neither adds nor removes
        // handlers.
        if (m_enter) {
            registerForMessage(MessageType.triggerEnter, delegate() {
                TicTacManager.getInstance().centerCamera();
            });
        }
        if (m_stay) {
            registerForMessage(MessageType.triggerStay, delegate() {
                TicTacManager.getInstance().centerCamera();
            });
        }
        if (m_exit) {
            registerForMessage(MessageType.triggerExit, delegate() {
                TicTacManager.getInstance().centerCamera();
            });
        }
    }
}
