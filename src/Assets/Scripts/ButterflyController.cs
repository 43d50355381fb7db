/*
 * Drives a player-steered butterfly that stays hidden until an activation message arrives. Update
 * reads directional input into m_inputDirection, and FixedUpdate turns it into a rigidbody
 * velocity with acceleration, a speed cap and deceleration. Input only has an effect while
 * m_isActive is set. A setCameraTargetToButterfly broadcast places the butterfly beside the
 * TicTacManager object, puts that manager into the scripted state and starts growing a wave shader
 * on m_waveObject. Either end message stops control and moves both end start points to the
 * butterfly. Message subscriptions made in Start are released in OnDestroy.
 */
using UnityEngine;

public class ButterflyController : MonoBehaviour {
    public bool m_isActive = false;

    public GameObject m_waveObject = null;
    public GameObject m_mask = null;
    private Material m_waveObjectMaterial = null;

    public Message m_endMessage_01 = null;
    public GameObject m_endStartPoint_01 = null;

    public Message m_endMessage_02 = null;
    public GameObject m_endStartPoint_02 = null;

    public Message m_activateMessage;
    public Message m_desactivateMessage;

    /// <summary>
    /// Set in Awake, so getInstance returns the last instance that woke, or null before any Awake.
    /// CameraManager reads it when its target is the butterfly.
    /// </summary>
    private static ButterflyController ms_instance = null;
    public static ButterflyController getInstance() {
        return ms_instance;
    }

    private void Awake() {
        ms_instance = this;
    }

    // Use this for initialization
	private void Start () {
        // Reading renderer.material gives this renderer its own material instance, which is why
        // OnDestroy destroys it explicitly.
        m_waveObjectMaterial = m_waveObject.renderer.material;

        // The butterfly and its mask start hidden; only the activation message shows them again.
        renderer.enabled = false;
        m_mask.renderer.enabled = false;

        // A message is registered only when it and its sender are set. OnDestroy repeats the same
        // check, so it unregisters exactly what was registered here.
        if (m_endMessage_01 != null && m_endMessage_01.m_sender != null)
            m_endMessage_01.register(startEnd);
        if (m_endMessage_02 != null && m_endMessage_02.m_sender != null)
            m_endMessage_02.register(startEnd);

        if (m_activateMessage != null && m_activateMessage.m_sender != null) {
            m_activateMessage.register(delegate() {
                m_isActive = true;
                renderer.enabled = true;
                m_mask.renderer.enabled = true;
            }
            );
        }

        if (m_desactivateMessage != null && m_desactivateMessage.m_sender != null) {
            m_desactivateMessage.register(delegate() {
                // Deactivation only clears the flag, so the renderers stay visible and the
                // butterfly slows to a stop.
                m_isActive = false;
            }
            );
        }

        MessageSender.listenToMessage(MessageType.setCameraTargetToButterfly, switchFromPlayer);
	}

    private void OnDestroy() {
        Destroy(m_waveObjectMaterial);
        if (m_endMessage_01 != null && m_endMessage_01.m_sender != null)
            m_endMessage_01.unregister();
        if (m_endMessage_02 != null && m_endMessage_02.m_sender != null)
            m_endMessage_02.unregister();
        if (m_activateMessage != null && m_activateMessage.m_sender != null)
            m_activateMessage.unregister();
        if (m_desactivateMessage != null && m_desactivateMessage.m_sender != null)
            m_desactivateMessage.unregister();

        MessageSender.stopListeningToMessage(MessageType.setCameraTargetToButterfly, switchFromPlayer);
    }

    void switchFromPlayer() {
        // Places the butterfly 0.25 units along x from the TicTacManager object before the wave
        // starts growing.
        transform.position = TicTacManager.getInstance().transform.position + new Vector3(0.25f, 0, 0);
        TicTacManager.getInstance().setState(TicTacStates.scripted);
        m_growWave = true;
    }
	
	// Update is called once per frame
	private void Update () {
        // Compute movement.
        if (m_isActive) {
            growWave();

            // The direction is rebuilt from scratch every frame, so opposite keys cancel. For
            // example, right plus left gives x = 0, and right plus up gives (1, 1, 0), which
            // FixedUpdate normalizes.
            m_inputDirection = Vector3.zero;

            if (m_inputManager.isPressed("right")) {
                ++m_inputDirection.x;
            }
            if (m_inputManager.isPressed("left")) {
                --m_inputDirection.x;
            }
            if (m_inputManager.isPressed("up")) {
                ++m_inputDirection.y;
            }
            if (m_inputManager.isPressed("down")) {
                --m_inputDirection.y;
            }

            // Facing follows the current speed, not the input. A positive x speed makes scale.x
            // positive and a negative one makes it negative; at zero x speed the previous facing
            // is kept.
            if (m_currentSpeed.x > 0) {
                transform.localScale = new Vector3(
                    Mathf.Abs(transform.localScale.x),
                    transform.localScale.y,
                    transform.localScale.z
                );
            }
            else if (m_currentSpeed.x < 0) {
                transform.localScale = new Vector3(
                    -Mathf.Abs(transform.localScale.x),
                    transform.localScale.y,
                    transform.localScale.z
                );
            }
        }
        else {
            // Clearing the direction while inactive makes FixedUpdate decelerate to a stop instead
            // of holding speed.
            m_inputDirection = Vector3.zero;
        }
	}

    private void FixedUpdate() {
        // The input is normalized so diagonals accelerate no faster, then the result is capped at
        // m_speed. Example with the defaults: acceleration 10 and a 0.02 s step add 0.2 per step,
        // so from rest the cap of 2 is reached after ten steps.
        if (m_inputDirection.sqrMagnitude != 0) { // Accelerate.
            m_currentSpeed += m_inputDirection.normalized *
                              (m_acceleration * Time.deltaTime);

            if (m_currentSpeed.magnitude > m_speed) {
                m_currentSpeed = m_currentSpeed.normalized * m_speed;
            }
        }
        else if (m_currentSpeed.sqrMagnitude != 0) { // Decelerate.
            // Deceleration subtracts along the current direction. If the step would pass zero, the
            // dot product drops to 0 or below and speed snaps to zero instead of reversing.
            // Example: speed 0.05 minus a step of 5 × 0.02 = 0.1 would give −0.05, so the speed
            // becomes zero.
            Vector3 speedAfterDeceleration = m_currentSpeed -
                                             (m_currentSpeed.normalized *
                                             (m_deceleration * Time.deltaTime));

            if (Vector3.Dot(speedAfterDeceleration, m_currentSpeed) <= 0) {
                m_currentSpeed = Vector3.zero;
            }
            else {
                m_currentSpeed = speedAfterDeceleration;
            }
        }
        
        // Velocity is written every physics step, replacing whatever velocity the physics engine
        // produced since the previous step.
        rigidbody.velocity = m_currentSpeed;
    }

    /// <summary>
    /// True from switchFromPlayer until the material's _currentAge reaches _expandDuration.
    /// </summary>
    private bool m_growWave = false;
    private void growWave() {
        if (m_growWave) {
            // The age is read back from the material each frame, so the material itself holds the
            // animation state between frames.
            float expandDuration = m_waveObjectMaterial.GetFloat("_expandDuration");
            float currentAge = m_waveObjectMaterial.GetFloat("_currentAge");

            if (currentAge < expandDuration) {
                currentAge += Time.deltaTime;
            }

            if (currentAge >= expandDuration)
                m_growWave = false;
            else {
                m_waveObjectMaterial.SetFloat("_currentAge", currentAge);
            }
        }
    }

    /// <summary>
    /// Neither end start point is null-checked, so both must be assigned for either end message to
    /// work.
    /// </summary>
    private void startEnd() {
        m_endStartPoint_01.transform.position = transform.position;
        m_endStartPoint_02.transform.position = transform.position;
        m_isActive = false;
    }

    public float m_speed = 2f;
    public float m_acceleration = 10;
    public float m_deceleration = 5;

    /// <summary>
    /// Persists between physics steps. Collisions zero one axis of it.
    /// </summary>
    private Vector3 m_currentSpeed = Vector3.zero;

    private Vector3 m_inputDirection = Vector3.zero;
    /// <summary>
    /// Captured once when the component is constructed, before Awake, and never looked up again.
    /// </summary>
    private InputManager m_inputManager = InputManager.getInstance();

    private void OnCollisionEnter(Collision collision) {
        // Classifies the first contact by the angle between "center to contact point" and down. An
        // absolute dot of 0.5 or more (within about 60° of vertical) counts as floor or ceiling
        // and zeroes vertical speed. Anything else counts as a wall and zeroes horizontal speed.
        // Example: a contact directly below gives a dot of 1, which counts as ground.
        if (Mathf.Abs(Vector3.Dot((collision.contacts[0].point - transform.position).normalized,
                                 Vector3.down)) >= 0.5) // Ground.
            m_currentSpeed.y = 0;
        else // Wall.
            m_currentSpeed.x = 0;
    }
}
