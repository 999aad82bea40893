/*
 * Keeps a static registry of uAudioClip objects, keyed first by group name and then by the clip's
 * GameObject name. Registration files each clip under a single root GameObject in the active
 * scene, and it creates the group's dictionary on demand. Get and Stop look a clip up without
 * creating groups. Remove destroys the clip's GameObject, which runs the clip's own teardown, and
 * then drops the entry. The methods without a group argument all work on DefaultGroup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sc {

public class uAudioClipBank
{
  public const string C_RootGameObjectName = "uAudioClipBank";
  public const string C_DefaultGroup = "DefaultGroup";

  //-------
  // static members

  static LogWriter s_log = LogWriter.Create(null, "uAudioClipBank");

  static GameObject    s_root;

  /// <summary>
  /// The outer key is the group name and the inner key is the clip's GameObject name.
  /// </summary>
  static Dictionary<string, Dictionary<string, uAudioClip>> i_group_dic
    = new Dictionary<string, Dictionary<string, uAudioClip>>();

  static GameObject    root
  { get{return GetRootGameObject(); }}
  
  //-------
  // static methods

  public static bool Regist(uAudioClip _ac)
  {
    return RegistAt(C_DefaultGroup, _ac);
  }

  public static bool RegistAt(string _group_name, uAudioClip _ac)
  {
    var dic = GetGroupDic(_group_name);
    // Create sets the clip's name to the name passed in, so the name given there becomes the
    // lookup key; a second clip with that name is rejected and the first one stays.
    var k = _ac.name;
    if(dic.ContainsKey(k))
    { return s_log.Error("Regist", "same name exists. audioclip-name="+k); }
    dic[k] = _ac;
    // Parenting gathers every registered clip under the shared root object.
    _ac.transform.parent = root.transform;
    return true;
  }

  public static bool Stop(string _name)
  {
    return StopAt(C_DefaultGroup, _name);
  }

  public static bool StopAt(string _group_name, string _name)
  {
    var ac = GetFrom(_group_name, _name);
    if(ac == null)
    { return false; }
    ac.Stop();
    return true;
  }

  public static bool StopGroup(string _group_name)
  {
    // GetGroupDic creates an empty group when the name is unknown, so stopping an unknown group
    // stops nothing and returns true.
    var dic = GetGroupDic(_group_name);
    if(dic == null)
    { s_log.Error("StopGroup", "group not exist. group-name="+_group_name);
      return false; }

    foreach(var ac in dic.Values)
    { ac.Stop(); }
    return true; 
  }

  public static uAudioClip Get(string _name)
  {
    return GetFrom(C_DefaultGroup, _name);
  }
  
  public static uAudioClip GetFrom(string _group_name, string _name)
  {
    var dic = PeekGroupDic(_group_name);
    if(dic == null)
    { s_log.Error("Get", "group not exist. group-name=" + _group_name);
      return null; }

    if(!dic.ContainsKey(_name))
    { s_log.Error("Get", "audioclip-obj not exist. name=" + _name);
      return null; }
    return dic[_name];
  }

  public static void Remove(string _name)
  {
    RemoveAt(C_DefaultGroup, _name);
  }

  public static void RemoveAt(string _group_name, string _name)
  {
    var dic = PeekGroupDic(_group_name);
    if(dic == null)
    { s_log.Error("Remove", "group not exist. group-name="+_group_name);
      return; }
    if(!dic.ContainsKey(_name))
    { s_log.Error("Remove", "audioclip not exist. name=" + _name);
      return; }
    // Destroying the GameObject runs uAudioClip.OnDestroy, which stops playback and unloads the
    // clip data; the entry is removed at once, although Unity destroys the object later in the
    // frame.
    Object.Destroy(dic[_name].gameObject);
    dic.Remove(_name);
  }
  
  public static void RemoveGroup(string _group_name)
  {
    var dic = PeekGroupDic(_group_name);
    if(dic == null)
    { return; }
    // Only objects are destroyed inside the loop, and the dictionary is left unchanged until the
    // group is removed after it.
    foreach(var k in dic.Keys)
    { Object.Destroy(dic[k].gameObject); }
    // remove group itself
    i_group_dic.Remove(_group_name);
  }

  public static void RemoveAll()
  {
    // groupごとRemove()を呼び出すことでdicの列挙中に項目が削除される問題を回避している
    foreach(var k in i_group_dic.Keys.ToArray())
    { RemoveGroup(k); }
  }

  static GameObject GetRootGameObject()
  {
    // Unity compares a destroyed object as null, so a lost root is searched for again by name
    // among the active scene's root objects; a new root is created only if none is found.
    if(s_root == null)
    { var root_list = SceneManager.GetActiveScene().GetRootGameObjects();
      foreach(var obj in root_list)
      { if(obj.name == C_RootGameObjectName)
        { s_root = obj; 
          break; } } }
    if(s_root == null)
    { s_root = new GameObject(C_RootGameObjectName); }
    return s_root;
  }

  static Dictionary<string, uAudioClip> GetGroupDic(string _group_name)
  {
    if(!i_group_dic.ContainsKey(_group_name))
    { i_group_dic.Add(_group_name, new Dictionary<string, uAudioClip>()); }
    return i_group_dic[_group_name];
  }

  static Dictionary<string, uAudioClip> PeekGroupDic(string _group_name)
  {
    if(!i_group_dic.ContainsKey(_group_name))
    { return null; }
    return i_group_dic[_group_name];
  }

}

} // namespace Sc
