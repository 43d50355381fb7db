/*
 * Draws a configurable editor gizmo in m_color: a sphere, a cube, their wire forms, a ray or a
 * polyline. The shape comes either from the attached collider's bounds or from the object's
 * position plus m_offset and the size fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawGizmo : MonoBehaviour
{
    public enum GizmoType { sphere, wireSphere, cube, wireCube, ray, line }
    public Color m_color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
    public GizmoType m_type = GizmoType.cube;
    public bool m_useCollider = false;
    public Vector3 m_offset = Vector3.zero;
    public Vector3 m_size = new Vector3(1.0f, 1.0f, 1.0f);
    public float m_radius = 1.0f;
    public Vector3 m_direction = Vector3.forward;
    public List<Vector3> m_positions = null;
    public List<GameObject> m_points = null;

    void OnDrawGizmos()
    {
        Gizmos.color = m_color;

        switch(m_type)
        {
            case GizmoType.sphere :
                // The collider sphere is placed at the bounds centre but uses the SphereCollider
                // radius value, unlike the cube cases, which use the world bounds size.
                if(m_useCollider)
                {
                    Gizmos.DrawSphere(collider.bounds.center, (collider as SphereCollider).radius);
                }
                else
                {
                    Gizmos.DrawSphere(transform.position + m_offset, m_radius);
                }
                break;
            
            case GizmoType.wireSphere :
                if(m_useCollider)
                {
                    Gizmos.DrawWireSphere(collider.bounds.center, (collider as SphereCollider).radius);
                }
                else
                {
                    Gizmos.DrawWireSphere(transform.position + m_offset, m_radius);
                }
                break;
            
            case GizmoType.cube :
                if(m_useCollider)
                {
                    // Collider bounds are in world space, so the cube covers the collider's scaled
                    // and rotated extent as an axis-aligned box.
                    Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
                }
                else
                {
                    Gizmos.DrawCube(transform.position + m_offset, m_size);
                }
                break;
            
            case GizmoType.wireCube :
                if(m_useCollider)
                {
                    Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
                }
                else
                {
                    Gizmos.DrawWireCube(transform.position + m_offset, m_size);
                }
                break;

            case GizmoType.ray :
                // The ray ignores m_useCollider, and the Ray constructor normalises m_direction,
                // so the drawn line is one unit long whatever the magnitude of m_direction.
                Gizmos.DrawRay(new Ray(transform.position + m_offset, m_direction));
                break;

            case GizmoType.line :
                // Scene objects in m_points take priority over m_positions. Either list needs at
                // least two entries, and n entries draw n - 1 segments, so 4 points give 3 lines.
                if(m_points != null && m_points.Count > 1)
                {
                    for(int i = 1; i < m_points.Count; i++)
                    {
                        Gizmos.DrawLine(m_points[i - 1].transform.position, m_points[i].transform.position);
                    }
                }
                else if(m_positions != null && m_positions.Count > 1)
                {
                    for(int i = 1; i < m_positions.Count; i++)
                    {
                        // m_positions are offsets from the object's position plus m_offset, so
                        // this polyline moves with the object, while m_points are absolute world
                        // positions.
                        Gizmos.DrawLine(transform.position + m_offset + m_positions[i - 1], transform.position + m_offset + m_positions[i]);
                    }
                }
                break;
        }
    }
}
