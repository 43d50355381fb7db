/*
 * Spawns waves through WavesManager at the emitter's position plus m_waveOffset, on the manager's
 * wave depth. Update does nothing while inactive and waits out a start delay. It then fires on a
 * fixed or random interval and destroys the object once m_duration has passed after the delay.
 * Messages registered in Start toggle activity or fire a single wave.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveEmitter : MonoBehaviour {
	
	public SoundWave.SoundWaveParameters	m_parameters;
	
	// Behaviour
	public Vector2 		m_waveOffset				= new Vector2(0.0f, 0.0f);
	public float		m_interval					= 0.5f;
	public bool			m_randomInterval;
	public float		m_minimumInterval;
	public float		m_startDelay;
	public bool			m_randomStartDelay;
	public float		m_duration;
	public bool 		m_isActive 					= true;
	
	// Messages
	public List<Message> m_activateMessages 		= new List<Message>();
	public List<Message> m_deactivateMessages 	= new List<Message>();
	public List<Message> m_fireWaveMessages		= new List<Message>();
	
	
	private float 		m_lastWaveAge;
	private float 		m_startAge;
	private float 		m_currentInterval;
	
	void Start () {
		
		// Registers the emitter to the list of messages
		foreach(Message m in m_activateMessages) {
			m.register(activate);
		}
		
		foreach(Message m in m_deactivateMessages) {
			m.register(deactivate);
		}
		
		foreach(Message m in m_fireWaveMessages) {
			m.register(fire);
		}
		
		if (m_randomInterval == true) {
			m_currentInterval = Random.Range(m_minimumInterval, m_interval);
		}
		else {
			m_currentInterval = m_interval;
		}
		
		// Starting at a full interval makes the first wave fire on the first frame after the
		// delay.
		m_lastWaveAge = m_currentInterval;
		
		if (m_randomStartDelay == true) {
			// The inspector value becomes the upper bound and is replaced once, so reset keeps
			// this drawn delay.
			m_startDelay = Random.Range(0.0f, m_startDelay);
		}
	}
	
	void OnDestroy() {
	
		// Unregisters the emitter from the list of messages
		foreach(Message m in m_activateMessages) {
			m.unregister();
		}
		
		foreach(Message m in m_deactivateMessages) {
			m.unregister();
		}
		
		foreach(Message m in m_fireWaveMessages) {
			m.unregister();
		}
	}
	
	void Update () {
		
		if (m_isActive == false) {
			return;	
		}
		
		// Cleanup
		if (m_duration != 0.0f && m_startAge >= m_duration + m_startDelay) {
			Destroy(gameObject);
		}
		
		// Create waves
		else if (m_startAge >= m_startDelay) {
			
			m_lastWaveAge += Time.deltaTime;
			
			if (m_lastWaveAge >= m_currentInterval) {
				GameObject wave = WavesManager.getInstance().createWave(m_parameters);
				wave.transform.position = new Vector3(transform.position.x + m_waveOffset.x, transform.position.y + m_waveOffset.y, WavesManager.getInstance().getWavesZPosition());
				
				// Subtracting keeps the leftover so timing doesn't drift: interval 0.5 with 0.3 s
				// frames goes 0.8 (fire, 0.3), 0.6 (fire, 0.1), 0.4, then 0.7 (fire). At most one
				// wave is made per frame.
				m_lastWaveAge -= m_currentInterval;
				
				if (m_randomInterval == true) {
					m_currentInterval = Random.Range(m_minimumInterval, m_interval);
				}
				else {
					m_currentInterval = m_interval;
				}	
			}
		}
		
		m_startAge += Time.deltaTime;
	}
	
	public void activate() {
		m_isActive = true;
	}
	
	public void deactivate() {
		m_isActive = false;
	}
	
	/// <summary>
	/// Ignores m_isActive and the timers, and leaves the interval count untouched.
	/// </summary>
	public void fire() {
		GameObject wave = WavesManager.getInstance().createWave(m_parameters);
		wave.transform.position = new Vector3(transform.position.x + m_waveOffset.x, transform.position.y + m_waveOffset.y, WavesManager.getInstance().getWavesZPosition());
	}
	
	public void reset() {
		m_lastWaveAge = m_currentInterval;
		m_startAge = 0.0f;
	}
}
