/*
 * Holds an on/off state in a UniRx BoolReactiveProperty, so subscribers to rx hear each change.
 * Writes through val accept bools, numbers and a few words, and str prints one of two labels that
 * SetFormat can replace.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using XLua;
using RapidGUI;
using UniRx;

namespace Sc
{
	////////////////////////////////////////////////////////
	public class xBool : xValue
	{
		protected BoolReactiveProperty i_rx = null;
		protected string[] i_state_str = null;

		public bool is_true	{ get { return i_rx.Value; } }
		public bool is_false{ get { return !i_rx.Value; } }

		public bool is_on	{ get { return is_true; } }
		public bool is_off	{ get { return is_false; } }

		public static xBool Create(string _name, bool _state = false)
		{
			xBool t = new xBool();
			if (!t.Init(_name, _state)) { return null; }
			return t;
		}

		private bool Init(string _name, bool _state)
		{
			if (!base.Init(_name)) { return false; }

			i_rx = new BoolReactiveProperty(_state);

			// Labels are indexed by state: index 0 for false and index 1 for true.
			i_state_str = new string[] { "0", "1" };

			return true;
		}

		/// <summary>
		/// Each setter returns the new state, so On() always yields true.
		/// </summary>
		public bool On()		{ return i_rx.Value = true; }
		public bool Off()		{ return i_rx.Value = false; }

		public bool True()		{ return On(); }
		public bool False()		{ return Off(); }


		/////////////////////////////////////////

		protected override object	GetValue()					{ return is_true; }
		protected override void		SetValue(dynamic _value)
		{
			// Numbers count as true when nonzero. Strings are true only for the four listed
			// spellings, so "TRUE" or "1" give false. Any other type also gives false.
			if (_value is bool)	{ var bv = (bool)_value;	i_rx.Value = bv;			return ; }
			if (_value is int)	{ var iv = (int)_value;		i_rx.Value = (iv != 0);		return ; }
			if (_value is double){var dv = (double)_value;	i_rx.Value = (dv != 0D);	return ; }

			var sv = _value as string;
			if (sv != null)	{ i_rx.Value = (sv == "true" || sv == "True" || sv == "on" || sv == "On");	return ; }

			i_rx.Value = false;
		}

		protected override string	GetString()					{ return i_state_str[is_true ? 1 : 0]; }

		protected override bool SetFormat(string _format)
		{
			if (_format == null) { return false; }

			// Needs exactly two comma-separated labels, false first, each non-empty after
			// trimming: "off, on" makes a true value print "on". On any other input the old labels
			// stay.
			var fa = _format.Split(',');
			if (fa == null || fa.Length != 2) { return log.Error("SetFormat", "format not changed. value=" + (_format == null ? "(null)" : _format), false); }

			for (int i = 0; i < fa.Length; ++i)
			{
				fa[i] = fa[i].Trim();
				if (fa[i].Length < 1) { return log.Error("SetFormat", "format not changed. value=" + _format, false); }
			}

			i_state_str = fa;

			return true;
		}

		protected override object GetRx() { return i_rx; }
	}
}
