using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Scene streaming: levels made of scenes loaded around TicTac, aligned to each other, dropped behind him.
public class StreamingTests : GameTest
{
	/// <summary>
	/// The floor is centred half a unit down, so its top is at y = 0 and spawns at y = 0.46 stand
	/// on it.
	/// </summary>
	private static readonly Vector3 ms_floorSize = new Vector3(10f, 1f, 1f);

	// A scene as the engine would load it: its root named after it, a floor from the given west end and ten
	// units east, with a connection point at each end named after the scene ("<name>_west", "<name>_east").
	private static SceneManager Room(string name, Vector3 west, params Vector3[] spawns)
	{
		GameObject root = Scenes.LevelRoot(name, spawns);
		Scenes.Solid(name + "_floor", root, west + new Vector3(5f, -0.5f, 0f), ms_floorSize);
		Scenes.Child(name + "_west", root, west);
		Scenes.Child(name + "_east", root, west + new Vector3(10f, 0f, 0f));
		return root.GetComponent<SceneManager>();
	}

	/// <summary>
	/// A box trigger of the given size around the position, which TicTac sets off by entering it.
	/// </summary>
	private static GameObject TicTacTrigger(string name, GameObject parent, Vector3 position, Vector3 size)
	{
		GameObject trigger = Scenes.Child(name, parent, position);
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return trigger;
	}

	// The neighbour loads when TicTac enters the scene through the trigger at the given point, and the scene,
	// when it is the one loaded second, puts its own connection point on the neighbour's.
	private static void Connect(SceneManager scene, string neighbour, string connectTo, string connection, Vector3 triggerPosition)
	{
		SceneManager.ConnectedScene connected = new SceneManager.ConnectedScene();
		connected.m_name = neighbour;
		connected.m_connectTo = connectTo;
		// The scene's own point, found by name; m_connectTo names the neighbour's point.
		connected.m_connection = Find(scene, connection);
		connected.m_trigger = TicTacTrigger(scene.name + "_to_" + neighbour, scene.gameObject, triggerPosition, new Vector3(1f, 2f, 1f));
		connected.m_trigger.AddComponent<Trigger>();
		scene.m_connectedScenes.Add(connected);
	}

	private static Transform Find(SceneManager scene, string name)
	{
		foreach (Transform child in scene.GetComponentsInChildren<Transform>())
		{
			if (child.name == name)
			{
				return child;
			}
		}
		// Null when no transform has that name, which leaves the connection unset.
		return null;
	}

	private static void Near(Vector3 expected, Vector3 actual)
	{
		// Positions match within 0.1 units; the message shows both.
		Assert.True((expected - actual).magnitude < 0.1f, expected + " != " + actual);
	}

	private static void Walk(Vector3 position)
	{
		// TicTac is moved straight there, so only the triggers around that point are entered; one
		// frame runs for them to react.
		TicTac.teleportTo(position);
		Host.RunFrames(1);
	}

	[Fact]
	public void EnteringAConnectedSceneLoadsItsNeighboursAlignedAndDropsTheOthers()
	{
		// A (the first level) -> B -> C; B and C are authored far away and aligned on loading
		Host.RegisterScene("room_b", () =>
		{
			SceneManager b = Room("room_b", new Vector3(50f, 20f, 0f), new Vector3(55f, 20.46f, 0f));
			Connect(b, Scenes.Level, Scenes.Level + "_east", "room_b_west", new Vector3(51f, 20.5f, 0f));
			Connect(b, "room_c", "room_c_west", "room_b_east", new Vector3(59f, 20.5f, 0f));
			b.gameObject.SetActive(true);
		});
		Host.RegisterScene("room_c", () =>
		{
			SceneManager c = Room("room_c", new Vector3(-30f, 5f, 0f), new Vector3(-25f, 5.46f, 0f));
			Connect(c, "room_b", "room_b_east", "room_c_west", new Vector3(-29f, 5.5f, 0f));
			c.gameObject.SetActive(true);
		});
		BootGame(() =>
		{
			SceneManager a = Room(Scenes.Level, new Vector3(-5f, 0f, 0f), new Vector3(0f, 0.46f, 0f));
			Connect(a, "room_b", "room_b_west", Scenes.Level + "_east", new Vector3(-3f, 0.5f, 0f));
			a.gameObject.SetActive(true);
		});

		// the game starts in A: B is asked for, built the next frame and aligned to A's east end
		Assert.True(SceneManager.isSceneLoaded("room_b"));
		// B is moved by (-45, -20, 0): its west end (50, 20) lands on A's east end (5, 0). Its
		// east end comes to (15, 0), its spawn to (10, 0.46) and its trigger toward C to (14,
		// 0.5).
		Assert.Equal(new Vector3(5f, 0f, 0f), GameObject.Find("room_b_west").transform.position);
		Assert.Null(GameObject.Find("room_c"));

		// entering B asks for C, which comes the next frame, aligned to B's east end
		Walk(new Vector3(14f, 0.46f, 0f));
		Assert.True(SceneManager.isLoading());
		Assert.False(SceneManager.isSceneLoaded("room_c"));
		Assert.Null(GameObject.Find("room_c"));
		Host.RunFrames(1);
		Assert.True(SceneManager.isSceneLoaded("room_c"));
		// C is moved by (45, -5, 0): its west end (-30, 5) lands on B's east end (15, 0); its
		// trigger toward B comes to (16, 0.5).
		Assert.Equal(new Vector3(15f, 0f, 0f), GameObject.Find("room_c_west").transform.position);
		Assert.NotNull(GameObject.Find(Scenes.Level));

		// B's spawn makes B the current scene; TicTac stands on B's aligned floor
		Walk(new Vector3(10f, 0.46f, 0f));
		Host.RunFrames(30);
		Assert.Equal("room_b", SceneManager.ms_currentSceneName);
		Assert.Equal(0, SceneManager.ms_spawnIndex);
		Assert.Equal(new Vector3(10f, 0.46f, 0f), SceneManager.ms_spawnPosition);
		Assert.InRange(TicTac.transform.position.y, 0.4f, 0.5f);

		// entering C drops A, which C does not touch, and keeps B
		Walk(new Vector3(16f, 0.46f, 0f));
		Host.RunFrames(1);
		Assert.Null(GameObject.Find(Scenes.Level));
		Assert.False(SceneManager.ms_scenesStatus.ContainsKey(Scenes.Level));
		Assert.NotNull(GameObject.Find("room_b"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ALoadLevelTriggerLoadsALevelWhoseWarpSpawnHandsTheControlsOverOnceTicTacIsOut()
	{
		Host.RegisterScene("warp_level", () =>
		{
			// Spawn 0 at x 0 and spawn 1 at x 32; a level loaded by the trigger keeps its authored
			// coordinates, with the floor from 30 to 40.
			SceneManager level = Room("warp_level", new Vector3(30f, 0f, 0f), new Vector3(0f, 0.46f, 0f), new Vector3(32f, 0.46f, 0f));
			level.m_spawns[1].m_warp = Scenes.Child("Warp", level.gameObject, new Vector3(36f, 0.46f, 0f));
			level.m_spawns[1].m_warp.AddComponent<Warp>();
			// the level's spawn timer also listens to the warp, which lets TicTac out
			Message warpExit = new Message();
			warpExit.m_sender = level.m_spawns[1].m_warp;
			warpExit.m_message = MessageType.sceneSpawn;
			level.GetComponentInChildren<Timer>().m_activateMessages.Add(warpExit);
			level.gameObject.SetActive(true);
		});
		BootGame();
		// The door stands at x 3, on TicTac's way east from the spawn at 0 while D is held.
		LoadLevelTrigger door = TriggerBox("LevelExit", new Vector3(3f, 0.5f, 0f), new Vector3(1f, 2f, 1f)).AddComponent<LoadLevelTrigger>();
		door.m_levelName = "warp_level";
		door.m_spawnIndex = 1;
		door.m_message = MessageType.triggerEnter;
		door.m_loadMessage.m_noSenderListenToGlobalMessage = false;

		Host.Press(KeyCode.D);
		Assert.True(RunUntil(() => GameObject.Find("warp_level") != null, 120));
		Assert.Null(GameObject.Find(Scenes.Level));
		Assert.Equal("warp_level", SceneManager.ms_currentSceneName);
		// The spawn position is spawn 1's point at 32, while TicTac and the camera start at the
		// warp at 36.
		Assert.Equal(new Vector3(32f, 0.46f, 0f), SceneManager.ms_spawnPosition);
		Vector3 warp = new Vector3(36f, 0.46f, 0f);
		Near(warp, TicTac.transform.position);
		Near(warp, CameraManager.getInstance().transform.position);
		Assert.InRange(CameraManager.getInstance().getCameraObject().GetComponent<Camera>().orthographicSize, 7f, 8f);

		// the controls stay locked until the warp has let TicTac out and the level's spawn timer has run
		Host.RunFrames(3);
		// D is held all along, yet three frames later TicTac has not left the warp.
		Assert.True(TicTac.transform.position.x < 36.1f);
		Assert.True(RunUntil(() => TicTac.transform.position.x > 36.5f, 60));
		Host.Release(KeyCode.D);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ALoadPieceLoadsALevelAndUnloadSceneDropsItsAnnexOnItsMessage()
	{
		Host.RegisterScene("two_rooms", () =>
		{
			SceneManager rooms = Room("two_rooms", new Vector3(-5f, 0f, 0f), new Vector3(-2f, 0.46f, 0f));
			Connect(rooms, "annex", "annex_west", "two_rooms_east", new Vector3(4f, 0.5f, 0f));
			Timer close = Scenes.Child("CloseAnnex", rooms.gameObject, Vector3.zero).AddComponent<Timer>();
			close.m_duration = 1f;
			close.m_messagesToSend.Add(MessageType.timerEnded);
			UnloadScene unload = Scenes.Child("UnloadAnnex", rooms.gameObject, Vector3.zero).AddComponent<UnloadScene>();
			unload.m_sceneName = "annex";
			unload.m_unloadMessage.m_sender = close.gameObject;
			unload.m_unloadMessage.m_message = MessageType.timerEnded;
			rooms.gameObject.SetActive(true);
		});
		Host.RegisterScene("annex", () =>
		{
			SceneManager annex = Room("annex", new Vector3(100f, 0f, 0f), new Vector3(105f, 0.46f, 0f));
			Connect(annex, "two_rooms", "two_rooms_east", "annex_west", new Vector3(101f, 0.5f, 0f));
			annex.gameObject.SetActive(true);
		});
		BootGame();
		// The Load piece acts on its first frame: the first level goes and TicTac stands at the
		// new spawn at x = -2.
		Load load = Piece("Load", Vector3.zero).AddComponent<Load>();
		load.m_sceneName = "two_rooms";
		Host.RunFrames(1);
		Assert.Null(GameObject.Find(Scenes.Level));
		Assert.Equal("two_rooms", SceneManager.ms_currentSceneName);
		Assert.Equal(-2f, TicTac.transform.position.x, 3);
		// The annex comes a frame later, its west end moved from (100, 0) onto two_rooms' east end
		// (5, 0).
		Host.RunFrames(1);
		Assert.Equal(new Vector3(5f, 0f, 0f), GameObject.Find("annex_west").transform.position);

		// The close timer runs one second; after 50 frames the annex is still there, and it must
		// be gone within 20 more.
		Host.RunFrames(50);
		Assert.NotNull(GameObject.Find("annex"));
		Assert.True(RunUntil(() => GameObject.Find("annex") == null, 20));
		Assert.False(SceneManager.ms_scenesStatus.ContainsKey("annex"));
		Assert.NotNull(GameObject.Find("two_rooms"));
		Assert.Empty(Host.Exceptions);
	}

	// A scene for the older streamer: a ten-unit floor from its west end, a SceneLoader on a trigger over it, a
	// spawn point in the middle taken when TicTac enters it, and per neighbour an exit trigger near the end
	// that leads there (west first, then east).
	private static void LegacyScene(string name, Vector3 west, string westScene, string eastScene)
	{
		GameObject root = new GameObject(name);
		// The root stays inactive while it is built, so Unity wakes its components only once every
		// field is set.
		root.SetActive(false);
		Scenes.Solid(name + "_floor", root, west + new Vector3(5f, -0.5f, 0f), ms_floorSize);
		// The area trigger spans the whole floor, x from west to west + 10 and four units high.
		SceneLoader loader = TicTacTrigger(name + "_area", root, west + new Vector3(5f, 1f, 0f), new Vector3(10f, 4f, 1f)).AddComponent<SceneLoader>();
		loader.m_sceneRoot = root;
		loader.m_spawnTimer = Scenes.Child(name + "_spawnTimer", root, west);
		// The spawn timer stays off until TicTac takes the spawn point.
		loader.m_spawnTimer.AddComponent<Timer>().m_isActive = false;
		SceneLoader.SpawnPoint spawn = new SceneLoader.SpawnPoint();
		spawn.m_spawnPoint = TicTacTrigger(name + "_spawn", root, west + new Vector3(5f, 0.46f, 0f), Vector3.one);
		spawn.m_messages = new List<Message> { Listen(spawn.m_spawnPoint.AddComponent<Trigger>().gameObject, MessageType.triggerEnter) };
		loader.m_spawnPoints.Add(spawn);
		string[] neighbours = { westScene, eastScene };
		string[] ends = { "_west", "_east" };
		for (int i = 0; i < 2; i++)
		{
			if (neighbours[i] != null)
			{
				SceneLoader.SceneExit exit = new SceneLoader.SceneExit();
				exit.m_sceneName = neighbours[i];
				// West exit (i = 0): point at the west end, trigger at west + 1, joined to the
				// neighbour's "_east". East exit (i = 1): point at west + 10, trigger at west + 9,
				// joined to "_west".
				exit.m_connectionPoint = Scenes.Child(name + ends[i], root, west + new Vector3(10f * i, 0f, 0f));
				exit.m_connectTo = neighbours[i] + ends[1 - i];
				GameObject exitTrigger = TicTacTrigger(name + "_exitTo_" + neighbours[i], root, west + new Vector3(1f + 8f * i, 0.5f, 0f), Vector3.one);
				exit.m_exitMessage = Listen(exitTrigger.AddComponent<Trigger>().gameObject, MessageType.triggerEnter);
				loader.m_exitScenes.Add(exit);
			}
		}
		root.SetActive(true);
	}

	[Fact]
	public void TheLegacySceneLoaderSpawnsLoadsNeighboursDeactivatedAlignsThemAndDropsThemBehindTheExit()
	{
		// old_a -> old_b -> old_c, above the first level; B and C are authored far away
		Host.RegisterScene("old_a", () => LegacyScene("old_a", new Vector3(-5f, 30f, 0f), null, "old_b"));
		Host.RegisterScene("old_b", () => LegacyScene("old_b", new Vector3(200f, 0f, 0f), "old_a", "old_c"));
		Host.RegisterScene("old_c", () => LegacyScene("old_c", new Vector3(-200f, 0f, 0f), "old_b", null));
		BootGame();

		// old_a is loaded over the running first level; its spawn at (0, 30.46) takes TicTac and
		// the camera.
		SceneLoader.loadScene("old_a");
		Host.RunFrames(1);
		GameObject a = GameObject.Find("old_a");
		Assert.Same(a, SceneLoader.getCurrentScene());
		Near(new Vector3(0f, 30.46f, 0f), TicTac.transform.position);
		Near(new Vector3(0f, 30.46f, 0f), CameraManager.getInstance().transform.position);
		Assert.Equal("old_a_spawn", SceneLoader.getCurrentSpawnPoint().name);
		Assert.True(GameObject.Find("old_a_spawnTimer").GetComponent<Timer>().m_isActive);
		Assert.True(SceneLoader.isLoading());
		Assert.Null(GameObject.Find("old_b"));

		// B comes deactivated, and A, whose exit leads there, wakes it and puts its west end on A's east end
		Host.RunFrames(1);
		// B is moved by (-195, 30, 0): its west end (200, 0) lands on A's east end (5, 30). Its
		// spawn comes to (10, 30.46) and its exit toward C to (14, 30.5).
		Assert.Equal(new Vector3(5f, 30f, 0f), GameObject.Find("old_b_west").transform.position);
		Assert.False(GameObject.Find("old_b_spawnTimer").GetComponent<Timer>().m_isActive);
		Assert.Contains("Loading > old_a", GameFile("log.txt"));
		// The autosave still names the first level, not old_a.
		Assert.Contains("level=" + Scenes.Level, GameFile("saves/autosave.sav"));

		// in B, its spawn point, then its exit toward C: C is loaded and aligned to B's east end
		Walk(new Vector3(7f, 30.46f, 0f));
		Walk(new Vector3(10f, 30.46f, 0f));
		Assert.Equal("old_b_spawn", SceneLoader.getCurrentSpawnPoint().name);
		Walk(new Vector3(14f, 30.46f, 0f));
		Assert.Same(GameObject.Find("old_b"), SceneLoader.getCurrentScene());
		Host.RunFrames(2);
		// C's west end (-200, 0) is moved onto B's east end (15, 30).
		Assert.Equal(new Vector3(15f, 30f, 0f), GameObject.Find("old_c_west").transform.position);
		// Unity's == treats a destroyed object as null, so this checks that A is still alive while
		// the reference is kept.
		Assert.True(a != null);

		// leaving B for C drops the scenes B leads to, but C
		Walk(new Vector3(17f, 30.46f, 0f));
		Host.RunFrames(1);
		Assert.True(a == null);
		Assert.NotNull(GameObject.Find("old_b"));
		Assert.NotNull(GameObject.Find("old_c"));
		Assert.Empty(Host.Exceptions);
	}
}
