/*
 * Tells whether a mapchip character counts as a prowler by searching for it in the Lua string
 * walker.prowler_mapchip. A missing or empty string is logged as an error.
 */
using System;
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;
using XLua;
using MazeWalker.VM;

namespace MazeWalker {
	public class ProwlerMapchip {

		public static
		bool IsProwler(LuaVM _vm, char _c) {
			string rule_prowler_mapchips = _vm.cres.Get<string>("walker.prowler_mapchip", true);
			if (null == rule_prowler_mapchips || rule_prowler_mapchips.Length < 1) { return _vm.log.Error("IsProwler", "prowler-mapchip not found.", false); }
			return ( 0 <= rule_prowler_mapchips.IndexOf(_c) );
		}

		public static
		bool IsProwler(LuaVM _vm, string _c) {
			if (null == _c || _c.Length != 1) { return _vm.log.Error("IsProwler", "invalid argument", false); }
			return IsProwler(_vm,_c[0]);
		}

	}//ProwlerMapchip

}//namespace
