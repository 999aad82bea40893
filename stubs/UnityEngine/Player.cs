// The player: a stand-in for what the Unity engine does for this game. It builds the scene
// (the main camera with its effect, and one object holding the game's MainProc and PhaseProc),
// runs frames (Start before a component's first Update, Update on every live component, then
// OnGUI) with a fixed Time.deltaTime, and reads the commands below from standard input:
//   click TEXT | set LABEL VALUE | pick VALUE | wait N | show
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		public static int Main(string[] _args)
		{
			Build();
			string line;
			while ((line = Console.ReadLine()) != null) {
				if (Console.IsInputRedirected) { Console.WriteLine("> " + line); }
				Command(line);
			}
			return 0;
		}

		public static void Build()
		{
			var cam = new GameObject("Main Camera");
			cam.AddComponent<Camera>();
			cam.AddComponent<CameraFilterPack_TV_LED>();
			var game = new GameObject("MazeWalker");
			game.AddComponent<MazeWalker.MainProc>();
			game.AddComponent<MazeWalker.PhaseProc>();
		}

		public static void Command(string _line)
		{
			var words = _line.Trim().Split(' ', 2);
			var rest = words.Length < 2 ? "" : GuiFrame.Collapse(words[1]);
			switch (words[0]) {
			case "click": Frame("click", rest); break;
			case "pick": Frame("pick", rest, rest); break;
			case "set":
				var lv = rest.Split(' ', 2);
				Frame("set", lv[0], lv.Length < 2 ? "" : lv[1]);
				break;
			case "wait":
				int n = int.TryParse(rest, out var w) ? w : 1;
				for (int i = 0; i < n; i++) { Frame(); }
				break;
			case "show":
				foreach (var c in GuiFrame.last) { Console.WriteLine(c); }
				break;
			case "": break;
			default: Console.WriteLine("unknown command: " + words[0] + " (click, set, pick, wait, show)"); break;
			}
		}

		/// Runs one frame; an input is answered by the first enabled control that it fits.
		public static void Frame(string _input = null, string _key = null, string _value = null)
		{
			Time.time += Time.deltaTime;
			var live = MonoBehaviour.s_live.ToArray();
			foreach (var mb in live.Where(m => !m.started)) {
				mb.started = true;
				Call(mb, "Start");
			}
			foreach (var mb in live) { Call(mb, "Update"); }
			GuiFrame.Begin(_input, _key, _value);
			foreach (var mb in MonoBehaviour.s_live.ToArray()) { Call(mb, "OnGUI"); }
			if (!GuiFrame.End()) { Console.WriteLine($"no enabled control takes: {_input} {_key} {(_value == _key ? "" : _value)}".TrimEnd()); }
		}

		/// An exception from a component is logged, as the engine does, and the frame goes on.
		static void Call(MonoBehaviour _mb, string _method)
		{
			if (!_mb.isActiveAndEnabled) { return; }
			try {
				_mb.Invoke(_method);
			} catch (TargetInvocationException e) {
				Debug.unityLogger.logHandler.LogException(e.InnerException, _mb);
			}
		}
	}
}
