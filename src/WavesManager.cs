/*
 * Owns the live sound-wave objects: it creates or registers them, advances each SoundWave once per
 * frame and destroys those reporting finished. Other code reaches it through a static instance set
 * in Awake to ask whether a zone, point or centre is reached by a wave. Only waves with non-zero
 * energy count, and with m_onlyExpandActivate set only expanding ones. Messages switch the manager
 * on and off; switching off destroys all waves, and waves created while off are finished at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WavesManager : MonoBehaviour 
{
	public bool m_isActive;
	private List<GameObject> m_waves;
	public GameObject m_wavePrefab;
	public bool		m_onlyExpandActivate = true;
	public float m_wavesZPosition = -1;
	
	/// <summary>
	/// Set in Awake, so the last manager to wake is the one returned.
	/// </summary>
	private static WavesManager m_instance = null;

	// Awake is called when the script instance is being loaded.
	void Awake ()
	{
		m_instance = this;
		// Created in Awake so registerWave and createWave work from other objects' Start.
		m_waves = new List<GameObject>();
	}
	
	public static WavesManager getInstance()
	{
		return m_instance;
	}
	
	public void registerWave(GameObject soundWave)
	{
		m_waves.Add( soundWave );
	}
		
	// Use this for initialization
	void Start ()
	{
		MessageSender.listenToMessage(MessageType.enableWaveManager, enableWaveManager);
		MessageSender.listenToMessage(MessageType.disableWaveManager, disableWaveManager);
	}
	
	void OnDestroy()
	{
		MessageSender.stopListeningToMessage(MessageType.enableWaveManager, enableWaveManager);
		MessageSender.stopListeningToMessage(MessageType.disableWaveManager, disableWaveManager);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Waves are advanced from here through SoundWave.update.
		for (int i = 0; i < m_waves.Count; i ++)
		{
			GameObject gameObject = m_waves[i];
			SoundWave soundWave = gameObject.GetComponent<SoundWave>();
			if (soundWave.isFinished())
			{
				m_waves.Remove(gameObject);
				Destroy(gameObject);
				// Step back after removal so the wave shifted into slot i is not skipped.
				i --;
			}
			else
			{
				soundWave.update();
			}	
		}
	}
	
	public GameObject createWave(SoundWave.SoundWaveParameters waveParameters = null)
	{
		GameObject gameObject = (GameObject) Instantiate(m_wavePrefab);
        m_waves.Add( gameObject );
        
        SoundWave soundWave = gameObject.GetComponent<SoundWave>();
        soundWave.initialize( waveParameters );
		// An inactive manager still creates and registers the wave but finishes it straight away.
		if(!m_isActive)
		{
			soundWave.finish ();
		}
		
		return gameObject;
	}
	
	/// <summary>
	/// The vector packs left, right, top, bottom in x, y, z, w. The zone is tested against the
	/// square of half-side radius around the wave, so corners outside the circle still count.
	/// Example: a wave at (0,0) with radius 2 and zone (1, 3, 1, -1) pass all four tests: 1 &lt; 2,
	/// 3 &gt; -2, 1 &gt; -2, -1 &lt; 2.
	/// </summary>
	public bool isZoneTouchedByWaves( Vector4 leftRightTopBottom )
	{
		foreach (GameObject gameObject in m_waves)
		{
			SoundWave	soundWave	= gameObject.GetComponent<SoundWave>();
			float		currradious	= soundWave.getCurrentRadius();
			
				
			if(!m_onlyExpandActivate || soundWave.isExpanding () )
			{
			
				if( soundWave.m_parameters.energy != 0 )
				{ 
					if( leftRightTopBottom.x < gameObject.transform.position.x + currradious )
					{
						if( leftRightTopBottom.y > gameObject.transform.position.x - currradious )
						{
							if( leftRightTopBottom.z > gameObject.transform.position.y - currradious )
							{
								if( leftRightTopBottom.w < gameObject.transform.position.y + currradious )
								{
									return true;
								}
							}
						}
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same square test as the Vector4 overload, using the bounds' x and y extents; z is ignored.
	/// </summary>
	public bool isZoneTouchedByWaves( Bounds bounds )
	{
		foreach (GameObject gameObject in m_waves)
		{
			SoundWave	soundWave	= gameObject.GetComponent<SoundWave>();
			float		currradious	= soundWave.getCurrentRadius();
			
				
			if(!m_onlyExpandActivate || soundWave.isExpanding () )
			{
			
				if( soundWave.m_parameters.energy != 0 )
				{ 
					if( bounds.min.x < gameObject.transform.position.x + currradious )
					{
						if( bounds.max.x > gameObject.transform.position.x - currradious )
						{
							if( bounds.max.y > gameObject.transform.position.y - currradious )
							{
								if( bounds.min.y < gameObject.transform.position.y + currradious )
								{
									return true;
								}
							}
						}
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Tests only the wave centre, placed at z 0, so the bounds must span z 0 to match.
	/// </summary>
	public bool isZoneTouchedByWavesCenter( Bounds bounds )
	{
		foreach (GameObject gameObject in m_waves)
		{
			SoundWave	soundWave	= gameObject.GetComponent<SoundWave>();
			if(!m_onlyExpandActivate || soundWave.isExpanding () )
			{
			
				if( soundWave.m_parameters.energy != 0 )
				{
	
					if( bounds.Contains( new Vector3(soundWave.transform.position.x,soundWave.transform.position.y) ) )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// True when one qualifying wave's centre lies inside every bounds at once; with an empty array
	/// any qualifying wave counts.
	/// </summary>
	public bool areZonesTouchedByWavesCenter( Bounds[] bounds )
	{
		foreach (GameObject gameObject in m_waves)
		{
			SoundWave	soundWave	= gameObject.GetComponent<SoundWave>();
			if(!m_onlyExpandActivate || soundWave.isExpanding () )
			{
			
				if( soundWave.m_parameters.energy != 0 )
				{
					bool touched = true;
					foreach (Bounds b in bounds) 
					{		
						if( !b.Contains( new Vector3(soundWave.transform.position.x,soundWave.transform.position.y) ) )
						{
							touched = false;
							break;
						}
					}
					if(touched)
						return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Vector2.Distance drops z, so this is a 2D circle overlap between the given radius around
	/// position and the wave's current radius. Example: distance 5, radius 1 and wave radius 4.5
	/// give 4 &lt; 4.5, so it is touched.
	/// </summary>
	public bool isPointTouchedByWaves( Vector3 position , float radius = 0f)
	{
		foreach (GameObject gameObject in m_waves)
		{
			SoundWave	soundWave	= gameObject.GetComponent<SoundWave>();
			float		currradious	= soundWave.getCurrentRadius();
			
			if(!m_onlyExpandActivate || soundWave.isExpanding () )
			{	
				if(soundWave.m_parameters.energy != 0 && Vector2.Distance(position,gameObject.transform.position)-radius < currradious)
					return true;
			}
		}
		
		return false;
	}

	
	public float getWavesZPosition()
	{
		return m_wavesZPosition;
	}
	
	private void enableWaveManager()
	{
		m_isActive = true;
	}
	
	private void disableWaveManager()
	{
		m_isActive = false;
		// Disabling also clears existing waves, while enabling only sets the flag.
		clearAllWaves();
	}
	
	public void clearAllWaves()
	{
		for (int i = 0; i < m_waves.Count; i ++)
		{
			GameObject gameObject = m_waves[i];
			Destroy( gameObject );
			
		}
		// The list is cleared after the loop so indices stay valid while each wave is destroyed.
		if(m_waves.Count > 0)
			m_waves.Clear();
	}
	
}
