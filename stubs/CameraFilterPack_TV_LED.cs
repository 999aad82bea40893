// Stand-in for the camera effect component CameraFilterPack_TV_LED. The renderer is not
// rebuilt, so the component only holds the parameters that Sc.uCamera sets.
public class CameraFilterPack_TV_LED : UnityEngine.Behaviour
{
	public float Fade = 1f;
	public int Size = 1;
}
