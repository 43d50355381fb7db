/*
 * Keeps spawned effects alive for a set time. createFX clones the prefab and records its lifetime
 * in a parallel list. Each Update counts those lifetimes down by the frame time and destroys the
 * effect once its time reaches zero or its object is already gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXManager : MonoBehaviour
{
    [System.Serializable]
    public class FXParameters
    {
        public GameObject prefab = null;
        public Vector3 offset = Vector3.zero;
        public float duration = 1f;
    }

    private List<GameObject> m_fxs = new List<GameObject>();
    private List<float> m_lifeTimes = new List<float>();

    private static FXManager m_instance = null;

    void Awake()
    {
        m_instance = this;
    }

    public static FXManager getInstance()
    {
        return m_instance;
    }

    // Destroy the effects when their duration is over

    void Update()
    {
        for (int i = 0; i < m_fxs.Count; i++)
        {
            m_lifeTimes[i] -= Time.deltaTime;

            if (m_lifeTimes[i] <= 0f || m_fxs[i] == null)
            {
                Destroy(m_fxs[i]);
                m_fxs.RemoveAt(i);
                m_lifeTimes.RemoveAt(i);
                // Stepping back means the entry that shifted into slot i is not skipped.
                i--;
            }
        }
    }

    public GameObject createFX(FXParameters fxParameters)
    {
        GameObject fx = (GameObject)Instantiate(fxParameters.prefab);
        m_fxs.Add(fx);
        m_lifeTimes.Add(fxParameters.duration);

        return fx;
    }
}
