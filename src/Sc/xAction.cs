/*
 * Wraps a C# Action as a named xValue so it can sit in an xTable beside data values; str shows the
 * name with call parentheses, so "run" gives "run()".
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using UnityEngine;
using UnityEngine.UI;
using YamlDotNet.RepresentationModel;
using TMPro;
using XLua;
using RapidGUI;
using UniRx;

namespace Sc
{
	////////////////////////////////////////////////////////
	public class xAction : xValue
	{
		protected Action		 i_act		;

		public static xAction Create(string _name, Action _act)
		{
			xAction t = new xAction();
			// Create returns null when the base Init fails, so callers check for null; rx stays
			// null because there is no reactive property.
			if (!t.Init(_name, _act)) { return null; }
			return t;
		}

		private bool Init(string _name, Action _act)
		{
			if (!base.Init(_name)) { return false; }

			i_act = _act;

			return true;
		}


		/////////////////////////////////////////

		protected override object	GetValue()					{ return i_act ; }
		protected override void		SetValue(dynamic _value)	{ i_act = (Action)_value; }

		protected override string	GetString()					{ return name + "()" ; }
	}
}
