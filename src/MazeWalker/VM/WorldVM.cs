/*
 * Holds the world script's Lua VM and the managers it shares with C#. A single instance is built
 * in a static field through a private constructor that passes the VM name and script path to
 * LuaVM. InitFunc then publishes config, log, the cs library table and the static event, flag,
 * state and aging objects as Lua globals, so script and C# code work on the same objects. The map
 * getters read tables from the running script by dotted path each time they are called.
 */
using UnityEngine;
using TMPro;


namespace MazeWalker.VM
{
	// -------------------------------------------------------------------------------
	// WorldVM
	// -------------------------------------------------------------------------------
	public class WorldVM : LuaVM
	{
		// -------------------------------------------------------------------------------
		// private member.
		static WorldVM s_SI = new WorldVM();
		static ItemTable s_item_table = null;
		static ScriptEveneQueueManager s_event = ScriptEveneQueueManager.Create();
		static Flag				s_flag = Flag.Create();
		static State			s_state = State.Create();
		static Aging			s_aging = Aging.Create();


		// -------------------------------------------------------------------------------
		// public member.
		public const string	C_Inifile = "config/lua/WorldVM.lua";
		public static WorldVM SI { get { return s_SI; } }

		public static ItemTable item_table
		{
			get	{
				// Created on first access against the singleton, then cached for later calls.
				if( s_item_table == null ) return s_item_table = ItemTable.Create( s_SI );
				return s_item_table;
			}
		}

		public static ScriptEveneQueueManager	evmanager { get { return s_event; } }
		public static Flag						flag { get { return s_flag; } }
		public static State						state { get { return s_state; } }
		public static Aging						aging { get { return s_aging; } }


		// -------------------------------------------------------------------------------
		// public function.
		private WorldVM() : base( "WorldVM", "WorldVM(script)", C_Inifile )
		{
		}

		// 迷路マップを作る.
		public Map CreateBlankMazemap( int _w, int _h, string _floor, string _wall )
		{
			// Writes to the same stage.maze.map path that GetMazemap reads, so a map built here is
			// what later lookups see.
			return Map.CreateBlankMazemap( cres, "stage.maze.map", _w, _h, _floor, _wall, "Mazemap" );
		}
		
		// 迷路マップを取得する.
		public Map GetMazemap()
		{
			return Map.Create( cres, "stage.maze.map", "Mazemap" );
		}

		// ウォーカーマップを取得する.
		public Map GetWakermap()
		{
			return Map.Create( cres, "walker.map", "Walkermap" );
		}

		// ウォーカービューを取得する.
		public Map GetWalkerview()
		{
			return Map.Create( cres, "walker.view", "Walkerview" );
		}

		// マップチップのコンバータを取得する.
		public MapchipConverter GetMapchipConverter()
		{
			return MapchipConverter.Create( cres, "rule.mapchip.convert_table" );
		}


		// -------------------------------------------------------------------------------
		// Override function.
		
		protected override bool InitFunc( Sc.Cres _cres )
		{
			// Clears any global named CS before the lower-case cs table is installed below.
			_cres.DoString( "_G.CS = nil" );
			_cres.lua.Global.Set( "config", VmInstruction.InstConfig.Create() );
			_cres.lua.Global.Set( "log", log );
			// InitCS fills a new Lua table whose fields become cs.maze, cs.walker and the rest in
			// script.
			_cres.lua.Global.Set( "cs", InitCS( cres ) );
			_cres.lua.Global.Set( "event", s_event );
			_cres.lua.Global.Set( "flag", s_flag );
			_cres.lua.Global.Set( "state", s_state );
			_cres.lua.Global.Set( "aging", s_aging );
			return true;
		}
		
		private XLua.LuaTable InitCS( Sc.Cres _cres )
		{
			XLua.LuaTable tbl = _cres.lua.NewTable();
			
			// maze, walker and items receive this VM; the remaining helpers are created without
			// it.
			tbl.Set( "maze",   World_libcs_Maze.Create( this ) );
			tbl.Set( "walker", World_libcs_Walker.Create( this ) );
			tbl.Set( "items", ItemTable.Create( this ) );
			tbl.Set( "camera", Sc.uCamera.Create() );
			tbl.Set( "sprite", World_libcs_Sprite.Create() );
			tbl.Set( "se",     World_libcs_SE.Create() );
			tbl.Set( "bgm",    World_libcs_BGM.Create() );
			tbl.Set( "assist", World_libcs_Assist.Create() );
			return tbl;
		}
		
		
		// -------------------------------------------------------------------------------
		
	}

}   // namespace
