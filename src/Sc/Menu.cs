/*
 * Draws a three-column IMGUI menu under an optional menubar, with each column a scrollable xTable.
 * The file also has a flag that stays true until a failing value is assigned, a modulo-based
 * random helper, and Cres, a wrapper around an XLua LuaEnv that runs script files, reads and
 * writes globals by path, and calls Lua functions. Menu's static constructor reads its column
 * widths from Env.cres, so that instance must answer before Menu is first used. Most Cres methods
 * that touch the LuaEnv hold i_lock, but Call, CallIfExist, IsCallable and ComImport do not. Reset
 * throws away the LuaEnv and replays whatever InitProc last recorded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
using RapidGUI;
using XLua;

namespace Sc
{
	//=============================================================================
	//	Menu
	//=============================================================================
	public static class Menu
	{
		/// <summary>
		/// Pixel heights kept out of the column area: the menubar strip sits above the columns and
		/// the log strip sits below them.
		/// </summary>
		const int C_MenubarHeight = 25;
		const int C_LogHeight = 50;

		//-------------------------------------
		//	static
		//-------------------------------------
		static Menu()
		{
			s_log = LogWriter.Create(null, "Sc.Menu");
			s_left_width = Env.cres.Get<int>("sc.menu.left_width");
			s_right_width = Env.cres.Get<int>("sc.menu.right_width");
			s_left = new MenuBlock("left");
			s_center = new MenuBlock("center");
			s_right = new MenuBlock("right");
		}
		//-------------------------------------
		//	public
		//-------------------------------------
		public static xTable menubar { get => s_menubar; set { s_menubar = value; } }
		public static xTable left  { get => s_left.xt; }
		public static xTable center  { get => s_center.xt; }
		public static xTable right  { get => s_right.xt; }
		public static void OnGUI()
		{
			int w = UnityEngine.Screen.width;
			// The columns get the leftover screen height; for example, a 1080 pixel tall screen
			// gives 1080 - 25 - 50 = 1005.
			int h = UnityEngine.Screen.height - C_MenubarHeight - C_LogHeight;
			// The center takes the width left over after both sides; for example, 1920 - 300 - 400
			// = 1220. It is never less than 10, even when the side widths fill the screen.
			int cw = w - s_left_width - s_right_width;
			if( cw < 10 ){ cw = 10; }
			using(new GUILayout.VerticalScope())
			{
				GUILayout.Space(5);
				// A null menubar is skipped, but the columns still start below the reserved strip.
				s_menubar?.rgui.OnGUI();
				using(new GUILayout.HorizontalScope())
				{
					// Each block returns its right edge, so left starts at 0, center at
					// s_left_width and right at s_left_width + cw.
					float x = 0;
					x = s_left.OnGUI(x, s_left_width, h);
					x = s_center.OnGUI(x, cw, h);
					x = s_right.OnGUI(x, s_right_width, h);
				}
			}
		}
		public static MenuBlock GetLeftMenuBlock() => s_left;
		public static MenuBlock GetCenterMenuBlock() => s_center;
		public static MenuBlock GetRightMenuBlock() => s_right;
		/// <summary>
		/// One column: a root xTable with no style whose children are laid out vertically, drawn
		/// inside an absolutely placed, scrollable area.
		/// </summary>
		public class MenuBlock
		{
			/// <summary>
			/// When true, each OnGUI call first closes extra open child folders, so at most one
			/// stays open.
			/// </summary>
			public bool is_single_open { set { i_is_single_open = value; } get { return i_is_single_open; } }
			public xTable xt { get { return i_xt; } }
			//-------------------------------------
			//	public
			//-------------------------------------
			public MenuBlock(string _name)
			{
				i_xt = xTable.Create(_name);
				i_xt.rgui.style = "none";
				i_xt.rgui.is_horizontal = false;
			}
			public float OnGUI(float _x, float _w, float _h)
			{
				if( is_single_open )
				{
					AdjustOpenTable();
				}
				// The area's y is fixed at C_MenubarHeight, whatever height the menubar actually
				// draws at.
				using(new GUILayout.AreaScope(new Rect(_x, C_MenubarHeight, _w, _h)))
				using(var sv = new GUILayout.ScrollViewScope(i_svpos))
				{
					i_xt.rgui.OnGUI();
					// The scroll position is stored so it carries over to the next frame; without
					// it the view would jump back to the top each frame.
					i_svpos = sv.scrollPosition;
				}
				return _x + _w;
			}
			//-------------------------------------
			//	private
			//-------------------------------------
			private void AdjustOpenTable()
			{
				// Only direct children of the root that are themselves xTables with an open folder
				// are counted.
				List<xTable> open_els = new List<xTable>();
				foreach(xValue xo in i_xt.dic.Values)
				{
					if( (xo is xTable xt) && (xt.rgui.folder.isOpen) ){
						open_els.Add(xt);
					}
				}
				if( open_els.Count == 0 )
				{
					i_prev_opened_xt = null;
				}
				else if( open_els.Count == 1 )
				{
					i_prev_opened_xt = open_els[0];
				}
				else //more than 1 element opened
				{
					// Two or more children are open when the user opens a new one while the old
					// one is still open. Closing the previously open one keeps the new one.
					// Example: A was open and B is opened, so open_els is {A, B}; A is closed and
					// removed, and B becomes the one remembered.
					i_prev_opened_xt?.rgui.folder.Close();
					if( open_els.Contains(i_prev_opened_xt) ){
						open_els.Remove(i_prev_opened_xt);
						}
					// If the previous one was not in the list, for example two opened in one
					// frame, the first in dic.Values order is kept and the rest are closed.
					i_prev_opened_xt = open_els[0];
					for(int i=1; i<open_els.Count; i++){ open_els[i].rgui.folder.Close(); }
				}
			}
			//-------------------------------------
			//	value
			//-------------------------------------
			xTable i_xt;
			Vector2 i_svpos;
			xTable i_prev_opened_xt;
			bool i_is_single_open;
		}
		static LogWriter s_log;
		static int          s_left_width;
		static int          s_right_width;
		static xTable   s_menubar;
		static MenuBlock s_left;
		static MenuBlock s_center;
		static MenuBlock s_right;
	}

	//=============================================================================
	//=============================================================================
	//=============================================================================

	[XLua.LuaCallCSharp(XLua.GenFlag.No)]
	public class IsSuccess
	{
		//-------------------------------------
		//	public
		//-------------------------------------
		public bool b { set { i_is_success &= value; } get { return i_is_success; } }
		/// <summary>
		/// The b setter ANDs, so once any assignment fails the result stays false. code counts as
		/// success only when it equals the expected return code; with Create(), code = 0 keeps true
		/// and code = -1 latches false. Assigning obj succeeds only when it is non-null.
		/// </summary>
		public int code { set { b = ( value == i_true_retcode); } }
		public object obj { set { b = ( value != null ); } }
		public bool is_success { get { return i_is_success; } }
		public bool is_failure { get { return !i_is_success; } }
		//-------------------------------------
		//	static
		//-------------------------------------
		public static IsSuccess Create(int _true_retcode=C_DefaultTrueRetcode){ return new IsSuccess(_true_retcode); }
		//-------------------------------------
		//	private
		//-------------------------------------
		public const int C_DefaultTrueRetcode = 0;

		/// <summary>
		/// Starts as success, so an instance with no assignments reports success.
		/// </summary>
		public IsSuccess(int _true_retcode=C_DefaultTrueRetcode)
		{
			i_true_retcode = _true_retcode;
			i_is_success = true;
		}
		//-------------------------------------
		//	value
		//-------------------------------------
		int i_true_retcode;
		bool i_is_success;
	}

	//=============================================================================
	// 乱数
	//=============================================================================
	public static class Rand
	{
		//-------------------------------------
		//	public
		//-------------------------------------
		public static int Next(int _width){ return i_rand.Next() % _width; }
		//-------------------------------------
		//	value
		//-------------------------------------
		//System.Random
		static System.Random i_rand = new System.Random();

	}

	//=============================================================================
	// Cres
	//=============================================================================
	public class Cres : IDisposable
	{
		/// <summary>
		/// Every chunk is run under this one name, so Lua error text shows it rather than the file
		/// name.
		/// </summary>
		const string C_ChunkName = "chunk";
		//-------------------------------------
		//	public
		//-------------------------------------
		public LuaEnv lua { get { return i_lua; } }
		/// <summary>
		/// Returns null only when Init reports false; the init function and init file start empty
		/// until InitProc sets them.
		/// </summary>
		public static Cres Create(string _name)
		{
			Cres cres = new Cres();
			cres.i_name = _name;
			cres.i_inifunc = null;
			cres.i_inifile = null;
			cres.i_log = LogWriter.Create(cres, _name);
			if( ! cres.Init() ){ return null; }
			return cres;
		}
		public bool Init()
		{
			// Clears the disposed flag so Reset can reuse this object after Dispose. It then
			// registers a file loader for require and exposes a global Lua function import that is
			// bound to ComImport.
			i_disposed = false;
			i_lua = new LuaEnv();
			i_lua.AddLoader(new LuaEnv.CustomLoader(CustomLoader));
			i_lua.Global.Set<string, ImportDelegate>("import", this.ComImport);
			return true;
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// On the finalizer path (false) the LuaEnv is not touched; only the flag is set.
		/// </summary>
		protected virtual void Dispose(bool _disposing)
		{
			if( ! i_disposed )
			{
				if( _disposing )
				{
					lock(i_lock){ i_lua?.Dispose(); }
				}
				i_disposed = true;
			}
		}
		~Cres()
		{
			Dispose(false);
		}
		//-------------------------------------
		//	public
		//-------------------------------------
		public bool Reset()
		{
			Dispose();
			// Replays the init function and file that InitProc saved, in the same order, on a
			// fresh LuaEnv.
			return Init() && InitProc(i_inifunc, i_inifile);
		}
		public bool InitProc(Func<Cres, bool> _inifunc, string _inifile)
		{
			// Both values are stored before they run, so a later Reset replays them even if this
			// run fails. The function runs before the file, and a null in either is skipped.
			i_inifunc = _inifunc;
			i_inifile = _inifile;
			if( i_inifunc != null )
			{
				if( ! i_inifunc(this) ){ return false; }
			}
			if( i_inifile != null )
			{
				if( ! Load(i_inifile) ){ return false; }
			}
			return true;
		}
		public bool Load(string _filename)
		{
			return Load(out _, _filename);
		}
 		public bool Load(out object[] _retv, string _filename)
		{
			_retv = null;
			try
			{
				lock( i_lock )
				{
					// Runs a full Lua garbage collection before the new script runs. Any
					// exception, including a missing file, returns the logger's result instead of
					// true.
					i_lua.DoString("collectgarbage(\"collect\")", C_ChunkName);
					string script = File.ReadAllText(Dir.MakePath(_filename));
					_retv = i_lua.DoString(script, C_ChunkName);
				}
			}
			catch(Exception e)
			{
				return i_log.Exception("Load", $"file={Dir.SPath(_filename)}", e);
			}
			return true;
		}
		/// <summary>
		/// Reports only whether the path lookup threw, not whether the value is nil.
		/// </summary>
		public bool Exist<T>(string _path)
		{
			lock (i_lock)
			{
				try{ i_lua.Global.GetInPath<T>(_path); }
				catch{ return false; }
				return true;
			}
		}
		public bool Get<T>(string _path, out T _obj, bool _enable_log=true)
		{
			_obj = default(T);
			lock (i_lock)
			{
				LOG.Assert(i_lua != null);
				try
				{
					// The value is read as object first, so a nil leaves _obj at default(T)
					// without trying to convert it.
					if( i_lua.Global.GetInPath<object>(_path) != null )
					{
						_obj = i_lua.Global.GetInPath<T>(_path);
					}
				}
				catch(LuaException e)
				{
					return ( _enable_log ) ? i_log.LuaException($"Get<{typeof(T).FullName}>", $"path={_path}", e) : false;
				}
			}
			//取得出来ないのもエラー
			if( _obj == null )
			{
				if( _enable_log )
				{
					i_log.Error($"Get<{typeof(T).FullName}>", $"path={_path}");
				}
				return false;
			}
			return true;
		}
		public T Get<T>(string _path, bool _enable_log=true){
			// A failure and a stored default value both come back as default(T).
			if( ! Get<T>(_path, out T ret, _enable_log) ){ return default(T); }
			return ret;
		}
		public bool GetNolog<T>(string _path, out T _obj){
			return Get<T>(_path, out _obj, false);
		}
		public T GetNolog<T>(string _path){
			return Get<T>(_path, false);
		}
		public bool Set<T>(string _path, T _val)
		{
			lock (i_lock)
			{
				LOG.Assert(i_lua != null);
				try
				{
					lua.Global.SetInPath<T>(_path, _val);
				}
				catch(LuaException e)
				{
					return i_log.LuaException($"Set<{typeof(T).FullName}>", $"path={_path}", e);
				}
			}
			return true;
		}
		public bool SetObject( string _path, object _obj )
		{
			lock (i_lock)
			{
				LOG.Assert(i_lua != null);
				try
				{
					i_lua.Global.SetInPath<object>(_path, _obj);
				}
				catch(LuaException e)
				{
					return i_log.LuaException("SetObject", $"path={_path}, obj={_obj}", e);
				}
			}
			return true;
		}
		//関数を持っているか？
		public bool IsCallable(string _fname)
		{
			return GetFunction(i_lua.Global, _fname).Item2 != null;
		}
		/// <summary>
		/// If the path uses a colon, the table before the colon is passed as the first argument.
		/// For example, "ui.win:open" with (1) calls open(win, 1), while "ui.open" with (1) calls
		/// open(1).
		/// </summary>
		public bool Call(out object[] _retv, string _fname, params object[] _argv)
		{
			_retv = null;
			var (parent, func) = GetFunction(i_lua.Global, _fname);
			if( func == null ){ return i_log.Error("Call", $"not exist - func={_fname}", false); }
			try
			{
				if( parent == null )
				{
					_retv = func.Call(_argv);
				}
				else
				{
					// A null _argv is treated as no arguments.
					object[] args = new object[(_argv?.Length ?? 0) + 1];
					args[0] = parent;
					_argv?.CopyTo(args, 1);
					_retv = func.Call(args);
				}
			}
			catch(LuaException e)
			{
				return i_log.LuaException("Call", $"func={_fname}", e);
			}
			return true;
		}
		public bool CallIfExist(out object[] _retv, string _fname, params object[] _argv)
		{
			var (parent, func) = GetFunction(i_lua.Global, _fname);
			if( func == null )
			{
				// A missing function counts as success, and the result {true} makes IsFalseOrNil
				// return false.
				_retv = new object[]{true};
				return true;
			}
			return Call(out _retv, _fname, _argv);
		}
		public bool DoString( string _cmd )
		{
			lock (i_lock)
			{
				LOG.Assert(i_lua != null);
				try
				{
					i_lua.DoString(_cmd, C_ChunkName);
				}
				catch(LuaException e)
				{
					return i_log.LuaException("DoString", $"cmd={_cmd}", e);
				}
			}
			return true;
		}
		public object[] DoStringR( string _cmd )
		{
			object[] retv = null;
			lock( i_lock )
			{
				LOG.Assert(i_lua != null);
				try
				{
					retv = i_lua.DoString(_cmd, C_ChunkName);
				}
				catch(LuaException e)
				{
					// Logs the error and returns null instead of throwing.
					i_log.LuaException("DoString", $"cmd={_cmd}", e);
				}
			}
			return retv;
		}
		public static bool IsFalseOrNil(bool _ret, object[] _retv)
		{
			// Returns false only when the call succeeded and its first return value is the boolean
			// true. A failed call, an empty result, nil, or a non-boolean such as 1 all return
			// true.
			if( _ret && _retv != null && _retv.Length > 0 )
			{
				bool ret;
				object ret1 = _retv[0];
				if( ret1 is bool && (ret=(bool)ret1) ){ return false; }
			}
			return true;
		}
		public static int[] GetIndexKeys(LuaTable _lt)
		{
			List<int> list = new List<int>();
			foreach( object key in _lt.GetKeys() )
			{
				// Any key whose text parses as an int counts, so a string key "3" counts as index
				// 3. The result is sorted ascending, and null is returned when there are none.
				if( Int32.TryParse(key.ToString(), out int index) )
				{
					list.Add(index);
				}
			}
			if( list.Count < 1 ){ return null; }
			list.Sort();
			return list.ToArray();
		}
		//-------------------------------------
		//	private
		//-------------------------------------
		object i_lock = new object();
		string i_name;
		Func<Cres, bool> i_inifunc;
		string i_inifile;
		LogWriter i_log;
		bool i_disposed = false;
		LuaEnv i_lua;
		delegate object ImportDelegate(string _filename);
		/// <summary>
		/// Reads the required file as text and hands XLua its UTF-8 bytes. On any failure it logs
		/// the error and returns null.
		/// </summary>
		byte[] CustomLoader( ref string _filename )
		{
			string s = null;
			try
			{
				s = File.ReadAllText(Dir.MakePath(_filename));
				return Encoding.GetEncoding("UTF-8").GetBytes(s);
			}
			catch(Exception e)
			{
				i_log.Exception("Loader", $"file={Dir.SPath(_filename)}", e);
				return null;
			}
		}
		(LuaTable, LuaFunction)GetFunction(LuaTable _parent, string _fname, bool _need_self=false)
		{
			int index = _fname.IndexOf('.');
			if( index < 0 )
			{
				index = _fname.IndexOf( ':' );
				if( index < 0 )
				{
					var ret = _parent.Get<LuaFunction>(_fname);
					if( ret == null ){ return (null,null); }
					return ( _need_self ? _parent : null, ret);
				}
				_need_self = true;
			}
			string name = _fname.Substring(0, index);
			string next_fname = _fname.Substring(index+1);
			LuaTable next_table = _parent.Get<LuaTable>(name);
			if( next_table == null ){ return (null,null); }
			return GetFunction(next_table, next_fname, _need_self);
		}
		/// <summary>
		/// Runs the file in the same Lua environment and returns only its first return value. An
		/// empty name, a read or run error, or a null result all give null after a log entry.
		/// </summary>
		object ComImport(string _filename)
		{
			object[] retv = null;
			if( _filename == null || _filename.Length < 1 )
			{
				if( ! i_log.Error("import", $"file=nil") ){ return null; }
				return null;
			}
			try
			{
				string script = File.ReadAllText(Dir.MakePath(_filename));
				retv = i_lua.DoString(script, C_ChunkName);
			}
			catch(Exception e)
			{
				if( ! i_log.Exception("import", $"file={Dir.SPath(_filename)}", e) ){ return null; }
				return null;
			}
			if( retv == null )
			{
				if( ! i_log.Warning("import", "ret=null") ){ return null; }
				return null;
			}
			return retv[0];
		}
	}
}
