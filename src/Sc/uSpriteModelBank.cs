/*
 * Keeps a static registry of loaded sprite models, keyed first by group name and then by model
 * name, where a null or empty group name means DefaultGroup. RegistAt creates the group on demand
 * and rejects duplicate model names. GetFrom logs the error and returns null for an unknown group
 * or name. RemoveAt drops the entry and then destroys the model's textures. RemoveGroup and
 * RemoveAll loop over copies of the keys because each removal changes the dictionaries.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sc {

public class uSpriteModelBank
{
  public const string C_DefaultGroup = "DefaultGroup";

  static LogWriter s_log = LogWriter.Create(null, "uSpriteModelBank");

  static Dictionary<string, Dictionary<string, uSpriteModel>> s_dic_group
    = new Dictionary<string, Dictionary<string, uSpriteModel>>();
  
  public static bool Regist(uSpriteModel _model)
  {
    return RegistAt(C_DefaultGroup, _model);
  }

  public static bool RegistAt(string _group_name, uSpriteModel _model)
  {
    var dic = GetDic(_group_name);
    if(dic.ContainsKey(_model.name))
    { return s_log.Error("Regist", 
      $"already exist. group_name={_group_name}, key={_model.name}"); }
    // The key is the model's name from its YAML.
    dic[_model.name] = _model;
    return true;
  }

  public static uSpriteModel Get(string _name)
  {
    return GetFrom(C_DefaultGroup, _name);
  }
  
  public static uSpriteModel GetFrom(string _group_name, string _name)
  {
    var dic = PeekDic(_group_name);
    if(dic == null)
    { s_log.Error("Get", $"not exist. group_name={_group_name}");
      return null; }
    if(!dic.ContainsKey(_name))
    { s_log.Error("Get", $"not exist. key={_name}");
      return null; }
    return dic[_name];
  }

  public static void Remove(string _name)
  {
    RemoveAt(C_DefaultGroup, _name);
  }

  public static void RemoveAt(string _group_name, string _name)
  {
    var dic = PeekDic(_group_name);
    if(dic == null)
    { s_log.Error("Remove", $"not exist. group_name={_group_name}");
      return; }
    if(!dic.ContainsKey(_name))
    { s_log.Error("Remove", $"not exist. key={_name}");
      return; }
    var model = dic[_name];
    dic.Remove(_name);
    // uSpriteObj clones share this model's images, so destroying it also frees the sprites those
    // objects show.
    model.Destroy();
  }
  
  public static void RemoveGroup(string _group_name)
  {
    var dic = PeekDic(_group_name);
    if(dic == null)
    { return; }
    // The keys are copied because RemoveAt removes from this dictionary during the loop.
    foreach(var k in dic.Keys.ToArray())
    { RemoveAt(_group_name, k); }
    // After each model is removed, the now empty group itself is dropped.
    s_dic_group.Remove(_group_name);
  }

  public static void RemoveAll()
  {
    // groupごとRemove()を呼び出すことでdicの列挙中に項目が削除される問題を回避している
    foreach(var k in s_dic_group.Keys.ToArray())
    { RemoveGroup(k); }
  }

  static Dictionary<string, uSpriteModel> GetDic(string _group_name)
  {
    // Created under the name that PeekDic looks up, so a null or empty name is the default group.
    _group_name = _group_name == null || _group_name.Length < 1 ? C_DefaultGroup : _group_name;
    var dic = PeekDic(_group_name);
    if(dic == null)
    { dic = s_dic_group[_group_name] = new Dictionary<string, uSpriteModel>(); }
    return dic;
  }

  static Dictionary<string, uSpriteModel> PeekDic(string _group_name)
  {
    _group_name 
      = _group_name == null || _group_name.Length < 1
      ? C_DefaultGroup
      : _group_name;
    if(!s_dic_group.ContainsKey(_group_name))
    { return null; }
    return s_dic_group[_group_name];
  }
}

} // namespace Sc
