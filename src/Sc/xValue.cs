/*
 * Base class for the named values. Each subclass's static Create calls new and then Init, and
 * overrides the protected hooks that back val, str, format and rx. The base versions return null
 * or do nothing, so a plain xValue holds no value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using XLua;
using RapidGUI;
using UniRx;
using Microsoft.CSharp.RuntimeBinder;

namespace Sc
{
	public class xValue
	{
		protected LogWriter i_log;
		protected string i_name;
		protected forRGUI i_rgui;

		protected xValue() {}	// XXX: Should use `Create` function

		public static xValue Create(string _name = "")
		{
			xValue t = new xValue();
			if (!t.Init(_name)) { return null; }
			return t;
		}

		protected bool Init(string _name)
		{
			// A null name is stored as an empty string.
			if (_name == null) { _name = ""; }

			i_log = LogWriter.Create(this, _name);
			i_name = _name;
			i_rgui = new forRGUI(this);

			return true;
		}

		~xValue()
		{
			if (i_rgui != null)
			{
				i_rgui = null;
			}
		}

		public LogWriter log { get { return i_log; } }
		public string name	{ get { return i_name; } }
		public dynamic val	{ get { return GetValue(); } set { SetValue(value); } }
		public string str	{ get { return GetString(); } }
		/// <summary>
		/// The setter discards SetFormat's result, so a rejected format goes unreported unless the
		/// subclass logs it.
		/// </summary>
		public string format { set { SetFormat(value); } }
		public dynamic rx	{ get { return GetRx(); } }
		public forRGUI rgui	{ get { return i_rgui; } }

		protected virtual	dynamic	GetValue()						{ return null; }
		protected virtual	void	SetValue(dynamic _value)		{}

		protected virtual	string	GetString()						{ return null; }

		protected virtual	bool	SetFormat(string _format)		{ return false; }

		protected virtual	dynamic		GetRx()							{ return null; }
	}
}
