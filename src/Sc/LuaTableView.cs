/*
 * Shows a Lua table, fetched from a Cres by path, as a folder-style xTable GUI tree. Create runs
 * Init, which sets up the xTable and its drawing callbacks and then calls Update. Update rebuilds
 * the tree from the current Lua table, marks every entry read-only, and then handles function
 * entries. Those entries are made editable when functions are enabled, or dropped from the tree
 * otherwise.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;
using RapidGUI;
using XLua;

namespace Sc {
// ------------------------------------------------------------------------------------------
// LuaTableView
// ------------------------------------------------------------------------------------------
public class LuaTableView
{
	LogWriter i_log;
	Cres      i_cres;

	string i_path;
	bool   i_enable_func;
	xTable i_xt;

	GUILayout.ScrollViewScope i_svs;
	Vector2 i_spos = new Vector2();

	public xTable xt { get { return i_xt; } }

	public static LuaTableView Create(Cres _cres, string _path, string _name, bool _enable_func)
	{
		LuaTableView a = new LuaTableView();
		// A failed Init, such as one given a null cres, makes Create return null instead of a
		// half-built view.
		if(a.Init(_cres, _path, _name, _enable_func) == false) { return null; }
		return a;
	}

	bool Init(Cres _cres, string _path, string _name, bool _enable_func)
	{
		i_log = LogWriter.Create(this, _name);

		if(_cres == null) { return i_log.Error("cres=(null)"); }

		i_cres = _cres;
		i_path = _path;
		i_enable_func = _enable_func;
		// When no name is given, the path doubles as the table's display name.
		i_xt = xTable.Create((_name == null) ? _path : _name, null);

		i_xt.rgui.style = "folder";
		i_xt.rgui.preGenerateGuiItems  = () => { PreGenerateGuiItems(); };
		i_xt.rgui.postGenerateGuiItems = () => { PostGenerateGuiItems(); };

		Update();

		InitFolder();

		return true;
	}

	public bool Update()
	{
		LuaTable a;

		// If the path cannot be fetched, the previous tree is kept unchanged and Update still
		// returns true.
		if(i_cres.Get(i_path, out a) == false) { return true; }

		i_xt.Rebuild(a);

		// SetReadonly must run before ProcFunction, or function entries would be locked again
		// after being unlocked.
		SetReadonly(i_xt);

		ProcFunction(i_xt);

		return true;
	}

	//-------------------------------------------------------------
	// xTableの描画コールバック
	//-------------------------------------------------------------
	void PreGenerateGuiItems()
	{
	}

	void PostGenerateGuiItems()
	{
		GUILayout.Space(16);
	}

	//-------------------------------------------------------------
	// すべてreadonlyにする
	//-------------------------------------------------------------
	void SetReadonly(xTable _xt)
	{
		foreach(var a in _xt.dic.Values)
		{
			a.rgui.is_readonly = true;

			var t = a as xTable;
			if(t != null)
			{
				SetReadonly(t);
			}
		}
	}

	//-------------------------------------------------------------
	// 関数のreadonly解除、またはdicから削除
	//-------------------------------------------------------------
	void ProcFunction(xTable _xt)
	{
		// Entries are collected first and removed after the loop, so the dictionary is not changed
		// while its values are being enumerated.
		List<xValue> lvs = new List<xValue>();

		foreach(var a in _xt.dic.Values)
		{
			if(a is xLuaFunc || a is xAction)
			{
				if(i_enable_func == true)
				{
					a.rgui.is_readonly = false;
				}
				else
				{
					lvs.Add(a);
				}
			}

			var t = a as xTable;
			if(t != null)
			{
				// Nested tables are handled depth-first, so functions at any depth are unlocked or
				// removed.
				ProcFunction(t);
			}

		}

		foreach(var a in lvs)
		{
			_xt.dic.Remove(a.name);
		}
	}

	//-------------------------------------------------------------
	// フォルダー
	//-------------------------------------------------------------
	void InitFolder()
	{
	}
}


} // namespace Sc
