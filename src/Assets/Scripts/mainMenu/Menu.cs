using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Row layout cursor for one window, in pixels relative to its GUI group. Rows stack from top to
/// bottom, and a rect on a row spans a fraction of m_width.
/// </summary>
public struct MenuWindow
{
	public int m_width;
	public int m_maxHeight;

	public int m_height;
	public int m_lineHeight;
	public int m_lineY;
	public int m_lastLineHeight;

	public int m_startX;
	public int m_startY;

	public float m_startPercentage;

	public MenuWindow (int width, int maxHeight, int lineHeight)
	{
		m_width = width;
		m_maxHeight = maxHeight;
		m_lineHeight = lineHeight;
		m_height = 0;
		m_lineY = 0;
		m_lastLineHeight = 0;
		m_startX = 0;
		m_startY = 0;
		m_startPercentage = 0.0f;
	}

	public void startPosition (int x, int y)
	{
		m_startX = x;
		m_startY = y;
	}

	/// <summary>
	/// Moves the cursor down one row. lineY is the top of the new row and m_height its bottom. With
	/// startY 0 and lineHeight 40: newLine () gives lineY 0 and height 40, newLine (5) then gives
	/// lineY 40 and height 45, so a small height acts as a spacer.
	/// </summary>
	public void newLine ()
	{
		m_lineY = m_startY + m_height;
		m_height += m_lineHeight;
		m_lastLineHeight = m_lineHeight;
		m_startPercentage = 0.0f;
	}

	public void newLine (int height)
	{
		m_lineY = m_startY + m_height;
		m_height += height;
		m_lastLineHeight = height;
		m_startPercentage = 0.0f;
	}

	/// <summary>
	/// A full-width rect ends the row, so a following percentage call would start past the right
	/// edge.
	/// </summary>
	public Rect getLineRect ()
	{
		m_startPercentage = 1.0f;
		return new Rect (m_startX, m_lineY, m_width, m_lastLineHeight);
	}

	public Rect getHalfLineRectLeft ()
	{
		m_startPercentage = 0.5f;
		return new Rect (m_startX, m_lineY, m_width * 0.5f, m_lastLineHeight);
	}

	public Rect getHalfLineRectRight ()
	{
		m_startPercentage = 1.0f;
		return new Rect (m_startX + m_width * 0.5f, m_lineY, m_width * 0.5f, m_lastLineHeight);
	}

	/// <summary>
	/// A startPercentage of -1 continues from where the previous rect on this line ended; any other
	/// value places the rect there and moves the cursor past it. For width 800, the calls 0.65, 0.3
	/// and 0.05 give x = 0, 520 and 760.
	/// </summary>
	public Rect getLineRect (float percentageWidth, float startPercentage = -1)
	{ /*getLine - Permet de remplir une ligne avec plusieurs bouttons (macimum 1 / pourcentage ) */
		if(startPercentage == -1)
		{
			Rect rect = new Rect (m_startX + m_width * m_startPercentage, m_lineY, m_width * percentageWidth, m_lastLineHeight);
			m_startPercentage += percentageWidth;
			return rect;
		}
		else
		{
			m_startPercentage = startPercentage + percentageWidth;
			return new Rect (m_startX + m_width * startPercentage, m_lineY, m_width * percentageWidth, m_lastLineHeight);
		}
	}

	/// <summary>
	/// Integer division centres the window. With width 200 and max height 310 on a 1280 x 720
	/// screen, it sits at (540, 205).
	/// </summary>
	public Rect getCenteredWindowRect ()
	{
		return new Rect ((Screen.width - m_width) / 2, (Screen.height - m_maxHeight) / 2, m_width, m_maxHeight);
	}
}

/// <summary>
/// Pause menu opened with Escape and drawn with immediate-mode GUI. It pauses the game while
/// visible and stores its settings in config.cfg.
/// </summary>
public class Menu : MonoBehaviour
{
	public enum MenuItem
	{
		main,
		option,
		load,
		save,
		commandOption,
		credits,
		feedback
	}

	/// <summary>
	/// Sending lasts until the request finishes. Sent, failed and error stay shown for
	/// m_sendDisplayDuration seconds, then the state returns to idle.
	/// </summary>
	public enum FeedbackState
	{
		idle,
		sending,
		sent,
		failed,
		error
	}

	public GUISkin m_skin;
	public Rect m_buttonSize = new Rect (0, 0, 200, 40);
	public float m_sendDisplayDuration = 5.0f;

	private MenuItem m_currentMenu;

	private bool m_isVisible;

	private int m_localeIndex = 0;
	private string[] m_localeNames;
	private Vector2 m_localeScrollPosition = Vector2.zero;

	private bool m_updateScreenSettings;
	private Vector2 m_resolutionScrollPosition = Vector2.zero;
	/// <summary>
	/// -1 means no resolution is chosen yet.
	/// </summary>
	private int m_currentResolution = -1;
	private int m_selectedWindowMode = 0;

	private Vector2 m_loadScrollPosition = Vector2.zero;
	/// <summary>
	/// -1 means no save file is selected.
	/// </summary>
	private int m_selectedSaveFile = -1;
	private string m_saveFileName = "save_01";

	private string m_feedback = string.Empty;
	private FeedbackState m_feedbackState = FeedbackState.idle;
	private float m_sendAge = 0.0f;

	private GameData m_gameData;
	private InputUI m_inputUIComponent;
	private Localisation m_localisation;

	/// <summary>
	/// InputUI must sit on the same GameObject.
	/// </summary>
	private void Start ()
	{
		m_gameData = GameData.getInstance ();
		m_inputUIComponent = gameObject.GetComponent <InputUI> ();
		m_localisation = Localisation.getInstance ();
	}
	
	private void Update ()
	{
		// Escape opens the menu only when it is hidden; the branches below run only when it is
		// visible. Escape does nothing in the command and feedback screens, so those are left
		// through their own buttons.
		if (!m_isVisible && Input.GetKeyDown (KeyCode.Escape))
		{
			m_isVisible = true;
			GameManager.getInstance ().pauseGame (true);

			// Locales are reloaded and the names rebuilt on every opening, so the grid index
			// matches the current getLocales () order.
			m_localisation.reload ();
			List<string> locales = m_localisation.getLocales ();
			m_localeNames = new string[locales.Count];
			m_localeIndex = 0;

			for (int i = 0;i < locales.Count;++i)
			{
				m_localeNames[i] = m_localisation.getLocaleName (locales[i]);

				if (m_localisation.getLocale () == locales[i])
				{
					m_localeIndex = i;
					m_localeScrollPosition = new Vector2 (0, 20 * i);
				}
			}

			if (m_gameData.getBool ("config.cfg", "game", "useFullScreen"))
				m_selectedWindowMode = 1;
			else
				m_selectedWindowMode = 0;
		}
		else if (m_isVisible && m_currentMenu == MenuItem.main && Input.GetKeyDown (KeyCode.Escape))
		{
			hideMenu ();
		}
		else if (m_isVisible && Input.GetKeyDown (KeyCode.Escape))
		{
			if (m_currentMenu == MenuItem.credits || m_currentMenu == MenuItem.option || m_currentMenu == MenuItem.save || m_currentMenu == MenuItem.load)
			{
				m_currentMenu = MenuItem.main;
			}
		}

		// The two-argument set and getBool calls below use this file and group.
		m_gameData.setCurrentFileAndGroupName ("config.cfg", "game");
		bool needScreenModeChange = false;

		if (m_updateScreenSettings)
		{
			Resolution[] resolutions = Screen.resolutions;

			// Falls back to the first listed resolution when the options menu never picked one.
			if (m_currentResolution == -1)
				m_currentResolution = 0;
			
			if (resolutions[m_currentResolution].width != Screen.width || resolutions[m_currentResolution].height != Screen.height)
			{
				needScreenModeChange = true;
				m_gameData.set ("width", resolutions[m_currentResolution].width);
				m_gameData.set ("height", resolutions[m_currentResolution].height);
			}

			// Mode 0 is windowed and mode 1 is full screen. These indices match the option grid
			// and the value set when the menu opens.
			switch (m_selectedWindowMode)
			{
			case 0:
				m_gameData.set ("useWindow", true);
				m_gameData.set ("useFullScreen", false);
				break;
			case 1:
				m_gameData.set ("useWindow", false);
				m_gameData.set ("useFullScreen", true);
				break;
			}
			
			// The window is rebuilt only when the size or the full-screen flag differs from the
			// current screen.
			if (needScreenModeChange || Screen.fullScreen != m_gameData.getBool ("useFullScreen"))
			{
				BorderlessWindow.getInstance ().setupWindow (	resolutions[m_currentResolution].width,
																resolutions[m_currentResolution].height,
																m_gameData.getBool ("useFullScreen"),
																false);
			}

			m_updateScreenSettings = false;
		}

		PlayerPrefs.Save ();
	}

	private void OnGUI ()
	{
		if (m_isVisible)
		{
			Screen.showCursor = true;
			
			switch (m_currentMenu)
			{
			case MenuItem.main:
				mainMenu ();
				break;
			
			case MenuItem.load:
				loadMenu ();
				break;
			
			case MenuItem.save:
				saveMenu ();
				break;

			case MenuItem.option:
				optionMenu ();
				break;
			
			case MenuItem.commandOption:
				optionCommandMenu ();
				break;

			case MenuItem.credits:
				creditsMenu ();
				break;

			case MenuItem.feedback:
				feedbackMenu ();
				break;
			}
		}

		switch (m_feedbackState)
		{
		case FeedbackState.sending:
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), Localisation.getInstance ().getLine ("feedbackSending"));
			break;

		case FeedbackState.sent:
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), Localisation.getInstance ().getLine ("feedbackSent"));
			// OnGUI runs several times per frame (layout, repaint and input events), so the age
			// only grows on Repaint to add Time.deltaTime once per frame. With the default 5
			// seconds, the message stays up for about 5 seconds of frames.
			if (Event.current.type == EventType.Repaint)
				m_sendAge += Time.deltaTime;

			if (m_sendAge >= m_sendDisplayDuration)
			{
				m_feedbackState = FeedbackState.idle;
				m_sendAge = 0.0f;
			}

			break;

		case FeedbackState.failed:
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), Localisation.getInstance ().getLine ("feedbackFailed"));
			if (Event.current.type == EventType.Repaint)
				m_sendAge += Time.deltaTime;

			if (m_sendAge >= m_sendDisplayDuration)
			{
				m_feedbackState = FeedbackState.idle;
				m_sendAge = 0.0f;
			}
			
			break;

		case FeedbackState.error:
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), Localisation.getInstance ().getLine ("feedbackError"));
			if (Event.current.type == EventType.Repaint)
				m_sendAge += Time.deltaTime;

			if (m_sendAge >= m_sendDisplayDuration)
			{
				m_feedbackState = FeedbackState.idle;
				m_sendAge = 0.0f;
			}
			
			break;
		}
	}

	private void mainMenu()
	{
		GUI.skin = m_skin; /*GUI.skin - Permet de remplacer le style de la fenêtre de départ ( par exemple changer la couleur du cadre ) */
		// The 310 height fits 7 buttons of 40 plus 6 spacers of 5: 280 + 30.
		MenuWindow window = new MenuWindow (200, 310, 40); /*MenuWindow - Permet de connaitre les tailles de menu/ de placer nos différents bouttons */
		
		GUI.BeginGroup (new Rect ((Screen.width - 200) / 2, (Screen.height - window.m_maxHeight) / 4, 200, 40), GUI.skin.GetStyle ("menuBackground")); /*BeginGroup - Permet de tapper une première instruction qui permet d'ouvrir une fenètre */
		// The content is 20 px per locale, matching the 20 * i offset set when the menu opens. The
		// width of 184 is the 200 px group minus room for the vertical scrollbar.
		m_localeScrollPosition = GUI.BeginScrollView (new Rect (0, 0, 200, 40), m_localeScrollPosition, new Rect (0, 0, 184, 20 * m_localeNames.Length)); /*GUI.BeginScrollView - Permet de créer une fenêtre de scolling dans notre fenâtre déjà crée */
		m_localeIndex = GUI.SelectionGrid (new Rect (0, 0, 184, 20 * m_localeNames.Length), m_localeIndex, m_localeNames, 1, "toggle"); /*GUI.SelectionGrid - Permet de choisir un onglet */
		GUI.EndScrollView (); /*GUI.EndScrollView - Permet de dire à Unity qu'on créer de nouveaux objets dans le scroll éventuellement */
		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on créer de nouveaux objets en dehors du premier menu */
		
		GUI.BeginGroup (window.getCenteredWindowRect (), GUI.skin.GetStyle ("menuBackground"));
		window.newLine ();

		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("resume"))) /*GUI.Button - Permet de créer un boutton et de mettre une instruction dans le if pour dire si quand on appuie on valide, on pourrait mettre n'importe quoi (menu) */
			hideMenu ();

		window.newLine (5);
		window.newLine ();
		
		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("newGame")))
		{
			hideMenu ();
			GameManager.getInstance ().load (string.Empty);
		}

		window.newLine (5);
		window.newLine ();

		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("save")))
			m_currentMenu = MenuItem.save;

		window.newLine (5);
		window.newLine ();
		
		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("load"))) 
			m_currentMenu = MenuItem.load;

		window.newLine (5);
		window.newLine ();
		
		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("options"))) 
			m_currentMenu = MenuItem.option;

		window.newLine (5);
		window.newLine ();
		
		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("credits"))) 
			m_currentMenu = MenuItem.credits;
		window.newLine (5);
		window.newLine ();
		
		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("quit")))
		{ /*Boutton "quitter le jeu" */
			// The locale is written before quitting because Application.Quit ends the game without
			// going through the GUI.changed block below.
			m_gameData.set ("config.cfg", "game", "locale", m_localisation.getLocales ()[m_localeIndex]);
			m_gameData.saveFile ("config.cfg");

			Application.Quit ();
		}

		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */

		//PAS TOUCHE AUX CHIFFRES!
		MenuWindow windows = new MenuWindow (300, 240, 40);
		GUI.BeginGroup (new Rect (0, 0, windows.m_width, windows.m_maxHeight), GUI.skin.GetStyle ("menuBackground"));
		windows.newLine ();
		
		if (GUI.Button (windows.getLineRect (), m_localisation.getLine ("debugScreenshot") + " ( F10 )")) /*Boutton "Screenshot" */
		{
			hideMenu ();
			DebugScreenshot.getInstance ().displayPrompt (string.Empty);
		}

		windows.newLine ();
		
		if (GUI.Button (windows.getLineRect (), m_localisation.getLine ("feedback"))) /*Boutton "Un commentaire ?" */
		{
			if (m_feedback.Length == 0)
				m_feedback = m_localisation.getLine ("commentDefaultText");

			m_currentMenu = MenuItem.feedback;
		}

		windows.newLine ();
		
		if (GUI.Button (windows.getLineRect (), m_localisation.getLine ("indieDB"))) /*Boutton "IndieDB" */
		{
			Application.OpenURL ("http://www.indiedb.com/games/souvenirs");
		}
		
		windows.newLine ();

		if (GUI.Button (windows.getLineRect (), m_localisation.getLine ("greenlight"))) /*Boutton steam */
		{
			Application.OpenURL ("http://steamcommunity.com/sharedfiles/filedetails/?id=166304733");
		}

		windows.newLine ();
		
		if (GUI.Button (windows.getLineRect (), m_localisation.getLine ("site"))) /*Boutton"Site" */
		{
			Application.OpenURL ("http://www.studio.example/index.php?page=souvenirs");
		}
		
		windows.newLine ();
		
		if (GUI.Button (windows.getLineRect (), m_localisation.getLine ("twitter"))) /*Boutton "Twitter" */
		{
			Application.OpenURL ("https://twitter.com/souvenirsgame/");
		}

		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */

		GUI.skin = null; /*GUI.skin - Permet de garder le même skin pour la fenêtre */

		if (GUI.changed)
		{ /*GUI.changed - S'il y'a un changement on applique et enregistre la langue choisie */
			// m_localeIndex indexes getLocales (), so it only stays valid while that list keeps
			// the order used to build m_localeNames when the menu was opened.
			m_localisation.setLocale (m_localisation.getLocales ()[m_localeIndex]);
			
			m_gameData.set ("config.cfg", "game", "locale", m_localisation.getLocales ()[m_localeIndex]);
			m_gameData.saveFile ("config.cfg");
		}
	}

	private void loadMenu()
	{
		string saveGamesDirectory = GameManager.getInstance ().getSaveGamesDirectory ();
		string[] saveFiles = Directory.GetFiles (saveGamesDirectory, "*.sav"); /*Permet de recupérer les fichiers */

		for (int i = 0;i < saveFiles.Length;++i)
			saveFiles[i] = saveFiles[i].Substring (saveGamesDirectory.Length, saveFiles[i].LastIndexOf ('.') - saveGamesDirectory.Length);

		GUI.skin = m_skin; /*GUI.skin - Permet de remplacer le style de la fenêtre de départ ( par exemple changer la couleur du cadre ) */
		MenuWindow window = new MenuWindow (600, 500, 40); /*MenuWindow - Permet de connaitre les tailles de menu/ de placer nos différents bouttons */
		
		GUI.BeginGroup (window.getCenteredWindowRect (), GUI.skin.GetStyle ("menuBackground")); /*BeginGroup - Permet de tapper une première instruction qui permet d'ouvrir une fenètre */
		// The scroll area fills all but the last row (500 - 40 = 460), and save files are listed
		// at 30 px per row.
		window.newLine (window.m_maxHeight - window.m_lineHeight);
		m_loadScrollPosition = GUI.BeginScrollView (new Rect (0, 0, window.m_width, window.m_maxHeight - window.m_lineHeight), m_loadScrollPosition, new Rect (0, 0, window.m_width - 16, 30 * saveFiles.Length)); /*GUI.BeginScrollView - Permet de créer une fenêtre de scolling dans notre fenâtre déjà crée */
		m_selectedSaveFile = GUI.SelectionGrid (new Rect (0, 0, window.m_width - 16, 30 * saveFiles.Length), m_selectedSaveFile, saveFiles, 1, "toggle"); /*GUI.SelectionGrid - Permet de choisir un onglet */
		GUI.EndScrollView (); /*GUI.EndScrollView - Permet de dire à Unity qu'on créer de nouveaux objets dans le scroll éventuellement */
		window.newLine ();

		// GUI.Button is evaluated before the selection test so the button is still drawn when
		// nothing is selected. Swapping the operands would hide it.
		if (GUI.Button (window.getLineRect (1.0f / 3, 0), m_localisation.getLine ("load")) && m_selectedSaveFile != -1)
		{
			// Before loading, any existing autosave is copied over autosave_2.
			if (File.Exists (saveGamesDirectory + "autosave.sav"))
				File.Copy (saveGamesDirectory + "autosave.sav", saveGamesDirectory + "autosave_2.sav", true);

			GameManager.getInstance ().load (saveFiles[m_selectedSaveFile] + ".sav");
			m_currentMenu = MenuItem.main;
			m_selectedSaveFile = -1;
			hideMenu ();
		}
		
		// Same operand order as the load button: the button is always drawn, and the delete only
		// happens with a selection.
		if (GUI.Button (window.getLineRect (1.0f / 3, 1.0f / 3), m_localisation.getLine ("delete")) && m_selectedSaveFile != -1)
		{
			File.Delete (saveGamesDirectory + saveFiles[m_selectedSaveFile] + ".sav");
			m_selectedSaveFile = -1;
		}
		
		if (GUI.Button (window.getLineRect (1.0f / 3, 2.0f / 3), m_localisation.getLine ("back")))
		{
			m_selectedSaveFile = -1;
			m_currentMenu = MenuItem.main;
		}

		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */
	}

	private void saveMenu()
	{
		string saveGamesDirectory = GameManager.getInstance ().getSaveGamesDirectory ();
		string[] saveFiles = Directory.GetFiles (saveGamesDirectory, "*.sav"); /*Permet de recupérer les fichiers */
		
		for (int i = 0;i < saveFiles.Length;++i)
			saveFiles[i] = saveFiles[i].Substring (saveGamesDirectory.Length, saveFiles[i].LastIndexOf ('.') - saveGamesDirectory.Length);

		GUI.skin = m_skin; /*GUI.skin - Permet de remplacer le style de la fenêtre de départ ( par exemple changer la couleur du cadre ) */
		MenuWindow window = new MenuWindow (600, 500, 40); /*MenuWindow - Permet de connaitre les tailles de menu/ de placer nos différents bouttons */
		
		GUI.BeginGroup (window.getCenteredWindowRect (), GUI.skin.GetStyle ("menuBackground")); /*BeginGroup - Permet de tapper une première instruction qui permet d'ouvrir une fenètre */
		// Two rows are kept below the list, one for the name and one for the buttons: 500 - 80 =
		// 420.
		window.newLine (window.m_maxHeight - window.m_lineHeight * 2);
		m_loadScrollPosition = GUI.BeginScrollView (new Rect (0, 0, window.m_width, window.m_maxHeight - window.m_lineHeight * 2), m_loadScrollPosition, new Rect (0, 0, window.m_width - 16, 30 * saveFiles.Length)); /*GUI.BeginScrollView - Permet de créer une fenêtre de scolling dans notre fenâtre déjà crée */
		// The grid result is kept apart so the file name is copied into the text field only when
		// the player picks a different row, not on every frame.
		int tempSelectedSaveFile = GUI.SelectionGrid (new Rect (0, 0, window.m_width - 16, 30 * saveFiles.Length), m_selectedSaveFile, saveFiles, 1, "toggle"); /*GUI.SelectionGrid - Permet de choisir un onglet */
		GUI.EndScrollView (); /*GUI.EndScrollView - Permet de dire à Unity qu'on créer de nouveaux objets dans le scroll éventuellement */
		window.newLine ();
		
		GUI.Label (window.getLineRect (0.25f), m_localisation.getLine ("fileName"));
		
		if (tempSelectedSaveFile != -1 && tempSelectedSaveFile != m_selectedSaveFile)
		{
			m_selectedSaveFile = tempSelectedSaveFile;
			m_saveFileName = saveFiles[m_selectedSaveFile];
		}

		m_saveFileName = GUI.TextField (window.getLineRect (0.75f, 0.25f), m_saveFileName);
		
		// Keeps m_selectedSaveFile pointing only at a file whose name equals the text field.
		// Editing the name deselects it, which disables delete.
		if (m_selectedSaveFile != -1 && m_saveFileName != saveFiles[m_selectedSaveFile])
			m_selectedSaveFile = -1;

		window.newLine ();

		if (GUI.Button (window.getLineRect (1.0f / 3, 0), m_localisation.getLine ("save")) && m_saveFileName != string.Empty)
		{
			GameManager.getInstance ().save (m_saveFileName + ".sav");
			m_saveFileName = string.Empty;
			m_selectedSaveFile = -1;
		}
		
		if (GUI.Button (window.getLineRect (1.0f / 3, 1.0f / 3), m_localisation.getLine ("delete")) && m_selectedSaveFile != -1)
		{
			// By the rule above, m_saveFileName equals the selected file's name here, so this
			// removes the selected file.
			File.Delete (saveGamesDirectory + m_saveFileName + ".sav");
			m_saveFileName = string.Empty;
			m_selectedSaveFile = -1;
		}
		
		if (GUI.Button (window.getLineRect (1.0f / 3, 2.0f / 3), m_localisation.getLine ("back")))
		{
			m_selectedSaveFile = -1;
			m_saveFileName = string.Empty;
			m_currentMenu = MenuItem.main;
		}

		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */
	}

	private void optionMenu()
	{
		GUI.skin = m_skin; /*GUI.skin - Permet de remplacer le style de la fenêtre de départ ( par exemple changer la couleur du cadre ) */
		MenuWindow window = new MenuWindow (800, 580, 40); /*MenuWindow - Permet de connaitre les tailles de menu/ de placer nos différents bouttons */

		// The window grows to 95% of the screen height when that exceeds 580, e.g. 1080 px gives
		// 1026.
		if (Screen.height * 0.95f > window.m_maxHeight)
			window.m_maxHeight = (int)(Screen.height * 0.95f);
		
		GUI.BeginGroup (window.getCenteredWindowRect (), GUI.skin.GetStyle ("menuBackground")); /*BeginGroup - Permet de tapper une première instruction qui permet d'ouvrir une fenètre */
		m_gameData.setCurrentFileAndGroupName ("config.cfg", "game");

		window.newLine ();
		m_gameData.set ("useThrowIntensity", GUI.Toggle (window.getLineRect (), m_gameData.getBool ("useThrowIntensity"), m_localisation.getLine ("useThrowIntensity")));
		
		window.newLine ();
		GUI.Label (window.getLineRect (0.65f), m_localisation.getLine ("padFireThreshold"));
		m_gameData.set ("padFireThreshold", GUI.HorizontalSlider (window.getLineRect (0.3f), m_gameData.getFloat ("padFireThreshold"), 0.2f, 0.95f));
		GUI.Label (window.getLineRect (0.05f), "  " + string.Format ("{0,3:0.00}", m_gameData.getFloat ("padFireThreshold")));
		
		window.newLine ();
		GUI.Label (window.getLineRect (0.65f), m_localisation.getLine ("padFireSensitivity"));
		m_gameData.set ("padFireSensitivity", GUI.HorizontalSlider (window.getLineRect (0.3f), m_gameData.getFloat ("padFireSensitivity"), 0.1f, 0.5f));
		GUI.Label (window.getLineRect (0.05f), "  " + string.Format ("{0,3:0.00}", m_gameData.getFloat ("padFireSensitivity")));
		
		window.newLine ();
		m_gameData.set ("padFireWithAButton", GUI.Toggle (window.getLineRect (), m_gameData.getBool ("padFireWithAButton"), m_localisation.getLine ("padFireWithAButton")));
		
		window.newLine ();
		m_gameData.set ("autoGrabIvy", GUI.Toggle (window.getLineRect (), m_gameData.getBool ("autoGrabIvy"), m_localisation.getLine ("autoGrabIvy")));
		
		window.newLine ();
		m_gameData.set ("puzzleCameraHelp", GUI.Toggle (window.getLineRect (), m_gameData.getBool ("puzzleCameraHelp"), m_localisation.getLine ("puzzleCameraHelp")));

		window.newLine ();
		GUI.Label (window.getLineRect (0.65f), m_localisation.getLine ("centerCameraDelay"));
		m_gameData.set ("centerCameraDelay", GUI.HorizontalSlider (window.getLineRect (0.3f), m_gameData.getFloat ("centerCameraDelay"), 0.0f, 10.5f));
		string centerCameraDelay = "  X";
		// The slider goes to 10.5, and any value above 10 is shown as "X" instead of a number.
		if (m_gameData.getFloat ("centerCameraDelay") <= 10.0f)
			centerCameraDelay = "  " + string.Format ("{0,2:0.0}", m_gameData.getFloat ("centerCameraDelay"));
		GUI.Label (window.getLineRect (0.05f), centerCameraDelay);
		
		window.newLine ();
		m_gameData.set ("useXBox360Textures", GUI.Toggle (window.getLineRect (), m_gameData.getBool ("useXBox360Textures"), m_localisation.getLine ("useXBox360Textures")));

		window.newLine ();
		GUI.Label (window.getLineRect (0.65f), m_localisation.getLine ("globalVolume"));
		m_gameData.set ("globalVolume", GUI.HorizontalSlider (window.getLineRect (0.3f), m_gameData.getFloat ("globalVolume"), 0.0f, 1.0f));
		GUI.Label (window.getLineRect (0.05f), "  " + string.Format ("{0,3:0.00}", m_gameData.getFloat ("globalVolume")));
		
		window.newLine ();
		GUI.Label (window.getLineRect (0.65f), m_localisation.getLine ("soundVolume"));
		m_gameData.set ("soundVolume", GUI.HorizontalSlider (window.getLineRect (0.3f), m_gameData.getFloat ("soundVolume"), 0.0f, 1.0f));
		GUI.Label (window.getLineRect (0.05f), "  " + string.Format ("{0,3:0.00}", m_gameData.getFloat ("soundVolume")));
		
		window.newLine ();
		GUI.Label (window.getLineRect (0.65f), m_localisation.getLine ("musicVolume"));
		m_gameData.set ("musicVolume", GUI.HorizontalSlider (window.getLineRect (0.3f), m_gameData.getFloat ("musicVolume"), 0.0f, 1.0f));
		GUI.Label (window.getLineRect (0.05f), "  " + string.Format ("{0,3:0.00}", m_gameData.getFloat ("musicVolume")));
		
		window.newLine ();
		// VSync is only read here; it is applied and stored in the GUI.changed block at the end,
		// after the group closes.
		bool useVSync = GUI.Toggle (window.getLineRect (), m_gameData.getBool ("useVSync"), m_localisation.getLine ("useVSync"));
		
		window.newLine ();
		GUI.Label (window.getHalfLineRectLeft (), m_localisation.getLine ("windowMode"));
		// The grid order must stay windowed then full screen to match modes 0 and 1.
		m_selectedWindowMode = GUI.SelectionGrid (window.getHalfLineRectRight (), m_selectedWindowMode, new string[] {m_localisation.getLine ("useWindow"), m_localisation.getLine ("useFullScreen")}, 1, "toggle");
		
		window.newLine (10);
		window.newLine (100);
		// This row is 100 px high, and its right half holds a scroll list of 20 px per resolution.
		GUI.Label (window.getHalfLineRectLeft (), m_localisation.getLine ("resolution"));
		Resolution[] resolutions = Screen.resolutions;
		m_resolutionScrollPosition = GUI.BeginScrollView (window.getHalfLineRectRight (), m_resolutionScrollPosition, new Rect (0, 0, window.m_width / 2 - 16, 20 * resolutions.Length));
		
		string[] resolutionsTexts = new string[resolutions.Length];
		
		for (int i = 0;i < resolutions.Length;++i)
		{
			resolutionsTexts[i] = resolutions[i].width.ToString () + " * " + resolutions[i].height.ToString ();
			
			// On first display, the selection starts at the entry matching the current screen
			// size. If none matches, it stays -1 and nothing is highlighted.
			if (m_currentResolution == -1 && resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
				m_currentResolution = i;
		}
		
		m_currentResolution = GUI.SelectionGrid (new Rect (0, 0, window.m_width / 2 - 16, 20 * resolutions.Length), m_currentResolution, resolutionsTexts, 1, "toggle");
		
		GUI.EndScrollView ();
		
		window.newLine ();

		if (GUI.Button (window.getLineRect (0.25f), m_localisation.getLine ("controls")))
		{
			m_currentMenu = MenuItem.commandOption;
			m_inputUIComponent.enabled = true;
		}
		
		if (GUI.Button (window.getLineRect (0.25f), m_localisation.getLine ("optionDefault")))
			GameManager.getInstance ().initializeConfigurations ();
		
		// Slider and toggle values are already written to m_gameData as they change. This writes
		// them to disk and lets the next Update apply the screen mode and resolution.
		if (GUI.Button (window.getLineRect (0.25f), m_localisation.getLine ("optionSave")))
		{
			m_gameData.saveFile ("config.cfg");
			m_updateScreenSettings = true;
			m_currentMenu = MenuItem.main;
		}
		
		if (GUI.Button (window.getLineRect (0.25f), m_localisation.getLine ("optionCancel")))
		{
			// Cancel rereads the file and resets the window mode and resolution to the current
			// screen, so the following Update re-applies what is already shown.
			m_gameData.loadFile ("config.cfg");
			m_selectedWindowMode = Screen.fullScreen ? 1 : 0;
			for (int i = 0;i < resolutions.Length;++i)
				if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
					m_currentResolution = i;
			m_updateScreenSettings = true;
			m_currentMenu = MenuItem.main;
		}

		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */
		
		GUI.skin = null;  /*GUI.skin - Permet de garder le même skin pour la fenêtre */
		
		if (GUI.changed)
		{ /*GUI.changed - S'il y'a un changement on applique et enregistre la synchronisation verticale */
			// VSync
			if (!useVSync && QualitySettings.vSyncCount != 0)
				QualitySettings.vSyncCount = 0;
			else if (useVSync && QualitySettings.vSyncCount != 1)
				QualitySettings.vSyncCount = 1;
			
			m_gameData.set ("useVSync", useVSync);
		}
	}

	private void optionCommandMenu()
	{
		// This screen draws nothing itself; the enabled InputUI component does, and control
		// returns to the options screen once it asks to hide.
		if (m_inputUIComponent.getMustHide ())
		{
			m_inputUIComponent.resetMustHide ();
			m_inputUIComponent.enabled = false;
			m_currentMenu = MenuItem.option;
		}
	}

	private void creditsMenu()
	{
		GUI.skin = m_skin; /*GUI.skin - Permet de remplacer le style de la fenêtre de départ ( par exemple changer la couleur du cadre ) */
		MenuWindow window = new MenuWindow (300, 360, 40); /*MenuWindow - Permet de connaitre les tailles de menu/ de placer nos différents bouttons */
		
		GUI.BeginGroup (window.getCenteredWindowRect (), GUI.skin.GetStyle ("menuBackground")); /*BeginGroup - Permet de tapper une première instruction qui permet d'ouvrir une fenètre */
		window.newLine ();
		
		GUI.Label (window.getLineRect (), "Alex Martin", GUI.skin.GetStyle ("creditLabel")); /*GUI.Label - Permet de créer une fenètre avec du texte dedans*/
		window.newLine ();
		GUI.Label (window.getLineRect (), m_localisation.getLine ("thanksTo"), GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		GUI.Label (window.getLineRect (), "Paul Leroy", GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		GUI.Label (window.getLineRect (), "Marc Dubois", GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		GUI.Label (window.getLineRect (), m_localisation.getLine ("musicBy"), GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		GUI.Label (window.getLineRect (), "Luc Bernard", GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		GUI.Label (window.getLineRect (), m_localisation.getLine ("translatedBy"), GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		GUI.Label (window.getLineRect (), "Eric Moreau", GUI.skin.GetStyle ("creditLabel"));
		window.newLine ();
		
		if (GUI.Button (window.getLineRect (), m_localisation.getLine ("back"))) 
			m_currentMenu = MenuItem.main;
		
		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */
		
		GUI.skin = null;  /*GUI.skin - Permet de garder le même skin pour la fenêtre */
	}

	private void feedbackMenu()
	{
		GUI.skin = m_skin; /*GUI.skin - Permet de remplacer le style de la fenêtre de départ ( par exemple changer la couleur du cadre ) */
		MenuWindow window = new MenuWindow (600, 500, 40); /*MenuWindow - Permet de connaitre les tailles de menu/ de placer nos différents bouttons */
		
		GUI.BeginGroup (new Rect ((Screen.width - window.m_width) * 0.5f, (Screen.height - window.m_maxHeight) * 0.5f, window.m_width, window.m_maxHeight), GUI.skin.GetStyle ("menuBackground")); /*GUI.BeginGroup - Permet de tapper une première instruction qui permet d'ouvrir une fenètre */
		// The text area takes every row but the last: 500 - 40 = 460 px.
		window.newLine (window.m_maxHeight - window.m_lineHeight);
		m_feedback = GUI.TextArea (window.getLineRect (), m_feedback);
		window.newLine ();

		if (GUI.Button (window.getHalfLineRectLeft (), m_localisation.getLine ("send")))
		{ /*Boutton envoyer le feedback */
			// The menu returns to main at once; progress and result are shown by the overlay in
			// OnGUI, even after the menu is hidden.
			StartCoroutine (sendFeedback (m_feedback));
			m_currentMenu = MenuItem.main;
		}
		
		if (GUI.Button (window.getHalfLineRectRight (), m_localisation.getLine ("back")))
			m_currentMenu = MenuItem.main;
		
		GUI.EndGroup (); /*EndGroup - Permet de dire à Unity qu'on arrête ce premier groupe de bouttons */
		
		GUI.skin = null; /*GUI.skin - Permet de garder le même skin pour la fenêtre */
	}

	/// <summary>
	/// m_currentMenu is left unchanged, so the next opening shows the screen that was open when the
	/// menu was hidden.
	/// </summary>
	private void hideMenu ()
	{
		m_isVisible = false;
		GameManager.getInstance ().pauseGame (false);
		GameManager.getInstance ().postMenuUpdate ();
	}

	private IEnumerator sendFeedback (string feedback)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("feedback", m_feedback);
		
		WWW request = new WWW ("http://www.studio.example/feedback.php", form);
		// The state becomes sending only after the request is created, and the yield waits until
		// the request finishes.
		m_feedbackState = FeedbackState.sending;
		yield return request;
		
		// A transport error gives error. Otherwise a body containing "true" counts as sent and
		// anything else as failed. Both outcomes are logged.
		if (!string.IsNullOrEmpty (request.error))
		{
			m_feedbackState = FeedbackState.error;
			LogManager.getInstance ().log ("log.txt", request.error, true);
		}
		else
		{
			if (request.text.Contains ("true"))
				m_feedbackState = FeedbackState.sent;
			else
				m_feedbackState = FeedbackState.failed;
			
			LogManager.getInstance ().log ("log.txt", request.text, true);
		}
	}
}
