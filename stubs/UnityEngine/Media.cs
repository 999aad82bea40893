// Stand-in for the Unity engine (UnityEngine): camera, sprites, textures, fonts and audio.
// Nothing is drawn or heard: a texture knows the size its PNG header gives, a clip the length
// its WAV header gives, and an AudioSource plays for that length in frame time.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite { get; set; }
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot, float _pixels_per_unit)
		{
			return new Sprite { rect = _rect };
		}
	}

	public class Texture2D : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode { get; set; }

		public Texture2D(int _width, int _height) { width = _width; height = _height; }

		public void SetPixels(Color[] _colors) {}
		public void Apply() {}
	}

	public static class ImageConversion
	{
		static readonly byte[] s_png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };

		/// Takes the size from the PNG's IHDR chunk (big-endian width and height at bytes 16 and 20).
		public static bool LoadImage(Texture2D _tex, byte[] _data)
		{
			if (_data == null || _data.Length < 24) { return false; }
			for (int i = 0; i < s_png.Length; i++) { if (_data[i] != s_png[i]) { return false; } }
			_tex.width = BigEndian(_data, 16);
			_tex.height = BigEndian(_data, 20);
			return true;
		}

		static int BigEndian(byte[] _d, int _at) { return (_d[_at] << 24) | (_d[_at + 1] << 16) | (_d[_at + 2] << 8) | _d[_at + 3]; }
	}

	public class Font : Object {}

	public static class Resources
	{
		/// The stand-in ships no resources.
		public static T Load<T>(string _path) where T : Object { return null; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }

		public bool UnloadAudioData() { return true; }
	}

	public class AudioSource : Behaviour
	{
		float i_started = float.NaN;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return !float.IsNaN(i_started) && (loop || Time.time - i_started < clip.length); } }

		public void Play() { if (clip != null) { i_started = Time.time; } }
		public void Stop() { i_started = float.NaN; }
	}

	public enum AudioType { MPEG, OGGVORBIS, WAV }
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		internal string path;
		internal byte[] data;

		public bool isDone { get; private set; }

		public void SendWebRequest()
		{
			data = File.ReadAllBytes(path);
			isDone = true;
		}

		public void Dispose() { data = null; }
	}

	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string _path, AudioType _type) { return new UnityWebRequest { path = _path }; }
	}

	public static class DownloadHandlerAudioClip
	{
		/// Reads a RIFF/WAVE file: the length is the data chunk's size over the fmt chunk's byte rate.
		public static AudioClip GetContent(UnityWebRequest _request)
		{
			var d = _request.data;
			if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") {
				throw new InvalidDataException("not a WAV file: " + _request.path);
			}
			int byte_rate = 0;
			for (int at = 12; at + 8 <= d.Length; ) {
				var id = Encoding.ASCII.GetString(d, at, 4);
				int size = BitConverter.ToInt32(d, at + 4);
				if (id == "fmt " && at + 16 <= d.Length) { byte_rate = BitConverter.ToInt32(d, at + 16); }
				if (id == "data" && 0 < byte_rate) { return new AudioClip { length = (float)size / byte_rate }; }
				at += 8 + size + (size & 1);
			}
			throw new InvalidDataException("no fmt or data chunk: " + _request.path);
		}
	}
}
