/*
 * Spawns a burst of m_quantity prefab copies at random points inside a box around the object when
 * the fire message arrives, spread evenly over m_maximumDuration. A cooldown must pass before the
 * next burst, and it only counts while no burst is running. Copies still alive are destroyed along
 * with the spawner.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabSpawner : MonoBehaviour 
{
	public GameObject m_prefab;
	public Bounds m_bounds = new Bounds(Vector3.zero, Vector3.one);
	public int m_quantity = 1;
	public float m_maximumDuration = 0.25f;
	public float m_cooldownDuration = 2f;
	
	public Message m_fireMessage;
	
	private bool	m_fire = false;
	private int		m_spawnCount = 0;
	private float	m_spawnAge = 0;
	private float	m_cooldownAge = 0;
	private List<GameObject> m_objects = new List<GameObject>();
	
	void Start()
	{
		// Start with the cooldown already elapsed so the first fire is accepted.
		m_cooldownAge = m_cooldownDuration + 1;
		
		m_fireMessage.register( new MessageCallback( fire ) );
	}
	
	void OnDestroy()
	{
		m_fireMessage.unregister( new MessageCallback( fire ) );
		foreach ( GameObject go in m_objects )
		{
			if ( go != null )
			{
				Destroy( go );
			}
		}
		m_objects.Clear();
		m_objects = null;
	}
	
	void Update () 
	{
		if ( m_fire )
		{
			// The spawn interval is m_maximumDuration / m_quantity, e.g. 0.25 / 5 = 0.05 s. A long
			// frame spawns several copies, and subtracting the interval keeps the remainder.
			// Because the age starts at 0 and is added after this loop, the first copy appears on
			// the first frame that begins with the age past the interval.
			while ( m_spawnCount < m_quantity && m_spawnAge > m_maximumDuration / m_quantity )
			{
				Vector3 bmin = transform.position + m_bounds.center - m_bounds.extents;
				Vector3 bmax = transform.position + m_bounds.center + m_bounds.extents;
				
				GameObject go = Instantiate( m_prefab ) as GameObject;
				
				go.transform.position = new Vector3( 
					Random.Range( bmin.x, bmax.x ),
					Random.Range( bmin.y, bmax.y ),
					Random.Range( bmin.z, bmax.z ) );
				m_objects.Add( go );
				++m_spawnCount;
				
				m_spawnAge -= m_maximumDuration / m_quantity;
			}
			
			m_spawnAge += Time.deltaTime;
			
			// With m_quantity 0 nothing spawns and the burst ends on its first frame.
			if( m_spawnCount >= m_quantity )
			{
				m_fire = false;
			}
		}
		else
		{
			// The cooldown runs only between bursts, so it is measured from the end of a burst.
			m_cooldownAge += Time.deltaTime;
		}
	}
	
	public void fire()
	{
		// Calls during a burst or the cooldown are ignored.
		if ( m_cooldownAge > m_cooldownDuration )
		{
			m_fire = true;
			m_spawnCount = 0;
			m_spawnAge = 0;
			m_cooldownAge = 0;
		}
	}
	
	public void OnDrawGizmos()
    {		
        Gizmos.color = new Color(1f, 0f, 0f, .5f);
        Gizmos.DrawCube( transform.position + m_bounds.center, m_bounds.size );
    }
}
