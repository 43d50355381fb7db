/*
 * Fades the material's _alphaValue toward 1 on any show message and toward 0 on any hide message,
 * at 1/m_animationDuration per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class SouvenirMaterialize : MonoBehaviour {
	public float			m_animationDuration = 1.0f;
	public List<Message>	m_showMessages = new List<Message>();
	public List<Message>	m_hideMessages = new List<Message>();

	private float			m_alphaValue;
	private float			m_targetAlphaValue;
	private Material		m_material;

	// Use this for initialization
	private void Start()
	{
		m_material = renderer.material;

		foreach (Message message in m_showMessages) {
			message.register (show);
		}
		foreach (Message message in m_hideMessages) {
			message.register (hide);
		}
	}

	private void OnDestroy () {
		Destroy(m_material);
		foreach (Message message in m_showMessages) {
			message.unregister();
		}
		foreach (Message message in m_hideMessages) {
			message.unregister();
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (m_alphaValue != m_targetAlphaValue) {
			float direction = m_targetAlphaValue - m_alphaValue;
			// Reduces the difference to a sign of +1 or -1.
			direction = direction / Mathf.Abs(direction);
			m_alphaValue += direction * (1.0f / m_animationDuration) * Time.deltaTime;
			// The clamp lets alpha land exactly on 0 or 1, which ends the fade; with duration 1 a
			// full fade takes one second.
			m_alphaValue = Mathf.Clamp01(m_alphaValue);
		}
		m_material.SetFloat("_alphaValue", m_alphaValue);
	}
	
	public void show() {
		m_targetAlphaValue = 1.0f;
	}

	public void hide() {
		m_targetAlphaValue = 0.0f;
	}

}
