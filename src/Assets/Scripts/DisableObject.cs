/*
 * Turns every object in m_objects on or off when the enable or disable message arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableObject : MonoBehaviour
{
    public List<GameObject> m_objects = null;

    public Message m_enableMessage = null;
    public Message m_disableMessage = null;

    void Start()
    {
        // A message is only registered when it names a sender, so a message without a sender is
        // ignored here rather than falling back to global listening.
        if(m_enableMessage != null && m_enableMessage.m_sender != null)
        {
            m_enableMessage.register(enable);
        }

        if(m_disableMessage != null && m_disableMessage.m_sender != null)
        {
            m_disableMessage.register(disable);
        }
    }

    public void OnDestroy()
    {
        m_enableMessage.unregister();
        m_disableMessage.unregister();
    }

    public void disable()
    {
        foreach(GameObject gameObject in m_objects)
        {
            gameObject.SetActive(false);
        }
    }

    public void enable()
    {
        foreach(GameObject gameObject in m_objects)
        {
            gameObject.SetActive(true);
        }
    }
}
