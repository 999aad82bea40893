/*
 * Plain pair of map-axis deltas that CoordMazeMap adds to its x and y.
 */
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;

namespace MazeWalker {
	public class CoordMazeMapOffset {

		public int x, y;

		public CoordMazeMapOffset(int _x, int _y) { x = _x;  y = _y; }

	}//CoordMazeMapOffset

}//namespace
