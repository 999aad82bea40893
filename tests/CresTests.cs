using Sc;
using XLua;
using Xunit;

namespace MazeWalker.Tests
{
	/// Sc.Cres, the game's one way into Lua, over the xLua stand-in.
	[Collection("Game")]
	public class CresTests
	{
		public class Window
		{
			public int screen_width = 1;
			public string title;
			public bool full_screen_mode = true;
		}

		static Cres Loaded()
		{
			var c = Cres.Create("t");
			Assert.True(c.Load(out var rv, "Test/cres.lua"));
			Assert.Equal("loaded", rv[0]);
			return c;
		}

		[Fact]
		public void GetAndSetByPathWithTypedReads()
		{
			var c = Loaded();
			Assert.Equal(3, c.Get<int>("cfg.i"));
			Assert.Equal(3L, c.Get<long>("cfg.i"));
			Assert.Equal(2.5, c.Get<double>("cfg.n"));
			Assert.Equal(2.5f, c.Get<float>("cfg.n"));
			Assert.Equal("x", c.Get<string>("cfg.s"));
			Assert.True(c.Get<bool>("cfg.b"));
			Assert.Equal(2, c.Get<LuaTable>("cfg.list").Length);
			Assert.Equal("b", c.Get<LuaTable>("cfg.list").Get<int, string>(2));
			var w = c.Get<Window>("cfg.window");
			Assert.Equal((800, "t", true), (w.screen_width, w.title, w.full_screen_mode));
			Assert.Null(c.Get<LuaFunction>("cfg.s"));
			Assert.NotNull(c.Get<LuaFunction>("add"));

			Assert.True(c.Set("cfg.i", 5));
			Assert.Equal(5, c.Get<int>("cfg.i"));
			var o = new Window();
			Assert.True(c.SetObject("cfg.o", o));
			Assert.Same(o, c.Get<object>("cfg.o"));
			Assert.True(c.Exist<int>("cfg.i"));
		}

		[Fact]
		public void MissesAndWrongTypesLogAndReturnFalse()
		{
			var c = Loaded();
			Assert.False(c.Get<string>("cfg.none", out var s));
			Assert.Null(s);
			Assert.True(c.Get<int>("none.deeper", out var miss) && miss == 0);
			Assert.False(c.Get<int>("cfg.s", out _));
			Assert.False(c.GetNolog<string>("cfg.none", out _));
			Assert.False(c.Set("none.x", 1));
			Assert.False(c.Load("Test/none.lua"));
			Assert.False(c.DoString("x = "));
			Assert.Null(c.DoStringR("return )"));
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
			Assert.True(c.Call(out var rv, "add", 2, 3));
			Assert.Equal(5L, rv[0]);
			Assert.True(c.Call(out rv, "ui.menu:open", "!"));
			Assert.Equal("m!", rv[0]);
			Assert.True(c.IsCallable("ui.menu:open"));
			Assert.False(c.IsCallable("ui.none"));
			Assert.False(c.Call(out rv, "ui.none"));
			Assert.True(c.CallIfExist(out rv, "ui.none"));
			Assert.Equal(new object[] { true }, rv);
			Assert.False(Cres.IsFalseOrNil(true, rv));
			Assert.False(c.Call(out rv, "fail"));
			Assert.Contains("failed on purpose", Game.Recent(1)[0]);
			Assert.Equal(new object[] { 1L, "a" }, c.DoStringR("return 1, 'a'"));
			Assert.Null(c.DoStringR("x = 1"));
		}

		[Fact]
		public void ImportRequireAndReset()
		{
			var c = Cres.Create("r");
			Assert.True(c.InitProc(_c => _c.DoString("count = (count or 0) + 1"), "Test/cres.lua"));
			Assert.Equal(new object[] { 42L, 4L }, c.DoStringR("return import('Test/answer.lua'), require('Test/mod.lua').twice(2)"));
			Assert.Null(c.DoStringR("return require('Test/none.lua')"));
			c.Set("cfg.i", 9);
			c.DoString("count = 5");
			Assert.True(c.Reset());
			Assert.Equal(3, c.Get<int>("cfg.i"));
			Assert.Equal(1, c.Get<int>("count"));
		}
	}
}
