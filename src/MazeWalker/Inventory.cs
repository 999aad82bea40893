/*
 * Item counts for the walker, kept as integers in the Lua state under walker.inventory.<name>
 * rather than in C#. Every read and write goes through the VM's cres. Add and Consume refuse to
 * write when the inventory belongs to the LocalVM singleton. The name list is rebuilt from the Lua
 * table on each request, so count and GetList reflect current Lua data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sc;
using System.Linq;
using YamlDotNet.Serialization;
using System.IO;
using XLua;

namespace MazeWalker {
	[LuaCallCSharp(GenFlag.No)]
	public class Inventory {
		
		private VM.LuaVM i_vm;
		private bool i_is_readonly = false;  public bool is_readonly {get{ return i_is_readonly; }}

		private Dictionary<string,int> i_list;  public int count { get { return MakeList(); }}

		public static
		Inventory Create(VM.LuaVM _vm) {
			Inventory n = new Inventory();
			if (false == n.Init(_vm)) { return null; }
			return n;
		}//Create

		private bool Init(VM.LuaVM _vm) {
			i_vm = _vm;
			// Read-only exactly when built on the LocalVM singleton.
			i_is_readonly = (VM.LocalVM.SI == i_vm);
			i_list = new Dictionary<string, int>();
			return true;
		}//Init

		public bool IsExist(string _name) { return ( 0 < GetItemCount(_name) ); }

		public
		int GetItemCount(string _name) { return i_vm.cres.Get<int>(Path(_name), false); }

		public string[] GetList() { MakeList();  return i_list.Keys.ToArray(); }

		public LuaTable GetNameListTable() {
			LuaTable ltable = i_vm.cres.lua.NewTable();
			string[] list = GetList();
			for (int i=0; i < list.Length; i++) { ltable.Set(i+1, list[i]); }
			return ltable;
		}//GetNameListTable

		public int Add(string _name, int _vol) {

			if (true == IsNotAvailable("Add")) { return 0; }

			// The sign of _vol is dropped, so Add with -2 on a count of 3 still gives 5.
			int vol = GetItemCount(_name) + System.Math.Abs(_vol);
			i_vm.cres.DoString($"{Path(_name)} = {vol}");

			return vol;

		}//Add

		public int Consume(string _name, int _vol) {

			if (true == IsNotAvailable("Consume")) { return 0; }

			int vol = GetItemCount(_name) - System.Math.Abs(_vol);
			// Clamped at zero. For example, 3 minus 5 gives 0, and the entry is then assigned null
			// instead of being stored as 0.
			if (vol < 0) { vol = 0; }

			if (0 < vol) {
				i_vm.cres.DoString($"{Path(_name)} = {vol}");
			} else {
				i_vm.cres.DoString($"{Path(_name)} = null");
			}

			return vol;

		}//Consume

		/// <summary>
		/// Warning is reached only when read-only, so a writable inventory always gets false here.
		/// Otherwise the Warning call's result decides.
		/// </summary>
		private bool IsNotAvailable(string _fname) { return ((is_readonly) && (i_vm.log.Warning( $"Inventory.{_fname}", "not available in LocalVM.", true))); }

		private string Path(string _itemname) { return "walker.inventory." + _itemname; }

		private int MakeList() {

			i_list.Clear();

			LuaTable ltable;
			// Returns 0 with the list left empty when walker.inventory is missing.
			if (false == i_vm.cres.Get<LuaTable>("walker.inventory", out ltable, true)) { return 0; }

			ltable.ForEach<string,int>(( (_key,_num) => {
				// Skips empty keys and keys beginning with "__".
				if (null == _key || _key.Length < 1 || (2 <= _key.Length && _key[0] == '_' && _key[1]=='_')) { return; }
				try { i_list[_key] = _num; } catch {}
			} ));

			return i_list.Count();

		}//MakeList

	}//Inventory

}//namespace
