/*
 * Routes parameterless callbacks by MessageType through two channels: receivers registered on a
 * particular MessageSender component, and a static table of global listeners. Message is the
 * serialised binding a component holds. Its register method uses the sender's component when
 * m_sender is set and the global table otherwise, and it remembers each callback so unregister can
 * remove exactly those. sendMessage on a sender fires its own receivers and then every global
 * listener for that type, while broadcastMessage reaches global listeners only.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void MessageCallback();

[System.Serializable]
public class Message
{
    public GameObject m_sender = null;
    public MessageType m_message;
    public bool m_noSenderListenToGlobalMessage = true;

    private List<MessageCallback> m_callbacks = new List<MessageCallback>();

    public void register(MessageCallback callback)
    {
        // A callback already held by this Message is ignored. With no sender and
        // m_noSenderListenToGlobalMessage off, nothing is registered or remembered.
        if(callback != null && m_callbacks.Contains(callback) == false)
        {
            if(m_sender != null)
            {
                m_callbacks.Add(callback);
                // GetComponent<MessageSender> finds any subclass on the sender, such as Parallax.
                m_sender.GetComponent<MessageSender>().registerForMessage(m_message, callback);
            }
            else if(m_noSenderListenToGlobalMessage)
            {
                m_callbacks.Add(callback);
                MessageSender.listenToMessage(m_message, callback);
            }
        }
    }

    public void unregister()
    {
        // Removes each callback through the channel chosen by the current m_sender and flag, then
        // forgets all of them.
        foreach(MessageCallback callback in m_callbacks)
        {
            if(m_sender != null)
            {
                m_sender.GetComponent<MessageSender>().unregisterForMessage(m_message, callback);
            }
            else if(m_noSenderListenToGlobalMessage)
            {
                MessageSender.stopListeningToMessage(m_message, callback);
            }
        }
        m_callbacks.Clear();
    }

    public void unregister(MessageCallback callback)
    {
        if(callback != null && m_callbacks.Contains(callback))
        {
            if(m_sender != null)
            {
                m_sender.GetComponent<MessageSender>().unregisterForMessage(m_message, callback);
            }
            else if(m_noSenderListenToGlobalMessage)
            {
                MessageSender.stopListeningToMessage(m_message, callback);
            }
            m_callbacks.Remove(callback);
        }
    }
}

public abstract class MessageSender : MonoBehaviour
{
    private static Dictionary<MessageType, MessageCallback> ms_messageListeners = new Dictionary<MessageType, MessageCallback>();
    protected Dictionary<MessageType, MessageCallback> m_registredMessageReceivers = new Dictionary<MessageType, MessageCallback>();

    public static void listenToMessage(MessageType messageType, MessageCallback callback)
    {
        if(ms_messageListeners.ContainsKey(messageType))
        {
            // The callbacks for one type are combined into a single multicast delegate and invoked
            // in the order they were registered.
            ms_messageListeners[messageType] += callback;
        }
        else
        {
            ms_messageListeners.Add(messageType, callback);
        }
    }

    public static void stopListeningToMessage(MessageType messageType, MessageCallback callback)
    {
        if(ms_messageListeners.ContainsKey(messageType))
        {
            // Removing the last callback leaves the key mapped to null, which is why the invoking
            // methods check for null first.
            ms_messageListeners[messageType] -= callback;
        }
    }

    public static void broadcastMessage(MessageType messageType)
    {
        if(ms_messageListeners.ContainsKey(messageType))
        {
            if(ms_messageListeners[messageType] != null)
            {
                ms_messageListeners[messageType]();
            }
        }
    }

    public static void clear()
    {
        // Drops every global listener. Message objects still hold their callbacks, and a later
        // unregister finds no key and does nothing.
        if(ms_messageListeners.Count > 0)
        {
            ms_messageListeners.Clear();
        }
    }

    public void registerForMessage(MessageType messageType, MessageCallback callback)
    {
        if(m_registredMessageReceivers.ContainsKey(messageType))
        {
            m_registredMessageReceivers[messageType] += callback;
        }
        else
        {
            m_registredMessageReceivers.Add(messageType, callback);
        }
    }

    public void unregisterForMessage(MessageType messageType, MessageCallback callback)
    {
        if(m_registredMessageReceivers.ContainsKey(messageType))
        {
            m_registredMessageReceivers[messageType] -= callback;
        }
    }

    protected void sendMessage(MessageType messageType)
    {
        if(m_registredMessageReceivers.ContainsKey(messageType))
        {
            if(m_registredMessageReceivers[messageType] != null)
            {
                m_registredMessageReceivers[messageType]();
            }
        }

        // Global listeners hear this type from any sender, after this sender's own receivers have
        // run.
        if(ms_messageListeners.ContainsKey(messageType))
        {
            if(ms_messageListeners[messageType] != null)
            {
                ms_messageListeners[messageType]();
            }
        }
    }

    void OnDestroy()
    {
        if(m_registredMessageReceivers.Count > 0)
        {
            m_registredMessageReceivers.Clear();
        }
    }
}
