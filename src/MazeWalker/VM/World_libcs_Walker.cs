/*
 * Gives Lua script a walker that moves through the maze map. Position and facing live in the
 * script under stage.walker.pos and are read and written through cvInt bindings, so the x, y and d
 * properties read script state directly. Moves are relative to facing and are checked step by step
 * against the maze map and WalkerEnterable before they are stored. UpdateWalkermap rebuilds
 * walker.map from the walkerview template and turns what lies around the walker into map chips
 * through the converter table.
 */
using UnityEngine;
using TMPro;


namespace MazeWalker.VM
{
	// -------------------------------------------------------------------------------
	// World_libcs_Walker
	// -------------------------------------------------------------------------------
	[XLua.LuaCallCSharp( XLua.GenFlag.No )]
	public class World_libcs_Walker
	{
		// -------------------------------------------------------------------------------
		// private member.
		Sc.LogWriter	i_log;

		WorldVM			i_vm = null;
		Sc.cvInt		i_px = null;
		Sc.cvInt		i_py = null;
		Sc.cvInt		i_pd = null;

		Sc.cvString		i_mapchip;

		Inventory		i_inventory;


		// -------------------------------------------------------------------------------
		// public member.
		public int		x		{ get { return i_px.val; } }
		public int		y		{ get { return i_py.val; } }
		public int		d		{ get { return i_pd.val; } }

		public string	current_mapchip	{ get { return i_mapchip.val; } }

		public Inventory inventory	{ get { return i_inventory; } }


		// -------------------------------------------------------------------------------
		// public function.
		static public World_libcs_Walker Create( WorldVM _vm )
		{
			World_libcs_Walker di = new World_libcs_Walker();
			if( di.Init( _vm ) == false ) return null;
			return di;
		}

		private bool Init( WorldVM _vm )
		{
			i_log = Sc.LogWriter.Create( null, "cs.walker" );
			i_vm = _vm;
			i_px = Sc.cvInt.Create( i_vm.cres, "stage.walker.pos", "x", false );
			i_py = Sc.cvInt.Create( i_vm.cres, "stage.walker.pos", "y", false );
			i_pd = Sc.cvInt.Create( i_vm.cres, "stage.walker.pos", "d", false );
			i_mapchip = Sc.cvString.Create( i_vm.cres, "walker.current_mapchip", null, false );

			i_inventory = Inventory.Create( _vm );
			
			return true;
		}
		
		public bool SetPos( int _x, int _y, int _d )
		{
			if( IsValidWalkerPos( _x, _y, _d ) == false )
			{
				i_log.Error( "SetPos", string.Format( "invalid walker-pos. x={0}, y={1}, d={2}", _x, _y, _d ) );
			}
			
			i_px.val = _x;
			i_py.val = _y;
			i_pd.val = _d;
			return true;
		}

		public bool IsValidWalkerPos( int _x, int _y, int _d )
		{
			// Only x and y reach the check; _d plays no part.
			return IsValidWalkerPosition( _x, _y );
		}

		public bool SetMapchip( string _mapchip )
		{
			// A map chip is a single character, so any other length is rejected before the maze is
			// touched.
			if( _mapchip == null || _mapchip.Length != 1 )
			{
				return i_log.Error( "SetMapchip", "invalid length." );
			}

			Map mazemap = i_vm.GetMazemap();
			if( mazemap == null )
			{
				return i_log.Error( "SetMapchip", "failed." );
			}

			// The chip goes into the walker's current cell, and current_mapchip is updated only
			// after that write succeeds.
			if( mazemap.Set( i_px.val, i_py.val, _mapchip ) == false )
			{
				return false;
			}

			i_mapchip.val = _mapchip;
			return true;
		}

		public Map GetWalkermap()
		{
			Map map = i_vm.GetWakermap();
			if( map == null )
			{
				if( i_log.Error( "GetWalkermap", "not found, or invalid format." ) == false ) return null;
			}
			
			return map;
		}

		public bool UpdateWalkermap()
		{
			Map mazemap = i_vm.GetMazemap();
			Map walkerview = i_vm.GetWalkerview();
			MapchipConverter conv_rule = i_vm.GetMapchipConverter();
			// walkerview is checked before CreateBlankMap because its width and height size the
			// new walker.map, which starts filled with the unknown chip.
			if( walkerview == null ) return false;

			// 用意.
			Map walkermap = Map.CreateBlankMap(
				i_vm.cres,
				"walker.map",
				walkerview.width, walkerview.height, Map.C_MapChip_Unknown.ToString(), "walkermap"
			);
			if( mazemap == null || walkerview == null || conv_rule == null || walkermap == null ) return false;

			// @の位置を取得.
			CoordMazeMap walkerpos = walkerview.GetCharPos( Map.C_MapChip_Walker );
			// A negative coordinate means the walker mark is absent from the view template, so
			// there is no origin to measure offsets from.
			if( walkerpos.x < 0 || walkerpos.y < 0 )
			{
				return i_log.Error( "UpdateWalkermap", string.Format( "not found walker-mark '{0}'.", Map.C_MapChip_Walker ) );
			}

			// マップを作る.
			bool isSucceeded = true;
			for( int y = 0; y < walkerview.height; ++y )
			{
				for( int x = 0; x < walkerview.width; ++x )
				{
					// walkerview に描かれた図形.
					char c = walkerview[x,y];

					// (x,y) で　見えているものを求める.
					CoordWalker walker = new CoordWalker( i_px.val, i_py.val, i_pd.val );
					// Offsets are measured from the walker mark, with y negated because rows grow
					// downward while forward is positive. Example: a mark at (2,3) and a view cell
					// at (3,1) give move (1, 2), one step right and two ahead in the walker's
					// facing.
					CoordWalkerMove move = new CoordWalkerMove( x - walkerpos.x, -(y - walkerpos.y) );
					CoordMazeMap pos = walker.Move( move );

					// mazemap から.
					char mm = mazemap[pos.x,pos.y];

					// walkerview 図形を変換する.
					char conv = conv_rule[ mm, c ];
					// conv_rule is indexed by the maze chip and the view glyph. An unmapped pair
					// marks the whole update as failed, but the cell still gets the unknown chip
					// so the loop finishes the map.
					if( conv == MapchipConverter.C_MapChip_Error )
					{
						isSucceeded = false;
						conv = Map.C_MapChip_Unknown;
					}

					// 現在地の場合は変数にも設定.
					if( x == walkerpos.x && y == walkerpos.y )
					{
						// The walker's own cell records the converted chip as current_mapchip,
						// while the map shows the walker mark there instead.
						i_mapchip.val = conv.ToString();
						walkermap[x,y] = Map.C_MapChip_Walker;
					}
					else
					{
						walkermap[x,y] = conv;
					}
				}
			}

			return isSucceeded;
		}

		public bool MoveForward( int _count=1 )
		{
			// Moves are in the walker's frame: forward is (0, 1), backward (0, -1), left (-1, 0)
			// and right (1, 0). CoordWalker turns them into maze coordinates.
			return MoveXXX( new CoordWalkerMove( 0,  1 ), _count );
		}
		public bool MoveBackward( int _count=1 )
		{
			return MoveXXX( new CoordWalkerMove( 0, -1 ), _count );
		}
		public bool MoveLeft( int _count=1 )
		{
			return MoveXXX( new CoordWalkerMove( -1, 0 ), _count );
		}
		public bool MoveRight( int _count=1 )
		{
			return MoveXXX( new CoordWalkerMove(  1, 0 ), _count );
		}

		public bool TurnLeft()
		{
			// Adding 3 modulo 4 turns left a quarter without going negative for d in 0..3: d=0
			// becomes 3, and d=3 becomes 2.
			i_pd.val = (i_pd.val + 3) % 4;
			return true;
		}
		public bool TurnRight()
		{
			// One quarter clockwise, so d=3 wraps to 0.
			i_pd.val = (i_pd.val + 1) % 4;
			return true;
		}


		// -------------------------------------------------------------------------------
		// private function.

		private bool IsValidWalkerPosition( CoordMazeMap _mazemap )
		{
			return IsValidWalkerPosition( _mazemap.x, _mazemap.y );
		}
		private bool IsValidWalkerPosition( int _x, int _y )
		{
			Map mazemap = i_vm.GetMazemap();
			// With no maze map available, no cell counts as enterable.
			if( mazemap == null ) return false;

			char mapchip = mazemap[_x,_y];
			if( WalkerEnterable.CanEnter( i_vm, mapchip ) == false ) return false;
			return true;
		}

		private bool MoveXXX( CoordWalkerMove _move, int _count )
		{
			CoordWalker walker = new CoordWalker( i_px.val, i_py.val, i_pd.val );
			
			for( int ite = 0; ite < _count; ++ite )
			{
				// The first blocked step returns false with the stored position unchanged, because
				// x and y are written only after the loop ends.
				if( IsValidWalkerPosition( walker.Move( _move ) ) == false ) return false;
			}
			
			// Facing is not written back because none of these moves change it.
			i_px.val = walker.x;
			i_py.val = walker.y;
			return true;
		}


		// -------------------------------------------------------------------------------
	}

}   // namespace
