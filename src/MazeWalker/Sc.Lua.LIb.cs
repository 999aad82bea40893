/*
 * Provides the map and walker helpers that Lua scripts call. StringArrayMap stores a grid as
 * equal-length strings, and reads outside it give a fallback character. WalkerActionHistory keeps
 * the last action in shared static state, WalkerEnterable checks a map chip against the walker's
 * enterable list, and WalkerMap reads cells relative to the walker's mark. Members with char
 * parameters carry [BlackList] so XLua does not expose them, and Lua reaches them through string
 * overloads that accept exactly one character.
 */
using YamlDotNet.Serialization;
using UniRx;
using UnityEngine;
using XLua;
using System.Linq;
using System;
using RapidGUI;

using Cnv = Sc.StringConv;

#pragma warning disable IDE1006

namespace MazeWalker
{

/// <summary>
/// Grid of characters held as rows, i_map[y][x]; once built through Init or InitPlane every row has
/// the same length, which width relies on by reading row 0.
/// </summary>
[LuaCallCSharp]
public class StringArrayMap
{
  /// <summary>
  /// Gets the table's index keys from Sc.Cres.GetIndexKeys, turns each value into a string with
  /// ToString and passes the strings to the array overload; a null key list gives null.
  /// </summary>
  public static StringArrayMap Create(LuaTable _lt, string _name = null, Sc.LogWriter _log = null)
  {
    var strlist = new System.Collections.Generic.List<string>();
    var idx_keys = Sc.Cres.GetIndexKeys(_lt);
    if(idx_keys == null) {   return null;  }

    for(int i=0; i<idx_keys.Length; i++) {
      strlist.Add(_lt.Get<int, object>(idx_keys[i]).ToString());
    }

    return Create(strlist.ToArray(), _name, _log);
  }

  [BlackList]
  public static StringArrayMap Create(string[] _sa, string _name = null, Sc.LogWriter _log = null)
  {
    var stmap = new StringArrayMap();
    if(!stmap.Init(_sa, _name, _log)) {   return null;  }

    return  stmap;
  }

  // Create plaine map
  public static StringArrayMap CreatePlane(int _w, int _h, string _c, string _name = null, Sc.LogWriter _log = null)
  {
    // Returns null when InitPlane rejects the size or the fill character.
    var stmap = new StringArrayMap();
    if(!stmap.InitPlane(_w, _h, _c, _name, _log))  {   return null;  }
    
    return stmap;
  }

  private bool InitPlane(int _w, int _h, string _c, string _name, Sc.LogWriter _log)
  {
    // Failures are reported through i_log, so FixLog has to run before any check.
    bool FailedReturn(string _msg) {  return i_log.Error("CreatePlane", _msg, false);  }

    _name = FixName(_name);
    i_log = FixLog(_log, _name);

    if((_w < 1) || (_h < 1))  {  return FailedReturn($"invalid size. w={_w}, h={_h}");  }
    if((_c == null) || (_c.Length != 1))  {  return FailedReturn("invalid character. c=" + _c);  }
    
    i_map = new string[_h];
    // Example: w=3, h=2, c="." gives two rows, each "...".
    for(int y=0; y<_h; y++)  {  i_map[y] = new string(_c[0], _w);  }

    return true;
  }

  ////

  public int width {   get{   return  i_map[0].Length;  }  }
  public int height {   get{   return  i_map.Length;  }  }

  /// <summary>
  /// Returned by reads outside the grid and by failed table lookups; stays '?' until SetUnknownChar
  /// changes it.
  /// </summary>
  private char i_unknown_char = '?';
  [BlackList]
  public void SetUnknownChar(char _c)  {   i_unknown_char = _c;  }
  public void SetUnknownChar(string _s)
  {
    // Anything but a one-character string is ignored and the current character stays.
    if((_s == null) || (_s.Length != 1))  {   return;  }
    SetUnknownChar(_s[0]);
  }

  ////

  public char this[int _x, int _y]
  {
    get{   return  GetChar(_x, _y);  }
    set{   SetChar(_x, _y, value);  }
  }

  // --------

  [BlackList]
  public char GetChar(int _x, int _y)
  {
    // Out-of-range coordinates do not throw; they read as i_unknown_char.
    if((_x < 0) || (width <= _x) || (_y < 0) || (height <= _y))  {   return i_unknown_char;  }
    return  i_map[_y][_x];
  }

  public string Get(int _x, int _y)
  {
    return  $"{GetChar(_x, _y)}";
  }

  // --------

  [BlackList]
  public bool SetChar(int _x, int _y, char _val)
  {
    // Out-of-range writes change nothing and return false.
    if((_x < 0) || (width <= _x) || (_y < 0) || (height <= _y))  {   return false;  }
   
    string s = i_map[_y];
    // Strings are immutable, so the row is rebuilt around column _x: SetChar(2, 0, '#') on "abcde"
    // gives "ab" + "#" + "de"; at the last column the tail is empty.
    s = ""
      + s.Substring(0, _x)
      + _val.ToString()
      + ((_x + 1 < s.Length) ? s.Substring(_x + 1) : "");
    i_map[_y] = s;

    return  true;
  }

  public bool Set(int _x, int _y, string _val)
  {
    if((_val == null) || (_val.Length != 1))  {   return false;  }
    return  SetChar(_x, _y, _val[0]);
  }
  
  // --------

  [BlackList]
  public string GetLine(int _y)
  {
    if((_y < 0) || (height <= _y))  {  return null;  }
    return i_map[_y];
  }

  [BlackList]
  public bool SetLine(int _y, string _val)
  {
    if((_y < 0) || (height <= _y))  {   return false;  }
    // The new line must match width so that all rows keep an equal length.
    if((_val == null) || (_val.Length != width))  {  return false;  }
    
    i_map[_y] = _val;
    return  true;
  }

  // --------

  [BlackList]
  public bool ReplaceChar(char _src, char _dst)
  {
    // Every occurrence in every row is replaced, and the result is always true.
    i_map = i_map.Select(x => x.Replace(_src, _dst)).ToArray();
    return  true;
  }

  public bool Replace(string _src, string _dst)
  {
    // Only the first character of each string is used: Replace("ab", "cd") turns every 'a' into
    // 'c'.
    if((_src == null) || (_src.Length < 1) || (_dst == null) || (_dst.Length < 1))
    {   return  i_log.Error("Replace", "invalid src/dst.", false);  }

    return ReplaceChar(_src[0], _dst[0]);
  }

  // --------

  [BlackList]
  public CoordMazeMap GetCharPos(char _c)
  {
    // returns (-1, -1) if there is no charactor.
    for(int y=0; y<i_map.Length; y++)
    {
      // Rows are scanned top to bottom, and the first match in the first matching row wins.
      int x = i_map[y].IndexOf(_c);
      if(0 <= x)  {   return new CoordMazeMap(x, y);  }
    }

    return  new CoordMazeMap(-1, -1);
  }

  [BlackList]
  public CoordMazeMap GetMarkPos(string _s)
  {
    if((_s == null) || (_s.Length != 1))
    {   i_log.Error("GetMarkPos", "invalid argument. s=" + _s, false);  return  new CoordMazeMap(-1, -1);  }

    return  GetCharPos(_s[0]);
  }

  // --------

  [BlackList]
  public bool IsContainChar(char _c)
  {
    foreach(var iter in i_map)  {   if(0 <= iter.IndexOf(_c))  {  return true;  }  }
    return false;
  }

  public bool IsContain(string _s)
  {
    if((_s == null) || (_s.Length != 1))
    {   return  i_log.Error("IsContain", "invalid argument. s=" + _s, false);  }

    return IsContainChar(_s[0]);
  }

  // --------

  [BlackList]
  public char GetCharByTableRC(char _row, char _col)
  {
    // Reads the grid as a lookup table: row 0 holds column labels from index 1, and column 0 holds
    // row labels from row 1. With rows " AB", "x12", "y34", ('y', 'B') finds column 2 and row 2
    // and returns '4'; a missing label gives i_unknown_char.
    int x = i_map[0].IndexOf(_col, 1);
    if(0 < x)
    {
      for(int y=1; y<height; y++)
      {
        if(i_map[y][0] == _row)  {   return  i_map[y][x];  }
      }
    }
    return i_unknown_char;
  }

  public string GetByTableRC(string _row_str, string _col_str)
  {
    if((_row_str == null) || (_row_str.Length != 1) || (_col_str == null) || (_col_str.Length != 1))
    {   i_log.Error("GetByTableRC", "invalid argument.", false);  return  $"{i_unknown_char}";  }

    return  $"{GetCharByTableRC(_row_str[0], _col_str[0])}";
  }

  // --------

  [BlackList]
  public LuaTable GenTable(Sc.Cres _c)
  {
    var tbl = _c.lua.NewTable();
    // Lua arrays start at 1, so row i is stored under key i+1.
    for(int i=0; i<i_map.Length; i++)  {   tbl.Set(i+1, i_map[i]);  }
    return  tbl;
  }

  // --------

  private string FixName(string _name)
  {   return  ((_name == null) || (_name.Length <= 0)) ? null : _name;  }

  /// <summary>
  /// Without a given writer, one is created for this map under its name; FixName has already turned
  /// an empty name into null.
  /// </summary>
  private Sc.LogWriter FixLog(Sc.LogWriter _log, string _name)
  {   return  (_log != null) ? _log : Sc.LogWriter.Create(this, _name);  }

  private string[] i_map;

  private bool Init(string[] _sa, string _name, Sc.LogWriter _log)
  {
    _name = FixName(_name);
    i_log = FixLog(_log, _name);
    if(!ParseMapdata(_sa))  {   return  false;  }
    return true;
  }

  private bool ParseMapdata(string[] _sa)
  {
    bool  FailedReturn(string _msg) {   return  i_log.Error("ParseMapdata", _msg, false);  }

    if((_sa == null) || (_sa.Length < 1))  {   return  FailedReturn("nodata.");  }

    int len = _sa[0].Length;
    // Every row must match the first row's length; the array is stored as given, not copied.
    foreach(var iter in _sa)  {   if(iter.Length != len)  {  return FailedReturn("invalid size.");  }  }

    i_map = _sa;

    return  true;
  }


  Sc.LogWriter i_log;
}


/// <summary>
/// Instances are views over static fields, so every instance reports the same last action; Reset
/// and Set, which change those fields, are hidden from Lua.
/// </summary>
[LuaCallCSharp]
public class WalkerActionHistory
{
  public static WalkerActionHistory Create()
  {
    var obj = new WalkerActionHistory();
    if(!obj.Init())  {   return null;  }
    return obj;
  }

  bool Init()
  {
    return  true;
  }

  ////

  public string prev_action { get{ return s_prev_action; } }
  /// <summary>
  /// Null until Reset first runs.
  /// </summary>
  private static string s_prev_action;
  public string prev_object { get{ return s_prev_object; } }
  private static string s_prev_object;
  public string last_move_action { get{ return s_last_move_action; } }
  private static string s_last_move_action;

  [BlackList]
  public static void Reset()
  {
    s_prev_action = "";
    s_prev_object = "";
    s_last_move_action = "";
  }

  [BlackList]
  public static void Set(string _act, string _obj)
  {
    // A null object is stored as an empty string; the action is stored as given.
    _obj = (_obj != null) ? _obj : "";
    s_prev_action = _act;
    s_prev_object = _obj;

    // last_move_action changes only for these six move and turn names, so any other action leaves
    // the previous move in place.
    var moves = new System.Collections.Generic.List<string>(){  "TurnLeft", "MoveForward", "TurnRight", "MoveLeft", "MoveBackward", "MoveRight", };
    if(0 <= moves.IndexOf(_act))
    {   s_last_move_action = _act;  }
  }
}


/// <summary>
/// Answers whether the walker may enter a map chip by searching the walker.enterable_mapchip string
/// read from the VM's cres; a missing or empty list is logged as an error.
/// </summary>
public class WalkerEnterable
{
  public static bool CanEnter(MazeWalker.VM.LuaVM _vm, char _c)
  {
    string enterable = _vm.cres.Get<string>("walker.enterable_mapchip", true);
    if((enterable == null) || (enterable.Length < 1))
    {   return  _vm.log.Error("CanEnter", "enterable-data not found.", false);  }

    return 0 <= enterable.IndexOf(_c);
  }

  public static bool CanEnter(MazeWalker.VM.LuaVM _vm, string _c)
  {
    // Only one-character strings are accepted, the form in which map cells are returned to Lua.
    if((_c == null) || (_c.Length != 1))  {   return _vm.log.Error("CanEnter", "invalid argument", false);  }
    return CanEnter(_vm, _c[0]);
  }
}


/// <summary>
/// Gives Lua a walker-relative view of the map read from walker.map; Create returns null unless the
/// map loads, contains the walker mark and walker.current_mapchip can be read.
/// </summary>
[LuaCallCSharp]
public class WalkerMap
{
  public static WalkerMap Create(MazeWalker.VM.LuaVM _vm)
  {
    var wmap = new WalkerMap();
    if(!wmap.Init(_vm))  {   return  null;  }
    return wmap;
  }

  bool Init(MazeWalker.VM.LuaVM _vm)
  {
    i_vm = _vm;
    // The map is marked read-only when it is built for the local VM instance.
    i_is_readonly = (MazeWalker.VM.LocalVM.SI == i_vm);

    i_map = Map.Create(i_vm.cres, "walker.map", "Walkermap");
    if(i_map == null)  {   return  false;  }

    // The walker's cell is the first cell holding the walker mark chip; a map without one fails
    // Init.
    i_atmark_pos = i_map.GetCharPos(Map.C_MapChip_Walker);
    if((i_atmark_pos.x < 0) || (i_atmark_pos.y < 0))  {   return  false;  }

    if(!i_vm.cres.Get<string>("walker.current_mapchip", out i_current_mapchip, true))
    {   return  false;  }
    
    return true;
  }

  ////

  private MazeWalker.VM.LuaVM i_vm;
  public bool is_readonly { get{ return  i_is_readonly;  } }
  private bool i_is_readonly;
  private Map i_map;
  private CoordMazeMap i_atmark_pos;
  private string i_current_mapchip;

  public string Get(int _x, int _y)
  {
    // Offset (0, 0) returns the chip saved under walker.current_mapchip, because the walker's own
    // cell holds the mark. A positive _y moves up a row: with the walker at (3, 5), Get(1, 2)
    // reads map cell (4, 3).
    if((_x == 0) && (_y == 0))  {   return  i_current_mapchip;  }
    return  i_map.Get(i_atmark_pos.x + _x, i_atmark_pos.y - _y);
  }

  public bool CanEnter(int _x, int _y)
  {
    return WalkerEnterable.CanEnter(i_vm, Get(_x, _y));
  }

  public bool CanPickup(int _x, int _y)
  {
    // The item table always comes from the world VM, whichever VM this map belongs to.
    var tbl = ItemTable.Create(MazeWalker.VM.WorldVM.SI);
    return  tbl.IsItem(Get(_x, _y));
  }

  public bool IsProwler(int _x, int _y)
  {
    return MazeWalker.ProwlerMapchip.IsProwler(i_vm, Get(_x, _y));
  }

  // --------

  private bool IsNotAvailable(string _fname)
  {  return  (!is_readonly) || (i_vm.log.Warning("WalkerMap." + _fname, "not available in LocalVM.", true));  }
}
}
