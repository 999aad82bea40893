/*
 * Two-key lookup that maps a maze-map character plus a walker-view character to a result
 * character. The table is built once from a grid of strings in the Lua state. Convert and the
 * indexer share one dictionary. Pairs missing from it log an error and yield '\0'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sc;
using XLua;
using System.Linq;
using YamlDotNet.Serialization;
using System.IO;

namespace MazeWalker {
	public class MapchipConverter {

		public const char C_MapChip_Error = '\0';
		
		private LogWriter i_log;

		private Cres i_cres;

		public char this[char _mm, char _wv] { get{ return Convert(_mm,_wv); } }

		private Dictionary<string,char> i_dic;

		public static
		MapchipConverter Create(Cres _cres, string _path) {
			MapchipConverter n = new MapchipConverter();
			if (false == n.Init(_cres,_path)) { return null; }
			return n;
		}//Create

		private bool Init(Cres _cres, string _path) {

			i_log = LogWriter.Create(this, null);
			i_cres = _cres;
			if (false == GenerateTable(_path)) { return false; }

			return true;

		}//Init
		
		public char Convert(char _mazemapchar, char _walkerviewchar) {
			string key = MakeKey(_mazemapchar,_walkerviewchar);
			if (false == i_dic.ContainsKey(key)) { i_log.Error("Convert", $"can't convert mazemapchar={_mazemapchar} to walkerviewchar={_walkerviewchar}.", false); return C_MapChip_Error; }
			return i_dic[key];
		}

		private bool GenerateTable(string _path) {

			// テーブルを読み込み その内容を文字列配列参照用の単純なテーブルにする
			xTable table = xTable.Create("", i_cres.Get<LuaTable>(_path,true), true);
			if (null == table) { return i_log.Error("GenerateTable", "no data.", false); }
			i_dic = new Dictionary<string, char>();
			string[] sa = table.dic.Values.Select(x => (string)x.val ).ToArray();
			// A header plus at least one row are required.
			if (null == sa || sa.Length < 2) { return i_log.Error("GenerateTable", "no table.", false); }

			// The first string is the header; its characters from the second one on are
			// walker-view keys. Each later row starts with its maze-map character. With header
			// "?ab" and row "x12", ('x','a') gives '1' and ('x','b') gives '2'. The header's first
			// character is never used, and a later row with the same first character overwrites an
			// earlier one.
			string row_keys = sa[0];
			for (int i = 1; i < sa.Length; i++) {
				string row = sa[i];
				if (row.Length != row_keys.Length) { return i_log.Error("GenerateTable", "invalid format.", false); }
				for (int j = 1; j < row_keys.Length; j++) {
					i_dic[MakeKey(row[0],row_keys[j])] = row[j];
				}
			}

			return true;
		}//GenerateTable

		private string MakeKey(char _mazemapchar, char _walkerviewchar) { return _mazemapchar.ToString()+_walkerviewchar.ToString(); }

	}//MapchipConverter

}//namespace
