/*
 * Holds an integer in an IntReactiveProperty, so rx subscribers see each change. val converts
 * incoming bools, doubles and numeric strings, and str formats the value with a .NET numeric
 * format string, "G" by default.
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
	public class xInt : xValue
	{
		protected IntReactiveProperty	 i_rx = null;
		protected string				 i_format = null;

		public static xInt Create(string _name, int _val = 0, string _format = "G")
		{
			xInt t = new xInt();
			if (!t.Init(_name, _val, _format)) { return null; }
			return t;
		}

		private bool Init(string _name, int _val, string _format)
		{
			if (!base.Init(_name)) { return false; }

			i_rx = new IntReactiveProperty(_val);
			i_format = _format;

			return true;
		}

		/////////////////////////////////////////

		protected override object	GetValue()					{ return i_rx.Value; }
		protected override void		SetValue(dynamic _value)
		{
			if (_value is bool)		{ var v = (bool)_value;		i_rx.Value = v ? 1 : 0;	return ; }
			if (_value is int)		{ var v = (int)_value;		i_rx.Value = v;			return ; }
			// The cast drops the fraction toward zero: 2.9 stores 2 and -2.9 stores -2.
			if (_value is double)	{ var v = (double)_value;	i_rx.Value = (int)v;	return ; }

			var sv = _value as string;
			// int.TryParse rejects decimals, so "2.5" is logged and stores 0; any type not listed
			// also stores 0.
			if (sv != null)	{ int i; if (int.TryParse(sv, out i)) { i_rx.Value = i; } else { log.Error("SetValue", "value=" + sv, false); i_rx.Value = 0; }	return ; }

			i_rx.Value = 0 ;
		}

		protected override string	GetString()					{ return i_rx.Value.ToString(i_format); }

		protected override bool		SetFormat(string _format)	{ i_format = _format; return true; }

		protected override object GetRx() { return i_rx; }
	}
}
