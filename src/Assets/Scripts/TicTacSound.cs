/*
 * Drives the character's clock, footstep, slide, jump, ledge and climbing sound waves, dust
 * effects and sounds, once per call to update(). Each call reads the state from TicTacManager and
 * compares it with the state stored at the end of the previous call, so waves fire on state
 * changes. This works only if update runs every frame. Speed comes from
 * TicTacMovements.getCurrentSpeed, and footsteps follow the SpriteAnimation frame index. Every
 * wave is placed at an offset from the character, at the z depth that WavesManager gives.
 */
using UnityEngine;

public class TicTacSound : MonoBehaviour
{
	private float m_clockTicAge = 0f;
	private float m_clockIdleIntervalVelocity = 0f;
	private float m_clockMoveIntervalVelocity = 0f;
	private int m_lastPlayedSound = 0;
	private int m_lastFrameIndex = 0;
	private float m_lastSlideWaveAge = 0f;
	private float m_climbInIvyWaveAge = 0f;
	
	public float m_clockIdleInterval = 3f;
	public float m_clockMoveInterval = 0.75f;
	public float m_clockToIdleDuration = 10f;
	public float m_clockToMoveDuration = 0.25f;
	public float m_speedThresholdToIdleInterval = 0.5f;
	
	/// <summary>
	/// Current tick period. It eases between m_clockIdleInterval and m_clockMoveInterval.
	/// </summary>
	private float m_clockInterval = 5f;
	
	/// <summary>
	/// Starts true, so no clock waves play until setPreventClockWaves(false) is called.
	/// </summary>
	private bool m_preventClockWaves = true;
	
	public GameObject m_footStepSound;
	public GameObject m_waterFootStepSound;
	public GameObject m_ticSound;
	public GameObject m_tacSound;
	public GameObject m_climbInIvySound;
	public Vector2 m_clockWavePositionOffset = new Vector2(0, 0.25f);
	public SoundWave.SoundWaveParameters m_clockWaveParameters = new SoundWave.SoundWaveParameters();
	public SoundWave.SoundWaveParameters m_clockIdleWaveParameters = new SoundWave.SoundWaveParameters();
	
	public Vector2 m_footStepWaveOffset = new Vector2(0.3f, -0.45f);
	public SoundWave.SoundWaveParameters m_footStepWaveParameters = new SoundWave.SoundWaveParameters();
	
	public Vector2 m_jumpWaveOffset = new Vector2(0f, -0.45f);
	public SoundWave.SoundWaveParameters m_jumpWaveParameters = new SoundWave.SoundWaveParameters();
	public SoundWave.SoundWaveParameters m_jumpLandingWaveParameters = new SoundWave.SoundWaveParameters();
	
	public Vector2 m_ledgeWaveOffset = new Vector2(0f, -0.225f);
	public SoundWave.SoundWaveParameters m_ledgeLandingWaveParameters = new SoundWave.SoundWaveParameters();
	public SoundWave.SoundWaveParameters m_ledgeJumpingWaveParameters = new SoundWave.SoundWaveParameters();
	
	public float m_slideWavesInterval = 0.2f;
	public Vector2 m_slideWaveOffset = new Vector2(0f, -0.45f);
	public SoundWave.SoundWaveParameters m_slideWaveParameters = new SoundWave.SoundWaveParameters();
	
	public float m_climbInIvyWaveOffset = 0.75f;
	public SoundWave.SoundWaveParameters m_climbInIvyWaveParameters = new SoundWave.SoundWaveParameters();
	public float m_climbInIvyWaveInterval = 1f;	

	public FXManager.FXParameters m_footStepDust = new FXManager.FXParameters();
	public FXManager.FXParameters m_jumpDust = new FXManager.FXParameters();
	
	private TicTacStates m_currentState = TicTacStates.onGround;
	private TicTacStates m_previousState = TicTacStates.onGround;
	private TicTacMovements m_movementsComponent = null;
	private SpriteAnimation m_spriteAnimationComponent = null;
	
	void Start ()
	{
		m_movementsComponent = GetComponent<TicTacMovements>();
		m_spriteAnimationComponent = GetComponent<SpriteAnimation>();
		
		m_clockInterval = m_clockIdleInterval;
		m_lastSlideWaveAge = m_slideWavesInterval;
		
		// The prefab references are replaced by sound instances on this object. OnDestroy removes
		// them. The footstep sounds stay as prefabs and are created once per step.
		m_ticSound = SoundManager.getInstance().createSound(m_ticSound, gameObject);
		m_tacSound = SoundManager.getInstance().createSound(m_tacSound, gameObject);
		m_climbInIvySound = SoundManager.getInstance().createSound(m_climbInIvySound, gameObject);
	}
	
	public void update()
	{
		m_currentState = TicTacManager.getInstance().getState();
		
		clockWaves();
		footStepWaves();
		slideWaves();
		jumpWaves();
		ledgeWaves();
		climbWaves();
		
		m_previousState = m_currentState;
	}

	private void clockWaves()
	{
		// SmoothDamp eases toward the idle period slowly (10 s) when nearly still, and toward the
		// move period quickly (0.25 s) when moving. Each direction keeps its own velocity state.
		m_clockTicAge += Time.deltaTime;
		
		if (m_movementsComponent.getCurrentSpeed().magnitude < m_speedThresholdToIdleInterval)
		{
			m_clockInterval = Mathf.SmoothDamp(m_clockInterval, m_clockIdleInterval, ref m_clockIdleIntervalVelocity, m_clockToIdleDuration);
		}
		else
		{
			m_clockInterval = Mathf.SmoothDamp(m_clockInterval, m_clockMoveInterval, ref m_clockMoveIntervalVelocity, m_clockToMoveDuration);
		}

		// Prevention or silence resets both the timer and the period, so ticks restart at the idle
		// pace.
		if (m_preventClockWaves || TicTacManager.getInstance().getSilence())
		{
			m_clockInterval = m_clockIdleInterval;
			m_clockTicAge = 0f;
		}

		if (m_clockTicAge > m_clockInterval)
		{
			// Finds where the current period sits between the move and idle periods, and blends
			// the two wave parameter sets by it. For example, a period of 1.875 gives (1.875 −
			// 0.75) / (3 − 0.75) = 0.5, which is halfway.
			float relativePercentage = (m_clockInterval - m_clockMoveInterval) / (m_clockIdleInterval - m_clockMoveInterval);
			float invRelativePercentage = 1f - relativePercentage;

			SoundWave.SoundWaveParameters waveParameters = new SoundWave.SoundWaveParameters();
			waveParameters.radius = m_clockWaveParameters.radius * invRelativePercentage + m_clockIdleWaveParameters.radius * relativePercentage;
			waveParameters.expandDuration = m_clockWaveParameters.expandDuration * invRelativePercentage + m_clockIdleWaveParameters.expandDuration * relativePercentage;
			waveParameters.retractDuration = m_clockWaveParameters.retractDuration * invRelativePercentage + m_clockIdleWaveParameters.retractDuration * relativePercentage;
			waveParameters.waveRadiusPercentage = m_clockWaveParameters.waveRadiusPercentage * invRelativePercentage + m_clockIdleWaveParameters.waveRadiusPercentage * relativePercentage;
			waveParameters.waveRadiusPercentage = m_clockWaveParameters.waveRadiusPercentage * invRelativePercentage + m_clockIdleWaveParameters.waveRadiusPercentage * relativePercentage;
			GameObject sound_wave_object = WavesManager.getInstance().createWave(waveParameters);
			sound_wave_object.transform.position = 
				new Vector3(transform.position.x + m_clockWavePositionOffset.x, 
							transform.position.y + m_clockWavePositionOffset.y,
							WavesManager.getInstance().getWavesZPosition());
			
			// Alternates the tic and tac sounds on each wave.
			if (m_lastPlayedSound == 0)
			{
				m_ticSound.GetComponent<Sound>().play();
				m_lastPlayedSound = 1;
			}
			else
			{
				m_tacSound.GetComponent<Sound>().play();
				m_lastPlayedSound = 0;
			}

			// Subtracting instead of zeroing carries leftover time into the next tick.
			m_clockTicAge -= m_clockInterval;
		}
	}
	
	/// <summary>
	/// Sets the timer to the period, and clockWaves then adds deltaTime so the age passes it. No
	/// wave fires when deltaTime is zero or when waves are prevented or silenced, because that
	/// check resets the age first.
	/// </summary>
	public void forceClockWave()
	{
		m_clockTicAge = m_clockInterval;
		clockWaves();
	}
	
	private void footStepWaves()
	{
		int currentFrameIndex = m_spriteAnimationComponent.getCurrentFrameIndex();
		
		// Acts only on a frame change of the "run" animation. Frames 2 and 5 are the footfalls.
		if (m_spriteAnimationComponent.getCurrentAnimationName() == "run" && currentFrameIndex != m_lastFrameIndex)
		{
			m_lastFrameIndex = currentFrameIndex;
			if (currentFrameIndex == 2 || currentFrameIndex == 5)
			{	
				GameObject sound_wave_object = WavesManager.getInstance().createWave(m_footStepWaveParameters);
				float signXOffset = m_footStepWaveOffset.x;
				// The x offset is mirrored when moving left, so the wave sits in front of the
				// character.
				if (m_movementsComponent.getCurrentSpeed().x < 0)
				{
					signXOffset *= -1;
				}
				sound_wave_object.transform.position = 
					new Vector3(transform.position.x + signXOffset, 
						transform.position.y + m_footStepWaveOffset.y,
								WavesManager.getInstance().getWavesZPosition());
				
				// In water there is no dust and the water footstep sound plays.
				if (TicTacManager.getInstance().isInWaterZone() == false)
				{
					GameObject fx = FXManager.getInstance().createFX(m_footStepDust);
					fx.transform.position = transform.position + m_footStepDust.offset;
					// The dust copies the character's x scale, so it faces the same way.
					fx.transform.localScale = new Vector3(transform.localScale.x, fx.transform.localScale.y, fx.transform.localScale.z);
				
					SoundManager.getInstance().createSound(m_footStepSound, sound_wave_object.transform.position, null);
				}
				else
				{
					SoundManager.getInstance().createSound(m_waterFootStepSound, sound_wave_object.transform.position, null);	
				}
			}
		}
	}
	
	private void slideWaves()
	{
		// The age grows even off slopes, and it starts at the interval. The first frame on a slope
		// emits at once, then one wave every m_slideWavesInterval.
		m_lastSlideWaveAge += Time.deltaTime;
	
		if (m_currentState == TicTacStates.onSlope && m_lastSlideWaveAge >= m_slideWavesInterval)
		{
			GameObject sound_wave_object = WavesManager.getInstance().createWave(m_slideWaveParameters);
			sound_wave_object.transform.position = 
				new Vector3(transform.position.x + m_slideWaveOffset.x, 
					transform.position.y + m_slideWaveOffset.y,
							WavesManager.getInstance().getWavesZPosition());
			m_lastSlideWaveAge = 0f;
		}
	}
	
	private void jumpWaves()
	{
		// Start from ground
		if (m_previousState == TicTacStates.onGround && m_currentState != TicTacStates.onGround)
		{
			GameObject sound_wave_object = WavesManager.getInstance().createWave(m_jumpWaveParameters);
			sound_wave_object.transform.position = 
				new Vector3(transform.position.x + m_jumpWaveOffset.x, 
					transform.position.y + m_jumpWaveOffset.y,
							WavesManager.getInstance().getWavesZPosition());
		}
		// Landing on ground
		else if (m_previousState != TicTacStates.onGround && m_previousState != TicTacStates.onLedge && m_currentState == TicTacStates.onGround)
		{
			GameObject sound_wave_object = WavesManager.getInstance().createWave(m_jumpLandingWaveParameters);
			sound_wave_object.transform.position = 
				new Vector3(transform.position.x + m_jumpWaveOffset.x, 
					transform.position.y + m_jumpWaveOffset.y,
							WavesManager.getInstance().getWavesZPosition());


			if (TicTacManager.getInstance().isInWaterZone() == false && m_previousState != TicTacStates.climbing)
			{
				GameObject fx = FXManager.getInstance().createFX(m_jumpDust);
				fx.transform.position = transform.position + m_jumpDust.offset;
			}
		}
	}
	
	private void ledgeWaves()
	{
		// Fires once, on the frame the state changes to onLedge.
		if (m_currentState == TicTacStates.onLedge && m_previousState != TicTacStates.onLedge)
		{
			GameObject sound_wave_object = WavesManager.getInstance().createWave(m_ledgeLandingWaveParameters);
			sound_wave_object.transform.position = 
				new Vector3(transform.position.x + m_ledgeWaveOffset.x, 
					transform.position.y + m_ledgeWaveOffset.y,
							WavesManager.getInstance().getWavesZPosition());

		}
	}
	
	private void climbWaves()
	{
		if (m_currentState == TicTacStates.climbing)
		{
			Vector2 currentSpeed = m_movementsComponent.getCurrentSpeed();
			
			// The ivy sound loops only while moving, and its wave timer advances only then.
			if (currentSpeed != Vector2.zero)
			{
				m_climbInIvyWaveAge += Time.deltaTime;
				if (m_climbInIvySound.GetComponent<Sound>().isPlaying() == false)
					m_climbInIvySound.GetComponent<Sound>().play();
			}
			else
			{
				if (m_climbInIvySound.GetComponent<Sound>().isPlaying() == true)
					m_climbInIvySound.GetComponent<Sound>().pause();
			}

			// Force wave on climb start
			if (m_previousState != TicTacStates.climbing)
			{
				m_climbInIvyWaveAge = m_climbInIvyWaveInterval;
			}
			
			// wave at intervale
			if (m_climbInIvyWaveAge >= m_climbInIvyWaveInterval)
			{
				currentSpeed = currentSpeed.normalized;
				// The wave is offset 0.75 units along the movement direction. When still, the
				// normalized zero speed puts it at the character's position.
				Vector2 waveOffset = currentSpeed * m_climbInIvyWaveOffset;
				GameObject sound_wave_object = WavesManager.getInstance().createWave(m_climbInIvyWaveParameters);
				sound_wave_object.transform.position = 
					new Vector3(transform.position.x + waveOffset.x, 
						transform.position.y + waveOffset.y,
								WavesManager.getInstance().getWavesZPosition());
			
				m_climbInIvyWaveAge -= m_climbInIvyWaveInterval;
			}
		}
		else
		{
			// Outside climbing the timer is held at the interval, so a wave fires on the first
			// climbing frame.
			m_climbInIvyWaveAge = m_climbInIvyWaveInterval;
			if (m_climbInIvySound.GetComponent<Sound>().isPlaying() == true)
				m_climbInIvySound.GetComponent<Sound>().pause();
		}
	}

	public void setPreventClockWaves(bool prevent)
	{
		m_preventClockWaves = prevent;
	}

	public bool getPreventClockWaves()
	{
		return m_preventClockWaves;
	}
	

	
	/// <summary>
	/// Each instance created in Start is checked for null, then removed through SoundManager.
	/// </summary>
	private void OnDestroy()
	{
		if (m_ticSound != null)
			SoundManager.getInstance().removeSound(m_ticSound, true);
		if (m_tacSound != null)
			SoundManager.getInstance().removeSound(m_tacSound, true);
		if (m_climbInIvySound != null)
			SoundManager.getInstance().removeSound(m_climbInIvySound, true);
	}
}
