/*
 * Holds one model's sprite settings from YAML, defaulting to a centred pivot, one pixel per unit,
 * no flipping and unit scale when the file leaves them out.
 */
using UnityEngine;
using YamlDotNet.Serialization;

namespace Sc {
public class uSpriteDetail
{
  public uSpriteDetail()
  { pivot = new Vector2(0.5f, 0.5f);
    pixels_per_unit = 1.0f;
    flip_x = false;
    flip_y = false; 
    scale  = new Vector3(1.0f, 1.0f, 1.0f);}

  public Vector2    pivot           {get;set;}
  public float      pixels_per_unit {get;set;}
  public bool       flip_x          {get;set;}
  public bool       flip_y          {get;set;}
  public Vector3    scale           {get;set;}

  LogWriter         i_log;
}

} // namespace Sc
