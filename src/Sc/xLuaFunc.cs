/*
 * Wraps an xLua LuaFunction as a named xValue so a Lua function found in a table can be kept
 * beside data values; str shows the name with call parentheses, so "f" gives "f()".
 */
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
	public class xLuaFunc : xValue
	{
		protected XLua.LuaFunction		 i_func	;

		public static xLuaFunc Create(string _name, XLua.LuaFunction _func)
		{
			xLuaFunc t = new xLuaFunc();
			if (!t.Init(_name, _func)) { return null; }
			return t;
		}

		private bool Init(string _name, XLua.LuaFunction _func)
		{
			if (!base.Init(_name)) { return false; }

			i_func = _func;

			return true;
		}


		/////////////////////////////////////////

		protected override object	GetValue()					{ return i_func ; }
		/// <summary>
		/// Replacing val needs a LuaFunction, and rx stays null because there is no reactive
		/// property.
		/// </summary>
		protected override void		SetValue(dynamic _value)	{ i_func = (XLua.LuaFunction)_value; }

		protected override string	GetString()					{ return name + "()" ; }
	}
}
