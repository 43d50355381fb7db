using UnityEngine;
using System;
using System.Collections.Generic;

public class TicTacManager : MonoBehaviour
{
	private TicTacSubStates	m_subState;
	private TicTacSubStates m_previousSubState = TicTacSubStates.sleeping;
	
	private float	m_idleAge = 0.0f;
	private float	m_deadAge = 0.0f;

	public float	m_durationBeforeSitting = 30.0f;
	public float	m_durationBeforeSleep = 3.0f;
	public float	m_respawnWaitDuration = 2.1f;

	public float	m_fallHeightToDie = 5.5f;

	private bool m_justLetGoIvy = false;

	public float	m_sideJumpDurationBeforeGrab = 0.4f;
	public float	m_groundedDurationBeforeAllowedToSit = 0.75f;

	private float   m_frameStartVerticalSpeed = 0.0f;
	private Vector3 m_startFallingPosition = Vector3.zero;

	private Material m_material = null;

	private int m_deathCount = 0;

	// Statistics
	private float m_rightStickMoveDuration = 0.0f;

	private TicTacStates   m_state = TicTacStates.onGround;

	// Zones
	private bool m_isInClimbZone = false;
	private bool m_isInLedgeZone = false;
	private bool m_isInWaterZone = false;
	private bool m_isInLetGoLedgeZone = false;
	private bool m_isInVoid = false;

	// Input
	private float m_sideJumpAge = 0.0f;

	private InputManager m_inputManager;

	private float m_horizontal = 0.0f;
	private float m_vertical   = 0.0f;
	private bool  m_jump       = false;
	private bool  m_jumpHold   = false;
	private bool  m_throw      = false;
	private bool  m_throwHold  = false;
	private bool  m_throwReleased = false;
	private bool  m_throwEmitter  = false;
	private bool  m_silence    = false;
	private bool  m_cameraButtonDown = false;
	private bool  m_cameraButtonHold = false;
	private bool  m_inputsLocked = false;

	private float m_aimHorizontal = 0.0f;
	private float m_aimVertical = 0.0f;
	private bool m_resetCamera = false;	
	
	private Vector2 m_mousePosition = Vector2.zero;
	
	// Components
	private TicTacMovements            m_movementComponent = null;
	private TicTacAnimation            m_animationComponent = null;
	private TicTacSound                m_soundComponent = null;
	private TicTacThrow				   m_throwComponent = null;
	private TicTacEmitter			   m_emitterComponent = null;
	private SpriteAnimation            m_spriteAnimationComponent = null;
	private CameraManager              m_cameraManagerComponent = null;
	private VolumeBounds			   m_volumeBoundsComponent = null;
	private GameObject				   m_mask = null;
	
	// Souvenirs
	private List<SouvenirState> m_souvenirsStates = new List<SouvenirState>(25);

	private List<int> m_emitterFragmentIDs = new List<int>();
	private List<int> m_tempEmitters = new List<int>();

	private bool m_allowJump = true;

	private static TicTacManager m_instance = null;

	void Awake()
	{
		m_instance = this;

		// Fills 25 slots so setSouvenirStates can index 0 to 24 right away.
		for (int i = 0; i < 25; i++)
		{
			m_souvenirsStates.Add(new SouvenirState());
		}
	}
	
	public static TicTacManager getInstance()
	{
		// The last Awake to run sets this; it is null until one has run.
		return (m_instance);
	}

	// Use this for initialization
	void Start ()
	{
		m_inputManager = InputManager.getInstance();
		
		m_movementComponent        = GetComponent<TicTacMovements>();
		m_animationComponent       = GetComponent<TicTacAnimation>();
		m_soundComponent           = GetComponent<TicTacSound>();
		m_throwComponent		   = GetComponent<TicTacThrow>();
		m_emitterComponent		   = GetComponent<TicTacEmitter>();
		m_spriteAnimationComponent = GetComponent<SpriteAnimation>();
		m_cameraManagerComponent   = CameraManager.getInstance();
		m_volumeBoundsComponent	   = GetComponent<VolumeBounds>();

		// Stops at the first child that has a SpriteAnimation; later children are not checked.
		for (int i = 0; i < transform.childCount && m_mask == null; i++)
		{
			SpriteAnimation spriteAnimation = transform.GetChild(i).GetComponent<SpriteAnimation>();
			if (spriteAnimation != null)
			{
				m_mask = spriteAnimation.gameObject;
			}
		}

		// Reading renderer.material creates a per-renderer copy, which OnDestroy destroys.
		m_material = renderer.material;
		setMaskOpacity(0.0f);
		
		MessageSender.listenToMessage(MessageType.lockInputs, new MessageCallback(lockInputs));
		MessageSender.listenToMessage(MessageType.unlockInputs, new MessageCallback(unlockInputs));
		MessageSender.listenToMessage(MessageType.allowJump, new MessageCallback(allowJumping) );
		MessageSender.listenToMessage(MessageType.preventJump, new MessageCallback(preventJumping) );
		MessageSender.listenToMessage(MessageType.preventClockTics, new MessageCallback(preventClockTics) );
		MessageSender.listenToMessage(MessageType.allowClockTics, new MessageCallback(allowClockTics) );
		MessageSender.listenToMessage(MessageType.forceClockTic, new MessageCallback(forceClockWave) );
		MessageSender.listenToMessage(MessageType.disableMask, new MessageCallback(disableMask) );
		MessageSender.listenToMessage(MessageType.enableMask, new MessageCallback(enableMask) );
		MessageSender.listenToMessage(MessageType.enterVoid, new MessageCallback(enterVoid) );
		MessageSender.listenToMessage(MessageType.exitVoid, new MessageCallback(exitVoid) );
		MessageSender.listenToMessage(MessageType.deactivateCollider, new MessageCallback(deactivateCollider));
		MessageSender.listenToMessage(MessageType.activateCollider, new MessageCallback(activateCollider));
	}

	void OnDestroy()
	{
		// Destroys the material copy made in Start.
		Destroy(m_material);

		// These fresh delegates equal the ones added in Start, since each wraps the same method on
		// this instance.
		MessageSender.stopListeningToMessage(MessageType.lockInputs, new MessageCallback(lockInputs));
		MessageSender.stopListeningToMessage(MessageType.unlockInputs, new MessageCallback(unlockInputs));
		MessageSender.stopListeningToMessage(MessageType.allowJump, new MessageCallback(allowJumping) );
		MessageSender.stopListeningToMessage(MessageType.preventJump, new MessageCallback(preventJumping) );
		MessageSender.stopListeningToMessage(MessageType.preventClockTics, new MessageCallback(preventClockTics) );
		MessageSender.stopListeningToMessage(MessageType.allowClockTics, new MessageCallback(allowClockTics) );
		MessageSender.stopListeningToMessage(MessageType.forceClockTic, new MessageCallback(forceClockWave) );
		MessageSender.stopListeningToMessage(MessageType.disableMask, new MessageCallback(disableMask) );
		MessageSender.stopListeningToMessage(MessageType.enableMask, new MessageCallback(enableMask) );
		MessageSender.stopListeningToMessage(MessageType.enterVoid, new MessageCallback(enterVoid) );
		MessageSender.stopListeningToMessage(MessageType.exitVoid, new MessageCallback(exitVoid) );
		MessageSender.stopListeningToMessage(MessageType.deactivateCollider, new MessageCallback(deactivateCollider));
		MessageSender.stopListeningToMessage(MessageType.activateCollider, new MessageCallback(activateCollider));
	}

	private void allowJumping()
	{
		allowJump(true);
	}

	private void preventJumping()
	{
		allowJump(false);
	}

	private void preventClockTics()
	{
		setPreventClockWaves(true);
	}

	private void allowClockTics()
	{
		setPreventClockWaves(false);
	}

	private void disableMask()
	{
		setMaskOpacity(0.0f);
	}

	private void enableMask()
	{
		setMaskOpacity(1.0f);
	}

	private void enterVoid()
	{
		m_isInVoid = true;
	}

	private void exitVoid()
	{
		m_isInVoid = false;
	}

	// Update is called once per frame
	void Update ()
	{		
		updateInputs();

		updateStates();

		updateComponents();

		endUpdates();
	}
	
	private void updateInputs()
	{
		if (!m_inputsLocked)
		{
			// Compute horizontal input
			m_horizontal = 0.0f;
			if( m_inputManager.isPressed("right") )
			{
				// Right and left together cancel to 0; up and down behave the same way.
				m_horizontal++;
			}
			if( m_inputManager.isPressed("left") )
			{
				m_horizontal--;
			}

			// Compute vertical input
			m_vertical = 0.0f;
			if( m_inputManager.isPressed("up") )
			{
				m_vertical++;
			}
			if( m_inputManager.isPressed("down") )
			{
				m_vertical--;
			}
			
			// Read before the aim is recomputed below, so these hold last frame's aim magnitude.
			// The stick-fire check further down uses them to tell whether the stick was centered a
			// frame ago.
			float absHorizontal = Mathf.Abs(m_aimHorizontal);
			float absVertical = Mathf.Abs(m_aimVertical);

			// Jump?
			if (m_allowJump)
			{
				// The just-pressed flag is true only on the press frame, while the hold flag stays
				// true as long as the button is down.
				m_jump = m_inputManager.isJustPressed("jump");
				m_jumpHold = m_inputManager.isPressed("jump");
			}
			else
			{
				m_jump = false;
				m_jumpHold = false;
			}

			// Throw?
			m_throw = m_inputManager.isJustPressed("throwRock");
			m_throwHold = m_inputManager.isPressed("throwRock");
			m_throwReleased = m_inputManager.isJustReleased("throwRock");
			// Same press as m_throw. The stick path below can also set it, and running out of
			// rocks clears m_throw but not this flag.
			m_throwEmitter = m_inputManager.isJustPressed("throwRock");

			// Silence?
			m_silence = m_inputManager.isPressed("silence");
			
			// Move camera?
			m_mousePosition = m_inputManager.getMousePosition();
			
			m_cameraButtonDown = m_inputManager.isJustPressed("moveView");
			m_cameraButtonHold = m_inputManager.isPressed("moveView");

			// Reset camera?
			m_resetCamera = m_inputManager.isJustPressed("resetCamera");		

			// Throw left or right
			bool aimSet = false;
			if (m_inputManager.isPressed("aimRight"))
			{
				m_aimHorizontal = 1.0f;
				aimSet = true;
			}
			else if (m_inputManager.isPressed("aimLeft"))
			{
				m_aimHorizontal = -1.0f;
				aimSet = true;
			}
			else
			{
				m_aimHorizontal = m_inputManager.getAxisValue("aimRight") - m_inputManager.getAxisValue("aimLeft");
			}

			// Throw up or down
			if (m_inputManager.isPressed("aimUp"))
			{
				m_aimVertical = 1.0f;
				aimSet = true;
			}
			else if (m_inputManager.isPressed("aimDown"))
			{
				m_aimVertical = -1.0f;
				aimSet = true;
			}
			else
			{
				m_aimVertical = m_inputManager.getAxisValue("aimUp") - m_inputManager.getAxisValue("aimDown");
			}

			// Get stick threshold
			float padThreshold = GameData.getInstance().getFloat("config.cfg", "game", "padFireThreshold");
			
			// If stick released => reset
			// If still significantly moving stick => increase
			if (Mathf.Abs(m_aimHorizontal) > 0.2f || Mathf.Abs(m_aimVertical) > 0.2f)
			{
				// The duration grows only while the stick is past the 0.2 dead zone but not past
				// padThreshold. Dropping below 0.2 on both axes, or throwing, sets it back to
				// zero.
				if (Mathf.Abs(m_aimHorizontal) <= padThreshold &&
				    Mathf.Abs(m_aimVertical) < padThreshold)
				{
					m_rightStickMoveDuration += Time.deltaTime;
				}
			}
			else
			{
				m_rightStickMoveDuration = 0.0f;
			}
			// => reset on rock throw
			if (m_throw)
			{
				m_rightStickMoveDuration = 0.0f;
			}		

			// Throw with stick
			if (!m_throw   &&
			    !aimSet    &&
			    !m_cameraButtonHold)
			{
				// Stick firing fires only on the frame the stick first passes padThreshold after
				// being inside it on both axes. With a threshold of 0.5, aim going 0.3 then 0.8
				// fires once, and holding 0.8 on later frames does not fire again.
				if (Mathf.Abs(m_aimHorizontal) > padThreshold ||
				    Mathf.Abs(m_aimVertical) > padThreshold)
				{		
					// Aim not centered
					if (absHorizontal < padThreshold &&
					    absVertical < padThreshold)
					{
						// Previous aim was centered
						if (!GameData.getInstance().getBool("config.cfg", "game", "padFireWithAButton"))
						{
							// With padFireWithAButton set, crossing the threshold fires only the
							// emitter and leaves rock throwing to the button.
							m_throw = true; // throw rock
						}

						// Fire emitter if on
						m_throwEmitter = true;
					}
				}
			}
		}
		else
		{
			clearInputs();
		}
	}

	private void clearInputs()
	{
		m_horizontal = 0.0f;
		m_vertical = 0.0f;
		m_jump = false;
		m_jumpHold = false;
		m_throw = false;
		m_throwHold = false;
		m_throwReleased = false;
		m_throwEmitter = false;
		m_silence = false;
		// The mouse position is still refreshed while inputs are locked.
		m_mousePosition = m_inputManager.getMousePosition();
		m_cameraButtonDown = false;
		m_cameraButtonHold = false;
		m_aimHorizontal = 0.0f;
		m_aimVertical = 0.0f;
		m_resetCamera = false;		
	}

	private void updateStates()
	{
		// Time since the last side jump off ivy. Elsewhere it is pinned just above
		// m_sideJumpDurationBeforeGrab when no delay should apply, and adding deltaTime keeps it
		// strictly above the limit at the next check.
		m_sideJumpAge += Time.deltaTime;

		TicTacStates newState = m_movementComponent.updateGroundInfos();

		// Keep start vertical speed
		m_frameStartVerticalSpeed = m_movementComponent.getCurrentSpeed().y;

		// Disable throw if max rocks thrown
		if (!m_throwComponent.canThrowARock())
		{
			m_throw = false;
			m_throwHold = false;
			m_throwReleased = false;
		}

		// State transitions.
		// Transition is applied only when climb zone or ledge zone is quitted.
		if (m_state != TicTacStates.scripted &&
		    m_state != TicTacStates.dead)
		{
			bool letGoOfLedge = false;
			bool ledgeGrabbed = false;

			// Let go of ledge logic to check if let go ledge zone is entered
			if (m_isInLetGoLedgeZone)
			{
				letGoOfLedge = true;
			}

			// Start ledge grab?
			if (!letGoOfLedge)
			{
				// A held ledge is kept while still in its zone. From the ground state a grab needs
				// the player not moving up, or not over the LedgeZone center point, and down not
				// pressed. Because || short-circuits, the LedgeZone lookup runs only when vertical
				// speed is positive.
				if ((m_state == TicTacStates.onLedge && m_isInLedgeZone) ||
					(m_isInLedgeZone && m_state == TicTacStates.onGround && 
					(m_movementComponent.getCurrentSpeed().y <= 0.0f || !m_movementComponent.getLedgeZone().GetComponent<LedgeZone>().isPositionOverCenterPoint(transform.position)) && 
					m_vertical >= 0.0f))
				{
					// Grab ledge
					m_state = TicTacStates.onLedge;
					ledgeGrabbed = true;
				}	
			}

			if (!ledgeGrabbed)
			{
				// Start climbing?
				if (m_isInClimbZone)
				{
					// Ongoing climbing?
					bool autoGrabIvy = GameData.getInstance().getBool("config.cfg", "game", "autoGrabIvy");

					// && binds tighter than ||. Either up is held and the last side jump is older
					// than m_sideJumpDurationBeforeGrab, or auto-grab is on, the ivy was not just
					// released, no vertical input is given and the player is airborne.
					if (m_vertical == 1.0f && m_sideJumpAge > m_sideJumpDurationBeforeGrab ||
						(autoGrabIvy && !m_justLetGoIvy && m_vertical == 0.0f && !m_movementComponent.getIsGrounded()))
					{
						// Sit only on top of climb zone
						if (m_movementComponent.getCurrentSpeed().y <= m_movementComponent.m_climbVerticalSpeed &&
						    m_subState != TicTacSubStates.sitting &&
							m_subState != TicTacSubStates.sleeping &&
							m_subState != TicTacSubStates.standingUp)
						{
							// If going up and entering climbing zone set to climbing state
							m_state = TicTacStates.climbing;
						}
					}

					// Reads as "not climbing, or grounded while pressing down". Pressing down on
					// the ground inside a climb zone hands control back to the grounded state.
					if (m_state != TicTacStates.climbing || m_movementComponent.getIsGrounded() && m_vertical == -1.0f)
					{
						// If not already climbing or down key pressed when grounded
						// use state based on grounding
						m_state = newState;
					}
				}
				else
				{
					// When not in climbing zone, stop keeping let go flag
					m_justLetGoIvy = false;

					// Keep the x second duration above threshold when no climb zone. Otherwise climbing zones break
					m_sideJumpAge = m_sideJumpDurationBeforeGrab + Time.deltaTime;

					// Set state based on grounding
					m_state = newState;
				}
			}
		}
		
		// Update sub state based on state change
		switch (m_state)
		{
			case TicTacStates.inAir:
			{
				updateAirStates();
				break;
			}
			case TicTacStates.onSlope:
			{
				updateSlopeStates();
				break;
			}
			case TicTacStates.onGround:
			{
				// Idle age advances only in this first pass; the second pass in
				// postMovementStatesUpdate adds no time.
				m_idleAge += Time.deltaTime;
				updateGroundStates();
				break;
			}
			case TicTacStates.climbing:
			{
				updateClimbingStates();
				break;
			}
			case TicTacStates.onLedge:
			{
				updateLedgeStates();
				break;
			}
			case TicTacStates.dead:
			{
				updateDeadState();
				break;
			}
			case TicTacStates.scripted:
			{
				updateScriptedStated();
				break;
			}
		}
	}

	private void updateComponents()
	{
		// Update movement before components update so that TicTacSubStates switches can be based on speed
		m_movementComponent.update();

		m_soundComponent.update();
		m_throwComponent.update();
		m_emitterComponent.update();

		// Update animations before, so that movement can check if an animation is over
		m_animationComponent.update();
		
		// The sub-state handlers already ran in updateStates and run again here after movement.
		// Each runs twice per frame except in the dead and scripted states.
		postMovementStatesUpdate();

		// Update animation once again so that it reflects any change due to state update
		m_animationComponent.update();
	}

	private void endUpdates()
	{
		// Set falling position only on falling state transition
		if (m_frameStartVerticalSpeed >= 0.0f && m_movementComponent.getCurrentSpeed().y < 0.0f)
		{
			m_startFallingPosition = transform.position;
		}
	}

	// When Tic Tac is in Air
	private void updateAirStates()
	{
		// No jump while in the air
		m_jump = false;

		if (m_vertical <= 0.0f)
		{
			// Reset side jump age
			m_sideJumpAge = m_sideJumpDurationBeforeGrab + Time.deltaTime;
		}

		switch (m_subState)
		{
			case TicTacSubStates.jumping:
			{
				// Switch to falling state ?
				Vector2 currentSpeed = m_movementComponent.getCurrentSpeed();
				if (currentSpeed.y < 0.0f)
				{
					// Start falling
					m_subState = TicTacSubStates.falling;
				}
				else if (TipTrigger.needGotItMessages())
				{
					MessageSender.broadcastMessage(MessageType.gotItJump);
				}

				break;
			}
			case TicTacSubStates.falling:
			{
				// Stay falling
				break;
			}
			case TicTacSubStates.throwing:
			case TicTacSubStates.runningThrow:
			{
				// Default to falling when throw animation is over
				if (m_spriteAnimationComponent.isCurrentAnimationFinished())
				{
					m_subState = TicTacSubStates.falling;
				}

				break;
			}
			default:
			{
				// Upward or downward jump?
				if (m_movementComponent.getCurrentSpeed().y > 0.0f)
				{
					m_subState = TicTacSubStates.jumping;
				}
				else
				{
					m_subState = TicTacSubStates.falling;
				}

				break;
			}
		}
	}

	// When Tic Tac is on a slope
	private void updateSlopeStates()
	{
		// Wait until Tic Tac lands on the ground to consider its starting
		// free falling position as a death point
		m_startFallingPosition = Vector3.zero;

		// Also reset frame start vertical speed
		m_frameStartVerticalSpeed = 0.0f;

		// Reset let go ivy flag
		m_justLetGoIvy = false;

		// Cannot jump or climb on slopes
		// just wait until velocity can move them
		switch (m_subState)
		{
			case TicTacSubStates.sliding:
			{
				// Vertical input is zeroed on slopes every frame, so down can neither sit nor drop
				// there.
				m_vertical = 0.0f;
				if (m_throw)
				{
					m_subState = TicTacSubStates.slideThrow;
				}
				break;
			}
			case TicTacSubStates.throwing:
			case TicTacSubStates.slideThrow:
			{
				m_vertical = 0.0f;
				if (m_spriteAnimationComponent.isCurrentAnimationFinished())
				{
					m_subState = TicTacSubStates.sliding;
				}
				break;
			}
			default:
			{
				m_vertical = 0.0f;
				m_subState = TicTacSubStates.sliding;
				break;
			}
		}
	}
	
	// When Tic Tac is on the ground
	private void updateGroundStates()
	{
		// Killed if fell too high?
		if (m_startFallingPosition != Vector3.zero)
		{
			if (m_startFallingPosition.y - transform.position.y > m_fallHeightToDie)
			{
				m_state = TicTacStates.dead;
				m_subState = TicTacSubStates.dying;
				clearInputs();
				// Returns before the reset below so m_startFallingPosition survives for the death
				// log in updateDeadState.
				return;
			}
		}

		// Wait until Tic Tac lands on the ground to consider its starting 
		// free falling position as a death point
		m_startFallingPosition = Vector3.zero;

		// Also reset frame start vertical speed
		m_frameStartVerticalSpeed = 0.0f;

		// Reset let go ivy flag
		m_justLetGoIvy = false;

		switch (m_subState)
		{
			case TicTacSubStates.idle:
			{
				// Reset idle age if anything else was before
				if (m_previousSubState != TicTacSubStates.idle)
				{
					m_idleAge = 0.0f;
				}

				// Start running if still or in opposite direction
				Vector2 speed = m_movementComponent.getCurrentSpeed();
				if (speed.x != 0.0f || m_horizontal != 0.0f)
				{
					m_subState = TicTacSubStates.running;
				}

				// Cannot sit when on a climb zone on top
				else if (m_vertical == -1.0f && (!m_isInClimbZone || m_idleAge > m_groundedDurationBeforeAllowedToSit))
				{
					// Sit then
					m_horizontal = 0.0f;
					m_jump = false;
					m_throw = false;
					m_throwHold = false;
					m_throwReleased = false;
					m_subState = TicTacSubStates.sitting;
				}

				// Sit if idling too long
				else if (m_idleAge > m_durationBeforeSitting && m_subState != TicTacSubStates.sitting && m_subState != TicTacSubStates.sleeping)
				{
					m_subState = TicTacSubStates.sitting;
				}

				break;
			}
			case TicTacSubStates.running:
			{
				// Stop if speed is zero
				Vector2 currentSpeed = m_movementComponent.getCurrentSpeed();
				if (currentSpeed.x == 0.0f)
				{
					m_subState = TicTacSubStates.idle;
				}
				else if (TipTrigger.needGotItMessages())
				{
					MessageSender.broadcastMessage(MessageType.gotItLeftRight);
				}
				break;
			}
			case TicTacSubStates.sitting:
			{
				// Inputs are ignored when sitting (except for up and left/right)
				m_throwHold = false;
				m_throwReleased = false;
				m_jump = false;

				// Stand up?
				if ((m_vertical == 1.0f || m_horizontal != 0.0f))
				{
					m_subState = TicTacSubStates.standingUp;
				}
				// Sleep if sitting too long
				else if (m_spriteAnimationComponent.getElapsedTimeSinceStartPlaying() > m_durationBeforeSleep)
				{
					m_subState = TicTacSubStates.sleeping;
				}

				// Cleared after the stand-up check, so the input still wakes the player but does
				// not move it.
				m_horizontal = 0.0f;
				m_throw = false;

				break;
			}
			case TicTacSubStates.sleeping:
			{
				// Inputs are ignored when sleeping (except for up and left/right)
				m_throwHold = false;
				m_throwReleased = false;
				m_jump = false;

				// Stand up?
				if ((m_vertical == 1.0f || m_horizontal != 0.0f))
				{
					m_subState = TicTacSubStates.standingUp;
				}

				m_horizontal = 0.0f;
				m_throw = false;

				break;
			}
			case TicTacSubStates.standingUp:
			{
				// Inputs are ignored when standing up
				m_throw = false;
				m_throwHold = false;
				m_throwReleased = false;
				m_jump = false;

				m_horizontal = 0.0f;
				m_vertical = 0.0f;
				
				if (m_spriteAnimationComponent.isCurrentAnimationFinished())
				{
					m_subState = TicTacSubStates.idle;
				}

				break;
			}
			case TicTacSubStates.throwing:
			case TicTacSubStates.runningThrow:
			{
				// Wait end of anim before returning to running state
				if (m_spriteAnimationComponent.isCurrentAnimationFinished())
				{
					// Standing still or running
					Vector2 speed = m_movementComponent.getCurrentSpeed();
					if (speed.x == 0.0f)
					{
						m_subState = TicTacSubStates.idle;
					}
					else
					{
						m_subState = TicTacSubStates.running;
					}
				}

				break;
			}
			default:
			{
				// Standing still or running
				if (m_movementComponent.getCurrentSpeed().x == 0.0f)
				{
					m_subState = TicTacSubStates.idle;
				}
				else
				{
					m_subState = TicTacSubStates.running;
				}

				break;
			}
		}

		// Reset idle age when not idle
		if (m_subState != TicTacSubStates.idle)
		{
			m_idleAge = 0.0f;
		}
	}
	
	// When Tic Tac is in climbing state
	private void updateClimbingStates()
	{
		// Wait until Tic Tac lands on the ground to consider its starting 
		// free falling position as a death point
		m_startFallingPosition = Vector3.zero;

		// Also reset frame start vertical speed
		m_frameStartVerticalSpeed = 0.0f;

		switch (m_subState)
		{
			case TicTacSubStates.climbing:
			case TicTacSubStates.idleClimbing:
			{
				// Directional messages?
				if (TipTrigger.needGotItMessages())
				{
					if (m_vertical > 0.0f)
					{
						MessageSender.broadcastMessage(MessageType.gotItClimbingUp);
					}
					else if (m_vertical < 0.0f)
					{
						MessageSender.broadcastMessage(MessageType.gotItClimbingDown);
					}
				}

				// Jump off the climb zone
				if (m_jump)
				{
					// Reset state to get idle on next update
					m_state = TicTacStates.onGround;
					m_subState = TicTacSubStates.jumping;

					// Left or right jump?
					if (m_horizontal != 0.0f)
					{
						// Do nothing if climb up
						if (m_vertical <= 0.0f)
						{
							// Reset side jump age
							m_sideJumpAge = 0.0f;
							
							// Set side jump
							m_movementComponent.setSideJump(true);
						}
					}
					else if (m_vertical < 0.0f)
					{
						// Down jump: trigger unavailable animation
						m_state = TicTacStates.inAir;
						m_subState = TicTacSubStates.falling;
					}

					// Let go ivy either up or down for auto grab ivy false
					m_justLetGoIvy = true;
				}
				else if (m_jumpHold && m_vertical == -1.0f)
				{
					// Jump down if hold jump and down
					m_state = TicTacStates.inAir;
					m_subState = TicTacSubStates.falling;
					m_justLetGoIvy = true;
				}
				else
				{
					m_justLetGoIvy = false;

					// Reset states according to input and ongoing state
					if (m_throw)
					{
						m_subState = TicTacSubStates.climbingThrow;
					}
					else if (m_horizontal != 0.0f || m_vertical != 0.0f)
					{						
						m_subState = TicTacSubStates.climbing;
					}
					else
					{
						m_subState =TicTacSubStates.idleClimbing;
					}
				}

				break;
			}
			case TicTacSubStates.climbingThrow:
			{
				// Jump off the climb zone
				if (m_jump)
				{
					// Set state and wait for next update to change
					m_state = TicTacStates.onGround;
					m_subState = TicTacSubStates.jumping;

					if (m_vertical == 0.0f && m_horizontal != 0.0f)
					{						
						// Set side jump
						m_movementComponent.setSideJump(true);
						m_justLetGoIvy = true;
					}
					else if (m_vertical < 0.0f)
					{
						// Down jump: trigger unavailable animation
						m_state = TicTacStates.inAir;
						m_subState = TicTacSubStates.falling;
						m_justLetGoIvy = true;
					}
				}
				else if (m_jumpHold && m_vertical == -1.0f)
				{
					// Jump down if hold jump and down
					m_state= TicTacStates.inAir;
					m_subState = TicTacSubStates.falling;
					m_justLetGoIvy = true;
				}
				// Wait for end of animation before returning to idle
				else if (m_spriteAnimationComponent.isCurrentAnimationFinished())
				{
					m_subState = TicTacSubStates.idleClimbing;
				}

				break;
			}
			default:
			{
				// Start climbing as soon as inputs are on
				m_justLetGoIvy = false;
				if (m_horizontal != 0.0f || m_vertical != 0.0f)
				{						
					m_subState = TicTacSubStates.climbing;
				}
				else
				{
					m_subState =TicTacSubStates.idleClimbing;
				}

				break;
			}
		}
	}

	// When Tic Tac is in ledge state
	private void updateLedgeStates()
	{
		// Wait until Tic Tac lands on the ground to consider its starting 
		// free falling position as a death point
		m_startFallingPosition = Vector3.zero;

		// Also reset frame start vertical speed
		m_frameStartVerticalSpeed = 0.0f;

		// Reset let go ivy flag
		m_justLetGoIvy = false;

		switch (m_subState)
		{
			case TicTacSubStates.onLedge:
			{
				// Jump
				if (m_jump)
				{
					// Assume we're not in a ledge zone
					m_vertical = 1.0f;
					m_state = TicTacStates.onGround;
					m_subState = TicTacSubStates.jumping;
				}
				// Fall or climb down
				else if (m_vertical == -1.0f)
				{
					if (m_isInClimbZone)
					{
						// Climb down logic: like climb anim
						m_state = TicTacStates.climbing;
						m_subState = TicTacSubStates.climbing;
					}
					else
					{
						// Fall logic
						m_state = TicTacStates.inAir;
						m_subState = TicTacSubStates.falling;
					}
				}
				// Climb up
				else if (m_vertical == 1.0f && m_isInClimbZone)
				{
					// Climb up logic: like climb anim
					m_state = TicTacStates.climbing;
					m_subState = TicTacSubStates.climbing;
				}
				// Throw
				else if (m_throw)
				{
					// Ledge throw logic
					m_subState = TicTacSubStates.ledgeThrow;
				}

				break;
			}
			case TicTacSubStates.ledgeThrow:
			{
				// Jump
				if (m_jump)
				{
					// Assume we're not in a ledge zone
					m_vertical = 1.0f;
					m_state = TicTacStates.onGround;
					m_subState = TicTacSubStates.jumping;
				}
				// Fall or climb down
				else if (m_vertical == -1.0f)
				{
					if (m_isInClimbZone)
					{
						// Climb down logic: like climb anim
						m_state = TicTacStates.climbing;
						m_subState = TicTacSubStates.climbing;
					}
					else
					{
						// Fall logic
						m_state = TicTacStates.inAir;
						m_subState = TicTacSubStates.falling;
					}
				}
				// Climb
				else if (m_vertical == 1.0f && m_isInClimbZone)
				{
					// Climb up logic: like climb anim
					m_state = TicTacStates.climbing;
					m_subState = TicTacSubStates.climbing;
				}
				// Wait for end of animation before returning to idle
				else if (m_spriteAnimationComponent.isCurrentAnimationFinished())
				{
					m_subState = TicTacSubStates.onLedge;
				}

				break;
			}
			default:
			{
				// Start on ledge right away
				m_subState = TicTacSubStates.onLedge;

				break;
			}
		}
	}

	// When Tic Tac is dead
	private void updateDeadState()
	{
		m_deadAge += Time.deltaTime;

		// Also reset frame start vertical speed
		m_frameStartVerticalSpeed = 0.0f;

		// Reset let go ivy flag
		m_justLetGoIvy = false;

		// Clear inputs
		clearInputs();

		switch (m_subState)
		{
			case TicTacSubStates.dying:
			{
				LogManager.getInstance().log("log.txt", "Death "+SceneManager.ms_currentSceneName+
                    "\r\n\tFalling from "+(m_startFallingPosition- SceneManager.getCurrentScene().transform.position).ToString()+
                    "\r\n\tto "+(transform.position- SceneManager.getCurrentScene().transform.position).ToString()+
                    "\r\n\tRespawn at "+(SceneManager.ms_spawnPosition- SceneManager.getCurrentScene().transform.position).ToString(), 
					true);

				// Forces one last clock wave before blocking further ones. The other death causes
				// block waves without forcing one.
				forceClockWave();
				WavesManager.getInstance().m_isActive = false;
				setPreventClockWaves(true);
				lockInputs();

				// Revert emitters (they already play disappear anim)
				// => lose kill wave
				revertEmitters();

				// Count death
				m_deathCount++;

				// Start big wave dying anim
				m_subState = TicTacSubStates.dead;
				break;
			}
			case TicTacSubStates.dead:
			{
				// Start disappear anim
				if (m_deadAge > 2.0f) 
				{
					PathNavigator.resetAllPathNavigators();
					MessageSender.broadcastMessage(MessageType.disableMask);
					SceneManager.respawn();
					transform.position = SceneManager.ms_spawnPosition;
					m_cameraManagerComponent.allowPlayerCameraMovement();
					m_cameraManagerComponent.setTargetToTicTac();
					m_subState = TicTacSubStates.respawning;
				}
				break;
			}
			case TicTacSubStates.fallingToDeath:
			{
				WavesManager.getInstance().m_isActive = false;
				setPreventClockWaves(true);
				lockInputs();

				LogManager.getInstance().log("log.txt", "Death "+SceneManager.ms_currentSceneName+
                    "\r\n\tFalling from "+(m_startFallingPosition- SceneManager.getCurrentScene().transform.position).ToString()+
				    "\r\n\tto "+(transform.position- SceneManager.getCurrentScene().transform.position).ToString()+
                    "\r\n\tRespawn at "+(SceneManager.ms_spawnPosition- SceneManager.getCurrentScene().transform.position).ToString(), 
					true);

				revertEmitters();
				m_deathCount++;
				m_subState = TicTacSubStates.fallingDead;
				break;
			}
			case TicTacSubStates.fallingDead:
			{
				if (m_deadAge > 2.0f) 
				{
					PathNavigator.resetAllPathNavigators();
					MessageSender.broadcastMessage(MessageType.disableMask);
					SceneManager.respawn();
					transform.position = SceneManager.ms_spawnPosition;
					m_cameraManagerComponent.allowPlayerCameraMovement();
					m_cameraManagerComponent.setTargetToTicTac();
					m_subState = TicTacSubStates.respawning;
				}
				break;
			}
			case TicTacSubStates.hitByBlock:
			{
				WavesManager.getInstance().m_isActive = false;
				setPreventClockWaves(true);
				lockInputs();

				LogManager.getInstance().log("log.txt", "Death "+SceneManager.ms_currentSceneName+
				    "\r\n\tHit by block. Fall from "+(m_startFallingPosition- SceneManager.getCurrentScene().transform.position).ToString()+
                    "\r\n\tHit at "+(transform.position- SceneManager.getCurrentScene().transform.position).ToString()+
                    "\r\n\tRespawn at "+(SceneManager.ms_spawnPosition- SceneManager.getCurrentScene().transform.position).ToString(), 
					true);

				revertEmitters();
				m_deathCount++;
				m_subState = TicTacSubStates.hitByBlockDead;
				break;
			}
			case TicTacSubStates.hitByBlockDead:
			{
				if (m_deadAge > 2.0f)
				{
					PathNavigator.resetAllPathNavigators();
					MessageSender.broadcastMessage(MessageType.disableMask);
					SceneManager.respawn();
					transform.position = SceneManager.ms_spawnPosition;
					m_cameraManagerComponent.allowPlayerCameraMovement();
					m_cameraManagerComponent.setTargetToTicTac();
					m_subState = TicTacSubStates.respawning;
				}
				break;
			}
			case TicTacSubStates.respawning:
			{
				// Respawn after x seconds
				if (m_deadAge > m_respawnWaitDuration)
				{
					MessageSender.broadcastMessage(MessageType.enableMask);
					WavesManager.getInstance().m_isActive = true;
					setPreventClockWaves(false);
					forceClockWave();
					m_deadAge = 0.0f;
					// The player restarts grounded and asleep; up or left/right wakes it through
					// standingUp.
					m_state = TicTacStates.onGround;
					m_subState = TicTacSubStates.sleeping;

					// Drops zone flags and pins the side-jump age, so no zone entered before death
					// carries over to the spawn point.
					clearReferences();
					// Inputs locked at death are unlocked only here.
					unlockInputs();
				}
				break;
			}
		}
		
		// Wait until Tic Tac lands on the ground to consider its starting 
		// free falling position as a death point
		m_startFallingPosition = Vector3.zero;
	}

	// When Tic Tac is in scripted state
	private void updateScriptedStated()
	{
		// Wait until Tic Tac lands on the ground to consider its starting 
		// free falling position as a death point
		m_startFallingPosition = Vector3.zero;
		
		// Also reset frame start vertical speed
		m_frameStartVerticalSpeed = 0.0f;

		// Reset let go ivy flag
		m_justLetGoIvy = false;

		// Keep the x second duration above threshold when no climb zone. Otherwise climbing zones break
		m_sideJumpAge = m_sideJumpDurationBeforeGrab + Time.deltaTime;
	}

	// State is only decided on player input so as to keep it consistent at the end of a frame
	// Sub States are updated during state update
	private void postMovementStatesUpdate()
	{
		// If not on climb zone, on ledge, dead or scripted, and not grounded: we're in the air
		if (m_state != TicTacStates.climbing &&
		    m_state != TicTacStates.onLedge &&
		    m_state != TicTacStates.dead &&
		    m_state != TicTacStates.scripted &&
		    !m_movementComponent.getIsGrounded())
		{
			// Any state other than ivy, ledge, dead or scripted becomes inAir as soon as movement
			// reports no ground contact.
			m_state = TicTacStates.inAir;
		}

		// Start throw?
		if (m_throw &&
		    m_subState != TicTacSubStates.throwing &&
			m_subState != TicTacSubStates.climbingThrow &&
			m_subState != TicTacSubStates.ledgeThrow &&
			m_subState != TicTacSubStates.slideThrow)
		{
		    // A new throw replaces the sub-state unless one of these throws is already playing.
		    // Horizontal speed picks a standing or a running throw.
		    if (getCurrentSpeed().x == 0.0f)
			{
				m_subState = TicTacSubStates.throwing;
			}
			else
			{
				m_subState = TicTacSubStates.runningThrow;
			}
		}

		switch (m_state)
		{
			case TicTacStates.inAir:
			{
				updateAirStates();
				break;
			}
			case TicTacStates.onSlope:
			{
				updateSlopeStates();
				break;
			}
			case TicTacStates.onGround:
			{
				updateGroundStates();
				break;
			}
			case TicTacStates.climbing:
			{
				updateClimbingStates();
				break;
			}
			case TicTacStates.onLedge:
			{
				updateLedgeStates();
				break;
			}
			case TicTacStates.dead:
			{
				// update elsewhere
				break;
			}
			case TicTacStates.scripted:
			{
				// No update
				break;
			}
		}
		
		// Keep prev state for state transition
		m_previousSubState = m_subState;
	}

	// Setter and getter for state
	public TicTacStates getState()
	{
		return (m_state);
	}
	
	public void setState(TicTacStates state)
	{
		m_state = state;
	}

	// Getter for sub-state
	public TicTacSubStates getSubState()
	{
		return (m_subState);
	}

	// Setter for sub-state
	public void setSubState(TicTacSubStates subState)
	{
		m_subState = subState;
	}

	// Climb zone handling
	public void enterClimbZone(GameObject climbZone)
	{
		// Climbing only allowed if not dead or in scripted sequence
		if (m_state != TicTacStates.dead &&
		    m_state != TicTacStates.scripted)
		{
			m_movementComponent.setClimbZone(climbZone);
			m_isInClimbZone = true;
		}
	}
	
	public void exitClimbZone(GameObject climbZone)
	{
		// Only the zone that movement currently tracks is cleared. Leaving an older zone after
		// entering a newer one leaves the newer one active.
		if (climbZone == m_movementComponent.getClimbZone())
		{
			m_movementComponent.setClimbZone(null);
			m_isInClimbZone = false;
		}
	}

	// Ledge zone handling
	public void enterLedgeZone(GameObject ledgeZone)
	{
		// Ledge grab only allowed if not dead or in scripted sequence
		if (m_state != TicTacStates.dead &&
		    m_state != TicTacStates.scripted)
		{
			m_movementComponent.setLedgeZone(ledgeZone);
			m_isInLedgeZone = true;
		}
	}
	
	public void exitLedgeZone(GameObject ledgeZone)
	{
		if (ledgeZone == m_movementComponent.getLedgeZone())
		{
			m_movementComponent.setLedgeZone(null);
			m_isInLedgeZone = false;
		}
	}

	public float	getHorizontal()
	{
		return (m_horizontal);
	}
	
	public float	getVertical()
	{
		return (m_vertical);
	}

	public bool getJump()
	{
		return (m_jump);
	}

	public bool getThrow()
	{
		return (m_throw);
	}
	
	public void		setThrow(bool throwFlag)
	{
		m_throw = throwFlag;
	}

	public bool		getThrowHold()
	{
		return (m_throwHold);
	}

	public bool		getThrowReleased()
	{
		return (m_throwReleased);
	}

	public bool		getThrowEmitter()
	{
		return (m_throwEmitter);
	}

	public bool		getSilence()
	{
		return (m_silence);
	}

	public Vector2	getMousePosition()
	{
		return (m_mousePosition);
	}

	public bool getCameraButtonDown()
	{
		return (m_cameraButtonDown);
	}

	public bool getCameraButtonHold()
	{
		return (m_cameraButtonHold);
	}

	public Vector2 getAim()
	{
		return (new Vector2(m_aimHorizontal, m_aimVertical));
	}

	public void lockInputs()
	{
		m_inputsLocked = true;
	}

	public void unlockInputs()
	{
		m_inputsLocked = false;
	}

	public void allowJump(bool allow)
	{
		m_allowJump = allow;
	}

	public void forceClockWave()
	{
		m_soundComponent.forceClockWave();
	}

	public void setPreventClockWaves(bool prevent)
	{
		m_soundComponent.setPreventClockWaves(prevent);
	}

	public void centerCamera()
	{
		m_cameraManagerComponent.center();
	}

	public bool hasRocks()
	{
		return (m_throwComponent.m_rockCount != 0);
	}

	public void pickUpEmitterFragment(int ID)
	{
		// Staged until commitEmitters or revertEmitters runs. The same ID added twice is staged
		// twice.
		m_tempEmitters.Add(ID);
		m_emitterComponent.pickUpEmitterFragment();
	}

	public bool hasPickedUpEmitterFragment(int ID)
	{	
		return (m_emitterFragmentIDs.Contains(ID));
	}

	public List<int> getEmitterFragmentIDsList()
	{
		return (m_emitterFragmentIDs);
	}

	public void setEmitterFragmentIDsList(List<int> emitterFragmentsIDs)
	{
		// Keeps the caller's list itself and discards staged fragments without reverting them.
		m_emitterFragmentIDs = emitterFragmentsIDs;
		m_tempEmitters.Clear();
	}

	public void allowToUseEmitterFragments(bool allow)
	{
		m_emitterComponent.activate(allow);
	}

	public bool hasEmitter()
	{
		return (m_emitterComponent.isActive());
	}

	public int getEmitterFragmentsCount()
	{
		return (m_emitterComponent.getFragmentsCount());
	}

	public void setEmitterFragmentsCount(int fragmentsCount)
	{
		m_emitterComponent.setFragmentsCount(fragmentsCount);
	}
	
	public bool	getCameraResetButtonDown()
	{
		return (m_resetCamera);
	}
	
	public void teleportTo(Vector3 position)
	{
		// Keep player on z = 0
		position.z = 0.0f;
		transform.position = position;

		// Don't kill and respawn Tic there
		m_startFallingPosition = position;
	}
	
	public void scriptedSequenceStarted()
	{
		m_state = TicTacStates.scripted;
	}
	
	public void scriptedSequenceEnded(TicTacStates state, TicTacSubStates subState)
	{
		setState(state);
		setSubState(subState);
	}
	
	public void moveToTheGround()
	{
		m_movementComponent.addExternalMovement(Vector3.down * 100.0f);
	}
	
	public void setMaskOpacity(float opacity)
	{
		// Color * float scales all four channels and both colors have alpha 1, so alpha stays 1.
		// Opacity 0 gives black, 1 gives white, and 0.5 gives (0.5, 0.5, 0.5, 1).
		m_material.SetColor("_color", new Color(1.0f, 1.0f, 1.0f) * opacity + new Color(0.0f, 0.0f, 0.0f) * (1.0f - opacity)); 
	}
	
	public bool isInClimbZone()
	{
		return (m_isInClimbZone);
	}
	
	public void enterWaterZone()
	{
		m_isInWaterZone = true;
	}

	public void exitWaterZone()
	{
		m_isInWaterZone = false;
	}

	public bool isInWaterZone()
	{
		return (m_isInWaterZone);
	}

	public bool isInVoid()
	{
		return (m_isInVoid);
	}

	public void clearReferences()
	{
		m_isInClimbZone = false;
		m_movementComponent.setClimbZone(null);
		m_isInLedgeZone = false;
		m_movementComponent.setLedgeZone(null);
		exitWaterZone();

		// Avoid climbing right after because of 0.4 sec check counter
		m_sideJumpAge = m_sideJumpDurationBeforeGrab + Time.deltaTime;
	}

	public void clearRocks()
	{
		m_throwComponent.clear();
	}

	public bool isDead()
	{
		return (m_state == TicTacStates.dead);
	}

	public void removeRock(GameObject rock)
	{
		m_throwComponent.removeRock(rock);
	}

	public Bounds getVolumeBounds()
	{
		return (m_volumeBoundsComponent.getBounds());
	}
	
	public Vector2 getCurrentSpeed()
	{
		return (m_movementComponent.getCurrentSpeed());
	}

	public void setSouvenirsStates(List<SouvenirState> souvenirsStates)
	{
		// Keeps the caller's list itself, so later changes through either reference are shared.
		m_souvenirsStates = souvenirsStates;
	}

	public List<SouvenirState> getSouvenirsStates()
	{
		return (m_souvenirsStates);
	}

	public void	setSouvenirStates(int index, bool found, bool solved)
	{
		// index must lie within the current list, which setSouvenirsStates may have replaced with
		// a list of another size.
		m_souvenirsStates[index].m_found = found;
		m_souvenirsStates[index].m_solved = solved;
	}

	public void deactivateCollider()
	{
		collider.enabled = false;
	}

	public void activateCollider()
	{
		collider.enabled = true;
	}

	void OnTriggerEnter(Collider other)
	{
		// Enter let go ledge zone?
		if (other.CompareTag("letGoLedgeZone"))
		{
			m_isInLetGoLedgeZone = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		// Exit let go ledge zone?
		if (other.CompareTag("letGoLedgeZone"))
		{
			m_isInLetGoLedgeZone = false;
		}
	}

	public void commitEmitters()
	{
		foreach (int emitterID in m_tempEmitters)
		{
			// Copies staged IDs into the kept list without checking for duplicates.
			m_emitterFragmentIDs.Add(emitterID);
		}

		m_tempEmitters.Clear();
	}

	public void revertEmitters()
	{
		foreach (int emitterID in m_tempEmitters)
		{
			Collectible.setActive(emitterID, true);
			m_emitterComponent.removeEmitter();
		}

		m_tempEmitters.Clear();
	}

	public void setDeathCount(int count)
	{
		m_deathCount = count;
	}

	public int getDeathCount()
	{
		return (m_deathCount);
	}

	public float getRightStickMovementDuration()
	{
		return (m_rightStickMoveDuration);
	}
}
