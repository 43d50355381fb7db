using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Editor-only checks that log and pause play.
/// </summary>
public class UnityAssert {
    //Conditional used to remove unnecessary checks in the final build.
	[Conditional("UNITY_EDITOR")]
	public static void isTrue(bool assertion, string message) {
		if(!assertion) {
			UnityEngine.Debug.LogWarning(message);
			// Pauses the editor at the end of the current frame.
			UnityEngine.Debug.Break();
		}
	}
	
	//Conditional used to remove unnecessary checks in the final build.
	[Conditional("UNITY_EDITOR")]
    public static void shouldNotReach(string message) {
        UnityEngine.Debug.LogWarning(message);
        UnityEngine.Debug.Break();
    }
}
