/*
 * Each test boots the game through GameTest, builds pieces in it, advances it with Host.RunFrames
 * and then checks the static state that the game code exposes, such as SceneManager's spawn
 * fields, TipTrigger.needGotItMessages and GameManager.isUsingPad.
 */
using UnityEngine;
using Xunit;

// Triggers, control tips, the FX manager and the pad stick's dead zone, in the booted game.
public class TriggerTipEffectAndPadTests : GameTest
{
	[Fact]
	public void TicTacEnteringASpawnTriggerMakesItTheCurrentSpawn()
	{
		BootGame(() =>
		{
			// Spawn 0 is at the origin and spawn 1 at x = 6, so teleporting to x = 6 should move
			// the spawn index from 0 to 1.
			GameObject root = Scenes.LevelRoot(Scenes.Level, new Vector3(0f, 0.46f, 0f), new Vector3(6f, 0.46f, 0f));
			Scenes.Solid("Floor", root, new Vector3(0f, -0.5f, 0f), new Vector3(30f, 1f, 1f));
			root.SetActive(true);
		});
		Assert.Equal(0, SceneManager.ms_spawnIndex);

		TicTac.teleportTo(new Vector3(6f, 0.46f, 0f));
		Host.RunFrames(2);

		Assert.Equal(Scenes.Level, SceneManager.ms_currentSceneName);
		Assert.Equal(1, SceneManager.ms_spawnIndex);
		Assert.Equal(new Vector3(6f, 0.46f, 0f), SceneManager.ms_spawnPosition);
	}

	[Fact]
	public void ATipShowsWhenTicTacEntersAndHidesOnceHeDidIt()
	{
		BootGame();
		Tip tip = Pieces.Tip("right", MessageType.gotItLeftRight, new Vector3(3f, 0.5f, 0f));
		Host.RunFrames(2);
		Assert.False(tip.m_bubble.activeSelf);
		Assert.False(TipTrigger.needGotItMessages());

		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.True(tip.m_bubble.activeSelf);
		Assert.Equal(1, tip.transform.childCount - 6);
		Assert.True(TipTrigger.needGotItMessages());

		// The tip listens for gotItLeftRight, and holding D moves right, which is expected to
		// satisfy it and clear the global need for got-it messages.
		Hold(KeyCode.D, 10);
		Assert.False(tip.m_bubble.activeSelf);
		Assert.False(TipTrigger.needGotItMessages());

		// once done, the tip does not come back
		TicTac.teleportTo(new Vector3(-3f, 0.46f, 0f));
		Host.RunFrames(2);
		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.False(tip.m_bubble.activeSelf);
	}

	[Fact]
	public void ATriggerOnASolidColliderIsMadeATriggerAndReportsTicTac()
	{
		BootGame();
		Tip tip = Pieces.Tip("right", MessageType.gotItLeftRight, new Vector3(3f, 0.5f, 0f));
		Collider box = Host.FindAll<TipTrigger>()[0].collider;
		// The collider is made solid after the tip is built, so the two frames show the trigger
		// setting it back.
		box.isTrigger = false;
		Host.RunFrames(2);
		Assert.True(box.isTrigger);

		TicTac.teleportTo(new Vector3(3f, 0.46f, 0f));
		Host.RunFrames(2);
		Assert.True(tip.m_bubble.activeSelf);
	}

	[Fact]
	public void AnFXSpawnerPlacesItsEffectAtItsOffsetUntilTheEffectEnds()
	{
		BootGame();
		FXManager.FXParameters fx = new FXManager.FXParameters();
		fx.prefab = Scenes.FXPrefab("sparks");
		fx.offset = new Vector3(0f, 1f, 0f);
		fx.duration = 0.5f;
		FXSpawner spawner = Piece("Spawner", new Vector3(2f, 3f, 0f)).AddComponent<FXSpawner>();
		spawner.m_fx.Add(fx);
		// A null sender makes the spawner react to the global broadcast sent below.
		spawner.m_spawnMessage.Add(Listen(null, MessageType.forceCameraDefaultSize));
		Host.RunFrames(1);

		MessageSender.broadcastMessage(MessageType.forceCameraDefaultSize);
		GameObject sparks = GameObject.Find("sparks(Clone)");
		Assert.NotNull(sparks);
		// The spawner sits at (2, 3, 0), and the (0, 1, 0) offset puts the clone at (2, 4, 0).
		Assert.Equal(new Vector3(2f, 4f, 0f), sparks.transform.position);

		Host.RunFrames(40);
		// Unity's overloaded == reports a destroyed object as null, so this shows the effect was
		// removed after its duration.
		Assert.True(sparks == null);
	}

	[Fact]
	public void ThePadStickMovesTicTacOnlyPastItsDeadZone()
	{
		BootGame();
		float start = TicTac.transform.position.x;

		// Tilting the stick to -0.3 is expected to stay inside the dead zone, so TicTac should not
		// move. Tilting it to -0.5 passes the dead zone, moves him left by more than 0.5 and
		// switches the game to pad input.
		Host.SetAxis("joystick00Axis01", -0.3f);
		Host.RunFrames(30);
		Assert.Equal(start, TicTac.transform.position.x);
		Assert.False(GameManager.getInstance().isUsingPad());

		Host.SetAxis("joystick00Axis01", -0.5f);
		Host.RunFrames(30);
		Assert.True(TicTac.transform.position.x < start - 0.5f);
		Assert.True(GameManager.getInstance().isUsingPad());
	}
}
