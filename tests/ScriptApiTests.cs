/*
 * Runs Lua snippets in the world VM. They exercise the cs.maze, cs.walker, cs.items, cs.sprite,
 * cs.se, cs.bgm, cs.camera and cs.assist objects and the event, flag, state, aging, config, log,
 * import and require globals. Most snippets return many results in one call, and the whole tuple
 * is compared at once: integers come back as long, and booleans and strings keep their types. Some
 * tests then check Unity objects, the Phase, Config or the local VM directly. Each test starts
 * from Game.Reset.
 */
using System.Linq;
using MazeWalker.VM;
using UnityEngine;
using Xunit;

namespace MazeWalker.Tests
{
	/// The Lua API that rule, stage, theme and walker scripts call, run through the game's own VMs.
	[Collection("Game")]
	public class ScriptApiTests
	{
		/// <summary>
		/// DoStringR gives null when the Lua fails. The last three log lines become the assertion
		/// message so that the Lua error is visible.
		/// </summary>
		static object[] Lua(string _code)
		{
			var rv = WorldVM.SI.cres.DoStringR(_code);
			Assert.True(rv != null, string.Join("\n", Game.Recent(3)));
			return rv;
		}

		[Fact]
		public void MazeAndMap()
		{
			Game.Reset();
			var r = Lua(@"
				stage.maze = {}
				walker.enterable_mapchip = '.'
				walker.prowler_mapchip = 'M'
				local small = cs.maze:CreateBlankMazemap(2, 5, '.', '#')
				local wide_chip = cs.maze:CreateBlankMazemap(5, 5, '..', '#')
				local before = cs.maze:IsExistMazemap()
				local m = cs.maze:CreateBlankMazemap(5, 4, '.', '#')
				m:Set(2, 1, 'M')
				stage.maze.map[3] = '#.k.#'
				return small == nil, wide_chip == nil, before, cs.maze:IsExistMazemap(), stage.maze.map[2],
					m:Get(2, 2), m:Get(9, 9), m:IsInside(4, 3), m:IsInside(5, 3), m:IsInsideOuter(3, 2), m:IsInsideOuter(4, 2),
					m:CanEnter(1, 1), m:CanEnter(0, 0), m:IsProwler(2, 1), cs.maze:IsProwler('#'), m:IsContain('k'),
					m:Replace('M', '.'), cs.maze:GetMazemap():Get(2, 1), m:Set(1, 1, 'xy'), m.width, m.height");
			// Width 2 and a two-character chip are rejected. Coordinates are 0-based while map
			// rows are 1-based, so Set(2, 1) changes row 2 to "#.M.#" and map[3] puts 'k' at (2,
			// 2). Outside the map, Get gives "?". IsInside covers the border (x 0..4, y 0..3) and
			// IsInsideOuter excludes it. Set rejects a two-character chip.
			Assert.Equal(new object[] { true, true, false, true, "#.M.#", "k", "?", true, false, true, false,
				true, false, true, false, true, true, ".", false, 5L, 4L }, r);
		}

		[Fact]
		public void WalkerPositionMovesTurnsAndWalkerMap()
		{
			Game.Reset();
			var r = Lua(@"
				stage.maze = {}
				stage.walker = { pos = {} }
				walker = { enterable_mapchip = '.k', prowler_mapchip = 'M', view = { '***', '*@*', '***' }, inventory = {} }
				rule.mapchip = { convert_table = { '/*@', '...', '#x#', 'kkk' } }
				local m = cs.maze:CreateBlankMazemap(5, 5, '.', '#')
				m:Set(3, 3, 'k')
				local r = {}
				cs.walker:SetPos(0, 0, 0)
				r[#r+1] = cs.walker.x
				cs.walker:SetPos(1, 3, 0)
				r[#r+1] = cs.walker:MoveForward(2)
				r[#r+1] = cs.walker.y
				r[#r+1] = cs.walker:MoveForward(1)
				r[#r+1] = cs.walker.y
				r[#r+1] = cs.walker:MoveBackward(3)
				r[#r+1] = cs.walker:MoveRight(2)
				r[#r+1] = cs.walker.x
				r[#r+1] = cs.walker:MoveLeft()
				r[#r+1] = cs.walker.x
				cs.walker:TurnLeft()
				r[#r+1] = cs.walker.d
				cs.walker:TurnRight()
				cs.walker:TurnRight()
				r[#r+1] = cs.walker.d
				r[#r+1] = cs.walker:UpdateWalkermap()
				r[#r+1] = walker.map[1] .. walker.map[2] .. walker.map[3]
				r[#r+1] = cs.walker.current_mapchip
				r[#r+1] = cs.walker:GetWalkermap():Get(0, 0)
				cs.walker:TurnRight()
				m:Set(2, 2, 'Z')
				r[#r+1] = cs.walker:UpdateWalkermap()
				r[#r+1] = walker.map[1]
				r[#r+1] = cs.walker:SetMapchip('k')
				r[#r+1] = cs.maze:GetMazemap():Get(cs.walker.x, cs.walker.y) .. cs.walker.current_mapchip
				r[#r+1] = cs.walker:SetMapchip('kk')
				cs.walker.inventory:Add('gem', 2)
				r[#r+1] = walker.inventory.gem
				return table.unpack(r)");
			// SetPos(0, 0, 0) lands on a wall, is refused and logged, and x stays 0. From (1, 3)
			// facing 0: forward 2 goes to y=1, forward 1 more would hit the wall, backward 3 would
			// reach the bottom wall, right 2 goes to x=3 and left 1 to x=2. TurnLeft takes d from
			// 0 to 3, and two TurnRights take it to 1. Multi-character chips are refused.
			Assert.Equal(new object[] { 0L, true, 1L, false, 1L, false, true, 3L, true, 2L, 3L, 1L,
				true, "x..x@.x..", ".", "x", false, ".?.", true, "kk", false, 2L }, r);
			Assert.True(Game.Logged(Game.Recent(20), "invalid walker-pos. x=0, y=0, d=0"));
		}

		[Fact]
		public void ItemsAndInventory()
		{
			Game.Reset();
			var r = Lua(@"
				rule.item_table = { key = { mapchip = 'k', pickup = '.', usable = 'DE' }, bad = { mapchip = 'b' } }
				walker.inventory = {}
				local inv = cs.walker.inventory
				local key = cs.items:GetItemByName('key')
				return cs.items:IsItem('k'), cs.items:IsItem('z'), cs.items:IsItem('kk'), key.pickuped_mapchip,
					cs.items:GetItemByName('bad') == nil, cs.items:GetItemByMapchip('k').name, key:IsUsable('E'), key:IsUsable('#'),
					inv:Add('key', 2), inv:Add('key', -1), inv:Consume('key', 1), inv:GetItemCount('key'), inv:IsExist('key'),
					inv:Consume('key', 5), walker.inventory.key == nil, inv:IsExist('key'), inv:Add('gem', 1), inv:GetNameListTable()[1], inv.count");
			// Only a single chip that is listed counts as an item, and an entry without pickup and
			// usable gives nil. Consume takes the count from 3 to 2, and consuming 5 more returns
			// 0 and removes the key from walker.inventory.
			Assert.Equal(new object[] { true, false, false, ".", true, "key", true, false,
				2L, 3L, 2L, 2L, true, 0L, true, false, 1L, "gem", 1L }, r);
		}

		[Fact]
		public void SpritesFromTheThemeFolder()
		{
			Game.Reset();
			var r = Lua(@"
				local o = cs.sprite:CreateObject('w1', 'walker')
				o:SetPosition(1, 2, 3)
				o:Move(1, 0, 0)
				o:SetRotation(0, 0, 90)
				o:Rotate(0, 0, 45)
				o:SetScale(2, 2, 1)
				o:SetFlipX(true)
				o:SetTransparency(0.5)
				o:Show()
				local p = o:GetPosition()
				return cs.sprite:LoadModelAt('T', 'walker'), cs.sprite:LoadModel('bad'), cs.sprite:LoadModel('none'),
					o.state_count, o:SetState(5), p.x, p.y, o:GetRotation().z, cs.sprite:Rename('w1', 'w2'),
					cs.sprite:GetObject('w2') == o, cs.sprite:FindByPos('DefaultGroup', 2, 2, 3, 0.5) == o,
					cs.sprite:FindByPos('DefaultGroup', 2, 2, 3, 0) == nil, cs.sprite:CreateObjectAt('G', 'g1', 'walker') ~= nil,
					cs.sprite:GetObjectAt('G', 'g1') ~= nil, cs.sprite:CreateObject('x', 'none') == nil");
			// Move adds to the position, so (1, 2, 3) plus (1, 0, 0) reads x=2, y=2. The rotations
			// add up: 90 + 45 = 135. A search radius of 0.5 finds the sprite at its own position,
			// and a radius of 0 finds nothing.
			Assert.Equal(new object[] { true, false, false, 1L, true, 2L, 2L, 135L, true, true, true, true, true, true, true }, r);
			var w2 = GameObject.Find("w2");
			var sr = w2.GetComponent<SpriteRenderer>();
			Assert.True(sr.enabled && sr.flipX && !sr.flipY);
			Assert.Equal(0.5f, sr.color.a);
			Assert.Equal(2f, w2.transform.localScale.x);
			Assert.Equal(0f, sr.sprite.rect.x);
			Game.Do("wait 16");
			// After the wait, the animation has moved the sprite's rect to the sheet frame at
			// x=16.
			Assert.Equal(16f, sr.sprite.rect.x);
			var imgs = new System.Collections.Generic.Dictionary<string, Sc.uSpriteImage> { { "i", new Sc.uSpriteImage() } };
			// Of these patterns, Init accepts only the first.
			Assert.Equal(new[] { true, false, false, false }, new[] { "_*01_<", "0Z", "0*", "01_" }
				.Select(p => new Sc.uSpriteAnimation { img_name = "i", pattern = p }.Init("t", imgs)));

			// DestroyUnderY removes g1 at its starting position and keeps g2, which was placed at
			// y=5. DestroyOverY later removes g2.
			Lua(@"cs.sprite:GetObject('w2'):Hide()
				cs.sprite:CreateObjectAt('G', 'g2', 'walker'):SetPosition(0, 5, 0)
				cs.sprite:DestroyUnderY('G', 1)
				cs.sprite:DestroyObject('w2')
				cs.sprite:FreeModelAt('T', 'walker')
				return true");
			Assert.False(sr.enabled);
			Assert.Null(GameObject.Find("w2"));
			Assert.Null(GameObject.Find("g1"));
			Assert.NotNull(GameObject.Find("g2"));
			Assert.Equal(new object[] { true, true }, Lua(@"cs.sprite:DestroyOverY('G', 1)
				local gone = cs.sprite:GetObjectAt('G', 'g2') == nil
				cs.sprite:DestroyObjectGroup('G')
				return gone, cs.sprite:GetObjectAt('G', 'g1') == nil"));
		}

		[Fact]
		public void SoundEffectsAndBgmScenes()
		{
			Game.Reset();
			var r = Lua(@"
				return cs.se:Load('s1', 'step.wav', 0.5), cs.se:Load('s2', 'missing.wav'), cs.se:Load('s3', 'walker.yaml'),
					cs.se:Play('s1'), cs.se:Get('s1').is_playing, cs.se:Stop('s1'), cs.se:Get('s1').is_playing,
					cs.se:LoadAt('G', 'g1', 'step.wav'), cs.se:GetAt('G', 'g1') ~= nil, cs.se:Play('none'),
					cs.bgm:LoadAt('t', 'step.wav', 1.0), cs.bgm:LoadAt('t', 'step.wav', 1.0), cs.bgm:LoadAt('t', 'none.wav'), cs.bgm:Play('t'), cs.bgm:Play('nothing')");
			// Loading fails for a missing wav and for a non-audio file. Loading into bgm scene "t"
			// twice gives two clips, t:00 and t:01.
			Assert.Equal(new object[] { true, false, false, true, true, true, false, true, true, false, true, true, false, true, false }, r);
			Lua("cs.se:Play('s1', true) return true");
			Game.Do("wait 1");
			var s1 = GameObject.Find("s1").GetComponent<AudioSource>();
			// The SE's own volume of 0.5 is scaled by 80 / 100, giving 0.4.
			Assert.Equal(0.5f * 80 / 100, s1.volume, 4);
			bool Playing(string _name) => GameObject.Find(_name).GetComponent<Sc.uAudioClip>().is_playing;
			Assert.True(Playing("t:00") && !Playing("t:01"));
			Game.Do("wait 7");
			// After the wait, scene "t" has moved on to its second clip, while the looping SE
			// keeps playing.
			Assert.True(Playing("t:01") && !Playing("t:00"));
			Assert.True(s1.isPlaying);

			Lua("cs.bgm:Stop('t') cs.se:StopAll() return true");
			Assert.False(Playing("t:00") || Playing("t:01") || s1.isPlaying);
			Lua("cs.bgm:Free('t') cs.se:Free('s1') cs.se:FreeGroup('G') return true");
			Assert.Null(GameObject.Find("t:00"));
			Assert.Null(GameObject.Find("s1"));
			Assert.Null(GameObject.Find("g1"));
		}

		[Fact]
		public void Camera()
		{
			Game.Reset();
			var r = Lua(@"
				local c = cs.camera
				c:SetBackgroundColor(1, 0, 0, 1)
				c:SetPerspective()
				c:SetOrthoSize(3)
				c:SetPosition(1, 2, 3)
				c:Move(1, 1, 1)
				c:SetRotation(0, 90, 0)
				c:Rotate(0, 10, 0)
				local y = c:GetRotation().y
				c:SetShaderParam(true, 0.5, 4)
				local p = c:GetPosition()
				c:ResetRotation()
				return p.x, p.z, y, c:GetRotation().y");
			// Move adds to the position: (1, 2, 3) + (1, 1, 1) gives x=2, z=4. Rotate adds 10 to
			// 90, giving 100, and ResetRotation returns y to 0.
			Assert.Equal(new object[] { 2L, 4L, 100L, 0L }, r);
			var cam = GameObject.Find("Main Camera");
			Assert.Equal(1f, cam.GetComponent<UnityEngine.Camera>().backgroundColor.r);
			Assert.False(cam.GetComponent<UnityEngine.Camera>().orthographic);
			Assert.Equal(3f, cam.GetComponent<UnityEngine.Camera>().orthographicSize);
			var led = cam.GetComponent<CameraFilterPack_TV_LED>();
			Assert.True(led.enabled && led.Fade == 0.5f && led.Size == 4);
			// Switches back to orthographic for the tests that follow.
			Lua("cs.camera:SetOrthographic() return true");
		}

		[Fact]
		public void AssistSuccessRandomAndCopies()
		{
			Game.Reset();
			var r = Lua(@"
				local s = cs.assist:CreateIsSuccess()
				s.b = true
				local ok = s.is_success
				s.code = 1
				local a, b = cs.assist:CreateRandom(5), cs.assist:CreateRandom(5)
				stage.copy = { n = 3, s = 'x', t = { f = true } }
				stage.back = {}
				return ok, s.is_failure, a:Next(1000) == b:Next(1000), cs.assist:CreateRandom():Next(10) < 10,
					cs.assist:CopyTo('stage.copy', 'walker'), cs.assist:CopyTo('stage.copy', 'nothing'), cs.assist:CopyFrom('stage.back', 'walker')");
			// Setting b makes is_success true, and a nonzero code makes is_failure true. Two
			// generators with seed 5 give the same draw. CopyTo fills the local VM's walker table,
			// an unknown target fails, and CopyFrom brings walker.n back into stage.back.
			Assert.Equal(new object[] { true, true, true, true, true, false, true }, r);
			Assert.Equal("x", LocalVM.SI.cres.Get<string>("walker.s"));
			Assert.True(LocalVM.SI.cres.Get<bool>("walker.t.f"));
			Assert.Equal(3, WorldVM.SI.cres.Get<int>("stage.back.n"));
		}

		[Fact]
		public void EventQueuesRepeatAndPhaseCrossing()
		{
			Game.Reset();
			Lua(@"
				ev_log = ''
				function stage.Ev(si, p, rp)
					ev_log = ev_log .. p.n .. ':' .. tostring(rp and rp.k) .. ';'
					if rp == nil then event:SetRepeat({ k = 1 }) event:Enqueue('late', 'stage.Late', {}) end
					return true
				end
				function stage.Late() ev_log = ev_log .. 'late;' return true end
				event:Enqueue('sec', 'stage.Ev', { n = 7 })
				return true");
			// A queued event blocks phase switching until its queue is marked as crossing phases.
			Assert.False(Phase.AllowSwitch());
			Lua("event:SetCrossPhases('sec') return true");
			Assert.True(Phase.AllowSwitch());
			Lua("event:UnsetCrossPhases('sec') return true");
			Assert.False(Phase.AllowSwitch());
			Assert.DoesNotContain(Game.Do("wait 1"), l => l.Contains("Exception"));
			Assert.Equal(new object[] { "7:nil;", true }, Lua("return ev_log, event:IsExist('sec')"));
			Game.Do("wait 1");
			// On the first run rp is nil, so the handler sets a repeat and queues Late. On the
			// second run rp.k is 1 and Late runs after it. The queue is then empty and switching
			// is allowed again.
			Assert.Equal(new object[] { "7:nil;7:1;late;", false }, Lua("return ev_log, event:IsExist('sec')"));
			Assert.True(Phase.AllowSwitch());
		}

		[Fact]
		public void FlagStateAgingConfigAndLog()
		{
			Game.Reset();
			var r = Lua(@"
				flag:Create('f', false)
				local f = { flag:IsExist('f'), flag:IsOn('f'), flag:On('f'), flag:IsOn('f'), flag:IsOff('f'), flag:Off('nope'), flag:IsExist('nope') }
				state:CreateType('T', { 'a', 'b' })
				state:CreateObj('T', 'o')
				local o = state:Get('o')
				local s = { o.val, o:Set('c'), o:Set('b'), o.val, o:Is('b'), o:IsNot('a'), state:CreateType('T', { 'x' }) }
				o:Reset()
				s[#s+1] = o.val
				state:DestroyObj('o')
				s[#s+1] = state:CreateType('T', { 'x' })
				s[#s+1] = state:Get('o') == nil
				local a = aging:CreateObj('hp', 10, -1.5, 0, 12)
				aging:Elapse(3)
				local g = { a.val, aging:GetValue('hp') }
				aging:Elapse(100)
				g[#g+1] = a.val
				aging:Reset()
				g[#g+1] = a.val
				g[#g+1] = aging:GetValue('none')
				g[#g+1] = aging:CreateObj('big', 20, 0, 0, 12).val
				config.stage_seed = 99
				log:Message('from lua')
				return f[1], f[2], f[3], f[4], f[5], f[6], f[7], s[1], s[2], s[3], s[4], s[5], s[6], s[7], s[8], s[9], s[10],
					g[1], g[2], g[3], g[4], g[5], g[6], config.stage_seed");
			// Off on a missing flag fails and logs. Set rejects a value its type doesn't list.
			// Redefining type T fails while object o exists and succeeds once o is destroyed. The
			// aging values (10 falls to 6, reaches 0, Reset restores 10, and 20 becomes 12) fit
			// clamping to 0..12. A missing name gives 0 and logs.
			Assert.Equal(new object[] { true, false, true, true, false, false, false, "a", false, true, "b", true, true, false, "a", true, true,
				6L, 6L, 0L, 10L, 0L, 12L, 99L }, r);
			// Writing config.stage_seed in Lua changes Config.data, so the seed is set back to 1
			// at the end.
			Assert.Equal(99, Config.data.stage.seed);
			Assert.True(Game.Logged(Game.Recent(5), "[ WorldVM(script) ] from lua"));
			Assert.True(Game.Logged(Game.Recent(9), "[ Flag.Off() ] not exist. name=nope") && Game.Logged(Game.Recent(5), "[ Aging.GetValue() ]"));
			Config.data.stage.seed = 1;
		}

		[Fact]
		public void ImportAndRequire()
		{
			Game.Reset();
			var r = Lua("return import('Test/answer.lua'), require('Test/mod.lua').twice(4), import(''), import('Test/none.lua')");
			// import returns the file's result, and require returns the module table. An empty or
			// missing path gives nil.
			Assert.Equal(new object[] { 42L, 8L, null, null }, r);
		}

		[Fact]
		public void WalkerScriptsSeeHisInvAndMapOnly()
		{
			Game.Reset();
			Game.Do("click Start", "wait 8", "set Mode Manual", "wait 1", "click Forward", "wait 6");
			// UpdateInstance refreshes his, inv and map for the round just played. Inside the
			// walker VM, inv and map are read-only, so Add and Consume return 0.
			LocalVM.SI.UpdateInstance();
			var r = LocalVM.SI.cres.DoStringR(@"
				return his.prev_action, his.last_move_action, inv:GetItemCount('key'), inv:Add('key', 1), inv:Consume('key', 1), inv.is_readonly,
					map:Get(0, 0), map:Get(0, 1), map:CanEnter(0, 1), map:CanEnter(1, 0), map:CanPickup(0, 1), map:IsProwler(0, 1), map.is_readonly");
			Assert.Equal(new object[] { "MoveForward", "MoveForward", 0L, 0L, 0L, true, ".", ".", true, false, false, false, true }, r);
			Game.Do("pick UseItem", "wait 1", "click UseItem", "wait 6");
			LocalVM.SI.UpdateInstance();
			// prev_action follows every action, while last_move_action keeps the last move.
			Assert.Equal(new object[] { "UseItem", "MoveForward" }, LocalVM.SI.cres.DoStringR("return his.prev_action, his.last_move_action"));
		}
	}
}
