using UnityEngine;

/// <summary>
/// Fills while waves touch the detection sphere. It sends switchActivated once the value passes
/// 0.5, then ignores waves for m_waitDurationAfterActivation.
/// </summary>
public class RootSwitch : MessageSender
{
	public float  	m_durationNeededToActivate      = 3.0f;
	public float  	m_durationNeededToDeactivate    = 3.0f;

	//position is the owner position + offset
	public Vector3  m_detectionZoneOffset           = Vector3.zero;
	public float    m_detectionRadius               = 0.5f;

	public float    m_activateAnimationCoolDown     = 0.25f;
	public float    m_waitDurationAfterActivation   = 1f;

	private float   m_currentActivationValue        = 0;
	private float   m_activateAnimationAge          = 0;

	//this is used to lock the root switch duration
	private float   m_activationAge                 = 0;
	private bool    m_activated                     = false;

	//this is used by the switch himself
	private SpriteAnimation m_animationComponent    = null;

	//this is used by the rest of the game
	private SpriteAnimation m_childAnimationComponent   = null;
	private ParticleSystem  m_childParticleSystem       = null;

	// Use this for initialization
	void Start ()
	{
		m_animationComponent = GetComponent<SpriteAnimation>();

		//set activation age in order to play the animation on start
		m_activationAge = m_waitDurationAfterActivation;

		// The child animation and particles are only used when there is exactly one child.
		if(transform.childCount == 1)
		{
			m_childAnimationComponent    = transform.GetChild(0).GetComponent<SpriteAnimation>();
			m_childParticleSystem   = transform.GetChild(0).GetComponent<ParticleSystem>();

			m_childParticleSystem.Play();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// subswitch logic
		if(m_activationAge >= m_waitDurationAfterActivation)
		{
			bool isTouched = WavesManager.getInstance().isPointTouchedByWaves(transform.position + m_detectionZoneOffset, m_detectionRadius);

			m_activateAnimationAge += Time.deltaTime;

			// Above 0.5 the value keeps rising without waves, so an activation always runs on to
			// 1.
			if(isTouched || m_currentActivationValue > 0.5f)
			{
				m_activateAnimationAge = 0;
			}

			// Filling continues for the cooldown after the last touch, 0.25 s by default.
			if(m_activateAnimationAge < m_activateAnimationCoolDown)
			{
				//increase activation value
				m_currentActivationValue += Time.deltaTime / m_durationNeededToActivate;
			}
			else
			{
				//decrease activation value
				m_currentActivationValue -= Time.deltaTime / m_durationNeededToDeactivate;
			}

			m_currentActivationValue = Mathf.Clamp01(m_currentActivationValue);
			
			//highlight the animation for max 1 frame
			
			float testedValue = m_currentActivationValue;
			float animationFrameCount = m_animationComponent.getCurrentAnimation().m_frameCount;
			
			//if is almost activated
			if(testedValue != 1)
			{
				// Values in the last frame's range are shown one frame lower. With 8 frames,
				// values from 7/8 up to but not including 1 show 6/8, so the last frame appears
				// only when the value is exactly 1.
				if(testedValue >= (animationFrameCount - 1f) / animationFrameCount)
				{
					testedValue = (animationFrameCount - 2f) / animationFrameCount;
				}
			}
			
			m_animationComponent.setCurrentAnimation("activate", true, false, testedValue, true);

			if(m_childAnimationComponent != null)
			{
				//send information to children components
				m_childAnimationComponent.setCurrentAnimation("activate", true, false, testedValue, true);

				if(m_childParticleSystem != null)
				{
					if(!m_childParticleSystem.isPlaying)
					{
						m_childParticleSystem.Play();
					}
				}
			}

			// actual switch logic
			if(!m_activated && m_currentActivationValue > 0.5f)
			{
				m_activated = true;
				sendMessage(MessageType.switchActivated);

				if(m_childParticleSystem != null)
				{
					if(!m_childParticleSystem.isStopped)
					{
						m_childParticleSystem.Stop();
					}
				}
			}
			
			// Reaching 1 resets the switch and starts the lock period on the same update.
			if(m_currentActivationValue == 1)
			{
				m_currentActivationValue = 0;
				m_activationAge = 0;
				m_activated = false;
			}
		}
		else
		{
			// Starts "deactivate" so it ends as the lock ends. The particle check makes it run
			// once, because particles were stopped at activation; without a child particle system
			// this branch does nothing.
			if(m_activationAge >= m_waitDurationAfterActivation - m_animationComponent.getAnimationDuration("deactivate"))
			{
				if(m_childParticleSystem != null)
				{
					if(!m_childParticleSystem.isPlaying)
					{
						m_animationComponent.setCurrentAnimation("deactivate", false, true, 0f);
						m_childAnimationComponent.setCurrentAnimation("deactivate", false, true, 0f);
						m_childParticleSystem.Play();
					}
				}
			}

			m_activationAge += Time.deltaTime;
		}
	}

	void OnDrawGizmos()
	{
		if(m_activateAnimationAge < m_activateAnimationCoolDown)
			Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
		else 
			Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
		Gizmos.DrawSphere(transform.position + m_detectionZoneOffset, m_detectionRadius);
	}
}
