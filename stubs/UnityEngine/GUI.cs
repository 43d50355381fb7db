// Stand-in for the Unity engine: the immediate-mode GUI. Nothing is drawn; each control is recorded with its text,
// and the clicks, typed texts and slider values the host asks for are handed to the matching control.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Controls are matched to queued clicks by their own text, to typed texts in queue order, and
	/// to slider values by the text of the control drawn just before the slider.
	/// </summary>
	public class GUIStyle
	{
		private string m_name = string.Empty;

		public GUIStyle() { }

		/// <summary>
		/// Unlike the engine, which looks the name up in the current skin, this makes a new style
		/// for any name; GetStyle below does the same.
		/// </summary>
		public static implicit operator GUIStyle(string name) { GUIStyle style = new GUIStyle(); style.m_name = name; return style; }
	}

	public class GUISkin : Object
	{
		public GUIStyle GetStyle(string styleName) { return styleName; }
	}

	public static class GUI
	{
		private static GUISkin ms_defaultSkin = new GUISkin();
		private static GUISkin ms_skin;
		internal static List<string> ms_controls = new List<string>();
		internal static List<string> ms_lastFrameControls = new List<string>();
		internal static List<string> ms_clicks = new List<string>();
		internal static List<string> ms_typed = new List<string>();
		internal static List<KeyValuePair<string, float>> ms_sliders = new List<KeyValuePair<string, float>>();
		private static string ms_lastText = string.Empty;

		// Setting null gives back the default skin, as in the engine.
		public static GUISkin skin { get { return ms_skin ?? ms_defaultSkin; } set { ms_skin = value; } }
		public static bool changed { get; set; }

		private static void record(string kind, string text)
		{
			ms_controls.Add(kind + ": " + text);
			ms_lastText = text;
		}

		private static bool takeClick(string text)
		{
			if (ms_clicks.Remove(text))
			{
				changed = true;
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text) { record("label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { record("label", text); }

		public static bool Button(Rect position, string text) { return Button(position, text, (GUIStyle)null); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			record("button", text);
			return takeClick(text);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			record("toggle", (value ? "[x] " : "[ ] ") + text);
			ms_lastText = text;
			return takeClick(text) ? !value : value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
		{
			List<string> items = new List<string>();
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				items.Add(i == selected ? "(" + texts[i] + ")" : texts[i]);
				if (result == selected && takeClick(texts[i]))
				{
					result = i;
				}
			}
			record("grid", string.Join(" | ", items));
			return result;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			string label = ms_lastText;
			for (int i = 0; i < ms_sliders.Count; i++)
			{
				if (ms_sliders[i].Key == label)
				{
					value = Math.Max(Math.Min(leftValue, rightValue), Math.Min(Math.Max(leftValue, rightValue), ms_sliders[i].Value));
					ms_sliders.RemoveAt(i);
					changed = true;
					break;
				}
			}
			record("slider", value.ToString("0.00", CultureInfo.InvariantCulture));
			ms_lastText = label;
			return value;
		}

		public static string TextField(Rect position, string text) { return textInput("field", text); }
		public static string TextArea(Rect position, string text) { return textInput("area", text); }

		private static string textInput(string kind, string text)
		{
			if (ms_typed.Count > 0)
			{
				text = ms_typed[0];
				ms_typed.RemoveAt(0);
				changed = true;
			}
			record(kind, text);
			return text;
		}

		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void EndGroup() { }
		/// <summary>
		/// Returns the scroll position unchanged, where the engine returns it as moved by the user.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }

		// What was not taken by a control this frame is dropped and reported to the host.
		internal static void endFrame()
		{
			ms_lastFrameControls = ms_controls;
			ms_controls = new List<string>();
			foreach (string text in ms_clicks)
			{
				Host.ms_missed.Add("click " + text);
			}
			foreach (string text in ms_typed)
			{
				Host.ms_missed.Add("type " + text);
			}
			foreach (KeyValuePair<string, float> slider in ms_sliders)
			{
				Host.ms_missed.Add("slider " + slider.Key);
			}
			ms_clicks.Clear();
			ms_typed.Clear();
			ms_sliders.Clear();
			ms_lastText = string.Empty;
		}

		internal static void reset()
		{
			ms_skin = null;
			ms_controls.Clear();
			ms_lastFrameControls = new List<string>();
			ms_clicks.Clear();
			ms_typed.Clear();
			ms_sliders.Clear();
			changed = false;
		}
	}
}
