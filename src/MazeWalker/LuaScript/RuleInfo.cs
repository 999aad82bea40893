/*
 * Rule metadata deserialized from a rule's YAML info file.
 */
using System.Collections.Generic;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// ルール情報
	/// </summary>
	public class RuleInfo
	{
		public List<int> version { get; set; }
		public string name { get; set; }
	}
}
