/*
 * Loads a rule's world-rule Lua script into the shared world VM and tracks which rule, if any, is
 * active. Load first drops any active stage and theme and resets the VM, so no stage or theme
 * script from an earlier rule stays loaded beside the new rule. Only when the script loads are the
 * name, the active flag and the config rule name set. QuestInit then calls a Lua function in that
 * loaded script.
 */
using UnityEngine;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// ルール用Lua管理
	/// </summary>
	public static class Rule
	{
		#region 定数・静的変数

		private const string C_LuaFunc_QuestInit = "rule.QuestInit";

		/// <summary>
		/// ログライター
		/// </summary>
		private static Sc.LogWriter i_log = Sc.LogWriter.Create(null, "RuleScript");

		/// <summary>
		/// 読み込んでいるルール名
		/// </summary>
		private static string i_rulename = null;

		/// <summary>
		/// 読み込んでいるかフラグ
		/// </summary>
		private static Sc.xBool i_is_active = Sc.xBool.Create("is_active", false);

		#endregion  // --- 定数・静的変数



		#region インターフェース：プロパティ

		/// <summary>
		/// 読み込んでいるかフラグを取得する
		/// </summary>
		public static bool is_active { get { return i_is_active.is_true; } }

		#endregion  // --- インターフェース：プロパティ



		#region メソッド

		/// <summary>
		/// 読み込む
		/// </summary>
		/// <param name="_name">ルール名</param>
		/// <returns>成功フラグ</returns>
		public static bool Load(string _name = null)
		{
			// Order matters: Theme.Inactivate may call the theme's Lua term function, which needs
			// the VM to still hold the theme, so the reset comes after it.
			Stage.Inactivate();
			Theme.Inactivate();
			VM.WorldVM.SI.Reset();

			// With no name given, the rule saved in config is loaded again.
			if (_name == null)
				_name = Config.data.rulename;

			if (VM.WorldVM.SI.cres.Load(FileLister.GetWorldRuleFilepath(_name)))
			{
				i_rulename = _name;
				i_is_active.True();
				Config.SetRulename(_name);
				return true;
			}
			// A failed load also clears the previous rule name, so IsActive and GetActiveName show
			// nothing loaded, matching the VM that was already reset.
			i_rulename = null;
			i_is_active.False();
			return false;
		}

		/// <summary>
		/// ルールを使用しているか確認する
		/// </summary>
		/// <param name="_name">ルール名</param>
		/// <returns>ルールを使用しているか</returns>
		public static bool IsActive(string _name)
		{
			// A null or empty name is rejected through the error log rather than compared.
			if (_name == null || _name.Length < 1)
				return i_log.Error("IsActive", "invalid argument. name=" + _name, false);
			return is_active && i_rulename == _name;
		}

		/// <summary>
		/// 使用しているルール名を取得する
		/// </summary>
		/// <returns>使用しているルール名</returns>
		public static string GetActiveName()
		{
			// "---" stands in for the name when no rule is loaded.
			if (i_rulename == null)
				return "---";
			return i_rulename;
		}

		/// <summary>
		/// ルール名が適切に選択されているか確認する
		/// </summary>
		/// <returns>ルール名が適切に選択されているとき真</returns>
		public static bool IsValidNameSelected()
		{
			return FileLister.IsExistRule(Config.data.rulename);
		}

		/// <summary>
		/// クエストを初期化する
		/// </summary>
		/// <returns>成功フラグ</returns>
		public static bool QuestInit()
		{
			object[] vs0;
			// The quest init fails when the Lua call fails or its result is false or nil, as
			// judged by Sc.Cres.IsFalseOrNil.
			if (Sc.Cres.IsFalseOrNil(VM.WorldVM.SI.cres.Call(out vs0, C_LuaFunc_QuestInit), vs0))
				return false;
			return true;
		}

		#endregion	// --- メソッド
	}
}
