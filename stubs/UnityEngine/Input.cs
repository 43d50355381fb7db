// Stand-in for the Unity engine: keys, axes and the mouse, driven by the host frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
	// The engine's key numbers, for the keys the game names.
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		A = 97,
		D = 100,
		E = 101,
		Q = 113,
		S = 115,
		T = 116,
		W = 119,
		Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F4 = 285,
		F7 = 288,
		F9 = 290,
		F10 = 291,
		RightShift = 303,
		LeftShift = 304,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		Mouse3 = 326,
		Mouse4 = 327,
		Mouse5 = 328,
		Mouse6 = 329,
		JoystickButton0 = 330,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton9 = 339,
		JoystickButton19 = 349,
		Joystick1Button0 = 350,
		Joystick4Button19 = 429,
	}

	public static class Input
	{
		internal static HashSet<KeyCode> ms_held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> ms_down = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> ms_up = new HashSet<KeyCode>();
		internal static List<KeyValuePair<KeyCode, bool>> ms_pending = new List<KeyValuePair<KeyCode, bool>>();
		internal static Dictionary<string, float> ms_axes = new Dictionary<string, float>();
		internal static Vector3 ms_mousePosition = Vector3.zero;
		internal static string[] ms_joystickNames = new string[0];

		public static bool GetKey(KeyCode key) { return ms_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return ms_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return ms_up.Contains(key); }

		/// <summary>
		/// An axis the host never set reads 0 in this stub, whereas Unity throws an
		/// ArgumentException for an axis not defined in its input settings.
		/// </summary>
		public static float GetAxisRaw(string axisName)
		{
			float value;
			return ms_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static string[] GetJoystickNames() { return ms_joystickNames; }

		public static Vector3 mousePosition { get { return ms_mousePosition; } }

		// The host's presses and releases take effect at the start of the next frame.
		internal static void beginFrame()
		{
			foreach (KeyValuePair<KeyCode, bool> change in ms_pending)
			{
				if (change.Value && ms_held.Add(change.Key))
				{
					ms_down.Add(change.Key);
				}
				else if (!change.Value && ms_held.Remove(change.Key))
				{
					ms_up.Add(change.Key);
				}
			}
			ms_pending.Clear();
		}

		internal static void endFrame()
		{
			ms_down.Clear();
			ms_up.Clear();
		}

		internal static void reset()
		{
			ms_held.Clear();
			ms_down.Clear();
			ms_up.Clear();
			ms_pending.Clear();
			ms_axes.Clear();
			ms_mousePosition = Vector3.zero;
			ms_joystickNames = new string[0];
		}
	}

	public enum EventType
	{
		MouseDown = 0,
		KeyDown = 4,
		Repaint = 7,
	}

	// The GUI event of the frame: the first key or mouse button that went down, if any.
	public class Event
	{
		private const EventType ms_noInput = (EventType)7;
		private static Event ms_current = new Event();

		private EventType m_type = ms_noInput;
		private KeyCode m_keyCode = KeyCode.None;
		private bool m_shift;

		public static Event current { get { return ms_current; } }
		public EventType type { get { return m_type; } }
		public KeyCode keyCode { get { return m_keyCode; } }
		public bool shift { get { return m_shift; } }

		/// <summary>
		/// This stub builds one event per frame, from the first key pressed (joystick and shift
		/// keys skipped) or a mouse press; Unity sends OnGUI a separate event for each input, plus
		/// layout and repaint events.
		/// </summary>
		internal static void beginGUI()
		{
			Event e = new Event();
			e.m_shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
			foreach (KeyCode key in Input.ms_down)
			{
				int code = (int)key;
				if (code >= (int)KeyCode.Mouse0 && code <= (int)KeyCode.Mouse6)
				{
					if (e.m_type == ms_noInput)
					{
						e.m_type = EventType.MouseDown;
					}
				}
				else if (code < (int)KeyCode.JoystickButton0 && key != KeyCode.LeftShift && key != KeyCode.RightShift)
				{
					e.m_type = EventType.KeyDown;
					e.m_keyCode = key;
					break;
				}
			}
			ms_current = e;
		}
	}
}
