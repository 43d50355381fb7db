/*
 * Sets up and drives the game session as a singleton. Awake chooses the base directory for saves,
 * screenshots and inputs.cfg from an inspector flag and command-line switches. Start then creates
 * the saves folder, opens the log, registers input commands and writes configuration defaults. It
 * reads config.cfg and applies locale and window settings before resuming autosave.sav or starting
 * a new game. Settings and save data share the GameData instance, so each writing method first
 * selects either config.cfg with group "game" or a saves/ file with group "default". MessageSender
 * messages trigger autosaves, tip hiding and scene-loading cleanup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;


public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Seconds of scaled game time between calls to Resources.UnloadUnusedAssets in Update; while
    /// paused (time scale 0) the count does not advance.
    /// </summary>
    public float m_unloadUnusedAssetsInterval = 30f;

    /// <summary>
    /// When set, F7 in Update enables emitter fragments and picks up fragment 0 in TicTacManager.
    /// </summary>
    public bool m_allowDebugKey;

    /// <summary>
    /// Scene names a save may resume into; load restores a level other than the first only when its
    /// saved name matches an entry here.
    /// </summary>
    public string[] m_scenes;

    /// <summary>
    /// Read once in Awake: false roots files in the profile's Documents folder under souvenirs/,
    /// true in the current working directory; command-line switches can override either.
    /// </summary>
    public bool m_configAndSaveInTheGameDirectory = false;

    /// <summary>
    /// Replaced in Awake before Start uses it, always with a trailing slash so file and folder
    /// names can be appended directly.
    /// </summary>
    private string m_baseDirectory = "./";
    /// <summary>
    /// Appended to m_baseDirectory when Start creates the folder and by getSaveGamesDirectory; save
    /// and load prefix file names with this value alone when addressing GameData.
    /// </summary>
    private string m_saveGamesDirectory = "saves/";

    /// <summary>
    /// Set from the joystick list at startup, then refreshed every frame by detectPad.
    /// </summary>
    private bool m_usePad;
    /// <summary>
    /// Changed only through pauseGame, which also sets Time.timeScale.
    /// </summary>
    private bool m_gamePaused;
    
    /// <summary>
    /// Scaled seconds since the last unload; Update subtracts the interval rather than zeroing it,
    /// so the remainder carries over.
    /// </summary>
    private float m_unloadUnusedAssetsAge;
    
    /// <summary>
    /// Set when the component is constructed; OnApplicationQuit logs the time elapsed since then as
    /// the session duration.
    /// </summary>
    private DateTime m_startTime = DateTime.Now;

    /// <summary>
    /// Set by the -popupwindow switch; initializeWindow then forces windowed mode.
    /// </summary>
    bool m_cmdLinePopupWindow = false;

    /// <summary>
    /// Scaled seconds of play, restored from and written to saves as playthroughDuration.
    /// </summary>
    private float m_playthroughDuration;
    
    // Singleton instance of this class
    
    private static GameManager m_instance = null;
    
    private TicTacManager m_ticTacManager;
    private InputUI m_inputUIComponent;
    /// <summary>
    /// Shared GameData holding both the config.cfg settings and the current save; assigned in
    /// initializeConfigurations, which Start runs before any other use.
    /// </summary>
    private GameData m_configuration;
    private InputManager m_inputManager;
    
    
    // Called when the instanciation of all script is complete 
    
    void Awake()
    {
        // Assigned in Awake so other components can reach it through getInstance from their Start;
        // a later GameManager's Awake would replace it.
        m_instance = this;

        // we take profile directory "Documents" by default
        if (!m_configAndSaveInTheGameDirectory)
        {
            m_baseDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/souvenirs/";
        }
        else
        {
            m_baseDirectory = Directory.GetCurrentDirectory() + "/";
        }

        // but we can specify it from commandline
        string[] args = System.Environment.GetCommandLineArgs();
        // The first argument is the executable path, so a count above one means switches were
        // passed; when several directory switches appear, the last one wins.
        if (args.Length > 1)
        {
            foreach (string arg in args)
            {
                if (arg == "localConfigAndSaves")
                {
                    m_baseDirectory = Directory.GetCurrentDirectory() + "/";
                }

                else if (arg == "profileConfigAndSaves")
                {
                    m_baseDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/souvenirs/";
                }

                else if (arg == "-popupwindow")
                {
                    m_cmdLinePopupWindow = true;
                }
            }
        }
    }
    
    // Get a reference to this singleton
    
    public static GameManager getInstance()
    {
        return m_instance;
    }
    
    // Use this for initialization
    
    void Start()
    {
        // Creates saves/ under the chosen base directory before any save can be written.
        if (!Directory.Exists(m_baseDirectory + m_saveGamesDirectory))
        {
            Directory.CreateDirectory(m_baseDirectory + m_saveGamesDirectory);
        }
        
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        
        LogManager.getInstance().createLogFile("log.txt", true, true);
        LogManager.getInstance().log("log.txt", "-- Game started.");

        // Routes Unity log messages with their stack traces into log.txt; OnDestroy unregisters
        // the callback.
        Application.RegisterLogCallback((string logString, string stackTrace, LogType type) =>
                                        {
                                            LogManager.getInstance().log("log.txt", logString + "\r\n" + stackTrace);
                                        });

        m_ticTacManager = TicTacManager.getInstance();

        // Order matters: inputs first (this also loads inputs.cfg into InputUI), then setting
        // defaults, then the system-language locale, which replaces the default locale taken from
        // Localisation, and only after all of these is config.cfg read.
        initializeInputs();
        initializeConfigurations();
        detectLocale();

        m_configuration.loadFile("config.cfg");

        // The locale passed to Localisation is the value as it stands after config.cfg was read.
        Localisation.getInstance().setLocale(m_configuration.getString("locale"));

        initializeWindow();

        MessageSender.listenToMessage(MessageType.hideAllTips, hideAllTips);
        
        MessageSender.listenToMessage(MessageType.sceneStartLoading, sceneStartLoading);

        MessageSender.listenToMessage(MessageType.save, autosave);

        // A new game is started by loading with an empty name, so only the defaults written by
        // load are used.
        if (m_configuration.fileExists(m_saveGamesDirectory + "autosave.sav"))
        {
            load("autosave.sav");
        }
        else
        {
            load(string.Empty);
        }
    }
    
    /// <summary>
    /// Removes the same three handlers Start registered, then clears MessageSender and the log
    /// callback.
    /// </summary>
    void OnDestroy()
    {
        MessageSender.stopListeningToMessage(MessageType.hideAllTips, hideAllTips);
        
        MessageSender.stopListeningToMessage(MessageType.sceneStartLoading, sceneStartLoading);

        MessageSender.stopListeningToMessage(MessageType.save, autosave);

        MessageSender.clear();

        Application.RegisterLogCallback(null);
    }

    private void hideAllTips()
    {
        Tip.hideAll();
    }

    private void autosave()
    {
        // Emitter state is committed on TicTacManager before save reads from it.
        TicTacManager.getInstance().commitEmitters();
        save("autosave.sav");
    }
    
    void Update()
    {
        m_unloadUnusedAssetsAge += Time.deltaTime;
        // With the 30-second default, at age 30.02 assets are unloaded and the age drops to 0.02,
        // so unloads stay on a steady 30-second rhythm instead of drifting by a frame each time.
        if (m_unloadUnusedAssetsAge > m_unloadUnusedAssetsInterval)
        {
            Resources.UnloadUnusedAssets();
            m_unloadUnusedAssetsAge -= m_unloadUnusedAssetsInterval;
        }

        detectPad();

        // The toggle is ignored while paused. Selecting config.cfg and its game group first is
        // required because save or load may have left a save file as GameData's current file.
        if (!isGamePaused() && m_inputManager.isJustPressed("stickThrowToggle"))
        {
            m_configuration.setCurrentFileAndGroupName("config.cfg", "game");

            m_configuration.set("padFireWithAButton", !m_configuration.getBool("padFireWithAButton"));
        }
        
        // F4 takes priority: the else chain handles at most one of F7, F9 and F10 per frame, and
        // none of them on a frame when F4 is pressed.
        if (Input.GetKeyDown(KeyCode.F4))
        {
            if (!Directory.Exists(getBaseDirectory() + "screenshots"))
            {
                Directory.CreateDirectory(getBaseDirectory() + "screenshots");
            }
            // File names are a two-digit year, month and day, then hours, minutes, seconds and
            // ten-thousandths of a second.
            Application.CaptureScreenshot(getBaseDirectory() + "screenshots/" + string.Format("{0:yyMMdd_HHmmss_ffff}", DateTime.Now) + ".png");
        }
        else
        {
            if (m_allowDebugKey && Input.GetKeyDown(KeyCode.F7))
            {
                m_ticTacManager.allowToUseEmitterFragments(true);
                m_ticTacManager.pickUpEmitterFragment(0);
            }
            else if (Input.GetKeyDown(KeyCode.F9))
            {
                DebugScreenshot.getInstance().takeScreenshot();
            }
            else if (Input.GetKeyDown(KeyCode.F10))
            {
                DebugScreenshot.getInstance().displayPrompt();
            }
        }

        // update the count when the game has started
        if (!isGamePaused() && SceneManager.getCurrentScene() != null && SceneManager.getCurrentScene().name != "end")
        {
            // Counts only while unpaused, with a current scene loaded, and not in the scene named
            // end, so time spent on the ending is not added to saves.
            m_playthroughDuration += Time.deltaTime;
        }
    }
    
    // Check if we use a gamepad
    
    public bool isUsingPad()
    {
        return m_usePad;
    }
    
    public void postMenuUpdate()
    {
        Tip.setupAll();
        LocalizeTextMesh.setupAll();
    }
    
    /// <summary>
    /// Registers every game command with InputManager, then prepares the rebinding UI from
    /// inputs.cfg and leaves it hidden.
    /// </summary>
    private void initializeInputs()
    {
        m_inputManager = InputManager.getInstance();

        KeyCode left = KeyCode.A;
        KeyCode up = KeyCode.W;

        // On a French system language, left and up move to Q and Z, the AZERTY keys in the
        // positions of A and W.
        if (Application.systemLanguage == SystemLanguage.French)
        {
            left = KeyCode.Q;
            up = KeyCode.Z;
        }
        
        // Paired directions share one joystick axis with opposite signs, e.g. left reads axis 01
        // at -1 and right at +1; movement uses a 0.4 dead zone, the aim commands below a 0.05 one.
        m_inputManager.createCommand("left", left, "joystick00Axis01", -1);
        m_inputManager.setDefaultDeadZone("left", 0.4f);
        
        m_inputManager.createCommand("up", up, "joystick00Axis02", -1);
        m_inputManager.setDefaultDeadZone("up", 0.4f);
        
        m_inputManager.createCommand("right", KeyCode.D, "joystick00Axis01", 1);
        m_inputManager.setDefaultDeadZone("right", 0.4f);
        
        m_inputManager.createCommand("down", KeyCode.S, "joystick00Axis02", 1);
        m_inputManager.setDefaultDeadZone("down", 0.4f);
        
        m_inputManager.createCommand("jump", KeyCode.Space, "joystick00Axis10", 1);
        m_inputManager.createCommand("moveView", KeyCode.Mouse1, "joystick00Axis09", 1);
        m_inputManager.createCommand("resetCamera", KeyCode.Mouse2, KeyCode.JoystickButton9);
        m_inputManager.createCommand("throwRock", KeyCode.Mouse0, KeyCode.JoystickButton5);
        m_inputManager.createCommand("silence", KeyCode.E, KeyCode.JoystickButton4);
        m_inputManager.createCommand("stickThrowToggle", KeyCode.T, KeyCode.JoystickButton6);
        
        m_inputManager.createCommand("aimLeft", KeyCode.LeftArrow, "joystick00Axis04", -1, false);
        m_inputManager.setDefaultDeadZone("aimLeft", 0.05f);
        
        m_inputManager.createCommand("aimRight", KeyCode.RightArrow, "joystick00Axis04", 1, false);
        m_inputManager.setDefaultDeadZone("aimRight", 0.05f);
        
        m_inputManager.createCommand("aimUp", KeyCode.UpArrow, "joystick00Axis05", -1, false);
        m_inputManager.setDefaultDeadZone("aimUp", 0.05f);
        
        m_inputManager.createCommand("aimDown", KeyCode.DownArrow, "joystick00Axis05", 1, false);
        m_inputManager.setDefaultDeadZone("aimDown", 0.05f);
        
        // Only a starting guess: detectPad replaces it from InputManager every frame.
        if (Input.GetJoystickNames().Length > 0)
        {
            m_usePad = true;
        }

        m_inputUIComponent = GetComponent<InputUI>();

        // initializeUI runs here, before InputUI's own Start; its guard keeps the later call from
        // widening the view a second time.
        m_inputUIComponent.initializeUI();

        // Read after the commands above exist, from the base directory chosen in Awake.
        m_inputUIComponent.load(getInstance().getBaseDirectory() + "inputs.cfg");

        // Disabled so the rebinding screen stays hidden until another component enables it.
        m_inputUIComponent.enabled = false;
    }
    
    // Setup the default values of the global configurations file

    public void initializeConfigurations()
    {
        // Writes defaults for every game setting into config.cfg's game group; Start calls it
        // before the file is loaded.
        m_configuration = GameData.getInstance();

        m_configuration.setCurrentFileAndGroupName("config.cfg", "game");

        m_configuration.set("useThrowIntensity", false);
        m_configuration.set("autoGrabIvy", true);
        m_configuration.set("puzzleCameraHelp", true);
        m_configuration.set("useVSync", true);
        m_configuration.set("useWindow", false);
        m_configuration.set("useFullScreen", true);
        // The default resolution is the current desktop resolution.
        m_configuration.set("width", Screen.currentResolution.width);
        m_configuration.set("height", Screen.currentResolution.height);
        m_configuration.set("padFireThreshold", 0.75f);
        m_configuration.set("padFireSensitivity", 0.25f);
        m_configuration.set("padFireWithAButton", false);
        m_configuration.set("centerCameraDelay", 0f);
        m_configuration.set("globalVolume", 0.5f);
        m_configuration.set("soundVolume", 0.5f);
        m_configuration.set("musicVolume", 0.5f);
        // This locale default is overwritten by detectLocale during Start.
        m_configuration.set("locale", Localisation.getInstance().getLocale());

        m_configuration.set("useXBox360Textures", true);
    }

    /// <summary>
    /// Applies window mode and v-sync from config.cfg, after Start has loaded it.
    /// </summary>
    private void initializeWindow()
    {
        m_configuration.setCurrentFileAndGroupName("config.cfg", "game");

        // The -popupwindow switch overrides whatever full-screen and window values config.cfg
        // held.
        if (m_cmdLinePopupWindow)
        {
            m_configuration.set("useFullScreen", false);
            m_configuration.set("useWindow", true);
        }

        BorderlessWindow.getInstance().setupWindow(m_configuration.getInt("width"), m_configuration.getInt("height"), m_configuration.getBool("useFullScreen"), false);
        // With v-sync on, frames wait for every screen refresh (count 1); off sets the count to 0.
        QualitySettings.vSyncCount = m_configuration.getBool("useVSync") ? 1 : 0;

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets locale to french for a French system language and english for any other, replacing the
    /// default from initializeConfigurations; config.cfg is read afterwards in Start.
    /// </summary>
    private void detectLocale()
    {
        m_configuration.setCurrentFileAndGroupName("config.cfg", "game");

        if (Application.systemLanguage == SystemLanguage.French)
        {
            m_configuration.set("locale", "french");
        }
        else
        {
            m_configuration.set("locale", "english");
        }
    }

    private void detectPad()
    {
        // While unpaused, the cursor is hidden when a pad is in use and shown when none is, and it
        // is written only when it has to change; while paused it is always shown.
        m_usePad = m_inputManager.useAJoystick();

        if (!isGamePaused())
        {
            if (m_usePad && Screen.showCursor)
            {
                Screen.showCursor = false;
            }
            else if (!m_usePad && !Screen.showCursor)
            {
                Screen.showCursor = true;
            }
        }
        else
        {
            Screen.showCursor = true;
        }
    }

    /// <summary>
    /// Writes the current progress into GameData under group default, then saves it as
    /// saves/fileName. Nothing is written when no scene is current, so the previous file is left as
    /// it was.
    /// </summary>
    public void save(string fileName)
    {
        if (SceneManager.getCurrentScene() != null)
        {
            m_configuration.setCurrentFileAndGroupName(m_saveGamesDirectory + fileName, "default");
            
            m_configuration.set("level", SceneManager.ms_currentSceneName);
            m_configuration.set("spawn", SceneManager.ms_spawnIndex);
            m_configuration.set("hasEmitter", m_ticTacManager.hasEmitter());
            m_configuration.set("fragmentsCount", m_ticTacManager.getEmitterFragmentsCount());
            m_configuration.set("fragmentEmitters", m_ticTacManager.getEmitterFragmentIDsList());
            m_configuration.set("playthroughDuration", m_playthroughDuration);
            m_configuration.set("deathCount", m_ticTacManager.getDeathCount());
            
            List<SouvenirState> souvenirStates = m_ticTacManager.getSouvenirsStates();
            for (int i = 0; i < souvenirStates.Count; i++)
            {
                // Each souvenir is stored as 0, 1 or 2: start at 2 and subtract one each for not
                // solved and for not found. Found but unsolved gives 1; found and solved gives 2.
                int souvenirInt = 2;
                if (!souvenirStates[i].m_solved)
                {
                    souvenirInt--;
                }
                if (!souvenirStates[i].m_found)
                {
                    souvenirInt--;
                }

                // Keys are numbered from 1 with two digits: the first souvenir is souvenir_01, the
                // twelfth is souvenir_12.
                m_configuration.set(string.Format("souvenir_{0:00}", i + 1), souvenirInt);
            }

            m_configuration.saveFile(m_saveGamesDirectory + fileName);
        }
    }

    /// <summary>
    /// Restores a save, or starts a new game when fileName is empty, then asks SceneManager for the
    /// level and spawn. Defaults for every key are written before the file is read, so with no file
    /// those defaults are what the rest of the method reads.
    /// </summary>
    public void load(string fileName)
    {
        m_ticTacManager.transform.localScale = new Vector3(1f, 1f, 1f);

        m_configuration.setCurrentFileAndGroupName(m_saveGamesDirectory + fileName, "default");
        
        m_configuration.set("level", "level_01_scene_01");
        m_configuration.set("spawn", 0);
        m_configuration.set("hasEmitter", false);
        m_configuration.set("fragmentsCount", 0);
        m_configuration.set("fragmentEmitters", new List<int>());
        m_configuration.set("playthroughDuration", 0f);
        m_configuration.set("deathCount", 0);

        // One fresh SouvenirState for each souvenir TicTacManager currently tracks, so the list
        // length follows the manager, not the file.
        List<SouvenirState> souvenirStates = new List<SouvenirState>();
        for (int i = 0; i < m_ticTacManager.getSouvenirsStates().Count; i++)
        {
            souvenirStates.Add(new SouvenirState());
            m_configuration.set(string.Format("souvenir_{0:00}", i + 1), 0);
        }

        if (fileName.Length != 0)
        {
            m_configuration.loadFile(m_saveGamesDirectory + fileName);
        }

        // A save still in the first level is treated like a new game: fragment count reset,
        // souvenirs cleared, playthrough time restarted, then the level and spawn from the file
        // (or the defaults) are loaded.
        if (fileName.Length == 0 || m_configuration.getString("level") == "level_01_scene_01")
        {
            m_ticTacManager.setEmitterFragmentsCount(0);
            m_ticTacManager.setEmitterFragmentIDsList(m_configuration.getIntList("fragmentEmitters"));
            m_ticTacManager.allowToUseEmitterFragments(false);
            
            m_ticTacManager.setSouvenirsStates(souvenirStates);

            MessageSender.broadcastMessage(MessageType.setCameraTargetToTicTac);

            m_ticTacManager.activateCollider();
            m_playthroughDuration = 0f;
            SceneManager.load(m_configuration.getString("level"), m_configuration.getInt("spawn"));
        }
        else
        {
            // Otherwise the saved level must appear in m_scenes; if none matches, no state is
            // restored and no scene is loaded.
            for (int i = 0; i < m_scenes.Length; i++)
            {
                if (m_scenes[i] == m_configuration.getString("level"))
                {
                    if (m_configuration.getBool("hasEmitter"))
                    {
                        m_ticTacManager.allowToUseEmitterFragments(true);
                    }
                    else
                    {
                        m_ticTacManager.allowToUseEmitterFragments(false);
                    }

                    m_playthroughDuration = m_configuration.getFloat("playthroughDuration");

                    m_ticTacManager.setDeathCount(m_configuration.getInt("deathCount"));
                    m_ticTacManager.setEmitterFragmentsCount(m_configuration.getInt("fragmentsCount"));
                    m_ticTacManager.setEmitterFragmentIDsList(m_configuration.getIntList("fragmentEmitters"));
                    
                    for (int j = 0; j < souvenirStates.Count; j++)
                    {
                        // Decodes the saved 0/1/2 value: above 0 marks the souvenir found, exactly
                        // 2 also marks it solved; e.g. 1 restores found but unsolved.
                        int souvenirInt = m_configuration.getInt(string.Format("souvenir_{0:00}", j + 1));
                        
                        if (souvenirInt > 0)
                        {
                            souvenirStates[j].m_found = true;
                        }
                        if (souvenirInt == 2)
                        {
                            souvenirStates[j].m_solved = true;
                        }
                    }

                    m_ticTacManager.setSouvenirsStates(souvenirStates);

                    m_ticTacManager.activateCollider();

                    MessageSender.broadcastMessage(MessageType.setCameraTargetToTicTac);

                    SceneManager.load(m_configuration.getString("level"), m_configuration.getInt("spawn"));

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Logs the session length since m_startTime, closes the logs, then writes autosave.sav through
    /// save.
    /// </summary>
    void OnApplicationQuit()
    {
        // The TimeSpan custom format needs its colons escaped; it prints hours, minutes and
        // seconds.
        LogManager.getInstance().log("log.txt", "-- Game ended > Session duration : " + string.Format("{0:hh\\:mm\\:ss}", DateTime.Now - m_startTime) + ".");
        LogManager.getInstance().closeAll();

        save("autosave.sav");
    }

    /// <summary>
    /// A time scale of 0 makes Time.deltaTime zero, which also halts the asset-unload timer and the
    /// playthrough count in Update.
    /// </summary>
    public void pauseGame(bool pause)
    {
        m_gamePaused = pause;

        if (m_gamePaused == true)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public bool isGamePaused ()
    {
        return m_gamePaused;
    }

    /// <summary>
    /// Full path of the saves folder, ending in a slash.
    /// </summary>
    public string getSaveGamesDirectory()
    {
        return getBaseDirectory() + m_saveGamesDirectory;
    }

    public string getBaseDirectory()
    {
        return m_baseDirectory;
    }

    /// <summary>
    /// Handler for sceneStartLoading messages: drops TicTacManager's references and rocks when it
    /// exists, then broadcasts, in this order, messages to disable waves, lock inputs, disable the
    /// mask, centre the camera and force its sleep size.
    /// </summary>
    public void sceneStartLoading ()
    {
        if (TicTacManager.getInstance() != null)
        {
            TicTacManager.getInstance().clearReferences();
            TicTacManager.getInstance().clearRocks();
        }

        MessageSender.broadcastMessage(MessageType.disableWaveManager);

        MessageSender.broadcastMessage(MessageType.lockInputs);

        MessageSender.broadcastMessage(MessageType.disableMask);

        MessageSender.broadcastMessage(MessageType.centerCamera);

        MessageSender.broadcastMessage(MessageType.forceCameraSleepSize);
    }

    public float getPlaythroughDuration ()
    {
        return m_playthroughDuration;
    }
}
