/*
 * Runs a platform through timed showing, shown and hiding states, then destroys it. In the showing
 * and hiding states, Update scrubs the "show" sprite clip by the elapsed fraction of that state's
 * duration, passing a different third flag when hiding. Whether the collider is on is decided
 * against the bounds stored at Start: it is on only while those bounds miss the TicTacManager
 * volume. An optional ledge object has its LedgeZone switched on once the platform is solid and
 * switched off when hiding begins.
 */
using UnityEngine;

public class GrowingPlateform : MonoBehaviour
{
	public float m_showDuration = .75f;
	public float m_shownDuration = 1f;
	public float m_hideDuration = 2f;
	public GameObject m_ledge;
	private float m_showAge;
	private float m_shownAge;
	private float m_hideAge;
	/// <summary>
	/// Captured once in Start from the BoxCollider, so later movement of the platform is not
	/// reflected in the overlap tests.
	/// </summary>
	private Bounds m_bounds = new Bounds();
	
	public enum GrowingPlateformState
	{
		showing = 0,
		shown,
		hiding
	}
	
	/// <summary>
	/// Never assigned before the first Update, so it starts at showing, the enum's zero value.
	/// </summary>
	private GrowingPlateformState m_state;
	private SpriteAnimation m_animations;
	
	// Use this for initialization
	void Start ()
	{
		m_bounds = GetComponent<BoxCollider>().bounds;
		// Starts non-solid; only Update turns the collider on, after an overlap test.
		collider.enabled = false;
		m_animations = GetComponent<SpriteAnimation>();
		m_animations.initialize();
		m_animations.setCurrentAnimation( "show", true, false, 0f, true );
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch( m_state )
		{
		case GrowingPlateformState.showing:
			
			// increment age
			m_showAge += Time.deltaTime;
			
			// compute and animate
			m_animations.setCurrentAnimation( "show", true, false, Mathf.Abs( m_showAge / m_showDuration), true );
			
			// if finished, move to next step
			if(m_showAge >= m_showDuration)
			{
				// Progress example: with m_showDuration 0.75, after 0.375 s the clip receives 0.5.
				// When the age reaches the duration, the platform goes solid unless it overlaps
				// the TicTacManager volume; the shown state then repeats the test every frame.
				if(!m_bounds.Intersects(TicTacManager.getInstance().getVolumeBounds()))
				{
					collider.enabled = true;
					if(m_ledge != null)
					{
						m_ledge.GetComponent<LedgeZone>().setIsActive(true);
					}
				}
				m_state = GrowingPlateformState.shown;
			}
			
			break;
		case GrowingPlateformState.shown:
			
			// increment age
			m_shownAge += Time.deltaTime;
			
			
			if(!m_bounds.Intersects(TicTacManager.getInstance().getVolumeBounds()))
			{
				collider.enabled = true;
				if(m_ledge != null)
				{
					m_ledge.GetComponent<LedgeZone>().setIsActive(true);
				}
			}
			else
			{
				// An overlap makes the platform passable again but leaves the ledge as it was.
				collider.enabled = false;
			}
			
			// check if finished
			if(m_shownAge >= m_shownDuration)
			{
				m_state = GrowingPlateformState.hiding;
				if(m_ledge != null)
				{
					m_ledge.GetComponent<LedgeZone>().setIsActive(false);
				}
			}
			
			
			break;
		case GrowingPlateformState.hiding:
			// increment age
			m_hideAge += Time.deltaTime;
			
			// compute and animate
			m_animations.setCurrentAnimation( "show", true, true, Mathf.Abs( m_hideAge / m_hideDuration), true );
			
			// Solidity still follows the overlap here, but the ledge stays off because it was
			// switched off when leaving shown.
			if(!m_bounds.Intersects(TicTacManager.getInstance().getVolumeBounds()))
			{
				collider.enabled = true;
			}
			else
			{
				collider.enabled = false;
			}
			
			// check if finished
			if(m_hideAge >= m_hideDuration)
			{
				Destroy( gameObject );
			}
			break;
				
		}
	}
}
