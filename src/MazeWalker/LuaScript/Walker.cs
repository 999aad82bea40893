/*
 * Runs a walker's Lua scripts in the local VM: a Start file once when the walker is chosen and an
 * Action file each time an action is requested. Start sets the active flag from whether an Action
 * file exists, so a walker without Action can be started but is never active. Action loads and
 * runs the Action file again on every call, then reads its returned values as an action name and
 * an optional target name.
 */
using UnityEngine;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// ウォーカー用Lua管理
	/// </summary>
	public static class Walker
	{
		#region 定数・静的変数

		public const string C_LuaFile_Start = "Start";
		public const string C_LuaFile_Action = "Action";

		/// <summary>
		/// ログライター
		/// </summary>
		private static Sc.LogWriter i_log = Sc.LogWriter.Create(null, "WalkerScript");

		/// <summary>
		/// 使ってるウォーカー名
		/// </summary>
		private static string i_walkername = null;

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
		/// 開始時の呼び出しを受ける
		/// </summary>
		/// <param name="_name">ウォーカー名</param>
		/// <returns>成否フラグ</returns>
		public static bool Start(string _name)
		{
			// The name is cleared first, so a rejected name or a failed Start script leaves no
			// walker selected.
			i_walkername = null;
			if (_name == null || _name.Length < 1)
				return i_log.Error(C_LuaFile_Start, "name=(null)", false);
			// Here active means the Action file exists; the Start file is optional.
			i_is_active.val = FileLister.IsExistWalkerFile(_name, C_LuaFile_Action);
			if (FileLister.IsExistWalkerFile(_name, C_LuaFile_Start))
			{
				VM.LocalVM.SI.ClearInstance();
				string filepath = FileLister.GetWalkerFilepath(_name, C_LuaFile_Start);
				object[] vs0;
				// Start fails when loading fails or the script's returned value is false or nil.
				if (Sc.Cres.IsFalseOrNil(VM.LocalVM.SI.cres.Load(out vs0, filepath), vs0))
					return i_log.Error(C_LuaFile_Start
						, "load failed. file=" + Sc.Dir.SPath(filepath), false);
			}
			// The config walker name is saved only after Start succeeds.
			i_walkername = _name;
			Config.SetWalkername(_name);
			return true;
		}

		/// <summary>
		/// ウォーカーを使用しているか確認する
		/// </summary>
		/// <param name="_name">ウォーカー名</param>
		/// <returns>ウォーカーを使用しているか</returns>
		public static bool IsActive(string _name)
		{
			if (_name == null || _name.Length < 1)
				return i_log.Error("IsActive", "invalid argument. name=" + _name, false);
			return is_active && i_walkername == _name;
		}

		/// <summary>
		/// 使用しているウォーカー名を取得する
		/// </summary>
		/// <returns>使用しているウォーカー名</returns>
		public static string GetActiveName()
		{
			if (i_walkername == null)
				return "---";
			return i_walkername;
		}

		/// <summary>
		/// ウォーカー名が適切に選択されているか確認する
		/// </summary>
		/// <returns>ウォーカー名が適切に選択されているとき真</returns>
		public static bool IsValidNameSelected()
		{
			return FileLister.IsExistWalker(Config.data.walkername);
		}

		/// <summary>
		/// 行動して成否フラグを返す
		/// </summary>
		/// <param name="_act">行動名</param>
		/// <param name="_obj">対象物名</param>
		/// <returns>成否フラグ</returns>
		public static bool Action(out string _act, out string _obj)
		{
			_act = _obj = null;
			// Uses the name stored by Start. If no Start has succeeded, the name is null and
			// GetWalkerDir gives "", so the path checked is "/Action.lua".
			if (!FileLister.IsExistWalkerFile(i_walkername, C_LuaFile_Action))
				return i_log.Error(C_LuaFile_Action, "not exist.", false);
			VM.LocalVM.SI.UpdateInstance();
			string filepath = FileLister.GetWalkerFilepath(i_walkername, C_LuaFile_Action);
			object[] vs0;
			// Unlike Start, only the load result is checked here, and the returned values are
			// inspected below.
			if (!VM.LocalVM.SI.cres.Load(out vs0, filepath))
				return i_log.Error(C_LuaFile_Action
					, "load failed. file=" + Sc.Dir.SPath(filepath), false);
			try
			{
				// The first returned value must be a string, and a second is taken as the target
				// when present. A script returning only "walk" gives _act "walk" and _obj null. A
				// non-string value or an empty result throws, and the catch below handles it.
				_act = (string)vs0[0];
				_obj = (vs0.Length < 2) ? null : (string)vs0[1];
			}
			catch
			{
				// _act may already be set here even though the method returns false.
				i_log.Error(C_LuaFile_Action, "invalid values.", false);
				return false;
			}
			return true;
		}

		#endregion	// --- メソッド
	}
}
