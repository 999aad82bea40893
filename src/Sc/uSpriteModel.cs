/*
 * Reads a sprite model from "<dir>/<filename>.yaml" with YamlDotNet and then checks and links its
 * parts. Init sets up every image with the shared detail and indexes the images by name. It then
 * binds each animation to its image and requires each state to name an animation. Load returns
 * null when reading, parsing or any of these steps fails. Destroy releases every image's texture
 * and sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using YamlDotNet.Serialization;

namespace Sc {

public class uSpriteModel
{
  public uSpriteModel()
  { detail = new uSpriteDetail(); }

  public string                         name       {get;set;}
  public List<uSpriteImage>             images     {get;set;}
  public List<uSpriteAnimation>         animations {get;set;}
  public List<string>                   states     {get;set;}
  public uSpriteDetail                  detail     {get;set;}

  LogWriter                             i_log;

  Dictionary<string, uSpriteImage>      i_dic_img  = new Dictionary<string, uSpriteImage>();
  Dictionary<string, uSpriteAnimation>  i_dic_anim = new Dictionary<string, uSpriteAnimation>();

  public static uSpriteModel Load(string _dir, string _filename)
  {
    var path = Dir.MakePath(_dir + "/" + _filename + ".yaml");

    // yaml-parse
    uSpriteModel us = null;
    // Directory and name are taken again from the made path, so a file name with a subfolder such
    // as "chara/hero" yields that subfolder as the image directory and "hero" as the log name.
    _dir = System.IO.Path.GetDirectoryName(path);
    _filename = System.IO.Path.GetFileNameWithoutExtension(path);
    try
    { using(var stream = new System.IO.StreamReader(path))
      { us = new Deserializer().Deserialize<uSpriteModel>(stream); } }
    catch
    { LogWriter.Create(null, "SpriteModel").Error("Load", "failed. file=" + Dir.SPath(path));
      return null; }

    // An empty file deserializes to null, which is no model.
    if(us == null || !us.Init(_dir, _filename))
    { return null; }
    return us; }

  public bool Init(string _dir, string _filename)
  { i_log = LogWriter.Create(this, _filename);
    if(images == null || images.Count < 1)
    { return i_log.Error("Init", "not exist images."); }
    foreach(var image in images)
    { if(!image.Init(_dir, _filename, detail))
      { return false; }
      // TryAdd rejects a second image with the same name.
      if(!i_dic_img.TryAdd(image.name, image))
      { return i_log.Error("Init", "duplicate image-name=" + image.name); } }

    if(animations == null || animations.Count <1)
    { return i_log.Error("Init", "not exist animations."); }
    foreach(var anim in animations)
    { if(!anim.Init(_filename, i_dic_img))
      { return false; }
      if(!i_dic_anim.TryAdd(anim.name, anim))
      { return i_log.Error("Init", "duplicate animation-name=" + anim.name); } }

    if(states == null || states.Count <1)
    { return i_log.Error("Init", "not exist states."); }
    // Each state must name an animation that loaded above.
    foreach(var state in states)
    { if(!i_dic_anim.ContainsKey(state))
      { return i_log.Error("Init", "not exist. animation_name=" + state); } }

    return true;
  }

  /// <summary>
  /// Init has required a non-empty image list, so this loop has images to release after a
  /// successful load.
  /// </summary>
  public bool Destroy()
  { foreach(var img in images)
    { img.Destroy(); }
    return true;
  }
}

} // namespace Sc
