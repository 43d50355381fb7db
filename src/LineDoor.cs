/*
 * Keeps re-applying the first frame of the door's "open" clip until any listed message fires; open
 * then calls the clip with its first flag cleared and ends the re-applying.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineDoor : MonoBehaviour
{
	public List<Message> m_openMessages;
	
	private bool	m_isOpen		= false;
	SpriteAnimation	m_animationComponent;
	
	void Start ()
	{
		m_animationComponent = GetComponent<SpriteAnimation>();	
		
		// Each message gets the same open callback, and OnDestroy unregisters each again.
		for(int i = 0; i < m_openMessages.Count; ++i)
		{
			m_openMessages[i].register(new MessageCallback(open));
		}
	}
	
	void OnDestroy()
	{
		for(int i = 0; i < m_openMessages.Count; ++i)
		{
			m_openMessages[i].unregister();
		}
	}
	
	void Update ()
	{
		if(!m_isOpen)
		{
			m_animationComponent.setCurrentAnimation( "open", true, false, 0f, false);			
		}
	}
	
	void open()
	{
		m_animationComponent.setCurrentAnimation( "open", false, false, 0f, false);
		m_isOpen = true;
	}
}
