/*
 * Holds text in a StringReactiveProperty, so rx subscribers see each change, and turns any value
 * written through val into a string.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using XLua;
using RapidGUI;
using UniRx;

namespace Sc
{
	////////////////////////////////////////////////////////
	public class xString : xValue
	{
		protected StringReactiveProperty i_rx = null;

		/// <summary>
		/// The default initial text is empty rather than null.
		/// </summary>
		public static xString Create(string _name, string _val = "")
		{
			xString t = new xString();
			if (!t.Init(_name, _val)) { return null; }
			return t;
		}

		private bool Init(string _name, string _val)
		{
			if (!base.Init(_name)) { return false; }

			i_rx = new StringReactiveProperty(_val);

			return true;
		}

		/////////////////////////////////////////

		protected override object	GetValue()					{ return i_rx.Value; }
		protected override void		SetValue(dynamic _value)
		{
			// Bools become lowercase "true" or "false", unlike bool.ToString. Numbers use the "G"
			// format, so 2.50 is stored as "2.5". Other objects use their own ToString.
			if (_value is bool)		{ var v = (bool)_value;		i_rx.Value = (v ? "true" : "false");		return ; }
			if (_value is int)		{ var v = (int)_value;		i_rx.Value = v.ToString("G");				return ; }
			if (_value is double)	{ var v = (double)_value;	i_rx.Value = v.ToString("G");				return ; }
			if (_value is string)	{ i_rx.Value = _value;										return ; }

			i_rx.Value = _value.ToString();
		}

		protected override string	GetString()					{ return i_rx.Value; }

		protected override object		GetRx() { return i_rx; }
	}
}
