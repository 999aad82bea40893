/*
 * Mutable map coordinate. PeekOffset returns a shifted copy and leaves this coordinate unchanged,
 * while Offset moves this coordinate in place and returns a separate copy of the new position.
 */
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;

namespace MazeWalker {
	public class CoordMazeMap {

		public int x, y;

		public CoordMazeMap(int _x, int _y) {
			this.x = _x;  this.y = _y;
		}

		public CoordMazeMap PeekOffset(CoordMazeMapOffset _offset) {
			return new CoordMazeMap(x + _offset.x, y + _offset.y);
		}

		public CoordMazeMap Offset(CoordMazeMapOffset _offset) {
			CoordMazeMap next = PeekOffset(_offset);
			x = next.x;  y = next.y;
			return next;
		}

	}//CoordMazeMap

}//namespace
