/*
 * Keeps a static list of the VolumeBounds of every live zone, so other code can ask whether some
 * bounds overlap any zone that blocks respawning.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreventRespawnZone : MonoBehaviour 
{
	private static List<VolumeBounds> ms_preventRespawnZones = new List<VolumeBounds>();

	void Start ()
	{
		ms_preventRespawnZones.Add( GetComponent<VolumeBounds>() );	
	}
	
	void OnDestroy()
	{
		ms_preventRespawnZones.Remove( GetComponent<VolumeBounds>() );
	}
	
	public static bool intersects( Bounds bounds )
	{
		// With no zones registered the result is false.
		for ( int i = 0; i < ms_preventRespawnZones.Count; ++i )
		{
			if ( ms_preventRespawnZones[i].getBounds().Intersects( bounds ))
			{
				return true;
			}
		}
		return false;
	}
}
