using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Level pieces that engine scenes would hold: emitters and wave props, music and sounds, root doors, stomp blocks,
// growing walls and line doors, placed in the running game and wired as the levels wire them.
public partial class LevelPieceTests : GameTest
{
	// An emitter's waves, on its interval and on its fire message, at its offset; a prop switching its
	// animation while waves touch it; a hint wave looping its age.
	[Fact]
	public void AnEmitterSendsWavesThatSwitchAPropAndAHintWaveLoops()
	{
		BootGame();
		WaveEmitter emitter = Piece("Emitter", new Vector3(-6f, 3f, 0f)).AddComponent<WaveEmitter>();
		emitter.m_waveOffset = new Vector2(1f, 0.5f);
		emitter.m_interval = 0.5f;
		emitter.m_duration = 1.2f;
		emitter.m_fireWaveMessages.Add(Listen(null, MessageType.timerEnded));
		GameObject prop = Piece("Flower", new Vector3(-5f, 3.5f, 0f));
		SpriteAnimation propAnimation = Animated(prop, "off", "on");
		PlayAnimationOnSound onSound = prop.AddComponent<PlayAnimationOnSound>();
		onSound.m_onAnimationName = "on";
		onSound.m_offAnimationName = "off";
		onSound.m_minimumAgeToChangeAnimation = 0.1f;
		HashSet<GameObject> waves = new HashSet<GameObject>();
		Vector3 at = new Vector3(-5f, 3.5f, -1f);

		Host.RunFrames(1);
		MessageSender.broadcastMessage(MessageType.timerEnded);
		// The emitter sits at (-6, 3) with offset (1, 0.5), so its waves appear at (-5, 3.5). One
		// interval wave and the wave fired by the message give two.
		Assert.Equal(2, WavesAt(at, waves));
		Host.RunFrames(9);
		// The prop switches to "on" only once a wave touching it is at least 0.1 s old.
		Assert.Equal("on", propAnimation.getCurrentAnimationName());
		Host.RunFrames(10);
		Assert.Equal("off", propAnimation.getCurrentAnimationName());
		for (int i = 0; i < 80; i++)
		{
			Host.RunFrames(1);
			WavesAt(at, waves);
		}
		// The emitter removes itself once its 1.2 s duration is over. About 1.7 s have passed
		// since the start.
		Assert.True(emitter == null);
		// The set keeps every wave it has seen, so four counts the interval waves and the fired
		// one together.
		Assert.Equal(4, waves.Count);
		MessageSender.broadcastMessage(MessageType.timerEnded);
		// With the emitter gone, the fire message adds no wave and the count stays at four.
		Assert.Equal(4, WavesAt(at, waves));

		GameObject hint = Piece("Hint", new Vector3(-3f, 2f, 0f));
		hint.AddComponent<Renderer>();
		hint.AddComponent<HintWave>().m_delay = 0.5f;
		Host.RunFrames(30);
		Material material = hint.renderer.material;
		// The life lasts 1 s and is followed by the 0.5 s delay. At 30 frames, or 0.5 s, the age
		// is 0.5.
		Assert.Equal(1f, material.GetFloat("_lifeDuration"));
		Assert.Equal(0.5f, material.GetFloat("_currentAge"), 2);
		Host.RunFrames(45);
		// At 1.25 s the life has ended and the age holds at 0 through the delay.
		Assert.Equal(0f, material.GetFloat("_currentAge"));
		Host.RunFrames(30);
		// At 1.75 s the next loop is about 0.25 s old (1.75 - 1 - 0.5).
		Assert.InRange(material.GetFloat("_currentAge"), 0.2f, 0.25f);
	}

	// The music tracks play on the camera, fading in over 10 s; a music trigger fades them out when TicTac
	// enters and in when he leaves; volumes follow the configuration.
	[Fact]
	public void MusicFadesInAndAMusicTriggerFadesItOutAndIn()
	{
		BootGame();
		SoundManager.MusicTrack music = SoundManager.getInstance().m_musics[0];
		AudioSource track = GameObject.Find("Main Camera").GetComponent<AudioSource>();
		Assert.Same(music.m_audioClip, track.clip);
		Assert.True(track.isPlaying && track.loop);
		// This is the global volume before the configuration sets it to 0.8.
		Assert.Equal(0.5f, AudioListener.volume);
		GameData.getInstance().set("config.cfg", "game", "globalVolume", 0.8f);
		GameData.getInstance().set("config.cfg", "game", "musicVolume", 1f);
		// five seconds after the start, halfway
		Host.RunFrames(300 - 20);
		Assert.Equal(0.8f, AudioListener.volume);
		// The track's full volume is 0.25, and halfway through the 10 s fade in it is at half of
		// that.
		Assert.Equal(0.25f * 0.5f, track.volume, 3);

		MusicTrigger trigger = TriggerBox("MusicTrigger", new Vector3(-4f, 0.5f, 0f), new Vector3(1f, 2f, 1f)).AddComponent<MusicTrigger>();
		trigger.m_fadeOutTracks = new MusicTrigger.Parameters[] { Fade(0, 1f) };
		trigger.m_fadeOutMessage = MessageType.triggerEnter;
		trigger.m_fadeInTracks = new MusicTrigger.Parameters[] { Fade(0, 1f) };
		trigger.m_fadeInMessage = MessageType.triggerExit;
		Host.RunFrames(1);
		TicTac.teleportTo(new Vector3(-4f, 0.46f, 0f));
		Host.RunFrames(2);
		// it fades out from where its fade in had got to
		Assert.InRange(track.volume, 0.1f, 0.13f);
		Host.RunFrames(63);
		// After 65 frames the 1 s fade is over.
		Assert.Equal(0f, track.volume);
		// fading a silent track out again keeps it silent
		SoundManager.getInstance().fadeOutTrack(0, 1f);
		Host.RunFrames(1);
		Assert.Equal(0f, track.volume);
		TicTac.teleportTo(new Vector3(0f, 0.46f, 0f));
		Host.RunFrames(30);
		// After 30 frames, half of the 1 s fade in, the volume is about half of 0.25.
		Assert.InRange(track.volume, 0.1f, 0.15f);
		Host.RunFrames(35);
		Assert.Equal(0.25f, track.volume);
	}

	// Sounds play when created (one-shots then go), after their delay, or on their messages, at the
	// configured sound volume, and pause while the game is paused.
	[Fact]
	public void SoundsPlayOnAwakeAfterTheirDelayOrOnMessagesAndPauseWithTheGame()
	{
		BootGame();
		GameObject ping = SoundManager.getInstance().createSound(Scenes.SoundPrefab("ping", true), new Vector3(1f, 1f, 0f));
		Sound birds = SoundPiece("Birds", 0.8f);
		birds.m_startDelay = 0.5f;
		Sound chime = SoundPiece("Chime", 1f);
		chime.m_playMessages.Add(Listen(null, MessageType.timerEnded));
		Host.RunFrames(2);
		Assert.True(ping.GetComponent<AudioSource>().isPlaying);
		// Two frames are less than the 0.5 s start delay, and the chime has had no message yet.
		Assert.False(birds.isPlaying() || chime.isPlaying());
		// The volume is 0.8 times the default sound volume of 0.5, and it rises to 0.8 once
		// soundVolume is 1.
		Assert.Equal(0.8f * 0.5f, birds.GetComponent<AudioSource>().volume);

		GameData.getInstance().set("config.cfg", "game", "soundVolume", 1f);
		MessageSender.broadcastMessage(MessageType.timerEnded);
		Host.RunFrames(30);
		// The one-shot is destroyed once its clip ends, and the manager no longer lists it.
		Assert.True(ping == null);
		Assert.False(SoundManager.getInstance().contains(ping));
		Assert.True(birds.isPlaying() && birds.GetComponent<AudioSource>().isPlaying);
		Assert.True(chime.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0.8f, birds.GetComponent<AudioSource>().volume);

		GameManager.getInstance().pauseGame(true);
		Host.RunFrames(2);
		Assert.False(birds.GetComponent<AudioSource>().isPlaying || chime.GetComponent<AudioSource>().isPlaying);
		GameManager.getInstance().pauseGame(false);
		Host.RunFrames(2);
		Assert.True(birds.GetComponent<AudioSource>().isPlaying && chime.GetComponent<AudioSource>().isPlaying);

		// the delayed sound plays once: it ends with its clip, and a stop lasts
		Host.RunFrames(310);
		Assert.False(birds.isPlaying() || birds.GetComponent<AudioSource>().isPlaying);
		birds.play();
		birds.stop();
		Host.RunFrames(2);
		Assert.False(birds.GetComponent<AudioSource>().isPlaying);
	}

	// Waves raise the switch's activation; past half it sends switchActivated and the door runs through
	// its states, moving between its positions; TicTac under a closing door reopens it.
	[Fact]
	public void ASwitchHitByWavesOpensARootDoorThatTicTacKeepsOpen()
	{
		BootGame();
		GameObject switchObject = Piece("RootSwitch", new Vector3(3f, 1.5f, 0f));
		Animated(switchObject, "activate", "deactivate");
		switchObject.AddComponent<RootSwitch>().m_durationNeededToActivate = 1.2f;
		GameObject root = Piece("RootDoor", new Vector3(6f, 1f, 0f));
		SpriteAnimation doorAnimation = Animated(root, "close", "open", "startDelay", "endDelay");
		GameObject door = Scenes.Solid("Door", root, new Vector3(6f, 1f, 0f), new Vector3(1f, 2f, 1f));
		GameObject stopTrigger = Scenes.Child("StopTrigger", door, new Vector3(6f, -0.25f, 0f));
		BoxCollider stopBox = stopTrigger.AddComponent<BoxCollider>();
		stopBox.size = new Vector3(1f, 0.5f, 1f);
		stopBox.isTrigger = true;
		stopTrigger.AddComponent<RootDoorStopTrigger>();
		RootDoor rootDoor = root.AddComponent<RootDoor>();
		rootDoor.m_startPosition = Scenes.Child("Start", root, new Vector3(6f, 1f, 0f));
		rootDoor.m_endPosition = Scenes.Child("End", root, new Vector3(6f, 3f, 0f));
		rootDoor.m_door = door;
		rootDoor.m_startDelayDuration = 0.25f;
		rootDoor.m_openingDuration = 0.5f;
		rootDoor.m_stayOpenDuration = 0.5f;
		rootDoor.m_closingDuration = 1f;
		rootDoor.m_endDelayDuration = 0.25f;
		rootDoor.m_doorSound = Scenes.SoundPrefab("doorSound", false);
		rootDoor.m_openMessages.Add(Listen(switchObject, MessageType.switchActivated));
		RootDoor.RootDoorWaveEmitter doorWaves = new RootDoor.RootDoorWaveEmitter();
		doorWaves.position = new Vector2(0f, 2.5f);
		RootDoor.RootDoorWaveEmitter.StateTiming whileOpening = new RootDoor.RootDoorWaveEmitter.StateTiming();
		whileOpening.state = RootDoor.RootDoorStates.opening;
		doorWaves.states.Add(whileOpening);
		rootDoor.m_waveEmitters.Add(doorWaves);
		Host.RunFrames(1);
		Sound doorSound = root.GetComponentInChildren<Sound>();

		// one wave is not enough, a second one soon after is
		Wave(3f, 1.5f);
		Host.RunFrames(40);
		// The door has not moved: one wave alone leaves the switch below half of its 1.2 s
		// activation.
		Assert.Equal("endDelay", doorAnimation.getCurrentAnimationName());
		Wave(3f, 1.5f);
		List<string> states = new List<string>();
		bool soundPlayed = false;
		int doorWavesSeen = 0;
		Func<bool> watchUntilOpened = () =>
		{
			if (states.Count == 0 || states[states.Count - 1] != doorAnimation.getCurrentAnimationName())
			{
				states.Add(doorAnimation.getCurrentAnimationName());
			}
			soundPlayed |= doorSound.isPlaying();
			// The door's wave offset (0, 2.5) from the root at (6, 1) puts its waves at (6, 3.5).
			doorWavesSeen += WavesAt(new Vector3(6f, 3.5f, -1f), new HashSet<GameObject>());
			// The door travels from y 1 to y 3, so a y above 2.9 means it is fully open.
			return door.transform.position.y > 2.9f;
		};
		Assert.True(RunUntil(watchUntilOpened, 120));
		Assert.Equal(new string[] { "endDelay", "startDelay", "open" }, states);
		Assert.True(soundPlayed);
		Assert.True(doorWavesSeen > 0);

		// TicTac under the door: it starts closing and goes back up, again and again
		TicTac.teleportTo(new Vector3(6f, 0.46f, 0f));
		float lowest = 3f;
		for (int i = 0; i < 150; i++)
		{
			Host.RunFrames(1);
			watchUntilOpened();
			lowest = Mathf.Min(lowest, door.transform.position.y);
		}
		Assert.Contains("close", states);
		// The door only gets part way down before TicTac under it sends it back up. It never comes
		// near y 1.
		Assert.InRange(lowest, 2.3f, 2.9f);
		TicTac.teleportTo(new Vector3(0f, 0.46f, 0f));
		Assert.True(RunUntil(() => doorAnimation.getCurrentAnimationName() == "endDelay", 150));
		Assert.Equal(1f, door.transform.position.y, 1);

		// with no end delay, a switch hit just as the door has closed opens it again
		rootDoor.m_endDelayDuration = 0f;
		Host.RunFrames(1);
		rootDoor.open();
		// Wait for the door to move down, then for it to stop at the closed position. open() must
		// then work at once.
		Assert.True(RunUntil(() => rootDoor.getLastMovement().y < 0f, 150));
		Assert.True(RunUntil(() => rootDoor.getLastMovement() == Vector3.zero, 90));
		rootDoor.open();
		Assert.True(RunUntil(() => door.transform.position.y > 2.9f, 90));
	}

	// A wave in the room and in the block's right detector sends it right until it meets the wall; it
	// removes the rock in its way, snaps to the half-unit grid, and kills TicTac once its recovery is over.
	[Fact]
	public void AStompBlockPushedByAWaveStopsAtTheWallAndKillsTicTacAfterItsRecovery()
	{
		BootGame();
		Scenes.Solid("Wall", Piece("Walls", Vector3.zero), new Vector3(9.7f, 2f, 0f), new Vector3(1f, 4f, 1f));
		GameObject room = Piece("Room", new Vector3(6f, 2f, 0f));
		room.AddComponent<VolumeBounds>().m_bounds = new Bounds(Vector3.zero, new Vector3(8f, 4f, 1f));
		GameObject blockObject = Piece("StompBlock", new Vector3(4.2f, 0.5f, 0f));
		blockObject.tag = "stompBlock";
		blockObject.AddComponent<Renderer>();
		blockObject.AddComponent<BoxCollider>();
		StompBlock block = blockObject.AddComponent<StompBlock>();
		block.m_room = room;
		block.m_snapOnX = true;
		block.m_topDetector = Detector(blockObject, 0f, 1f);
		block.m_rightDetector = Detector(blockObject, 1f, 0f);
		block.m_bottomDetector = Detector(blockObject, 0f, -1f);
		block.m_leftDetector = Detector(blockObject, -1f, 0f);
		block.m_idleEmitter = Emitter(blockObject);
		block.m_recoveryEmitter = Emitter(blockObject);
		block.m_movingEmitter = Emitter(blockObject);
		block.m_detectedSoundPrefab = Scenes.SoundPrefab("stompDetected", false);
		block.m_moveSoundPrefab = Scenes.SoundPrefab("stompMove", false);
		GameObject rock = Rock(new Vector3(6.5f, 0.05f, 0f), Vector3.zero);
		Host.RunFrames(5);
		Assert.False(block.isMoving());

		Wave(5.2f, 0.5f);
		// The wave at x 5.2 lies in the right detector, which is 1 to the right of the block at
		// 4.2.
		Assert.True(RunUntil(() => block.isMoving(), 3));
		Assert.True(RunUntil(() => !block.isMoving(), 120));
		Assert.True(rock == null);
		// The block stops with its right face on the wall's left face at 9.2, which puts its
		// centre at 8.7. It then snaps to the nearest half unit, 8.5.
		Assert.Equal(new Vector3(8.5f, 0.5f, 0f), blockObject.transform.position);
		Assert.Equal(Color.green, blockObject.renderer.material.GetColor("_color"));

		// TicTac stands just left of the block, which spans x 8 to 9.
		TicTac.teleportTo(new Vector3(7.8f, 0.46f, 0f));
		// The block's recovery is still running, so TicTac survives these 60 frames.
		Host.RunFrames(60);
		Assert.False(TicTac.isDead());
		Assert.True(RunUntil(() => TicTac.isDead(), 90));
		Assert.Contains(TicTac.getSubState(), new TicTacSubStates[] { TicTacSubStates.hitByBlock, TicTacSubStates.hitByBlockDead });

		// sent left, it stops against a step that only meets the lower part of its side
		Scenes.Solid("Step", Piece("Steps", Vector3.zero), new Vector3(3.3f, 0.15f, 0f), new Vector3(1f, 0.3f, 1f));
		// These frames let the block recover before the next wave.
		Host.RunFrames(150);
		// The wave at x 7.5 lies in the left detector, 1 to the left of the block at 8.5.
		Wave(7.5f, 0.5f);
		Assert.True(RunUntil(() => block.isMoving(), 3));
		Assert.True(RunUntil(() => !block.isMoving(), 120));
		// The step's right face is at 3.8, so the block stops with its centre at 4.3 and snaps to
		// 4.5.
		Assert.Equal(new Vector3(4.5f, 0.5f, 0f), blockObject.transform.position);
	}

	// Rocks entering a growing wall make platforms at their height, clamped to the wall; a platform turns
	// its collider and ledge on once shown, unless TicTac is inside it; TicTac stands on it until it goes.
	[Fact]
	public void RocksThrownAtAGrowingWallMakePlatformsTicTacCanStandOn()
	{
		BootGame();
		GameObject wallObject = TriggerBox("GrowingWall", new Vector3(6f, 2f, 0f), Vector3.one);
		wallObject.transform.localScale = new Vector3(1f, 4f, 1f);
		GameObject prefab = Host.Prefab("Plateform");
		prefab.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
		Animated(prefab, "show");
		GrowingPlateform plateformPrefab = prefab.AddComponent<GrowingPlateform>();
		plateformPrefab.m_ledge = Scenes.Child("Ledge", prefab, new Vector3(0.3f, 0.2f, 0f));
		BoxCollider ledgeBox = plateformPrefab.m_ledge.AddComponent<BoxCollider>();
		ledgeBox.size = new Vector3(0.4f, 0.4f, 1f);
		ledgeBox.isTrigger = true;
		plateformPrefab.m_ledge.AddComponent<LedgeZone>().m_isActive = false;
		wallObject.AddComponent<GrowingWall>().m_horizontalPlateformRightPrefab = prefab;
		TicTac.teleportTo(new Vector3(5.2f, 0.46f, 0f));
		Host.RunFrames(2);

		// one rock falls in above the wall's top, one is thrown in where TicTac stands
		Rock(new Vector3(5.8f, 4.3f, 0f), Vector3.zero);
		GameObject low = Rock(new Vector3(4.5f, 0.6f, 0f), new Vector3(6f, 0f, 0f));
		float lowRockHeight = 0f;
		Assert.True(RunUntil(() =>
		{
			// The rock keeps moving, so its height is taken on the frame its platform appears.
			if (lowRockHeight == 0f && Host.FindAll<GrowingPlateform>().Exists(p => p.transform.position.y < 1f))
			{
				lowRockHeight = low.transform.position.y;
			}
			return Host.FindAll<GrowingPlateform>().Count == 2;
		}, 30));
		List<GrowingPlateform> plateforms = Host.FindAll<GrowingPlateform>();
		plateforms.Sort((a, b) => a.transform.position.y.CompareTo(b.transform.position.y));
		GrowingPlateform inTicTac = plateforms[0], free = plateforms[1];
		// The wall spans x 5.5 to 6.5, so both platforms sit on its left edge at x 5.5.
		Assert.Equal(new Vector3(5.5f, lowRockHeight, 0f), inTicTac.transform.position);
		// The rock above the wall's top at y 4 is clamped to 3.95.
		Assert.Equal(new Vector3(5.5f, 3.95f, 0f), free.transform.position);
		Assert.False(free.collider.enabled);

		Host.RunFrames(45);
		Assert.True(free.collider.enabled && free.m_ledge.GetComponent<LedgeZone>().m_isActive);
		// TicTac at x 5.2 is inside this platform, which spans x 5 to 6, so its collider and ledge
		// stay off.
		Assert.False(inTicTac.collider.enabled || inTicTac.m_ledge.GetComponent<LedgeZone>().m_isActive);
		TicTac.teleportTo(new Vector3(5.5f, 4.6f, 0f));
		Host.RunFrames(30);
		Assert.Equal(TicTacStates.onGround, TicTac.getState());
		// The platform's top is 3.95 + 0.1 = 4.05. Standing TicTac sits 0.46 above the ground,
		// which gives about 4.5.
		Assert.Equal(4.5f, TicTac.transform.position.y, 1);

		Assert.True(RunUntil(() => free == null, 200));
		// Once the platform has gone, TicTac falls to the ground.
		Assert.True(RunUntil(() => TicTac.transform.position.y < 1f, 120));
	}

	// A line door holds its "open" animation at the first frame until its message, then plays it.
	[Fact]
	public void ALineDoorPlaysItsOpenAnimationOnlyOnceTicTacEntersItsTrigger()
	{
		BootGame();
		GameObject trigger = TriggerBox("DoorTrigger", new Vector3(-3f, 0.5f, 0f), new Vector3(1f, 2f, 1f));
		trigger.AddComponent<Trigger>();
		GameObject doorObject = Piece("LineDoor", new Vector3(-5f, 1f, 0f));
		Animated(doorObject, "open");
		doorObject.AddComponent<LineDoor>().m_openMessages.Add(Listen(trigger, MessageType.triggerEnter));
		Host.RunFrames(70);
		Material material = doorObject.renderer.material;
		// The animation is held on its first frame, whose texture offset is 0.
		Assert.Equal(0f, material.GetTextureOffset("_diffuse").x);

		TicTac.teleportTo(new Vector3(-3f, 0.46f, 0f));
		Host.RunFrames(36);
		// After 36 frames, about 0.6 s, the animation is on its third frame, at offset 0.5.
		Assert.Equal(0.5f, material.GetTextureOffset("_diffuse").x);
		Host.RunFrames(60);
		// The animation does not loop, so it stays on its last frame, at offset 0.75.
		Assert.Equal(0.75f, material.GetTextureOffset("_diffuse").x);
	}

	// A renderer and a flipbook per name, of four frames over a second.
	private static SpriteAnimation Animated(GameObject gameObject, params string[] names)
	{
		gameObject.AddComponent<Renderer>();
		SpriteAnimation animation = gameObject.AddComponent<SpriteAnimation>();
		// Each of the four frames lasts 0.25 s, which moves the texture offset by 0.25 per frame.
		animation.m_animations = Array.ConvertAll(names, name => Scenes.Animation(name, 4, 1f, false));
		return animation;
	}

	// A wave from the waves manager, placed as the game's emitters place theirs.
	private static GameObject Wave(float x, float y)
	{
		GameObject wave = WavesManager.getInstance().createWave(new SoundWave.SoundWaveParameters());
		wave.transform.position = new Vector3(x, y, WavesManager.getInstance().getWavesZPosition());
		return wave;
	}

	// Adds the live waves at the position to the set; returns the set's count.
	private static int WavesAt(Vector3 position, HashSet<GameObject> waves)
	{
		foreach (SoundWave wave in Host.FindAll<SoundWave>())
		{
			// Only waves exactly at the position count.
			if (wave.transform.position == position)
			{
				waves.Add(wave.gameObject);
			}
		}
		// The count includes waves added on earlier calls, so a wave seen again is not counted
		// twice.
		return waves.Count;
	}

	private static MusicTrigger.Parameters Fade(int track, float duration)
	{
		MusicTrigger.Parameters fade = new MusicTrigger.Parameters();
		fade.m_trackNumber = track;
		fade.m_transitionDuration = duration;
		return fade;
	}

	private static Sound SoundPiece(string name, float volume)
	{
		GameObject gameObject = Piece(name, new Vector3(-2f, 1f, 0f));
		AudioSource audio = gameObject.AddComponent<AudioSource>();
		// The 5 s clip sets when the delayed birds sound ends.
		audio.clip = new AudioClip(5f);
		// With playOnAwake off, only the Sound component starts playback.
		audio.playOnAwake = false;
		audio.volume = volume;
		return gameObject.AddComponent<Sound>();
	}

	// A unit box beside the block, moving with it.
	private static GameObject Detector(GameObject block, float x, float y)
	{
		GameObject detector = Scenes.Child("Detector", block, block.transform.position + new Vector3(x, y, 0f));
		detector.AddComponent<VolumeBounds>();
		return detector;
	}

	private static GameObject Emitter(GameObject block)
	{
		GameObject emitter = Scenes.Child("Emitter", block, block.transform.position);
		emitter.AddComponent<WaveEmitter>().m_isActive = false;
		return emitter;
	}

	private static GameObject Rock(Vector3 position, Vector3 velocity)
	{
		GameObject rock = (GameObject)UnityEngine.Object.Instantiate(Scenes.RockPrefab());
		rock.transform.position = position;
		rock.rigidbody.velocity = velocity;
		return rock;
	}
}
