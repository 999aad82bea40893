/*
 * Tests Sc.Cres against the test script Test/cres.lua. The tests cover reading and writing values
 * by dotted path, the failure cases that return false or null and the log lines they leave,
 * calling functions by path (including colon-style calls with self), and Reset replaying the init
 * procedure. Each test belongs to the "Game" collection, so each one runs in the working copy and
 * log capture that the Game fixture sets up.
 */
using Sc;
using Xunit;

namespace MazeWalker.Tests
{
	/// Sc.Cres, the game's one way into Lua, over the xLua stand-in.
	[Collection("Game")]
	public class CresTests
	{
		/// <summary>
		/// The name "t" shows up in log lines as "Cres(t)", which the log checks below match on.
		/// </summary>
		static Cres Loaded()
		{
			var c = Cres.Create("t");
			Assert.True(c.Load("Test/cres.lua"));
			return c;
		}

		[Fact]
		public void GetAndSetByPath()
		{
			var c = Loaded();
			Assert.Equal(3, c.Get<int>("cfg.i"));
			Assert.True(c.Set("cfg.i", 5));
			Assert.Equal(5, c.Get<int>("cfg.i"));
		}

		[Fact]
		public void MissesAndWrongTypesLogAndReturnFalse()
		{
			var c = Loaded();
			Assert.False(c.Get<string>("cfg.none", out var s));
			Assert.Null(s);
			// A missing parent table still succeeds here and yields the default 0, unlike the
			// missing leaf on the line above it.
			Assert.True(c.Get<int>("none.deeper", out var miss) && miss == 0);
			Assert.False(c.Get<int>("cfg.s", out _));
			Assert.False(c.GetNolog<string>("cfg.none", out _));
			Assert.False(c.Set("none.x", 1));
			Assert.False(c.Load("Test/none.lua"));
			Assert.False(c.DoString("x = "));
			Assert.Null(c.DoStringR("return )"));
			// Only the last seven log lines are searched, so the failures above must stay the most
			// recent log output.
			var log = Game.Recent(7);
			Assert.Contains(log, l => l.Contains("[ Cres(t).Get<System.String>() ] path=cfg.none"));
			Assert.Contains(log, l => l.Contains("[ Cres(t).Get<System.Int32>() ] path=cfg.s"));
			Assert.Contains(log, l => l.Contains("[ Cres(t).Set<System.Int32>() ] path=none.x"));
			Assert.Contains(log, l => l.Contains("[ Cres(t).Load() ] file=Test/none.lua"));
		}

		[Fact]
		public void CallsWithSelfAndErrorPaths()
		{
			var c = Loaded();
			// Lua integers come back as long, hence 5L.
			Assert.True(c.Call(out var rv, "add", 2, 3));
			Assert.Equal(5L, rv[0]);
			// A colon in the path calls the function with the table before the colon as self.
			Assert.True(c.Call(out rv, "ui.menu:open", "!"));
			Assert.Equal("m!", rv[0]);
			Assert.True(c.IsCallable("ui.menu:open"));
			Assert.False(c.IsCallable("ui.none"));
			Assert.False(c.Call(out rv, "ui.none"));
			// CallIfExist treats a missing function as success and returns a single true, which
			// IsFalseOrNil then reads as not false.
			Assert.True(c.CallIfExist(out rv, "ui.none"));
			Assert.Equal(new object[] { true }, rv);
			Assert.False(Cres.IsFalseOrNil(true, rv));
			Assert.False(c.Call(out rv, "fail"));
			Assert.Contains("failed on purpose", Game.Recent(1)[0]);
		}

		[Fact]
		public void MissingModuleAndReset()
		{
			var c = Cres.Create("r");
			// The procedure runs after the file loads, and Reset replays it on fresh state: count
			// goes from nil to 1, so the 5 set below is gone afterwards.
			Assert.True(c.InitProc(_c => _c.DoString("count = (count or 0) + 1"), "Test/cres.lua"));
			Assert.Null(c.DoStringR("return require('Test/none.lua')"));
			c.Set("cfg.i", 9);
			c.DoString("count = 5");
			Assert.True(c.Reset());
			Assert.Equal(3, c.Get<int>("cfg.i"));
			Assert.Equal(1, c.Get<int>("count"));
		}
	}
}
