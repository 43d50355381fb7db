/*
 * Moves a 2D character each frame with a CharacterController, locked to the z = 0 plane. update()
 * reads input from TicTacManager, picks the movement routine for the manager's current state, then
 * applies the result. The result is held in m_movement as a velocity in units per second.
 * updateGroundInfos() classifies ground contact from three downward rays and stores the chosen hit
 * in m_raycastResult, which the ground, slope and collision code read later. Grounding is cleared
 * by the ray test and by jumps, and is set again only in OnControllerColliderHit when Move touches
 * a floor.
 */
using UnityEngine;

public class TicTacMovements : MonoBehaviour
{	
	private struct RaycastResult
	{
		/// <summary>
		/// Surface normal of the ray hit, or Vector3.zero when the ray hit nothing.
		/// </summary>
		public Vector3 normal;
		/// <summary>
		/// Distance from the bottom of the capsule to the hit. It is negative when the surface is
		/// above the capsule bottom, and Mathf.Infinity on a miss.
		/// </summary>
		public float distanceFromGround;
	}
	
	private float m_inputHorizontalDirection = 0f;
	private bool m_inputJump = false;
	private float m_currentHorizontalSpeed = 0f;
	private float m_currentVerticalSpeed = 0f;
	private bool m_isGrounded = true;
	private GameObject m_climbZone = null;
	private GameObject m_ledgeZone = null;
	private bool m_sideJump = false;
	/// <summary>
	/// Extra speed allowed above m_horizontalSpeed while in air. It is set by jumps and cleared by
	/// every non-air routine.
	/// </summary>
	private float m_currentBoostValue = 0f;
	/// <summary>
	/// Closest of the three hits from updateGroundInfos. movementOnGround, movementOnSlope and
	/// OnControllerColliderHit read it.
	/// </summary>
	private RaycastResult m_raycastResult;
	
	public float m_horizontalSpeed = 2f;
	public float m_horizontalAcceleration = 10f;
	public float m_horizontalDeceleration = 20f;
	public float m_jumpSpeed = 5f;
	public float m_slopeJumpSpeed = 6f;
	public float m_jumpForwardBoost = 0.75f;
	public float m_sideJumpVerticalSpeed = 3f;
	public float m_sideJumpForwardBoost = 2f;
	public float m_slopeJumpForwardBoost = 1.5f;
	public float m_maximumSlopeAngle = 45f;
	public float m_maximumSlopeSlideSpeed = 5f;
	public float m_groundToSlopeHorizontalSpeedFactor = 0.5f;
	public float m_maximumFallSpeed = 10f;
	public float m_gravity = 9.81f;
	public float m_gravityMultiplier = 1f;
	public float m_inAirFactor = 0.5f;
	public float m_inAirNoInputFactor = 0.1f;
	public float m_blockCornerEjectSpeed = 1.5f;
	public float m_climbVerticalSpeed = 1.1f;
	public float m_climbHorizontalSpeed = 1.1f;
	public float m_skinWidth = 0.01f;
	
	private Vector3 m_movement = Vector3.zero;
	/// <summary>
	/// Summed by addExternalMovement and cleared every frame in finalMovement.
	/// </summary>
	private Vector3 m_externalMovements = Vector3.zero;
	private Vector3 m_movementToApply = Vector3.zero;
	
	public float m_raycastLength = 0.05f;
	
	private Vector3 m_groundDirection = Vector3.right; // Current ground direction - NOT normal
	
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one that getInstance returns.
	/// </summary>
	private static TicTacMovements m_instance = null;
	private CharacterController m_characterController = null;
	
	private void Awake()
	{
		m_instance = this;
	}

	public static TicTacMovements getInstance()
	{
		return m_instance;
	}
	
	private void Start()
	{
		m_characterController = GetComponent<CharacterController>();
	}
	
	/// <summary>
	/// The order matters: input, then state movement, then the sum with external movement. Move
	/// scales by deltaTime, which turns the velocity into this frame's displacement. z is flattened
	/// before the move.
	/// </summary>
	public void update()
	{
		updateControls();
		computeMovements();
		finalMovement();
		transform.position = new Vector3 (transform.position.x, transform.position.y, 0);
	
		if (collider.enabled)
    		m_characterController.Move(m_movementToApply * Time.deltaTime);
	}
	
	
	
	// ------------------------------------------------- UPDATE ------------------------------------------------- //
		
		
		
	private void updateControls()
	{
		m_inputHorizontalDirection = TicTacManager.getInstance().getHorizontal();
		m_inputJump = TicTacManager.getInstance().getJump();
	}
	
	public TicTacStates updateGroundInfos()
	{
		// Casts three rays from the capsule centre, at +radius, 0 and -radius. Each is half the
		// height plus m_raycastLength long, so ground is found up to m_raycastLength below the
		// capsule bottom.
		RaycastResult rightResult = getGroundNormal(m_raycastLength + m_characterController.height * 0.5f, m_characterController.radius, false);
		RaycastResult middleResult = getGroundNormal(m_raycastLength + m_characterController.height * 0.5f);
		RaycastResult leftResult = getGroundNormal(m_raycastLength + m_characterController.height * 0.5f, -(m_characterController.radius), false);
	
		// Keeps the smallest distance. Because the compares are strict, a tie keeps right over
		// middle and middle over left.
		m_raycastResult = rightResult;
		if (m_raycastResult.distanceFromGround > middleResult.distanceFromGround)
		{
			m_raycastResult = middleResult;
		}
		if (m_raycastResult.distanceFromGround > leftResult.distanceFromGround)
		{
			m_raycastResult = leftResult;
		}
		
		m_groundDirection = Vector3.right;
		if (m_raycastResult.normal == Vector3.zero)
			m_isGrounded = false;
		else
			m_groundDirection = Vector3.Cross(m_raycastResult.normal, Vector3.forward);
		// Can't be hanging in air.
		if (!m_isGrounded)
		{
			return TicTacStates.inAir;
			
		}
		
		// Too steep slope.
		if (Vector3.Angle(m_raycastResult.normal, Vector3.up) > m_maximumSlopeAngle)
		{
			return TicTacStates.onSlope;
		}

		// A rising character that touches ground is still treated as airborne.
		if (m_currentVerticalSpeed > 0)
		{
			m_isGrounded = false;
			return TicTacStates.inAir;
		}
		return TicTacStates.onGround;
	}
	
	private void computeMovements()
	{
		TicTacStates state = TicTacManager.getInstance().getState();
		
		switch(state)
		{
			case TicTacStates.inAir:
				movementInAir();
				break;
			case TicTacStates.onSlope:
				movementOnSlope();
				break;
			case TicTacStates.onGround:
				movementOnGround();
				break;
			case TicTacStates.climbing:
				movementClimbing();
				break;
			case TicTacStates.onLedge:
				movementOnLedge();
				break;
			case TicTacStates.dead:
				movementDead();
				break;
			case TicTacStates.scripted:
				movementScripted();
				break;
			default:
				break;
		}
	}
	
	private void movementOnGround()
	{
		m_currentBoostValue = 0f;
		m_currentVerticalSpeed = 0f;
		
		computeHorizontalSpeed();
		// Ground speed is capped at m_horizontalSpeed. computeHorizontalSpeed only accelerates and
		// never caps.
		if (Mathf.Abs(m_currentHorizontalSpeed) > m_horizontalSpeed)
		{
			m_currentHorizontalSpeed = m_horizontalSpeed * Mathf.Sign(m_currentHorizontalSpeed);
		}
		
		if (m_inputJump)
		{
			if (m_sideJump)
			{
				m_currentVerticalSpeed = m_sideJumpVerticalSpeed;
				m_currentBoostValue = m_sideJumpForwardBoost;
			}
			else
			{
				m_currentVerticalSpeed = m_jumpSpeed;
				m_currentBoostValue = m_jumpForwardBoost;
			}
			m_isGrounded = false;
			if (m_inputHorizontalDirection != 0)
			{
				// The jump boost is added in the direction of the current speed, and only while
				// input is held. movementInAir lets the speed rise to this higher cap.
				m_currentHorizontalSpeed += Mathf.Sign(m_currentHorizontalSpeed) * m_currentBoostValue;
			}
			
			m_movement = new Vector3(m_currentHorizontalSpeed, m_currentVerticalSpeed);
		}
		else
		{
			m_movement = m_groundDirection * m_currentHorizontalSpeed;

			if (m_raycastResult.distanceFromGround > 0)
			{
				// This is not accumulated. It is a fixed one-frame downward push while hovering
				// above the ground, for example 9.81 × 0.02 ≈ 0.2 units/s at 50 fps.
				m_movement += new Vector3(0f, -m_gravity * m_gravityMultiplier * Time.deltaTime);
			}
			
			// Corner eject: when slow and nothing lies under the centre, the character is standing
			// on an edge. It is pushed toward the side that still has ground.
			if (Mathf.Abs(m_currentHorizontalSpeed) < m_blockCornerEjectSpeed)
			{
				RaycastResult middleResult = getGroundNormal(m_characterController.height * 0.5f + 0.2f, 0f, false);
				if (middleResult.normal == Vector3.zero)
				{
					float direction = 1f;
					RaycastResult leftResult = getGroundNormal(m_characterController.height * 0.5f + m_raycastLength, -m_characterController.radius, false);
					// If the left ray misses, the support is on the right, so direction is -1 and
					// the speed becomes +m_blockCornerEjectSpeed. The speed is overridden only
					// when stopped or moving toward the support. Moving away is left alone, so
					// walking off the edge still works.
					if (leftResult.distanceFromGround == Mathf.Infinity)
						direction = -1f;
					float currentDirection = 0;
					if (m_currentHorizontalSpeed != 0f)
						currentDirection = Mathf.Sign(m_currentHorizontalSpeed);
					
					if (currentDirection == 0 || currentDirection != direction)
						m_currentHorizontalSpeed = direction * -1f * m_blockCornerEjectSpeed;
					
					m_movement = m_groundDirection * m_currentHorizontalSpeed;
				}
			}
			if (m_movement != Vector3.zero)
			{
				float side = Mathf.Sign(m_movement.x);
				Vector3 raycastOrigin = transform.position + m_characterController.center;
				// The ray starts at the side of the capsule's bottom sphere and is cast along the
				// movement.
				raycastOrigin += new Vector3(side * m_characterController.radius, -(m_characterController.height * 0.5f - m_characterController.radius), 0f);
				Ray raycastRay = new Ray(raycastOrigin, m_movement.normalized);
				RaycastHit hit;
				if (Physics.Raycast(raycastRay, out hit, (m_movement.magnitude * Time.deltaTime) + m_skinWidth))
				{
					// Shortens the move to reach the obstacle this frame. For example, with a 0.01
					// hit at dt 0.02, the magnitude becomes 0.01 × 1.001 / 0.02 ≈ 0.5.
					m_movement = m_movement.normalized * (hit.distance * 1.001f / Time.deltaTime);
					m_currentHorizontalSpeed = 0f;
				}
			}
			if (m_movement.x != 0f)
			{
				float side = Mathf.Sign(m_movement.x);
				// Probes the ground where the leading edge will be next frame. If that ground
				// rises above the capsule bottom and is steeper than m_maximumSlopeAngle, all
				// movement stops.
				RaycastResult sideResult = getGroundNormal(m_characterController.height * 0.5f + m_raycastLength, ((m_characterController.radius + m_skinWidth) * side) + (m_movement.x * Time.deltaTime));
				if (sideResult.distanceFromGround < 0 && Vector3.Angle(sideResult.normal, Vector3.up) > m_maximumSlopeAngle)
				{
					m_currentHorizontalSpeed = 0;
					m_movement = Vector3.zero;
				}
			}
		}
	}
	
	private void movementOnSlope()
	{
		m_currentBoostValue = 0f;
		
		// Carried ground speed is scaled down every frame on a slope. With a factor of 0.5 it
		// halves each frame.
		m_currentHorizontalSpeed *= m_groundToSlopeHorizontalSpeedFactor;

		if (m_inputJump)
		{
			// The jump goes along the surface normal. On a 60° slope the normal is (0.866, 0.5),
			// so a speed of 6 gives (5.2, 3).
			Vector3 jumpOffSlope = m_raycastResult.normal * m_slopeJumpSpeed;
			m_currentVerticalSpeed = jumpOffSlope.y;
			m_currentHorizontalSpeed = jumpOffSlope.x;
			m_movement = new Vector3(m_currentHorizontalSpeed, m_currentVerticalSpeed);
			m_currentBoostValue = m_slopeJumpForwardBoost;
			
			m_isGrounded = false;
		}
		else
		{
			// Makes the ground direction point uphill. The negative vertical speed below then
			// turns it into downhill movement.
			if (m_groundDirection.y < 0)
			{
				m_groundDirection.Scale(new Vector3(-1, -1));;
			}
			
			// Slide speed builds with gravity down to -m_maximumSlopeSlideSpeed.
			m_currentVerticalSpeed += -m_gravity * m_gravityMultiplier * Time.deltaTime;
			if (m_currentVerticalSpeed < -m_maximumSlopeSlideSpeed)
				m_currentVerticalSpeed = -m_maximumSlopeSlideSpeed;
			m_movement = m_groundDirection * m_currentVerticalSpeed;
			
			// Still moving in horiztonal (ex : jump off the ground from a speed)
			if ((m_movement.x > 0 && m_currentHorizontalSpeed > 0) || (m_movement.x < 0 && m_currentHorizontalSpeed < 0)) // Vertical speed is already some horizontal speed.
				m_movement.x += m_currentHorizontalSpeed;
			else
				m_currentHorizontalSpeed = 0f;
		}
	}
	
	private void movementInAir()
	{
		// Air control uses a reduced factor, and an even smaller one when there is no input, so
		// speed drifts down slowly after a jump.
		float speedFactor = m_inAirFactor;
		if (m_inputHorizontalDirection == 0)
		{
			speedFactor = m_inAirNoInputFactor;
		}
		
		computeHorizontalSpeed(speedFactor);
		
		// The cap includes the jump boost. With the defaults it is 2 + 0.75 = 2.75 after a normal
		// jump.
		if (Mathf.Abs(m_currentHorizontalSpeed) > (m_horizontalSpeed + m_currentBoostValue))
		{
			m_currentHorizontalSpeed = (m_horizontalSpeed + m_currentBoostValue) * Mathf.Sign(m_currentHorizontalSpeed);
		}
		
		m_currentVerticalSpeed += -m_gravity * m_gravityMultiplier * Time.deltaTime;
		if (m_currentVerticalSpeed < -m_maximumFallSpeed)
			m_currentVerticalSpeed = -m_maximumFallSpeed;
		
		m_movement = new Vector3(m_currentHorizontalSpeed, m_currentVerticalSpeed);
	}
	
	/// <summary>
	/// Requires m_climbZone to be set and to have a collider. Velocity comes straight from the
	/// manager's axes.
	/// </summary>
	private void movementClimbing()
	{
		m_currentHorizontalSpeed = 0;
		m_currentVerticalSpeed = 0;
		
		float climbHorizontalMovement = TicTacManager.getInstance().getHorizontal() * m_climbHorizontalSpeed;
		float climbVerticalMovement = TicTacManager.getInstance().getVertical() * m_climbVerticalSpeed;
	
		Vector3 nextPosition = transform.position;
		nextPosition.y += climbVerticalMovement * Time.deltaTime;

		float distanceToBottom = m_characterController.height / 2.0f + m_characterController.center.y;
		// If the top of the capsule would pass the top of the climb zone's bounds, vertical
		// movement is zeroed for this frame.
		float topWallPosition = m_climbZone.collider.bounds.max.y;
		
		if (nextPosition.y + distanceToBottom > topWallPosition)
		{
			climbVerticalMovement = 0;
		}
			
		Vector3 testMovement = new Vector3(climbHorizontalMovement, climbVerticalMovement, 0);
		// Diagonal input is clamped to the larger climb speed. With (1,1) and 1.1 speeds the
		// magnitude would be 1.56, and it is scaled back to 1.1.
		if (testMovement.magnitude > Mathf.Max(m_climbHorizontalSpeed, m_climbVerticalSpeed))
			{
				testMovement = testMovement.normalized * Mathf.Max(m_climbHorizontalSpeed, m_climbVerticalSpeed);
				testMovement.z = 0;
			}
		
		m_movement = testMovement;
		
		m_currentBoostValue = 0f;
	}
	
	private void movementOnLedge()
	{
		m_currentHorizontalSpeed = 0;
		m_currentVerticalSpeed = 0;

		// Snaps the character onto the ledge zone's position every frame while hanging.
		if (m_ledgeZone != null)
			transform.position = m_ledgeZone.transform.position;
		
		m_movement = new Vector3(m_currentHorizontalSpeed, m_currentVerticalSpeed);
		
		m_currentBoostValue = 0f;
	}
	
	private void movementDead()
	{
		// While falling dead, horizontal speed decays at deceleration × m_inAirNoInputFactor (20 ×
		// 0.1 = 2 units/s²). It is zeroed when it would cross zero.
		if (TicTacManager.getInstance().getSubState() == TicTacSubStates.fallingDead || TicTacManager.getInstance().getSubState() == TicTacSubStates.fallingToDeath)
		{
			float currentDirection = (Mathf.Sign(m_currentHorizontalSpeed));
			m_currentHorizontalSpeed += -currentDirection*m_horizontalDeceleration*m_inAirNoInputFactor*Time.deltaTime;
			
			if (Mathf.Sign(m_currentHorizontalSpeed) != currentDirection)
				m_currentHorizontalSpeed = 0f;
			
		}
		else
			m_currentHorizontalSpeed = 0f;
		
		// Gravity builds here with no fall-speed cap. Being hit by a block freezes vertical motion
		// instead.
		if (TicTacManager.getInstance().getSubState() != TicTacSubStates.hitByBlockDead)
			m_currentVerticalSpeed += -m_gravity * m_gravityMultiplier * Time.deltaTime;
		else
			m_currentVerticalSpeed = 0;
			
		m_movement = new Vector3(m_currentHorizontalSpeed, m_currentVerticalSpeed, 0);
		
		m_currentBoostValue = 0f;
	}
	
	private void movementScripted()
	{
		m_currentHorizontalSpeed = 0;
		m_currentVerticalSpeed = 0;
		
		m_movement = Vector3.zero;
		
		m_currentBoostValue = 0f;
	}
	
	/// <summary>
	/// The input is reduced to -1, 0 or 1. With no input the speed decays to zero without
	/// overshooting. Input in the current direction, or from rest, accelerates the speed. Opposite
	/// input applies the larger deceleration rate toward the input, for a quicker turn. At factor 1
	/// and dt 0.02, acceleration adds 10 × 0.02 = 0.2 per frame.
	/// </summary>
	private void computeHorizontalSpeed(float speedFactor = 1f)
	{
		if (m_inputHorizontalDirection != 0f)
		{
			m_inputHorizontalDirection /= Mathf.Abs(m_inputHorizontalDirection);
		}
	
		// --------------
		// Decelerations
		float currentDirection = 0;
		if (m_currentHorizontalSpeed != 0f)
			currentDirection = Mathf.Sign(m_currentHorizontalSpeed);
		if (m_currentHorizontalSpeed != 0f && m_inputHorizontalDirection == 0f)
		{
			m_currentHorizontalSpeed += -currentDirection * m_horizontalDeceleration * speedFactor * Time.deltaTime;
		
			// Check if the deceleration has made the character pass to another direction.
			if (m_currentHorizontalSpeed != 0 && Mathf.Sign(m_currentHorizontalSpeed) != currentDirection)
				m_currentHorizontalSpeed = 0;
		}
		// The character is not moving
		else if (currentDirection == 0 || currentDirection == m_inputHorizontalDirection)
		{
			m_currentHorizontalSpeed += m_inputHorizontalDirection * m_horizontalAcceleration * speedFactor * Time.deltaTime;
		}
		else
		{
			m_currentHorizontalSpeed += m_inputHorizontalDirection * m_horizontalDeceleration * speedFactor * Time.deltaTime;
		}
	}
	
	private void finalMovement()
	{
		m_movementToApply = Vector3.zero;
		
		// With a zero deltaTime nothing is applied. External movements are still discarded below.
		if (Time.deltaTime != 0f)
		{
			m_movementToApply = m_movement + m_externalMovements;
		}
		
		m_externalMovements = Vector3.zero;
		// The side-jump flag lasts one frame. setSideJump must be called before update in the
		// frame where the jump happens.
		m_sideJump = false;
	}
	
	
	
	// ------------------------------------------------- GETTERS/STT ------------------------------------------------- //
	
	
	
	private RaycastResult getGroundNormal(float raycastLength, float sideOffset = 0f, bool drawRay = false)
	{
		RaycastResult result;
		result.normal = Vector3.zero;
		result.distanceFromGround = Mathf.Infinity;
		
		Vector3 VerticPosition = transform.position + m_characterController.center + new Vector3 (sideOffset, 0f);
		Ray ray = new Ray (VerticPosition, Vector3.down);
		RaycastHit hit;
		
		if (Physics.Raycast (ray, out hit, raycastLength))
		{
			result.normal = hit.normal;
			result.distanceFromGround = hit.distance - m_characterController.height * 0.5f;
		}
		
		if (drawRay)
		{
			// On a miss these debug lines use a default hit.
			Debug.DrawLine(hit.point, hit.point + hit.normal, Color.yellow);
			Debug.DrawLine(VerticPosition, VerticPosition - new Vector3(0, raycastLength), Color.green);
			Vector3 groundDirection = Vector3.Cross(hit.normal, Vector3.forward);
			Debug.DrawLine(hit.point, hit.point + groundDirection, Color.red);
		}
		return result;
	}
	
	/// <summary>
	/// Called by CharacterController.Move, and only acts while airborne. The sign of the hit
	/// normal's dot with up separates floor, ceiling and wall, using a small epsilon.
	/// </summary>
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (!m_isGrounded)
		{
			float direction = Vector3.Dot(hit.normal, Vector3.up);
			if (direction > 1e-06f)
			{
				// Only from foot
			
				if (m_currentVerticalSpeed <= 0f || Vector3.Angle(m_raycastResult.normal, Vector3.up) > m_maximumSlopeAngle)
					m_isGrounded = true;
			} 
			// Under surface
			else if (direction < -1e-06f)
			{
				if (m_currentVerticalSpeed > 0f)
				{
					m_currentVerticalSpeed = 0f;
				}
				// Only an exactly flat ceiling keeps horizontal speed. A sloped ceiling stops it.
				if (direction != -1)
				{
					m_currentHorizontalSpeed = 0f;
				}
			}
			else // hit wall
			{
				m_currentHorizontalSpeed = 0f;
			}
		}
	}
	
	/// <summary>
	/// Returns the state velocity as a Vector2, dropping z and excluding external movements.
	/// </summary>
	public Vector2 getCurrentSpeed()
	{
		return m_movement;
	}
	
	public bool getIsGrounded()
	{
		return m_isGrounded;
	}
	
	public void setClimbZone(GameObject climbZone)
	{
		m_climbZone = climbZone;
	}
	
	public GameObject getClimbZone()
	{
		return m_climbZone;
	}
	
	public void setLedgeZone(GameObject ledgeZone)
	{
		m_ledgeZone = ledgeZone;
	}
	
	public GameObject getLedgeZone()
	{
		return m_ledgeZone;
	}
	
	public void addExternalMovement(Vector3 movement)
	{
		m_externalMovements += movement;
	}
	
	public void setSideJump(bool sideJump)
	{
		m_sideJump = sideJump;
	}
}
