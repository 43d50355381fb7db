/*
 * Moves its object along a list of waypoints by linear interpolation, one segment at a time, and
 * broadcasts navigator messages on start, stop, reverse, reset and end. Update advances a
 * normalized position on the segment from index target minus direction to target. On arrival it
 * picks the next segment or handles the end according to m_goAndBack, m_loops and m_resetAtEnd.
 * Waypoints can hold the navigator until their continue message fires, or start a faster catch-up
 * until that waypoint is reached. A static list lets resetAllPathNavigators reset every live
 * navigator at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PathNavigator : MessageSender
{
	public List<WayPoint>	m_wayPoints;
    public bool				m_goAndBack		= false;
	public bool				m_loops			= false;
	public bool				m_resetAtEnd	= false;
	public bool				m_autoStart		= false;
    public float			m_autoStartDelay;
	
    /// <summary>
    /// +1 walks up the list, -1 walks back down.
    /// </summary>
    private int				m_direction		= 1;
    /// <summary>
    /// Fraction from 0 to 1 along the current segment.
    /// </summary>
    private float			m_normalizedSegmentPosition	= 0.0f;
    private int				m_targetWayPointIndex 		= 0;
    private bool			m_started					= false;
    private float			m_autoStartAge				= 0.0f;
	private Vector3 m_lastMovement = Vector3.zero;
	public float	m_catchUpSpeedFactor = 3;
	public bool		m_goToFirstWayPointOnStart = true;
	/// <summary>
	/// 1 at normal speed; set to m_catchUpSpeedFactor while a catch-up runs.
	/// </summary>
	private float	m_currentCatchUpSpeedFactor = 1;
	/// <summary>
	/// Waypoint whose arrival ends the catch-up.
	/// </summary>
	private int		m_catchUpTargetIndex = 0;
	
    public List<Message> m_startMessages = new List<Message>();
    public List<Message> m_stopMessages = new List<Message>();
	
	
	[System.Serializable]
	public class WayPoint
	{
	    public GameObject point;
		public float    m_speed;
		public bool m_waitForPlayer;
		public Message  m_continueMessage;
		/// <summary>
		/// Set by the waypoint's continue message and cleared by restart.
		/// </summary>
		[HideInInspector]
		public bool m_crossedByPlayer;
		
		public Message  m_catchUpMessage;
		/// <summary>
		/// Once true, the waypoint's catch-up message is ignored; reaching the waypoint also sets
		/// it.
		/// </summary>
		[HideInInspector]
		public bool		m_catchUpActivated;
	}
	
	private static List<PathNavigator> ms_pathNavigators = new List<PathNavigator>();
	public static void resetAllPathNavigators()
	{
		// Destroyed navigators compare equal to null in Unity and are dropped; stepping i back
		// keeps the entry shifted into the freed slot from being skipped.
		for (int i = 0; i < ms_pathNavigators.Count; i ++)
		{
			if (ms_pathNavigators[i] != null)
			{
				ms_pathNavigators[i].reset();
			}
			else
			{
				ms_pathNavigators.RemoveAt( i );
				i --;
			}
		}
	}
	
    void Start()
    {
		ms_pathNavigators.Add( this );
		
        if (m_wayPoints.Count > 0)
        {
			if (m_goToFirstWayPointOnStart)
			{
				transform.position = m_wayPoints[0].point.transform.position;
			}
            // With a single waypoint the target stays 0 and Update never moves, because it needs
            // at least two.
            if (m_wayPoints.Count > 1)
            {
                m_targetWayPointIndex = 1;
            }
        }
        
        // A zero delay applies m_autoStart at once; otherwise Update starts the navigator when the
        // delay runs out.
        if ( m_autoStartDelay == 0)
        {
            m_started = m_autoStart;
        }
        
		for ( int i = 0; i < m_wayPoints.Count; i ++)
		{
			WayPoint wayPoint = m_wayPoints[i];
			if(wayPoint.m_continueMessage.m_sender != null)
			{
				wayPoint.m_continueMessage.register(new MessageCallback(
					delegate()
					{
						wayPoint.m_crossedByPlayer = true;
					}));
			}
			if(wayPoint.m_catchUpMessage.m_sender != null)
			{
				// Copy of i, because the for-loop variable is shared by all iterations; wayPoint
				// is already declared fresh on each iteration.
				int capIndex = i;
				wayPoint.m_catchUpMessage.register(new MessageCallback(
					delegate()
					{
						if(!wayPoint.m_catchUpActivated)
						{
							wayPoint.m_catchUpActivated = true;
							m_currentCatchUpSpeedFactor = m_catchUpSpeedFactor;
							m_catchUpTargetIndex = capIndex;
						}
					}));
			}
		}
		
        foreach( Message m in m_startMessages )
        {
        	m.register( new MessageCallback( restart ));
        }
        foreach( Message m in m_stopMessages )
        {
        	m.register( new MessageCallback( stop ));
        }
    }
    
    void OnDestroy()
    {	
			for ( int i = 0; i < m_wayPoints.Count; i ++)
			{
				WayPoint wayPoint = m_wayPoints[i];
				if(wayPoint.m_continueMessage.m_sender != null)
				{
					wayPoint.m_continueMessage.unregister();
				}
				if(wayPoint.m_catchUpMessage.m_sender != null)
				{
					wayPoint.m_catchUpMessage.unregister();
				}
			}
			foreach( Message m in m_startMessages )
			{
				m.unregister();
			}
			foreach( Message m in m_stopMessages )
			{
				m.unregister();
			}
		for( int i = 0; i < ms_pathNavigators.Count; ++i )
		{
			if( ms_pathNavigators[i] == this )
			{
				ms_pathNavigators.RemoveAt( i );
				i --;
			}
		}
    }
    
    void Update()
    {
        m_autoStartAge += Time.deltaTime;
        // True on exactly one frame, the one where the age passes the delay, so a later stop is
        // not undone.
        if (m_autoStartDelay != 0 && m_autoStartAge >= m_autoStartDelay && m_autoStartAge - Time.deltaTime < m_autoStartDelay)
        {
            m_started = true;
        }

        if (m_started && m_wayPoints.Count > 1)
        {
			
			float length = (m_wayPoints[m_targetWayPointIndex].point.transform.position
					- m_wayPoints[m_targetWayPointIndex - m_direction].point.transform.position).magnitude;

			// Speed comes from the segment's lower-index waypoint in either direction. Example:
			// length 4, speed 2, factor 1 and a 0.5 s frame give an advance of 1, so the position
			// grows by 0.25.
			float advance = ( m_wayPoints[(m_direction == 1)?m_targetWayPointIndex -1:m_targetWayPointIndex].m_speed * m_currentCatchUpSpeedFactor ) * Time.deltaTime;
			m_normalizedSegmentPosition = Mathf.Clamp01(m_normalizedSegmentPosition + advance / length);
            
            /* if reached target start over from the same scene position in the next segment */
            if (m_normalizedSegmentPosition == 1.0f)
            {
            	// Clamp01 lets the position hit exactly 1; any overshoot past the waypoint is
            	// dropped, not carried into the next segment.
            	m_targetWayPointIndex += m_direction;
                
                if (m_targetWayPointIndex > m_wayPoints.Count - 1)
	            {
					/* if go and back -> reverse direction */
		            if (m_goAndBack)
		            {
		                // Turn onto the last segment walked backwards, from index Count-1 to
		                // Count-2, at its start.
		                m_targetWayPointIndex = m_wayPoints.Count - 2;
		                m_direction = -1;
		                m_normalizedSegmentPosition = 0.0f;
						sendMessage( MessageType.navigatorReverse );
		            }
					else if (m_resetAtEnd || m_loops)
					{
			            // Looping restarts without an end message; reset-at-end announces the end,
			            // and reset then leaves it stopped because m_started takes m_loops.
			            if (!m_loops)
			            {
							sendMessage( MessageType.navigatorEnd );
			            }
			            reset();
					}
					/* else if don't loop at the end -> stop */
					else
					{
						// Step back so the last segment stays current at position 1, leaving the
						// object on the final waypoint.
						m_targetWayPointIndex -= m_direction;
						stop();
						sendMessage( MessageType.navigatorEnd );
					}
				}
				else if (m_targetWayPointIndex < 0)
				{
		            // Walking back past index 0 ends a go-and-back trip; reset turns it forward
		            // and keeps it running only when looping.
		            if (!m_loops)
		            {
						sendMessage( MessageType.navigatorEnd );
		            }
					reset();
				}
				else
				{
					m_normalizedSegmentPosition = 0.0f;
				}



				// hold navigator if a wayPoint point has not been crossed by player			
				if (m_wayPoints[m_targetWayPointIndex - m_direction].m_waitForPlayer 
						&& !m_wayPoints[m_targetWayPointIndex - m_direction].m_crossedByPlayer)
				{
					// start is called once the waypoint's continue message fires.
					Message message = m_wayPoints[m_targetWayPointIndex - m_direction].m_continueMessage;
					if (message != null)
					{
						message.register( new MessageCallback( start ));
					}
					stop();
				}
				// Arriving at the catch-up waypoint returns the speed factor to 1.
				if(m_targetWayPointIndex - m_direction == m_catchUpTargetIndex)
				{
					m_catchUpTargetIndex = 0;
					m_currentCatchUpSpeedFactor = 1;					
				}
				
				m_wayPoints[m_targetWayPointIndex - m_direction].m_catchUpActivated = true;
			}
			
			
			// Keep the old position so the difference after the move is this frame's displacement;
			// the value is kept while stopped.
			m_lastMovement = transform.position;
			
            transform.position = m_wayPoints[m_targetWayPointIndex].point.transform.position * m_normalizedSegmentPosition
            		+ m_wayPoints[m_targetWayPointIndex - m_direction].point.transform.position * (1.0f - m_normalizedSegmentPosition);
			
					m_lastMovement = transform.position - m_lastMovement;
        }
        
    }
    
    public void start()
    {
		// Resumes without changing segment or position.
		Message message = m_wayPoints[m_targetWayPointIndex - m_direction].m_continueMessage;
		if (message != null)
		{
			message.unregister( new MessageCallback( start ));
		}
        m_started = true;
        sendMessage( MessageType.navigatorContinue );
    }
    
    public void stop()
    {
        m_started = false;
        sendMessage( MessageType.navigatorStop );
    }
    
    public void reverse()
    {
        // Mirrors onto the same segment walked the other way, so the object does not jump.
        // Example: target 3, direction 1, position 0.3 becomes target 2, direction -1, position
        // 0.7; both give 0.3 of waypoint 3 plus 0.7 of waypoint 2.
        m_targetWayPointIndex -= m_direction;
        m_normalizedSegmentPosition = 1.0f - m_normalizedSegmentPosition;
        m_direction = -m_direction;
    }
    
    /// <summary>
    /// Returns to the first segment, running, and clears per-waypoint crossing and catch-up flags
    /// and any catch-up speed.
    /// </summary>
    public void restart()
    {
		Message message = m_wayPoints[m_targetWayPointIndex - m_direction].m_continueMessage;
		if (message != null)
		{
			message.unregister( new MessageCallback( start ));
		}
        m_started = true;
		m_direction = 1;
		m_targetWayPointIndex = 1;
		m_normalizedSegmentPosition = 0;
		resetWayPointMessages();
		m_catchUpTargetIndex = 0;
		m_currentCatchUpSpeedFactor = 1;
        sendMessage( MessageType.navigatorStart );
    }
    
    public Vector3 getLastMovement()
    {
    	return m_lastMovement;
    }
    
    /// <summary>
    /// Unlike restart, keeps waypoint flags and the catch-up factor, and keeps running only when
    /// looping.
    /// </summary>
    void reset()
    {
        sendMessage( MessageType.navigatorReset );
        m_started = m_loops;
        m_direction = 1;
		m_targetWayPointIndex = 1;
		m_normalizedSegmentPosition = 0;
    }
	
	void resetWayPointMessages()
	{
		foreach (WayPoint wayPoint in m_wayPoints)
		{
			wayPoint.m_crossedByPlayer = false;
			wayPoint.m_catchUpActivated = false;
		}
	}
	
	void OnTriggerEnter ( Collider other )
	{		
		// Any collider whose tag contains "stompBlock" sends the navigator back to the first
		// segment.
		if(other.tag.Contains( "stompBlock" ))
		{
			reset();
		}
	}
    
	void OnDrawGizmos()
    {		
        Gizmos.color = new Color(.45f, .0f, .5f, .5f);
        Gizmos.DrawSphere(transform.position, 0.25f);
        for	(int i = 1; i < m_wayPoints.Count; ++i)
        {
			// Segments with a missing endpoint are skipped.
			if(m_wayPoints[i-1].point != null && m_wayPoints[i].point != null)
			{
	            Gizmos.DrawLine(m_wayPoints[i-1].point.transform.position, m_wayPoints[i].point.transform.position);
			}
        }
    }
}
