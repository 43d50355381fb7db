/*
 * Drives the booted game through simulated keys, axes and mouse positions and checks how the
 * player character, the input manager, rocks and the sprite animation react frame by frame. Each
 * test boots the game (or builds a piece by hand), advances time with Host.RunFrames or RunUntil,
 * and then reads the state, substate, position and material of TicTac. The small helpers at the
 * top share the input manager, the main camera and a fresh rock list. Press and Release only
 * change what the next frame sees, so each assertion is placed after the frame the change takes
 * effect in.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The player's jobs: the key and pad mapping, locomotion, ivy, ledges, rocks and the flipbook animation,
// played through the keys, the axes and the mouse on the booted game.
public partial class PlayTests : GameTest
{
	private static InputManager Inputs { get { return InputManager.getInstance(); } }

	private static Camera MainCamera { get { return CameraManager.getInstance().getCameraObject().camera; } }

	/// <summary>
	/// The scene is searched again on each access, so the count and items reflect rocks spawned or
	/// destroyed since the last read.
	/// </summary>
	private static List<Rock> Rocks { get { return Host.FindAll<Rock>(); } }

	// Presses the key and runs the frame it takes effect in; the release takes effect with the next frame.
	private static void PressOneFrame(KeyCode key)
	{
		Host.Press(key);
		Host.RunFrames(1);
		Host.Release(key);
	}

	// The mouse put at a screen offset from TicTac, as the camera shows him now.
	private static void AimMouse(float x, float y)
	{
		// The offset is in screen pixels from TicTac's projected point, and Unity's screen y grows
		// upward. For example, AimMouse(100f, -100f) puts the cursor right of and below him, which
		// the rock test expects as the direction (1, -1).
		Host.SetMousePosition(MainCamera.WorldToScreenPoint(TicTac.transform.position) + new Vector3(x, y, 0f));
	}

	private static void AssertNear(Vector3 expected, Vector3 actual)
	{
		// The check is on the length of the difference, so all three axes together must lie within
		// 0.001; the message prints both vectors when it fails.
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " but got " + actual);
	}

	private static Texture AnimationTexture(string name)
	{
		// Returns the diffuse texture of the first flipbook with that name, or null when none
		// matches.
		foreach (FlipBook flipBook in TicTac.GetComponent<SpriteAnimation>().m_animations)
		{
			if (flipBook.m_name == name)
			{
				return flipBook.m_diffuse;
			}
		}
		return null;
	}

	// ----- 1. Key/pad mapping -----

	[Fact]
	public void EachCommandFollowsItsKeyFrameByFrameAndThePadHidesTheCursor()
	{
		BootGame();
		// On a French system language the left and up commands move to Q and Z, the AZERTY
		// positions; every other command keeps one fixed key.
		bool french = Application.systemLanguage == SystemLanguage.French;
		Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
			{ "left", french ? KeyCode.Q : KeyCode.A }, { "up", french ? KeyCode.Z : KeyCode.W }, { "right", KeyCode.D },
			{ "down", KeyCode.S }, { "jump", KeyCode.Space }, { "moveView", KeyCode.Mouse1 }, { "resetCamera", KeyCode.Mouse2 },
			{ "throwRock", KeyCode.Mouse0 }, { "silence", KeyCode.E }, { "stickThrowToggle", KeyCode.T },
			{ "aimLeft", KeyCode.LeftArrow }, { "aimRight", KeyCode.RightArrow }, { "aimUp", KeyCode.UpArrow }, { "aimDown", KeyCode.DownArrow } };
		// Both key sets are sorted before comparing, so order does not matter, but the input
		// manager must define exactly these fourteen commands, no more and no fewer.
		Assert.Equal(new SortedSet<string>(keys.Keys), new SortedSet<string>(Inputs.m_commands.Keys));

		foreach (KeyValuePair<string, KeyCode> command in keys)
		{
			Host.Press(command.Value);
			Host.RunFrames(1);
			// Each command goes through four frames: pressed and just pressed on the press frame,
			// only pressed on the next, just released on the release frame, and plain released
			// after that.
			Assert.True(Inputs.isJustPressed(command.Key) && Inputs.isPressed(command.Key), command.Key);
			Host.RunFrames(1);
			Assert.True(!Inputs.isJustPressed(command.Key) && Inputs.isPressed(command.Key), command.Key);
			Host.Release(command.Value);
			Host.RunFrames(1);
			Assert.True(Inputs.isJustReleased(command.Key) && !Inputs.isPressed(command.Key), command.Key);
			Host.RunFrames(1);
			Assert.False(Inputs.isJustReleased(command.Key), command.Key);
		}
		// Keyboard and mouse alone must leave the game in keyboard mode with the cursor visible.
		Assert.False(GameManager.getInstance().isUsingPad());
		Assert.True(Screen.showCursor);

		// the left stick pushed right is the right command, played with a pad: the cursor hides
		Host.SetAxis("joystick00Axis01", 1f);
		Host.RunFrames(1);
		Assert.True(Inputs.isJustPressed("right"));
		// The stick at full deflection reports an axis value of exactly 1 for right, not just a
		// pressed state.
		Assert.Equal(1f, Inputs.getAxisValue("right"));
		Assert.True(GameManager.getInstance().isUsingPad());
		Assert.False(Screen.showCursor);
		Host.SetAxis("joystick00Axis01", 0f);
		// One keyboard press is enough to switch back out of pad mode and show the cursor again.
		PressOneFrame(KeyCode.S);
		Assert.False(GameManager.getInstance().isUsingPad());
		Assert.True(Screen.showCursor);
		// This extra frame lets S's release take effect before the pause starts.
		Host.RunFrames(1);

		// paused, the clock stands still and so do the commands; the cursor shows
		GameManager.getInstance().pauseGame(true);
		Host.Press(KeyCode.D);
		Host.RunFrames(3);
		Assert.False(Inputs.isPressed("right"));
		Assert.True(Screen.showCursor);
		GameManager.getInstance().pauseGame(false);
		Host.RunFrames(1);
		// After unpausing, the still-held D is seen as a fresh press, because the paused frames
		// never recorded it.
		Assert.True(Inputs.isJustPressed("right"));
	}

	// ----- 3. Locomotion, sit and sleep -----

	[Fact]
	public void TicTacRunsStopsJumpsAndLandsAndAWallStopsHim()
	{
		BootGame();
		Assert.Equal(TicTacSubStates.idle, TicTac.getSubState());
		Host.Press(KeyCode.D);
		Host.RunFrames(30);
		Assert.Equal(TicTacStates.onGround, TicTac.getState());
		Assert.Equal(TicTacSubStates.running, TicTac.getSubState());
		float x = TicTac.transform.position.x;
		// Thirty frames of running must carry him more than half a unit right of where he booted.
		Assert.True(x > 0.5f);
		Host.Release(KeyCode.D);
		Host.RunFrames(15);
		Assert.Equal(TicTacSubStates.idle, TicTac.getSubState());
		x = TicTac.transform.position.x;
		Host.RunFrames(5);
		// Five more idle frames with an unchanged x show he has fully stopped, not merely slowed.
		Assert.Equal(x, TicTac.transform.position.x);

		PressOneFrame(KeyCode.Space);
		Assert.Equal(TicTacStates.inAir, TicTac.getState());
		Assert.Equal(TicTacSubStates.jumping, TicTac.getSubState());
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.falling, 60));
		// At the top of the jump he is above 1.5, and landing brings him back to 0.45 within 0.01.
		Assert.True(TicTac.transform.position.y > 1.5f);
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onGround, 60));
		Assert.Equal(TicTacSubStates.idle, TicTac.getSubState());
		Assert.True(Mathf.Abs(TicTac.transform.position.y - 0.45f) < 0.01f);

		// a wall two steps ahead: running or jumping into it, TicTac stays on his side
		GameObject wall = Piece("Wall", new Vector3(x + 2f, 2f, 0f));
		wall.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
		// The wall is centred two units ahead and is one unit wide, so its near face is at x +
		// 1.5; he must stop within 0.1 below a point 0.2 short of that face.
		float stop = x + 1.5f - 0.2f;
		Host.Press(KeyCode.D);
		Host.RunFrames(90);
		Assert.True(TicTac.transform.position.x <= stop && TicTac.transform.position.x > stop - 0.1f);
		PressOneFrame(KeyCode.Space);
		Host.RunFrames(30);
		Assert.Equal(TicTacStates.inAir, TicTac.getState());
		// Jumping against the wall must not carry him past the same stop, and his horizontal speed
		// stays under 0.1.
		Assert.True(TicTac.transform.position.x <= stop + 1e-3f);
		Assert.True(TicTac.getCurrentSpeed().x < 0.1f);

		// TicTac gone, the mask and void messages no longer reach him nor his material
		TicTacManager ticTac = TicTac;
		Material material = ticTac.renderer.material;
		// The reference and the material are kept so they can still be checked after the object is
		// destroyed; Destroy only acts at the end of the frame, hence the frame that follows.
		Object.Destroy(ticTac.gameObject);
		Host.RunFrames(1);
		MessageSender.broadcastMessage(MessageType.enableMask);
		MessageSender.broadcastMessage(MessageType.enterVoid);
		// The colour stays black and the void flag stays false, showing the destroyed TicTac no
		// longer reacts to either broadcast.
		Assert.Equal(new Color(0f, 0f, 0f), material.GetColor("_color"));
		Assert.False(ticTac.isInVoid());
	}

	[Fact]
	public void DownSitsThenTicTacSleepsIdlingSitsAndAnyInputStandsHimUp()
	{
		BootGame();
		PressOneFrame(KeyCode.S);
		Assert.Equal(TicTacSubStates.sitting, TicTac.getSubState());
		// After 170 frames he is still sitting, and he must fall asleep within the next 20, so the
		// sleep delay lies in that window.
		Host.RunFrames(170);
		Assert.Equal(TicTacSubStates.sitting, TicTac.getSubState());
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.sleeping, 20));
		float x = TicTac.transform.position.x;
		PressOneFrame(KeyCode.D);
		Assert.Equal(TicTacSubStates.standingUp, TicTac.getSubState());
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.idle, 40));
		// Standing up from sleep must not move him sideways, even though the key that woke him was
		// right.
		Assert.Equal(x, TicTac.transform.position.x);

		// idling longer than m_durationBeforeSitting sits him down by himself
		TicTac.m_durationBeforeSitting = 1f;
		// With the idle delay set to one second, he is still idle after 55 frames and must sit
		// within the next 10.
		Host.RunFrames(55);
		Assert.Equal(TicTacSubStates.idle, TicTac.getSubState());
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.sitting, 10));
		PressOneFrame(KeyCode.W);
		Assert.Equal(TicTacSubStates.standingUp, TicTac.getSubState());
	}

	[Fact]
	public void ASlopeSteeperThanFortyFiveDegreesSlidesTicTacDown()
	{
		BootGame();
		// the ball's side under TicTac leans at about 53 degrees
		Piece("Ball", new Vector3(3f, 3f, 0f)).AddComponent<SphereCollider>().radius = 2f;
		TicTac.teleportTo(new Vector3(1.2f, 6f, 0f));
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onSlope, 60));
		Assert.Equal(TicTacSubStates.sliding, TicTac.getSubState());
		Vector3 start = TicTac.transform.position;
		Host.RunFrames(4);
		Assert.Equal(TicTacStates.onSlope, TicTac.getState());
		// Over four frames he must move at least 0.05 left and 0.1 down, and face left (x scale
		// -1).
		Assert.True(TicTac.transform.position.x < start.x - 0.05f && TicTac.transform.position.y < start.y - 0.1f);
		Assert.Equal(-1f, TicTac.transform.localScale.x);

		// a gentle part of the ball (about 40 degrees) holds him
		TicTac.teleportTo(new Vector3(1.5f, 6f, 0f));
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onGround, 60));
		Host.RunFrames(10);
		Assert.Equal(TicTacStates.onGround, TicTac.getState());
		// On the gentler spot his x stays exactly 1.5 for ten frames, showing no slide at all.
		Assert.Equal(1.5f, TicTac.transform.position.x);
	}

	// ----- 4. Ivy climbing -----

	[Fact]
	public void UpClimbsTheIvyToItsTopAndJumpLeavesItWithASideBoostOrDropsWithDown()
	{
		BootGame();
		// The trigger is centred at 1.9 and four units tall, so it spans -0.1 to 3.9 and contains
		// TicTac standing at 0.46.
		GameObject ivy = TriggerBox("Ivy", new Vector3(3f, 1.9f, 0f), new Vector3(1f, 4f, 1f));
		ivy.AddComponent<ClimbZone>();
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(3);
		Assert.True(TicTac.isInClimbZone());
		Assert.Equal(TicTacStates.onGround, TicTac.getState());

		Host.Press(KeyCode.W);
		Host.RunFrames(1);
		Assert.Equal(TicTacStates.climbing, TicTac.getState());
		Assert.Equal(TicTacSubStates.climbing, TicTac.getSubState());
		Host.RunFrames(200);
		// The top he can reach is the zone's top, 3.9, less 0.45, which gives 3.45; he must end
		// within 0.02 below it after 200 frames of holding up.
		float top = ivy.collider.bounds.max.y - 0.45f;
		Assert.True(TicTac.transform.position.y <= top && TicTac.transform.position.y > top - 0.02f);
		Host.Release(KeyCode.W);
		Host.RunFrames(1);
		Assert.Equal(TicTacSubStates.idleClimbing, TicTac.getSubState());

		AimMouse(-100f, 0f);
		PressOneFrame(KeyCode.Mouse0);
		Assert.Equal(TicTacSubStates.climbingThrow, TicTac.getSubState());
		// Aiming left from the ivy spawns the rock 0.2 to his left.
		AssertNear(TicTac.transform.position + new Vector3(-0.2f, 0f, 0f), Rocks[0].transform.position);
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.idleClimbing, 30));

		// jump with a side: off the ivy faster than he runs
		Host.Press(KeyCode.D);
		PressOneFrame(KeyCode.Space);
		Assert.Equal(TicTacStates.inAir, TicTac.getState());
		Assert.Equal(TicTacSubStates.jumping, TicTac.getSubState());
		// A side-held jump off the ivy must give more horizontal speed than his normal run speed.
		Assert.True(TicTac.getCurrentSpeed().x > TicTacMovements.getInstance().m_horizontalSpeed);
		Host.Release(KeyCode.D);
		Host.RunFrames(60);
		Assert.False(TicTac.isInClimbZone());

		// back on the ivy, jump with down drops him
		TicTac.teleportTo(new Vector3(3f, 2f, 0f));
		// Teleporting into the ivy at height 2 puts him back on it within three frames, with no
		// key pressed.
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.climbing, 3));
		Host.Press(KeyCode.S);
		PressOneFrame(KeyCode.Space);
		Assert.Equal(TicTacStates.inAir, TicTac.getState());
		Assert.Equal(TicTacSubStates.falling, TicTac.getSubState());
		Host.Release(KeyCode.S);
		Host.RunFrames(5);
		Assert.Equal(TicTacStates.inAir, TicTac.getState());
		// Down plus jump drops him straight into a fall, and he keeps falling below the height he
		// left from.
		Assert.True(TicTac.transform.position.y < 2f);
	}

	[Fact]
	public void TheIvyCatchesTicTacInTheAirOnlyWhenAutoGrabIsOn()
	{
		BootGame();
		// ivy from 0.5 above the ground: standing under it, TicTac is not in it
		TriggerBox("Ivy", new Vector3(2f, 2.5f, 0f), new Vector3(1f, 4f, 1f)).AddComponent<ClimbZone>();
		TicTac.teleportTo(new Vector3(2f, 0.46f, 0f));
		Host.RunFrames(2);
		// The config file and group are chosen first because the set calls that follow pass only a
		// key and a value.
		GameData.getInstance().setCurrentFileAndGroupName("config.cfg", "game");
		GameData.getInstance().set("autoGrabIvy", false);
		PressOneFrame(KeyCode.Space);
		// With auto-grab off, a jump through the ivy must not start climbing within 60 frames.
		Assert.False(RunUntil(() => TicTac.getState() == TicTacStates.climbing, 60));
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onGround, 30));

		GameData.getInstance().set("autoGrabIvy", true);
		PressOneFrame(KeyCode.Space);
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.climbing, 60));
		Host.RunFrames(30);
		Assert.Equal(TicTacSubStates.idleClimbing, TicTac.getSubState());
		// With auto-grab on, the same jump catches the ivy, and he settles into idle climbing
		// above height 1.
		Assert.True(TicTac.transform.position.y > 1f);
	}

	// ----- 5. Ledge grab -----

	// A platform ending at x = 0 over a low floor, and a ledge zone just past its edge.
	private static LedgeZone BootOnALedgePlatform()
	{
		BootGame(() =>
		{
			GameObject root = Scenes.LevelRoot(Scenes.Level, new Vector3(-1f, 0.46f, 0f));
			// The platform is centred at -5 and ten units wide, so its top surface ends at x 0;
			// the low floor's top is at -4.
			Scenes.Solid("Platform", root, new Vector3(-5f, -0.5f, 0f), new Vector3(10f, 1f, 1f));
			Scenes.Solid("Low", root, new Vector3(5f, -4.5f, 0f), new Vector3(20f, 1f, 1f));
			root.SetActive(true);
		});
		// The ledge zone spans x 0.1 to 0.4 and y -0.4 to 0.6, just past the platform's edge.
		LedgeZone ledge = TriggerBox("Ledge", new Vector3(0.25f, 0.1f, 0f), new Vector3(0.3f, 1f, 1f)).AddComponent<LedgeZone>();
		// A direction of -1 makes him hang facing back toward the platform, which the test checks
		// as an x scale of -1.
		ledge.m_toLedgeDirection = -1f;
		return ledge;
	}

	[Fact]
	public void WalkingOffTheEdgeHangsTicTacOnTheLedgeWhereHeThrowsJumpsOrDrops()
	{
		LedgeZone ledge = BootOnALedgePlatform();
		Host.Press(KeyCode.D);
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onLedge, 60));
		Assert.Equal(TicTacSubStates.onLedge, TicTac.getSubState());
		Host.RunFrames(5);
		Host.Release(KeyCode.D);
		// Hanging snaps him exactly onto the ledge zone's position, and holding the key five more
		// frames does not move him off it.
		Assert.Equal(ledge.transform.position, TicTac.transform.position);
		Assert.Equal(-1f, TicTac.transform.localScale.x);

		// the rock leaves on his back, away from the wall
		AimMouse(100f, 0f);
		PressOneFrame(KeyCode.Mouse0);
		Assert.Equal(TicTacSubStates.ledgeThrow, TicTac.getSubState());
		// Aimed right, away from the platform, the rock starts 0.2 right of the ledge point.
		AssertNear(ledge.transform.position + new Vector3(0.2f, 0f, 0f), Rocks[0].transform.position);
		Assert.True(RunUntil(() => TicTac.getSubState() == TicTacSubStates.onLedge, 30));
		Assert.Equal(ledge.transform.position, TicTac.transform.position);

		PressOneFrame(KeyCode.Space);
		Assert.Equal(TicTacSubStates.jumping, TicTac.getSubState());
		Host.RunFrames(10);
		// Ten frames after jumping from the ledge he must be more than 0.3 above it.
		Assert.True(TicTac.transform.position.y > ledge.transform.position.y + 0.3f);

		TicTac.teleportTo(new Vector3(-1f, 0.46f, 0f));
		Host.Press(KeyCode.D);
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onLedge, 90));
		Host.Release(KeyCode.D);
		Host.Press(KeyCode.S);
		Host.RunFrames(1);
		// Down alone lets go on the same frame, and twenty frames later he is more than 0.3 below
		// the ledge.
		Assert.Equal(TicTacSubStates.falling, TicTac.getSubState());
		Host.Release(KeyCode.S);
		Host.RunFrames(20);
		Assert.Equal(TicTacStates.inAir, TicTac.getState());
		Assert.True(TicTac.transform.position.y < ledge.transform.position.y - 0.3f);
	}

	[Fact]
	public void ALetGoZoneOrAnInactiveLedgeLetsTicTacFall()
	{
		LedgeZone ledge = BootOnALedgePlatform();
		// This zone spans x -0.5 to 1.5 and y -0.5 to 1.5, so it covers the whole ledge zone.
		GameObject letGo = TriggerBox("LetGo", new Vector3(0.5f, 0.5f, 0f), new Vector3(2f, 2f, 1f));
		letGo.tag = "letGoLedgeZone";
		Host.Press(KeyCode.D);
		Host.RunFrames(90);
		// D stays held through the whole test, so each teleport walks him right again. With the
		// let-go zone in place he drops past y -1 instead of hanging.
		Assert.True(TicTac.transform.position.y < -1f);

		letGo.SetActive(false);
		ledge.setIsActive(false);
		TicTac.teleportTo(new Vector3(-1f, 0.46f, 0f));
		Host.RunFrames(90);
		Assert.True(TicTac.transform.position.y < -1f);

		ledge.setIsActive(true);
		TicTac.teleportTo(new Vector3(-1f, 0.46f, 0f));
		// Reactivating the ledge is enough for the next walk off the edge to hang him again.
		Assert.True(RunUntil(() => TicTac.getState() == TicTacStates.onLedge, 60));
	}

	// ----- 6. Rock throwing -----

	[Fact]
	public void TheMouseThrowsUpToThreeRocksAndTheFourthReplacesTheOldestLeavingAGhost()
	{
		BootGame();
		Host.RunFrames(30);
		// A rock thrown while standing starts 0.2 right of him, at hand height.
		Vector3 hand = TicTac.transform.position + new Vector3(0.2f, 0f, 0f);
		AimMouse(100f, -100f);
		PressOneFrame(KeyCode.Mouse0);
		Rock first = Rocks[0];
		AssertNear(hand, first.transform.position);
		// A rock leaves at speed 10 along the aim direction; here that is (1, -1) normalised,
		// about (7.07, -7.07, 0).
		AssertNear(new Vector3(1f, -1f, 0f).normalized * 10f, first.rigidbody.velocity);
		// The thrown rock carries its own sound wave as a child object.
		Assert.Contains(Host.FindAll<SoundWave>(), wave => wave.transform.parent == first.transform);

		// it lands with a wave and a sound
		Host.RunFrames(6);
		Assert.NotNull(GameObject.Find("rockImpact(Clone)"));
		// On landing a separate wave appears with no parent, at the rock's x.
		Assert.Contains(Host.FindAll<SoundWave>(), wave => wave.transform.parent == null && wave.transform.position.x == first.transform.position.x);
		Assert.Null(GameObject.Find("ceilingDust(Clone)"));

		// half a second between throws
		Host.RunFrames(15);
		PressOneFrame(KeyCode.Mouse0);
		// The second press comes 22 frames after the first, too early under the default delay, so
		// no new rock appears.
		Assert.Single(Rocks);

		// three rocks out: at a quicker rate, a fourth waits for the oldest to be 1.5 s old
		TicTacThrow.getInstance().m_fireRate = 0.25f;
		for (int i = 0; i < 3; i++)
		{
			Host.RunFrames(16);
			PressOneFrame(KeyCode.Mouse0);
		}
		// Three loop presses leave only three rocks in total, so one of them was refused: with
		// three rocks out, a fourth is not allowed yet.
		Assert.Equal(3, Rocks.Count);
		Assert.Null(GameObject.Find("RockGhost(Clone)"));
		Vector3 resting = first.transform.position;
		// a zone that keeps rocks from staying, left for a while and then moved away, no longer holds the rock
		GameObject zone = TriggerBox("NoGhostZone", resting, new Vector3(0.5f, 0.5f, 1f));
		// The tag marks a zone that keeps a rock from settling; it sits on the resting rock for
		// five frames and is then moved ten units up.
		zone.tag = "preventStaticRockZone";
		Host.RunFrames(5);
		zone.transform.position += new Vector3(0f, 10f, 0f);
		Host.RunFrames(30);
		PressOneFrame(KeyCode.Mouse0);
		Host.RunFrames(1);
		// Unity's == reports a destroyed object as null, which Assert.Null would not detect on the
		// kept reference; the oldest rock is gone, and a ghost marks where it rested.
		Assert.True(first == null);
		Assert.Equal(3, Rocks.Count);
		Assert.Equal(resting, GameObject.Find("RockGhost(Clone)").transform.position);
	}

	[Fact]
	public void ARockOnTheCeilingRaisesDustAndMessagesStopAndAllowThrowing()
	{
		BootGame();
		// The ceiling is centred at 2.5 and one unit thick, so its underside is at 2.
		Piece("Ceiling", new Vector3(0f, 2.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 1f);
		MessageSender.broadcastMessage(MessageType.preventToThrowRocks);
		Host.RunFrames(30);
		AimMouse(0f, 100f);
		PressOneFrame(KeyCode.Mouse0);
		// While throwing is prevented, a click spawns no rock and he stays idle instead of
		// entering the throwing substate.
		Assert.Empty(Rocks);
		Assert.Equal(TicTacSubStates.idle, TicTac.getSubState());

		MessageSender.broadcastMessage(MessageType.allowToThrowRocks);
		// One frame passes after allowing throws so the message is in effect before the click.
		Host.RunFrames(1);
		PressOneFrame(KeyCode.Mouse0);
		Assert.Equal(TicTacSubStates.throwing, TicTac.getSubState());
		Rock rock = Rocks[0];
		AssertNear(new Vector3(0f, 10f, 0f), rock.rigidbody.velocity);
		Assert.True(RunUntil(() => GameObject.Find("ceilingDust(Clone)") != null, 20));
		// Dust appears when the rock reaches the ceiling, so the rock is then near its underside,
		// above 1.9.
		Assert.True(rock.transform.position.y > 1.9f);
		Assert.NotNull(GameObject.Find("rockImpact(Clone)"));
		// The impact wave is left unparented at the rock's height, within 0.001.
		Assert.Contains(Host.FindAll<SoundWave>(), wave => wave.transform.parent == null && Mathf.Abs(wave.transform.position.y - rock.transform.position.y) < 1e-3f);

		// TicTac gone, the messages no longer reach his thrower
		TicTacThrow thrower = TicTacThrow.getInstance();
		Object.Destroy(TicTac.gameObject);
		Host.RunFrames(1);
		MessageSender.broadcastMessage(MessageType.preventToThrowRocks);
		// Reading the field still works on the destroyed component, and it stays true, showing the
		// broadcast no longer reached it.
		Assert.True(thrower.m_isAllowedToThrowRocks);
	}

	[Fact]
	public void ARightStickFlickThrowsUnlessTIsOnAndThenTheButtonThrowsAlongTheStick()
	{
		BootGame();
		Host.RunFrames(30);
		Host.SetAxis("joystick00Axis04", 1f);
		Host.RunFrames(1);
		Assert.Single(Rocks);
		// A full flick of right stick axis 4 throws at once, at speed 10 along +x, with no button.
		AssertNear(new Vector3(10f, 0f, 0f), Rocks[0].rigidbody.velocity);
		Host.SetAxis("joystick00Axis04", 0f);
		// Forty idle frames let the throw delay pass before the next part.
		Host.RunFrames(40);

		Assert.False(GameData.getInstance().getBool("config.cfg", "game", "padFireWithAButton"));
		PressOneFrame(KeyCode.T);
		// The toggle command flips the padFireWithAButton setting stored in the config data.
		Assert.True(GameData.getInstance().getBool("config.cfg", "game", "padFireWithAButton"));
		Host.RunFrames(1);
		Host.SetAxis("joystick00Axis05", -1f);
		Host.RunFrames(5);
		// With the toggle on, pushing axis 5 only aims, so no new rock is thrown.
		Assert.Single(Rocks);
		PressOneFrame(KeyCode.JoystickButton5);
		Assert.True(GameManager.getInstance().isUsingPad());
		Assert.Equal(2, Rocks.Count);
		// The button then throws along the stick; axis 5 at -1 gives straight up, (0, 10, 0).
		AssertNear(new Vector3(0f, 10f, 0f), Rocks[1].rigidbody.velocity);
	}

	// ----- 7. Flipbook animation -----

	[Fact]
	public void TheSubStatePicksTheFlipbookWhoseFramesStepTheDiffuseOffsetAndTicTacFacesHisWay()
	{
		BootGame();
		Material material = TicTac.renderer.material;
		Assert.Same(AnimationTexture("idle"), material.GetTexture("_diffuse"));

		Host.Press(KeyCode.A);
		Host.RunFrames(12);
		Assert.Same(AnimationTexture("run"), material.GetTexture("_diffuse"));
		Assert.Equal(-1f, TicTac.transform.localScale.x);
		// The diffuse scale shows one of eight columns and one row, each shrunk slightly: 1/8 -
		// 0.5/512 wide and 1 - 0.5/64 tall.
		Assert.Equal(new Vector2(1f / 8f - 0.5f / 512f, 1f - 0.5f / 64f), material.GetTextureScale("_diffuse"));
		// run: 8 frames in 0.6 s, a frame every 4.5 game frames
		List<float> offsets = new List<float>();
		// At 4.5 game frames per animation frame, 36 frames cover exactly 8 animation frames, so
		// every offset of the run should appear once.
		for (int i = 0; i < 36; i++)
		{
			Host.RunFrames(1);
			float offset = material.GetTextureOffset("_diffuse").x;
			if (!offsets.Contains(offset))
			{
				offsets.Add(offset);
			}
		}
		Assert.Equal(8, offsets.Count);
		foreach (float offset in offsets)
		{
			// Each offset must be a whole multiple of 1/8 to three decimals; for example, 0.375
			// times 8 gives 3.
			Assert.Equal(Mathf.Floor(offset * 8f + 0.5f), offset * 8f, 3);
		}
		Host.Release(KeyCode.A);
		Host.Press(KeyCode.D);
		Host.RunFrames(20);
		// Twenty frames holding right turn him back to face right.
		Assert.Equal(1f, TicTac.transform.localScale.x);
		Host.Release(KeyCode.D);

		PressOneFrame(KeyCode.Space);
		Assert.Same(AnimationTexture("jump"), material.GetTexture("_diffuse"));
	}

	[Fact]
	public void AGridFlipbookWalksItsRowsAndOnlyALoopStartsOver()
	{
		GameObject sprite = Piece("Sprite", Vector3.zero);
		sprite.AddComponent<Renderer>();
		SpriteAnimation animation = sprite.AddComponent<SpriteAnimation>();
		// Six frames in 0.6 s give 0.1 s per frame, laid out in three columns and two rows, and
		// the animation does not loop.
		FlipBook grid = Scenes.Animation("grid", 6, 0.6f, false);
		grid.m_columnCount = 3;
		grid.m_rowCount = 2;
		FlipBook loop = Scenes.Animation("loop", 4, 0.4f, true);
		animation.m_animations = new FlipBook[] { grid, loop };
		Material material = sprite.renderer.material;

		List<Vector2> seen = new List<Vector2>();
		for (int i = 0; i < 45; i++)
		{
			Host.RunFrames(1);
			Vector2 offset = material.GetTextureOffset("_diffuse");
			// Only changes are recorded, so a non-looping flipbook that holds its last frame adds
			// nothing more, while a restart would add (0, 0) again and fail the comparison.
			if (seen.Count == 0 || seen[seen.Count - 1] != offset)
			{
				seen.Add(offset);
			}
		}
		List<Vector2> frames = new List<Vector2>();
		for (int i = 0; i < 6; i++)
		{
			// Frame i sits at column i % 3 and row i / 3; for example, i = 4 gives (1/3, 0.5).
			frames.Add(new Vector2(1f / 3f * (i % 3), 0.5f * (i / 3)));
		}
		Assert.Equal(frames, seen);
		Assert.True(animation.isCurrentAnimationFinished());

		animation.setCurrentAnimation("loop");
		Assert.Same(loop.m_diffuse, material.GetTexture("_diffuse"));
		// Four frames in 0.4 s give 0.1 s per frame; 25 frames run past one full cycle, so a loop
		// wraps to a first-column frame with x offset 0 and is still not finished.
		Host.RunFrames(25);
		Assert.Equal(0f, material.GetTextureOffset("_diffuse").x);
		Assert.False(animation.isCurrentAnimationFinished());
	}
}
