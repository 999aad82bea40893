/*
 * Places a walker on the maze map with a facing d and turns moves given relative to that facing
 * into map offsets. The walker owns its own copy of the coordinate. PeekMove only computes the
 * target, while Move also shifts the walker there.
 */
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;

namespace MazeWalker {
	public class CoordWalker {

		/// <summary>
		/// Rotates the walker-relative move (_mx,_my) by facing 0–3. For example, move (0,1)
		/// becomes (0,-1) at d=0 and (1,0) at d=1. Any other d throws IndexOutOfRangeException.
		/// </summary>
		public static
		CoordMazeMapOffset Move2MapOffset(int _mx, int _my, int _walker_d) {

			return (new CoordMazeMapOffset[] { new CoordMazeMapOffset( _mx, -_my),
			                                   new CoordMazeMapOffset( _my,  _mx),
			                                   new CoordMazeMapOffset(-_mx,  _my),
			                                   new CoordMazeMapOffset(-_my, -_mx) })[_walker_d];

		}

		public CoordMazeMap mazemap; public int x {get{ return mazemap.x; }} public int y {get{ return mazemap.y; }}
		public int d;

		/// <summary>
		/// Copies the coordinate, so moving the walker never changes the caller's object.
		/// </summary>
		public CoordWalker(CoordMazeMap _mazemap, int _d) { mazemap = new CoordMazeMap(_mazemap.x,_mazemap.y); d = _d; }
		public CoordWalker(int _x, int _y, int _d)        { mazemap = new CoordMazeMap(_x, _y);                d = _d; }

		public CoordMazeMap PeekMove(CoordMazeMapOffset _offset) { return mazemap.PeekOffset(_offset); }

		public CoordMazeMap Move(CoordMazeMapOffset _offset) { return mazemap.Offset(_offset); }

		public CoordMazeMap PeekMove(CoordWalkerMove _move) { return PeekMove(Move2MapOffset(_move.x, _move.y, d)); }

		public CoordMazeMap Move(CoordWalkerMove _move)     { return Move(    Move2MapOffset(_move.x, _move.y, d)); }

	}//CoordWalker

}//namespace
