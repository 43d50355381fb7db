/*
 * The box is stored relative to the object; getBounds and the magenta gizmo shift it by world
 * position only, without rotation or scale.
 */
using UnityEngine;

public class VolumeBounds : MonoBehaviour {
	
	public Bounds m_bounds = new Bounds(Vector3.zero, Vector3.one);
	
	// Returns the bounding volume encompassing the boundaries
	public Bounds getBounds() {
	
	    return new Bounds(transform.position + m_bounds.center, m_bounds.size);
	}
	
	void OnDrawGizmos() {
		Gizmos.color = new Color(1.0f, 0.0f, 1.0f, 0.5f);
		Gizmos.DrawCube(transform.position + m_bounds.center, m_bounds.size);
	}
}
