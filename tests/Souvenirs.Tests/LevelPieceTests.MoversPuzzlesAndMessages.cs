/*
 * Runs level pieces inside a booted game and checks them frame by frame: path navigators, rock and
 * prefab spawners, souvenir puzzles and picture displays, scripted sequences, timers and
 * message-driven props. Each test builds its pieces with the helpers here and wires them to
 * messages through Listen. It then advances the game with Host.RunFrames or RunUntil and asserts
 * positions, states, material values and the messages gathered by Heard. Frame counts stand for
 * time at 60 frames a second, so 30 frames are 0.5 s. Send broadcasts with no sender, while Heard
 * records only what one sender sends to the objects registered with it. Each test ends by checking
 * that no exception was raised in the frames it ran.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static MessageType;

// Level pieces: moving objects, spawners, souvenir puzzles and pictures, scripted sequences, timers and the
// message plumbing, each placed in the running game as a level would hold it.
public partial class LevelPieceTests : GameTest
{
	// The messages a sender sends to the objects registered with it, in order.
	private static List<MessageType> Heard(MessageSender sender, params MessageType[] types)
	{
		// The list starts empty and the callbacks fill it in arrival order, so a test reads it
		// only after running frames; tests clear it or index from its end to look at later
		// messages only.
		List<MessageType> heard = new List<MessageType>();
		foreach (MessageType type in types)
		{
			// Each callback captures its own copy of the type, so it records the type it was
			// registered for rather than a variable shared by the loop.
			MessageType heardType = type;
			sender.registerForMessage(heardType, () => heard.Add(heardType));
		}
		return heard;
	}

	private static void Send(MessageType type)
	{
		MessageSender.broadcastMessage(type);
	}

	// A plate TicTac steps on: a trigger that sends triggerEnter.
	private static GameObject Plate(string name, float x)
	{
		// Centred half a unit up and half a unit wide, so teleporting TicTac to (x, 0.46, 0), as
		// the tests do, puts him inside it.
		GameObject plate = TriggerBox(name, new Vector3(x, 0.5f, 0f), new Vector3(0.5f, 1f, 1f));
		plate.AddComponent<Trigger>();
		return plate;
	}

	private static PathNavigator Navigator(string name, float y, float speed, params float[] xs)
	{
		// Starts far above the path at y 20; the first test finds the lift at the waypoints'
		// height after its first frames.
		GameObject mover = TriggerBox(name, new Vector3(0f, 20f, 0f), new Vector3(1f, 0.2f, 1f));
		PathNavigator navigator = mover.AddComponent<PathNavigator>();
		foreach (float x in xs)
		{
			// One waypoint per x, all at height y and the same speed; each gets its own new
			// continue and catch-up Message, which tests replace on the waypoints they wire to
			// plates.
			PathNavigator.WayPoint wayPoint = new PathNavigator.WayPoint();
			wayPoint.point = Piece(name + "Point", new Vector3(x, y, 0f));
			wayPoint.m_speed = speed;
			wayPoint.m_continueMessage = new Message();
			wayPoint.m_catchUpMessage = new Message();
			navigator.m_wayPoints.Add(wayPoint);
		}
		return navigator;
	}

	[Fact]
	public void APathNavigatorRunsItsWaypointsWaitsForTicTacAndObeysItsMessages()
	{
		BootGame();
		// Three waypoints a unit apart at 2 units a second, so each leg takes half a second, 30
		// frames.
		PathNavigator lift = Navigator("Lift", 0.5f, 2f, -16f, -15f, -14f);
		lift.m_autoStart = true;
		lift.m_wayPoints[1].m_waitForPlayer = true;
		lift.m_wayPoints[1].m_continueMessage = Listen(Plate("Plate", 3f), triggerEnter);
		lift.m_startMessages.Add(Listen(null, scriptedSequence_03));
		lift.m_stopMessages.Add(Listen(null, scriptedSequence_04));
		GameObject block = Piece("Block", new Vector3(-18f, 0.5f, 0f));
		block.tag = "stompBlock";
		block.AddComponent<BoxCollider>();
		block.AddComponent<Rigidbody>();
		// Registered before any frame runs, so nothing the lift sends from its first frame on is
		// missed.
		List<MessageType> heard = Heard(lift, navigatorStart, navigatorStop, navigatorContinue, navigatorEnd, navigatorReset);

		// 16 frames are about 0.27 s, about half a unit at speed 2, so the lift is near -15.5 on
		// its first leg.
		Host.RunFrames(16);
		Assert.InRange(lift.transform.position.x, -15.6f, -15.4f);
		Assert.Equal(0.5f, lift.transform.position.y, 4);

		// it holds at the waypoint until TicTac steps on the plate, then goes on to the end
		Host.RunFrames(30);
		Assert.Equal(-15f, lift.transform.position.x, 4);
		Assert.Equal(new List<MessageType> { navigatorStop }, heard);
		// Standing on the plate sends its triggerEnter, waypoint 1's continue message; the last
		// leg then takes 30 frames, within the 40 run.
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(40);
		Assert.Equal(-14f, lift.transform.position.x, 4);
		// navigatorStop comes at each reached waypoint, the waiting one and the last, and
		// navigatorEnd follows the last.
		Assert.Equal(new List<MessageType> { navigatorStop, navigatorContinue, navigatorStop, navigatorEnd }, heard);

		// start restarts from the first waypoint, stop holds it
		heard.Clear();
		// 6 frames are 0.1 s at speed 2, 0.2 of a unit, so about -15.8 shows it went back to -16
		// rather than staying at -14.
		Send(scriptedSequence_03);
		Host.RunFrames(6);
		Assert.InRange(lift.transform.position.x, -15.9f, -15.7f);
		Send(scriptedSequence_04);
		float held = lift.transform.position.x;
		Host.RunFrames(10);
		// Exact equality: a stopped navigator does not move at all.
		Assert.Equal(held, lift.transform.position.x);
		Assert.Equal(new List<MessageType> { navigatorStart, navigatorStop }, heard);

		// a stomp block entering it resets it
		block.transform.position = new Vector3(held, 0.5f, 0f);
		Host.RunFrames(2);
		Assert.Equal(navigatorReset, heard[heard.Count - 1]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ADelayedNavigatorStartsOnceCatchesUpGoesBackEndsAndADeathResetsIt()
	{
		BootGame();
		PathNavigator bridge = Navigator("Bridge", 3f, 1f, -16f, -15f, -14f);
		bridge.m_autoStartDelay = 0.5f;
		bridge.m_goAndBack = true;
		// Wired to the last waypoint, at x -14; the navigatorReverse heard there is the
		// go-and-back turn.
		bridge.m_wayPoints[2].m_catchUpMessage = Listen(Plate("CatchUpPlate", 3f), triggerEnter);
		List<MessageType> heard = Heard(bridge, navigatorReverse, navigatorEnd, navigatorReset);

		Host.RunFrames(20);
		// The 0.5 s delay is 30 frames, so after 20 the bridge has not moved.
		Assert.Equal(-16f, bridge.transform.position.x);
		Host.RunFrames(20);
		// After 40 frames it has moved about 10 frames at speed 1, 0.17 of a unit, to near -15.83.
		Assert.InRange(bridge.transform.position.x, -15.9f, -15.7f);

		// catching up triples its speed up to the last waypoint, where it turns back at its own speed
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Assert.True(RunUntil(() => heard.Count > 0, 40));
		Assert.Equal(navigatorReverse, heard[0]);
		// Back from -14 at its own speed 1, 60 frames take it one unit, to about -15.
		Host.RunFrames(60);
		Assert.InRange(bridge.transform.position.x, -15.1f, -14.9f);

		// back at the start it ends, once, and stays there
		Assert.True(RunUntil(() => heard.Count > 1, 70));
		Host.RunFrames(30);
		Assert.Equal(-16f, bridge.transform.position.x);
		// A navigatorReset follows navigatorEnd in the expected list, and no second navigatorEnd
		// is heard in the 30 extra frames.
		Assert.Equal(new List<MessageType> { navigatorReverse, navigatorEnd, navigatorReset }, heard);

		// TicTac falls to his death: before he respawns, the navigators are reset
		TicTac.teleportTo(new Vector3(15f, 0.46f, 0f));
		// The reset must be the fourth message, index 3, after the three above; the 400-frame
		// bound leaves time for the fall and death.
		Assert.True(RunUntil(() => heard.Count > 3, 400));
		Assert.Equal(navigatorReset, heard[3]);
		Assert.Equal(1, TicTac.getDeathCount());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SpawnersDropRocksAndFallingRocksThatWaveAndVanishOnLanding()
	{
		BootGame();
		RockSpawner rockSpawner = Piece("RockSpawner", new Vector3(-15f, 3f, 0f)).AddComponent<RockSpawner>();
		// An area 4 by 1 around (-15, 3) puts each rock's x in -17..-13 and y in 2.5..3.5, one
		// every 0.1 to 0.2 s.
		rockSpawner.m_size = new Vector2(4f, 1f);
		rockSpawner.m_minimumTimeBetweenRocks = 0.1f;
		rockSpawner.m_maximumTimeBetweenRocks = 0.2f;
		rockSpawner.m_rockPrefab = Scenes.RockPrefab();
		rockSpawner.m_deactivateMessages.Add(Listen(null, scriptedSequence_01));
		rockSpawner.m_activateMessages.Add(Listen(null, scriptedSequence_02));
		GameObject fallingRock = Host.Prefab("FallingRock");
		fallingRock.AddComponent<Renderer>();
		fallingRock.AddComponent<SphereCollider>().radius = 0.1f;
		fallingRock.AddComponent<Rigidbody>();
		// The radius 1.5 is checked later as a wave x scale of 3, its diameter.
		fallingRock.AddComponent<GroundHelper>().m_hitWave.radius = 1.5f;
		PrefabSpawner prefabSpawner = Piece("PrefabSpawner", new Vector3(-8f, 4f, 0f)).AddComponent<PrefabSpawner>();
		prefabSpawner.m_prefab = fallingRock;
		// The test expects dropped rocks between x -9 and -7: the spawner's x -8 plus or minus
		// half the bounds' width 2.
		prefabSpawner.m_bounds = new Bounds(Vector3.zero, new Vector3(2f, 1f, 0f));
		prefabSpawner.m_quantity = 3;
		prefabSpawner.m_fireMessage = Listen(null, scriptedSequence_03);

		// rocks appear at random points of the spawner's area, five at most
		Host.RunFrames(1);
		Vector3 first = Host.FindAll<Rock>()[0].transform.position;
		Assert.InRange(first.x, -17f, -13f);
		Assert.InRange(first.y, 2.5f, 3.5f);
		// 121 frames, about 2 s, leave time for ten or more rocks at 0.1 to 0.2 s each, so a count
		// of 5 shows the cap.
		Host.RunFrames(120);
		List<Rock> rocks = Host.FindAll<Rock>();
		Assert.Equal(5, rocks.Count);
		Send(scriptedSequence_01);
		Host.RunFrames(60);
		// The same list after 60 frames: while off, the spawner neither adds nor removes rocks.
		Assert.Equal(rocks, Host.FindAll<Rock>());
		Send(scriptedSequence_02);
		Host.RunFrames(30);
		// Unity's == reports a destroyed object as null, so this checks the first rock was
		// destroyed once the spawner was back on.
		Assert.True(rocks[0] == null);

		// the prefab spawner drops its falling rocks, which each make a wave where they land and vanish
		Send(scriptedSequence_03);
		Host.RunFrames(20);
		List<GroundHelper> dropped = Host.FindAll<GroundHelper>();
		Assert.Equal(3, dropped.Count);
		Assert.True(dropped.TrueForAll(helper => helper.transform.position.x >= -9f && helper.transform.position.x <= -7f));
		// Sent while the first drop is still falling; the count of three waves below, which a
		// second drop would double, shows it adds nothing.
		Send(scriptedSequence_03);
		Assert.True(RunUntil(() => Host.FindAll<GroundHelper>().Count == 0, 90));
		List<SoundWave> waves = Host.FindAll<SoundWave>().FindAll(wave => wave.transform.position.x >= -9f && wave.transform.position.x <= -7f);
		Assert.Equal(3, waves.Count);
		Assert.True(waves.TrueForAll(wave => wave.transform.position.y < 0.2f && wave.transform.localScale.x == 3f));

		// once its cooldown is over, it fires again
		Host.RunFrames(90);
		Send(scriptedSequence_03);
		Host.RunFrames(20);
		Assert.Equal(3, Host.FindAll<GroundHelper>().Count);
		Assert.Empty(Host.Exceptions);
	}

	private static GameObject Layer(string name, GameObject puzzle, float offsetX, Parallax parallax)
	{
		// Each layer is a child one unit behind the puzzle on z, with a renderer for the material
		// checks; offsetX is its parallax offset.
		GameObject layer = Scenes.Child(name, puzzle, puzzle.transform.position + new Vector3(0f, 0f, 1f));
		layer.AddComponent<Renderer>();
		Parallax.ParallaxLayer parallaxLayer = new Parallax.ParallaxLayer();
		parallaxLayer.m_gameObject = layer;
		parallaxLayer.m_offset = new Vector2(offsetX, 0f);
		parallax.m_layers.Add(parallaxLayer);
		return layer;
	}

	[Fact]
	public void ASouvenirPuzzleShowsWhenFoundAlignsWithTheViewAndIsSavedSolved()
	{
		BootGame(() =>
		{
			// Spawn points at x 0, -4 and 4; teleporting TicTac to x 4 makes the third, index 2,
			// the current spawn.
			GameObject root = Scenes.LevelRoot(Scenes.Level, new Vector3(0f, 0.46f, 0f), new Vector3(-4f, 0.46f, 0f), new Vector3(4f, 0.46f, 0f));
			Scenes.Solid("Floor", root, new Vector3(0f, -0.5f, 0f), new Vector3(30f, 1f, 1f));
			root.SetActive(true);
		});
		TicTac.teleportTo(new Vector3(4f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.Equal(2, SceneManager.ms_spawnIndex);
		// Souvenir 4 is set before the puzzles exist; its puzzle is expected locked and aligned
		// once they run.
		TicTac.setSouvenirStates(4, true, true);

		PuzzleManager manager = Piece("PuzzleManager", Vector3.zero).AddComponent<PuzzleManager>();
		List<GameObject> layers = new List<GameObject>();
		// Puzzle i sits at x 4 + 30(i - 2): puzzle 2 at 4, puzzle 4 at 64. Layers gets near at 2i
		// and far at 2i + 1, so layers[4] and layers[5] are puzzle 2's and layers[8] is puzzle 4's
		// near layer.
		for (int i = 0; i < 25; i++)
		{
			PuzzleManager.Puzzle puzzle = new PuzzleManager.Puzzle();
			puzzle.m_root = Piece("PuzzleRoot" + i, Vector3.zero);
			puzzle.m_puzzle = Scenes.Child("Puzzle" + i, puzzle.m_root, new Vector3(4f + 30f * (i - 2), 0.5f, 0f));
			Parallax parallax = puzzle.m_puzzle.AddComponent<Parallax>();
			parallax.m_lockWhenAligned = true;
			// The shifts checked below match offset times view offset over the 10 here: 2/10 = 0.2
			// for the near layer, -1/10 = -0.1 for the far one.
			parallax.m_maximumOffsetAtDistance = new Vector2(10f, 100f);
			layers.Add(Layer("Near" + i, puzzle.m_puzzle, 2f, parallax));
			layers.Add(Layer("Far" + i, puzzle.m_puzzle, -1f, parallax));
			manager.m_puzzles.Add(puzzle);
		}
		SouvenirPuzzle pictures = manager.m_puzzles[2].m_puzzle.AddComponent<SouvenirPuzzle>();
		// Puzzle 2's near and far layers, in that order, which get alpha 16 and 32.
		pictures.m_fragments.AddRange(new GameObject[] { layers[4], layers[5] });
		pictures.m_texture = new Texture2D(256, 256);
		pictures.m_mask = new Texture2D(256, 256);
		Host.RunFrames(1);

		// the souvenir of this spawn is found: its puzzle shows, the unfound ones hide, the solved one is locked aligned
		Assert.True(TicTac.getSouvenirsStates()[2].m_found);
		Assert.False(TicTac.getSouvenirsStates()[2].m_solved);
		Assert.False(manager.m_puzzles[0].m_root.activeSelf);
		Assert.True(manager.m_puzzles[2].m_root.activeSelf);
		Assert.True(manager.m_puzzles[4].m_puzzle.GetComponent<Parallax>().m_locked);
		// Exactly at its puzzle's (64, 0.5), one unit back: the locked puzzle gives its near layer
		// no shift despite offset 2.
		Assert.Equal(new Vector3(64f, 0.5f, 1f), layers[8].transform.position);

		// its layers shift against the view's offset until the camera lines up with it
		float viewOffset = 4f - CameraManager.getInstance().transform.position.x;
		Assert.InRange(viewOffset, 1f, 4f);
		Assert.Equal(4f + viewOffset * 0.2f, layers[4].transform.position.x, 1);
		Assert.Equal(4f - viewOffset * 0.1f, layers[5].transform.position.x, 1);
		// Up to 300 frames for the camera to reach x 4, where the view offset and the shifts are
		// zero.
		Assert.True(RunUntil(() => TicTac.getSouvenirsStates()[2].m_solved, 300));
		Assert.True(manager.m_puzzles[2].m_puzzle.GetComponent<Parallax>().m_locked);
		Assert.Equal(new Vector3(4f, 0.5f, 1f), layers[4].transform.position);

		// its fragments show the souvenir through the mask, each a step more opaque
		Material fragment = layers[5].renderer.material;
		Assert.Same(pictures.m_texture, fragment.GetTexture("_diffuse"));
		Assert.Same(pictures.m_mask, fragment.GetTexture("_mask"));
		Assert.Equal(16f, layers[4].renderer.material.GetFloat("_alphaValue"));
		Assert.Equal(32f, fragment.GetFloat("_alphaValue"));

		GameManager.getInstance().save("puzzles.sav");
		string saved = GameFile("saves/puzzles.sav");
		// State index 2 is saved as souvenir_03 and index 4 as souvenir_05, both solved and
		// written as 2; the unfound index 0 is written as 0.
		Assert.Contains("souvenir_03=2", saved);
		Assert.Contains("souvenir_05=2", saved);
		Assert.Contains("souvenir_01=0", saved);

		// with the default offset, of no height, a puzzle level with TicTac locks too
		Parallax level = Piece("LevelPuzzle", TicTac.transform.position + new Vector3(0.01f, 0f, 0f)).AddComponent<Parallax>();
		level.m_relativeTo = Parallax.PointOfView.player;
		level.m_lockWhenAligned = true;
		Layer("Level", level.gameObject, 2f, level);
		Host.RunFrames(2);
		Assert.True(level.m_locked);
		Assert.Empty(Host.Exceptions);
	}

	private static Renderer Frame(string name)
	{
		return Piece(name, new Vector3(0f, 3f, 0f)).AddComponent<Renderer>();
	}

	[Fact]
	public void SouvenirPicturesSlideInAndOutAndMaterializeOnTheirMessages()
	{
		BootGame();
		SouvenirDisplay display = Piece("SouvenirDisplay", new Vector3(0f, 3f, 0f)).AddComponent<SouvenirDisplay>();
		Renderer center = Frame("Center"), left = Frame("Left"), right = Frame("Right");
		display.m_centerFrame = center.gameObject;
		display.m_leftFrame = left.gameObject;
		display.m_rightFrame = right.gameObject;
		for (int i = 0; i < 2; i++)
		{
			SouvenirDisplay.SouvenirData souvenir = new SouvenirDisplay.SouvenirData();
			souvenir.texture = new Texture2D(128, 128);
			// scriptedSequence_01 + i gives souvenir 0 the message _01 and souvenir 1 the next
			// enum value, which the test sends as scriptedSequence_02; both hide on _03.
			souvenir.showMessage = Listen(null, scriptedSequence_01 + i);
			souvenir.hideMessage = Listen(null, scriptedSequence_03);
			display.m_souvenirs.Add(souvenir);
		}
		SouvenirMaterialize materialize = Frame("Materialize").gameObject.AddComponent<SouvenirMaterialize>();
		materialize.m_animationDuration = 0.5f;
		materialize.m_showMessages.Add(Listen(null, scriptedSequence_02));
		materialize.m_hideMessages.Add(Listen(null, scriptedSequence_03));
		// Read once before any frame; the alpha checks below all read this one material.
		Material ghost = materialize.renderer.material;
		Host.RunFrames(1);
		Assert.Equal(-1f, center.material.GetFloat("_direction"));
		Assert.Equal(1f, left.material.GetFloat("_direction"));
		Assert.False(center.enabled || left.enabled || right.enabled);

		// the second souvenir slides in from the right, then only the centre frame stays
		Send(scriptedSequence_02);
		// Checked with no frame run after the send: the frames switch during the send itself.
		Assert.True(center.enabled && right.enabled && !left.enabled);
		Assert.Same(display.m_souvenirs[1].texture, center.material.GetTexture("_diffuse"));
		Host.RunFrames(6);
		Assert.Equal(0.5f, center.material.GetFloat("_displaceFactor"), 3);
		// 6 frames are 0.1 s of the 0.5 s animation, so alpha 0.2.
		Assert.Equal(0.2f, ghost.GetFloat("_alphaValue"), 3);
		Host.RunFrames(30);
		Assert.Equal(0f, center.material.GetFloat("_displaceFactor"));
		Assert.True(center.enabled && !right.enabled && !left.enabled);
		Assert.Equal(1f, ghost.GetFloat("_alphaValue"));

		// hidden, it slides out to the left and the ghost fades away
		Send(scriptedSequence_03);
		Assert.Equal(1f, center.material.GetFloat("_direction"));
		Assert.True(center.enabled && left.enabled);
		Host.RunFrames(6);
		Assert.Equal(0.5f, left.material.GetFloat("_displaceFactor"), 3);
		// 0.1 s into the 0.5 s fade out: 1 - 0.2 = 0.8.
		Assert.Equal(0.8f, ghost.GetFloat("_alphaValue"), 3);
		Host.RunFrames(30);
		Assert.False(center.enabled || left.enabled || right.enabled);
		Assert.Equal(0f, ghost.GetFloat("_alphaValue"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AScriptedSequenceLeadsTicTacThroughItsStagesAndOthersFollowOrFreezeHim()
	{
		BootGame();
		ScriptedSequence cutscene = Piece("Cutscene", Vector3.zero).AddComponent<ScriptedSequence>();
		cutscene.m_start = Listen(Plate("Plate", 3f), triggerEnter);
		ScriptedSequence.ScriptStage walk = new ScriptedSequence.ScriptStage();
		walk.startPosition = Piece("A", new Vector3(-2f, 0.46f, 0f));
		walk.endPosition = Piece("B", new Vector3(-4f, 0.46f, 0f));
		walk.animation = TicTacSubStates.running;
		// Walk from A at x -2 to B at x -4 over 1 s, sending scriptedSequence_04 when it ends.
		walk.duration = 1f;
		walk.endMessages.Add(scriptedSequence_04);
		ScriptedSequence.ScriptStage leap = new ScriptedSequence.ScriptStage();
		// The leap sets no start position; TicTac is found at x -4 during it, where the walk
		// ended.
		leap.endPosition = Piece("C", new Vector3(-4f, 2.46f, 0f));
		leap.animation = TicTacSubStates.jumping;
		leap.duration = 0.5f;
		cutscene.m_stages = new ScriptedSequence.ScriptStage[] { walk, leap };
		cutscene.m_endSubState = TicTacSubStates.pickup;
		List<MessageType> heard = Heard(cutscene, scriptedSequenceStart, scriptedSequence_04, scriptedSequenceEnd);
		MoveTo follower = Piece("Follower", new Vector3(-6f, 3f, 0f)).AddComponent<MoveTo>();
		follower.m_target = Piece("FollowerTarget", new Vector3(-2f, 3f, 0f));
		follower.m_transitionDuration = 0.5f;
		// The follower listens to the cutscene's own scriptedSequenceStart, so 10 frames before
		// the start leave it at -6.
		follower.m_start = Listen(cutscene.gameObject, scriptedSequenceStart);
		Host.RunFrames(10);
		Assert.Equal(-6f, follower.transform.position.x);

		// stepping on the plate starts it: TicTac walks from A to B
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(1);
		Assert.Equal(new List<MessageType> { scriptedSequenceStart }, heard);
		Assert.Equal(TicTacStates.scripted, TicTac.getState());
		Host.RunFrames(30);
		Assert.Equal(TicTacSubStates.running, TicTac.getSubState());
		// 30 frames are half the 1 s walk, so x is halfway from -2 to -4, about -3.
		Assert.InRange(TicTac.transform.position.x, -3.1f, -2.9f);

		// then leaps from B to C, and ends in the final state
		Host.RunFrames(45);
		Assert.Equal(TicTacSubStates.jumping, TicTac.getSubState());
		// 75 frames in all are 1.25 s: 0.25 s into the 0.5 s leap, at x -4 throughout and y
		// partway from 0.46 to 2.46.
		Assert.Equal(-4f, TicTac.transform.position.x, 3);
		Assert.InRange(TicTac.transform.position.y, 1f, 2f);
		// Within 30 more frames the leap ends and scriptedSequenceEnd arrives; _04 comes between,
		// at the walk's end.
		Assert.True(RunUntil(() => heard.Count == 3, 30));
		Assert.Equal(scriptedSequence_04, heard[1]);
		Assert.Equal(TicTacStates.onGround, TicTac.getState());
		Assert.Equal(TicTacSubStates.pickup, TicTac.getSubState());

		// the follower smooth-damped to its target once the sequence started
		Assert.InRange(follower.transform.position.x, -2.1f, -2f);

		// another piece freezes TicTac in a scripted state: the controls no longer move him
		SetTicTacState freeze = Piece("Freeze", Vector3.zero).AddComponent<SetTicTacState>();
		freeze.m_state = TicTacStates.scripted;
		freeze.m_subState = TicTacSubStates.sitting;
		freeze.m_setStateMessage = Listen(null, scriptedSequence_05);
		freeze.m_setSubStateMessage = Listen(null, scriptedSequence_05);
		Host.RunFrames(30);
		Send(scriptedSequence_05);
		// x is read after the send and compared exactly after 20 frames of holding D.
		float x = TicTac.transform.position.x;
		Hold(KeyCode.D, 20);
		Assert.Equal(x, TicTac.transform.position.x);
		Assert.Equal(TicTacSubStates.sitting, TicTac.getSubState());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TimersSendTheirMessagesOnceOrInALoopAndObeyTheirSwitches()
	{
		BootGame();
		Timer once = Piece("Timer", Vector3.zero).AddComponent<Timer>();
		once.m_duration = 0.5f;
		// Sent in this order, as the expected list below shows.
		once.m_messagesToSend.AddRange(new MessageType[] { scriptedSequence_01, timerEnded });
		once.m_resetMessages.Add(Listen(null, scriptedSequence_05));
		List<MessageType> heard = Heard(once, scriptedSequence_01, timerEnded);
		// Counts timerEnded through a listener that names no sender, to check the timer's message
		// reaches those too.
		int globally = 0;
		MessageSender.listenToMessage(timerEnded, () => globally++);

		// reset at 0.4 s, it sends its messages 0.5 s later, once
		Host.RunFrames(24);
		// Unreset, it would fire at frame 30; reset at frame 24 it fires at 54: nothing after 29
		// more frames (0.48 s), both messages after 2 more (0.52 s).
		Send(scriptedSequence_05);
		Host.RunFrames(29);
		Assert.Empty(heard);
		Host.RunFrames(2);
		Assert.Equal(new List<MessageType> { scriptedSequence_01, timerEnded }, heard);
		Assert.Equal(1, globally);
		// 60 more frames with m_loops unset bring no new message.
		Host.RunFrames(60);
		Assert.Equal(2, heard.Count);

		// a looping timer, off until activated, fires every 0.2 to 0.4 s until deactivated
		Timer loop = Piece("LoopTimer", Vector3.zero).AddComponent<Timer>();
		loop.m_duration = 0.2f;
		loop.m_maximumDuration = 0.4f;
		loop.m_loops = true;
		loop.m_isActive = false;
		loop.m_messagesToSend.Add(scriptedSequence_02);
		loop.m_activateMessages.Add(Listen(null, scriptedSequence_03));
		loop.m_deactivateMessages.Add(Listen(null, scriptedSequence_04));
		List<float> fired = new List<float>();
		// Records the time of each firing, to measure the gaps.
		loop.registerForMessage(scriptedSequence_02, () => fired.Add(Time.time));
		Host.RunFrames(60);
		Assert.Empty(fired);
		Send(scriptedSequence_03);
		Host.RunFrames(240);
		// With fewer than two firings no gap is measured, shortest stays 1 and longest 0, and the
		// assertion below fails.
		float shortest = 1f, longest = 0f;
		for (int i = 1; i < fired.Count; i++)
		{
			shortest = Mathf.Min(shortest, fired[i] - fired[i - 1]);
			longest = Mathf.Max(longest, fired[i] - fired[i - 1]);
		}
		// Bounds of 0.19 and 0.42 allow a frame's rounding, 1/60 s, around 0.2 to 0.4; a spread
		// over 0.1 shows the gaps vary rather than repeat.
		Assert.True(shortest > 0.19f && longest < 0.42f && longest - shortest > 0.1f);
		Send(scriptedSequence_04);
		int count = fired.Count;
		Host.RunFrames(60);
		Assert.Equal(count, fired.Count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MessagesReachTheirSendersListenersOrEveryoneAndPropsActOnThem()
	{
		BootGame();
		// Plates at x 3 and 5 keep the triggers apart, so TicTac is in only one at a time.
		GameObject plateA = Plate("PlateA", 3f), plateB = Plate("PlateB", 5f);
		GameObject wall = Piece("Wall", new Vector3(-6f, 1f, 0f)), vines = Piece("Vines", new Vector3(-7f, 1f, 0f));
		DisableObject switcher = Piece("Switcher", Vector3.zero).AddComponent<DisableObject>();
		switcher.m_objects.AddRange(new GameObject[] { wall, vines });
		// Each message names its plate: plate A disables the wall and vines, plate B enables them
		// and, below, fires the sparks.
		switcher.m_disableMessage = Listen(plateA, triggerEnter);
		switcher.m_enableMessage = Listen(plateB, triggerEnter);
		FXSpawner sparks = Piece("Sparks", new Vector3(-5f, 2f, 0f)).AddComponent<FXSpawner>();
		FXManager.FXParameters fx = new FXManager.FXParameters();
		fx.prefab = Scenes.FXPrefab("sparks");
		sparks.m_fx.Add(fx);
		sparks.m_spawnMessage.Add(Listen(plateB, triggerEnter));
		GameObject door = Piece("Door", new Vector3(-8f, 1f, 0f));
		door.AddComponent<Renderer>();
		SpriteAnimation doorAnimation = door.AddComponent<SpriteAnimation>();
		// Playing "open" puts that flipbook's m_diffuse into the renderer's _diffuse.
		doorAnimation.m_animations = new FlipBook[] { Scenes.Animation("closed", 1, 1f, false), Scenes.Animation("open", 4, 0.5f, false) };
		PlayAnimation opener = door.AddComponent<PlayAnimation>();
		PlayAnimation.AnimationMessage open = new PlayAnimation.AnimationMessage();
		open.message = Listen(null, scriptedSequence_01);
		open.animationName = "open";
		opener.m_playMessages.Add(open);
		Host.RunFrames(1);

		// each plate's message reaches only the pieces registered with that plate
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.False(wall.activeSelf || vines.activeSelf);
		// Plate A sends triggerEnter too, but the sparks listen only to plate B.
		Assert.Empty(Host.FindAll<ParticleSystem>());
		TicTac.teleportTo(new Vector3(5f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.True(wall.activeSelf && vines.activeSelf);
		Assert.Single(Host.FindAll<ParticleSystem>());
		Assert.Equal(new Vector3(-5f, 2f, 0f), Host.FindAll<ParticleSystem>()[0].transform.position);

		// a message without a sender reaches every listener of its type
		Send(scriptedSequence_01);
		Assert.Equal("open", doorAnimation.getCurrentAnimationName());
		Assert.Same(doorAnimation.m_animations[1].m_diffuse, door.renderer.material.GetTexture("_diffuse"));

		// once gone, the pieces no longer listen
		Object.Destroy(switcher);
		Object.Destroy(opener);
		Host.RunFrames(1);
		// Back to "closed", so an opener still listening would show as "open" again.
		doorAnimation.setCurrentAnimation("closed");
		Send(scriptedSequence_01);
		// Plate A would hide the wall again if the switcher still listened.
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.True(wall.activeSelf);
		Assert.Equal("closed", doorAnimation.getCurrentAnimationName());
		Assert.Empty(Host.Exceptions);
	}
}
