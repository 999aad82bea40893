/*
 * Validated view of one entry in the Lua table rule.item_table.<name>. Creation reads the entry's
 * mapchip, pickup and usable strings once. It fails if any of them is missing, if mapchip or
 * pickup is not exactly one character, or if usable is empty. The values are then cached and are
 * not reread.
 */
using System;
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;
using XLua;

namespace MazeWalker {
	[LuaCallCSharp(GenFlag.No)]
	public class ItemData {

		private VM.LuaVM i_vm = null;

		private string i_name    = null;  public string name            { get { return i_name; }}
		private string i_mapchip = null;  public string mapchip         { get { return i_mapchip; }}
		private string i_pickup  = null;  public string pickuped_mapchip{ get { return i_pickup; }}
		private string i_usable  = null;  public string usable_mapchips { get { return i_usable; }}

		public static
		ItemData Create(VM.LuaVM _vm, string _name) {
			ItemData n = new ItemData();
			if (false == n.Init(_vm,_name)) { return null; }
			return n;
		}//Create

		private bool Init(VM.LuaVM _vm, string _name) {

			i_vm = _vm;

			if (null == _name || _name.Length < 1) { return i_vm.log.Error("ItemData.Create", "name is null.", false); }
			if (null == i_vm.cres.Get<LuaTable>("rule.item_table." + _name, true)) { return i_vm.log.Error("ItemData.Create", $"table not found. name={_name}", false); }
			i_name = _name;

			// All three reads must succeed, and the || chain stops at the first failure.
			if (false==i_vm.cres.Get("rule.item_table." + _name + ".mapchip", out i_mapchip, true) ||
				false==i_vm.cres.Get("rule.item_table." + _name + ".pickup",  out i_pickup,  true) ||
				false==i_vm.cres.Get("rule.item_table." + _name + ".usable",  out i_usable,  true)) { return i_vm.log.Error("ItemData.Create", $"not enough parameters. name={_name}", false); }

			if ((true == IsntOneMapchip(i_mapchip)) ||
				(true == IsntOneMapchip(i_pickup))  ||
				(true == IsNullMapchip(i_usable)))  { return i_vm.log.Error("ItemData.Create", $"invalid parameters. name={_name}", false); }


			return true;

		}//Init

		/// <summary>
		/// usable is a string of mapchip characters, so membership is a substring search. With
		/// usable "ab", IsUsable("b") is true and IsUsable("c") is false. Arguments that are not
		/// exactly one character are rejected first.
		/// </summary>
		public bool IsUsable(string _mapchip) {
			if (true == IsntOneMapchip(_mapchip)) { return i_vm.log.Error("ItemData.IsUsable", "invalid arguments.", false); }
			return ( 0 <= i_usable.IndexOf(_mapchip) );
		}

		private bool IsntOneMapchip(string _c) { return ( (null == _c) || (_c.Length != 1) ); }
		private bool IsNullMapchip (string _c) { return !( (null != _c) && (1 <= _c.Length) ); }

	}//ItemData

}//namespace
