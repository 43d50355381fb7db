// Stand-in for the Unity engine: the host-side members, used by the start (example/) and the tests, never by the game.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<string> ms_missed = new List<string>();
		internal static List<Exception> ms_exceptions = new List<Exception>();

		// Scenes are built in code: the builder runs when the game loads the scene by name.
		public static void RegisterScene(string name, Action builder) { Application.ms_sceneBuilders[name] = builder; }

		// A prefab: an object outside the scene, never awoken or updated, that Instantiate clones into the scene.
		public static GameObject Prefab(string name) { return new GameObject(name, true); }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !Engine.ms_quit; i++)
			{
				Engine.frame();
			}
		}

		public static bool HasQuit { get { return Engine.ms_quit; } }

		// Presses and releases take effect at the start of the next frame.
		public static void Press(KeyCode key) { Input.ms_pending.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		public static void Release(KeyCode key) { Input.ms_pending.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
		public static void SetAxis(string axisName, float value) { Input.ms_axes[axisName] = value; }
		public static void SetMousePosition(Vector3 position) { Input.ms_mousePosition = position; }
		public static void SetJoystickNames(params string[] names) { Input.ms_joystickNames = names; }

		// GUI requests for the next frame: the first button, toggle or grid item showing the text is clicked;
		// the next text field gets the typed text; the next slider after the given label takes the value.
		public static void Click(string text) { GUI.ms_clicks.Add(text); }
		public static void Type(string text) { GUI.ms_typed.Add(text); }
		public static void SetSlider(string label, float value) { GUI.ms_sliders.Add(new KeyValuePair<string, float>(label, value)); }

		// What the GUI showed in the last frame, a "kind: text" line per control.
		public static List<string> ScreenTexts { get { return new List<string>(GUI.ms_lastFrameControls); } }

		// The GUI requests no control took, since the last call.
		public static List<string> TakeMissed()
		{
			List<string> missed = new List<string>(ms_missed);
			ms_missed.Clear();
			return missed;
		}

		// The live components of a type in the scene, in creation order.
		public static List<T> FindAll<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component component in Engine.ms_components)
			{
				if (component is T && !component.m_destroyed && component.m_gameObject.isLive)
				{
					found.Add((T)component);
				}
			}
			return found;
		}

		// Exceptions the game's scripts threw (logged and skipped, as the engine does).
		public static List<Exception> Exceptions { get { return ms_exceptions; } }

		// Destroys every object and starts the engine's clock, input and screen afresh.
		public static void Reset()
		{
			Engine.destroyAll();
			Time.reset();
			Input.reset();
			GUI.reset();
			Physics.reset();
			Application.reset();
			Screen.reset();
			Random.ms_random = new System.Random(0);
			ms_missed.Clear();
			ms_exceptions.Clear();
		}
	}
}
