/*
 * Loads a stage Lua script into the shared world VM, runs its maze generation with a seed, and
 * tracks which stage is active. Generate is the only way to become active: the script must load
 * and its maze function must return something other than false or nil. Only then are the name, the
 * flag and the config stage name updated, and any failure clears both. The stage path is built
 * from the rule name in Config, not from Rule's active name.
 */
using UnityEngine;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// ステージ用Lua管理
	/// </summary>
	public static class Stage
	{
		#region 定数・静的変数

		private const string C_LuaFunc_GenerateMaze = "stage.GenerateMaze";
		private const string C_LuaFunc_RoundSetup = "stage.RoundSetup";
		private const string C_LuaFunc_RoundWalkerAction = "stage.RoundWalkerAction";
		private const string C_LuaFunc_RoundNext = "stage.RoungNext";

		/// <summary>
		/// ログライター
		/// </summary>
		private static Sc.LogWriter i_log = Sc.LogWriter.Create(null, "StageScript");

		/// <summary>
		/// 使ってるステージ名
		/// </summary>
		private static string i_stagename = null;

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
		/// 指示される名前のステージを作成する
		/// </summary>
		/// <param name="_name">ステージ名</param>
		/// <param name="_seed">種</param>
		/// <returns>成功フラグ</returns>
		public static bool Generate(string _name, int _seed)
		{
			// Short-circuit: the maze function is called only when the stage script has loaded.
			if (Load(_name) && GenerateMaze(_seed))
			{
				i_stagename = _name;
				i_is_active.True();
				Config.SetStagename(_name);
				return true;
			}
			// A failed Generate also clears a stage that was active before.
			i_stagename = null;
			i_is_active.False();
			return false;
		}

		/// <summary>
		/// ステージを使用しているか確認する
		/// </summary>
		/// <param name="_name">ステージ名</param>
		/// <returns>ステージを使用しているか</returns>
		public static bool IsActive(string _name)
		{
			// A null or empty name is rejected through the error log rather than compared.
			if (_name == null || _name.Length < 1)
				return i_log.Error("IsActive", "invalid argument. name=" + _name, false);
			return is_active && i_stagename == _name;
		}

		/// <summary>
		/// ステージの使用を解除する
		/// </summary>
		public static void Inactivate()
		{
			// Rule.Load calls this before it resets the VM; it clears only this class's state and
			// calls no Lua.
			i_stagename = null;
			i_is_active.False();
		}

		/// <summary>
		/// 使用しているステージ名を取得する
		/// </summary>
		/// <returns>使用しているステージ名</returns>
		public static string GetActiveName()
		{
			if (i_stagename == null)
				return "---";
			return i_stagename;
		}

		/// <summary>
		/// ステージ名が適切に選択されているか確認する
		/// </summary>
		/// <returns>ステージ名が適切に選択されているとき真</returns>
		public static bool IsValidNameSelected()
		{
			// Checks the stage file under the config rule for the config stage name, so both must
			// be set for this to be true.
			return FileLister.IsExistStage(Config.data.rulename, Config.data.stage.name);
		}

		/// <summary>
		/// ステージファイルを読み込む
		/// </summary>
		/// <param name="_name">ステージ名</param>
		/// <returns>成功フラグ</returns>
		private static bool Load(string _name)
		{
			if (_name == null)
				return i_log.Error("Load", "name=(null)", false);
			// The path uses Config.data.rulename, so the stage is looked up under the rule saved
			// in config.
			if (!VM.WorldVM.SI.cres.Load(FileLister.GetStageFilepath(Config.data.rulename, _name)))
				return false;
			return true;
		}

		/// <summary>
		/// 指定した種を使った迷路を作る
		/// </summary>
		/// <param name="_seed">種</param>
		/// <returns>成否フラグ</returns>
		private static bool GenerateMaze(int _seed)
		{
			object[] vs0;
			// The seed is the only argument to the Lua maze function, and a false or nil result is
			// logged as a failure.
			if (Sc.Cres.IsFalseOrNil(VM.WorldVM.SI.cres.Call(out vs0, C_LuaFunc_GenerateMaze, _seed), vs0))
				return i_log.Error("GenerateMaze", "failed.", false);
			return true;
		}

		#endregion	// --- メソッド
	}
}
