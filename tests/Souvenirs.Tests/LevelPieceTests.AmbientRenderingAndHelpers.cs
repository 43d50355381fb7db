// The editor's define, so that the UnityAssert calls below are compiled in, as they are in the editor.
#define UNITY_EDITOR
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Ambient motion, the ending butterfly, the render passes, localised and timed text, and the helpers no
// script calls, each run in a small scene.
public partial class LevelPieceTests : GameTest
{
	private static Timer TimerPiece(string name, float duration, params MessageType[] messages)
	{
		Timer timer = Piece(name, Vector3.zero).AddComponent<Timer>();
		timer.m_duration = duration;
		timer.m_messagesToSend.AddRange(messages);
		return timer;
	}

	[Fact]
	public void AmbientObjectsFollowLagBehindWanderAndSpawn()
	{
		BootGame();
		// The follower only starts on this timer's end, so its x stays put while the timer runs.
		Timer start = TimerPiece("FollowStart", 0.5f, MessageType.timerEnded);
		Follow follow = Piece("Follower", new Vector3(1f, 3f, 0f)).AddComponent<Follow>();
		follow.m_followPlayer = true;
		follow.m_followX = true;
		follow.m_maintainOffset = true;
		follow.m_start.Add(Listen(start.gameObject, MessageType.timerEnded));
		CatchUp catchUp = Piece("Far", new Vector3(0f, 5f, 0f)).AddComponent<CatchUp>();
		catchUp.m_targetIsPlayer = true;
		catchUp.m_catchUpFactor = new Vector3(0.25f, 1f, 1f);
		RandomMovements wander = Piece("Leaf", new Vector3(-3f, 2f, 0f)).AddComponent<RandomMovements>();
		wander.m_positiveOffset = new Vector3(1f, 0.5f, 0f);
		wander.m_negativeOffset = new Vector3(-1f, 0f, 0f);
		wander.m_movementDuration = 0.5f;
		ButterflySpawner spawner = Piece("Butterflies", new Vector3(4f, 2f, 0f)).AddComponent<ButterflySpawner>();
		spawner.m_prefabs.Add(Host.Prefab("Butterfly"));
		spawner.m_minimumSpawnInterval = 0.1f;
		spawner.m_maximumSpawnInterval = 0.3f;
		spawner.m_spawnQuantity = 3;

		// Hold runs 21 frames, about 0.35 s at the 60 frames per second the timer test below
		// implies, so the 0.5 s start timer has not ended and the follower is still at x 1.
		Hold(KeyCode.D, 20);
		Assert.True(TicTac.transform.position.x > 0.5f);
		Assert.Equal(1f, follow.transform.position.x);

		Host.RunFrames(30);
		float ticTacX = TicTac.transform.position.x, followX = follow.transform.position.x, farX = catchUp.transform.position.x;
		Hold(KeyCode.D, 60);
		Host.RunFrames(30);
		float moved = TicTac.transform.position.x - ticTacX;
		Assert.True(moved > 1f);
		// Once started, the follower moves by exactly Tic Tac's x travel, keeping its offset, and
		// its y is left at 3 because only x is followed.
		Assert.Equal(followX + moved, follow.transform.position.x, 3);
		Assert.Equal(3f, follow.transform.position.y);
		// With an x catch-up factor of 0.25, the far object ends 0.75 of Tic Tac's travel further
		// along; for example, a 2 unit run moves it 1.5.
		Assert.Equal(farX + 0.75f * moved, catchUp.transform.position.x, 3);
		Assert.Equal(5f, catchUp.transform.position.y);

		List<Vector3> visited = new List<Vector3>();
		for (int i = 0; i < 12; i++)
		{
			Host.RunFrames(10);
			Vector3 p = wander.transform.position;
			// The wanderer starts at x -3 and y 2 with offsets of -1 to +1 on x and 0 to 0.5 on y,
			// so it must stay within -4 to -2 and 2 to 2.5; the 0.05 margin allows for rounding.
			Assert.InRange(p.x, -4.05f, -1.95f);
			Assert.InRange(p.y, 1.95f, 2.55f);
			visited.Add(p);
		}
		// Unequal samples far apart show the wanderer keeps picking new targets instead of
		// settling.
		Assert.True(visited[0] != visited[11] && visited[3] != visited[7]);

		// Spawned butterflies are parented to the spawner under their clone names. The count still
		// being 3 sixty frames later shows the spawn quantity caps the flock.
		Assert.Equal(3, spawner.transform.childCount);
		Assert.Equal("Butterfly(Clone)", spawner.transform.GetChild(2).name);
		Host.RunFrames(60);
		Assert.Equal(3, spawner.transform.childCount);
	}

	[Fact]
	public void TheEndingButterflyTakesOverFromTicTacFliesAndMarksTheEndPoints()
	{
		BootGame();
		Timer control = TimerPiece("ButterflyControl", 0.5f, MessageType.timerEnded);
		Timer end = TimerPiece("EndReached", 2f, MessageType.timerEnded);
		GameObject butterflyObject = Piece("Butterfly", new Vector3(-5f, 3f, 0f));
		butterflyObject.AddComponent<Renderer>();
		butterflyObject.AddComponent<SphereCollider>().radius = 0.1f;
		butterflyObject.AddComponent<Rigidbody>();
		ButterflyController butterfly = butterflyObject.AddComponent<ButterflyController>();
		butterfly.m_waveObject = Scenes.Child("ButterflyWave", butterflyObject, new Vector3(-5f, 3f, 0f));
		butterfly.m_waveObject.AddComponent<Renderer>().material.SetFloat("_expandDuration", 1f);
		butterfly.m_mask = Scenes.Child("ButterflyMask", butterflyObject, new Vector3(-5f, 3f, 0f));
		butterfly.m_mask.AddComponent<Renderer>();
		butterfly.m_activateMessage = Listen(control.gameObject, MessageType.timerEnded);
		butterfly.m_endMessage_01 = Listen(end.gameObject, MessageType.timerEnded);
		butterfly.m_endStartPoint_01 = Piece("EndStart1", Vector3.zero);
		butterfly.m_endStartPoint_02 = Piece("EndStart2", Vector3.zero);
		// The butterfly starts hidden until the camera is handed to it.
		Host.RunFrames(1);
		Assert.False(butterflyObject.renderer.enabled);

		// The broadcast puts the butterfly 0.25 to the right of Tic Tac and switches Tic Tac to
		// the scripted state, so his keys no longer move him.
		MessageSender.broadcastMessage(MessageType.setCameraTargetToButterfly);
		Vector3 ticTac = TicTac.transform.position;
		Assert.Equal(ticTac + new Vector3(0.25f, 0f, 0f), butterflyObject.transform.position);
		Assert.Equal(TicTacStates.scripted, TicTac.getState());
		Host.Press(KeyCode.D);
		// About 21 frames have run since the 0.5 s control timer was made, so holding D does not
		// move the butterfly yet and it stays hidden.
		Host.RunFrames(20);
		Assert.Equal(0f, butterflyObject.rigidbody.velocity.x);
		Assert.False(butterflyObject.renderer.enabled);

		// Forty more frames pass the control timer. The butterfly and its mask appear, and with D
		// held its x speed is 2.
		Host.RunFrames(40);
		Assert.True(butterflyObject.renderer.enabled && butterfly.m_mask.renderer.enabled);
		Assert.Equal(2f, butterflyObject.rigidbody.velocity.x, 3);
		Host.Release(KeyCode.D);
		Host.Press(KeyCode.W);
		Host.RunFrames(40);
		Host.Release(KeyCode.W);
		Host.RunFrames(1);
		Vector3 flown = butterflyObject.transform.position;
		Assert.True(flown.x > ticTac.x + 1f && flown.y > ticTac.y + 0.5f);
		Assert.True(butterflyObject.rigidbody.velocity.y > 1f);
		Assert.Equal(ticTac, TicTac.transform.position);
		// The wave material's expand duration is 1, and its age passes 0.9 after the roughly 80
		// frames of flight.
		Assert.True(butterfly.m_waveObject.renderer.material.GetFloat("_currentAge") > 0.9f);
		Assert.True((CameraManager.getInstance().transform.position - flown).magnitude < 0.5f);

		// By now about 132 frames, over 2 s, have run, so the end timer has fired. The butterfly
		// is inactive, both end points sit together near where it stopped, and D no longer moves
		// it.
		Host.RunFrames(30);
		Assert.False(butterfly.m_isActive);
		Assert.Equal(butterfly.m_endStartPoint_01.transform.position, butterfly.m_endStartPoint_02.transform.position);
		Assert.True((butterfly.m_endStartPoint_01.transform.position - flown).magnitude < 1f);
		Host.Press(KeyCode.D);
		Host.RunFrames(60);
		Assert.Equal(0f, butterflyObject.rigidbody.velocity.x);
		Assert.Empty(Host.Exceptions);
	}

	private static Camera CameraPiece(string name)
	{
		return Piece(name, Vector3.zero).AddComponent<Camera>();
	}

	[Fact]
	public void TheRenderPassesGiveTheirCamerasScreenSizedTargetsAndTheOverlayItsReplacementTag()
	{
		// the post-process and the hint combine sit on cameras, as in a level, so the engine sends them OnRenderImage
		CameraPostProcess post = CameraPiece("PostProcess").gameObject.AddComponent<CameraPostProcess>();
		post.m_distortion = post.gameObject.AddComponent<Renderer>().material;
		post.m_overlay = Piece("Overlay material", Vector3.zero).AddComponent<Renderer>().material;
		Camera[] passes = { CameraPiece("Base"), CameraPiece("Distortion"), CameraPiece("Overlay") };
		post.m_baseCamera = passes[0].gameObject;
		post.m_distortionCamera = passes[1].gameObject;
		post.m_overlayCamera = passes[2].gameObject;
		Shader alwaysVisible = new Shader();
		passes[2].gameObject.AddComponent<CameraOverlay>().m_replacementShader = alwaysVisible;
		GroundHintTest hint = CameraPiece("GroundHint").gameObject.AddComponent<GroundHintTest>();
		hint.m_combine = hint.gameObject.AddComponent<Renderer>().material;
		Camera[] hintCameras = { CameraPiece("Hint1"), CameraPiece("Hint2"), CameraPiece("Hint3") };
		hint.m_camera1 = hintCameras[0].gameObject;
		hint.m_camera2 = hintCameras[1].gameObject;
		hint.m_camera3 = hintCameras[2].gameObject;
		// Two frames let each pass component create and assign its render targets.
		Host.RunFrames(2);

		foreach (Camera pass in passes)
		{
			// Every pass renders into a point-filtered texture the size of the screen, and the
			// base and distortion passes get separate ones.
			Assert.Equal(Screen.width, pass.targetTexture.width);
			Assert.Equal(Screen.height, pass.targetTexture.height);
			Assert.Equal(FilterMode.Point, pass.targetTexture.filterMode);
		}
		Assert.NotSame(passes[0].targetTexture, passes[1].targetTexture);
		Assert.Same(alwaysVisible, passes[2].replacementShader);
		// Only the overlay pass renders with the replacement shader under the alwaysVisible tag;
		// the base pass keeps none.
		Assert.Equal("alwaysVisible", passes[2].replacementTag);
		Assert.Null(passes[0].replacementTag);
		Assert.Same(hint.m_rt1, hintCameras[0].targetTexture);
		Assert.Same(hint.m_rt2, hintCameras[1].targetTexture);
		Assert.Same(hint.m_rt3, hintCameras[2].targetTexture);
		Assert.Equal(Screen.height, hint.m_rt3.height);
		// The distortion pass's target is bound to the distortion material, and the second hint
		// target to the combine material's alpha.
		Assert.Same(passes[1].targetTexture, post.m_distortion.GetTexture("_distortionBuffer"));
		Assert.Same(hint.m_rt2, hint.m_combine.GetTexture("_alpha"));

		// a new screen size: the next render pass sees it, and the frame after makes the buffers again at that size
		RenderTexture oldBase = passes[0].targetTexture;
		int width = Screen.width, height = Screen.height;
		bool fullScreen = Screen.fullScreen;
		Screen.SetResolution(1024, 768, false);
		try
		{
			Host.RunFrames(2);
			Assert.NotSame(oldBase, passes[0].targetTexture);
			Assert.Equal(1024, passes[1].targetTexture.width);
			Assert.Equal(768, passes[2].targetTexture.height);
			// The base camera's aspect follows the new size: 1024 / 768, about 1.3333.
			Assert.Equal(1024f / 768f, passes[0].aspect, 4);
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			// The old size is restored even if an assertion above fails.
			Screen.SetResolution(width, height, fullScreen);
		}
	}

	[Fact]
	public void TextMeshesShowTheirLinesInTheCurrentLanguageAgainAfterTheMenuAndTimesAsHoursMinutesSeconds()
	{
		BootGame();
		GameObject title = Piece("Title", new Vector3(0f, 2f, 0f));
		TextMesh titleText = title.AddComponent<TextMesh>();
		title.AddComponent<LocalizeTextMesh>().m_format = "$resume - $quit  now";
		GameObject clock = Piece("Playthrough", new Vector3(0f, 1f, 0f));
		TextMesh clockText = clock.AddComponent<TextMesh>();
		TimeTextMesh time = clock.AddComponent<TimeTextMesh>();
		Host.RunFrames(1);
		// Each $ word is replaced by its localised line, while the rest, double space included, is
		// kept as written.
		Assert.Equal("Resume - Quit  now", titleText.text);

		time.setTime(3723.9f);
		// 3723.9 s is 1 h, 2 min and 3.9 s. The fraction is dropped, minutes and seconds take two
		// digits, and the text is padded with leading spaces, as 59 s giving 0:00:59 also shows.
		Assert.Equal("   1:02:03", clockText.text);
		time.setTime(59f);
		Assert.Equal("   0:00:59", clockText.text);

		Tap(KeyCode.Escape);
		// Choosing French in the open menu leaves the mesh unchanged. It only shows French after
		// the menu is closed with the French resume button.
		Click("Français");
		Assert.Equal("Resume - Quit  now", titleText.text);
		Click("Reprendre");
		Assert.Equal("Reprendre - Quitter  now", titleText.text);
		Assert.False(GameManager.getInstance().isGamePaused());
	}

	[Fact]
	public void TheDebugHelpersShowTextTimeAndWarn()
	{
		BootGame();
		Piece("DebugText", Vector3.zero).AddComponent<DebugText>();
		DebugText.addPersistentText("always here");
		DebugText.addText("this frame");
		Host.RunFrames(1);
		// Text added with addText shows for one frame only, while persistent text stays on later
		// frames.
		Assert.True(OnScreen("always here") && OnScreen("this frame"));
		Host.RunFrames(1);
		Assert.True(OnScreen("always here"));
		Assert.False(OnScreen("this frame"));

		DebugTimer.startTimer("jump timer");
		Host.RunFrames(30);
		// Thirty frames measure 0.5 s. After stopTimer the duration stays frozen through 30 more
		// frames, and an unknown timer name gives null and logs that it does not exist.
		Assert.Equal(0.5f, DebugTimer.getTimer("jump timer").getDuration(), 3);
		DebugTimer.stopTimer("jump timer");
		Host.RunFrames(30);
		Assert.Equal(0.5f, DebugTimer.getTimer("jump timer").getDuration(), 3);
		Assert.Null(DebugTimer.getTimer("no timer"));

		// Only the failing assertions and the unreachable call are logged; the one that holds
		// writes nothing.
		UnityAssert.isTrue(true, "a rule that holds");
		UnityAssert.isTrue(false, "broken rule");
		UnityAssert.shouldNotReach("unreachable branch");
		Application.Quit();
		string log = GameFile("log.txt");
		Assert.Contains("Timer \"no timer\" does not exist", log);
		Assert.Contains("broken rule", log);
		Assert.Contains("unreachable branch", log);
		Assert.DoesNotContain("a rule that holds", log);
	}

	[Fact]
	public void TheBoundsQueriesFindRespawnZonesStompBlocksAndRocks()
	{
		BootGame();
		GameObject zone = Piece("NoRespawn", new Vector3(-6f, 1f, 0f));
		zone.AddComponent<VolumeBounds>().m_bounds = new Bounds(Vector3.zero, new Vector3(2f, 2f, 1f));
		zone.AddComponent<PreventRespawnZone>();
		GameObject block = Piece("StompBlock", new Vector3(-10f, 0.5f, 0f));
		block.AddComponent<BoxCollider>();
		// idle: only its registration matters here
		block.AddComponent<StompBlock>().enabled = false;
		// The cursor sits right of and above the screen's centre, so the click throws a rock to
		// the right. The 90 frames let it land before its bounds are checked.
		Host.SetMousePosition(new Vector3(Screen.width * 0.6f, Screen.height * 0.6f, 0f));
		Host.RunFrames(20);
		Tap(KeyCode.Mouse0);
		Host.RunFrames(90);
		GameObject rock = GameObject.Find("Rock(Clone)");
		Vector3 size = new Vector3(0.5f, 0.5f, 1f);

		// The zone spans x -7 to -5 and y 0 to 2 around its object. A 0.5 box at x -5 reaches
		// -4.75 and overlaps it, while one at -3 does not.
		Assert.True(PreventRespawnZone.intersects(new Bounds(new Vector3(-5f, 0.5f, 0f), size)));
		Assert.False(PreventRespawnZone.intersects(new Bounds(new Vector3(-3f, 0.5f, 0f), size)));
		Assert.True(StompBlock.isBlocksIntersectingWithBounds(new Bounds(new Vector3(-9.6f, 0.5f, 0f), size)));
		Assert.False(StompBlock.isBlocksIntersectingWithBounds(new Bounds(new Vector3(-6f, 1f, 0f), size)));
		Assert.True(rock.transform.position.x > 0.5f);
		Assert.True(TicTacThrow.getInstance().isRockIntersectingtWithBounds(new Bounds(rock.transform.position, size)));
		Assert.False(TicTacThrow.getInstance().isRockIntersectingtWithBounds(new Bounds(new Vector3(-6f, 1f, 0f), size)));

		Object.Destroy(zone);
		Object.Destroy(block);
		TicTac.clearRocks();
		Host.RunFrames(1);
		// After the zone and block are destroyed and the rocks cleared, one frame later every
		// query fails, so the pieces leave the lists these checks search once they are gone.
		Assert.False(PreventRespawnZone.intersects(new Bounds(new Vector3(-5f, 0.5f, 0f), size)));
		Assert.False(StompBlock.isBlocksIntersectingWithBounds(new Bounds(new Vector3(-9.6f, 0.5f, 0f), size)));
		Assert.False(TicTacThrow.getInstance().isRockIntersectingtWithBounds(new Bounds(rock.transform.position, size)));
	}
}
