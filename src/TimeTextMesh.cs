/*
 * Shows a seconds count as hours:minutes:seconds on the attached TextMesh; for example, 3725 gives
 * 1, 2 and 5, shown as "   1:02:05".
 */
using UnityEngine;

public class TimeTextMesh : MonoBehaviour {
	
	private TextMesh m_textMesh;

	void Awake () {
		m_textMesh = GetComponent<TextMesh>();
	}
	
	public void setTime(float seconds) {
		
		int hours 	= (int)(seconds / 3600.0f);
		int minutes = (int)((seconds - (hours * 3600)) / 60.0f);
		int secs 	= (int)(seconds - (hours * 3600) - (minutes * 60));
		
		m_textMesh.text = string.Format("{0,4}:{1,2:D2}:{2,2:D2}", hours, minutes, secs);
	}
}
