/*
 * Collects debug lines through static methods and draws them over the whole screen. Per-frame text
 * is marked stale in LateUpdate and emptied at the next addText or Update, whichever comes first.
 * Persistent text keeps growing for the life of the program. Display switches on with the first
 * added line and never switches off.
 */
using UnityEngine;

public class DebugText : MonoBehaviour
{
    private static string ms_persistentText = string.Empty;
    private static string ms_text = string.Empty;
    private static bool ms_display = false;

    private static bool ms_mustClearText = false;

    public static void addText(string text)
    {
        // A line added after LateUpdate starts a fresh block instead of extending the previous
        // frame's text.
        if (ms_mustClearText == true)
        {
            ms_text = string.Empty;
        }

        ms_display = true;
        ms_text += "\n" + text;
        ms_mustClearText = false;
    }

    public static void addPersistentText(string text)
    {
        ms_display = true;
        ms_persistentText += "\n" + text;
    }

    void Update()
    {
        if (ms_mustClearText == true)
        {
            ms_text = string.Empty;
            ms_mustClearText = false;
        }
    }

    void LateUpdate()
    {
        // Marks this frame's text as stale, so the next add or Update starts it afresh.
        ms_mustClearText = true;
    }

    void OnGUI()
    {
        if (ms_display == true)
        {
            // Persistent text is drawn above a dashed separator, with the current frame's lines
            // below it.
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), ms_persistentText + "\n----------------------------------------" + ms_text);
        }
    }
}
