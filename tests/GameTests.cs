/*
 * Plays the game end to end through Game.Do text commands (click, pick, set, wait) as a player
 * would. The tests then check the phase, the config, the world VM's Lua tables, audio sources,
 * written files and the controls drawn in the last frame. Each test starts with Game.Reset, so no
 * test relies on what an earlier one left. StartQuest puts the quest in Manual mode, so rounds
 * wait for clicks unless a test switches to Script.
 */
using System;
using System.IO;
using System.Linq;
using MazeWalker.LuaScript;
using MazeWalker.VM;
using UnityEngine;
using Xunit;

namespace MazeWalker.Tests
{
	/// The program's jobs, played through the player as a person would.
	[Collection("Game")]
	public class GameTests
	{
		/// <summary>
		/// Clicks a fold only when the last frame shows it closed, because clicking an open fold
		/// would close it.
		/// </summary>
		static void Open(string _fold)
		{
			Game.Do("wait 1");
			if (Game.Shown().Contains($"fold {_fold} = closed")) { Game.Do("click " + _fold, "wait 1"); }
		}

		static string[] Maze()
		{
			// Lua arrays are 1-based, so the rows are read at indices 1 through the table's
			// Length.
			var map = WorldVM.SI.cres.Get<XLua.LuaTable>("stage.maze.map");
			return Enumerable.Range(1, map.Length).Select(i => map.Get<int, string>(i)).ToArray();
		}

		static string[] StartQuest() { return Game.Do("click Start", "wait 8", "set Mode Manual", "wait 1"); }

		[Fact]
		public void BootReachesPlayableAndWritesTheLogFile()
		{
			Game.Reset();
			Assert.True(Rule.IsActive("Basic"));
			Assert.True(Theme.IsActive("Plain"));
			Assert.Contains("button Playable", Game.Shown());
			var log = Directory.GetFiles(Path.Combine(Game.work, "Program", "log"), "log_*.txt").Single();
			// Requires the single log file to have a font line that starts with a hh:mm stamp and
			// reports no font.
			Assert.Matches(@"^\d\d:\d\d font=\(null\)", File.ReadLines(log).First(l => l.Contains("font")));
		}

		[Fact]
		public void StateLampLogsTheStateMessage()
		{
			Game.Reset();
			Assert.True(Game.Logged(Game.Do("click Playable", "wait 1"), "[ StateLamp ] ルールとテーマが用意できました."));
		}

		[Fact]
		public void ChoosingRuleAndThemeReloadsThem()
		{
			Game.Reset();
			// Boots with a rule name that has no files. Picking Basic from the System fold is then
			// what must reach Playable.
			Config.data.rulename = "Nope";
			Phase.Change(Phase.State.Boot);
			Game.Do("wait 3");
			Open("System");
			Game.Do("pick Basic", "wait 5");
			Assert.Equal(Phase.State.Playable, Phase.state);
			// Theme lists depend on the rule: Plain is listed for Basic and Long is not.
			Assert.Contains("Plain", FileLister.GetThemes("Basic"));
			Assert.DoesNotContain("Long", FileLister.GetThemes("Basic"));

			Game.Do("pick Mini", "wait 5");
			Assert.True(Rule.IsActive("Mini"));
			// Switching rule activates the new rule's first listed theme.
			Assert.True(Theme.IsActive(FileLister.GetThemes("Mini")[0]));
			Assert.Equal(Phase.State.Playable, Phase.state);

			// Listed by both rules, and first for neither: the chosen theme stays.
			var kept = FileLister.GetThemes("Mini").Last();
			Game.Do("pick " + kept, "wait 5", "pick Basic", "wait 5");
			Assert.True(Rule.IsActive("Basic"));
			Assert.True(Theme.IsActive(kept));
			Game.Do("pick Plain", "wait 5");
			Assert.True(Theme.IsActive("Plain"));
			Assert.Equal(Phase.State.Playable, Phase.state);
		}

		[Fact]
		public void VolumeSliderChangesThePlayingClip()
		{
			Game.Reset();
			Open("System");
			Open("Sound");
			var bgm = GameObject.Find("Default:00").GetComponent<AudioSource>();
			Assert.True(bgm.isPlaying);
			Game.Do("set volume_BGM 20", "wait 1");
			// The expected volume is 0.8 scaled by the slider percentage: 0.8 * 20 / 100 = 0.16.
			Assert.Equal(0.8f * 20 / 100, bgm.volume, 4);
		}

		[Fact]
		public void SaveWritesTheChoicesToConfigYaml()
		{
			Game.Reset();
			Open("Quest");
			Open("System");
			Open("Sound");
			// All three folds are opened so that the Seed, volume and Save controls are drawn and
			// can be used.
			Game.Do("set Seed 7", "wait 1", "set volume_BGM 30", "wait 1", "click Save config.yaml", "wait 1");
			var saved = File.ReadAllText(Path.Combine(Game.work, "Program", "config", "config.yaml"));
			Assert.Contains("seed: 7", saved);
			Assert.Contains("rulename: Basic", saved);
			Assert.Contains("volume_BGM: 30", saved);
		}

		[Fact]
		public void StagePopupArrowsSeedRandomAndWalkerPopup()
		{
			Game.Reset();
			Open("Quest");
			Game.Do("pick Broken", "wait 1");
			Assert.Equal("Broken", Config.data.stage.name);
			var stages = FileLister.GetStages("Basic");
			// Steps to the neighbour that is Stage01: next when Broken is listed first, previous
			// otherwise. This relies on the two stages being adjacent.
			Game.Do(Array.IndexOf(stages, "Broken") == 0 ? "click >" : "click <", "wait 1");
			Assert.Equal("Stage01", Config.data.stage.name);

			Game.Do("set Seed 3", "wait 1");
			Assert.Equal(3, Config.data.stage.seed);
			Game.Do("set Random true", "wait 1");
			// With Random on, the Seed field is drawn disabled, and starting the quest replaces
			// the seed.
			Assert.Contains("field Seed = 3  (disabled)", Game.Shown());
			StartQuest();
			Assert.NotEqual(3, Config.data.stage.seed);
			Game.Reset();

			// Reset above has restored seed 1 and a fixed seed before the walker popup is tested.
			Game.Do("pick Stubborn", "wait 1");
			Assert.Equal("Stubborn", Config.data.walkername);
		}

		[Fact]
		public void StartBuildsTheMazeFromTheSeedAndBeginsRounds()
		{
			Game.Reset();
			StartQuest();
			Assert.Equal(Phase.State.RoundInput, Phase.state);
			Assert.True(WalkerMenu.xt.rgui.folder.isOpen);
			Assert.True(LuaScript.Walker.IsActive("RightHand"));
			var rnd = new System.Random(1);
			// Builds the expected seed-1 maze as a fixed frame with the six cells at x = 2, 4, 6
			// and y = 2, 4 walled wherever System.Random(1).Next(2) gives 0. The cells are drawn
			// row by row. The stage must draw them in this same order from the config seed.
			var expected = new[] { "#########", "#.M.....#", "#.......#", "#.......#", "#......D#", "#k....#G#", "#########" }
				.Select(r => r.ToCharArray()).ToArray();
			for (int y = 2; y <= 4; y += 2) {
				for (int x = 2; x <= 6; x += 2) { if (rnd.Next(2) == 0) { expected[y][x] = '#'; } }
			}
			Assert.Equal(expected.Select(r => new string(r)), Maze());
			// The walker starts at x=1, y=1 facing d=2.
			Assert.Equal(new[] { 1, 1, 2 }, new[] { "x", "y", "d" }.Select(k => WorldVM.SI.cres.Get<int>("stage.walker.pos." + k)));

			Game.Do("click Stop", "wait 3");
			Config.data.stage.seed = 2;
			StartQuest();
			Assert.NotEqual(expected.Select(r => new string(r)), Maze());
		}

		[Fact]
		public void ManualPlayThroughPopupsPresetsAndUseItem()
		{
			Game.Reset();
			StartQuest();
			// Picking TurnRight from the popup puts it on the action button, and one right turn
			// moves d from 2 to 3.
			Game.Do("pick TurnRight", "wait 1");
			Assert.True(Game.Logged(Game.Do("click TurnRight", "wait 6"), "action=TurnRight"));
			Assert.Equal(3, WorldVM.SI.cres.Get<int>("stage.walker.pos.d"));
			// Left brings d back to 2. Four forwards then take y from 1 to 5, onto the row-5 cell
			// at x=1 that holds 'k', which puts one key in the inventory.
			Game.Do("click Left", "wait 6");
			for (int i = 0; i < 4; i++) { Game.Do("click Forward", "wait 6"); }
			Assert.Equal(5, WorldVM.SI.cres.Get<int>("stage.walker.pos.y"));
			Assert.Equal(1, WorldVM.SI.cres.Get<int>("walker.inventory.key"));
			Game.Do("pick key", "wait 1");
			// The action name is padded in the log line, so the match includes the spaces.
			Assert.True(Game.Logged(Game.Do("click UseItem key", "wait 6"), "action=UseItem     , object=key"));
			Assert.Equal(Phase.State.RoundInput, Phase.state);
		}

		[Fact]
		public void ScriptPlayStepsRunsStopsAndClears()
		{
			Game.Reset();
			StartQuest();
			Game.Do("set Mode Script", "wait 1");
			// Step must perform exactly one action.
			Assert.Single(Game.Do("click Step ❯", "wait 6"), l => l.Contains("action="));
			Game.Do("click Run ▶", "wait 20", "click Stop ■", "wait 6");
			// After Stop, a further wait must produce no actions, and the game must stay waiting
			// for round input.
			Assert.DoesNotContain(Game.Do("wait 20"), l => l.Contains("action="));
			Assert.Equal(Phase.State.RoundInput, Phase.state);
			// Running to the end clears the quest and returns to Playable.
			var lines = Game.Do("click Run ▶", "wait 300");
			Assert.True(Game.Logged(lines, "quest clear"));
			Assert.Equal(Phase.State.Playable, Phase.state);
		}

		[Fact]
		public void FailureAndStopEndTheQuestInPlayable()
		{
			Game.Reset();
			StartQuest();
			// Turning left and stepping forward from the start fails the quest, and the quest ends
			// in Playable.
			Game.Do("click Left", "wait 6");
			Assert.True(Game.Logged(Game.Do("click Forward", "wait 8"), "quest failure"));
			Assert.Equal(Phase.State.Playable, Phase.state);

			StartQuest();
			Assert.True(Game.Logged(Game.Do("click Stop", "wait 3"), "quest stopped"));
			Assert.Equal(Phase.State.Playable, Phase.state);
		}

		[Fact]
		public void FailingScriptsLeadToErrorOrInterruptAndReloadRecovers()
		{
			Game.Reset();
			// The Broken stage's script fails, which puts the game in Error. Reload Rule&Theme is
			// what brings it back to Playable.
			Config.data.stage.name = "Broken";
			var lines = StartQuest();
			Assert.True(Game.Logged(lines, "broken on purpose"));
			Assert.Equal(Phase.State.Error, Phase.state);
			Assert.Contains("button Error", Game.Shown());
			Game.Do("click Reload Rule&Theme", "wait 3");
			Assert.Equal(Phase.State.Playable, Phase.state);

			Game.Reset();
			// The Stubborn walker's script interrupts the quest on its first step and returns the
			// game to Playable.
			Config.data.walkername = "Stubborn";
			StartQuest();
			Game.Do("set Mode Script", "wait 1");
			Assert.True(Game.Logged(Game.Do("click Step ❯", "wait 3"), "Quest interrupted."));
			Assert.Equal(Phase.State.Playable, Phase.state);
		}

		[Fact]
		public void InfoViewsShowEnvWorldAndLocalTablesEachRound()
		{
			Game.Reset();
			StartQuest();
			// Finds the single view with the given title and returns its root table.
			Sc.xTable View(System.Collections.Generic.List<Sc.LuaTableView> _list, string _title) => _list.Single(v => v.xt.name == _title).xt;
			Assert.Equal(420.0, View(InfoMenu.env_view_list, "Env: sc").Get("menu.left_width").val);
			Assert.Equal(1.0, View(InfoMenu.world_view_list, "World: stage").Get("walker.pos.y").val);
			// Local map rows are keyed with a padded index, as in "map.  2".
			Assert.Equal("M@#", View(InfoMenu.local_view_list, "Local: walker").Get("map.  2").val);
			Assert.Equal(7, ((Sc.xTable)View(InfoMenu.world_view_list, "World: stage").Get("maze.map")).dic.Count);
			// Keeps the root dictionary from before the round to show that views update their
			// tables in place. The self-referencing table added next is listed only as "n",
			// without its cyclic "me" entry.
			var held = View(InfoMenu.world_view_list, "World: stage").dic;
			WorldVM.SI.cres.DoStringR("stage.loop = { n = 1 } stage.loop.me = stage.loop return true");
			Game.Do("click Forward", "wait 6");
			Assert.Equal(2.0, View(InfoMenu.world_view_list, "World: stage").Get("walker.pos.y").val);
			Assert.Equal(2.0, ((Sc.xTable)held["walker"]).Get("pos.y").val);
			Assert.Equal(new[] { "n" }, ((Sc.xTable)held["loop"]).dic.Keys);

			Open("World: stage");
			Open("walker");
			Open("pos");
			Assert.Contains("field y = 2", Game.Shown());
		}
	}
}
