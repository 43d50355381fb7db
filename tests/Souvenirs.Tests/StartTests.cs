/*
 * Each fact boots the game through the test host and then plays it like a user would: key taps,
 * clicks on localised menu lines, slider moves and typed text. Results are checked in GameData, in
 * engine settings such as Screen, QualitySettings and AudioListener, and in the files the game
 * writes (config.cfg, inputs.cfg, saves and log.txt). OpenMenu is the shared way in: most menu
 * steps begin with it so their clicks find the pause menu open. The remapping fact resets the host
 * and the game statics and boots a second time within one test, so the next start has to rebuild
 * its controls from the inputs file.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The start: the game boots from the example's loader, and the menu, settings, saves, controls, languages
// and log work from it.
public class StartTests : GameTest
{
	/// <summary>
	/// Escape toggles the pause menu (the pause fact closes it with a second tap), so calling this
	/// while the menu is already open would close it; the assert catches that case.
	/// </summary>
	private static void OpenMenu()
	{
		Tap(KeyCode.Escape);
		Assert.True(OnScreen(Line("resume")));
	}

	[Fact]
	public void BootingStartsANewGameInTheFirstLevelWithTheDefaultSettings()
	{
		BootGame();

		GameData data = GameData.getInstance();
		Assert.True(data.getBool("config.cfg", "game", "autoGrabIvy"));
		Assert.Equal(0.5f, data.getFloat("config.cfg", "game", "musicVolume"));
		// The expected locale follows the system language: French gives "french", any other
		// language gives "english".
		Assert.Equal(Application.systemLanguage == SystemLanguage.French ? "french" : "english", Localisation.getInstance().getLocale());
		Assert.Equal(14, InputManager.getInstance().getAllKeyStates().Count);
		Assert.Equal(Screen.currentResolution.width, Screen.width);
		Assert.True(Screen.fullScreen);
		Assert.Equal(1, QualitySettings.vSyncCount);
		Assert.Equal(Scenes.Level, SceneManager.ms_currentSceneName);
		Assert.Equal(new Vector3(0f, 0.46f, 0f), SceneManager.ms_spawnPosition);
		Assert.True((TicTac.transform.position - SceneManager.ms_spawnPosition).magnitude < 0.02f);
		Assert.Equal(TicTacStates.onGround, TicTac.getState());
		Application.Quit();
		Assert.Contains("-- Game started.", GameFile("log.txt"));
	}

	[Fact]
	public void ThePauseMenuPausesResumesShowsCreditsStartsAgainAndQuits()
	{
		BootGame();
		Hold(KeyCode.D, 30);
		OpenMenu();
		Assert.True(GameManager.getInstance().isGamePaused());
		Assert.Equal(0f, Time.timeScale);
		// A second Escape closes the menu and brings the time scale back from 0 to 1.
		Tap(KeyCode.Escape);
		Assert.False(OnScreen(Line("resume")));
		Assert.Equal(1f, Time.timeScale);

		OpenMenu();
		Click(Line("credits"));
		Assert.True(OnScreen(Line("musicBy")));
		Click(Line("back"));
		Click(Line("resume"));
		Assert.False(GameManager.getInstance().isGamePaused());

		OpenMenu();
		// Souvenir 1 is marked found just before newGame, so the check below can only pass if a
		// new game clears it; x < 0.1 shows TicTac is back near the spawn after the 30 frames
		// spent running right.
		TicTac.setSouvenirStates(1, true, false);
		Click(Line("newGame"));
		Host.RunFrames(20);
		Assert.False(TicTac.getSouvenirsStates()[1].m_found);
		Assert.True(TicTac.transform.position.x < 0.1f);

		OpenMenu();
		Click(Line("quit"));
		Assert.True(Host.HasQuit);
		// Quitting leaves three traces: the locale in config.cfg, the current level in the
		// autosave, and the session line in the log.
		Assert.Contains("s_locale=", GameFile("config.cfg"));
		Assert.Contains("s_level=" + Scenes.Level, GameFile("saves/autosave.sav"));
		Assert.Contains("-- Game ended > Session duration : 00:00:", GameFile("log.txt"));
	}

	[Fact]
	public void SavingLoadingAndDeletingFromTheMenu()
	{
		// Loading the first level starts it over; a later level restores the saved state.
		const string secondLevel = "level_01_scene_02";
		BootGame();
		Host.RegisterScene(secondLevel, () =>
		{
			GameObject root = Scenes.LevelRoot(secondLevel, new Vector3(0f, 0.46f, 0f), new Vector3(4f, 0.46f, 0f));
			Scenes.Solid("Floor", root, new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 1f));
			root.SetActive(true);
		});
		GameManager.getInstance().m_scenes = new string[] { Scenes.Level, secondLevel };
		// Spawn index 1 is given here and read back as ms_spawnIndex after the saved game is
		// loaded in the first level.
		SceneManager.load(secondLevel, 1);
		Host.RunFrames(20);
		TicTac.setDeathCount(3);
		TicTac.setSouvenirStates(2, true, true);
		TicTac.allowToUseEmitterFragments(true);
		TicTac.setEmitterFragmentsCount(2);
		// This autosave.sav already exists when "mine" is loaded, and after that load
		// autosave_2.sav exists beside it.
		GameManager.getInstance().save("autosave.sav");
		string saves = GameManager.getInstance().getSaveGamesDirectory();

		OpenMenu();
		Click(Line("save"));
		// With an empty name, no ".sav" file appears in the saves directory, so nothing was saved.
		Host.Type(string.Empty);
		Click(Line("save"));
		Assert.False(File.Exists(saves + ".sav"));
		Host.Type("mine");
		Click(Line("save"));
		Assert.Contains("i_deathCount=3", File.ReadAllText(saves + "mine.sav"));
		Click(Line("back"));

		SceneManager.load(Scenes.Level, 0);
		Host.RunFrames(20);
		// The death count and souvenir 2 are cleared in the first level, so the values checked
		// after the load can only come from mine.sav.
		TicTac.setDeathCount(0);
		TicTac.setSouvenirStates(2, false, false);
		Click(Line("load"));
		Click("mine");
		Click(Line("load"));
		Host.RunFrames(20);
		Assert.True(File.Exists(saves + "autosave_2.sav"));
		Assert.Equal(secondLevel, SceneManager.ms_currentSceneName);
		Assert.Equal(1, SceneManager.ms_spawnIndex);
		Assert.Equal(3, TicTac.getDeathCount());
		Assert.True(TicTac.getSouvenirsStates()[2].m_solved);
		Assert.Equal(2, TicTac.getEmitterFragmentsCount());
		Assert.True(TicTac.hasEmitter());

		OpenMenu();
		Click(Line("load"));
		Click("mine");
		Click(Line("delete"));
		Assert.False(File.Exists(saves + "mine.sav"));
		// Escape in the very frame after a load opens the menu again
		Click("autosave");
		// Host.Click is used with a single frame, not the Click helper, so the Escape in OpenMenu
		// falls in the very frame after the load; the run must raise no exception.
		Host.Click(Line("load"));
		Host.RunFrames(1);
		OpenMenu();
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OptionsAreSavedCancelledResetAndAppliedToTheScreen()
	{
		BootGame();
		OpenMenu();
		Click(Line("options"));
		Click(Line("useThrowIntensity"));
		Host.SetSlider(Line("globalVolume"), 0.8f);
		Host.RunFrames(1);
		Click(Line("useVSync"));
		Click(Line("useWindow"));
		Click("1280 * 720");
		Click(Line("optionSave"));
		Host.RunFrames(1);
		string config = GameFile("config.cfg");
		Assert.Contains("b_useThrowIntensity=True", config);
		Assert.Contains("f_globalVolume=0.8", config);
		Assert.Contains("b_useVSync=False", config);
		// Saving with vSync off sets vSyncCount to 0 at once.
		Assert.Equal(0, QualitySettings.vSyncCount);
		// the window settings go to the screen (and to the file at its next save)
		Assert.True(GameData.getInstance().getBool("config.cfg", "game", "useWindow"));
		Assert.Equal(1280, GameData.getInstance().getInt("config.cfg", "game", "width"));
		Assert.Equal(1280, Screen.width);
		Assert.False(Screen.fullScreen);
		Tap(KeyCode.Escape);
		Assert.Equal(0.8f, AudioListener.volume, 3);

		OpenMenu();
		Click(Line("options"));
		// Cancel drops the toggle, so autoGrabIvy keeps its boot value of true.
		Click(Line("autoGrabIvy"));
		Click(Line("optionCancel"));
		Assert.True(GameData.getInstance().getBool("config.cfg", "game", "autoGrabIvy"));
		// a full screen and a resolution chosen, then cancelled, stay off the screen and the config
		Click(Line("options"));
		Click(Line("useFullScreen"));
		Click("1024 * 768");
		Click(Line("optionCancel"));
		Assert.False(Screen.fullScreen);
		Assert.Equal(1280, Screen.width);
		Assert.True(GameData.getInstance().getBool("config.cfg", "game", "useWindow"));

		Click(Line("options"));
		// The defaults set useThrowIntensity back to false and globalVolume back to 0.5 at once.
		Click(Line("optionDefault"));
		Assert.False(GameData.getInstance().getBool("config.cfg", "game", "useThrowIntensity"));
		Assert.Equal(0.5f, GameData.getInstance().getFloat("config.cfg", "game", "globalVolume"));
	}

	[Fact]
	public void ACommandRemappedInTheControlsIsUsedInPlayAndReadAtTheNextStart()
	{
		// The key is given by its number, which is how the controls screen shows it ("102") and
		// how inputs.cfg stores it ("right;102;").
		const KeyCode newKey = (KeyCode)102;
		BootGame();
		OpenMenu();
		Click(Line("options"));
		Click(Line("controls"));
		Click("D");
		// The prompt for a new key is checked only after the D binding has been clicked twice.
		Click("D");
		Assert.True(OnScreen("Press a key"));
		Tap(newKey);
		Assert.True(OnScreen("102"));
		Click(Line("back"));
		Assert.Contains("right;102;", GameFile("inputs.cfg"));
		Tap(KeyCode.Escape);
		Tap(KeyCode.Escape);

		float start = TicTac.transform.position.x;
		Hold(newKey, 30);
		Assert.True(TicTac.transform.position.x > start + 0.3f);

		// the next start reads the file
		Host.Reset();
		// Both the host and the game statics are reset before the second boot, so the right
		// command can only come back as 102 if it is read from inputs.cfg.
		ResetGameStatics();
		BootGame();
		Assert.Equal(newKey, InputManager.getInstance().getKeyState("right").keyCode_1);
		OpenMenu();
		Click(Line("options"));
		Click(Line("controls"));
		// The default button puts right back on D.
		Click(Line("default"));
		Assert.Equal(KeyCode.D, InputManager.getInstance().getKeyState("right").keyCode_1);
	}

	[Fact]
	public void TheLocaleGridSwitchesTheMenuLanguageAndSavesIt()
	{
		BootGame();
		OpenMenu();
		Click("Français");
		Assert.True(OnScreen(Localisation.getInstance().getLine("french", "resume")));
		// Choosing a locale writes it to config.cfg straight away, without any save step.
		Assert.Contains("s_locale=french", GameFile("config.cfg"));
		Click("English");
		Assert.True(OnScreen(Localisation.getInstance().getLine("english", "resume")));
		Assert.Contains("s_locale=english", GameFile("config.cfg"));
	}

	[Fact]
	public void TheLogHasTimeStampedLinesAndMirrorsDebugLog()
	{
		BootGame();
		Debug.Log("a line from the engine log");
		Application.Quit();
		string[] lines = File.ReadAllLines(GameManager.getInstance().getBaseDirectory() + "log.txt");
		// Log lines start with a bracketed two-digit date and time; a Debug.Log message ends up
		// with the same prefix, as "] message".
		Assert.Matches(@"^\[\d\d/\d\d/\d\d \d\d:\d\d:\d\d\] -- Game started\.$", lines[0]);
		Assert.Contains(lines, line => line.EndsWith("] a line from the engine log"));
	}
}
