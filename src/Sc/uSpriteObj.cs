/*
 * Shows an animated sprite from a registered model as a Lua-callable component. Create makes a
 * GameObject and runs Init, and it destroys the object when Init fails. Init clones the model's
 * animations, adds a hidden SpriteRenderer, applies the model's flip and scale, and selects state
 * 0. Each frame Update advances the active animation by the frame time and shows its sprite. The
 * state index chooses among the animations in the order of the model's animations list, and Show
 * makes the sprite visible.
 */
using System.Linq;
using UnityEngine;
using XLua;

namespace Sc {
[LuaCallCSharp]
public class uSpriteObj : MonoBehaviour
{
  LogWriter i_log;

  string              i_model_name;

  uSpriteAnimation[]  i_anims;
  /// <summary>
  /// SetState keeps this index within i_anims.
  /// </summary>
  int                 i_idx;

  SpriteRenderer      i_renderer;

  uSpriteAnimation    active_anim
  { get{ return i_anims[i_idx]; }}

  public bool         is_playing
  { get{ return active_anim.is_playing; }}

  public int          state_count
  { get{ return i_anims.Length; }}

  public static uSpriteObj Create(string _name, string _model_name)
  {
    var go = new GameObject(_name);
    var so = go.AddComponent<uSpriteObj>();
    if(!so.Init(_name, _model_name))
    { UnityEngine.Object.Destroy(go);
      return null; }
    return so;
  }

  //----------------
  // public methods

  public bool Init(string _name, string _model_name)
  {
    i_log        = LogWriter.Create(this, _model_name + "("+_name+")");
    // Only DefaultGroup in uSpriteModelBank is searched.
    var model = uSpriteModelBank.Get(_model_name);
    if(model == null)
    { return false; }

    // deep-copy animations
    i_anims = model.animations.Select(x => x.Clone()).ToArray();

    name = _name;

    i_renderer = gameObject.AddComponent<SpriteRenderer>();
    i_renderer.transform.parent = this.transform;
    // The renderer starts hidden until Show is called.
    i_renderer.enabled = false;
    i_renderer.flipX = model.detail.flip_x;
    i_renderer.flipY = model.detail.flip_y;
    transform.localScale = model.detail.scale;

    SetState(0);
    // Reset has just set the sprite index to 0, so the first sprite shown is frame 0.
    i_renderer.sprite = active_anim.sprite; 
    return true; }

  //# MonoBehavior methods

  void Start()
  {
  }

  void Update()
  {
    active_anim.AddDeltaTime(Time.deltaTime);
    i_renderer.sprite = active_anim.sprite;
  }

  public void Rename(string _name)
  {
    name = _name;
  }

  public bool SetState(int _idx)
  {
    // An index out of range logs a warning and falls back to 0; with three animations, SetState(5)
    // selects state 0.
    if(_idx < 0 || i_anims.Length <= _idx)
    { i_log.Warning("SetState", $"wrong idx={_idx}", true);
      _idx = 0; }
    i_idx = _idx;
    // The animation restarts even when the same state is selected again.
    i_anims[i_idx].Reset();

    return true;
  }

  public void SetScale(float _sx, float _sy, float _sz)
  {
    transform.localScale = new Vector3(_sx, _sy, _sz);
  }

  public void SetFlipX(bool _f)
  {
    i_renderer.flipX = _f;
  }

  public void SetFlipY(bool _f)
  {
    i_renderer.flipY = _f;
  }

  public void Show()
  {
    i_renderer.enabled = true;
  }

  public void Hide()
  {
    i_renderer.enabled = false;
  }

  //----
  // position & rotate

  public void SetPosition(float _x, float _y, float _z)
  {
    transform.position = new Vector3(_x, _y, _z);
  }

  public Vector3 GetPosition()
  {
    return transform.position;
  }

  public void Move(float _x, float _y, float _z)
  {
    var p = transform.position;
    transform.position = new Vector3(p.x + _x, p.y + _y, p.z + _z); 
  }

  public void ResetRotation()
  {
    transform.rotation = Quaternion.identity;
  }

  public void SetRotation(float _x, float _y, float _z)
  {
    // As in uCamera, the rotation is set as absolute angles, not added to the current ones.
    ResetRotation();
    transform.rotation 
      = Quaternion.Euler(
        transform.eulerAngles.x + _x,
        transform.eulerAngles.y + _y,
        transform.eulerAngles.z + _z
      );
   }

  public Vector3 GetRotation()
  {
    return transform.eulerAngles;
  }

  public void Rotate(float _x, float _y, float _z)
  {
    transform.Rotate(_x, _y, _z);
  }

  public void SetTransparency(float _v)
  {
    // Only alpha changes; GetComponent returns the renderer that Init added, and alpha runs from 0
    // (clear) to 1 (opaque).
    var c = GetComponent<SpriteRenderer>().color;
    GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, _v);
  }
  
}

} // namespace Sc
