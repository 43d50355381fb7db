/*
 * Spawns a rock prefab at a random point inside a box of m_size centred on the spawner, at random
 * intervals after an initial wait, and parents each rock to the spawner. It tracks live rocks
 * oldest first and destroys the oldest to stay within the cap. Activate and deactivate messages
 * toggle m_isActive, and going inactive resets every timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class RockSpawner : MonoBehaviour
{
	public bool		m_isActive					= true;
	public float	m_waitBeforeStartDuration	= 0;

	public Vector2  m_size 						= new Vector2(1, 1); // actual size if you zoomed out the entire screen

	public float  	m_minimumTimeBetweenRocks 	= 1.0f;
	public float  	m_maximumTimeBetweenRocks 	= 1.0f;

	//for every amount ove max,
	//one rock will be destroyed
	public int      m_maximumRockCountAtATime 	= 5;

	public GameObject   m_rockPrefab            = null;

	private float   m_lastRockAge               = 0;
	/// <summary>
	/// Starts at zero, so the first rock appears on the first frame after the wait ends, because
	/// m_lastRockAge only has to exceed it.
	/// </summary>
	private float   m_durationBeforeNewRock     = 0;
	private float   m_waitBeforeStartAge		= 0;

	private List<GameObject>    m_rocks         = new List<GameObject>();

	public List<Message>    m_activateMessages = new List<Message>();
	public List<Message>    m_deactivateMessages = new List<Message>();

	// Use this for initialization
	void Start () 
	{
		foreach(Message message in m_activateMessages)
		{
			message.register(delegate
			{
				m_isActive = true;
			});
		}

		foreach(Message message in m_deactivateMessages)
		{
			message.register(delegate
			{
				m_isActive = false;
			});
		}
	}

	void OnDestroy()
	{
		foreach(Message message in m_activateMessages)
		{
			message.unregister();
		}

		foreach(Message message in m_deactivateMessages)
		{
			message.unregister();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(m_isActive)
		{
			if(m_waitBeforeStartAge < m_waitBeforeStartDuration)
			{
				m_waitBeforeStartAge += Time.deltaTime;
			}
			else
			{
				m_lastRockAge += Time.deltaTime;
			}

			if(m_lastRockAge > m_durationBeforeNewRock)
			{
				m_lastRockAge = 0;

				// create new rock
				Vector2 position = transform.position + new Vector3(Random.Range(-m_size.x * 0.5f, m_size.x * 0.5f), 
				                                                    Random.Range(-m_size.y * 0.5f, m_size.y * 0.5f), 
				                                                   	0);

				GameObject rock = (GameObject)Instantiate(m_rockPrefab);
				rock.transform.position = position;

				if(m_rocks.Count >= m_maximumRockCountAtATime)
				{
					// Trims the list to one below the cap before the new rock is added. With a cap
					// of 5 and 5 rocks, one is destroyed; with a cap of 3 and 5 rocks, three go.
					int destroyCount = m_rocks.Count + 1 - m_maximumRockCountAtATime;

					for(int i = 0; i < destroyCount; ++i)
					{
						Destroy(m_rocks[i]);
					}

					m_rocks.RemoveRange(0, destroyCount);
				}
				
				m_rocks.Add(rock);
				rock.transform.parent = transform;
				m_durationBeforeNewRock = Random.Range(m_minimumTimeBetweenRocks, m_maximumTimeBetweenRocks);
			}
		}
		else 
		{
			// Because of this reset, reactivation repeats the full start wait before any rock
			// spawns.
			m_lastRockAge = 0;
			m_durationBeforeNewRock = 0;
			m_waitBeforeStartAge = 0;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
		Gizmos.DrawCube(transform.position, m_size);
	}
}
