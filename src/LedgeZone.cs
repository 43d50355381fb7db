/*
 * Marks a trigger area where the TicTacManager's object can use a ledge, reporting enter and exit
 * to the manager while that object stays inside; setIsActive switches the zone off.
 */
using UnityEngine;

public class LedgeZone : MonoBehaviour
{
	public float m_toLedgeDirection = 1;
	
	public bool m_isActive = true;

	public bool isPositionOverCenterPoint(Vector3 position)
	{
		// A position exactly level with the collider centre counts as over.
		if(position.y >= collider.bounds.center.y)
			return true;
		else
			return false;
	}
	
	public void setIsActive(bool active)
	{
		m_isActive = active;
	}
	
	void OnTriggerStay (Collider other)
	{ 
		if (other.gameObject == TicTacManager.getInstance ().gameObject) {
			if (m_isActive) {
				Bounds bound = collider.bounds;
								
				// Runs every physics step during overlap, so enter or exit is reported repeatedly;
				// enter needs the other collider's centre inside this zone, not just any overlap.
				if (bound.Contains (other.bounds.center)) {
						
					TicTacManager.getInstance ().enterLedgeZone (this.gameObject);
				} else {
					TicTacManager.getInstance ().exitLedgeZone (gameObject);	
				}
				}else{
					// While inactive, the zone keeps reporting exit for as long as the object
					// stays in the trigger.
					TicTacManager.getInstance ().exitLedgeZone (gameObject);
			}
		}
		
	}
	
	void OnDrawGizmos()
    {		
        Gizmos.color = new Color(1f, 0f, 0f, .5f);
        Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
    }
}
