/*
 * Loads a theme Lua script into the shared world VM and tracks the active theme, with calls into
 * the theme's init and term Lua functions. Load only loads the script and records the name. Init
 * is a separate call. Inactivate runs term only while a theme is active, then clears the state
 * whatever term returned, and reports whether term succeeded. IsValidNameSelected accepts the
 * config theme only when FileLister lists it for the config rule.
 */
using UnityEngine;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// テーマ用Lua管理
	/// </summary>
	public static class Theme
	{
		#region 定数・静的変数

		private const string C_LuaFunc_Init = "theme.Init";
		private const string C_LuaFunc_Term = "theme.Term";

		/// <summary>
		/// ログライター
		/// </summary>
		private static Sc.LogWriter i_log = Sc.LogWriter.Create(null, "ThemeScript");

		/// <summary>
		/// 使ってるテーマ名
		/// </summary>
		private static string i_themename = null;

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
		/// <param name="_name">テーマ名</param>
		/// <returns>成功フラグ</returns>
		public static bool Load(string _name = null)
		{
			// With no name given, the theme saved in config is loaded.
			if (_name == null)
				_name = Config.data.themename;
			if (VM.WorldVM.SI.cres.Load(FileLister.GetThemeFilepath(_name)))
			{
				i_themename = _name;
				i_is_active.True();
				Config.SetThemename(_name);
				return true;
			}
			// A failed load clears the name and flag, so an earlier theme no longer counts as
			// active.
			i_themename = null;
			i_is_active.False();
			return false;
		}

		/// <summary>
		/// テーマを使用しているか確認する
		/// </summary>
		/// <param name="_name">テーマ名</param>
		/// <returns>テーマを使用しているか</returns>
		public static bool IsActive(string _name)
		{
			if (_name == null || _name.Length < 1)
				return i_log.Error("IsActive", "invalid argument. name=" + _name, false);
			return is_active && i_themename == _name;
		}

		/// <summary>
		/// テーマの使用を解除する
		/// </summary>
		public static bool Inactivate()
		{
			bool res = true;
			// Term runs only when a theme is active, so a term function is never called when no
			// theme script was recorded as loaded.
			if(is_active)
				res = Term();
			// State is cleared even when Term fails, so a failing term never leaves the theme
			// marked active.
			i_themename = null;
			i_is_active.False();
			return res;
		}

		/// <summary>
		/// 使用しているテーマ名を取得する
		/// </summary>
		/// <returns>使用しているテーマ名</returns>
		public static string GetActiveName()
		{
			// "---" stands in for the name when no theme is loaded.
			if (i_themename == null)
				return "---";
			return i_themename;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <returns>成功フラグ</returns>
		public static bool Init()
		{
			object[] vs0;
			// Init fails when the Lua call fails or its result is false or nil.
			if (Sc.Cres.IsFalseOrNil(VM.WorldVM.SI.cres.Call(out vs0, C_LuaFunc_Init), vs0))
				return false;
			return true;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		/// <returns>成功フラグ</returns>
		public static bool Term()
		{
			object[] vs0;
			if (Sc.Cres.IsFalseOrNil(VM.WorldVM.SI.cres.Call(out vs0, C_LuaFunc_Term), vs0))
				return false;
			return true;
		}

		/// <summary>
		/// テーマ名が適切に選択されているか確認する
		/// </summary>
		/// <returns>テーマ名が適切に選択されているとき真</returns>
		public static bool IsValidNameSelected()
		{
			// GetThemes first refreshes the data and theme lists if their watchers saw changes. It
			// returns an empty array for an unknown rule, which makes this false.
			var themes = FileLister.GetThemes(Config.data.rulename);
			foreach (var theme in themes)
				if (theme == Config.data.themename)
					return true;
			return false;
		}

		#endregion	// --- メソッド
	}
}
