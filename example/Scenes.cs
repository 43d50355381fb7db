using System.Collections.Generic;
using UnityEngine;

// The host's part of the scenes: the engine scenes are not written, so the objects they would hold are built
// here in code and wired as the game wires them. Textures, sounds and materials are blank placeholders.
public static class Scenes
{
	public const string Level = "level_01_scene_01";

	private static bool ms_configAndSavesInGameDirectory;

	// The tests keep the game's files in their folder, as the designer's GameManager setting does.
	public static void Register(bool configAndSavesInGameDirectory = false)
	{
		ms_configAndSavesInGameDirectory = configAndSavesInGameDirectory;
		Host.RegisterScene("loader", BuildLoader);
		Host.RegisterScene(Level, BuildLevel);
	}

	// The scene's objects are filled in while inactive, then all woken at once, as a loaded scene is.
	private static GameObject Create(string name, List<GameObject> scene)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.SetActive(false);
		scene.Add(gameObject);
		return gameObject;
	}

	private static void Activate(List<GameObject> scene)
	{
		foreach (GameObject gameObject in scene)
		{
			gameObject.SetActive(true);
		}
	}

	public static void BuildLoader()
	{
		List<GameObject> scene = new List<GameObject>();

		BuildTicTac(Create("TicTac", scene));

		GameObject rig = Create("CameraRig", scene);
		CameraManager cameraManager = rig.AddComponent<CameraManager>();
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.transform.parent = rig.transform;
		mainCamera.AddComponent<Camera>();
		cameraManager.m_mainCamera = mainCamera;

		SoundManager soundManager = Create("SoundManager", scene).AddComponent<SoundManager>();
		SoundManager.MusicTrack track = new SoundManager.MusicTrack();
		track.m_audioClip = new AudioClip(120f);
		soundManager.m_musics.Add(track);

		WavesManager wavesManager = Create("WavesManager", scene).AddComponent<WavesManager>();
		wavesManager.m_wavePrefab = Host.Prefab("SoundWave");
		wavesManager.m_wavePrefab.AddComponent<SoundWave>();
		wavesManager.m_wavePrefab.AddComponent<Renderer>();

		Create("FXManager", scene).AddComponent<FXManager>();

		// Last, so that its Start, which loads the game, finds the others started.
		GameObject game = Create("GameManager", scene);
		game.AddComponent<GameManager>().m_scenes = new string[] { Level };
		game.GetComponent<GameManager>().m_allowDebugKey = true;
		game.GetComponent<GameManager>().m_configAndSaveInTheGameDirectory = ms_configAndSavesInGameDirectory;
		game.AddComponent<InputUI>();
		game.AddComponent<Menu>();
		game.AddComponent<DebugScreenshot>();
		game.AddComponent<BorderlessWindow>();
		game.AddComponent<DebugTimelapse>();

		Activate(scene);
	}

	private static void BuildTicTac(GameObject ticTac)
	{
		ticTac.AddComponent<Renderer>();
		CharacterController controller = ticTac.AddComponent<CharacterController>();
		controller.height = 0.9f;
		controller.radius = 0.2f;
		// His volume stays within the controller, so that it does not touch what he stands on.
		ticTac.AddComponent<VolumeBounds>().m_bounds = new Bounds(Vector3.zero, new Vector3(0.4f, 0.85f, 1f));
		ticTac.AddComponent<TicTacManager>();
		ticTac.AddComponent<TicTacMovements>();
		ticTac.AddComponent<TicTacAnimation>();

		SpriteAnimation spriteAnimation = ticTac.AddComponent<SpriteAnimation>();
		spriteAnimation.m_animations = new FlipBook[] {
			Animation("idle", 4, 1f, true), Animation("run", 8, 0.6f, true), Animation("jump", 4, 0.4f, false),
			Animation("fall", 4, 0.4f, true), Animation("throw", 4, 0.3f, false), Animation("runningThrow", 4, 0.3f, false),
			Animation("climbThrowRight", 4, 0.3f, false), Animation("climbThrowLeft", 4, 0.3f, false),
			Animation("ledgeThrow", 4, 0.3f, false), Animation("slide", 4, 0.4f, true), Animation("slideThrow", 4, 0.3f, false),
			Animation("sit", 4, 0.5f, false), Animation("sleep", 4, 2f, true), Animation("standUp", 4, 0.5f, false),
			Animation("climb", 4, 0.6f, true), Animation("climbSide", 4, 0.6f, true), Animation("grabOnLedge", 2, 0.3f, false),
			Animation("die", 8, 1f, false), Animation("pickup", 4, 0.5f, false) };

		TicTacSound sound = ticTac.AddComponent<TicTacSound>();
		sound.m_ticSound = SoundPrefab("tic", false);
		sound.m_tacSound = SoundPrefab("tac", false);
		sound.m_climbInIvySound = SoundPrefab("climbInIvy", false);
		sound.m_footStepSound = SoundPrefab("footStep", true);
		sound.m_waterFootStepSound = SoundPrefab("waterFootStep", true);
		sound.m_footStepDust.prefab = FXPrefab("footStepDust");
		sound.m_jumpDust.prefab = FXPrefab("jumpDust");

		TicTacThrow throwComponent = ticTac.AddComponent<TicTacThrow>();
		throwComponent.m_rockPrefab = RockPrefab();
		throwComponent.m_rockGhostPrefab = Host.Prefab("RockGhost");
		throwComponent.m_rockGhostPrefab.AddComponent<Renderer>();
		throwComponent.m_throwForceCurve.AddKey(0f, 0.25f);
		throwComponent.m_throwForceCurve.AddKey(1f, 1f);

		TicTacEmitter emitter = ticTac.AddComponent<TicTacEmitter>();
		emitter.m_emitterPrefab = Host.Prefab("Emitter");
		emitter.m_emitterPrefab.AddComponent<WaveEmitter>().m_interval = 0.5f;
		emitter.m_emitterFragmentPrefab = Host.Prefab("EmitterFragment");
		emitter.m_emitterFragmentPrefab.AddComponent<Renderer>();
		Follow follow = emitter.m_emitterFragmentPrefab.AddComponent<Follow>();
		follow.m_autoStart = true;
		follow.m_followX = true;
		follow.m_followY = true;
		follow.m_smoothFolowDuration = 0.1f;
		emitter.m_emitterFragmentHUDPrefab = Host.Prefab("EmitterFragmentHUD");
		emitter.m_emitterFragmentHUDPrefab.AddComponent<Renderer>();
	}

	public static FlipBook Animation(string name, int frames, float duration, bool loops)
	{
		FlipBook flipBook = new FlipBook();
		flipBook.m_name = name;
		flipBook.m_diffuse = new Texture2D(64 * frames, 64);
		flipBook.m_columnCount = frames;
		flipBook.m_frameCount = frames;
		flipBook.m_duration = duration;
		flipBook.m_loops = loops;
		return flipBook;
	}

	// A one-shot sound plays when created and goes away after playing; the others play when asked.
	public static GameObject SoundPrefab(string name, bool oneShot)
	{
		GameObject prefab = Host.Prefab(name);
		AudioSource audio = prefab.AddComponent<AudioSource>();
		audio.clip = new AudioClip(0.25f);
		audio.playOnAwake = oneShot;
		prefab.AddComponent<Sound>().m_destroyAfterPlaying = oneShot;
		return prefab;
	}

	public static GameObject FXPrefab(string name)
	{
		GameObject prefab = Host.Prefab(name);
		prefab.AddComponent<Renderer>();
		prefab.AddComponent<ParticleSystem>();
		return prefab;
	}

	public static GameObject RockPrefab()
	{
		// Rocks are not ground to TicTac's raycasts.
		GameObject prefab = Host.Prefab("Rock");
		prefab.tag = "rocks";
		prefab.layer = 2;
		prefab.AddComponent<Renderer>();
		prefab.AddComponent<SphereCollider>().radius = 0.05f;
		prefab.AddComponent<Rigidbody>();
		Rock rock = prefab.AddComponent<Rock>();
		rock.m_sound = SoundPrefab("rockImpact", true);
		rock.m_soundInIvy = SoundPrefab("rockInIvy", true);
		rock.m_ceilingHitFX.prefab = FXPrefab("ceilingDust");
		return prefab;
	}

	// The first level: a floor with a pit on the right, deep enough to die of the fall, and the spawn.
	public static void BuildLevel()
	{
		GameObject root = LevelRoot(Level, new Vector3(0f, 0.46f, 0f));
		Solid("Floor", root, new Vector3(-5f, -0.5f, 0f), new Vector3(30f, 1f, 1f));
		Solid("PitFloor", root, new Vector3(25f, -8.5f, 0f), new Vector3(30f, 1f, 1f));
		Solid("LeftWall", root, new Vector3(-20.5f, 5f, 0f), new Vector3(1f, 12f, 1f));
		root.SetActive(true);
	}

	// A level's root, named after its scene, inactive until its builder has added the rest: the scene manager,
	// a spawn point and trigger per position, and the timer that hands the controls over once TicTac has
	// spawned, as the game's levels do.
	public static GameObject LevelRoot(string name, params Vector3[] spawns)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		SceneManager sceneManager = root.AddComponent<SceneManager>();

		for (int i = 0; i < spawns.Length; i++)
		{
			SceneManager.Spawn spawn = new SceneManager.Spawn();
			spawn.m_position = Child("Spawn" + i, root, spawns[i]);
			spawn.m_trigger = Child("SpawnTrigger" + i, root, spawns[i]);
			spawn.m_trigger.AddComponent<BoxCollider>().isTrigger = true;
			spawn.m_trigger.AddComponent<Trigger>();
			sceneManager.m_spawns.Add(spawn);
		}

		Timer timer = Child("SpawnTimer", root, Vector3.zero).AddComponent<Timer>();
		timer.m_isActive = false;
		timer.m_duration = 0.1f;
		timer.m_messagesToSend.AddRange(new MessageType[] { MessageType.unlockInputs, MessageType.enableWaveManager, MessageType.allowClockTics, MessageType.freeCameraSize });
		Message sceneSpawn = new Message();
		sceneSpawn.m_sender = root;
		sceneSpawn.m_message = MessageType.sceneSpawn;
		timer.m_activateMessages.Add(sceneSpawn);
		return root;
	}

	public static GameObject Child(string name, GameObject parent, Vector3 position)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.position = position;
		return child;
	}

	public static GameObject Solid(string name, GameObject parent, Vector3 position, Vector3 size)
	{
		GameObject solid = Child(name, parent, position);
		solid.AddComponent<BoxCollider>().size = size;
		solid.tag = "solidGround";
		return solid;
	}
}
