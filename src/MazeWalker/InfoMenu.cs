/*
 * Holds three lists of Lua table views, for the env, world and local scopes, and refreshes each
 * list on request. The lists are created empty in the static constructor and returned by
 * reference, so callers add and remove views directly, and the update methods report whether every
 * view in the list updated.
 */
using RapidGUI;
using UnityEngine;
using UniRx;
using Cnv = Sc.StringConv;
using System.Linq;

namespace MazeWalker
{
public static class InfoMenu
{
  private static Sc.LogWriter i_log;

  public static System.Collections.Generic.List<Sc.LuaTableView> env_view_list {
    get{   return  i_env_view_list;  }
  }
  public static System.Collections.Generic.List<Sc.LuaTableView> world_view_list {
    get{   return  i_world_view_list;  }
  }
  public static System.Collections.Generic.List<Sc.LuaTableView> local_view_list {
    get{   return  i_local_view_list;  }
  }

  private static System.Collections.Generic.List<Sc.LuaTableView> i_env_view_list;
  private static System.Collections.Generic.List<Sc.LuaTableView> i_world_view_list;
  private static System.Collections.Generic.List<Sc.LuaTableView> i_local_view_list;
  
  ////

  static InfoMenu()
  {
    i_env_view_list = new System.Collections.Generic.List<Sc.LuaTableView>();
    i_world_view_list = new System.Collections.Generic.List<Sc.LuaTableView>();
    i_local_view_list = new System.Collections.Generic.List<Sc.LuaTableView>();

    i_log = Sc.LogWriter.Create(null, "Info");
  }

  /// <summary>
  /// Count walks the whole Select, so every view's Update runs even after one fails; the result is
  /// true only when none returned false, and an empty list gives true.
  /// </summary>
  public static bool UpdateEnvMenu() {  return  i_env_view_list.Select(x => x.Update()).Count(x => !x) == 0;  }
  public static bool UpdateWorldMenu() {  return  i_world_view_list.Select(x => x.Update()).Count(x => !x) == 0;  }
  public static bool UpdateLocalMenu() {  return  i_local_view_list.Select(x => x.Update()).Count(x => !x) == 0;  }
}
}
