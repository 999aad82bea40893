/*
 * Theme metadata read from YAML, where rules lists the rule names and version prefixes the theme
 * supports.
 */
using System.Collections.Generic;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// テーマ情報
	/// </summary>
	public class ThemeInfo
	{
		public class RuleInfo
		{
			public string name { get; set; }
			public List<int> version { get; set; }
		}


		public List<RuleInfo> rules { get; set; }
		public string name { get; set; }
	}
}
