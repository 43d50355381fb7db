/*
 * Streams scenes through a static table from scene name to loading state and root. load destroys
 * every tracked root and loads one scene additively; its Start teleports TicTacManager and the
 * camera to the stored spawn or warp and enters the scene. Entering, directly or through a
 * connected scene's trigger, destroys finished scenes that are not connected and starts async
 * loads of connected ones. Other scenes align themselves in Start to the first connected scene
 * whose anchor object is found, and spawn triggers record name, index and position for respawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : MessageSender {

	public class SceneStatus {
		/// <summary>
		/// Null for the scene loaded synchronously; isLoading and isSceneLoaded count null as
		/// finished.
		/// </summary>
		public AsyncOperation	m_loadingOperation;
		/// <summary>
		/// Stays null until that scene's Start fills it in.
		/// </summary>
		public GameObject		m_root;
	}

	[System.Serializable]
	public class ConnectedScene {
		public string		m_name = string.Empty;
		public string		m_connectTo = string.Empty;
		public GameObject	m_trigger;
		public Transform	m_connection;
	}

	[System.Serializable]
	public class Spawn {
		public GameObject	m_position;
		public GameObject	m_trigger;
		public GameObject	m_warp;
	}

	public List<ConnectedScene>		m_connectedScenes;
	public List<Spawn>				m_spawns;
	public static string			ms_currentSceneName = string.Empty;
	public static int				ms_spawnIndex = 0;
	public static Vector3			ms_spawnPosition = Vector3.zero;
	public static Dictionary<string, SceneStatus>	ms_scenesStatus = new Dictionary<string, SceneStatus>();
	
	private bool					m_sendSpawnMessage;
	private List<MessageCallback>	m_spawnCallbacks = new List<MessageCallback>();
	
	/// <summary>
	/// Ignored while any async load is pending. The entry is added before loading so the new
	/// scene's Start finds it under its name.
	/// </summary>
	public static void load(string sceneName, int spawnIndex) {
		if (isLoading() == false) {
			foreach (SceneStatus status in ms_scenesStatus.Values) {
				Destroy(status.m_root);
			}
			ms_scenesStatus.Clear();
			SceneStatus rootStatus = new SceneStatus();
			ms_scenesStatus.Add(sceneName, rootStatus);
			ms_currentSceneName = sceneName;
			ms_spawnIndex = spawnIndex;
			MessageSender.broadcastMessage(MessageType.sceneStartLoading);
			Application.LoadLevelAdditive(sceneName);
		}
	}

	public static bool isLoading() {
		foreach (SceneStatus status in ms_scenesStatus.Values) {
			if (status.m_loadingOperation != null && status.m_loadingOperation.isDone == false) {
				return true;
			}
		}
		return false;
	}

	public static bool isSceneLoaded(string sceneName) {
		if (ms_scenesStatus.ContainsKey(sceneName) == true) {
			if (ms_scenesStatus[sceneName].m_loadingOperation == null ||
			    ms_scenesStatus[sceneName].m_loadingOperation.isDone == true) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// If no active object bears the current scene's name, reloads it at the stored spawn index;
	/// otherwise re-runs enterScene to refresh its neighbours.
	/// </summary>
	public static void respawn() {
		GameObject go = GameObject.Find(ms_currentSceneName);
		if (go == null) {
			load(ms_currentSceneName, ms_spawnIndex);
		}
		else {
			SceneManager manager = go.GetComponent<SceneManager>();
			manager.enterScene();
		}
	}

	public static GameObject	getCurrentScene() {
		// Throws KeyNotFoundException if the current name is not tracked.
		return ms_scenesStatus[ms_currentSceneName].m_root;
	}

	/// <summary>
	/// Unknown names and scenes still loading are left untouched.
	/// </summary>
	public static void unloadScene(string sceneName) {
		if (ms_scenesStatus.ContainsKey(sceneName) == true) {
			if (ms_scenesStatus[sceneName].m_loadingOperation == null ||
			    ms_scenesStatus[sceneName].m_loadingOperation.isDone == true) {
				Destroy(ms_scenesStatus[sceneName].m_root);
				ms_scenesStatus.Remove(sceneName);
			}
		}
	}

	/// <summary>
	/// Opened directly: adds the "loader" scene and registers itself as current at spawn 0.
	/// </summary>
	private void Awake() {
		if (TicTacManager.getInstance() == null) {
			Application.LoadLevelAdditive("loader");
			SceneStatus rootStatus = new SceneStatus();
			ms_scenesStatus.Add(gameObject.name, rootStatus);
			ms_currentSceneName = gameObject.name;
			ms_spawnIndex = 0;
			ms_spawnPosition = m_spawns[0].m_position.transform.position;
		}
	}
	
	// Use this for initialization
	private void Start () {

		// The indexer throws unless load, Awake or loadConnectedScenes added an entry under this
		// object's name, so the root must be named like its scene.
		ms_scenesStatus[gameObject.name].m_root = gameObject;
		if (ms_currentSceneName == gameObject.name) {
			enterScene();
			ms_spawnPosition = m_spawns[ms_spawnIndex].m_position.transform.position;
			if (m_spawns[ms_spawnIndex].m_warp == null) {
				// Shifts the camera by the same delta to keep its offset: TicTac at (0,0,0), spawn
				// at (5,2,0), camera at (0,0,-10) moves to (5,2,-10).
				Vector3 diff = ms_spawnPosition - TicTacManager.getInstance().transform.position;
				TicTacManager.getInstance().teleportTo(ms_spawnPosition);
				CameraManager.getInstance().teleportTo(CameraManager.getInstance().transform.position + diff);
				m_sendSpawnMessage = true;
			}
			else {
				TicTacManager.getInstance().teleportTo(m_spawns[ms_spawnIndex].m_warp.transform.position);
				CameraManager.getInstance().teleportTo(m_spawns[ms_spawnIndex].m_warp.transform.position);
				m_spawns[ms_spawnIndex].m_warp.GetComponent<Warp>().prepareExit();
			}
		}
		else {
			// Moves the whole scene so its connection transform lands on the found anchor; only
			// the first match in list order is used.
			foreach (ConnectedScene connectedScene in m_connectedScenes) {
				GameObject connection = GameObject.Find(connectedScene.m_connectTo);
				if (connection != null) {
					transform.position += connection.transform.position - connectedScene.m_connection.position;
					break;
				}
			}
		}

		foreach (ConnectedScene connectedScene in m_connectedScenes) {
			connectedScene.m_trigger.GetComponent<Trigger>().registerForMessage(MessageType.triggerEnter, enterScene);
		}

		for (int i = 0 ; i < m_spawns.Count ; i++) {
			// temp gives each closure its own index, and the list keeps the delegate instances so
			// OnDestroy can unregister exactly them.
			int temp = i;
			m_spawnCallbacks.Add(() => {
				ms_currentSceneName = gameObject.name;
				ms_spawnIndex = temp;
				ms_spawnPosition = m_spawns[temp].m_position.transform.position;
			});
			m_spawns[temp].m_trigger.GetComponent<Trigger>().registerForMessage(MessageType.triggerEnter, m_spawnCallbacks[temp]);
		}
	}
	
	/// <summary>
	/// Triggers comparing equal to null are skipped.
	/// </summary>
	private void OnDestroy() {
		foreach (ConnectedScene connectedScene in m_connectedScenes) {
			GameObject trigger = connectedScene.m_trigger;
			if (trigger != null) {
				trigger.GetComponent<Trigger>().unregisterForMessage(MessageType.triggerEnter, enterScene);
			}
		}
		for (int i = 0 ; i < m_spawnCallbacks.Count ; i++) {
			// m_spawns and m_spawnCallbacks share indices because Start filled them in the same
			// order.
			GameObject trigger = m_spawns[i].m_trigger;
			if (trigger != null) {
				trigger.GetComponent<Trigger>().unregisterForMessage(MessageType.triggerEnter, m_spawnCallbacks[i]);
			}
		}
	}

	// Update is called once per frame
	private void Update () {
		// sceneSpawn is sent from the first Update after Start, not from Start itself.
		if (m_sendSpawnMessage == true) {
			sendMessage(MessageType.sceneSpawn);
			m_sendSpawnMessage = false;
		}
	}
	
	private void enterScene() {
		LogManager.getInstance().log("log.txt", "Loading > " + gameObject.name, true);
		clearNotConnectedScenes();
		loadConnectedScenes();
	}

	private void loadConnectedScenes() {
		foreach (ConnectedScene connectedScene in m_connectedScenes) {
			// Skips "noload" and any name already tracked, including scenes still loading.
			if (connectedScene.m_name != "noload" && ms_scenesStatus.ContainsKey(connectedScene.m_name) == false) {
				SceneStatus status = new SceneStatus();
				status.m_loadingOperation = Application.LoadLevelAdditiveAsync(connectedScene.m_name);
				ms_scenesStatus.Add(connectedScene.m_name, status);
			}
		}
	}
	
	/// <summary>
	/// Keeps this scene, "noload" and every connected scene; other scenes are destroyed only once
	/// finished loading.
	/// </summary>
	private void clearNotConnectedScenes() {
		List<string> keeps = new List<string>();
		keeps.Add(gameObject.name);
		keeps.Add("noload");
		foreach (ConnectedScene connectedScene in m_connectedScenes) {
			keeps.Add(connectedScene.m_name);
		}
		List<string> toDelete = new List<string>();
		foreach (string sceneName in  ms_scenesStatus.Keys) {
			if (keeps.Contains(sceneName) == false) {
				if (ms_scenesStatus[sceneName].m_loadingOperation == null ||
				    ms_scenesStatus[sceneName].m_loadingOperation.isDone == true) {
					toDelete.Add(sceneName);
				}
			}
		}
		// Removal happens in a second pass because changing the dictionary while enumerating its
		// Keys throws.
		foreach (string sceneName in  toDelete) {
			Destroy(ms_scenesStatus[sceneName].m_root);
			ms_scenesStatus.Remove(sceneName);
		}
	}

	public GameObject getSpawnPoint(int i) {
		return m_spawns[i].m_position;
	}

}
