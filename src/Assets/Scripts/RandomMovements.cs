/*
 * Drifts its object between random targets inside a box around its starting position, using local
 * position when the object has a parent. It moves linearly from the last target to the next and
 * picks a new target when the time runs out. Without any offset, it disables itself.
 */
using UnityEngine;

public class RandomMovements : MonoBehaviour
{
    public Vector3 m_positiveOffset = Vector3.zero;
    public Vector3 m_negativeOffset = Vector3.zero;
    public bool m_useRelativeDuration = true;

    public float m_movementDuration = 5.0f;
    private float m_currentAge = 0.0f;
    private float m_relativeDuration = 0.0f;

    private Vector3 m_target = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 m_lastTarget = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 m_startPosition = new Vector3(0.0f, 0.0f, 0.0f);

    void Start()
    {
        if(transform.parent != null)
        {
            m_target = m_lastTarget = m_startPosition = transform.localPosition;
        }
        else
        {
            m_target = m_lastTarget = m_startPosition = transform.position;
        }
        // Starting the age at the full duration forces a new target on the first Update.
        m_currentAge = m_movementDuration;
        m_relativeDuration = m_movementDuration;

        // If there are no offset, disable this component
        if(m_positiveOffset == Vector3.zero && m_negativeOffset == Vector3.zero)
        {
            enabled = false;
        }
    }

    void Update()
    {
        if(m_currentAge >= m_relativeDuration)
        {
            // Each axis of the new target is the start plus a random fraction of the positive
            // offset plus a random fraction of the negative offset, so negative offset values can
            // reach below the start.
            m_lastTarget = m_target;

            // Create a new goal
            m_target = m_startPosition + new Vector3(m_positiveOffset.x * Random.Range(0.0f, 1.0f), m_positiveOffset.y * Random.Range(0.0f, 1.0f), m_positiveOffset.z * Random.Range(0.0f, 1.0f))
                     + new Vector3(m_negativeOffset.x * Random.Range(0.0f, 1.0f), m_negativeOffset.y * Random.Range(0.0f, 1.0f), m_negativeOffset.z * Random.Range(0.0f, 1.0f));
            
            // Reset to restart a timer
            m_currentAge = 0.0f;

            // Compute the relative movement
            if(m_target != Vector3.zero && m_useRelativeDuration == true)
            {
                // The duration scales with the distance to travel: with the default 5, a 0.4-unit
                // hop takes 2 seconds. When the new target is exactly zero, the previous duration
                // is kept.
                m_relativeDuration = m_movementDuration * (m_target - m_lastTarget).magnitude;
            }
        }

        // Increment the timer
        m_currentAge += Time.deltaTime;

        // Update position
        if(m_relativeDuration != 0)
        {
            if(transform.parent != null)
            {
                // age / duration runs from 0 up to about 1, moving the object linearly from
                // m_lastTarget to m_target.
                transform.localPosition = m_lastTarget * (1.0f - (m_currentAge / m_relativeDuration)) + m_target * (m_currentAge / m_relativeDuration);
            }
            else
            {
                transform.position = m_lastTarget * (1.0f - (m_currentAge / m_relativeDuration)) + m_target * (m_currentAge / m_relativeDuration);
            }
        }
    }
}
