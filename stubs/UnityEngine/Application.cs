// Stand-in for the Unity engine (UnityEngine): logging, application, screen and frame time.
// The default log handler prints to the console and raises Application.logMessageReceivedThreaded.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's LogType, this has no Assert member, so Warning, Log and Exception sit one
	/// value lower.
	/// </summary>
	public enum LogType { Error, Warning, Log, Exception }

	public interface ILogHandler
	{
		void LogFormat(LogType _type, Object _context, string _format, params object[] _args);
		void LogException(Exception _exception, Object _context);
	}

	public class Logger
	{
		public ILogHandler logHandler { get; set; }
	}

	public static class Debug
	{
		public static Logger unityLogger { get; } = new Logger { logHandler = new ConsoleLogHandler() };

		public static void Log(object _message) { Write(LogType.Log, _message); }
		public static void LogWarning(object _message) { Write(LogType.Warning, _message); }
		public static void LogError(object _message) { Write(LogType.Error, _message); }

		static void Write(LogType _type, object _message)
		{
			unityLogger.logHandler.LogFormat(_type, null, "{0}", _message);
		}

		class ConsoleLogHandler : ILogHandler
		{
			public void LogFormat(LogType _type, Object _context, string _format, params object[] _args)
			{
				Print(string.Format(_format, _args), _type);
			}

			public void LogException(Exception _exception, Object _context)
			{
				Print(_exception.ToString(), LogType.Exception);
			}

			static void Print(string _text, LogType _type)
			{
				Console.WriteLine(_text);
				Application.RaiseLogMessage(_text, _type);
			}
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string _condition, string _stack_trace, LogType _type);

		public static event LogCallback logMessageReceivedThreaded;
		public static event Func<bool> wantsToQuit;

		public static string dataPath { get { return Directory.GetCurrentDirectory().Replace('\\', '/') + "/Assets"; } }
		/// <summary>
		/// These are fixed strings here, while Unity reads both from the player settings.
		/// </summary>
		public static string productName { get { return "MazeWalker"; } }
		public static string version { get { return "1.0"; } }

		internal static void RaiseLogMessage(string _text, LogType _type)
		{
			logMessageReceivedThreaded?.Invoke(_text, "", _type);
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1600;
		public static int height { get; private set; } = 900;

		/// <summary>
		/// The full-screen flag is ignored here, while Unity also switches full-screen mode.
		/// </summary>
		public static void SetResolution(int _width, int _height, bool _full_screen)
		{
			width = _width;
			height = _height;
		}
	}

	public static class Time
	{
		/// The player's fixed frame step, in seconds.
		public static float deltaTime { get; } = 1f / 30f;
		internal static float time;
	}
}
