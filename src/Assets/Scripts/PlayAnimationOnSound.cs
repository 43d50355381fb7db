/*
 * Switches this object's sprite animation between an on and an off animation, depending on whether
 * the waves reach a detector sphere or box around the object. Start initialises the
 * SpriteAnimation and shows the off animation. Each Update tests the detector, but only changes
 * animation once m_minimumAgeToChangeAnimation seconds have passed since the last change and, if
 * m_waitForAnimationEnd is set, once the current animation has finished.
 */
using UnityEngine;

public class PlayAnimationOnSound : MonoBehaviour
{
    public enum DetectorType { zone, sphere };
    public string m_onAnimationName = string.Empty;
    public bool m_onReversed = false;
    public string m_offAnimationName = string.Empty;
    public bool m_offReversed = false;
    public float m_minimumAgeToChangeAnimation = 0.5f;
    public bool m_waitForAnimationEnd = false;
    public DetectorType m_detectorType = DetectorType.sphere;
    public Vector3 m_detectorOffset = Vector3.zero;
    public float m_detectorRadius = 0.25f;
    public Vector3 m_detectorSize = new Vector3(0.5f, 0.5f, 1.0f);

    void Start()
    {
        m_animationComponent = GetComponent<SpriteAnimation>();
        m_animationComponent.initialize();
        m_animationComponent.setCurrentAnimation(m_offAnimationName, true, m_offReversed, 1.0f, false);
    }

    private SpriteAnimation m_animationComponent = null;
    private float m_animationAge = 0.0f;
    void Update()
    {
        m_animationAge += Time.deltaTime;

        bool touched = false;
        if(m_detectorType == DetectorType.sphere)
        {
            touched = WavesManager.getInstance().isPointTouchedByWaves(transform.position + m_detectorOffset, m_detectorRadius);
        }
        else
        {
            Vector3 zonePos = transform.position + m_detectorOffset;
            // The zone is packed as (left, right, top, bottom): a 0.5 by 0.5 zone at the origin
            // gives (-0.25, 0.25, 0.25, -0.25).
            Vector4 zonePoints = new Vector4(zonePos.x - m_detectorSize.x * 0.5f, zonePos.x + m_detectorSize.x * 0.5f, zonePos.y + m_detectorSize.y * 0.5f, zonePos.y - m_detectorSize.y * 0.5f);
            touched = WavesManager.getInstance().isZoneTouchedByWaves(zonePoints);
        }

        // The age check keeps the animation from toggling every frame when detection flickers; the
        // timer only resets when the animation actually changes.
        if(m_animationAge >= m_minimumAgeToChangeAnimation)
        {
            if(m_waitForAnimationEnd == false || m_animationComponent.isCurrentAnimationFinished())
            {
                if(touched)
                {
                    // Switching only away from the opposite animation keeps a steady touch from
                    // restarting the on animation every frame.
                    if(m_animationComponent.getCurrentAnimationName() == m_offAnimationName)
                    {
                        // Passes one minus the current progress, so being 0.3 of the way through
                        // the off animation hands 0.7 to the on animation.
                        m_animationComponent.setCurrentAnimation(m_onAnimationName, false, m_onReversed, 1.0f - m_animationComponent.getCurrentAnimationPercentage(), false);
                        m_animationAge = 0.0f;
                    }
                }
                else if(m_animationComponent.getCurrentAnimationName() == m_onAnimationName)
                {
                    m_animationComponent.setCurrentAnimation(m_offAnimationName, false, m_offReversed, 1.0f - m_animationComponent.getCurrentAnimationPercentage(), false);
                    m_animationAge = 0.0f;
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        if(m_detectorType == DetectorType.sphere)
        {
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
            Gizmos.DrawSphere(transform.position + m_detectorOffset, m_detectorRadius);
        }
        else
        {
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
            Gizmos.DrawCube(transform.position + m_detectorOffset, m_detectorSize);
        }
    }
}
