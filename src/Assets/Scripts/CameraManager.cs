/*
 * Moves a rig of child cameras toward a target plus a player-controlled offset, and smooths every
 * child camera's orthographic size between a default size and a sleep size. The target is the
 * TicTacManager object, the butterfly or a specified object. Each frame, Update advances the
 * timers and, when player movement is allowed, moveCamera turns camera-button input into a clamped
 * offset. apply then chooses the target size, eases the offset back to zero while centering is on,
 * and SmoothDamps both position and size. The size rules come from three flags that each force or
 * arbitrary-size call sets exclusively. Broadcast messages subscribed in Start drive most of the
 * public operations. apply ends each frame by calling drawHUD on the TicTacEmitter, after the
 * camera has moved.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; getInstance returns null before then.
    /// </summary>
    private static CameraManager m_instance = null;

    public bool m_invertCameraMovement = false;

    public enum CameraTarget {
        ticTac, butterfly, specified
    }

    public CameraTarget m_target = CameraTarget.ticTac;
    public GameObject m_targetObject = null;

    public float m_smoothPositionDuration = 0.125f;
    private float m_positionTransitionDuration;
    private Vector2 m_positionOffset = Vector2.zero;
    private Vector2 m_lastClickScreenspacePosition = Vector3.zero;
    private Vector3 m_positionSmoothingSpeed = Vector3.zero;
    /// <summary>
    /// Seconds since the last camera-button press. Two presses closer together than
    /// m_centerPositionDoubleClickDuration re-center the camera.
    /// </summary>
    private float m_lastRightClickAge = 0;

    public float m_stickMoveSpeed = 5;
    /// <summary>
    /// Maximum absolute offset from the target on each axis, in world units.
    /// </summary>
    public Vector2 m_offsetLimit = new Vector2(2, 1);
    /// <summary>
    /// A fraction of screen height. A press within this many pixels of the target's screen position
    /// re-centers the camera. Example: 0.1 on a 1080-pixel screen gives 108 pixels.
    /// </summary>
    public float m_screenspacePercentageToCenterPosition = 0.1f;
    public float m_centerPositionDoubleClickDuration = 0.4f;
    private float m_centerAge = 0;
    private bool m_centerPosition = true;
    private Vector3 m_centerPositionSpeed = Vector3.zero;
    public float m_movementDelayAfterCentering = 0.25f;
    /// <summary>
    /// Countdown after a centering press during which holding the button does not move the camera.
    /// Releasing the button sets it to 0, so movement works again from the next frame.
    /// </summary>
    private float m_mustRelease;

    private float m_sizeSmoothingSpeed = 0;
    public GameObject m_mainCamera = null;
    private Camera[] m_cameraComponents;
    
    public float m_size = 3.5f;
    public float m_sleepSize = 7.5f;

    private float m_targetSize;
    private float m_sizeTransitionDuration;
    public float m_inwardSizeTransitionDuration = 1.5f;
    public float m_outwardSizeTransitionDuration = 2.5f;

    public float m_centerPositionDuration = 0.4f;
    
    /// <summary>
    /// In apply, a forced default size overrides both the forced sleep size and the
    /// sitting/sleeping check. The arbitrary-size flag bypasses all of them.
    /// </summary>
    private bool m_forceDefautlSize = false;
    private bool m_forceSleepSize = false;
    private bool m_arbitrarySize = false;
    private bool m_preventPlayerCameraMovement = false;

    private void Awake() {
        m_instance = this;
    }

    public static CameraManager getInstance() {
        return m_instance;
    }

    public GameObject getCameraObject() {
        return m_mainCamera;
    }

    // Use this for initialization
	private void Start () {
        // Start snaps all child cameras to the sleep size, and forceSleepSize keeps them there
        // until a message or call releases it.
        m_cameraComponents = GetComponentsInChildren<Camera>();

        foreach (Camera camera in m_cameraComponents) {
            camera.orthographicSize = m_sleepSize;
        }
        forceSleepSize(true);
        m_positionTransitionDuration = m_smoothPositionDuration;
        m_sizeTransitionDuration = m_outwardSizeTransitionDuration;
        MessageSender.listenToMessage(MessageType.forceCameraDefaultSize, forceCameraDefaultSize);
        MessageSender.listenToMessage(MessageType.forceCameraSleepSize, forceCameraSleepSize);
        MessageSender.listenToMessage(MessageType.freeCameraSize, freeCameraSize);
        MessageSender.listenToMessage(MessageType.setCameraTargetToTicTac,
                                      setTargetToTicTac);
        MessageSender.listenToMessage(MessageType.setCameraTargetToButterfly,
                                      setTargetToButterfly);
        MessageSender.listenToMessage(MessageType.centerCamera, center);
        MessageSender.listenToMessage(MessageType.transitionToCameraDefaultSize,
                                      transitionToCameraDefaultSize);
        MessageSender.listenToMessage(MessageType.transitionToCameraSleepSize,
                                      transitionToCameraSleepSize);

        MessageSender.listenToMessage(MessageType.preventPlayerCameraMovement,
                                      preventPlayerCameraMovement);
        MessageSender.listenToMessage(MessageType.allowPlayerCameraMovement,
                                      allowPlayerCameraMovement);
	}

    private void OnDestroy() {
        MessageSender.stopListeningToMessage(MessageType.forceCameraDefaultSize, forceCameraDefaultSize);
        MessageSender.stopListeningToMessage(MessageType.forceCameraSleepSize, forceCameraSleepSize);
        MessageSender.stopListeningToMessage(MessageType.freeCameraSize, freeCameraSize);
        MessageSender.stopListeningToMessage(MessageType.setCameraTargetToTicTac,
                                             setTargetToTicTac);
        MessageSender.stopListeningToMessage(MessageType.setCameraTargetToButterfly,
                                             setTargetToButterfly);
        MessageSender.stopListeningToMessage(MessageType.centerCamera, center);
        MessageSender.stopListeningToMessage(MessageType.transitionToCameraDefaultSize,
                                             transitionToCameraDefaultSize);
        MessageSender.stopListeningToMessage(MessageType.transitionToCameraSleepSize,
                                             transitionToCameraSleepSize);
        MessageSender.stopListeningToMessage(MessageType.preventPlayerCameraMovement,
                                             preventPlayerCameraMovement);
        MessageSender.stopListeningToMessage(MessageType.allowPlayerCameraMovement,
                                             allowPlayerCameraMovement);
    }

    // Update is called once per frame
	private void Update () {
        m_centerAge += Time.deltaTime;
        m_lastRightClickAge += Time.deltaTime;

        if (!m_preventPlayerCameraMovement) {
            moveCamera();
        }

        // apply still runs while player movement is prevented, so position and size keep following
        // the target.
        apply();
	}

    private void apply() {
        // Without an arbitrary size, the default size is used with the inward duration. Sitting,
        // sleeping or a forced sleep size switch to the sleep size with the outward duration,
        // unless the default size is forced. With an arbitrary size, the target and duration given
        // to setArbitrarySize are kept.
        if (!m_arbitrarySize) {
            m_targetSize = m_size;
            m_sizeTransitionDuration = m_inwardSizeTransitionDuration;
            TicTacSubStates currentSubState = TicTacManager.getInstance().getSubState();

            if(currentSubState == TicTacSubStates.sitting || 
                currentSubState == TicTacSubStates.sleeping || 
                m_forceSleepSize) {

                if (!m_forceDefautlSize) {
                    m_targetSize = m_sleepSize;
                    m_sizeTransitionDuration = m_outwardSizeTransitionDuration;
                }
            }
        }

        // Damps from the main camera's current size and writes the result to every child camera.
        // m_sizeSmoothingSpeed carries the damping velocity between frames.
        setSize(Mathf.SmoothDamp(
                m_mainCamera.GetComponent<Camera>().orthographicSize,
                m_targetSize,
                ref m_sizeSmoothingSpeed,
                m_sizeTransitionDuration
        ));
            
        // While centering is on, the offset eases to zero over m_centerPositionDuration.
        // moveCamera turns centering off as soon as the player drags.
        if (m_centerPosition) {
            m_positionOffset = Vector3.SmoothDamp(m_positionOffset, Vector3.zero,
                ref m_centerPositionSpeed, m_centerPositionDuration);
        }

        Vector3 targetPosition = Vector3.zero;
        // The target is read fresh every frame. The butterfly case needs a ButterflyController
        // instance, and the specified case needs m_targetObject.
        switch (m_target) {
            case CameraTarget.ticTac:

            targetPosition = (TicTacManager.getInstance().transform.position +
                         new Vector3(m_positionOffset.x, m_positionOffset.y));
                break;
            case CameraTarget.butterfly:
                targetPosition = (ButterflyController.getInstance().transform.position +
                         new Vector3(m_positionOffset.x, m_positionOffset.y));
                break;
            case CameraTarget.specified:
                targetPosition = (m_targetObject.transform.position +
                         new Vector3(m_positionOffset.x, m_positionOffset.y));
                break;
        }

        // After setTargetObject sets a custom duration, any non-specified target walks it back
        // toward m_smoothPositionDuration at half a second per second. The clamps stop it from
        // overshooting. Example: a duration of 1.125 returns to 0.125 in 2 seconds.
        if (m_target != CameraTarget.specified &&
            m_positionTransitionDuration != m_smoothPositionDuration) {
            if (m_positionTransitionDuration < m_smoothPositionDuration) {
                m_positionTransitionDuration += Time.deltaTime * 0.5f;
                if (m_positionTransitionDuration > m_smoothPositionDuration) {
                    m_positionTransitionDuration = m_smoothPositionDuration;
                }
            }
            else {
                m_positionTransitionDuration -= Time.deltaTime * 0.5f;
                if (m_positionTransitionDuration < m_smoothPositionDuration) {
                    m_positionTransitionDuration = m_smoothPositionDuration;
                }
            }
        }
        // The target's z is zeroed, so the rig is always drawn toward the z = 0 plane whatever the
        // target's depth.
        targetPosition.z = 0;
        transform.position = Vector3.SmoothDamp(transform.position, targetPosition,
            ref m_positionSmoothingSpeed, m_positionTransitionDuration);

        TicTacManager.getInstance().gameObject.GetComponent<TicTacEmitter>().drawHUD();
    }

    private void moveCamera() {
        bool buttonDown = TicTacManager.getInstance().getCameraButtonDown();
        bool buttonHold = TicTacManager.getInstance().getCameraButtonHold();
        bool resetButtonDown = TicTacManager.getInstance().getCameraResetButtonDown();
        Vector2 mousePosition = TicTacManager.getInstance().getMousePosition();

        // Decremented on every call, so the delay counts down only while player movement is
        // allowed.
        m_mustRelease -= Time.deltaTime;
        if (buttonDown) {
            // A second press within the double-press window re-centers the camera and blocks
            // dragging for m_movementDelayAfterCentering.
            if (m_lastRightClickAge < m_centerPositionDoubleClickDuration) {
                center();
                m_mustRelease = m_movementDelayAfterCentering;
            }
            else {
                Vector2 tracteurScreenPosition = Vector2.zero;

                switch (m_target) {
                    case CameraTarget.ticTac:
                        tracteurScreenPosition = m_mainCamera
                                                .GetComponent<Camera>()
                                                .WorldToScreenPoint(
                                                    TicTacManager.getInstance()
                                                                 .transform.position);
                        break;
                    case CameraTarget.butterfly:
                        tracteurScreenPosition = m_mainCamera
                                                .GetComponent<Camera>()
                                                .WorldToScreenPoint(
                                                    ButterflyController.getInstance()
                                                                 .transform.position);
                        break;
                    case CameraTarget.specified:
                        tracteurScreenPosition = m_mainCamera
                                                .GetComponent<Camera>()
                                                .WorldToScreenPoint(
                                                    m_targetObject.transform.position);
                        break;
                }

                // When the camera is already offset, a single press close to the target on screen
                // also re-centers it.
                if (m_positionOffset != Vector2.zero) {
                    if ((tracteurScreenPosition - mousePosition).magnitude <
                        Screen.height * m_screenspacePercentageToCenterPosition) {
                        center();
                        m_mustRelease = m_movementDelayAfterCentering;
                    }
                }
            }

            // Storing the press position makes drag deltas start here. Resetting the age starts a
            // new double-press window.
            m_lastClickScreenspacePosition = mousePosition;
            m_lastRightClickAge = 0;
        }
        else if (buttonHold) {
            if (m_mustRelease < 0) {
                // Camera movement is blocked in TutorialLevel by using the message
                // gotItMoveCamera as a flag, and only sending it
                // once the player has moved the camera. We do not send it if the player
                // just resets the camera.
                if (TipTrigger.needGotItMessages()) {
                    MessageSender.broadcastMessage(MessageType.gotItMoveCamera);
                }
                
                Vector2 aim = TicTacManager.getInstance().getAim();

                // With a pad, or a stick pushed past 0.5, the offset moves at m_stickMoveSpeed
                // world units per second along the aim. Otherwise the mouse drag delta is used.
                if (GameManager.getInstance().isUsingPad() || aim.magnitude > 0.5f) {
                    m_positionOffset += aim * m_stickMoveSpeed * Time.deltaTime;
                }
                else {
                    Vector2 delta = mousePosition - m_lastClickScreenspacePosition;
                    m_lastClickScreenspacePosition = mousePosition;

                    // World units per pixel. Orthographic size is half the view height, so the
                    // factor is 2 × size / screen height. Example: size 3.5 on a 1080-pixel screen
                    // gives about 0.0065, so a 100-pixel drag moves about 0.65 units.
                    float unitValue = m_mainCamera.GetComponent<Camera>().orthographicSize * 2 / Screen.height;
                    Vector2 moveValue = new Vector2(delta.x * unitValue, delta.y * unitValue);

                    float direction = m_invertCameraMovement ? -1 : 1;
                    m_positionOffset += direction * moveValue;
                }

                // Clamps each axis to its limit while keeping the sign. Example: x = −3 with a
                // limit of 2 becomes −2.
                if (Mathf.Abs(m_positionOffset.x) > m_offsetLimit.x) {
                        m_positionOffset.x = m_positionOffset.x / Mathf.Abs(m_positionOffset.x) * m_offsetLimit.x;
                }

                if (Mathf.Abs(m_positionOffset.y) > m_offsetLimit.y) {
                    m_positionOffset.y = m_positionOffset.y / Mathf.Abs(m_positionOffset.y) * m_offsetLimit.y;
                }

                // Dragging restarts the auto-center timer and stops any centering already in
                // progress.
                m_centerAge = 0;
                m_centerPosition = false;
            }
        }
        else {
            // When the button is released, the camera re-centers once the centerCameraDelay
            // seconds read from config have passed since the last drag or centering. A configured
            // value above 10 turns this automatic centering off. The reset button re-centers
            // immediately.
            m_mustRelease = 0;
            float centerCamera = GameData.getInstance().getFloat("config.cfg", "game", "centerCameraDelay");
            if ((centerCamera <= 10 && m_centerAge > centerCamera) || resetButtonDown) {
                center();
            }
        }
    }

    /// <summary>
    /// Only sets the flag and restarts the timer; apply performs the actual easing.
    /// </summary>
    public void center() {
        m_centerAge = 0;
        m_centerPosition = true;
    }

    private void setSize(float size) {
        foreach (Camera camera in m_cameraComponents) {
            camera.orthographicSize = size;
        }
    }

    /// <summary>
    /// When forcing without a transition, every camera snaps to the size immediately; with a
    /// transition, apply eases toward it. Passing false clears all three size flags.
    /// </summary>
    public void forceDefaultSize(bool force, bool transition = false) {
        m_forceDefautlSize = force;
        m_forceSleepSize = false;
        m_arbitrarySize = false;
        if (force && !transition) {
            setSize(m_size);
        }
    }

    public void forceSleepSize(bool force, bool transition = false) {
        m_forceSleepSize = force;
        m_forceDefautlSize = false;
        m_arbitrarySize = false;
        if (force && !transition) {
            setSize(m_sleepSize);
        }
    }

    private void forceCameraDefaultSize() {
        forceDefaultSize(true);
    }

    private void forceCameraSleepSize() {
        forceSleepSize(true);
    }

    /// <summary>
    /// Clears every size flag, returning size control to the sitting/sleeping check in apply.
    /// </summary>
    private void freeCameraSize() {
        forceDefaultSize(false);
    }

    private void transitionToCameraDefaultSize() {
        forceDefaultSize(true, true);
    }

    private void transitionToCameraSleepSize() {
        forceSleepSize(true, true);
    }

    /// <summary>
    /// Sets the position directly; the stored damping velocity is kept.
    /// </summary>
    public void teleportTo(Vector3 position) {
        transform.position = position;
    }

    /// <summary>
    /// A null target is ignored. The given duration applies only while this target is followed;
    /// apply eases it back once another target is chosen.
    /// </summary>
    public void setTargetObject(GameObject target, float transitionDuration)
    {
        if (target != null)
        {
            m_target = CameraTarget.specified;
            m_targetObject = target;
            m_positionTransitionDuration = transitionDuration;
        }
    }

    /// <summary>
    /// Switching target clears the offset and any arbitrary size, but leaves the forced-size flags
    /// as they were.
    /// </summary>
    public void setTargetToTicTac()
    {
        m_target = CameraTarget.ticTac;
        m_arbitrarySize = false;
        m_positionOffset = Vector2.zero;
    }
    
    public void setTargetToButterfly()
    {
        m_target = CameraTarget.butterfly;
        m_arbitrarySize = false;
        m_positionOffset = Vector2.zero;
    }

    /// <summary>
    /// The arbitrary size stays in effect until a force call or a target switch clears it.
    /// </summary>
    public void setArbitrarySize(float size, float transitionDuration = 0.5f) {
        m_targetSize = size;
        m_forceDefautlSize = false;
        m_forceSleepSize = false;
        m_arbitrarySize = true;
        m_sizeTransitionDuration = transitionDuration;
    }

    public void resetPositionTransitionDuration() {
        m_positionTransitionDuration = m_smoothPositionDuration;
    }

    public void preventPlayerCameraMovement() {
        m_preventPlayerCameraMovement = true;
    }

    public void allowPlayerCameraMovement() {
        m_preventPlayerCameraMovement = false;
    }
}
