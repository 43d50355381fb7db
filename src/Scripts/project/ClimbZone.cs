/*
 * Each physics step the TicTac object stays in this trigger, the code tells TicTacManager to enter
 * or leave this climb zone, depending on whether the object's bounds fit inside the zone.
 */
using UnityEngine;

public class ClimbZone : MonoBehaviour {
    void OnTriggerStay(Collider other) {
        if (other.gameObject == TicTacManager.getInstance().gameObject) {
            Bounds zoneBounds = collider.bounds;
            Bounds ticTacBounds = other.bounds;
            // Expanding by −2 × extents.x shrinks the width to zero, leaving a vertical segment
            // through the center. The object therefore counts as inside when its full height along
            // its center column lies within the zone, whatever its width.
            ticTacBounds.Expand(new Vector3(-2 * ticTacBounds.extents.x, 0, 0));
            
			if(zoneBounds.Contains(ticTacBounds.max) && zoneBounds.Contains(ticTacBounds.min)) {
				TicTacManager.getInstance().enterClimbZone(this.gameObject);
            }
			else {
				TicTacManager.getInstance().exitClimbZone(this.gameObject);
			}
		}
    }

    private void OnDrawGizmos() {
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        // A translucent green box shows the zone's bounds in the editor.
        Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
    }
}
