using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using YamlDotNet.Serialization;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// ファイルリスター
	/// </summary>
	public static class FileLister
	{
		#region 定数・静的変数

		/// <summary>
		/// ログライター
		/// </summary>
		private static Sc.LogWriter s_log = Sc.LogWriter.Create(null, "FileLister");

		/// <summary>
		/// データディレクトリー
		/// </summary>
		private static readonly string i_data_dir = Sc.Dir.MakePath("Data");

		/// <summary>
		/// テーマディレクトリー
		/// </summary>
		private static readonly string i_theme_dir = Sc.Dir.MakePath("Themes");

		/// <summary>
		/// ウォーカーディレクトリー
		/// </summary>
		private static readonly string i_walker_dir = Sc.Dir.MakePath("Walkers");

		// ファイル更新監視子
		private static UpdateWatcher i_data_watcher = new UpdateWatcher(i_data_dir, UpdateData);
		/// <summary>
		/// These fields are initialized in the order written, so the folder paths above must stay
		/// declared first. The theme folder also triggers UpdateData, because theme lists are
		/// stored per rule and are rebuilt together with rules and stages. Each folder must exist
		/// when this class is first used, since FileSystemWatcher rejects a missing path.
		/// </summary>
		private static UpdateWatcher i_theme_watcher = new UpdateWatcher(i_theme_dir, UpdateData);
		private static UpdateWatcher i_walker_watcher = new UpdateWatcher(i_walker_dir, UpdateWalker);

		// ルール名リスト
		private static string[] i_rules = null;

		// ステージ名辞書<キー:ルール名><要素:ステージ名リスト>
		private static Dictionary<string, string[]> i_stage_dic = new Dictionary<string, string[]>();

		// テーマ名辞書<キー:ルール名><要素:テーマ名リスト>
		private static Dictionary<string, string[]> i_theme_dic = new Dictionary<string, string[]>();

		// ウォーカー名リスト
		private static string[] i_walkers = null;

		#endregion  // --- 定数・静的変数

		#region インターフェース：プロパティ

		public static string theme_dir { get { return i_theme_dir; } }

		/// <summary>
		/// ルール情報ファイルパスを取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ルール情報ファイルパス</returns>
		public static string GetRuleInfoFilepath(string _rule_name)
		{
			return i_data_dir + "/" + _rule_name + "/_Info.yaml";
		}

		/// <summary>
		/// ルールJobファイルパスを取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ルールJobファイルパス</returns>
		public static string GetWorldRuleFilepath(string _rule_name)
		{
			return i_data_dir + "/" + _rule_name + "/_WorldRule.lua";
		}

		/// <summary>
		/// ローカルルールファイルパスを取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ローカルルールファイルパス</returns>
		public static string GetLocalRuleFilepath(string _rule_name)
		{
			return i_data_dir + "/" + _rule_name + "/_LocalRule.lua";
		}

		/// <summary>
		/// ルールが存在するか
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns></returns>
		public static bool IsExistRule(string _rule_name)
		{
			// A rule counts only when all three files exist in its folder. A folder holding only
			// some of them is left out of the rule list.
			return File.Exists(GetRuleInfoFilepath(_rule_name))
				&& File.Exists(GetWorldRuleFilepath(_rule_name))
				&& File.Exists(GetLocalRuleFilepath(_rule_name));
		}

		/// <summary>
		/// 利用可能なルールのリストを取得する
		/// </summary>
		/// <returns>利用可能なルールのリスト</returns>
		public static string[] GetRules()
		{
			// This is null until the first rebuild. The watcher starts flagged, so this call fills
			// it.
			i_data_watcher.UpdateIfNeed();
			return i_rules;
		}

		/// <summary>
		/// ルール情報を読み込む
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ルール情報、失敗したらnull</returns>
		public static RuleInfo LoadRuleInfo(string _rule_name)
		{
			var info = LoadYaml<RuleInfo>(GetRuleInfoFilepath(_rule_name));
			if (info == null)
				return null;
			// The name comes from the folder and replaces any name read from the YAML, so it
			// always matches the key used in the lists.
			info.name = _rule_name;
			return info;
		}

		/// <summary>
		/// ステージ情報の基軸となるディレクトリパスを取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ステージ情報の基軸となるディレクトリパス</returns>
		public static string GetStageBaseDir(string _rule_name)
		{
			return i_data_dir + "/" + _rule_name + "/Stages";
		}

		/// <summary>
		/// ステージファイルのパスを取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <param name="_stage_name">ステージ名</param>
		/// <returns>ステージファイルのパス</returns>
		public static string GetStageFilepath(string _rule_name, string _stage_name)
		{
			return GetStageBaseDir(_rule_name) + "/" + _stage_name + ".lua";
		}

		/// <summary>
		/// ステージが存在するか確認する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <param name="_stage_name">ステージ名</param>
		/// <returns></returns>
		public static bool IsExistStage(string _rule_name, string _stage_name)
		{
			return File.Exists(GetStageFilepath(_rule_name, _stage_name));
		}

		/// <summary>
		/// ステージの一覧を取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ステージの一覧、失敗したら空配列</returns>
		public static string[] GetStages(string _rule_name)
		{
			i_data_watcher.UpdateIfNeed();
			// A rule dropped in the last rebuild has no key here, so callers get a new empty array
			// rather than null.
			if (!i_stage_dic.ContainsKey(_rule_name))
				return new string[]{};
			return i_stage_dic[_rule_name];
		}

		/// <summary>
		/// テーマフォルダのパスを取得する
		/// </summary>
		/// <param name="_theme_name">テーマ名</param>
		/// <returns>テーマフォルダのパス</returns>
		public static string GetThemeDir(string _theme_name)
		{
			return i_theme_dir + "/" + _theme_name;
		}

		/// <summary>
		/// テーマ情報ファイルのパスを取得する
		/// </summary>
		/// <param name="_theme_name">テーマ名</param>
		/// <returns>テーマ情報ファイルのパス</returns>
		public static string GetThemeInfoFilepath(string _theme_name)
		{
			return GetThemeDir(_theme_name) + "/_Info.yaml";
		}

		/// <summary>
		/// テーマスクリプトファイルのパスを取得する
		/// </summary>
		/// <param name="_theme_name">テーマ名</param>
		/// <returns>テーマスクリプトファイルのパス</returns>
		public static string GetThemeFilepath(string _theme_name)
		{
			return GetThemeDir(_theme_name) + "/_Theme.lua";
		}

		/// <summary>
		/// テーマが存在するか確認する
		/// </summary>
		/// <param name="_theme_name">テーマ名</param>
		/// <returns></returns>
		public static bool IsExistTheme(string _theme_name)
		{
			return File.Exists(GetThemeInfoFilepath(_theme_name))
				&& File.Exists(GetThemeFilepath(_theme_name));
		}

		/// <summary>
		/// テーマの一覧を取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>テーマの一覧、失敗したら空配列</returns>
		public static string[] GetThemes(string _rule_name)
		{
			// Both watchers are checked because UpdateData rebuilds the theme dictionary. A change
			// under either folder therefore needs a rebuild.
			i_data_watcher.UpdateIfNeed();
			i_theme_watcher.UpdateIfNeed();
			if (!i_theme_dic.ContainsKey(_rule_name))
				return new string[] { };
			return i_theme_dic[_rule_name];
		}

		/// <summary>
		/// テーマ情報を読み込む
		/// </summary>
		/// <param name="_theme_name">テーマ名</param>
		/// <returns>テーマ情報、失敗したらnull</returns>
		public static ThemeInfo LoadThemeInfo(string _theme_name)
		{
			var info = LoadYaml<ThemeInfo>(GetThemeInfoFilepath(_theme_name));
			if (info == null)
				return null;
			info.name = _theme_name;
			return info;
		}

		/// <summary>
		/// ウォーカーフォルダのパスを取得する
		/// </summary>
		/// <param name="_name">ウォーカー名</param>
		/// <returns>ウォーカーフォルダのパス</returns>
		public static string GetWalkerDir(string _name)
		{
			// A null or empty name gives an empty string instead of a path inside the walker
			// folder.
			return (_name != null && 1 <= _name.Length) ? i_walker_dir + "/" + _name : "";
		}

		/// <summary>
		/// ウォーカーファイルのパスを取得する
		/// </summary>
		/// <param name="_name">ウォーカー名</param>
		/// <param name="_method">Lua名</param>
		/// <returns>ウォーカーファイルのパス</returns>
		public static string GetWalkerFilepath(string _name, string _method)
		{
			return GetWalkerDir(_name) + "/" + _method + ".lua";
		}

		/// <summary>
		/// ウォーカーのファイルが存在するか確認する
		/// </summary>
		/// <param name="_name">ウォーカー名</param>
		/// <param name="_method">Lua名</param>
		/// <returns></returns>
		public static bool IsExistWalkerFile(string _name, string _method)
		{
			return File.Exists(GetWalkerFilepath(_name, _method));
		}

		/// <summary>
		/// ウォーカーが存在するか確認する
		/// </summary>
		/// <param name="_name">ウォーカー名</param>
		/// <returns></returns>
		public static bool IsExistWalker(string _name)
		{
			return Directory.Exists(GetWalkerDir(_name));
		}

		/// <summary>
		/// ウォーカー名のリストを取得する
		/// </summary>
		/// <returns>ウォーカー名のリスト</returns>
		public static string[] GetWalkers()
		{
			i_walker_watcher.UpdateIfNeed();
			return i_walkers;
		}

		#endregion  // --- インターフェース：プロパティ



		#region メソッド

		/// <summary>
		/// データを更新する
		/// </summary>
		private static void UpdateData()
		{
			// Rules are listed first, because the stage and theme dictionaries take exactly these
			// names as keys. Both dictionaries are replaced whole rather than edited, so a reader
			// holding the old one never sees it change.
			i_rules = GetValidRules();
			i_stage_dic = i_rules
				.Select(x => (x, GetValidStages(x)))
				.ToDictionary(x => x.Item1, x => x.Item2);
			i_theme_dic = i_rules
				.Select(x => (x, GetValidThemes(x)))
				.ToDictionary(x => x.Item1, x => x.Item2);
		}
		/// <summary>
		/// ウォーカー情報を更新する
		/// </summary>
		private static void UpdateWalker()
		{
			i_walkers = GetValidWalkers();
		}

		/// <summary>
		/// 利用可能なルールのリストを取得する
		/// </summary>
		/// <returns>利用可能なルール名のリスト</returns>
		private static string[] GetValidRules()
		{
			if (!Directory.Exists(i_data_dir))
				return new string[] { };
			// This keeps the last path component, so "X/Rule1" becomes "Rule1". The list stays in
			// the order GetDirectories returns, unsorted.
			return Directory.GetDirectories(i_data_dir)
				.Select(dir => Path.GetFileName(dir))
				.Where(name => IsExistRule(name))
				.ToArray();
		}

		/// <summary>
		/// ステージの一覧を取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>ステージ名の一覧</returns>
		private static string[] GetValidStages(string _rule_name)
		{
			string dir = GetStageBaseDir(_rule_name);
			if (!Directory.Exists(dir))
				return new string[] { };
			// "Stage01.lua" becomes "Stage01". The list stays in the order the file system
			// returns.
			return Directory.GetFiles(dir, "*.lua")
				.Select(path => Path.GetFileName(path))
				.Select(fname => fname.Substring(0, fname.LastIndexOf(".lua")))
				.ToArray();
		}

		/// <summary>
		/// テーマの一覧を取得する
		/// </summary>
		/// <param name="_rule_name">ルール名</param>
		/// <returns>テーマ名の一覧</returns>
		private static string[] GetValidThemes(string _rule_name)
		{
			// The rule info is loaded once per rule and shared by every theme check. If it fails
			// to load, IsSupport rejects every theme and the list is empty.
			var rule_info = LoadRuleInfo(_rule_name);

			return Directory.GetDirectories(i_theme_dir)
				.Select(dir => Path.GetFileName(dir))
				.Where(name => IsExistTheme(name))
				.Where(name => IsSupport(rule_info, name))
				.ToArray();
		}

		/// <summary>
		/// ウォーカー名のリストを取得する
		/// </summary>
		/// <returns>ウォーカー名のリスト</returns>
		private static string[] GetValidWalkers()
		{
			// Any subfolder counts as a walker here, whether or not it holds scripts. Unlike rules
			// and stages, this list is sorted.
			var wkrs = Directory.GetDirectories(i_walker_dir)
				.Select(path => Path.GetFileName(path))
				.ToArray();
			System.Array.Sort(wkrs);
			return wkrs;
		}

		/// <summary>
		/// ファイルを読み込む
		/// </summary>
		/// <typeparam name="T">読み込むオブジェクトの型</typeparam>
		/// <param name="_filename">ファイル名</param>
		/// <returns>オブジェクト</returns>
		private static T LoadYaml<T>(string _filename)
		{
			// Any exception, such as a missing file or a YAML syntax error, is logged and gives
			// default(T), which is null for the info classes.
			T res = default(T);
			try
			{
				using (var reader = new StreamReader(_filename))
				{
					// No naming convention is set, so YAML keys have to match the property names
					// as written, such as "name" and "version".
					Deserializer deserializer = new Deserializer();
					res = deserializer.Deserialize<T>(reader);
				}
			}
			catch
			{
				s_log.Error("LoadYaml", "load failed. filename=" + Sc.Dir.SPath(_filename), false);
			}
			return res;
		}

		/// <summary>
		/// テーマがルールに対応しているか確認する
		/// </summary>
		/// <param name="_rule">ルール情報</param>
		/// <param name="_theme_name">テーマ名</param>
		/// <returns></returns>
		private static bool IsSupport(RuleInfo _rule, string _theme_name)
		{
			var theme = LoadThemeInfo(_theme_name);
			if (theme == null || _rule == null)
				return false;
			foreach (var rule in theme.rules)
			{
				// The first entry with the rule's name decides. Only as many version numbers as
				// the theme lists are compared. A theme listing 1,2 fits rule versions 1,2 and
				// 1,2,7 but not 1,3 or 1, and an empty list fits any version.
				if (_rule.name == rule.name)
				{
					for (int i = 0; i < rule.version.Count; ++i)
						if (i >= _rule.version.Count || _rule.version[i] != rule.version[i])
							return false;
					return true;
				}
			}
			// A theme that does not name the rule is rejected.
			return false;
		}

		#endregion	// --- メソッド
	}
}
