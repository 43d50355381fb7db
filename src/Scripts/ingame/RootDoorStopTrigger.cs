/*
 * While TicTacManager's object stays in this trigger, this tells the RootDoor two parents up to
 * stop, which turns a closing door back to opening.
 */
using UnityEngine;

public class RootDoorStopTrigger : MonoBehaviour
{
	private void OnTriggerStay(Collider other)
	{
		if(other.gameObject == TicTacManager.getInstance().gameObject)
		{
			transform.parent.parent.GetComponent<RootDoor>().stop();
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
		Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
	}
}
