/*
 * Drives an expanding and retracting circular wave whose animation lives in shader parameters. The
 * owner calls initialize once, then update each frame; age is tracked here against a lifetime of
 * expand plus retract duration.
 */
using UnityEngine;

public class SoundWave : MonoBehaviour {
	[System.Serializable]
	public class SoundWaveParameters {
		public float	radius					= 0.5f;
		public float	expandDuration			= 0.2f;
		public float	retractDuration			= 0.75f;
		public float	waveRadiusPercentage	= 0.25f;
		public float	meshBorderOffset		= 0.01f;
		public float	fadeOffFactor			= 0.5f;
		public float	energy					= 1.0f;
	}
	
	public SoundWaveParameters m_parameters = new SoundWaveParameters();

	private float		m_age;
	private Material	m_material;

	public void initialize(SoundWaveParameters parameters = null) {
		if (parameters != null) {
			m_parameters = parameters;
		}
		// Reading renderer.material makes a per-object copy, which OnDestroy destroys.
		m_material = renderer.material;
		m_material.SetFloat("_lifeDuration", m_parameters.expandDuration + m_parameters.retractDuration);
		m_material.SetFloat("_expandDuration", m_parameters.expandDuration);
		m_material.SetFloat("_currentAge", 0.0f);
		m_material.SetFloat("_waveRadiusPercentage", m_parameters.waveRadiusPercentage);
		m_material.SetFloat("_meshBorderOffset", m_parameters.meshBorderOffset);
		m_material.SetFloat("_fadeOffFactor", m_parameters.fadeOffFactor);
		// Scaled to the diameter in x and y, assuming a unit-sized mesh.
		transform.localScale = new Vector3(m_parameters.radius * 2.0f, m_parameters.radius * 2.0f, 1.0f);
	}

	private void OnDestroy() {
		Destroy(m_material);
	}

	public void update() {
		m_age += Time.deltaTime;
		if (isFinished() == false) {
			m_material.SetFloat("_currentAge", m_age);
		}
	}

	public void finish() {
		// Puts the age one frame past the lifetime so isFinished is true at once.
		m_age = m_parameters.expandDuration + m_parameters.retractDuration + Time.deltaTime;
	}

	public bool isFinished() {
		return m_age > (m_parameters.expandDuration + m_parameters.retractDuration);
	}

	public bool isExpanding() {
		return m_age < m_parameters.expandDuration;
	}

	public float getCurrentRadius() {
		// Grows linearly, then holds: radius 0.5, expand 0.2, age 0.1 gives 0.25.
		return m_parameters.radius * (Mathf.Min(m_age, m_parameters.expandDuration) / m_parameters.expandDuration);
	}
	
}
