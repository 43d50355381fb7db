/*
 * Each frame, moves its object by a per-axis fraction of how far its target moved, so the object
 * drifts along with or lags behind the target, which is the player when m_targetIsPlayer is set.
 */
using UnityEngine;

public class CatchUp : MonoBehaviour
{
    public bool m_targetIsPlayer = false;
    public GameObject m_target = null;
    public Vector3 m_catchUpFactor = Vector3.one;
    private Vector3 m_targetPreviousPosition = Vector3.zero;
    
    // Use this for initialization
    void Start()
    {
        if(m_targetIsPlayer)
        {
            m_target = TicTacManager.getInstance().gameObject;
        }
        m_targetPreviousPosition = m_target.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 deltaPos = m_target.transform.position - m_targetPreviousPosition;
        m_targetPreviousPosition = m_target.transform.position;

        // Each axis moves by the target's delta times (1 - factor): factor 0 follows fully, 1
        // stays still, and 0.5 moves 1 unit when the target moves 2.
        transform.position += new Vector3(deltaPos.x * (1 - m_catchUpFactor.x)
                                          , deltaPos.y * (1 - m_catchUpFactor.y)
                                          , deltaPos.z * (1 - m_catchUpFactor.z)
                                          );
    }
}
