/*
 * Sets up one game for all tests in the "Game" collection. It copies Program and then
 * tests/data/Program into a fresh temp folder, makes that folder the current directory, and
 * records every Unity log message in a static list. It then builds the player and lets it run.
 * Tests drive the game through Do with text commands and read the captured lines back through Do,
 * Recent and Logged. Reset returns the game to a known Playable setup. All of this state is static
 * and the current directory belongs to the whole process, which is why test parallelization is
 * turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MazeWalker;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MazeWalker.Tests
{
	/// The game, started once by the player in a copy of Program/ (with tests/data/Program laid over it).
	public class Game : IDisposable
	{
		static readonly List<string> s_log = new List<string>();
		static int s_mark;

		public static string work { get; private set; }

		public Game()
		{
			var repo = AppContext.BaseDirectory;
			// Climbs up from the test binary's folder until it finds the project file, which marks
			// the repository root.
			while (!File.Exists(Path.Combine(repo, "MazeWalker.csproj"))) { repo = Path.GetDirectoryName(repo); }
			work = Path.Combine(Path.GetTempPath(), "mazewalker-tests-" + Guid.NewGuid().ToString("N"));
			Copy(Path.Combine(repo, "Program"), Path.Combine(work, "Program"));
			// The second copy overwrites files with the same relative path, so test data replaces
			// the shipped files.
			Copy(Path.Combine(repo, "tests", "data", "Program"), Path.Combine(work, "Program"));
			Directory.SetCurrentDirectory(work);
			// Only the message text is kept. The lock is there because this event can fire from
			// threads other than the test's.
			Application.logMessageReceivedThreaded += (c, s, t) => { lock (s_log) { s_log.Add(c); } };
			Player.Build();
			Do("wait 3");
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(Path.GetTempPath());
			// The current directory is moved out of the work folder first so the folder can be
			// deleted. An IOException during delete is ignored.
			try { Directory.Delete(work, true); } catch (IOException) {}
		}

		static void Copy(string _from, string _to)
		{
			foreach (var f in Directory.GetFiles(_from, "*", SearchOption.AllDirectories)) {
				var to = Path.Combine(_to, Path.GetRelativePath(_from, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to, true);
			}
		}

		/// Runs player commands; returns the log lines they produced.
		public static string[] Do(params string[] _commands)
		{
			// Records the log length before the commands run, so only the lines the commands add
			// are returned.
			s_mark = s_log.Count;
			foreach (var c in _commands) { Player.Command(c); }
			lock (s_log) { return s_log.Skip(s_mark).ToArray(); }
		}

		/// What the last frame drew, one control a line.
		public static string[] Shown() { return GuiFrame.last.Select(c => c.ToString()).ToArray(); }

		public static string[] Recent(int _count) { lock (s_log) { return s_log.TakeLast(_count).ToArray(); } }

		public static bool Logged(string[] _lines, string _text) { return _lines.Any(l => l.Contains(_text)); }

		/// Rebooted to Playable with the shipped rule, theme, stage and walker, seed 1.
		public static void Reset()
		{
			// An Error state is cleared by reloading, and a running quest is stopped, before the
			// config is rewritten.
			if (Phase.state == Phase.State.Error) { Do("click Reload Rule&Theme", "wait 3"); }
			if (Phase.is_inplay) { Do("click Stop", "wait 3"); }
			Config.data.stage.name = "Stage01";
			Config.data.stage.seed = 1;
			Config.data.stage.is_random_seed = false;
			Config.data.walkername = "RightHand";
			Config.data.rulename = "Basic";
			Config.data.themename = "Plain";
			// Entering Boot makes the game load the values just written. The assertion requires
			// that boot ends in Playable within the wait.
			Phase.Change(Phase.State.Boot);
			Do("wait 3");
			Assert.Equal(Phase.State.Playable, Phase.state);
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<Game> {}
}
