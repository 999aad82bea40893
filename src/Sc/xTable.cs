/*
 * Builds a tree of named xValues from an xLua table and can write it back. Create reads a LuaTable
 * through CCfromLuaTable, whose RegistObject turns each entry into an xValue subclass and recurses
 * into nested tables. Add keeps names unique and, when sorting is on, in key order. Get resolves
 * dotted paths, and Paste copies values into another LuaTable; rx exposes the dictionary itself
 * for watchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
	public class xTable : xValue
	{
		protected bool						 i_is_sorted ;
		protected ReactiveDictionary<string, xValue>	 i_dic = null;

		public ReactiveDictionary<string, xValue> dic		{ get { return i_dic; } }

		public bool is_sorted { get { return i_is_sorted; } set { i_is_sorted = value; } }

		public xValue this[string _path]	{ get { return Get(_path); } }

		public static xTable Create(string _name, System.Object _lua_table = null, bool _is_sorted = true)
		{
			xTable t = new xTable();
			if (!t.Init(_name, _lua_table, _is_sorted)) { return null; }
			return t;
		}

		private bool Init(string _name, System.Object _obj, bool _is_sorted)
		{
			if (!base.Init(_name)) { return false; }

			i_is_sorted = _is_sorted;
			i_dic = new ReactiveDictionary<string, xValue>();

			// With no source object the table starts empty and still succeeds. A source that is
			// not a LuaTable fails, and only a successful build gets its UI set up.
			bool b = true;
			if (_obj != null)
			{
				var lt = _obj as LuaTable;
				if (lt != null)
				{
					b = CCfromLuaTable(lt);
				}
				else
				{
					b = log.Error("Create", "not LuaTable - obj=" + _obj.GetType().Name, false);
				}
			}
			if (b)
			{
				rgui.InitTable(this) ;
			}

			return b;
		}

		~xTable()
		{
			if (i_dic != null)
			{
				i_dic.Clear();
				i_dic.Dispose();
				i_dic = null;
			}
		}

		public void Clear()
		{
			i_dic.Clear();
		}

		/// <summary>
		/// Clear keeps the same dictionary instance, so anything watching dic sees the entries
		/// removed and added again.
		/// </summary>
		public void Rebuild(LuaTable _lua_table)
		{
			Clear();
			CCfromLuaTable(_lua_table);
		}

		/// <summary>
		/// Duplicate names are rejected. When sorting is on, the entries are put back in key order
		/// in the same dictionary, so anything holding dic or rx sees later changes.
		/// </summary>
		public bool Add(xValue _xv)
		{
			if (i_dic.ContainsKey(_xv.name)) { return log.Error("Add", "key \"" + _xv.name+ "\" is already exists.", false); }

			i_dic.Add(_xv.name, _xv);

			if (i_is_sorted)
			{
				var d = i_dic.OrderBy(x => x.Key).ToArray();
				i_dic.Clear();
				foreach (var x in d) { i_dic.Add(x.Key, x.Value); }
			}

			return true;
		}

		public bool Remove(string _name)
		{
			if (!i_dic.ContainsKey(_name)) { return log.Warning("Remove", "not exist - name=" + _name, true); }

			i_dic.Remove(_name);

			return true;
		}

		public xValue Get(string _path, bool _enable_warning = true, bool _is_top = true)
		{
			if (_path == null || _path.Length < 1) { log.Error("path is empty", false); return null; }

			// For "a.b.c" this finds "a" here, then asks that xTable for "b.c". _is_top is false
			// below, so only the outermost call logs the full path when the end is missing.
			var paths = _path.Split('.');
			var name = paths[0];
			if (!i_dic.ContainsKey(name))
			{
				if (_enable_warning)
				{
					log.Warning("Get", "not exist - path=" + name, true);
				}
				return null;
			}

			var v = i_dic[name];
			if (paths.Length == 1) { return v; }

			var pointing = paths[1];
			for (int i = 2; i < paths.Length; ++i)	{ pointing += "." + paths[i]; }

			var tbl = v as xTable;
			if (tbl != null)
			{
				var pv = tbl.Get(pointing, _enable_warning, false);
				if (pv == null && _is_top && _enable_warning)
				{
					log.Warning("Get", "not exist - path=" + _path, true);
				}
				return pv;
			}

			// More segments remain but the value is not a table, so this is logged as an error
			// even when warnings are off.
			log.Error("Get", "not xTable - path=" + name, false);
			return null;
		}

		public void RguiFreeze()
		{
			rgui.is_enabled = true;
			rgui.is_readonly = true;

			foreach (xValue c in i_dic.Values)
			{
				xTable xt = c as xTable;
				if (xt != null)
				{
					xt.RguiFreeze();
				}
				else
				{
					c.rgui.is_enabled = false;
					c.rgui.is_readonly = false;
				}
			}
		}

		public bool Paste(Cres _cres, LuaTable _lt)
		{
			return CCtoLuaTable(_cres, _lt);
		}


		///////////////////////////////////////

		protected override object		GetRx() { return i_dic; }


		///////////////////////////////////////

		// The Lua tables being read, outermost first. A table that one of them holds again fails,
		// so it is left out like "_G".
		private static readonly List<LuaTable> s_reading = new List<LuaTable>();

		private bool CCfromLuaTable(LuaTable _t)
		{
			// If this table is already being read further up, the build fails and the caller's
			// Create returns null. The finally block drops the table from the list even when
			// reading throws.
			if (s_reading.Contains(_t)) { return false; }
			s_reading.Add(_t);
			try
			{
				_t.ForEach<string, object>(RegistObject);
				// After the string keys, array slots 1 to Length are named by their index padded
				// to width 3, so 7 becomes "  7".
				for (int i = 1; i <= _t.Length; ++i)
				{
					RegistObject(i.ToString().PadLeft(3) ?? "", _t.Get<object, object>(i));
				}
			}
			finally { s_reading.Remove(_t); }

			return true;
		}

		private void RegistObject(string _name, object _obj)
		{
			if (_name == "_G") { return ; }

			if (_obj == null)
			{
				var xv = xString.Create(_name, "(null)");
				xv.rgui.is_enabled = false;
				xv.rgui.is_readonly = true;
				Add(xv);
				return ;
			}

			var lt = _obj as LuaTable;
			if (lt != null)
			{
				var tbl = xTable.Create(_name, lt);
				if (tbl != null)
				{
					Add(tbl);
				}
				return ;
			}

			var lf = _obj as LuaFunction;
			if (lf != null)
			{
				var func = xLuaFunc.Create(_name, lf);
				if (func != null)
				{
					Add(func);
				}
				return ;
			}

			// Values are classified by their text. Numbers, including numeric strings such as
			// "12", become xDouble. The text "True" or "False" becomes xBool, and everything else
			// is kept as a string.
			var s = _obj.ToString();

			double n;
			if (Double.TryParse(s, out n))
			{
				Add(xDouble.Create(_name, n));	// XXX: LuaNumber is stored as a double. So, it is separation to some function that needs

				return ;
			}

			if (s == "True")	{ Add(xBool.Create(_name, true));	return ; }
			if (s == "False")	{ Add(xBool.Create(_name, false));	return ; }

			Add(xString.Create(_name, s));
		}

		private bool CCtoLuaTable(Cres _cres, LuaTable _t)
		{
			if (_cres == null) { return log.Error("Paste", "cres=(null)", false); }
			if (_t    == null) { return log.Error("Paste", "table=(null)", false); }

			foreach (xValue c in i_dic.Values)
			{
				var nm = c.name;
				object key = nm;
				int idx;
				// int.TryParse accepts leading spaces, so a padded name such as "  7" goes back as
				// the integer key 7.
				if (int.TryParse(nm, out idx)) { key = idx; }

				var xb = c as xBool;
				// Only bool, int, double, string and table entries are written; xLuaFunc and
				// xAction entries are skipped.
				if (xb != null)	{ _t.Set<object, bool>(key, xb.val); }

				var xi = c as xInt;
				if (xi != null)	{ _t.Set<object, int>(key, xi.val); }

				var xd = c as xDouble;
				if (xd != null)	{ _t.Set<object, double>(key, xd.val); }

				var xs = c as xString;
				if (xs != null)	{ _t.Set<object, string>(key, xs.val); }

				var xt = c as xTable;
				if (xt != null)
				{
					// Each nested table gets a fresh Lua table from _cres. A failure inside stops
					// the copy with false and leaves the entries already written in place.
					LuaTable sub = _cres.lua.NewTable();
					_t.Set<object, LuaTable>(key, sub);
					if (!xt.CCtoLuaTable(_cres, sub)) { return false; }
				}
			}

			return true;
		}

	}
}
