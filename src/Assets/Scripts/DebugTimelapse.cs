/*
 * Saves periodic screenshots into a folder for each session. Start creates the timelapse folder
 * and a subfolder named after the launch time. Update waits m_captureInterval seconds and then
 * spends four frames on each capture. It sets optional scene and position text, captures while
 * OnGUI shows that text, then rewinds the timer.
 */
using UnityEngine;
using System;
using System.IO;

public class DebugTimelapse : MonoBehaviour
{
    public float m_captureInterval = 5;
    public GUIStyle m_textStyle = new GUIStyle();
    public bool m_showDebugInfos = false;
    public string m_directory = "timelapse";

    /// <summary>
    /// Counts frames since the capture sequence began, not seconds.
    /// </summary>
    private int m_textDisplayAge = 0;
    private string m_text = string.Empty;
    private float m_lastCaptureAge = 0;
    private bool m_captureWaiting = false;

    private string m_captureName = string.Empty;
    
    void Start()
    {
        if (Directory.Exists(GameManager.getInstance().getBaseDirectory() + m_directory) == false)
        {
            Directory.CreateDirectory(GameManager.getInstance().getBaseDirectory() + m_directory);
        }

        // The session folder name has one-second resolution, so two launches in the same second
        // share a folder.
        m_captureName = string.Format("{0:yyMMdd_HHmmss}", DateTime.Now);
        if (Directory.Exists(GameManager.getInstance().getBaseDirectory() + m_directory + "/" + m_captureName) == false)
        {
            Directory.CreateDirectory(GameManager.getInstance().getBaseDirectory() + m_directory + "/" + m_captureName);
        }
    }

    void Update()
    {
        m_lastCaptureAge += Time.deltaTime;

        // With an interval of 5, once the age reaches 5: frame 1 sets the text, frame 2 raises the
        // counter to 1, frame 3 raises it to 2 and captures, and frame 4 raises it to 3 and
        // subtracts 5. The time spent on those frames carries into the next interval.
        if (m_lastCaptureAge >= m_captureInterval)
        {
            // First frame, informations
            if (m_captureWaiting == false)
            {
                m_captureWaiting = true;

                if (m_showDebugInfos == true)
                {
                    m_text = SceneManager.ms_currentSceneName + " " + (TicTacManager.getInstance().transform.position - SceneManager.getCurrentScene().transform.position).ToString();
                }
                else
                {
                    m_text = string.Empty;
                }
            }
            // Following frames
            else
            {
                m_textDisplayAge += 1;

                // Fourth frame, reset timer
                if (m_textDisplayAge > 2)
                {
                    m_lastCaptureAge -= m_captureInterval;
                    m_captureWaiting = false;
                    m_textDisplayAge = 0;
                }
                // Third frame, take the screenshot
                else if (m_textDisplayAge > 1)
                {
                    Application.CaptureScreenshot(GameManager.getInstance().getBaseDirectory() + m_directory + "/" + m_captureName + "/" + string.Format("{0:yyMMdd_HHmmss_ffff}", DateTime.Now) + ".png");
                }
            }
        }
    }

    // Displays the text
    void OnGUI()
    {
        // The text stays visible through the whole sequence, because the age remains past the
        // interval until the fourth frame.
        if (m_lastCaptureAge >= m_captureInterval)
        {
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), m_text, m_textStyle);
        }
    }
}
