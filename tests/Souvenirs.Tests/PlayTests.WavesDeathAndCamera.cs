using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Waves, TicTac's sounds, emitter fragments, death and respawn, and the camera, played through the example's game.
public partial class PlayTests : GameTest
{
	// The waves born in the coming frames, as offsets from TicTac in their birth frame (w = the birth time).
	private static List<Vector4> Born(int frames)
	{
		// The waves already present are recorded first, so only new ones count.
		List<SoundWave> seen = Host.FindAll<SoundWave>();
		List<Vector4> born = new List<Vector4>();
		for (int i = 0; i < frames; i++)
		{
			Host.RunFrames(1);
			foreach (SoundWave wave in Host.FindAll<SoundWave>())
			{
				if (!seen.Contains(wave))
				{
					seen.Add(wave);
					// Measured in the birth frame, since TicTac moves afterwards.
					Vector3 offset = wave.transform.position - TicTac.transform.position;
					born.Add(new Vector4(offset.x, offset.y, offset.z, Time.time));
				}
			}
		}
		return born;
	}

	private static List<Vector4> With(List<Vector4> born, float x, float y)
	{
		// x and y match within 0.01, but z must be exactly -1.
		return born.FindAll(b => Mathf.Abs(b.x - x) < 0.01f && Mathf.Abs(b.y - y) < 0.01f && b.z == -1f);
	}

	private static int Count(string name)
	{
		return Host.FindAll<Renderer>().FindAll(r => r.name == name).Count;
	}

	private static Transform Rig { get { return CameraManager.getInstance().transform; } }

	private static void SetConfig(string name, float value)
	{
		GameData.getInstance().setCurrentFileAndGroupName("config.cfg", "game");
		GameData.getInstance().set(name, value);
	}

	// Drags the view with the moveView button (Mouse1) from the screen centre by an offset in units at the
	// default size, and keeps the button held. (A press near TicTac while the view is off centre recentres it
	// and holds the drag for 0.25 s.)
	private static void Drag(Vector2 by)
	{
		Vector3 centre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		Host.SetMousePosition(centre);
		Host.Press(KeyCode.Mouse1);
		// Two frames let the press take effect before the mouse moves.
		Host.RunFrames(2);
		// At size 3.5 the view is 7 units tall, so one unit is Screen.height / 7 pixels: 100 px on
		// a 700 px screen.
		Host.SetMousePosition(centre + new Vector3(by.x, by.y, 0f) * (Screen.height / 7f));
		Host.RunFrames(20);
	}

	private static void Near(float expected, float actual)
	{
		// Within 0.03 of the expected value.
		Assert.InRange(actual, expected - 0.03f, expected + 0.03f);
	}

	private static Vector3 ViewOffset { get { return Rig.position - TicTac.transform.position; } }

	[Fact]
	public void AWaveTouchesOnlyWhileExpandingThenGoesAndDisablingClearsThemAll()
	{
		BootGame();
		WavesManager waves = WavesManager.getInstance();
		SoundWave.SoundWaveParameters parameters = new SoundWave.SoundWaveParameters();
		parameters.radius = 1f;
		parameters.expandDuration = 0.5f;
		parameters.retractDuration = 0.5f;
		GameObject wave = waves.createWave(parameters);
		wave.transform.position = new Vector3(5f, 3f, waves.getWavesZPosition());
		SoundWave.SoundWaveParameters mute = new SoundWave.SoundWaveParameters();
		mute.expandDuration = 0.5f;
		mute.energy = 0f;
		waves.createWave(mute).transform.position = new Vector3(-5f, 3f, -1f);

		Material material = wave.renderer.material;
		Assert.Equal("SoundWave(Clone)", wave.name);
		// A radius of 1 gives a scale of 2, the diameter.
		Assert.Equal(new Vector3(2f, 2f, 1f), wave.transform.localScale);
		// Life is expand plus retract: 0.5 + 0.5.
		Assert.Equal(1f, material.GetFloat("_lifeDuration"));
		Assert.Equal(0.5f, material.GetFloat("_expandDuration"));
		Assert.Equal(0.25f, material.GetFloat("_waveRadiusPercentage"));
		Assert.Equal(0.01f, material.GetFloat("_meshBorderOffset"));
		Assert.Equal(0.5f, material.GetFloat("_fadeOffFactor"));

		// a quarter of a second in, the wave has half its radius
		Host.RunFrames(15);
		Assert.Equal(0.25f, material.GetFloat("_currentAge"), 3);
		// At radius 0.5, 5.4 is inside and 5.6 outside; with a 0.3 margin, 5.7 is reached (0.5 +
		// 0.3 > 0.7).
		Assert.True(waves.isPointTouchedByWaves(new Vector3(5.4f, 3f, 0f)));
		Assert.False(waves.isPointTouchedByWaves(new Vector3(5.6f, 3f, 0f)));
		Assert.True(waves.isPointTouchedByWaves(new Vector3(5.7f, 3f, 0f), 0.3f));
		Assert.True(waves.isZoneTouchedByWaves(new Vector4(4.9f, 5.1f, 3.8f, 3.4f)));
		Assert.False(waves.isZoneTouchedByWaves(new Vector4(4.9f, 5.1f, 4.2f, 3.6f)));
		Assert.True(waves.isZoneTouchedByWaves(new Bounds(new Vector3(5f, 3.6f, 0f), new Vector3(0.2f, 0.4f, 1f))));
		Assert.True(waves.isZoneTouchedByWavesCenter(new Bounds(new Vector3(5f, 3f, 0f), Vector3.one)));
		Assert.True(waves.areZonesTouchedByWavesCenter(new Bounds[] { new Bounds(new Vector3(5f, 3f, 0f), Vector3.one), new Bounds(new Vector3(5.5f, 3f, 0f), Vector3.one) }));
		// Every zone must be touched: the box centred at 6 is not.
		Assert.False(waves.areZonesTouchedByWavesCenter(new Bounds[] { new Bounds(new Vector3(5f, 3f, 0f), Vector3.one), new Bounds(new Vector3(6f, 3f, 0f), Vector3.one) }));
		// the mute wave touches nothing
		Assert.False(waves.isPointTouchedByWaves(new Vector3(-5f, 3f, 0f), 1f));
		Assert.False(waves.isZoneTouchedByWavesCenter(new Bounds(new Vector3(-5f, 3f, 0f), Vector3.one)));

		// retracting, it no longer touches; after expand + retract it is gone
		Host.RunFrames(18);
		Assert.False(waves.isPointTouchedByWaves(new Vector3(5f, 3f, 0f)));
		Assert.True(wave != null);
		Host.RunFrames(30);
		Assert.True(wave == null);

		GameObject other = waves.createWave(parameters);
		MessageSender.broadcastMessage(MessageType.disableWaveManager);
		Host.RunFrames(1);
		// Disabling ends the waves already out.
		Assert.True(other == null);
		Assert.Empty(Host.FindAll<SoundWave>());
		// while disabled, a new wave ends at once
		GameObject late = waves.createWave(parameters);
		Host.RunFrames(1);
		Assert.True(late == null);

		// a destroyed manager no longer hears the enable message
		Object.Destroy(waves.gameObject);
		Host.RunFrames(1);
		MessageSender.broadcastMessage(MessageType.enableWaveManager);
		Assert.False(waves.m_isActive);
	}

	[Fact]
	public void TicTacTicsAndTacsUnlessSilentAndHisStepsAndJumpsMakeWaves()
	{
		BootGame();
		Sound tic = GameObject.Find("tic(Clone)").GetComponent<Sound>();
		Sound tac = GameObject.Find("tac(Clone)").GetComponent<Sound>();

		// idle, once tics are allowed after the spawn: a clock wave every 3 s above him, tic then tac
		List<Vector4> born = Born(400);
		// 400 frames is about 6.7 s: the first wave comes 3 to 3.4 s in, the second 3 s later.
		Assert.Equal(2, born.Count);
		Assert.Equal(2, With(born, 0f, 0.25f).Count);
		Assert.InRange(born[0].w, 3f, 3.4f);
		Assert.Equal(3f, born[1].w - born[0].w, 1);
		Assert.True(RunUntil(() => tic.isPlaying(), 200));
		Assert.False(tac.isPlaying());
		Assert.True(RunUntil(() => tac.isPlaying(), 200));

		// silence (E) stops the clock
		Host.Press(KeyCode.E);
		// 300 frames (5 s) with silence held, longer than the 3 s period, and no wave.
		Assert.Empty(Born(300));
		Host.Release(KeyCode.E);

		// running: a footstep wave on run frames 2 and 5, ahead of his feet, with dust and sound; the clock
		// speeds up to 0.75 s
		Host.Press(KeyCode.D);
		born = Born(180);
		List<Vector4> steps = With(born, 0.3f, -0.45f);
		List<Vector4> clock = With(born, 0f, 0.25f);
		// 180 frames is 3 s: five 0.6 s run cycles with two steps each, up to 10.
		Assert.InRange(steps.Count, 8, 10);
		// Every new wave is either a step wave or a clock wave.
		Assert.Equal(born.Count, steps.Count + clock.Count);
		Assert.InRange(clock[clock.Count - 1].w - clock[clock.Count - 2].w, 0.74f, 0.8f);
		// Waits for run frame 5, so the next frame's births include exactly one step wave.
		Assert.True(RunUntil(() => TicTac.GetComponent<SpriteAnimation>().getCurrentFrameIndex() == 5, 40));
		Assert.Single(With(Born(1), 0.3f, -0.45f));
		Assert.True(GameObject.Find("footStepDust(Clone)") != null);
		Assert.True(GameObject.Find("footStep(Clone)") != null);
		Host.Release(KeyCode.D);
		Host.RunFrames(30);

		// a jump: a wave under him as he leaves the ground, and one with dust when he lands
		Host.Press(KeyCode.Space);
		born = With(Born(90), 0f, -0.45f);
		Host.Release(KeyCode.Space);
		Assert.Equal(2, born.Count);
		// Take-off and landing are 0.8 to 1.2 s apart.
		Assert.InRange(born[1].w - born[0].w, 0.8f, 1.2f);
		Assert.Equal(TicTacStates.onGround, TicTac.getState());
		Assert.True(GameObject.Find("jumpDust(Clone)") != null);
	}

	[Fact]
	public void SlidingClimbingIvyAndGrabbingALedgeMakeTheirWaves()
	{
		BootGame();
		// a slope steeper than 45 degrees: the side of a big rock; slide waves every 0.2 s under him
		Piece("Rock", new Vector3(6f, 2f, 0f)).AddComponent<SphereCollider>().radius = 3f;
		TicTac.teleportTo(new Vector3(8.5f, 4.5f, 0f));
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onSlope, 60));
		List<Vector4> born = new List<Vector4>();
		// One frame at a time, until he leaves the slope.
		while (TicTac.getState() == TicTacStates.onSlope)
		{
			born.AddRange(Born(1));
		}
		born = With(born, 0f, -0.45f);
		Assert.True(born.Count >= 2);
		Assert.Equal(0.2f, born[1].w - born[0].w, 2);

		// climbing ivy: a wave ahead of him as he starts, then every second, and the ivy sound while he moves
		GameObject ivy = TriggerBox("Ivy", new Vector3(1.5f, 2f, 0f), new Vector3(1f, 4f, 1f));
		ivy.AddComponent<ClimbZone>();
		TicTac.teleportTo(new Vector3(1.5f, 0.46f, 0f));
		Host.RunFrames(10);
		Host.Press(KeyCode.W);
		born = Born(100);
		Assert.Equal(TicTacStates.climbing, TicTac.getState());
		Assert.True(GameObject.Find("climbInIvy(Clone)").GetComponent<Sound>().isPlaying());
		Host.Release(KeyCode.W);
		born = With(born, 0f, 0.75f);
		Assert.InRange(born.Count, 2, 3);
		Assert.Equal(1f, born[born.Count - 1].w - born[born.Count - 2].w, 1);
		Host.RunFrames(5);
		// The ivy sound stops within 5 frames of the release.
		Assert.False(GameObject.Find("climbInIvy(Clone)").GetComponent<Sound>().isPlaying());
		// jump + down lets go
		Host.Press(KeyCode.S);
		Hold(KeyCode.Space, 2);
		Host.Release(KeyCode.S);
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onGround, 120));

		// grabbing a ledge: a wave below his hands
		TriggerBox("Ledge", new Vector3(-2f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 1f)).AddComponent<LedgeZone>();
		TicTac.teleportTo(new Vector3(-1f, 0.46f, 0f));
		Host.Press(KeyCode.A);
		born = Born(40);
		Assert.Equal(TicTacStates.onLedge, TicTac.getState());
		// Half a unit below the waves under his feet: -0.225.
		Assert.Single(With(born, 0f, -0.225f));
	}

	[Fact]
	public void FragmentsPickedUpGoIntoOrbitWhileSittingAndAreEmittedThenOneRegenerates()
	{
		BootGame();
		GameObject fragment = TriggerBox("Fragment", new Vector3(1.5f, 0.5f, 0f), new Vector3(0.3f, 0.3f, 1f));
		fragment.AddComponent<Collectible>().m_ID = 7;
		Hold(KeyCode.D, 50);
		Assert.False(fragment.activeSelf);
		Assert.Equal(1, TicTac.getEmitterFragmentsCount());
		Assert.False(TicTac.hasEmitter());

		// F7, the debug key, gives the emitter and one more fragment
		Tap(KeyCode.F7);
		Assert.True(TicTac.hasEmitter());
		Assert.Equal(2, TicTac.getEmitterFragmentsCount());
		// standing, throwRock throws a rock
		Tap(KeyCode.Mouse0);
		Assert.Equal(2, TicTac.getEmitterFragmentsCount());
		Assert.Single(Host.FindAll<Rock>());

		// sitting: the fragments show at the bottom of the view
		Hold(KeyCode.S, 20);
		Assert.Equal(TicTacSubStates.sitting, TicTac.getSubState());
		Assert.Equal(2, Count("EmitterFragmentHUD(Clone)"));
		Transform hud = GameObject.Find("EmitterFragmentHUD(Clone)").transform;
		float scale = MainCamera.orthographicSize / 3.5f;
		// The HUD scales with the view's size relative to 3.5: at size 7, the scale is 2 and the
		// offset is (-7.5, -6, 3).
		Assert.Equal(MainCamera.transform.position + new Vector3(-3.75f * scale, -3f * scale, 3f), hud.position);

		// each throwRock press puts one into orbit
		Tap(KeyCode.Mouse0);
		Assert.Equal(1, TicTac.getEmitterFragmentsCount());
		Tap(KeyCode.Mouse0);
		Assert.Equal(0, TicTac.getEmitterFragmentsCount());
		// The moment none are left, to time the regeneration.
		float none = Time.time;
		Host.RunFrames(30);
		Assert.Equal(2, Host.FindAll<Follow>().Count);
		// Orbiting 0.7 to 0.8 from TicTac, one unit towards -z.
		Assert.InRange((Host.FindAll<Follow>()[0].transform.position - TicTac.transform.position - new Vector3(0f, 0f, -1f)).magnitude, 0.7f, 0.8f);
		Assert.Equal(0, Count("EmitterFragmentHUD(Clone)"));

		// 1.5 s without a press, then the emission delay: an emitter at TicTac, lasting as many seconds as fragments
		Assert.Empty(Host.FindAll<WaveEmitter>());
		Assert.True(RunUntil(() => Host.FindAll<WaveEmitter>().Count > 0, 150));
		WaveEmitter emitter = Host.FindAll<WaveEmitter>()[0];
		Assert.Equal(TicTac.transform.position, emitter.transform.position);
		// Two fragments give a 2 s emitter.
		Assert.Equal(2f, emitter.m_duration);
		Host.RunFrames(1);
		Assert.Empty(Host.FindAll<Follow>());

		// after a minute with none left, one comes back
		Assert.True(RunUntil(() => TicTac.getEmitterFragmentsCount() == 1, 60 * 60));
		Assert.Equal(60f, Time.time - none, 1);
	}

	[Fact]
	public void AtMostFiveFragmentsOrbitAndAPressBeyondCallsThemAllBack()
	{
		BootGame();
		for (int i = 0; i < 6; i++)
		{
			Tap(KeyCode.F7);
		}
		Hold(KeyCode.S, 20);
		for (int i = 0; i < 5; i++)
		{
			Tap(KeyCode.Mouse0);
		}
		// Six fragments and five presses: five orbit and one is left.
		Assert.Equal(1, TicTac.getEmitterFragmentsCount());
		Assert.Equal(5, Host.FindAll<Follow>().Count);
		Tap(KeyCode.Mouse0);
		Host.RunFrames(1);
		// The press beyond five calls all of them back, and the count returns to six.
		Assert.Equal(6, TicTac.getEmitterFragmentsCount());
		Assert.Empty(Host.FindAll<Follow>());
		Host.RunFrames(180);
		// Three seconds pass with no emitter: called-back fragments are not emitted.
		Assert.Empty(Host.FindAll<WaveEmitter>());
	}

	[Fact]
	public void AFallFromTooHighKillsAndTicTacRespawnsAsleepAtTheSpawnWithUnsavedFragmentsBack()
	{
		BootGame();
		GameObject saved = TriggerBox("SavedFragment", new Vector3(3f, 0.5f, 0f), new Vector3(0.3f, 0.3f, 1f));
		saved.AddComponent<Collectible>().m_ID = 1;
		GameObject lost = TriggerBox("LostFragment", new Vector3(8f, 0.5f, 0f), new Vector3(0.3f, 0.3f, 1f));
		lost.AddComponent<Collectible>().m_ID = 2;
		// a platform looping from x = 20 to 40
		PathNavigator platform = Piece("Platform", Vector3.zero).AddComponent<PathNavigator>();
		platform.m_loops = true;
		platform.m_autoStart = true;
		foreach (float x in new float[] { 20f, 40f })
		{
			PathNavigator.WayPoint wayPoint = new PathNavigator.WayPoint();
			wayPoint.point = Piece("WayPoint", new Vector3(x, 5f, 0f));
			wayPoint.m_speed = 2f;
			wayPoint.m_continueMessage = new Message();
			wayPoint.m_catchUpMessage = new Message();
			platform.m_wayPoints.Add(wayPoint);
		}

		Host.Press(KeyCode.D);
		Assert.True(RunUntil(() => !saved.activeSelf, 200));
		MessageSender.broadcastMessage(MessageType.save);
		Assert.Equal(new List<int> { 1 }, TicTac.getEmitterFragmentIDsList());
		// With D held he picks up both fragments, then falls to his death.
		Assert.True(RunUntil(() => TicTac.isDead(), 400));
		Assert.False(lost.activeSelf);
		Host.RunFrames(1);
		float death = Time.time;
		Assert.Equal(1, TicTac.getDeathCount());
		string log = GameFile("log.txt");
		Assert.Contains("Death level_01_scene_01\r\n\tFalling from (10.", log);
		Assert.Contains("\r\n\tRespawn at (0.0, 0.5, 0.0)", log);
		Assert.False(WavesManager.getInstance().m_isActive);
		// the fragment picked up since the save is back in the level
		Assert.True(lost.activeSelf);
		Assert.False(saved.activeSelf);
		Assert.Equal(1, TicTac.getEmitterFragmentsCount());

		// right (D) is still held, but the body stays; 2 s after the death, TicTac is back at the spawn
		Vector3 body = TicTac.transform.position;
		Host.RunFrames(100);
		Assert.Equal(body, TicTac.transform.position);
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.respawning, 50));
		// The respawn begins 2 s after the death, to one decimal.
		Assert.Equal(2f, Time.time - death, 1);
		Assert.Equal(new Vector3(0f, 0.46f, 0f), SceneManager.ms_spawnPosition);
		Assert.True((TicTac.transform.position - SceneManager.ms_spawnPosition).magnitude < 0.02f);
		// the scene manager enters the level again
		Assert.EndsWith("Loading > level_01_scene_01", GameFile("log.txt").TrimEnd());
		Host.RunFrames(1);
		// The looping platform restarts at its first way point: at speed 2, one frame moves it
		// about 0.03.
		Assert.InRange(platform.transform.position.x, 20f, 20.1f);
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onGround, 10));
		Assert.Equal(TicTacSubStates.sleeping, TicTac.getSubState());
		Assert.True(WavesManager.getInstance().m_isActive);

		// the inputs are back: he wakes up and runs
		Host.RunFrames(60);
		Assert.True(TicTac.transform.position.x > 0.3f);
		Host.Release(KeyCode.D);
	}

	[Fact]
	public void TheCameraFollowsTicTacAndWidensWhileHeSitsOrWhenForced()
	{
		BootGame();
		// loaded at the sleep size, freed after the spawn: back to 3.5
		Assert.True(MainCamera.orthographicSize > 7f);
		Host.RunFrames(400);
		Near(3.5f, MainCamera.orthographicSize);

		Hold(KeyCode.D, 120);
		// Running right, the view lags behind him.
		Assert.True(ViewOffset.x < -0.05f);
		Host.RunFrames(60);
		Assert.True(ViewOffset.magnitude < 0.01f);

		Hold(KeyCode.S, 10);
		Host.RunFrames(600);
		Assert.Equal(TicTacSubStates.sleeping, TicTac.getSubState());
		Near(7.5f, MainCamera.orthographicSize);
		MessageSender.broadcastMessage(MessageType.forceCameraDefaultSize);
		// The forced size applies at once, before any frame runs.
		Assert.Equal(3.5f, MainCamera.orthographicSize);
		Host.RunFrames(60);
		Near(3.5f, MainCamera.orthographicSize);
		MessageSender.broadcastMessage(MessageType.freeCameraSize);
		Host.RunFrames(600);
		Near(7.5f, MainCamera.orthographicSize);

		// standing: 3.5, unless the sleep size is forced
		Hold(KeyCode.W, 10);
		Host.RunFrames(400);
		Near(3.5f, MainCamera.orthographicSize);
		MessageSender.broadcastMessage(MessageType.forceCameraSleepSize);
		Host.RunFrames(60);
		Near(7.5f, MainCamera.orthographicSize);

		// a destroyed manager no longer hears the size messages
		Camera camera = MainCamera;
		Object.Destroy(CameraManager.getInstance().gameObject);
		Host.RunFrames(1);
		// With the manager gone, this size must survive the message.
		camera.orthographicSize = 1f;
		MessageSender.broadcastMessage(MessageType.forceCameraDefaultSize);
		Assert.Equal(1f, camera.orthographicSize);
	}

	[Fact]
	public void DraggingTheViewPansWithinItsLimitsUntilRecentred()
	{
		BootGame();
		Tip tip = Pieces.Tip("moveView", MessageType.gotItMoveCamera, new Vector3(0f, 0.5f, 0f));
		Host.RunFrames(300);
		Assert.True(tip.m_bubble.activeSelf);

		// dragging left and up moves the view so; the offset stops at (2, 1)
		Drag(new Vector2(-1.5f, 0.5f));
		Assert.False(tip.m_bubble.activeSelf);
		Host.RunFrames(120);
		Near(-1.5f, ViewOffset.x);
		Near(0.5f, ViewOffset.y);
		// A further drag of (-1, 1) units; the offset is held at (-2, 1).
		Host.SetMousePosition(Input.mousePosition + new Vector3(-1f, 1f, 0f) * (Screen.height / 7f));
		Host.RunFrames(120);
		Near(-2f, ViewOffset.x);
		Near(1f, ViewOffset.y);

		// released, the view recentres after centerCameraDelay (the default 0: at once)
		Host.Release(KeyCode.Mouse1);
		Host.RunFrames(120);
		Assert.True(ViewOffset.magnitude < 0.01f);
		// With a 2 s delay, the view is still off after 90 frames (1.5 s) and recentred by 210
		// frames.
		SetConfig("centerCameraDelay", 2f);
		Hold(KeyCode.D, 10);
		Drag(new Vector2(1f, 0f));
		Host.Release(KeyCode.Mouse1);
		Host.RunFrames(90);
		Near(1f, ViewOffset.x);
		Host.RunFrames(120);
		Assert.True(ViewOffset.magnitude < 0.01f);

		// above 10 s it never does: resetCamera (Mouse2) or a double click recentres
		SetConfig("centerCameraDelay", 11f);
		Hold(KeyCode.D, 10);
		Drag(new Vector2(1f, 0f));
		Host.Release(KeyCode.Mouse1);
		Host.RunFrames(700);
		Near(1f, ViewOffset.x);
		Tap(KeyCode.Mouse2);
		Host.RunFrames(120);
		Assert.True(ViewOffset.magnitude < 0.01f);
		Hold(KeyCode.D, 10);
		Drag(new Vector2(1f, 0f));
		Host.Release(KeyCode.Mouse1);
		Host.RunFrames(60);
		// A single click does not recentre; two quick clicks do.
		Tap(KeyCode.Mouse1);
		Host.RunFrames(60);
		Near(1f, ViewOffset.x);
		Tap(KeyCode.Mouse1);
		Tap(KeyCode.Mouse1);
		Host.RunFrames(120);
		Assert.True(ViewOffset.magnitude < 0.01f);
	}

	[Fact]
	public void ACameraTargetTakesTheViewAndItsSizeWhileTicTacIsInItsZonePuzzlesOnlyWithTheHelpOn()
	{
		BootGame();
		GameObject zone = TriggerBox("LookZone", new Vector3(2f, 1f, 0f), new Vector3(1f, 2f, 1f));
		zone.AddComponent<Trigger>();
		CameraTarget target = Piece("Target", new Vector3(4f, 3f, 0f)).AddComponent<CameraTarget>();
		target.m_arbitrarySize = true;
		target.m_size = 5f;
		target.m_setAsTarget.Add(Listen(zone, MessageType.triggerEnter));
		target.m_clearToTicTac.Add(Listen(zone, MessageType.triggerExit));
		GameObject puzzleZone = TriggerBox("PuzzleZone", new Vector3(-3f, 1f, 0f), new Vector3(2f, 2f, 1f));
		puzzleZone.AddComponent<Trigger>();
		CameraTarget puzzle = Piece("Puzzle", new Vector3(-4f, 4f, 0f)).AddComponent<CameraTarget>();
		puzzle.m_isPuzzle = true;
		puzzle.m_forceSleepSize = true;
		puzzle.m_setAsTarget.Add(Listen(puzzleZone, MessageType.triggerEnter));
		puzzle.m_clearToTicTac.Add(Listen(puzzleZone, MessageType.triggerExit));
		Host.RunFrames(240);

		Hold(KeyCode.D, 60);
		Host.RunFrames(240);
		// The view rests on the target at its size of 5.
		Assert.True((Rig.position - new Vector3(4f, 3f, 0f)).magnitude < 0.01f);
		Near(5f, MainCamera.orthographicSize);
		Hold(KeyCode.A, 60);
		Host.RunFrames(300);
		Assert.True(ViewOffset.magnitude < 0.01f);
		Near(3.5f, MainCamera.orthographicSize);

		// puzzle targets: ignored with puzzleCameraHelp off
		GameData.getInstance().setCurrentFileAndGroupName("config.cfg", "game");
		GameData.getInstance().set("puzzleCameraHelp", false);
		Hold(KeyCode.A, 120);
		Host.RunFrames(60);
		Assert.True(ViewOffset.magnitude < 0.01f);
		Hold(KeyCode.D, 90);
		GameData.getInstance().set("puzzleCameraHelp", true);
		Hold(KeyCode.A, 60);
		// The puzzle target forces the 7.5 sleep size.
		Near(7.5f, MainCamera.orthographicSize);
		Host.RunFrames(300);
		Assert.True((Rig.position - new Vector3(-4f, 4f, 0f)).magnitude < 0.01f);
	}

	[Fact]
	public void ACameraResetTriggerRecentresTheViewAsTicTacEnters()
	{
		BootGame();
		// Above 10 s, only the reset trigger can recentre the view.
		SetConfig("centerCameraDelay", 11f);
		TriggerBox("Reset", new Vector3(2f, 1f, 0f), new Vector3(0.5f, 2f, 1f)).AddComponent<CameraResetTrigger>();
		Host.RunFrames(300);
		Drag(new Vector2(-1f, 0f));
		Host.Release(KeyCode.Mouse1);
		Hold(KeyCode.D, 30);
		Host.RunFrames(60);
		Near(-1f, ViewOffset.x);
		Hold(KeyCode.D, 40);
		Host.RunFrames(120);
		Assert.InRange(TicTac.transform.position.x, 1.8f, 2.2f);
		Assert.True(ViewOffset.magnitude < 0.01f);
	}
}
