/*
 * Makes its object follow the player or another object on X and/or Y, never on Z. Following runs
 * from a start message, or from Start when m_autoStart is set, until a stop message arrives.
 * startFollow captures an optional offset that Update adds to the target position, and stopFollow
 * clears that offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class Follow : MonoBehaviour
{
    public bool m_followPlayer = false;
    public GameObject m_objectToFollow = null;
    public bool m_followX = false;
    public bool m_followY = false;
    public bool m_maintainOffset = false;
    public float m_smoothFolowDuration = 0.0f;
    public bool m_autoStart = false;
    public List<Message> m_start = null;
    public List<Message> m_stop = null;
    
    private bool m_follow = false;
    private Vector3 m_offset = Vector3.zero;
    private Vector3 m_currentVelocity = Vector3.zero;

    void Start()
    {
        foreach(Message message in m_start)
        {
            message.register(startFollow);
        }

        foreach(Message message in m_stop)
        {
            message.register(stopFollow);
        }

        if(m_autoStart)
        {
            startFollow();
        }
    }

    void OnDestroy()
    {
        foreach(Message message in m_start)
        {
            message.unregister();
        }

        foreach(Message message in m_stop)
        {
            message.unregister();
        }
    }

    void Update()
    {
        if(m_follow)
        {
            // m_offset is zero unless m_maintainOffset was set when following started.
            Vector3 target = (m_followPlayer == true ? TicTacManager.getInstance().transform.position : m_objectToFollow.transform.position) + m_offset;
            
            // I don't want to edit the z value
            target.z = transform.position.z;

            // If the movement is not allowed on a particular axis, reset it
            if(m_followX == false)
            {
                target.x = transform.position.x;
            }

            if(m_followY == false)
            {
                target.y = transform.position.y;
            }

            // Smooth follow
            if(m_smoothFolowDuration > 0)
            {
                // m_smoothFolowDuration is SmoothDamp's smooth time, roughly how long it takes to
                // reach the target. m_currentVelocity carries the damping state from frame to
                // frame and is kept across stop and start.
                transform.position = Vector3.SmoothDamp(transform.position, target, ref m_currentVelocity, m_smoothFolowDuration);
            }

            // Harsh follow
            else
            {
                transform.position = target;
            }
        }
    }

    void startFollow()
    {
        m_follow = true;

        // Compute the current offset
        if(m_maintainOffset)
        {
            // The offset is captured once, at start: an object 2 units to the right of the
            // followed one keeps following 2 units to the right.
            m_offset = transform.position - (m_followPlayer == true ? TicTacManager.getInstance().transform.position : m_objectToFollow.transform.position);
        }
    }

    void stopFollow()
    {
        m_follow = false;
        // Cleared so that a later start without m_maintainOffset tracks the target exactly.
        m_offset = Vector3.zero;
    }
}
