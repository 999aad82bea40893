/*
 * Looks up item definitions in the world VM's Lua table rule.item_table. A lookup by name hands
 * the name straight to ItemData.Create, which does the validation. A lookup by mapchip scans every
 * entry for a matching mapchip string. Each call builds a fresh ItemData instead of caching one.
 */
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;
using System.IO;
using XLua;

namespace MazeWalker {
	[LuaCallCSharp(GenFlag.No)]
	public class ItemTable {

		private LogWriter i_log = null;

		private VM.WorldVM i_vm = null;

		public static
		ItemTable Create(VM.WorldVM _vm) {
			ItemTable n = new ItemTable();
			if (false == n.Init(_vm)) { return null; }
			return n;
		}//Create

		private bool Init(VM.WorldVM _vm) {
			i_log = LogWriter.Create(this, null);
			i_vm  = _vm;
			return true;
		}//Init
		
		public bool IsItem(string _mapchip) {
			if (true == IsInvalidMapchip(_mapchip)) { return i_vm.log.Error("ItemTable.IsItem", "invalid arguments.", false); }
			return (null != SeekItemDataByMapchip(_mapchip));
		}

		public ItemData GetItemByName(string _name) {
			// Both branches return null, so the logger's result is ignored.
			if (null == _name || _name.Length < 1) { if (false == i_vm.log.Error("ItemTable.GetItemByName", "invalid arguments.", false)) { return null; }  return null; }
			return ItemData.Create(i_vm, _name);
		}

		public ItemData GetItemByMapchip(string _mapchip) {
			if (true == IsInvalidMapchip(_mapchip)) { if (false == i_vm.log.Error("ItemTable.GetItemByMapchip", "invalid arguments.", false)) { return null; }  return null; }
			return SeekItemDataByMapchip(_mapchip);
		}

		private bool IsInvalidMapchip(string _mapchip) { return (null == _mapchip || 1 != _mapchip.Length); }

		private ItemData SeekItemDataByMapchip(string _mapchip) {

			LuaTable item_table = i_vm.cres.Get<LuaTable>("rule.item_table", true);
			if (null == item_table) { return null; }

			string item_name = null;
			// The scan does not stop early. When several entries share a mapchip, the last one
			// visited wins.
			item_table.ForEach<string,object>(( (_key,_obj) => {

				// Keys beginning with "__" are skipped. Entries without a mapchip only draw a
				// warning and cannot match, because both callers reject a null _mapchip first.
				if ((2 <= _key.Length && _key[0]=='_' && _key[1]=='_')) { return; }

				string mapchip = i_vm.cres.Get<string>("rule.item_table." + _key + ".mapchip", false);
				if (null == mapchip) { i_log.Warning("ItemTable.SeekItemDataByMapchip", "invalid item-data. key="+_key, true); }

				if (mapchip == _mapchip) { item_name = _key; }

			} ));

			if (null == item_name) { return null; }
			return ItemData.Create(i_vm, item_name);

		}//SeekItemDataByMapchip

	}//ItemTable

}//namespace
