/*
 * Plays a sliding transition across three frame renderers to show or hide one souvenir texture,
 * driven by show and hide Messages registered per souvenir. fadeIn and fadeOut set the textures,
 * shader direction and starting displacement. Update then advances m_displace from 0 to 1 and
 * writes it into each frame's _displaceFactor until the state settles on visible or hidden.
 * Registrations made in Start are undone in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class SouvenirDisplay : MonoBehaviour
{
	[System.Serializable]
	public class SouvenirData
	{
		public Texture texture = null;
		public Message showMessage = null;
		public Message hideMessage = null;
	}
	
	public List<SouvenirData> m_souvenirs = null;
	public GameObject m_centerFrame = null;
	public GameObject m_leftFrame = null;
	public GameObject m_rightFrame = null;
	/// <summary>
	/// Rate of m_displace per second; at 5 a transition takes 1 / 5 = 0.2 seconds.
	/// </summary>
	public float m_transitionSpeed = 5.0f;
	
	/// <summary>
	/// Transition progress from 0 to 1, reset to 0 by fadeIn and fadeOut and clamped to 1 by
	/// Update.
	/// </summary>
	private float m_displace = 0;
	
	public enum AnimationState
	{
		fadingIn,
		fadingOut,
		visible,
		hidden
	};
	
	private AnimationState m_state = AnimationState.hidden;
	
	void Start()
	{
		for(int souvenirIndex = 0; souvenirIndex < m_souvenirs.Count; souvenirIndex++)
		{
			// Local copy so each show callback keeps its own index instead of the shared loop
			// variable.
			int souvenirIndexLocal = souvenirIndex;
			m_souvenirs[souvenirIndex].showMessage.register(() => fadeIn(souvenirIndexLocal));
			m_souvenirs[souvenirIndex].hideMessage.register(() => fadeOut());
		}
	
		m_centerFrame.renderer.material.SetFloat("_direction", -1);
		m_centerFrame.renderer.material.SetFloat("_displaceFactor", 1);
		m_leftFrame.renderer.material.SetFloat("_direction", 1);
		m_leftFrame.renderer.material.SetFloat("_displaceFactor", 0);
		m_rightFrame.renderer.material.SetFloat("_direction", -1);
		m_rightFrame.renderer.material.SetFloat("_displaceFactor", 1);
	}
	
	void OnDestroy()
	{
		for(int souvenirIndex = 0; souvenirIndex < m_souvenirs.Count; souvenirIndex++)
		{
			m_souvenirs[souvenirIndex].showMessage.unregister();
			m_souvenirs[souvenirIndex].hideMessage.unregister();
		}
	}
	
	void Update()
	{
		switch(m_state)
		{
			case AnimationState.fadingIn:
					m_displace += Time.deltaTime * m_transitionSpeed;
				if(m_displace > 1)
				{
					m_displace = 1;
					m_state = AnimationState.visible;
				}
				// Center and right frames go from displacement 1 to 0 while the left frame stays
				// at 0.
				m_centerFrame.renderer.material.SetFloat("_displaceFactor", 1 - m_displace);
				m_rightFrame.renderer.material.SetFloat("_displaceFactor", 1 - m_displace);
				m_leftFrame.renderer.material.SetFloat("_displaceFactor", 0);
				break;
			case AnimationState.fadingOut:
				m_displace += Time.deltaTime * m_transitionSpeed;
				if(m_displace > 1)
				{
					m_displace = 1;
					m_state = AnimationState.hidden;
				}
				// Reverse motion: left and center go from 0 to 1 while the right frame stays at 1.
				m_leftFrame.renderer.material.SetFloat("_displaceFactor", m_displace);
				m_centerFrame.renderer.material.SetFloat("_displaceFactor", m_displace);
				m_rightFrame.renderer.material.SetFloat("_displaceFactor", 1);
				break;
			case AnimationState.visible:
				// Settled states disable renderers every frame, so only the center frame stays
				// drawn once visible, and nothing once hidden.
				m_leftFrame.renderer.enabled = false;
				m_rightFrame.renderer.enabled = false;
				break;
			case AnimationState.hidden:
				m_leftFrame.renderer.enabled = false;
				m_centerFrame.renderer.enabled = false;
				m_rightFrame.renderer.enabled = false;
				break;
		}
	}
	
	private void fadeIn(int souvenirIndex)
	{
		m_centerFrame.renderer.material.SetTexture("_diffuse", m_souvenirs[souvenirIndex].texture);
		m_leftFrame.renderer.material.SetTexture("_diffuse", m_souvenirs[souvenirIndex].texture);
		m_rightFrame.renderer.material.SetTexture("_diffuse", m_souvenirs[souvenirIndex].texture);
		
		m_centerFrame.renderer.material.SetFloat("_direction", -1);
		m_centerFrame.renderer.material.SetFloat("_displaceFactor", 1);
		m_rightFrame.renderer.material.SetFloat("_displaceFactor", 1);
		m_leftFrame.renderer.material.SetFloat("_displaceFactor", 0);
		m_displace = 0.0f;
		m_state = AnimationState.fadingIn;
		m_rightFrame.renderer.enabled = true;
		m_centerFrame.renderer.enabled = true;
	}
	
	private void fadeOut()
	{
		// The center frame's direction flips to 1 here, and fadeIn sets it back to -1 before the
		// next show.
		m_centerFrame.renderer.material.SetFloat("_direction", 1);
		m_centerFrame.renderer.material.SetFloat("_displaceFactor", 0);
		m_leftFrame.renderer.material.SetFloat("_displaceFactor", 0);
		m_rightFrame.renderer.material.SetFloat("_displaceFactor", 1);
		m_displace = 0.0f;
		m_state = AnimationState.fadingOut;
		m_leftFrame.renderer.enabled = true;
		m_centerFrame.renderer.enabled = true;
	}
}
