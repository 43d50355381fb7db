/*
 * Counts elapsed time while active and sends every configured message type once the age reaches
 * the current duration. The duration is fixed, or picked at random between the two values when a
 * maximum is set. Looping timers keep counting, while others fire once and stop. Registered
 * messages turn the timer on or off or reset its age.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer : MessageSender
{
  public float              m_duration = 0.0F;
  public float              m_maximumDuration = 0.0F; // when not 0, used as a range

  public bool               m_loops = false; // if false, triggers once

  public bool               m_isActive = true;
  public List<MessageType>  m_messagesToSend;

  public List<Message>      m_activateMessages;
  public List<Message>      m_deactivateMessages;
  public List<Message>      m_resetMessages;

  float                     m_age = 0.0F;
  bool                      m_allreadyFired = false;
  float                     m_currentDuration = 0.0F;

  void Start()
  {
    foreach( Message message in m_activateMessages )
    {
      message.register( delegate { m_isActive = true; });
    }

    foreach( Message message in m_deactivateMessages )
    {
      message.register( delegate { m_isActive = false; });
    }

    foreach( Message message in m_resetMessages )
    {
      // Reset only zeroes the age, so a non-looping timer that has already fired stays done.
      message.register( delegate { m_age = 0.0F; });
    }

    if ( m_maximumDuration == 0.0f )
      m_currentDuration = m_duration;
    else
      m_currentDuration = Random.Range( m_duration, m_maximumDuration );

  }

  void OnDestroy()
  {
    foreach( Message message in m_activateMessages )
    {
      message.unregister();
    }

    foreach( Message message in m_deactivateMessages )
    {
      message.unregister();
    }

    foreach( Message message in m_resetMessages )
    {
      message.unregister();
    }
  }
	
  // Update is called once per frame
  void Update ()
  {
    if ( m_isActive == true &&
         m_allreadyFired == false )
    {
      m_age += Time.deltaTime;
      
      if ( m_age >= m_currentDuration )
      {
        foreach( MessageType message in m_messagesToSend )
        {
          sendMessage( message );
        }

        if ( m_loops == true )
        {
          // Subtracting keeps the overshoot, so with a duration of 2, an age of 2.1 becomes 0.1
          // and the drift does not build up.
          m_age -= m_currentDuration;

          if ( m_maximumDuration != 0.0f )
            m_currentDuration = Random.Range( m_duration, m_maximumDuration );
        }
        else
        {
          m_allreadyFired = true;
        }
      }
    }
  }
}
