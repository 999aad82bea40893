/*
 * Loads an image file into a point-filtered texture and cuts it into a grid of equal frames,
 * keeping each frame as a Sprite. Name, file, width and height come from the model's YAML. Init
 * joins the directory to the file name, reads and decodes the bytes, and then calls CreateFrame.
 * Get hands frames out by index. Destroy releases the sprites and the texture.
 */
using UnityEngine;
using YamlDotNet.Serialization;

namespace Sc {
public class uSpriteImage
{
  /// <summary>
  /// Sixteen is the number of values one pattern hex digit can name, 0 through F.
  /// </summary>
  public const int C_MaxCount = 16;
  public string             name   {get;set;}
  public string             file   {get;set;}
  public int                width  {get;set;}
  public int                height {get;set;}

  LogWriter i_log;
  Texture2D i_t2d;
  Sprite[]  i_sprites;
  public  int       frame_count
  { get{ return i_sprites.Length; }}

  public bool Init(
    string          _dir, // image dir
    string          _filename, // sprite-model file. for log
    uSpriteDetail   _detail)
  {
    i_log = LogWriter.Create(this, _filename);

    // combine filename
    if(_dir[_dir.Length-1] != '/')
    { _dir += "/"; }
    if(name == null || name.Length < 1)
    { return i_log.Error("Init", "no-name."); }
    if(file == null || file.Length < 1)
    { return i_log.Error("Init", "no-file."); }
    // The trailing slash added above keeps the directory and file name from running together.
    var path = Dir.MakePath(_dir + file);

    // load-texture
    if(!System.IO.File.Exists(path))
    { return i_log.Error("Init", "not exist. file=" + Dir.SPath(path)); }

    i_t2d = LoadTexture(path);
    if(i_t2d == null)
    { return false; }
    if(!CreateFrame(i_t2d, _detail))
    { UnityEngine.Object.Destroy(i_t2d);
      return false; }

    return true;
  }

  public Sprite Get(int _idx)
  {
    // An index outside the frames gives null, which leaves the renderer empty.
    if(_idx < 0 || _idx >= i_sprites.Length)
    { return null; }
    return i_sprites[_idx];
  }
  
  public bool Destroy()
  { foreach(var sprite in i_sprites)
    { UnityEngine.Object.Destroy(sprite); }
    UnityEngine.Object.Destroy(i_t2d);
    return true;
  }

  Texture2D LoadTexture(string _filename)
  {
    // for dynamic texture-load
    byte[] bin = null;

    // load Texture2D
    try
    { using(var fs = new System.IO.FileStream(_filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
      { var br = new System.IO.BinaryReader(fs);
        bin = br.ReadBytes((int)br.BaseStream.Length);
        br.Close(); } }
    catch
    { i_log.Error("LoadTexture", "file read failed.");
      return null; }

    // The 1x1 texture is a placeholder; LoadImage resizes it to the decoded image.
    var t2d = new Texture2D(1, 1);
    try
    { if(!ImageConversion.LoadImage(t2d, bin))
      { i_log.Error("LoadTexture", "texture load failed.");
        return null; }
      // Point filtering keeps pixels unblended when sprites are scaled.
      t2d.filterMode = FilterMode.Point; }
    catch{   
      i_log.Error("LoadTexture", "texture load failed.");
      return null; }

    return t2d;
  }

  bool CreateFrame(Texture2D _t2d, uSpriteDetail _detail)
  {
    // check image size
    if(width < 1 || height < 1 || _t2d.width % width != 0 || _t2d.height % height != 0)
    { return i_log.Error("CreateFrame", 
        $"wrong value. ImageWH={_t2d.width},{_t2d.height}, OneFrameWH={width},{height}"); }
    // A 64x32 texture with 16x16 frames gives w_cnt 4, h_cnt 2 and 8 frames.
    int w_cnt = _t2d.width / width;
    int h_cnt = _t2d.height / height;
    int frm_cnt = w_cnt * h_cnt;
    if(C_MaxCount < frm_cnt)
    { frm_cnt = C_MaxCount; }
    i_sprites = new Sprite[frm_cnt];

    // load sprite
    int idx = 0;
    for(int hi=0; hi<h_cnt; hi++)
    { for(int wi=0; wi<w_cnt; wi++)
      { var cut_rect = new Rect(width*wi, height*(h_cnt-hi-1), width, height);
        try
        { var sprite = Sprite.Create(_t2d, cut_rect, _detail.pivot, _detail.pixels_per_unit);
          i_sprites[idx] = sprite; }
        catch{ return i_log.Error("CreateFrame", "failed. name="+name); }
        idx ++;
        // Once C_MaxCount frames are made, the remaining cells are skipped.
        if(frm_cnt <= idx)
        { break; } }
      if(frm_cnt <= idx)
      { break; } }
    return true; }
}

} // namespace Sc
