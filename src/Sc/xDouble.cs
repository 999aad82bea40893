/*
 * Holds a number in a DoubleReactiveProperty, so rx subscribers see each change. val converts
 * incoming bools, ints and numeric strings, and str formats the value with a .NET numeric format
 * string, "G" by default.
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
	public class xDouble : xValue
	{
		protected DoubleReactiveProperty i_rx = null;
		protected string				 i_format = null;

		public static xDouble Create(string _name, double _val = 0, string _format = "G")
		{
			xDouble t = new xDouble();
			if (!t.Init(_name, _val, _format)) { return null; }
			return t;
		}

		private bool Init(string _name, double _val, string _format)
		{
			if (!base.Init(_name)) { return false; }

			i_rx = new DoubleReactiveProperty(_val);
			i_format = _format;

			return true;
		}

		/////////////////////////////////////////

		protected override object	GetValue()					{ return i_rx.Value; }
		protected override void		SetValue(dynamic _value)
		{
			// False stores 0 and true stores 1. A string that fails double.TryParse is logged and
			// stores 0, as does any other type.
			if (_value is bool)		{ var v = (bool)_value;		i_rx.Value = v ? 1 : -0;	return ; }
			if (_value is int)		{ var v = (int)_value;		i_rx.Value = v;				return ; }
			if (_value is double)	{ var v = (double)_value;	i_rx.Value = v;				return ; }

			var sv = _value as string;
			if (sv != null)	{ double d; if (double.TryParse(sv, out d)) { i_rx.Value = d; } else { log.Error("SetValue", "value=" + sv, false); i_rx.Value = 0; }	return ; }

			i_rx.Value = 0 ;
		}

		protected override string	GetString()					{ return i_rx.Value.ToString(i_format); }

		/// <summary>
		/// The format is not checked here, so it is first applied when str is read.
		/// </summary>
		protected override bool		SetFormat(string _format)	{ i_format = _format; return true; }

		protected override object GetRx() { return i_rx; }
	}
}
