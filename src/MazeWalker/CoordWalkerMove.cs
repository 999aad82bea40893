/*
 * Move relative to a walker's facing, which CoordWalker.Move2MapOffset turns into a map offset.
 */
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;

namespace MazeWalker {
	public class CoordWalkerMove {

		public int x, y;

		public CoordWalkerMove(int _x, int _y) { x = _x;  y = _y; }

	}//CoordWalkerMove

}//namespace
