/*
 * Streams neighbouring scenes around the scene TicTacManager is in, keeping shared state in static
 * dictionaries that every loader instance reads and writes. loadScene destroys all registered
 * roots and loads one scene additively; that scene's loader sees ms_respawn in Start, teleports
 * TicTacManager and the camera to the chosen spawn point and flags itself to load its exits.
 * Loaders that start without ms_respawn hide their root and register it as deactivated, and the
 * next Update of a loader listing that scene as an exit reactivates it and shifts it into place.
 * Exit messages and trigger exits then destroy the neighbours that were not taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneLoader : Trigger {

	[System.Serializable]
	public class SceneExit {
		public string m_sceneName = string.Empty;
		public Message m_exitMessage;
		public GameObject m_connectionPoint;
		public string m_connectTo = string.Empty;
	}
	[System.Serializable]
	public class SpawnPoint {
		public GameObject	m_spawnPoint;
		public bool			m_forceRespawnToSpawnPoint;
		public bool			m_forceRespawnPosition = true;
		public List<Message> m_messages;
	}

	public GameObject			m_sceneRoot;
	public List<SceneExit>		m_exitScenes = new List<SceneExit>();
	public List<SpawnPoint>		m_spawnPoints;
	public GameObject			m_spawnTimer;
	private static int			ms_currentSpawnIndex = 0;
	private static GameObject	ms_currentSpawnPoint = null;
	private static bool			ms_forceRespawnToSpawnPoint = false;
	
	private static Dictionary<string, GameObject>		ms_deactivatedScenes = new Dictionary<string, GameObject>();
	private static Dictionary<string, GameObject>		ms_loadedScenes = new Dictionary<string, GameObject>();
	private static Dictionary<string, AsyncOperation>	ms_loadingOperation = new Dictionary<string, AsyncOperation>();
	private static Dictionary<string, bool>				ms_isInitialized = new Dictionary<string, bool>();
	private static bool ms_respawn = false;
	private static GameObject ms_currentScene = null;
	private static float ms_lastLoadTimestamp = -10.0f;

	private bool				m_waitToLoad;
	private bool				m_mustLoad;
	private string				m_exitScene = string.Empty;

	public static void	loadScene(string sceneName, int spawnIndex = 0) {
		// Three gates: more than one second since the last load, no async load pending, and every
		// scene queued by load() has run its Start. Example: last load at t=5.0, a call at 5.8 is
		// ignored, a call at 6.1 passes if the other two hold.
		if ((Time.time - ms_lastLoadTimestamp) > 1.0f && isLoading() == false && areLoadedScenesInitialized() == true) {
			if (ms_loadingOperation.Count > 0) {
				ms_loadingOperation.Clear();
			}
			if (ms_isInitialized.Count > 0) {
				ms_isInitialized.Clear();
			}
			// While any scene still waits to be reactivated and positioned, the call does nothing
			// at all.
			if (ms_deactivatedScenes.Count == 0) {
				if (TicTacManager.getInstance() != null) {
					TicTacManager.getInstance().clearReferences();
					TicTacManager.getInstance().clearRocks();
				}
				unloadAllScenes();
				MessageSender.broadcastMessage(MessageType.disableWaveManager);
                // Lock Inputs when scene is changing
                MessageSender.broadcastMessage(MessageType.lockInputs);
				MessageSender.broadcastMessage(MessageType.disableMask);
				MessageSender.broadcastMessage(MessageType.centerCamera);
				MessageSender.broadcastMessage(MessageType.forceCameraSleepSize);
				// ms_respawn and the spawn index are set right after this call; the new scene's
				// SceneLoader reads them in its Start.
				Application.LoadLevelAdditive(sceneName);
				ms_respawn = true;
				ms_currentSpawnIndex = spawnIndex;
				ms_lastLoadTimestamp = Time.time;
			}
		}
	}

	public static GameObject	getCurrentScene() {
		return ms_currentScene;
	}
	
	/// <summary>
	/// True while any queued async operation is unfinished; an empty table gives false.
	/// </summary>
	public static bool isLoading() {
		if (ms_loadingOperation.Count > 0) {
			foreach (KeyValuePair<string, AsyncOperation> operation in ms_loadingOperation) {
				if (operation.Value.isDone == false) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// False while any scene queued by load() has not yet reached Start; an empty table gives true.
	/// </summary>
	public static bool areLoadedScenesInitialized() {
		if (ms_isInitialized.Count > 0) {
			foreach (KeyValuePair<string, bool> initialize in ms_isInitialized) {
				if (initialize.Value == false) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Deactivated roots are only dropped from their table here; they are destroyed through
	/// ms_loadedScenes, where Start registers every root.
	/// </summary>
	private static void	unloadAllScenes() {
		if (ms_deactivatedScenes.Count > 0) {
			ms_deactivatedScenes.Clear();
		}
		if (ms_loadedScenes.Count > 0) {
			foreach (KeyValuePair<string, GameObject> loadedScene in ms_loadedScenes) {
				Destroy(loadedScene.Value);
			}
			ms_loadedScenes.Clear();
		}
	}

	/// <summary>
	/// Looks the root up by name; if it has a loader, that loader's m_exitScene is set to the
	/// current scene so its unload() destroys every other exit neighbour but keeps the way back.
	/// ms_currentScene must be set whenever the scene has a loader, as its name is read.
	/// </summary>
	public static void unloadScene(string sceneName) {
		GameObject go = GameObject.Find(sceneName);
		if (go != null) {
			SceneLoader loader = go.GetComponentInChildren<SceneLoader>();
			if (loader != null) {
				loader.m_exitScene = ms_currentScene.name;
				loader.unload();
			}
			unregisterDeactivatedScene(go);
			unregisterLoadedScene(go);
			Destroy(go);
		}
	}

	private static void	registerDeactivatedScene(GameObject scene) {
		// Dictionary.Add throws if a root with the same name is already registered.
		ms_deactivatedScenes.Add(scene.name, scene);
	}

	private static void	unregisterDeactivatedScene(GameObject scene) {
		if (ms_deactivatedScenes.ContainsKey(scene.name) == true) {
			ms_deactivatedScenes.Remove(scene.name);
		}
		// Also forgets the initialization flag so areLoadedScenesInitialized no longer waits on
		// this name.
		if (ms_isInitialized.ContainsKey(scene.name) == true) {
			ms_isInitialized.Remove(scene.name);
		}
	}

	private static void	registerLoadedScene(GameObject scene) {
		ms_loadedScenes.Add(scene.name, scene);
	}

	private static void	unregisterLoadedScene(GameObject scene) {
		if (ms_loadedScenes.ContainsKey(scene.name) == true) {
			ms_loadedScenes.Remove(scene.name);
		}
		if (ms_isInitialized.ContainsKey(scene.name) == true) {
			ms_isInitialized.Remove(scene.name);
		}
	}

	public static int getCurrentSpawnIndex() {
		return ms_currentSpawnIndex;
	}

	public static GameObject getCurrentSpawnPoint() {
		return ms_currentSpawnPoint;
	}

	public static bool getForceRespawnToSpawnPoint() {
		return ms_forceRespawnToSpawnPoint;
	}

	private void Awake() {
		// With no TicTacManager present, the "loader" scene is added and ms_respawn set, so this
		// scene's Start treats itself as the spawn scene.
		if (TicTacManager.getInstance() == null) {
			Application.LoadLevelAdditive("loader");
			ms_respawn = true;
		}
	}

	// Use this for initialization
	private void Start() {
		setupTrigger();
		registerForMessage(MessageType.triggerEnter, wantToLoad);
		registerForMessage(MessageType.triggerExit, unload);
		foreach (SceneExit exit in m_exitScenes) {
			string sceneName = exit.m_sceneName;
			// The exit message records which neighbour is being entered, makes this root current
			// and sets m_mustLoad; loading waits in Update until the trigger enter has also set
			// m_waitToLoad.
			exit.m_exitMessage.register(() =>
										{
											m_exitScene = sceneName;
											ms_currentScene = m_sceneRoot;
											m_mustLoad = true;
										});
		}
		for (int i = 0 ; i < m_spawnPoints.Count ; i++) {
			// temp copies i because a for loop has a single loop variable; without it every
			// closure would see the final count.
			int	temp = i;
			foreach (Message message in m_spawnPoints[i].m_messages) {
				message.register(() =>
								 {
										ms_currentSpawnIndex = temp;
										ms_currentSpawnPoint = m_spawnPoints[ms_currentSpawnIndex].m_spawnPoint;
										ms_forceRespawnToSpawnPoint = m_spawnPoints[ms_currentSpawnIndex].m_forceRespawnToSpawnPoint;
								 });
			}
		}
		// Not the spawn scene: stay hidden until a neighbouring loader positions and activates it.
		if (ms_respawn == false) {
			m_sceneRoot.SetActive(false);
			registerDeactivatedScene(m_sceneRoot);
		}
		else {
			ms_currentScene = m_sceneRoot;
			// ms_currentSpawnIndex indexes m_spawnPoints directly, so it must be in range here:
			// loadScene("x", 2) needs at least three entries.
			TicTacManager.getInstance().teleportTo(m_spawnPoints[ms_currentSpawnIndex].m_spawnPoint.transform.position);
			CameraManager.getInstance().teleportTo(m_spawnPoints[ms_currentSpawnIndex].m_spawnPoint.transform.position);
			ms_currentSpawnPoint = m_spawnPoints[ms_currentSpawnIndex].m_spawnPoint;
			if (m_spawnTimer != null) {
				m_spawnTimer.GetComponent<Timer>().m_isActive = true;
			}
			ms_respawn = false;
			// Setting both flags makes the first Update load the neighbours and write the
			// autosave.
			m_waitToLoad = true;
			m_mustLoad = true;
		}
		registerLoadedScene(m_sceneRoot);
		// Marking true releases the loadScene gate that load() closed by queuing this name as
		// false.
		ms_isInitialized[m_sceneRoot.name] = true;
	}

	private void OnDestroy() {
		foreach (SceneExit exit in m_exitScenes) {
			exit.m_exitMessage.unregister();
		}
		for (int i = 0 ; i < m_spawnPoints.Count ; i++) {
			foreach (Message message in m_spawnPoints[i].m_messages) {
				message.unregister();
			}
		}
	}


	// Update is called once per frame
	private void Update() {
		// Activates each deactivated scene that is one of this loader's exits, then moves it by
		// connectionPoint minus the m_connectTo object's position. Example: connection point at
		// (10,0,0), named object at (2,0,0), scene moves by (8,0,0). GameObject.Find returns only
		// active objects, so an m_connectTo object inside that scene is found only after
		// SetActive(true).
		if (ms_deactivatedScenes.Count != 0) {
			foreach (SceneExit exit in m_exitScenes) {
				if (ms_deactivatedScenes.ContainsKey(exit.m_sceneName) == true) {
					ms_deactivatedScenes[exit.m_sceneName].SetActive(true);
					ms_deactivatedScenes[exit.m_sceneName].transform.position += exit.m_connectionPoint.transform.position - GameObject.Find(exit.m_connectTo).transform.position;
					ms_deactivatedScenes.Remove(exit.m_sceneName);
				}
			}
		}
		// Needs both the trigger entry and either an exit message or a respawn; the order does not
		// matter, since both flags stay set until loaded or cleared by unload().
		if (m_waitToLoad == true && m_mustLoad == true) {	
			load();
			m_waitToLoad = false;
			m_mustLoad = false;
			// getCurrentScene() is non-null here because both paths that set m_mustLoad also set
			// ms_currentScene.
			LogManager.getInstance().log("log.txt", "Loading > " + getCurrentScene().name, true);
			GameManager.getInstance().save("autosave.sav");
		}
	}

	private void wantToLoad() {
		m_waitToLoad = true;
	}
	
	private void load() {
		foreach (SceneExit exit in m_exitScenes) {
			// "noload" marks an exit that is never streamed.
			if (exit.m_sceneName != "noload") {
				GameObject scene = GameObject.Find(exit.m_sceneName);
				// Queues only scenes with no active object of that name and not already queued;
				// the false flag makes loadScene wait until that scene's Start.
				if (scene == null && ms_isInitialized.ContainsKey(exit.m_sceneName) == false) {
					ms_isInitialized[exit.m_sceneName] = false;
					ms_loadingOperation[exit.m_sceneName] = Application.LoadLevelAdditiveAsync(exit.m_sceneName);
				}
			}
		}
	}
	
	/// <summary>
	/// Clears both pending flags, then destroys each found exit neighbour other than m_exitScene;
	/// while m_exitScene is empty nothing is destroyed.
	/// </summary>
	private void unload() {
		m_mustLoad = false;
		m_waitToLoad = false;
		foreach (SceneExit exit in m_exitScenes) {
			if (exit.m_sceneName != "noload") {
				GameObject scene = GameObject.Find(exit.m_sceneName);
				if (m_exitScene != string.Empty && m_exitScene != exit.m_sceneName && scene != null) {
					unregisterLoadedScene(scene);
					unregisterDeactivatedScene(scene);
					Destroy(scene);
				}
			}
		}
	}
}
