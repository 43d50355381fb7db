using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine afresh, with the game's files and singletons gone, in the test's folder,
// where the game's locales ship.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		// Engine state and game singletons are static and shared, so every test resets them before
		// it deletes the files it left in the working folder.
		Host.Reset();
		ResetGameStatics();
		foreach (string file in new string[] { "config.cfg", "inputs.cfg", "log.txt" })
		{
			File.Delete(file);
		}
		foreach (string folder in new string[] { "saves", "screenshots", "timelapse" })
		{
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}

	public void Dispose()
	{
		Host.Reset();
		ResetGameStatics();
	}

	// The game's singletons and scene bookkeeping live in static fields.
	protected static void ResetGameStatics()
	{
		MessageSender.clear();
		SceneManager.ms_scenesStatus.Clear();
		SceneManager.ms_currentSceneName = string.Empty;
		SceneManager.ms_spawnIndex = 0;
		SceneManager.ms_spawnPosition = Vector3.zero;
		// Any static field named m_instance or ms_instance in the game's assembly is nulled, so
		// each test builds its singletons afresh.
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				// Const fields are skipped because SetValue cannot write a literal.
				if ((field.Name == "m_instance" || field.Name == "ms_instance") && !field.IsLiteral)
				{
					field.SetValue(null, null);
				}
			}
		}
	}

	// Boots the game as the example does: the loader, a new game in the first level (or the level the test
	// builds under its name), and the controls handed over.
	protected static void BootGame(Action level = null)
	{
		Scenes.Register(true);
		if (level != null)
		{
			Host.RegisterScene(Scenes.Level, level);
		}
		Application.LoadLevelAdditive("loader");
		// The loader gets 20 frames to bring up the level. An exception in any of them fails the
		// boot.
		Host.RunFrames(20);
		Assert.Empty(Host.Exceptions);
	}

	protected static TicTacManager TicTac { get { return TicTacManager.getInstance(); } }

	protected static void Tap(KeyCode key)
	{
		// The press and the release each get a frame of their own, so GetKeyDown and GetKeyUp are
		// each true for exactly one frame.
		Host.Press(key);
		Host.RunFrames(1);
		Host.Release(key);
		Host.RunFrames(1);
	}

	protected static void Hold(KeyCode key, int frames)
	{
		Host.Press(key);
		Host.RunFrames(frames);
		Host.Release(key);
		Host.RunFrames(1);
	}

	// Clicks a control on screen, then runs a frame more so that the screen shows what the click did.
	protected static void Click(string text)
	{
		Host.Click(text);
		Host.RunFrames(1);
		Assert.Empty(Host.TakeMissed());
		Host.RunFrames(1);
	}

	protected static string Line(string key)
	{
		return Localisation.getInstance().getLine(key);
	}

	protected static bool OnScreen(string text)
	{
		foreach (string control in Host.ScreenTexts)
		{
			if (control.Contains(text))
			{
				return true;
			}
		}
		return false;
	}

	// Runs frames until the condition holds, at most the given count; true if it came to hold.
	protected static bool RunUntil(Func<bool> condition, int maxFrames)
	{
		// The condition is checked before each frame. With maxFrames 0 no frame runs.
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			Host.RunFrames(1);
		}
		// The condition is checked once more, so a condition that holds after the last frame
		// counts.
		return condition();
	}

	// A live scene object, built in code as a level would hold it (awoken now, started next frame).
	protected static GameObject Piece(string name, Vector3 position)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.position = position;
		return gameObject;
	}

	protected static GameObject TriggerBox(string name, Vector3 position, Vector3 size)
	{
		GameObject gameObject = Piece(name, position);
		BoxCollider box = gameObject.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return gameObject;
	}

	// A message field as a level sets it: from a sender's MessageSender, or global with no sender.
	protected static Message Listen(GameObject sender, MessageType type)
	{
		Message message = new Message();
		message.m_sender = sender;
		message.m_message = type;
		return message;
	}

	protected static string GameFile(string name)
	{
		return File.ReadAllText(GameManager.getInstance().getBaseDirectory() + name);
	}
}
