/*
 * Once its start message fires, glides its object toward m_target with SmoothDamp every frame,
 * using m_transitionDuration as the smooth time, and keeps tracking the target from then on.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour
{
	public GameObject m_target = null;
	public float m_transitionDuration = 1.0f;
	public Message m_start = null;

	private bool m_started = false;
    private Vector3 m_currentVelocity = Vector3.zero;

    void Start()
	{
		m_start.register(startToMove);
    }

    void Update()
	{
		if(m_started)
		{
			transform.position = Vector3.SmoothDamp(transform.position, m_target.transform.position, ref m_currentVelocity, m_transitionDuration);
		}
	}

	public void startToMove()
	{
		m_started = true;
	}
}
