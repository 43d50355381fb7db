/*
 * Runs the game without the engine: it reads commands one per line from a script file or from
 * standard input, and turns each command into simulated input followed by some Host frames.
 * Start-up registers the scene builders, loads the loader scene and runs one frame, so that the
 * loader's scripts wake and start before the first state is printed. The loop stops at the end of
 * input or once the game has quit. After each command it reports any input that nothing on screen
 * took. The exit code is always 0.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The start: does what the engine would (builds the scenes, runs the frames, feeds the input) and prints what happens.
// Usage: Souvenirs.Example localConfigAndSaves [script]   (lines from the script, or standard input)
public static class Program
{
	public static int Main(string[] args)
	{
		string scriptPath = null;
		foreach (string arg in args)
		{
			// Any argument other than the three switches is taken as the script, and a later one
			// replaces an earlier one.
			if (arg != "localConfigAndSaves" && arg != "profileConfigAndSaves" && arg != "-popupwindow")
			{
				// The path is resolved here, before the working directory moves to the game
				// folder, so a relative script path still means the caller's folder.
				scriptPath = Path.GetFullPath(arg);
			}
		}
		TextReader input = scriptPath != null ? new StreamReader(scriptPath) : Console.In;

		// The game runs from its own folder, where its data (locales/) ships.
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		Console.WriteLine("Game folder: " + Directory.GetCurrentDirectory());

		Scenes.Register();
		Application.LoadLevelAdditive("loader");
		// This one frame runs the loader scripts' Start and a first Update before the spawn is
		// read.
		Host.RunFrames(1);
		Console.WriteLine("Loaded " + SceneManager.ms_currentSceneName + ", spawn " + SceneManager.ms_spawnIndex);
		PrintState();

		string line;
		// HasQuit is tested before reading, so after "quit" no further line is consumed.
		while (!Host.HasQuit && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are script comments.
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			Run(line);
			foreach (string missed in Host.TakeMissed())
			{
				Console.WriteLine("  (nothing on screen took: " + missed + ")");
			}
		}
		if (!Host.HasQuit)
		{
			// Quitting through Application sends OnApplicationQuit even when the input simply ran
			// out.
			Application.Quit();
		}
		Console.WriteLine("Game ended.");
		return 0;
	}

	private static void Run(string line)
	{
		// The split is at the first space only, so "type hello world" types "hello world".
		string[] words = line.Split(new char[] { ' ' }, 2);
		string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "press":
				Host.Press(Key(argument));
				Host.RunFrames(1);
				break;
			case "release":
				Host.Release(Key(argument));
				Host.RunFrames(1);
				break;
			case "tap":
				Host.Press(Key(argument));
				Host.RunFrames(1);
				Host.Release(Key(argument));
				Host.RunFrames(1);
				break;
			case "wait":
				Host.RunFrames(int.Parse(argument));
				break;
			// A click is taken in the next frame; one frame more and the screen shows what it did.
			case "click":
				Host.Click(argument);
				Host.RunFrames(2);
				break;
			case "doubleclick":
				Host.Click(argument);
				Host.RunFrames(1);
				Host.Click(argument);
				Host.RunFrames(2);
				break;
			case "type":
				Host.Type(argument);
				Host.RunFrames(1);
				break;
			case "slider":
				string[] slider = argument.Split(new char[] { ' ' }, 2);
				// The value comes first and the name, which may contain spaces, comes last:
				// "slider 0.5 Music volume".
				Host.SetSlider(slider[1], float.Parse(slider[0], CultureInfo.InvariantCulture));
				Host.RunFrames(1);
				break;
			case "axis":
				string[] axis = argument.Split(' ');
				// Axis and mouse run no frame, so they take effect in the next command's frames.
				Host.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				break;
			case "mouse":
				string[] mouse = argument.Split(' ');
				Host.SetMousePosition(new Vector3(float.Parse(mouse[0], CultureInfo.InvariantCulture), float.Parse(mouse[1], CultureInfo.InvariantCulture), 0f));
				break;
			case "screen":
				foreach (string text in Host.ScreenTexts)
				{
					Console.WriteLine("  " + text.Replace("\r\n", " / ").Replace("\n", " / "));
				}
				break;
			case "state":
				PrintState();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("  unknown command; use press, release, tap, wait, click, doubleclick, type, slider, axis, mouse, screen, state or quit");
				break;
		}
	}

	private static KeyCode Key(string name)
	{
		int code;
		// A number is cast straight to a KeyCode; otherwise the name is matched ignoring case
		// ("tap space"), and an unknown name throws.
		return int.TryParse(name, out code) ? (KeyCode)code : (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	private static void PrintState()
	{
		TicTacManager ticTac = TicTacManager.getInstance();
		Vector3 position = ticTac.transform.position;
		// The invariant culture keeps a dot as the decimal mark whatever the machine's locale.
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  TicTac: {0} / {1} at ({2:0.00}, {3:0.00}), deaths {4}, waves {5}, rocks {6}, time {7:0.00}s",
			ticTac.getState(), ticTac.getSubState(), position.x, position.y, ticTac.getDeathCount(),
			Host.FindAll<SoundWave>().Count, Host.FindAll<Rock>().Count, Time.time));
	}
}
