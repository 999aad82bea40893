// Stand-in for the Unity engine's IMGUI (GUI, GUILayout, GUISkin). Nothing is rendered:
// each frame records what is drawn (kind, text or label, value, enabled) for the player's
// `show`, and answers the player's one pending input (click, set, pick) at the first
// enabled control that it fits.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class GuiControl
	{
		public string kind, text, value;
		public bool enabled;

		public override string ToString()
		{
			var v = value == null ? "" : (kind == "popup" ? " [" : " = ") + value + (kind == "popup" ? "]" : "");
			return $"{kind} {GuiFrame.Collapse(text)}{v}{(enabled ? "" : "  (disabled)")}";
		}
	}

	/// The record of one frame's drawing and the input that frame answers.
	public static class GuiFrame
	{
		static List<GuiControl> s_drawn = new List<GuiControl>();
		static string s_input, s_key;

		public static List<GuiControl> last { get; private set; } = new List<GuiControl>();

		/// Starts a frame that answers one input: "click", "set" or "pick" with its key and value.
		public static void Begin(string _input = null, string _key = null, string _value = null)
		{
			s_drawn = new List<GuiControl>();
			s_input = _input;
			s_key = _key;
			input_value = _value;
			GUI.enabled = true;
		}

		/// Ends the frame; returns false when an input was given and no control took it.
		public static bool End()
		{
			last = s_drawn;
			var taken = s_input == null;
			s_input = null;
			return taken;
		}

		public static string input_value { get; private set; }

		public static string Collapse(string _text) { return Regex.Replace(_text ?? "", @"\s+", " ").Trim(); }

		/// Records a control; true when it is enabled and takes this frame's input.
		public static bool Draw(string _kind, string _text, string _value, string _input, Func<string, bool> _fits)
		{
			var c = new GuiControl { kind = _kind, text = _text, value = _value, enabled = GUI.enabled };
			s_drawn.Add(c);
			if (!c.enabled || s_input != _input || !_fits(s_key)) { return false; }
			s_input = null;
			return true;
		}

		public static bool Clicked(string _kind, string _text, string _value = null)
		{
			return Draw(_kind, _text, _value, "click", k => Collapse(_text) == k);
		}
	}

	public static class GUI
	{
		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static GUISkin skin { get; } = new GUISkin();

		public class Scope : IDisposable
		{
			public void Dispose() { CloseScope(); }
			protected virtual void CloseScope() {}
		}
	}

	public class GUISkin
	{
		public Font font { get; set; }
		public GUIStyle box { get; } = new GUIStyle();
		public GUIStyle button { get; } = new GUIStyle();
		public GUIStyle label { get; } = new GUIStyle();
		public GUIStyle textArea { get; } = new GUIStyle();
		public GUIStyle textField { get; } = new GUIStyle();
		public GUIStyle toggle { get; } = new GUIStyle();
		public GUIStyle window { get; } = new GUIStyle();
		public GUIStyle horizontalSlider { get; } = new GUIStyle();
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public RectOffset margin { get; } = new RectOffset();
		public RectOffset padding { get; } = new RectOffset();
		public RectOffset border { get; } = new RectOffset();
		public GUIStyleState normal { get; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUILayoutOption {}

	public static class GUILayout
	{
		public static bool Button(string _text, params GUILayoutOption[] _options) { return GuiFrame.Clicked("button", _text); }

		public static void Label(string _text, params GUILayoutOption[] _options) { GuiFrame.Draw("label", _text, null, null, k => false); }

		public static void Space(float _pixels) {}

		public static GUILayoutOption MinWidth(float _width) { return new GUILayoutOption(); }

		public class HorizontalScope : GUI.Scope { public HorizontalScope(params GUILayoutOption[] _options) {} }
		public class VerticalScope : GUI.Scope { public VerticalScope(params GUILayoutOption[] _options) {} }
		public class AreaScope : GUI.Scope { public AreaScope(Rect _rect) {} }

		public class ScrollViewScope : GUI.Scope
		{
			public Vector2 scrollPosition { get; set; }
			public ScrollViewScope(Vector2 _scroll_position, params GUILayoutOption[] _options) { scrollPosition = _scroll_position; }
		}
	}
}
