/*
 * Destroys its object on the first collision, after spawning a hit wave there. It is also
 * destroyed once it has moved more than 50 units from the first position it recorded.
 */
using UnityEngine;

public class GroundHelper : MonoBehaviour {
    public SoundWave.SoundWaveParameters m_hitWave;
    
    Vector3 m_startPosition = Vector3.zero;
    
	void Update () {
        // A zero vector means no start position has been recorded yet, so an object sitting
        // exactly at the origin keeps re-recording its position.
        if (m_startPosition == Vector3.zero) {
            m_startPosition = transform.position;
        }
        else {
            // 2500 is 50 squared, so this compares against a distance of 50 without a square root.
            if ((m_startPosition - transform.position).sqrMagnitude > 2500) {
                Destroy(gameObject);
            }
        }
	}

    void OnCollisionEnter() {
        GameObject go = WavesManager.getInstance().createWave(m_hitWave);
        go.transform.position = transform.position;
        Destroy(gameObject);
    }
}
