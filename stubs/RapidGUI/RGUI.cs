// Stand-in for RapidGUI (RGUI, Fold, Folds). It draws through the IMGUI stand-in, so the
// player's `show` lists each control and its `set`, `pick` and `click` reach them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace RapidGUI
{
	public static class RGUI
	{
		public static class PrefixLabelSetting { public static float width = 130f; }
		public static class SliderSetting { public static float minWidth = 150f; public static float fieldWidth = 40f; }
		public static GUILayoutOption fieldWidthMin;

		/// Returns the value it was given, or the value that the player's `set LABEL VALUE` gives;
		/// text that does not read as the field's type leaves the value as it was.
		public static T Field<T>(T _value, string _label = null)
		{
			if (!GuiFrame.Draw("field", _label, Convert.ToString(_value, CultureInfo.InvariantCulture), "set", k => k == _label)) { return _value; }
			var text = GuiFrame.input_value;
			var type = typeof(T);
			try {
				return (T)(type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
			} catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException) {
				return _value;
			}
		}

		public static int Slider(int _value, int _min, int _max, string _label = null)
		{
			if (!GuiFrame.Draw("slider", _label, _value.ToString(), "set", k => k == _label)) { return _value; }
			return int.TryParse(GuiFrame.input_value, out var v) ? Math.Clamp(v, _min, _max) : _value;
		}

		/// Returns the current choice, or the listed value that the player's `pick VALUE` gives.
		public static string SelectionPopup(string _current, string[] _options)
		{
			var options = _options ?? new string[0];
			if (!GuiFrame.Draw("popup", _current, string.Join("|", options), "pick", k => options.Contains(k))) { return _current; }
			return GuiFrame.input_value;
		}

		/// Sets whether the controls drawn in the scope are enabled; the previous state comes back at its end.
		public class EnabledScope : GUI.Scope
		{
			readonly bool i_prev = GUI.enabled;
			public EnabledScope(bool _enabled) { GUI.enabled = _enabled; }
			protected override void CloseScope() { GUI.enabled = i_prev; }
		}

		public class ColorScope : GUI.Scope
		{
			readonly Color i_prev = GUI.color;
			public ColorScope(Color _color) { GUI.color = _color; }
			protected override void CloseScope() { GUI.color = i_prev; }
		}

		public class BackgroundColorScope : GUI.Scope
		{
			readonly Color i_prev = GUI.backgroundColor;
			public BackgroundColorScope(Color _color) { GUI.backgroundColor = _color; }
			protected override void CloseScope() { GUI.backgroundColor = i_prev; }
		}

		public class IndentScope : GUI.Scope
		{
			public IndentScope(float _indent = 20f) {}
		}
	}

	/// A titled section: clicking its title opens or closes it; when open it runs its actions.
	public class Fold
	{
		readonly string i_title;
		readonly List<Action> i_actions = new List<Action>();

		public bool isOpen { get; private set; }

		public Fold(string _title) { i_title = _title; }

		public void Add(Action _action) { i_actions.Add(_action); }
		public void Open() { isOpen = true; }
		public void Close() { isOpen = false; }

		public bool DoGUI()
		{
			if (GuiFrame.Clicked("fold", i_title, isOpen ? "open" : "closed")) { isOpen = !isOpen; }
			if (isOpen) { i_actions.ForEach(a => a()); }
			return isOpen;
		}
	}

	/// Folds in the order their titles were first added; actions under one title share a fold.
	public class Folds
	{
		readonly List<Fold> i_folds = new List<Fold>();
		readonly Dictionary<string, Fold> i_by_title = new Dictionary<string, Fold>();

		public Folds Add(string _title, Action _action)
		{
			if (!i_by_title.TryGetValue(_title, out var fold)) {
				i_by_title[_title] = fold = new Fold(_title);
				i_folds.Add(fold);
			}
			fold.Add(_action);
			return this;
		}

		public void DoGUI() { i_folds.ForEach(f => f.DoGUI()); }
	}
}
