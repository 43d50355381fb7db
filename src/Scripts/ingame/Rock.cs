/*
 * Turns a physics rock's collisions and motion into feedback. A hard enough hit spawns an impact
 * wave, a sound and sometimes a ceiling effect, and fast motion through a ClimbZone spawns foliage
 * waves and throttled ivy sounds. Update advances timers and clears a per-frame flag that
 * OnTriggerStay consumes, and a static timestamp shared by all rocks throttles ivy sounds across
 * every rock.
 */
using UnityEngine;

public class Rock : MonoBehaviour
{
	public GameObject	m_sound;
	public GameObject	m_soundInIvy;
	public float		m_minimumVelocityToCreateWaves = 0.5f;

	// first hit wave parameters
	public Vector2						m_impactWaveOffset 			= new Vector2(0, 0);
	public SoundWave.SoundWaveParameters m_impactWaveParameters 	= new SoundWave.SoundWaveParameters();

	// wind trail wave parameters
	public Vector2						m_trailWaveOffset 			= new Vector2(0, 0);
	public SoundWave.SoundWaveParameters m_trailWaveParameters 		= new SoundWave.SoundWaveParameters();

	// foliage wave parameters
	public Vector2						m_foliageWaveOffset 		= new Vector2(0, 0);
	public SoundWave.SoundWaveParameters m_foliageWaveParameters 	= new SoundWave.SoundWaveParameters();
	public float						m_minimumVelocityToCreateFoliageWaves = 2.5f;
	public float						m_foliageWaveInterval 		= 0.05f;
	public float						m_foliageSoundInterval 		= 0.25f;

	// ceiling hit fx parameters
	public FXManager.FXParameters 	m_ceilingHitFX;

	private float						m_lifeTime;
	private float						m_foliageWaveAge			= 0;
	private float						m_foliageSoundAge			= 0;
	/// <summary>
	/// Shared by every Rock: the Time.time of the last ivy sound from any rock.
	/// </summary>
	private static float 				ms_lastRockSoundTime 		= 0;
	/// <summary>
	/// A counter rather than a flag, so overlapping zones work: after entering two zones and
	/// leaving one, the rock still reports that it is inside.
	/// </summary>
	private int							m_preventStaticRockZoneContacts = 0;
	private bool 						m_triggerStayCalled			= false;

	// Use this for initialization
	void Start () {
		m_foliageSoundAge = m_foliageSoundInterval;
	}
	
	// Update is called once per frame
	void Update () {
		// Cleared each frame so that OnTriggerStay emits at most one foliage wave between Updates,
		// even when several ClimbZones overlap.
		m_triggerStayCalled = false;
		m_lifeTime += Time.deltaTime;
		m_foliageWaveAge += Time.deltaTime;
		m_foliageSoundAge += Time.deltaTime;
	}

	void OnCollisionEnter(Collision collision)
	{
		if(collision.relativeVelocity.magnitude > m_minimumVelocityToCreateWaves)
		{
			// create wave
			GameObject waveObject = WavesManager.getInstance().createWave(m_impactWaveParameters);
			// The wave sits at the rock's x and y plus the offset, but on the z plane that
			// WavesManager gives for all waves.
			waveObject.transform.position = new Vector3(transform.position.x + m_impactWaveOffset.x, transform.position.y + m_impactWaveOffset.y, WavesManager.getInstance().getWavesZPosition());

			// create sound
			SoundManager.getInstance().createSound(m_sound, transform.position, null);

			// ceiling fx
			ContactPoint	contact = collision.contacts[0];
			// The effect plays only when the other body has no rigidbody, the first contact's own
			// collider is this rock's, and the contact normal's downward component is not negative
			// by more than float.Epsilon.
			if(collision.rigidbody == null 
			&& contact.thisCollider == collider
			&& Vector3.Dot(contact.normal, Vector3.down) > 0 - float.Epsilon)
			{
				
				GameObject fx = FXManager.getInstance().createFX(m_ceilingHitFX);
				fx.transform.position = transform.position + m_ceilingHitFX.offset;
			}
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		ClimbZone   climbZone   = other.GetComponent<ClimbZone>();
		// foliage wave
		if(climbZone != null
		&& rigidbody.velocity.magnitude > m_minimumVelocityToCreateFoliageWaves 
		&& m_foliageWaveAge > m_foliageWaveInterval && !m_triggerStayCalled)
		{
			m_triggerStayCalled = true;
							// Subtracting the interval instead of zeroing keeps the overshoot, so
							// the rate averages one wave per interval. An age of 0.07 with an
							// interval of 0.05 leaves 0.02.
							m_foliageWaveAge -= m_foliageWaveInterval;

			// create wave
			GameObject waveObject = WavesManager.getInstance().createWave(m_foliageWaveParameters);
			waveObject.transform.position = new Vector3(transform.position.x + m_foliageWaveOffset.x, transform.position.y + m_foliageWaveOffset.y, WavesManager.getInstance().getWavesZPosition());

			// create ivsy sound
			if(Time.time - ms_lastRockSoundTime >= m_foliageSoundInterval * 0.5f && m_foliageSoundAge >= m_foliageSoundInterval)
			{
				// Reached only if the last ivy sound from any rock is at least half an interval
				// old and this rock's own sound age has reached a full interval. With an interval
				// of 0.25, another rock's sound at 10.0 blocks this one until 10.125.
				SoundManager.getInstance().createSound(m_soundInIvy, waveObject.transform.position, null);
				m_foliageSoundAge -= m_foliageSoundInterval;

				ms_lastRockSoundTime = Time.time;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("preventStaticRockZone"))
			++m_preventStaticRockZoneContacts;
	}

	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("preventStaticRockZone"))
			--m_preventStaticRockZoneContacts;
	}

	public void    addThrowTrail()
	{
		GameObject trailWave = WavesManager.getInstance().createWave(m_trailWaveParameters);
		// Parenting makes the trail wave follow the rock while it flies.
		trailWave.transform.parent = transform;
		trailWave.transform.position = new Vector3(transform.position.x + m_trailWaveOffset.x, transform.position.y + m_trailWaveOffset.y, WavesManager.getInstance().getWavesZPosition());
	}

	public float getLifeTime()
	{
		return m_lifeTime;
	}

	public bool isInPreventStaticRockZone()
	{
		return m_preventStaticRockZoneContacts > 0;
	}
}
