/*
 * Wraps the scene's Camera on the object named "Main Camera" so that Lua scripts can set its
 * projection, background, transform and a screen filter. Create returns null when the object or
 * its Camera component is missing. Every other method uses the camera found by Init without
 * checking it again.
 */
using UnityEngine;
using XLua;

namespace Sc {

[LuaCallCSharp]
public class uCamera
{
  public const string C_CameraName = "Main Camera";
  LogWriter  i_log;
  Camera     i_cam;

  //-------
  // create-method

  public static uCamera Create()
  {
    var cam = new uCamera();
    if(!cam.Init())
    { return null; }
    return cam;
  }

  bool Init()
  {
    i_log = LogWriter.Create(this, null);

    // GameObject.Find matches only active objects with exactly this name.
    var obj = GameObject.Find(C_CameraName);
    if(obj == null)
    { return i_log.Error("Create", "not found. ObjectName=" + C_CameraName); }
    i_cam = obj.GetComponent<Camera>();
    if(i_cam == null)
    { return i_log.Error("Create", "Camera component not found."); }

    return true;
  }

  //-------
  // Camera-methods

  public void SetBackgroundColor(float _r, float _g, float _b, float _a)
  {
    i_cam.backgroundColor = new Color(_r, _g, _b, _a);
  }

  public void SetPerspective()
  {
    i_cam.orthographic = false;
  }

  public void SetOrthographic()
  {
    i_cam.orthographic = true;
  }

  //----
  // position & rotate

  public void SetPosition(float _x, float _y, float _z)
  {
    i_cam.transform.position = new Vector3(_x, _y, _z);
  }

  public Vector3 GetPosition()
  {
    return i_cam.transform.position;
  }

  public void Move(float _x, float _y, float _z)
  {
    // The offsets are added in world space.
    var p = i_cam.transform.position;
    i_cam.transform.position = new Vector3(p.x + _x, p.y + _y, p.z + _z); 
  }

  public void ResetRotation()
  {
    i_cam.transform.rotation = Quaternion.identity;
  }

  public void SetRotation(float _x, float _y, float _z)
  {
    // Rotation is reset first so the Euler angles read as zero, which makes the result absolute;
    // for example, SetRotation(0, 90, 0) always ends facing 90 degrees around y, whatever the
    // rotation was before.
    ResetRotation();
    i_cam.transform.rotation 
      = Quaternion.Euler(
        i_cam.transform.eulerAngles.x + _x,
        i_cam.transform.eulerAngles.y + _y,
        i_cam.transform.eulerAngles.z + _z
      );
   }

  public Vector3 GetRotation()
  {
    return i_cam.transform.eulerAngles;
  }

  public void Rotate(float _x, float _y, float _z)
  {
    // Transform.Rotate turns relative to the current rotation in local space, unlike SetRotation.
    i_cam.transform.Rotate(_x, _y, _z);
  }

  public void SetOrthoSize(float _size)
  {
    i_cam.orthographicSize = _size;
  }

  public void SetShaderParam(bool _enabled, double _fade, int _size)
  {
    // The camera object must already carry the filter component; fade is narrowed from double to
    // float before it is assigned.
    var ss = i_cam.GetComponent<CameraFilterPack_TV_LED>();
    ss.enabled = _enabled;
    ss.Fade = (float)_fade;
    ss.Size = _size;
  }
  
}

} // namespace Sc
