// Stand-in for the Unity engine (UnityEngine): the value types the game uses.
// A Quaternion here keeps its Euler angles; the renderer that would use the rotation is not rebuilt.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float _x, float _y) { x = _x; y = _y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
	}

	public struct Quaternion
	{
		Vector3 i_euler;

		public static Quaternion identity { get { return new Quaternion(); } }

		public Vector3 eulerAngles { get { return i_euler; } }

		public static Quaternion Euler(float _x, float _y, float _z)
		{
			return new Quaternion { i_euler = new Vector3(Wrap(_x), Wrap(_y), Wrap(_z)) };
		}

		static float Wrap(float _deg) { var d = _deg % 360f; return d < 0 ? d + 360f : d; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float _r, float _g, float _b, float _a = 1f) { r = _r; g = _g; b = _b; a = _a; }

		public static Color white  { get { return new Color(1, 1, 1); } }
		public static Color cyan   { get { return new Color(0, 1, 1); } }
		public static Color red    { get { return new Color(1, 0, 0); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
		public static Color green  { get { return new Color(0, 1, 0); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float _x, float _y, float _w, float _h) { x = _x; y = _y; width = _w; height = _h; }
	}

	public enum TextAnchor { UpperCenter }

	public enum FilterMode { Point }
}
