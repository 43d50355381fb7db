/*
 * When an object tagged "rocks" enters the trigger, spawns a platform sticking out of the wall. It
 * is placed at the rock's height on a vertical wall or at its x position on a horizontal one,
 * clamped to the wall's length. The sign of m_wallOffset picks which side's prefab is used and
 * also shifts the platform off the wall by that amount.
 */
using UnityEngine;

public class GrowingWall : MonoBehaviour
{

	public GameObject m_verticalPlateformPrefabBottom;
	public GameObject m_verticalPlateformPrefabTop;
	public GameObject m_horizontalPlateformRightPrefab;
	public GameObject m_horizontalPlateformLeftPrefab;
	public bool		m_verticalWall = true;
	public float m_wallOffset = -0.5f;
	
	void OnTriggerEnter (Collider other)
	{
		if(other.CompareTag( "rocks" ))
		{
			GameObject item = null;
			if(m_verticalWall)
			{
				if(m_wallOffset < 0)
				{
					item = Instantiate(m_horizontalPlateformRightPrefab) as GameObject;
				}
				else
				{
					item = Instantiate(m_horizontalPlateformLeftPrefab) as GameObject;
				}
				float heightY = other.transform.position.y;
				float delta = transform.position.y - heightY;
				// Clamp to half the wall length minus 0.05, keeping the rock's side. Example: wall
				// at y 0 with scale 4 gives a limit of 1.95, so a rock at y 3 has delta -3 and
				// heightY becomes 0 - 1.95 * -1 = 1.95.
				if(Mathf.Abs(delta) > (transform.localScale.y * .5f - 0.05f))
				{
					heightY = transform.position.y - (transform.localScale.y * .5f - 0.05f) * (delta / Mathf.Abs (delta));
				}
				item.transform.position = new Vector3(transform.position.x + m_wallOffset,heightY,transform.position.z );
			}
			else
			{
				if(m_wallOffset < 0)
				{
					item = Instantiate(m_verticalPlateformPrefabTop) as GameObject;
				}
				else
				{
					item = Instantiate(m_verticalPlateformPrefabBottom) as GameObject;
				}
				float posX = other.transform.position.x;
				float delta = transform.position.x - posX;
				// Same clamp along x, using the horizontal wall's scale.x.
				if(Mathf.Abs(delta) > (transform.localScale.x * .5f - 0.05f))
				{
					posX = transform.position.x - (transform.localScale.x * .5f - 0.05f) * (delta / Mathf.Abs (delta));
				}
				item.transform.position = new Vector3(posX,transform.position.y + m_wallOffset,transform.position.z );
			}
		}
	}
}
