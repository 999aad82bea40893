/*
 * Guards a refresh callback with a dirty flag that a FileSystemWatcher sets whenever a name under
 * the base directory changes. The flag starts set, so the first UpdateIfNeed runs the callback,
 * and later calls run it again only after a watcher event. The flag is read and written under one
 * lock, because the callback runs on the caller's thread while watcher events arrive on other
 * threads.
 */
using System.IO;

namespace MazeWalker.LuaScript
{
	/// <summary>
	/// ファイル更新監視子
	/// </summary>
	public class UpdateWatcher
	{
		public UpdateWatcher(string _base_dir, System.Action _act)
		{
			i_base_dir = _base_dir;
			i_lock = new object();
			// Starts dirty so the first query fills the cached lists.
			i_be_update = true;
			i_watcher = StartWatcher(i_base_dir);
			i_act_update = _act;
		}


		/// <summary>
		/// 必要なら再取得を行う
		/// </summary>
		public void UpdateIfNeed()
		{
			lock (i_lock)
			{
				if (i_be_update)
				{
					// The callback runs inside the lock, so an event that arrives during the
					// refresh waits and then marks the flag dirty again instead of being lost.
					i_act_update();
					i_be_update = false;
				}
			}
		}



		#region メソッド

		/// <summary>
		/// ファイルシステム監視子を開始する
		/// </summary>
		/// <param name="_path">監視パス</param>
		/// <returns></returns>
		private FileSystemWatcher StartWatcher(string _path)
		{
			// Only file and directory name changes are watched, including those in subdirectories.
			FileSystemWatcher tmp = new FileSystemWatcher
			{
				Path = _path,
				NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName,
				Filter = "*.*",
				IncludeSubdirectories = true
			};

			tmp.Changed += new FileSystemEventHandler(EvWatcher);
			tmp.Created += new FileSystemEventHandler(EvWatcher);
			tmp.Deleted += new FileSystemEventHandler(EvWatcher);
			tmp.Renamed += new RenamedEventHandler(EvWatcher);

			tmp.EnableRaisingEvents = true;

			return tmp;
		}

		/// <summary>
		/// イベントハンドラー
		/// </summary>
		/// <param name="_src">発動元</param>
		/// <param name="_e">イベント</param>
		private void EvWatcher(object _src, FileSystemEventArgs _e)
		{
			// Only sets the flag; the actual refresh waits for the next UpdateIfNeed.
			lock (i_lock)
			{
				i_be_update = true;
			}
		}

		#endregion // --- メソッド



		#region メンバ変数

		// ベースとなるフォルダパス
		private string i_base_dir;

		// ロック
		private object i_lock;

		// 更新フラグ
		private bool i_be_update;

		// 監視子
		private FileSystemWatcher i_watcher;

		// 更新アクション
		private System.Action i_act_update;

		#endregion // --- メンバ変数
	}
}
