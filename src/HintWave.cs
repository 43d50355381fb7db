/*
 * Loops a pulse in the renderer's material: Start sends the shader both durations, and Update
 * feeds it a growing age.
 */
using UnityEngine;

public class HintWave : MonoBehaviour {
	
	public float m_lifeDuration = 1.0f;
	public float m_expandDuration = 0.5f;
	public float m_delay = 2.0f;
	
	private float m_age;
	private Material m_material;
	
	// Use this for initialization
	void Start () {
	
		m_material = renderer.material;
		m_material.SetFloat("_lifeDuration", m_lifeDuration);
		m_material.SetFloat("_expandDuration", m_expandDuration);
	}
	
	// Update is called once per frame
	void Update () {
	
		m_age += Time.deltaTime;
		
		if (m_age > m_lifeDuration) {
			
			// Going negative idles the shader at age zero for m_delay seconds before the next
			// pulse.
			m_age = -m_delay;
			
			m_material.SetFloat("_currentAge", 0.0f);
		}
		else if (m_age > 0.0f) {
			
			m_material.SetFloat("_currentAge", m_age);
		}
	}
}
