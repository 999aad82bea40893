/*
 * Character grid for one map whose master copy is a LuaTable in the Lua state at i_path. A Map is
 * built either from an existing table or as a fresh blank or walled grid that is stored there
 * immediately. Every cell read reloads the grid from the table, and every write stores the whole
 * grid back. As a result, edits made from Lua are seen here and C# edits reach Lua at once.
 */
using System;
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;
using System.IO;
using XLua;

namespace MazeWalker {
	[LuaCallCSharp(GenFlag.No)]
	public class Map{

		/// <summary>
		/// Accepted size range for the blank-map builders, in cells. Tables loaded through Create
		/// are not checked against it.
		/// </summary>
		public const int C_WidthMin  = 3;
		public const int C_WidthMax  =64;
		public const int C_HeightMin = 3;
		public const int C_HeightMax =64;

		public const char C_MapChip_Unknown = '?';
		public const char C_MapChip_Walker  = '@';

		private LogWriter i_log;

		private Cres i_cres;

		private string i_name;

		private string i_path;

		private StringArrayMap i_map;

		public int width  { get { return i_map.width;  }}
		public int height { get { return i_map.height; }}

		/// <summary>
		/// The char indexer and the char-based methods are hidden from Lua by BlackList, so Lua
		/// uses the one-character string forms Get and Set.
		/// </summary>
		[BlackList]
		public char this[int _x, int _y] {
			get {
				return GetChar(_x,_y);
			}
			set {
				SetChar(_x,_y,value);
			}
		}

		public static
		Map Create(Cres _cres, string _path, string _name=null) {
			Map n = new Map();
			if (false == n.Init(_cres,_path,_name)) { return null; }
			return n;
		}
		private bool Init(Cres _cres, string _path, string _name) {

			i_log = LogWriter.Create(this, (null!=_name)?_name:_path);
			i_cres = _cres;
			i_name = _name;
			i_path = _path;

			// The path must hold a LuaTable; any other value, or none, fails creation.
			LuaTable ltable = i_cres.Get<object>(i_path, true) as LuaTable;
			if (null != ltable) {
				i_map = StringArrayMap.Create(ltable, _name, i_log);	if (null == i_map){ return false; }
			} else {
				return i_log.Error("Create", "not LuaTable.", false);
			}

			i_map.SetUnknownChar(C_MapChip_Unknown);

			return true;
		}

		public static
		Map CreateBlankMap(Cres _cres, string _path, int _w, int _h, string _floor, string _name=null) {
			Map n = new Map();
			if (false == n.InitBlankMap(_cres,_path,_w,_h,_floor, _name)) { return null; }
			return n;
		}
		private bool InitBlankMap(Cres _cres, string _path, int _w, int _h, string _floor, string _name) {

			bool FailedReturn(string _msg) {  return i_log.Error("CreateBlankMap", _msg, false);  }

			i_log = LogWriter.Create(this, (null!=_name)?_name:_path);
			i_cres = _cres;
			i_name = _name;
			i_path = _path;

			if (_w < C_WidthMin  || C_WidthMax  < _w) { return FailedReturn($"_width={_w}, must {C_WidthMin}~{C_WidthMax}"); }
			if (_h < C_HeightMin || C_HeightMax < _h) { return FailedReturn($"_height={_h}, must {C_HeightMin}~{C_HeightMax}"); }
			if (null==_floor || _floor.Length != 1) { return FailedReturn("invalid _floor value. specifies a one-character string"); }

			i_map = StringArrayMap.CreatePlane(_w,_h,_floor,_name,i_log);	if (null == i_map){ return false; }
			i_map.SetUnknownChar(C_MapChip_Unknown);

			// A blank map is written to its path at once, so later reloads find it.
			if (false == Store()) { return false; }

			return true;
		}

		public static
		Map CreateBlankMazemap(Cres _cres, string _path, int _w, int _h, string _floor, string _wall, string _name=null) {
			Map n = new Map();
			if (false == n.InitBlankMazemap(_cres,_path,_w,_h,_floor,_wall, _name)) { return null; }
			return n;
		}
		private bool InitBlankMazemap(Cres _cres, string _path, int _w, int _h, string _floor, string _wall, string _name) {

			bool FailedReturn(string _msg) {  return i_log.Error("CreateBlankMazemap", _msg, false);  }

			i_log = LogWriter.Create(this, (null!=_name)?_name:_path);
			i_cres = _cres;
			i_name = _name;
			i_path = _path;

			if (_w < C_WidthMin  || C_WidthMax  < _w) { return FailedReturn($"_width={_w}, must {C_WidthMin}~{C_WidthMax}"); }
			if (_h < C_HeightMin || C_HeightMax < _h) { return FailedReturn($"_height={_h}, must {C_HeightMin}~{C_HeightMax}"); }
			if (null==_floor || _floor.Length != 1) { return FailedReturn("invalid _floor value. specifies a one-character string"); }
			if (null==_wall  || _wall.Length  != 1) { return FailedReturn("invalid _wall value. specifies a one-character string"); }

			i_map = StringArrayMap.CreatePlane(_w,_h,_floor,_name,i_log);	if (null == i_map){ return false; }
			i_map.SetUnknownChar(C_MapChip_Unknown);

				// Fills the border with _wall and the inside with _floor. For example, width 5,
				// height 3, wall '#' and floor '.' give the rows "#####", "#...#", "#####".
				i_map.SetLine(0, new string(_wall[0],_w) );
				for (int y=1; y < _h-1; y++) { i_map.SetLine(y, _wall[0]+new string(_floor[0],_w-2)+_wall[0]); }
				i_map.SetLine(_h-1, new string(_wall[0],_w) );

			if (false == Store()) { return false; }

			return true;

		}//InitBlankMazemap


		[BlackList]
		public char GetChar(int _x, int _y) {
			// Reloads first so the cell reflects changes made to the Lua table since the last
			// access.
			Reload();
			return i_map[_x,_y];
		}

		public string Get(int _x, int _y) { return GetChar(_x,_y).ToString(); }

		[BlackList]
		public bool SetChar(int _x, int _y, char _val) {

			Reload();

			if (false == i_map.SetChar(_x,_y,_val)) { return false; }
			if (false == Store()) { return false; }

			return true;

		}//SetChar

		public bool Set(int _x, int _y, string _val) {
			// Only exactly one character is accepted; anything else returns false and leaves the
			// map unchanged.
			if (null == _val || _val.Length != 1) { return false; }
			return SetChar(_x,_y,_val[0]);  
		}

		public bool Replace(string _src, string _dst) {

			Reload();

			if (false == i_map.Replace(_src,_dst)) { return false; }
			if (false == Store()) { return false; }

			return true;

		}//Replace

		[BlackList]
		public CoordMazeMap GetCharPos(char _c) { Reload();  return i_map.GetCharPos(_c); }

		[BlackList]
		public CoordMazeMap GetMarkPos(string _s) { Reload();  return i_map.GetMarkPos(_s); }

		public bool IsContain(string _mapchar) { Reload();  return i_map.IsContain(_mapchar); }

		/// <summary>
		/// These use the last loaded grid's size without reloading. IsInsideOuter excludes the
		/// one-cell border, so on a 5x3 map only y=1 with x from 1 to 3 qualifies.
		/// </summary>
		public bool IsInside(int _x, int _y)        { return ((0 <= _x && _x < width) && (0 <= _y && _y < height)); }
		public bool IsInsideOuter(int _x, int _y)   { return ((1 <= _x && _x < width-1) && (1 <= _y && _y < height-1)); }
		/// <summary>
		/// Both rules are looked up in the world VM singleton, whichever VM owns this map's Cres.
		/// </summary>
		public bool CanEnter(int _x, int _y)        { return WalkerEnterable.CanEnter(VM.WorldVM.SI, Get(_x,_y)); }
		public bool IsProwler(int _x, int _y)       { return ProwlerMapchip.IsProwler(VM.WorldVM.SI, Get(_x,_y)); }

		/// <summary>
		/// Replaces the cached grid with one rebuilt from the current table. Every cell-reading and
		/// cell-writing method calls it first.
		/// </summary>
		private StringArrayMap Reload() {
			LuaTable ltable = i_cres.Get<LuaTable>(i_path,true);
			i_map = StringArrayMap.Create(ltable, i_name, i_log);
			i_map.SetUnknownChar(C_MapChip_Unknown);
			return i_map;
		}

		/// <summary>
		/// Writes the whole grid as a new table at i_path. Its result becomes the result of every
		/// mutating method.
		/// </summary>
		private bool Store() {
			return i_cres.Set<LuaTable>(i_path, i_map.GenTable(i_cres));
		}


	}//Map

}//namespace
