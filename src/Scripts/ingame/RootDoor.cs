/*
 * Drives a door through closed, start delay, opening, opened, closing and end delay, with Update
 * calling one handler per state and then updating the wave emitters. Opening and closing move the
 * door object linearly between the start and end positions, set the sprite animation's progress
 * and keep the door sound playing. open, close and stop, wired to messages in Start or called from
 * other objects, change the state and remap the elapsed time so a reversed move resumes from the
 * same progress. getLastMovement reports the door's displacement in the current frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class RootDoor : MonoBehaviour
{
	public enum RootDoorStates
	{
		closed,
		startDelay,
		opening,
		opened,
		closing,
		endDelay,
	}

	/// <summary>
	/// Emits waves at a point offset from the door while the door is in a chosen state. Each
	/// StateTiming waits startDelay seconds after its state is entered, then fires every interval
	/// until endDelay seconds have passed; an endDelay of 0 means there is no end.
	/// </summary>
	[System.Serializable]
	public class RootDoorWaveEmitter
	{
		[System.Serializable]
		public class StateTiming
		{
			public RootDoorStates					state;
			
			public bool								repeat					= true;
			public float							interval				= 0.5f;
			public float							startDelay;
			public float							endDelay;
			
			public SoundWave.SoundWaveParameters	waveParameters			= new SoundWave.SoundWaveParameters();

			/// <summary>
			/// Runtime counters, reset whenever the door is in a different state.
			/// </summary>
			[HideInInspector] public float			intervalAge;
			[HideInInspector] public float			age;
			[HideInInspector] public bool			started					= false;
		}

		public Vector2					position						= Vector2.zero;
		public List<StateTiming>		states							= new List<StateTiming>();
	}

	public GameObject					m_startPosition;
	public GameObject					m_endPosition;
	public GameObject					m_door;
	public float						m_openingDuration				= 0.1f;
	public float						m_startDelayDuration;
	public float						m_closingDuration				= 1f;
	public float						m_stayOpenDuration;
	public float						m_endDelayDuration;
	public bool							m_closeItself					= true;
	public bool							m_allowContinuousOpening		= true;
	public bool							m_startOpened;

	public List<Message>				m_openMessages					= new List<Message>();
	public List<Message>				m_closeMessages					= new List<Message>();

	public List<RootDoorWaveEmitter>	m_waveEmitters;

	public GameObject					m_doorSound;

	private RootDoorStates				m_state							= RootDoorStates.closed;
	private float						m_ageInState					= 0;
	/// <summary>
	/// Zero on every frame except those where the door moved while opening or closing.
	/// </summary>
	private Vector3						m_lastMovement					= Vector3.zero;

	// Use this for initialization
	void Start ()
	{
		// Replaces the prefab reference with the sound instance created on this object; the state
		// handlers later use its Sound component.
		m_doorSound = SoundManager.getInstance().createSound(m_doorSound, gameObject);

		foreach(Message message in m_openMessages)
		{
			message.register(open);
		}

		foreach(Message message in m_closeMessages)
		{
			message.register(close);
		}

		SpriteAnimation spriteAnimation = GetComponentInChildren<SpriteAnimation>();
		spriteAnimation.initialize();
		spriteAnimation.setAnimationDuration("open", m_openingDuration);
		spriteAnimation.setAnimationDuration("close", m_closingDuration);
		if(m_startDelayDuration != 0)
			spriteAnimation.setAnimationDuration("startDelay", m_startDelayDuration);
		if(m_endDelayDuration != 0)
			spriteAnimation.setAnimationDuration("endDelay", m_endDelayDuration);

		// Starting opened places the door at the end position with a fresh opened timer, so with
		// m_closeItself set it closes after m_stayOpenDuration.
		if(m_startOpened)
		{
			m_door.transform.position = m_endPosition.transform.position;
			m_state = RootDoorStates.opened;
			m_ageInState = 0;
			spriteAnimation.setCurrentAnimation("open", true, false, 1f);
		}
		else if(m_endDelayDuration != 0)
		{
			spriteAnimation.setCurrentAnimation("endDelay", true, true, 1f);
		}
		else
		{
			spriteAnimation.setCurrentAnimation("close", true, true, 1f);
		}
	}

	void OnDestroy()
	{
		if(m_doorSound != null)
		{
			SoundManager.getInstance().removeSound(m_doorSound, true);
			m_doorSound = null;
		}

		foreach(Message message in m_openMessages)
		{
			message.unregister();
		}

		foreach(Message message in m_closeMessages)
		{
			message.unregister();
		}
	}

	void Update ()
	{
		switch(m_state)
		{
		case RootDoorStates.closed: 
			break;
		case RootDoorStates.startDelay: 
			startDelayState();
			break;
		case RootDoorStates.opening: 
			openingState();
			break;
		case RootDoorStates.opened: 
			openedState();
			break;
		case RootDoorStates.closing: 
			closingState();
			break;
		case RootDoorStates.endDelay: 
			endDelayState();
			break;
		}

		updateWaveEmitters();
	}
	
	private void startDelayState()
	{
		m_ageInState += Time.deltaTime;
		
		m_lastMovement = Vector3.zero;

		m_doorSound.GetComponent<Sound>().stop();

		// The strict comparison means a zero start delay still spends one frame here before
		// opening. Once any time has passed, the division below is never reached with a zero
		// duration.
		if(m_ageInState > m_startDelayDuration)
		{
			m_state = RootDoorStates.opening;
			m_ageInState = 0;
		}
		else
		{
			GetComponentInChildren<SpriteAnimation>().setCurrentAnimation("startDelay", false, false, m_ageInState / m_startDelayDuration);
		}
	}

	private void openingState()
	{
		m_ageInState += Time.deltaTime;
		
		m_lastMovement = Vector3.zero;
		
		if(m_ageInState < m_openingDuration)
		{
			// With an opening duration of 0.1 and an age of 0.05, t is 0.5 and the door sits
			// halfway between start and end.
			float t = m_ageInState / m_openingDuration;
			Vector3 newPosition = m_startPosition.transform.position * (1f - t) + m_endPosition.transform.position * t;

			// Measured before the door moves, so it holds this frame's step.
			m_lastMovement = newPosition - m_door.transform.position;

			m_door.transform.position = newPosition;
			GetComponentInChildren<SpriteAnimation>().setCurrentAnimation("open", false, false, m_ageInState / m_openingDuration);

			if(!m_doorSound.GetComponent<Sound>().isPlaying())
			{
				m_doorSound.GetComponent<Sound>().play();
			}
		}
		else 
		{
			// The final frame places the door exactly at the end position instead of
			// interpolating.
			m_door.transform.position = m_endPosition.transform.position;
			m_state = RootDoorStates.opened;
			m_ageInState = 0;
		}
	}

	private void openedState()
	{
		m_ageInState += Time.deltaTime;

		m_lastMovement = Vector3.zero;

		m_doorSound.GetComponent<Sound>().stop();

		if(m_closeItself)
		{
			if(m_ageInState >= m_stayOpenDuration)
			{
				m_state = RootDoorStates.closing;
				m_ageInState = 0;
			}
		}
	}

	private void closingState()
	{
		m_ageInState += Time.deltaTime;
		
		m_lastMovement = Vector3.zero;
		
		if(m_ageInState < m_closingDuration)
		{
			float t = m_ageInState / m_closingDuration;
			Vector3 newPosition = m_endPosition.transform.position * (1f - t) + m_startPosition.transform.position * t;

			m_lastMovement = newPosition - m_door.transform.position;
			
			m_door.transform.position = newPosition;
			GetComponentInChildren<SpriteAnimation>().setCurrentAnimation("close", false, true, m_ageInState / m_closingDuration);

			if(!m_doorSound.GetComponent<Sound>().isPlaying())
			{
				m_doorSound.GetComponent<Sound>().play();
			}
		}
		else
		{
			m_door.transform.position = m_startPosition.transform.position;
			m_state = RootDoorStates.endDelay;
			m_ageInState = 0;
		}
	}

	private void endDelayState()
	{
		m_ageInState += Time.deltaTime;
		
		m_lastMovement = Vector3.zero;

		m_doorSound.GetComponent<Sound>().stop();

		if(m_ageInState > m_endDelayDuration)
		{
			m_state = RootDoorStates.closed;
			m_ageInState = 0;
		}
		else
		{
			GetComponentInChildren<SpriteAnimation>().setCurrentAnimation("endDelay", false, true, m_ageInState / m_endDelayDuration);
		}
	}

	public void stop()
	{
		// Turns a closing door around at the same position. Closing over 1s at age 0.25 is 25%
		// closed, so the opening age becomes 0.1 × 0.75 = 0.075, which is 75% open. Other states
		// are ignored, and unlike open this ignores m_allowContinuousOpening.
		if(m_state == RootDoorStates.closing)
		{
			m_state = RootDoorStates.opening;
			m_ageInState = m_openingDuration * (1 - m_ageInState / m_closingDuration);
		}
	}

	public void open()
	{
		if(m_state == RootDoorStates.closed)
		{
			m_state = RootDoorStates.startDelay;
			m_ageInState = 0;
		}
		else if(m_state == RootDoorStates.opened)
		{
			if(m_allowContinuousOpening)
			{
				// Restarts the stay-open timer, so repeated open calls keep the door open.
				m_ageInState = 0;
			}
		}
		else if(m_state == RootDoorStates.closing)
		{
			if(m_allowContinuousOpening)
			{
				m_state = RootDoorStates.opening;
				m_ageInState = m_openingDuration * (1 - m_ageInState / m_closingDuration);
			}
		}
		else if(m_state == RootDoorStates.endDelay)
		{
			if(m_allowContinuousOpening)
			{
				m_state = RootDoorStates.startDelay;
				// Mirrors the end delay's progress into the start delay. An end delay of 2 at age
				// 0.5 is a quarter done, so with a start delay of 1 the age becomes 0.75. A zero
				// end delay restarts from 0.
				m_ageInState = m_endDelayDuration != 0 ? m_startDelayDuration * (1 - m_ageInState / m_endDelayDuration) : 0;
			}
		}
	}

	public void close()
	{
		// Mirror of open without the m_allowContinuousOpening check; calls made while closed,
		// closing or in the end delay do nothing.
		if(m_state == RootDoorStates.startDelay)
		{
			m_state = RootDoorStates.endDelay;
			m_ageInState = m_startDelayDuration != 0 ? m_endDelayDuration * (1 - m_ageInState / m_startDelayDuration) : 0;
		}
		else if(m_state == RootDoorStates.opening)
		{
			m_state = RootDoorStates.closing;
			m_ageInState = m_closingDuration * (1 - m_ageInState / m_openingDuration);
		}
		else if(m_state == RootDoorStates.opened)
		{
			m_state = RootDoorStates.closing;
			m_ageInState = 0;
		}
	}

	public Vector3	getLastMovement()
	{
		return m_lastMovement;
	}

	private void updateWaveEmitters()
	{
		// Runs after the state handler, so a state change made this frame already selects the new
		// state's timings.
		foreach(RootDoorWaveEmitter emitter in m_waveEmitters)
		{
			foreach(RootDoorWaveEmitter.StateTiming stateTiming in emitter.states)
			{
				if(stateTiming.state == m_state)
				{
					stateTiming.intervalAge += Time.deltaTime;
					stateTiming.age += Time.deltaTime;

					if(!stateTiming.started && stateTiming.age > stateTiming.startDelay)
					{
						stateTiming.started = true;
						// Setting the interval age to a full interval makes the first wave fire on
						// the same frame the start delay ends.
						stateTiming.intervalAge = stateTiming.interval;
					}

					if(stateTiming.started)
					{
						// age counts from entering the state, so the end delay includes the start
						// delay.
						if(stateTiming.endDelay == 0 || stateTiming.age < stateTiming.endDelay)
						{
							if(stateTiming.intervalAge >= stateTiming.interval)
							{
								GameObject trailWave = WavesManager.getInstance().createWave(stateTiming.waveParameters);
								trailWave.transform.position = new Vector3(transform.position.x + emitter.position.x,
								                                       	   transform.position.y + emitter.position.y,
								                                       	   WavesManager.getInstance().getWavesZPosition());
								
								stateTiming.intervalAge -= stateTiming.interval;
								stateTiming.intervalAge = 0; // force 0 for better pseudo-random emit intervals
							}

							if(!stateTiming.repeat)
							{
								// With repeat off, the interval age is zeroed each frame, so after
								// the first wave another fires only if a single frame's deltaTime
								// reaches the interval.
								stateTiming.intervalAge = 0;
							}
						}
					}
				}
				else
				{
					stateTiming.age = 0;
					stateTiming.intervalAge = 0;
					stateTiming.started = false;
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		Collider[] colliders = m_door.GetComponentsInChildren<Collider>();

		// The door's first non-trigger collider is drawn red when closed and teal otherwise; a red
		// line then marks the travel path.
		foreach(Collider collider in colliders)
		{
			if(!collider.isTrigger)
			{
				if(m_state == RootDoorStates.closed)
					Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
				else 
					Gizmos.color = new Color(0.2f, 0.7f, 0.7f, 0.5f);

				Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
				break;
			}
		}
		
		Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
		Gizmos.DrawLine(m_startPosition.transform.position, m_endPosition.transform.position);
	}
}
