/*
 * Plays a pattern string over a uSpriteImage. Each hex digit in the pattern is a sprite index, and
 * the characters '*', '_' and '<' steer which frame comes next. The properties are filled from the
 * model's YAML, and Init then binds the image named by img_name and checks the pattern.
 * AddDeltaTime subtracts the elapsed milliseconds, steps one frame each time an interval runs out
 * and sets the sprite index. Clone copies the playback state so that each object can advance on
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Sc {

public class uSpriteAnimation
{
  /// <summary>
  /// The defaults are 1000 ms per frame and the one-frame pattern "0".
  /// </summary>
  public uSpriteAnimation()
  { interval = 1000;
    pattern   = "0"; }

  public string   name        {get;set;}
  public string   img_name    {get;set;}
  public int      interval    {get;set;}
  public string   pattern     {get;set;}

  LogWriter    i_log;

  uSpriteImage        i_img;

  int                 i_frame_idx;
  int                 i_msec;

  int                 i_sprite_idx;

  public Sprite       sprite
  { get{return i_img.Get(i_sprite_idx);}}

  /// <summary>
  /// For "012" this is true while the index is 0 or 1; a pattern ending in '&lt;' jumps back to the
  /// start before reaching its last character, so it stays true.
  /// </summary>
  public bool         is_playing
  { get{return i_frame_idx < pattern.Length-1;}}

  // initializer
  public bool Init(string _filename, Dictionary<string, uSpriteImage> _dic_img)
  { i_log = LogWriter.Create(this, _filename);

    if(!_dic_img.ContainsKey(img_name))
    { return i_log.Error("Init", "not exist image-name="+img_name); }
    i_img = _dic_img[img_name];

    // check pattern
    if(!IsValidPattern(pattern))
    { return i_log.Error("Init", "invalid pattern."); }

    Reset();
    return true;
  }

  public uSpriteAnimation Clone()
  {
    // The clone shares the image and its sprites by reference but holds its own frame index and
    // timer.
    return new uSpriteAnimation{
      i_log         = this.i_log,
      i_img         = this.i_img,
      i_frame_idx   = this.i_frame_idx,
      i_msec        = this.i_msec,
      i_sprite_idx  = this.i_sprite_idx,
      name          = this.name + "-clone",
      img_name      = this.img_name,
      interval      = this.interval,
      pattern       = this.pattern};
  }

  // public methods
  public void Reset()
  { i_frame_idx  = GetNextFrame(-1);
    // A full interval passes before the first step.
    i_msec       = interval;
    // The sprite index starts at 0, not at the first frame's digit, until AddDeltaTime reads the
    // pattern.
    i_sprite_idx = 0; }

  public bool AddDeltaTime(float _delta_time)
  { i_msec -= (int)(_delta_time * 1000);
    // Large deltas step several frames: with interval 100, i_msec 30 and delta 0.25 s, i_msec
    // becomes -220 and then steps three times to -120, -20 and 80.
    while(i_msec <= 0)
    { i_frame_idx = GetNextFrame(i_frame_idx);
      i_msec += interval; }

    char c = pattern[i_frame_idx];
    // The hex digit becomes the sprite index, so 'A' gives 10; the regex allows only uppercase
    // digits.
    i_sprite_idx = Convert.ToInt32(c.ToString(), 16);
    return true; }

  // private
  bool IsValidPattern(string _pat)
  { if(_pat == null)
    { return false; }
    // Pattern syntax: '*' marks a frame that can be picked at random, '_' jumps to a random '*'
    // frame, and '<' loops back to the start. The whole pattern must match, one frame a group so
    // that a bad pattern fails at once, and a '_' needs a '*' frame to jump to.
    const string C_PatternRegex = "^_?(\\*?[0123456789ABCDEF][_<]?)+<?\\z";
    if(!Regex.IsMatch(_pat, C_PatternRegex) || (_pat.IndexOf('_') >= 0 && _pat.IndexOf('*') < 0))
    { return false; }
    return true; }

  int GetNextFrame(int _idx)
  { const string C_SpriteIdxChars = "0123456789ABCDEF";
    // At the last index the position does not advance, so a pattern ending in a digit holds its
    // last frame.
    _idx = _idx + 1 < pattern.Length ? _idx + 1: _idx;
    // The loop walks past control characters until it reaches a digit: '<' jumps to 0, '*' steps
    // to the digit it marks, and '_' jumps to a random '*' that the next pass steps over.
    for(char c = pattern[_idx]; C_SpriteIdxChars.IndexOf(c) < 0; c = pattern[_idx])
    { switch(c)
      { case '<': _idx = 0;               break;
        case '*': _idx++;                 break;
        case '_': _idx = GetRandomFrameIdx(); break;
        default: break; } }
    return _idx; }

  int GetRandomFrameIdx()
  { var cnt_of_idx = new List<int>();
    for(int i=0; i<pattern.Length; i++)
    { if(pattern[i] == '*')
      { cnt_of_idx.Add(i); } }
    // One '*' position is chosen from the list of them; IsValidPattern makes sure a '_' has at
    // least one to choose.
    int rand_idx = Rand.Next(cnt_of_idx.Count);
    return cnt_of_idx[rand_idx]; }
}

} // namespace Sc
