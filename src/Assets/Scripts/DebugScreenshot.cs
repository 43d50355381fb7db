/*
 * Captures screenshots annotated with game state and can upload them. displayPrompt pauses the
 * game and opens an OnGUI dialog where the user edits a comment. takeScreenshot builds the state
 * text from the scene and TicTacManager and arms a capture; the next Update, while that text is on
 * screen, writes the PNG and logs it. If the user chose to send, a coroutine reads the file back
 * and posts it to a feedback server, and OnGUI shows the upload result for a few seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class DebugScreenshot : MonoBehaviour
{
    /// <summary>
    /// Upload progress drawn by OnGUI. sent, failed and error each return to idle after
    /// m_sendDisplayDuration seconds of repaint time; idle and sending never time out.
    /// </summary>
    public enum SendState
    {
        idle,
        sending,
        sent,
        failed,
        error
    }

    private static DebugScreenshot m_instance = null;

    /// <summary>
    /// Seconds since takeScreenshot. Start sets it to the full duration so nothing shows at launch,
    /// and takeScreenshot resets it to 0 to show m_text.
    /// </summary>
    private float m_textDisplayAge = 0;
    public float m_textDisplayDuration = 1;
    public GUIStyle m_textStyle = new GUIStyle();
    private string m_text = string.Empty;
    /// <summary>
    /// Armed by takeScreenshot and cleared on the capture frame, so one request writes one file.
    /// </summary>
    private bool m_screenshotWaiting = false;
    public string m_directory = "screenshots";
    
    private bool m_displayPrompt = false;
    private string m_promptText = "Type your message here.";

    /// <summary>
    /// Set by the send button right after takeScreenshot; Update reads it and clears it on the
    /// capture frame.
    /// </summary>
    private bool m_sendToServer = false;

    private SendState m_sendState = SendState.idle;
    private float m_sendAge = 0;
    public float m_sendDisplayDuration = 5;

    void Awake()
    {
        m_instance = this;
    }

    public static DebugScreenshot getInstance()
    {
        return m_instance;
    }

    void Start()
    {
        // Starting at the full duration keeps both the overlay and the capture condition false
        // until takeScreenshot resets the age.
        m_textDisplayAge = m_textDisplayDuration;

        // The base directory and folder name are joined with no separator, so getBaseDirectory is
        // expected to end with one.
        if(Directory.Exists(GameManager.getInstance().getBaseDirectory() + m_directory) == false)
        {
            Directory.CreateDirectory(GameManager.getInstance().getBaseDirectory() + m_directory);
        }
    }

    void Update()
    {
        m_textDisplayAge += Time.deltaTime;

        // takeScreenshot sets the age to 0 and the deltaTime added above makes it positive on the
        // next Update, so the capture happens one frame later. On that frame OnGUI draws m_text,
        // which Application.CaptureScreenshot records because it grabs the frame as rendered.
        if (m_screenshotWaiting == true && m_textDisplayAge < m_textDisplayDuration && m_textDisplayAge > 0)
        {
            // The yyMMdd_HHmmss_ffff stamp gives each capture its own name unless two fall within
            // the same ten-thousandth of a second.
            string fileName = string.Format("{0:yyMMdd_HHmmss_ffff}", DateTime.Now) + ".png";
            string path = GameManager.getInstance().getBaseDirectory() + m_directory + "/";

            LogManager.getInstance().log("log.txt", "Screenshot taken : " + fileName + "\r\n" + m_text, true);
            Application.CaptureScreenshot(path + fileName);

            if (m_sendToServer == true)
            {
                // The coroutine reopens the file written by CaptureScreenshot, so it waits before
                // reading.
                StartCoroutine(sendScreenshot(path, fileName));
            }
            m_sendToServer = false;

            m_screenshotWaiting = false;
        }
    }

    void OnGUI()
    {
        // To display the prompt...
        if (m_displayPrompt == true)
        {
            // Window
            MenuWindow window = new MenuWindow(600, 600, 40);
            // Centres the 600-wide window; on a 1920-wide screen the left edge is (1920 - 600) / 2
            // = 660. The vertical offset uses m_maxHeight.
            window.startPosition((Screen.width - window.m_width) / 2, (Screen.height - window.m_maxHeight) / 2);

            window.newLine(100);
            GUI.Label(window.getLineRect(), Localisation.getInstance().getLine("debugScreenshotDescription"), m_textStyle);

            window.newLine(460);
            m_promptText = GUI.TextArea(window.getLineRect(), m_promptText);

            // Buttons
            window.newLine();
            if (GUI.Button(window.getLineRect(1 / 6.0f, 0 / 6.0f), Localisation.getInstance().getLine("saveScreenshot")))
            {
                // Every button unpauses the game, since displayPrompt paused it.
                takeScreenshot(m_promptText);
                m_displayPrompt = false;
                GameManager.getInstance().pauseGame(false);
            }
            if (GUI.Button(window.getLineRect(4 / 6.0f, 1 / 6.0f), Localisation.getInstance().getLine("send")))
            {
                // takeScreenshot runs first and the send flag is raised after it; both are acted
                // on at the next Update capture.
                takeScreenshot(m_promptText);
                m_sendToServer = true;
                m_displayPrompt = false;
                GameManager.getInstance().pauseGame(false);
            }
            if (GUI.Button(window.getLineRect(1 / 6.0f, 5 / 6.0f), Localisation.getInstance().getLine("back")))
            {
                GameManager.getInstance().pauseGame(false);
                m_displayPrompt = false;
            }
        }
        // To display the screenshot debug text...
        else if (m_textDisplayAge < m_textDisplayDuration)
        {
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), m_text, m_textStyle);
        }
        // To display debug text...
        else
        {
            // Upload status shows only when neither the prompt nor the screenshot text is visible.
            switch (m_sendState)
            {
                case SendState.sending:
                    GUI.Label(new Rect(0, 0, Screen.width, Screen.height), Localisation.getInstance().getLine("screenshotSending"), m_textStyle);
                    break;
                case SendState.sent:
                    GUI.Label(new Rect(0, 0, Screen.width, Screen.height), Localisation.getInstance().getLine("screenshotSent"), m_textStyle);
                    // OnGUI runs several times per frame, once for each layout and input event.
                    // Time is added only on Repaint, so each frame counts once toward the display
                    // duration.
                    if (Event.current.type == EventType.Repaint)
                    {
                        m_sendAge += Time.deltaTime;
                    }
                    if (m_sendAge >= m_sendDisplayDuration)
                    {
                        m_sendState = SendState.idle;
                        m_sendAge = 0;
                    }
                    break;
                case SendState.failed:
                    GUI.Label(new Rect(0, 0, Screen.width, Screen.height), Localisation.getInstance().getLine("screenshotFailed"), m_textStyle);
                    if (Event.current.type == EventType.Repaint)
                    {
                        m_sendAge += Time.deltaTime;
                    }
                    if (m_sendAge >= m_sendDisplayDuration)
                    {
                        m_sendState = SendState.idle;
                        m_sendAge = 0;
                    }
                    break;
                case SendState.error:
                    GUI.Label(new Rect(0, 0, Screen.width, Screen.height), Localisation.getInstance().getLine("screenshotError"), m_textStyle);
                    if (Event.current.type == EventType.Repaint)
                    {
                        m_sendAge += Time.deltaTime;
                    }
                    if (m_sendAge >= m_sendDisplayDuration)
                    {
                        m_sendState = SendState.idle;
                        m_sendAge = 0;
                    }
                    break;
            }
        }
    }

    public void displayPrompt(string text = "")
    {
        GameManager.getInstance().pauseGame(true);
        m_displayPrompt = true;
        // Any passed text goes above the localised default comment, separated by a blank line. An
        // empty string gives only the default text.
        m_promptText = (text.Length == 0 ? string.Empty : text + "\r\n\r\n") + Localisation.getInstance().getLine("commentDefaultText");
    }

    public void takeScreenshot(string text = "")
    {
        // The text records the scene name and TicTacManager's position relative to the current
        // scene object, then its state, sub-state and emitter details on separate lines.
        m_text = SceneManager.ms_currentSceneName + " " + (TicTacManager.getInstance().transform.position - SceneManager.getCurrentScene().transform.position).ToString();
        m_text += "\r\nstate : " + TicTacManager.getInstance().getState().ToString();
        m_text += "\r\nsubState : " + TicTacManager.getInstance().getSubState().ToString();

        m_text += "\r\nemitter : " + TicTacManager.getInstance().hasEmitter().ToString();
        m_text += "\r\nemitterCount : " + TicTacManager.getInstance().getEmitterFragmentsCount().ToString();

        // A user comment, when given, is appended after a blank line.
        if (text.Length != 0)
        {
            m_text += "\r\n\r\n" + text;
        }

        // Resetting the age shows the text in OnGUI for m_textDisplayDuration seconds; together
        // with the flag it triggers the capture in Update.
        m_textDisplayAge = 0;
        m_screenshotWaiting = true;
    }

    public string getText()
    {
        return (m_text);
    }

    private IEnumerator sendScreenshot(string path, string fileName)
    {
        // Waits one second so the screenshot file exists before it is read. The state stays idle
        // during this wait.
        yield return new WaitForSeconds(1);

        // The whole file is read into memory with one Read call.
        FileStream fs = File.OpenRead(path + fileName);
        Byte[] data = new byte[fs.Length];
        fs.Read(data, 0, (int)fs.Length);
        fs.Close();

        WWWForm form = new WWWForm();
        form.AddBinaryData("feedbackScreenshot", data, fileName);

        WWW request = new WWW("http://www.feedback.example/feedbackScreenshot.php", form);

        // The state becomes sending only once the request has been created, after the wait.
        m_sendState = SendState.sending;

        yield return request;
        // A transport error sets error. Otherwise the response body decides: a body containing
        // "true" counts as sent and anything else as failed. Both outcomes are logged.
        if (string.IsNullOrEmpty(request.error) == false)
        {
            m_sendState = SendState.error;
            LogManager.getInstance().log("log.txt", request.error, true);
        }
        else
        {
            if (request.text.Contains("true"))
            {
                m_sendState = SendState.sent;
            }
            else
            {
                m_sendState = SendState.failed;
            }
            LogManager.getInstance().log("log.txt", request.text, true);
        }
    }
}
