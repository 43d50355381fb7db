/*
 * Moves a block in a straight line after waves reach both its room and one of its side detectors,
 * then stops it against ground or another block and waits before it can move again. FixedUpdate
 * reads the room bounds once, runs detectCollision, then dispatches on the state: idle picks a
 * direction, move accelerates, and recovery counts down while blending the color back. Each state
 * switches the three wave emitters on entry by checking the emitter's m_isActive flag. A static
 * list of live blocks lets other code test overlap, and touching the player kills it and may send
 * the block to a reset position.
 */
using UnityEngine;
using System.Collections.Generic;

public class StompBlock : MonoBehaviour
{
	public enum StompBlockState
	{
		idle,
		moving,
		recovery
	}
	
	public bool m_isActive = true;
	public float m_acceleration = 25;
	public float m_maximumSpeed = 15;
	public float m_recoveryDuration = 2.0f;
	public float m_movingEmmiterOffset = 1.0f;
	public bool m_moveOnX = true;
	public bool m_moveOnY = true;
	public bool m_snapOnY = false;
	public bool m_snapOnX = false;
	public bool m_resetOnPlayerCollision = false;
	public Color m_safeColor = Color.green;
	public Color m_unsafeColor = Color.red;
	public GameObject m_room = null;
	public GameObject m_topDetector = null;
	public GameObject m_rightDetector = null;
	public GameObject m_bottomDetector = null;
	public GameObject m_leftDetector = null;
	public GameObject m_idleEmitter = null;
	public GameObject m_recoveryEmitter = null;
	public GameObject m_movingEmitter = null;
	public Texture m_safeTexture = null;
	public Texture m_unsafeTexture = null;
	public List<GameObject> m_resetPositions = null;
	public GameObject m_detectedSoundPrefab = null;
	public GameObject m_moveSoundPrefab = null;
	private StompBlockState m_state = StompBlockState.idle;
	private Vector3 m_direction = Vector3.zero;
	private float m_currentSpeed = 0;
	private float m_recoveryAge = 0;
	private WavesManager m_waveManager = null;
	private WaveEmitter m_idleWaveEmitter = null;
	private WaveEmitter m_recoveryWaveEmitter = null;
	private WaveEmitter m_movingWaveEmitter = null;
	private TicTacManager m_ticTacManager = null;
	private Material m_material = null;
	private Bounds m_roomBounds = new Bounds();
	/// <summary>
	/// Set false after the first active FixedUpdate reads the room bounds, so they are taken once
	/// and reused.
	/// </summary>
	private bool m_mustGetBounds = true;
	private VolumeBounds m_topVolumeBounds = null;
	private VolumeBounds m_rightVolumeBounds = null;
	private VolumeBounds m_bottomVolumeBounds = null;
	private VolumeBounds m_leftVolumeBounds = null;
	private Sound m_detectedSound = null;
	private Sound m_moveSound = null;
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy, so it holds each block that has awoken and not
	/// been destroyed.
	/// </summary>
	private static List<StompBlock> ms_blocks = new List<StompBlock>();

	void Awake()
	{
		ms_blocks.Add(this);
	}

	// Is any StompBlock interescting with given bounds ?
	public static bool isBlocksIntersectingWithBounds(Bounds bounds)
	{
		foreach(StompBlock stompBlockLoop in ms_blocks)
		{
			// Returns true on the first block whose collider bounds overlap, and false for an
			// empty list.
			Bounds bloctBounds = stompBlockLoop.collider.bounds;
			if(bloctBounds.Intersects(bounds))
			{
				return true;
			}
		}
		return false;
	}
	
	// Use this for initialization
	void Start ()
	{
		m_material = renderer.material;
		m_waveManager = WavesManager.getInstance();
		m_idleWaveEmitter = m_idleEmitter.GetComponent<WaveEmitter>();
		m_recoveryWaveEmitter = m_recoveryEmitter.GetComponent<WaveEmitter>();
		m_movingWaveEmitter = m_movingEmitter.GetComponent<WaveEmitter>();
		m_material.SetVector("_color", m_unsafeColor);
		m_topVolumeBounds = m_topDetector.GetComponent<VolumeBounds>();
		m_rightVolumeBounds = m_rightDetector.GetComponent<VolumeBounds>();
		m_bottomVolumeBounds = m_bottomDetector.GetComponent<VolumeBounds>();
		m_leftVolumeBounds = m_leftDetector.GetComponent<VolumeBounds>();
		m_ticTacManager = TicTacManager.getInstance();
		m_detectedSound = SoundManager.getInstance().createSound(m_detectedSoundPrefab, gameObject).GetComponent<Sound>();
		m_moveSound = SoundManager.getInstance().createSound(m_moveSoundPrefab, gameObject).GetComponent<Sound>();
	}

	void OnDestroy()
	{
		ms_blocks.Remove(this);

		Destroy(m_material);
	}
	
	private void detectCollision()
	{
		// Avoid detection if not moving or not enough speed
		if(m_state != StompBlockState.moving || m_currentSpeed == 0 || m_direction == Vector3.zero)
			return;
		
		// Detect collisions with ground a bit ahead to use distance
		Vector3 right = Vector3.Cross(m_direction, Vector3.forward);
		// Probe length is 0.5 from the center plus this step's travel; at speed 15 and a 0.02 s
		// step that is 0.5 + 0.3 = 0.8.
		float distance = 0.5f + m_currentSpeed * Time.deltaTime;
		// Six parallel rays spread across the block's width perpendicular to the motion, at
		// offsets ±0.49, ±0.3 and ±0.1 along right, so an obstacle off the center line is still
		// found.
		Ray ray = new Ray(transform.position + right * 0.49f, m_direction);
		RaycastHit info = new RaycastHit();
		info.distance = Mathf.Infinity;
		Ray ray1 = new Ray(transform.position + right * 0.3f, m_direction);
		RaycastHit info1 = new RaycastHit();
		info1.distance = Mathf.Infinity;
		Ray ray2 = new Ray(transform.position + right * 0.1f, m_direction);
		RaycastHit info2 = new RaycastHit();
		info2.distance = Mathf.Infinity;
		Ray ray3 = new Ray(transform.position - right * 0.1f, m_direction);
		RaycastHit info3 = new RaycastHit();
		info3.distance = Mathf.Infinity;
		Ray ray4 = new Ray(transform.position - right * 0.3f, m_direction);
		RaycastHit info4 = new RaycastHit();
		info4.distance = Mathf.Infinity;
		Ray ray5 = new Ray(transform.position - right * 0.49f, m_direction);
		RaycastHit info5 = new RaycastHit();
		info5.distance = Mathf.Infinity;
		
		// If impacted, stop running and change texture
		if((Physics.Raycast(ray, out info, distance) && (info.transform.tag.Contains("solidGround") || info.transform.tag.Contains("stompBlock")))
		|| (Physics.Raycast(ray1, out info1, distance) && (info1.transform.tag.Contains("solidGround") || info1.transform.tag.Contains("stompBlock")))
		|| (Physics.Raycast(ray2, out info2, distance) && (info2.transform.tag.Contains("solidGround") || info2.transform.tag.Contains("stompBlock")))
		|| (Physics.Raycast(ray3, out info3, distance) && (info3.transform.tag.Contains("solidGround") || info3.transform.tag.Contains("stompBlock")))
		|| (Physics.Raycast(ray4, out info4, distance) && (info4.transform.tag.Contains("solidGround") || info4.transform.tag.Contains("stompBlock")))
		|| (Physics.Raycast(ray5, out info5, distance) && (info5.transform.tag.Contains("solidGround") || info5.transform.tag.Contains("stompBlock"))))
		{
			// The || chain stops at the first ray that hits a stopping object, so later rays are
			// never cast and their hits keep a null transform, which isStopHit rejects below.
			m_state = StompBlockState.recovery;
			m_currentSpeed = 0;
			m_recoveryAge = 0;
			m_material.SetTexture("_diffuse", m_safeTexture);

			// Stop progressiveley on direction
			float minDistance = isStopHit(info) ? info.distance : Mathf.Infinity;
			if(isStopHit(info1) && info1.distance < minDistance)
			{
				minDistance = info1.distance;
			}
			if(isStopHit(info2) && info2.distance < minDistance)
			{
				minDistance = info2.distance;
			}
			if(isStopHit(info3) && info3.distance < minDistance)
			{
				minDistance = info3.distance;
			}
			if(isStopHit(info4) && info4.distance < minDistance)
			{
				minDistance = info4.distance;
			}
			if(isStopHit(info5) && info5.distance < minDistance)
			{
				minDistance = info5.distance;
			}
			// Advances the block so the point 0.5 ahead of its center sits on the nearest stopping
			// hit; a hit at 0.62 moves it 0.12 forward.
			transform.position += m_direction * (minDistance - 0.5f);

			// Snap position on a 0.5 grid ?
			Vector3 position = transform.position;
			// The zero check avoids the sign division below dividing by zero; zero already lies on
			// the grid.
			if(m_snapOnX && position.x != 0)
			{
				// Rounds the absolute coordinate to the nearest multiple of 0.5 and restores the
				// sign: 3.3 gives 3.55, fraction 0.55, so 3.5; -1.8 gives 2.05, fraction 0.05, so
				// -2.0.
				float posXAbs = Mathf.Abs(position.x) + 0.25f;
				float mod = posXAbs - Mathf.Floor(posXAbs);
				float snap = Mathf.Floor(posXAbs) + (mod < 0.5f ? 0.0f : 0.5f);
				position.x = snap * (position.x / Mathf.Abs(position.x));
			}
			if(m_snapOnY && position.y != 0)
			{
				float posYAbs = Mathf.Abs(position.y) + 0.25f;
				float mod = posYAbs - Mathf.Floor(posYAbs);
				float snap = Mathf.Floor(posYAbs) + (mod < 0.5f ? 0.0f : 0.5f);
				position.y = snap * (position.y / Mathf.Abs(position.y));
			}
			transform.position = position;
		}

		// Reached only while moving, since the early return above skips it otherwise; idle calls
		// it separately.
		playerCollision();
	}

	// Does the hit stop the block (ground or another block) ?
	private static bool isStopHit(RaycastHit info)
	{
		// Default hits from uncast or missed rays have a null transform and never count as stops.
		return info.transform != null && (info.transform.tag.Contains("solidGround") || info.transform.tag.Contains("stompBlock"));
	}
	
	void FixedUpdate ()
	{
		if(m_isActive)
		{
			// Get room bounds on first loop to avoid moving block dimensions
			if(m_mustGetBounds)
			{
				m_roomBounds = m_room.GetComponent<VolumeBounds>().getBounds();
				m_mustGetBounds = false;
			}
			
			// Collision runs before the state step, so a hit found this step switches to recovery
			// before move can advance the block again.
			detectCollision();
			switch(m_state)
			{
			 	case StompBlockState.idle:
					idle();
					break; 
				case StompBlockState.moving:
					move();
					break;
				case StompBlockState.recovery:
					recovery();
					break;
			}
		}
			
	}
	
	private void idle()
	{
		playerCollision();

		// Start idle
		if(!m_idleWaveEmitter.m_isActive)
		{
			// Emitter flags act as the entry marker: the state's emitter is switched on, reset and
			// fired once, and the others are turned off.
			m_idleWaveEmitter.m_isActive = true;
			m_idleWaveEmitter.reset();
			m_idleWaveEmitter.fire();
			m_recoveryWaveEmitter.m_isActive = false;
			m_movingWaveEmitter.m_isActive = false;
		}

		// Test touch on every centers and anticipate detection
		if(m_waveManager.isZoneTouchedByWavesCenter(m_roomBounds))
		{
			// Direction priority is up, right, down, left; each needs waves touching both the room
			// and that side's detector, and only the axes enabled by m_moveOnX or m_moveOnY are
			// tried.
			if(m_moveOnY && m_waveManager.areZonesTouchedByWavesCenter(new Bounds[]{m_roomBounds, m_topVolumeBounds.getBounds()}))
			{
				m_state = StompBlockState.moving;
				m_direction = Vector3.up;
			}
			else if(m_moveOnX && m_waveManager.areZonesTouchedByWavesCenter(new Bounds[]{m_roomBounds, m_rightVolumeBounds.getBounds()}))
			{
				m_state = StompBlockState.moving;
				m_direction = Vector3.right;
			}
			else if(m_moveOnY && m_waveManager.areZonesTouchedByWavesCenter(new Bounds[]{m_roomBounds, m_bottomVolumeBounds.getBounds()}))
			{
				m_state = StompBlockState.moving;
				m_direction = Vector3.down;
			}
			else if(m_moveOnX && m_waveManager.areZonesTouchedByWavesCenter(new Bounds[]{m_roomBounds, m_leftVolumeBounds.getBounds()}))
			{
				m_state = StompBlockState.moving;
				m_direction = Vector3.left;
			}
		}
	}

	private void move()
	{
		// Start moving
		if(!m_movingWaveEmitter.m_isActive)
		{
			m_idleWaveEmitter.m_isActive = false;
			m_recoveryWaveEmitter.m_isActive = false;		
			m_movingWaveEmitter.m_isActive = true;
			m_movingWaveEmitter.reset();
			m_movingWaveEmitter.fire();
			// The moving emitter is placed m_movingEmmiterOffset ahead of the block in the travel
			// direction when movement starts.
			m_movingEmitter.transform.position = transform.position + m_direction * m_movingEmmiterOffset;
			m_detectedSound.play();
			m_moveSound.play();
		}
			
		// Speed grows linearly and is capped; with 25 and 15 the cap is reached after 15 / 25 =
		// 0.6 seconds.
		m_currentSpeed += m_acceleration * Time.deltaTime;
		if(m_currentSpeed > m_maximumSpeed)
		{
			m_currentSpeed = m_maximumSpeed;
		}
		transform.position += m_direction * m_currentSpeed * Time.deltaTime;
	}
	
	private void recovery()
	{
		// Start recovery
		if(!m_recoveryWaveEmitter.m_isActive)
		{
			m_idleWaveEmitter.m_isActive = false;
			m_recoveryWaveEmitter.m_isActive = true;
			m_recoveryWaveEmitter.reset();
			m_recoveryWaveEmitter.fire();
			m_movingWaveEmitter.m_isActive = false;
			m_moveSound.stop();
		}

		// Ease in/out texture
		m_recoveryAge += Time.deltaTime;
		// Color stays safe for the first three quarters of the duration, then blends to unsafe:
		// with 2 seconds, at 1.75 s the ratio is 0.875, giving (0.125 × 4) raised to 0.75 ≈ 0.59.
		float factor = m_recoveryAge / m_recoveryDuration;
		factor = Mathf.Pow(Mathf.Clamp01(factor - 0.75f) * 4.0f, 0.75f);
		m_material.SetColor("_color", (1 - factor) * m_safeColor + factor * m_unsafeColor);
		// At the end the exact unsafe color and texture are set, so the block can be triggered
		// again from idle.
		if(m_recoveryAge >= m_recoveryDuration)
		{
			m_recoveryAge = 0;
			m_state = StompBlockState.idle;
			m_material.SetColor("_color", m_unsafeColor);
			m_material.SetTexture("_diffuse", m_unsafeTexture);
		}
	}
	
	private void reset()
	{
		// Reset position is picked by the spawn index, so m_resetPositions needs an entry for each
		// spawn index in use.
		transform.position = m_resetPositions[SceneManager.ms_spawnIndex].transform.position;
		// Going to recovery instead of idle gives the block its full recovery delay before it can
		// move again.
		m_state = StompBlockState.recovery;
		m_currentSpeed = 0;
		m_recoveryAge = 0;
		m_material.SetColor("_color", m_safeColor);		
	}
	
	private void playerCollision()
	{
		// Kill player
		Bounds colliderExpanded = collider.bounds;
		// Bounds grow by 0.05 so contact counts when the player sits right against a face without
		// overlapping it.
		colliderExpanded.Expand(0.05f);
		// The isDead check keeps one contact from killing the player again on later steps.
		if(colliderExpanded.Intersects(m_ticTacManager.collider.bounds) && !m_ticTacManager.isDead())
		{
			m_ticTacManager.setState(TicTacStates.dead);
			m_ticTacManager.setSubState(TicTacSubStates.hitByBlock);
			m_ticTacManager.clearReferences();
			
			// If stomp block trigger reset on player colision
			if(m_resetOnPlayerCollision)
			{
				reset();
			}
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		// Destroy rocks
		if(m_state == StompBlockState.moving && collision.gameObject.tag.Contains("rocks"))
		{
			m_ticTacManager.removeRock(collision.gameObject);
		}
	}
	
	public bool isMoving()
	{
		return m_state == StompBlockState.moving;
	}
}
