/*
 * Loads one audio file into a clip and keeps that clip's AudioSource volume in step with a sound
 * option that all instances share. Create makes a GameObject, adds this component and runs Init,
 * and it destroys the object and returns null when Init fails. Init picks a decoder from the file
 * extension and blocks until the clip has loaded. On every frame Update replaces a disabled
 * AudioSource with a new one. It then sets the source volume from the base volume and the group's
 * percentage in the static option.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using XLua;

namespace Sc {

[LuaCallCSharp]
public class uAudioClip : MonoBehaviour
{
  public const string C_GroupBGM = "BGM";
  public const string C_GroupSE  = "SE";

  //-------
  // static members

  LogWriter     i_log;

  /// <summary>
  /// All instances share this one option, so a single SetOption call changes every clip's volume;
  /// while it is null, clips play at their base volume.
  /// </summary>
  static           SoundOption s_option;

  string           i_group;

  AudioSource i_source;
  AudioClip   i_clip;
  float       i_base_volume;
  float       i_volume;

  public bool loop
  { get { return i_source.loop; }
    set { i_source.loop = value; }
  }
  public bool is_playing
  { get { return i_source.isPlaying; }}

  //-------
  // create-methods

  public static uAudioClip Create(string _name, string _filename, string _group, float _base_volume)
  {
    var go = new GameObject(_name);
    var ac = go.AddComponent<uAudioClip>();
    if (!ac.Init(_name, _filename, _group, _base_volume))
    { Destroy(go);
      return null; }
    return ac;
  }

  //-------
  // internaly-methods

  bool Init(string _name, string _filename, string _group, float _base_volume)
  {
    i_log = LogWriter.Create(this, _name);

    // set-member
    name          = _name;
    i_group       = _group;
    i_base_volume = _base_volume;

    // create audio-source
    i_source = gameObject.AddComponent<AudioSource>();

    // check file
    var extension = _filename.Substring(_filename.Length - 4);
    var path = Dir.MakePath(_filename);
    if(!File.Exists(path))
    { return i_log.Error("Create", "file not found. file="+Dir.SPath(path)); }

    // create audio-clip
    try
    {
    UnityWebRequest request = null;
    // The extension is the last four characters of the file name, so only three-letter extensions
    // such as ".ogg" can match; any other name is reported as unsupported and Init returns false.
    switch(extension)
    { case ".mp3": request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.MPEG)   ;break;
      case ".ogg": request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.OGGVORBIS);break;
      case ".wav": request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.WAV)     ;break;
      default:   return i_log.Error("Create", "unsupported file type. file="+Dir.SPath(_filename)); }
    using(request)
    { request.SendWebRequest();
    // The busy-wait blocks the calling thread until loading finishes, so the clip is ready when
    // Create returns.
    do {}while(!request.isDone);

    // The clip is also kept in i_clip so that Rebuid can hand it to a replacement source and
    // OnDestroy can unload it.
    i_source.clip = i_clip = DownloadHandlerAudioClip.GetContent(request); }
    }catch(System.Exception _e)
    { return i_log.Error("Create", _e.Message); }

    return true;
  }


  //# MonoBehavior-methods

  void Start()
  {
  }

  void Update()
  {
    // A disabled source is swapped for a new component that carries the same clip.
    if(!i_source.enabled || !i_source.isActiveAndEnabled)
    { Rebuid(); }
    var v = CalcVolume();
    // The volume is written only when it differs, for example when the shared option has changed
    // since the last frame.
    if(v != i_source.volume)
    { i_source.volume = v; }
  }

  void OnDestroy()
  {
    if(is_playing)
    { Stop(); }

    // Audioデータ(API: "AudioClip.LoadAudioData"で読み込んだデータ)のアンロード
    // A clip whose load failed has no data to unload.
    i_clip?.UnloadAudioData();

    // i_source was added to this component's own GameObject, so this destroys the whole object.
    Destroy(i_source.gameObject);
  }

  //-------
  // public-methods

  public static void SetOption(SoundOption _so)
  {
    s_option = _so;
  }

  public void Play(bool _loop = false)
  {
    i_source.loop = _loop;
    i_source.Play();
  }
  public void Stop()
  {
    i_source.Stop();
  }

  //-------
  // private-methods

  void Rebuid()
  {
    // Unity defers Destroy until the end of the frame, and the new source is added at once.
    Destroy(i_source);
    i_source = gameObject.AddComponent<AudioSource>();
    i_source.clip = i_clip;
  }

  /// <summary>
  /// Clamps a percentage to 0..100, so 130 becomes 100 and -5 becomes 0.
  /// </summary>
  int AdjustVolume(int _v)
  {
    if(_v < 0)
    { return 0; }
    if(100 < _v)
    { return 100; }
    return _v;
  }

  float CalcVolume()
  {
    // The clamped values are written back into the shared option, so every clip reads the same
    // bounded numbers; for example, base 0.8 with volume_BGM 50 gives 0.8 * 50 / 100 = 0.4.
    if(s_option != null)
    { s_option.volume_BGM = AdjustVolume(s_option.volume_BGM);
      s_option.volume_SE  = AdjustVolume(s_option.volume_SE);
      switch(i_group)
      { case C_GroupBGM: return i_base_volume * s_option.volume_BGM / 100f;
        case C_GroupSE : return i_base_volume * s_option.volume_SE  / 100f;
        default: break; } }
    // Groups other than BGM and SE, and a missing option, fall through to the unscaled base
    // volume.
    return i_base_volume * 1f;
  }
}

public class SoundOption
{
  /// <summary>
  /// Volume_BGM and volume_SE are percentages; CalcVolume clamps them into 0..100.
  /// </summary>
  public int     volume_BGM;
  public int     volume_SE;
}

} // namespace Sc
