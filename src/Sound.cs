/*
 * Plays an AudioSource clip, optionally picked at random. The clip starts on awake, after a delay
 * or from registered messages, and other messages pause or stop it. Update scales volume by the
 * configured sound volume, pauses while the game is paused and resumes afterwards. It can also
 * remove the object once the clip has played and finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sound : MonoBehaviour {
	
	public AudioClip[]  m_randomClips;
	public bool 		m_destroyAfterPlaying;
	public float		m_startDelay;
	
	public List<Message> m_playMessages;
	public List<Message> m_pauseMessages;
	public List<Message> m_stopMessages;
	
	private bool		m_wasPlaying;
	private float		m_startAge;
	private bool		m_isPlaying;
	private bool		m_played;
	private AudioSource	m_audio;
	private float		m_initialVolume = 1.0f;
	
	
	void Start() {
		
		m_audio 			= GetComponent<AudioSource>();
		// Captured once so the config multiplier in Update scales from the inspector volume rather
		// than compounding each frame.
		m_initialVolume		= m_audio.volume;
		
		if (m_randomClips.Length > 0) {
			m_audio.clip = m_randomClips[Random.Range(0, m_randomClips.Length)];	
		}
		
		if (m_audio.playOnAwake == true) {
			play();
		}
	
		foreach(Message m in m_playMessages) {
			m.register(play);
		}
		
		foreach(Message m in m_pauseMessages) {
			m.register(pause);
		}
		
		foreach(Message m in m_stopMessages) {
			m.register(stop);
		}
	}
	
	void OnDestroy() {
		
		foreach(Message m in m_playMessages) {
			m.unregister();
		}
		foreach(Message m in m_pauseMessages) {
			m.unregister();
		}
		foreach(Message m in m_stopMessages) {
			m.unregister();
		}
	}
	
	void Update () {
		
		m_audio.volume = m_initialVolume * GameData.getInstance().getFloat("config.cfg", "game", "soundVolume");
		
		if (GameManager.getInstance().isGamePaused() == true) {
			if (m_isPlaying == true) {
				pause();
				// Set after pause, which leaves m_wasPlaying alone, so the Restart step below
				// resumes play on the first unpaused frame.
				m_wasPlaying = true;
			}
			return;
		}
		
		m_startAge += Time.deltaTime;
		
		// Play
		if (m_isPlaying == false) {	
			// A zero delay disables delayed start, and m_played limits it to a single attempt.
			if (m_startDelay != 0.0f && m_startAge >= m_startDelay && m_played == false) {
				play();
			}
		}
		
		// Restart
		if (m_wasPlaying == true) {
			play();
		}
		
		// End
		if (m_audio.isPlaying == false) {
			m_isPlaying = false;
		}
			
		if (m_destroyAfterPlaying == true && m_played == true && m_isPlaying == false) {
			// Objects tracked by SoundManager are handed back to it instead of being destroyed
			// here.
			if (SoundManager.getInstance().contains(gameObject) == true) {
				SoundManager.getInstance().removeSound(gameObject, true);
			}
			else {
				Destroy(gameObject);	
			}
		}
	}
	
	public void play() {
		
		m_audio.Play();  
		
		m_isPlaying		= true;
		m_wasPlaying	= false;
		m_played		= true;
	}
	
	public void pause() {
		
		m_audio.Pause();	
		
		m_isPlaying 	= false;
	}
	
	public void stop() {
		
		m_audio.Stop(); 
		
		m_isPlaying 	= false;
		m_wasPlaying	= false;
	}
	
	public bool isPlaying() {
		
		return m_isPlaying;
	}
	
	public bool wasPlaying() {
		
		return m_wasPlaying;
	}
}
