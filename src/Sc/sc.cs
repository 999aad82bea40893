/*
 * Sets up a Unity application from Lua configuration and provides logging and file-writing
 * helpers. Env.Init hooks the quit request, installs AutoLogger, builds the shared Cres named
 * "env", and then reads the window and GUI tables from it. SetDefaultSettingUI applies the stored
 * GUI values, so it needs Init to have run first. Unity log output passes through
 * CustomLogHandler, which adds a time prefix, and is also appended as CSV records to the dated
 * file of TextLogWriter.std, built with CsvWriter, DateFile and Dir. LogWriter formats
 * module-tagged messages and reads its warning and debug switches from Env.cres on first use.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using XLua;

namespace Sc {
	// -------- #### --------	--  Env  -- --

	/// 環境設定＆グローバル変数管理クラス
	public class Env {

		/// ウィンドウの設定
		private class CfgWindow {
			/// <summary>
			/// Key of the Lua table that InitWindow reads into an instance of this class.
			/// </summary>
			public const string C_TableName = "sc.window";

			public int    screen_width = 1600;
			public int    screen_height = 900;
			/// <summary>
			/// When null, InitWindow leaves the OS window caption alone; otherwise the caption
			/// becomes this title, a space, then Application.version.
			/// </summary>
			public string title;
			public bool   full_screen_mode;
		}

		/// GUIの設定
		private class CfgGui {
			/// <summary>
			/// Key of the Lua table InitGui loads; SetDefaultSettingUI applies font_size to seven
			/// skin styles.
			/// </summary>
			public const string C_TableName = "sc.gui";

			public int    font_size = 16;
		}

		// --------------------------------

		public const string C_EnvFilename = "config/lua/env.lua";

		/// <summary>
		/// With no object passed, the module name is just "Env(script)". InitEnvCres also binds
		/// this logger to the Lua global "log".
		/// </summary>
		private static LogWriter s_log = LogWriter.Create(null, "Env(script)");

		public static LogWriter log {
			get { return s_log; }
		}


		private static Cres s_cres = null;

		/// <summary>
		/// Creates the shared Cres on first access, so LogWriter can read its switches even before
		/// Init runs.
		/// </summary>
		public static Cres cres {
			get {
				if (s_cres != null) return s_cres;

				// Resourcesの初期化
				return CreateCres();
			}
		}
		
		//-------- #### --------	--  Init  -- --
		
		public static bool Init() {
			// 終了時のコールバックを設定
			Application.wantsToQuit += WantsToQuit;

			// 自動ログ
			if (!AutoLogger.Regist()) return false;

			// Cresの初期化
			if (CreateCres() == null) return false;

			// Windowの初期化
			if (!InitWindow()) return false;

			// GUIの初期化
			if (!InitGui()) return false;

			// Reached only if every earlier step returned true; the first false stops the
			// sequence. The order matters because InitWindow and InitGui read s_cres directly, and
			// CreateCres must assign it first.
			return true;
		}

		/// <summary>
		/// Assigned only by InitGui and read by SetDefaultSettingUI.
		/// </summary>
		private static CfgGui s_gui;
		/// <summary>
		/// Null when the font resource failed to load, in which case the skin keeps its own font.
		/// </summary>
		private static Font  s_font;
		
		/// <summary>
		/// Makes the skin setup run once; later calls only reset GUI.backgroundColor.
		/// </summary>
		private static bool s_default_setting_called = false;

		/// <summary>
		/// Uses GUI.skin, so it must be called from GUI code.
		/// </summary>
		public static void SetDefaultSettingUI() {
			if (!s_default_setting_called) {
				s_default_setting_called = true;

				// default GUI設定
				if (s_font != null) GUI.skin.font = s_font;

				// Dereferences s_gui, which stays null until InitGui has run.
				int font_size = s_gui.font_size;

				GUI.skin.box.fontSize = font_size;
				GUI.skin.button.fontSize = font_size;
				GUI.skin.label.fontSize = font_size;
				GUI.skin.textArea.fontSize = font_size;
				GUI.skin.textField.fontSize = font_size;
				GUI.skin.toggle.fontSize = font_size;
				GUI.skin.window.fontSize = font_size;

				RapidGUI.RGUI.PrefixLabelSetting.width = 80;
				RapidGUI.RGUI.fieldWidthMin = GUILayout.MinWidth(30);

				GUI.skin.box.margin.top = 4;
				GUI.skin.box.margin.bottom = 0;
				GUI.skin.box.padding.top = 0;
				GUI.skin.box.padding.bottom = 0;
				GUI.skin.box.padding.right = 4;
				GUI.skin.box.padding.left = 4;
				// A 1x1 texture of dark cyan at 30% opacity fills the whole box background with
				// one colour.
				GUI.skin.box.normal.background = MakeTex(1, 1, new Color(0, 0.4f, 0.4f, 0.3f));

				GUI.skin.button.margin.top = 4;
				GUI.skin.button.margin.bottom = 0;
				GUI.skin.button.padding.top = 0;
				GUI.skin.button.padding.bottom = 0;
				GUI.skin.button.padding.right = 4;
				GUI.skin.button.padding.left = 4;

				GUI.skin.label.margin.top = 4;
				GUI.skin.label.margin.bottom = 0;
				GUI.skin.label.padding.top = 0;
				GUI.skin.label.padding.bottom = 0;
				GUI.skin.label.padding.left = 4;
				GUI.skin.label.padding.right = 0;

				GUI.skin.horizontalSlider.margin.top = 8;
				GUI.skin.horizontalSlider.margin.bottom = 0;
				GUI.skin.horizontalSlider.padding.top = 0;
				GUI.skin.horizontalSlider.padding.bottom = 0;
				// The slider track gets the same colour through a separate texture.
				GUI.skin.horizontalSlider.normal.background = MakeTex(1, 1, new Color(0, 0.4f, 0.4f, 0.3f));

				GUI.skin.textField.margin.top = 4;
				GUI.skin.textField.margin.bottom = 0;
				GUI.skin.textField.padding.top = 0;
				GUI.skin.textField.padding.bottom = 0;
				GUI.skin.textField.padding.left = 4;
				GUI.skin.textField.padding.right = 4;

				GUI.skin.toggle.margin.top = 4;

				GUI.skin.window.margin.top = 20;
				GUI.skin.window.margin.bottom = 20;
				// The top padding and border leave room for the window title, which is centred by
				// the alignment below.
				GUI.skin.window.padding.top = 17;
				GUI.skin.window.padding.bottom = 0;
				GUI.skin.window.padding.left = 0;
				GUI.skin.window.padding.right = 0;
				GUI.skin.window.border.top = 20;
				GUI.skin.window.alignment = TextAnchor.UpperCenter;

				RapidGUI.RGUI.SliderSetting.minWidth = 100;
				RapidGUI.RGUI.SliderSetting.fieldWidth = 60;
			}

			// Outside the one-time block, so this runs on every call.
			GUI.backgroundColor = Color.cyan;
		}
		/// <summary>
		/// Fills width*height pixels with one colour; Apply uploads the pixel data so the texture
		/// can be drawn.
		/// </summary>
		private static Texture2D MakeTex(int width, int height, Color col) {
			Color[] pix = new Color[width * height];

			for (int i = 0; i < pix.Length; i++) {
				pix[i] = col;
			}

			Texture2D result = new Texture2D(width, height);
			result.SetPixels(pix);
			result.Apply();

			return result;
		}

		//-------- #### --------	--  Window  -- --

		[DllImport("user32.dll", EntryPoint="SetWindowText")]
		public static extern bool SetWindowText(IntPtr hwnd, string lpString);

		/// <summary>
		/// A null class name makes FindWindow match a top-level window by its title alone.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="FindWindow")]
		public static extern IntPtr FindWindow(string className, string windowName);

		/// <summary>
		/// Setting this false makes WantsToQuit return false, and Unity then cancels the quit
		/// request.
		/// </summary>
		public static bool enable_exitting = true;

		private static bool WantsToQuit() {
			return enable_exitting;
		}

		//-------- #### --------	--  Cres  -- --
		
		private static Cres CreateCres() {
			// A second call returns the instance from the first, so Init and the cres getter share
			// one Cres.
			if (s_cres != null) return s_cres;

			s_cres = Cres.Create("env");

			// envテーブルを設定する。
			s_cres.InitProc(InitEnvCres, C_EnvFilename);

			return s_cres;
		}

		/// env.luaの内容を更新する
		private static bool InitEnvCres(Cres _cres) {
			// ローカル環境を作る
			_cres.DoString(
				"_G.CS = nil"
			);

			// 特定のクラスの操作
			_cres.lua.Global.Set<String, LogWriter>("log", s_log);

			// The Lua state ends up with CS cleared to nil and the Env logger bound as the global
			// log. Returning true reports success to InitProc.
			return true;
		}
		
		//-------- #### --------	--  Window初期化  -- --

		private static bool InitWindow() {
			CfgWindow cfg = s_cres.Get<CfgWindow>(CfgWindow.C_TableName, true);

			// With a title set, the caption reads as the title followed by the version, separated
			// by one space.
			if (cfg.title != null) {
				// The window is looked up by its current title, Application.productName. If none
				// matches, FindWindow gives a null handle and the SetWindowText result is ignored.
				Env.SetWindowText(Env.FindWindow(null, Application.productName), cfg.title + " " + Application.version);
			}
			// True requests full screen; false gives a window of the configured size.
			Screen.SetResolution(cfg.screen_width, cfg.screen_height, cfg.full_screen_mode);

			return true;
		}

		
		//-------- #### --------	--  GUI初期化  -- --
		
		private static bool InitGui() {
			s_gui = s_cres.Get<CfgGui>(CfgGui.C_TableName, true);

			// The path is relative to a Resources folder and omits the extension, as
			// Resources.Load requires.
			s_font = Resources.Load<Font>("Fonts/HackGenNerdConsole-Regular");
			if (s_font == null) {
				// A missing font is only logged; InitGui still returns true.
				Debug.Log("font=(null)");
			}

			return true;
		}    
	}

	//-------- #### --------	--  AutoLogger  -- --

	public class AutoLogger {
		/// <summary>
		/// Wraps Unity's current log handler so console text gets a time prefix. It also subscribes
		/// to the threaded message event so messages from any thread go to TextLogWriter.std. It
		/// always returns true.
		/// </summary>
		public static bool Regist() {
			Debug.unityLogger.logHandler = new CustomLogHandler(Debug.unityLogger.logHandler);
			Application.logMessageReceivedThreaded += LogCallbackFunction;

			// ログ初期化
			TextLogWriter.std.dirname = Dir.MakePath("log/");

			// std starts with dirname "log". The line above replaces it with startup path +
			// "log/", and MakePath creates that folder.
			return true;
		}

		/// <summary>
		/// Serializes callbacks arriving on different threads around the shared std writer.
		/// </summary>
		private static object s_lock = new object();
	
		private static void LogCallbackFunction(string _condition, string _stack_trace, LogType _type) {
			lock (s_lock) {
				// Passing false writes only the text as a single field, with no date or time
				// columns.
				TextLogWriter.std.Write(_condition, false);
			}
        }
		
		/// <summary>
		/// Only LogFormat changes the text; LogException passes the exception through unchanged.
		/// </summary>
		private class CustomLogHandler : ILogHandler {
			private readonly ILogHandler i_log_handler;
			
			public CustomLogHandler(ILogHandler _log_handler) {
				i_log_handler = _log_handler;
			}
			
			public void LogFormat(LogType _type, UnityEngine.Object _context, string _format, params object[] _args) {
				DateTime now = DateTime.Now;

				// 24-hour clock with padding, e.g. 9:05 becomes "09:05".
				string time = String.Format("{0:00}:{1:00}", now.Hour, now.Minute);
				
				if (_context == null) {
					// The prefix goes into the format string, so placeholders still expand.
					// Example: "Loaded {0}" becomes "09:05 Loaded {0}", or "09:05 [ctx] : Loaded
					// {0}" when a context object is given.
					_format = time + " " + _format;
				} else {
					_format = String.Format("{0} [{1}] : {2}", time, _context, _format);
				}

				i_log_handler.LogFormat(_type, _context, _format, _args);
			}
			
			public void LogException(Exception _e, UnityEngine.Object _context) {
				i_log_handler.LogException(_e, _context);
			}
		}
	}

	//-------- #### --------	--  CsvWriter  -- --

	/// Csvファイルを書き出すクラス
	public class CsvWriter {
		/// <summary>
		/// Encoding.UTF8 writes a byte-order mark only when the file is empty at open time, so
		/// appending to an existing log adds none.
		/// </summary>
		private Encoding i_encoding = UTF8Encoding.UTF8;

		/// <summary>
		/// Next writes a space after each delimiter, giving records like "a, b, c".
		/// </summary>
		private char i_delimiter = ',';
		/// <summary>
		/// Standard .NET numeric format strings: "D" is plain integer digits, "G" is the general
		/// format.
		/// </summary>
		private string i_format_int = "D";
		private string i_format_double = "G";

		private StreamWriter i_writer = null;
		/// <summary>
		/// Holds the fields of the current record until Next writes and clears them.
		/// </summary>
		private List<string> i_token = new List<string>();
		
		/// <summary>
		/// Set by a successful Open and kept after Close.
		/// </summary>
		private string i_path = null;


		/// エンコード
		public Encoding encoding {
			get { return i_encoding; }
			set { i_encoding = value; }
		}

		/// 区切り文字
		public char delimiter {
			get { return i_delimiter; }
			set { i_delimiter = value; }
		}

		/// 整数を文字列に変換する書式
		public string format_int {
			get { return i_format_int; }
			set { i_format_int = value; }
		}

		/// 小数点数を文字列に変換する書式
		public string format_double {
			get { return i_format_double; }
			set { i_format_double = value; }
		}

		/// ファイル名(フルパス)
		public string path {
			get { return i_path; }
		}
		
		/// <summary>
		/// CSVファイルを書き込み用に開く
		/// </summary>
		/// <param name="_path">パス</param>
		/// <param name="_is_add_mode">追加書き込みならtrue、新規の書き込みなら、false</param>
		/// <returns>書き込み用CSVライターのインスタンス　/　失敗ならnull</returns>
		public static CsvWriter Create(string _path, bool _is_add_mode) {
			// Returns null whenever Open fails.
			CsvWriter csv = new CsvWriter();

			// ファイルを開く
			if (!csv.Open(_path, _is_add_mode)) return null;

			return csv;
		}

		public CsvWriter() {
		}

		//-------- #### --------	--  Error Message  -- --
		private string i_error_msg = null;

		public string error_msg {
			get { return i_error_msg; }
		}

		/// <summary>
		/// Builds messages such as "sc.CsvWriter.Open() : failed - file=..." and returns false, so
		/// callers can write "return Error(...)".
		/// </summary>
		private bool Error(string _method, string _msg) {
			i_error_msg = "sc.CsvWriter." + _method + "() : " + _msg;
			return false;
		}
		
		//-------- #### --------	--  ファイルを開く  -- --

		/// <summary>
		/// ファイルを開く
		/// </summary>
		/// <param name="_path">ファイル名</param>
		/// <param name="_is_add_mode">追加モードならtrue</param>
		/// <returns>成功ならtrue</returns>
		public bool Open(string _path, bool _is_add_mode) {
			// A writer holds one file at a time; Close must come before opening another.
			if (i_writer != null) return Error("Open", "failed - file=" + Dir.SPath(_path) + ", already opened - file=" + Dir.SPath(i_path));

			try {
				// True appends to an existing file, false overwrites it. Any exception, such as a
				// missing folder or denied access, leads to the failure branch.
				i_writer = new StreamWriter(_path, _is_add_mode, i_encoding);
			} catch {
				i_writer = null;
				i_path = null;

				return Error("Open", "failed - file=" + Dir.SPath(_path));
			}

			// Individual fields are not flushed; Next flushes once per record.
			i_writer.AutoFlush = false;
			i_path = _path;

			// Discards any fields buffered before this open.
			i_token.Clear();
			
			return true;
		}
		
		//-------- #### --------	--  ファイルを閉じる  -- --
		
		/// <summary> 開いていたファイルを閉じる </summary>
		public void Close() {
			// Fields added since the last Next are never written. Open clears them before the next
			// file.
			if (i_writer != null) {
				i_writer.Close();
				i_writer.Dispose();
				i_writer = null;
			}
		}
		
		//-------- #### --------	--  書き込み  -- --
		
		/// <summary>
		/// 整数値を書式に合わせて文字列に変換して書き込む
		/// </summary>
		/// <param name="_val">整数値</param>
		/// <param name="_form">書式</param>
		/// <returns>成功ならtrue</returns>
		public bool WriteInt(int _val, string _format) {
			// Example: with format "D4", 7 becomes "0007".
			return WriteString(_val.ToString(_format));
		}

		/// <summary>
		/// 整数値を基本形式に合わせて文字列に変換して書き込む
		/// </summary>
		/// <param name="_val">整数値</param>
		/// <returns>成功ならtrue</returns>
		public bool WriteInt(int _val) {
			return WriteString(_val.ToString(i_format_int));
		}

		/// <summary>
		/// 実数値を書式に合わせて文字列に変換して書き込む
		/// </summary>
		/// <param name="_val">実数値</param>
		/// <param name="_form">書式</param>
		/// <returns>成功ならtrue</returns>
		public bool WriteDouble(double _val, string _format) {
			// Example: with format "F2", 3.14159 becomes "3.14" in the current culture.
			return WriteString(_val.ToString(_format));
		}

		/// <summary>
		/// 実数値を基本形式に合わせて文字列に変換して書き込む
		/// </summary>
		/// <param name="_val">実数値</param>
		/// <param name="_form">書式</param>
		/// <returns>成功ならtrue</returns>
		public bool WriteDouble(double _val) {
			return WriteString(_val.ToString(i_format_double));
		}

		/// <summary>
		/// 文字列を書き込む
		/// </summary>
		/// <param name="_str">文字列</param>
		/// <returns>成功ならtrue</returns>
		public bool WriteString(string _str) {
			// Values are stored as given, with no quoting or escaping.
			if (i_writer == null) return Error("Write", "not opened - str=" + _str);

			i_token.Add(_str);

			return true;
		}

		//-------- #### --------	--  改行  -- --
		
		/// <summary>
		/// 改行を書き込む
		/// </summary>
		/// <returns>成功ならtrue</returns>
		public bool Next() {
			if (i_writer == null) return Error("Next", "not opened");

			//--------	レコードを出力する
			for (int i=0; i<i_token.Count; i++) {
				// Example: fields "a", "b", "c" with ',' produce "a, b, c". The first field gets
				// no separator.
				i_writer.Write((i == 0 ? "" : i_delimiter + " ") + i_token[i]);
			}
			i_writer.WriteLine();
			// Each finished record reaches the file here, even though AutoFlush is off.
			i_writer.Flush();

			// tokenはすぐに消す
			i_token.Clear();
			
			// A record with no fields still produces an empty line.
			return true;
		}
	}

	public class CsvWriterLog {
		public static void Write(string _msg) {
			// The relative name resolves against the process working directory, not Dir.MakePath.
			// The file is opened, given one record, and closed on every call; a failed open drops
			// the message silently.
			CsvWriter csv = CsvWriter.Create("errorlog.txt", true);
			if (csv == null) return;

			DateTime now = DateTime.Now;
			csv.WriteString(now.ToString("yyyy/MM/dd"));
			// Seconds and milliseconds are joined with no separator, e.g. 14:03:07 and 45 ms give
			// "14:03:07045".
			csv.WriteString(now.ToString("HH:mm:ss") + now.Millisecond.ToString("D3"));
			csv.WriteString(_msg);
			csv.Next();

			csv.Close();
		}
	}
	
	//-------- #### --------	--  DateFile  -- --
	
	/// <summary>
	/// ファイルを日時付きのディレクトリに保存する
	/// </summary>
	public class DateFile {
		/// <summary> ディレクトリの基本情報 </summary>
		public enum DirType {
			None,		// 日付けを含まないディレクトリ
			YYYY,		// yyyyまで 年ごと
			YYYYMM,		// yyyy/MMまで 月ごと
			YYYYMMDD,	// yyyy/MM/ddまで 日ごと
			YYYYMMDDHH,	// yyyy/MM/dd/HHまで 時ごと
		}

		/// <summary> ファイル名の基本情報 </summary>
		public enum FilenameType {
			DateTime,	// 日付+時刻まで // fname_yyyy-MM-dd_HHmmss [ _hoot_str ] .ext
			DateOnly,	// 日付けまで // fname_yyyy-MM-dd [ _hoot_str ].ext
		}



		/// <summary> Dir名を作る </summary>
		/// <param name="_type">表示する日時の粒度</param>
		/// <param name="_base">ベースとなるディレクトリ名</param>
		/// <param name="_t">日時</param>
		/// <returns>ディレクトリ名</returns>
		private static string MakeDirPath(DateTime _t, string _base, DirType _type) {
			// Example: base "log" with YYYYMM gives "log/" + four-digit year + "/" + two-digit
			// month + "/". In .NET date formats '/' means the culture's date separator, so other
			// cultures place their own separator there.
			string dirname = "";

			switch (_type) {
			case DirType.None:		{ dirname = ""; } break;
			case DirType.YYYY:		{ dirname = _t.ToString("yyyy/"); } break;
			case DirType.YYYYMM:	{ dirname = _t.ToString("yyyy/MM/"); } break;
			case DirType.YYYYMMDD:	{ dirname = _t.ToString("yyyy/MM/dd/"); } break;
			case DirType.YYYYMMDDHH: { dirname = _t.ToString("yyyy/MM/dd/HH/"); } break;
			}

			// A null base is treated like an empty one, and the result is then just the dated
			// part.
			if (_base == null) _base = "";

			if (0 < _base.Length) {
				char bc = _base[_base.Length - 1];
				// Appends '/' only when the base lacks a trailing separator: "log" becomes "log/",
				// while "log\" is kept as is.
				if (bc != '\\' && bc != '/') {
					_base = _base + "/";
				}
			}

			return _base + dirname;
		}

		/// <summary> ファイル名を作る </summary>
		private static string MakeFilename(DateTime _t, string _head_str, string _hoot_str, string _ext, FilenameType _filename_type) {
			// A non-empty head gets a trailing underscore and a non-empty tail a leading one; null
			// or empty parts are left out.
			if (_head_str == null || _head_str.Length < 1) {
				_head_str = "";
			} else {
				_head_str = _head_str + "_";
			}

			if (_hoot_str == null || _hoot_str.Length < 1) {
				_hoot_str = "";
			} else {
				_hoot_str = "_" + _hoot_str;
			}

			string filename = _t.ToString("yyyy-MM-dd");

			if (_filename_type == FilenameType.DateTime) {
				filename = filename + "_" + _t.ToString("HHmmss");
			}

			// Example: head "log", empty tail, DateOnly, ext "txt" give "log_" + yyyy-MM-dd +
			// ".txt".
			return _head_str + filename + _hoot_str + "." + _ext;
		}

		///　ディレクトリ＋ファイル名を作って返す
		/// <param name="_base_dir">基準ディレクトリ</param>
		/// <param name="_type">ディレクトリ</param>
		/// <param name="_t">日時</param>
		/// <param name="_fname_type">ファイル名の基本形式</param>
		/// <param name="_head_str">ファイル名先頭の文字列</param>
		/// <param name="_hoot_str">ファイル名後尾の文字列</param>
		/// <param name="_ext">ファイル名拡張子</param>
		/// <returns>ファイル名</returns>
		public static string GetNowFilename(DateTime _t, string _base_dir, DirType _type, FilenameType _fname_type, string _head_str, string _hoot_str, string _ext) {
			string dirname = MakeDirPath(_t, _base_dir, _type);

			if (dirname != null && 0 < dirname.Length) {
				// CreateDirectory also creates missing parent folders. A relative dirname resolves
				// against the working directory.
				if (!Directory.Exists(dirname)) {
					Directory.CreateDirectory(dirname);
				}
			} else {
				dirname = "";
			}

			string filename = MakeFilename(_t, _head_str, _hoot_str, _ext, _fname_type);

			return dirname + filename;
		}
	}

	//-------- #### --------	--  Dir  -- --

	public static class Dir {
		public static string GetApplicationStartupPath() {
			string main_path = Application.dataPath;

			// Any dataPath containing "Assets" takes the editor branch. There,
			// ".../Project/Assets" becomes ".../Project/Program/"; in a build,
			// ".../Game/Game_Data" becomes ".../Game/".
			if (main_path.Contains("Assets")) {
				// エディタでデバッグ時の実行パス
				main_path = DeleteLastHierarchy(main_path) + "Program/";
			} else {
				// ビルド時の実行パス
				main_path = DeleteLastHierarchy(main_path);
			}

			return main_path;
		}


		/// <summary> パスを生成し、パス情報を返す </summary>
		public static string MakePath(string _path_filename) {
			// ドライブ指定を含むか、/ か \ で始まる場合、絶対パスとみなす
			if (0 <= _path_filename.IndexOf(":/") || 0 <= _path_filename.IndexOf(":\\") || _path_filename[0] == '/' || _path_filename[0] == '\\') {
				// Absolute paths come back unchanged, and no folder is created for them. An empty
				// argument throws at the [0] index.
				return _path_filename;
			}

			string full_path = GetApplicationStartupPath() + _path_filename;

			int i = -1;
			// i starts at -1, so this search always runs; the backslash search runs only if no '/'
			// exists.
			if (i == -1) i = full_path.LastIndexOf('/');
			if (i == -1) i = full_path.LastIndexOf('\\');

			// The last segment counts as a file name: "log/" creates startup+"log", and
			// "data/a.csv" creates startup+"data".
			var dir_path = full_path.Substring(0, i);
			// Folder creation errors are swallowed, and the full path is returned regardless.
			try {
				if (!Directory.Exists(dir_path)) {
					Directory.CreateDirectory(dir_path);
				}
			} catch {
				// ignore
			}

			return full_path;
		}

		/// フルパスから相対パスを生成して返す
		public static string SPath(string _path_filename) {
			string mine_path = GetApplicationStartupPath();
			// Only paths starting with the startup path are shortened; all others are returned as
			// given.
			if (_path_filename.IndexOf(mine_path) != 0) return _path_filename;

			return _path_filename.Substring(mine_path.Length);
		}

		/// <summary> パスの最後の要素を除いた文字列を作る </summary>
		private static string DeleteLastHierarchy(string _src) {
			// A backslash is looked for first. Without one, the cut is after the last '/', e.g.
			// "C:/Game/Game_Data" gives "C:/Game/".
			int i = _src.LastIndexOf('\\');
			if (0 <= i) {
				return _src.Substring(0, i) + "/";
			}

			return _src.Substring(0, _src.LastIndexOf('/') + 1);
		}
	}

	//-------- #### --------	--  LogWriter  -- --
	
	/// ログメッセージを出力するクラス
	[LuaCallCSharp(GenFlag.No)]
	public class LogWriter {
		/// <summary>
		/// Lua keys read once per process, on the first debug or warning message.
		/// </summary>
		private const string C_EnableDebugMessage = "sc.LogWriter.enable_debug_message";
		private const string C_EnableWarningMessage = "sc.LogWriter.enable_warning_message";

		/// モジュール名
		private string i_module_name = null;

		public string module_name {
			get { return i_module_name; }
			set { i_module_name = value; }
		}

		public LogWriter() {
		}

		/// <summary>
		/// Init returns true in every branch, so Create does not return null.
		/// </summary>
		public static LogWriter Create(object _obj = null, string _name = null) {
			LogWriter log = new LogWriter();

			// 初期化する
			if (!log.Init(_obj, _name)) return null;

			return log;
		}

		private bool Init(object _obj, string _name) {
			if (_obj == null) {
				i_module_name = _name;
				return true;
			}

			// Example: an object of type Player with name "ai" gives "Player(ai)". Without an
			// object, the name is used as is, even when null.
			i_module_name = _obj.GetType().Name;

			if (_name != null && 0 < _name.Length) {
				i_module_name = i_module_name + "(" + _name + ")";
			}
			
			return true;
		}

		//-------- #### --------	--  メッセージ出力  -- --
		
		public bool Message(string _msg, bool _ret = true) { return Message(null, _msg, _ret); }
		/// <summary>
		/// Returns _ret so a caller can write "return log.Message(...)". The default is true for
		/// Message and Warning and false for the error methods.
		/// </summary>
		public bool Message(string _fname, string _msg, bool _ret = true) {
			Debug.Log(MakeMsg(i_module_name, _fname, _msg));
			return _ret;
		}

		public bool Warning(string _msg, bool _ret = true) { return Warning(null, _msg, _ret); }
		public bool Warning(string _fname, string _msg, bool _ret = true) {
			// 警告メッセージは有効／無効を選択出来るようにしておく
			if (s_first_warning_message) {
				s_first_warning_message = false;
				if (!Env.cres.Get<bool>(C_EnableWarningMessage, out s_enable_warning_message, true)) {
					s_enable_warning_message = false;
				}
			}
			if (s_enable_warning_message) {
				Debug.LogWarning(MakeMsg(i_module_name, _fname, _msg));
			}

			return _ret;
		}

		public bool Error(string _msg, bool _ret = false) { return Error(null, _msg, _ret); }
		public bool Error(string _fname, string _msg, bool _ret = false) {
			Debug.LogError(MakeMsg(i_module_name, _fname, _msg));	// Errorは有効を選択しない
			return _ret;
		}

		public bool Exception(string _msg, Exception _e, bool _ret = false) { return Exception(null, _msg, _e, _ret); }
		public bool Exception(string _fname, string _msg, Exception _e, bool _ret = false) {
			// Keeps only the first line of the exception message, e.g. "bad value\n at ..."
			// becomes "bad value". The stack trace is dropped, and the text is logged under _msg
			// with a four-space indent.
			var msg =_e.Message;
			int i = _e.Message.IndexOf('\n');
			if (0 <= i) {
				msg = _e.Message.Substring(0, i);
			}
			Debug.LogError(MakeMsg(i_module_name, _fname, _msg + "\n    " + msg));	// Errorは有効を選択しない
			return _ret;
		}

		/// <summary>
		/// Forwards to Exception, which formats a LuaException the same way as any other exception.
		/// </summary>
		public bool LuaException(string _msg, LuaException _le, bool _ret = false) { return Exception(null, _msg, _le, _ret); }
		public bool LuaException(string _fname, string _msg, LuaException _le, bool _ret = false) {
			var msg =_le.Message;
			int i = _le.Message.IndexOf('\n');
			if (0 <= i) {
				msg = _le.Message.Substring(0, i);
			}
			Debug.LogError(MakeMsg(i_module_name, _fname, _msg + "\n    " + msg));	// Errorは有効を選択しない
			return _ret;
		}

		/// <summary>
		/// These names only forward to the matching xxx methods.
		/// </summary>
		public void tttDEBUGttt(string _msg) { xxxDEBUGxxx(null, _msg); }
		public void tttDEBUGttt(string _fname, string _msg) { xxxDEBUGxxx(_fname, _msg); }
		public static void tttSDEBUGttt(string _msg) { xxxSDEBUGxxx(_msg); }

		// デバッグ用 ----
		private static bool s_first_debug_message = true;
		/// <summary>
		/// Debug messages stay off unless the Lua switch enables them.
		/// </summary>
		private static bool s_enable_debug_message = false;

		public void xxxDEBUGxxx(string _msg) { xxxDEBUGxxx(null, _msg); }
		public void xxxDEBUGxxx(string _fname, string _msg) {
			// デバッグメッセージは有効／無効を選択出来るようにしておく
			if (s_first_debug_message) {
				s_first_debug_message = false;
				if (!Env.cres.Get<bool>(C_EnableDebugMessage, out s_enable_debug_message, true)) {
					s_enable_debug_message = false;
				}
			}
			if (s_enable_debug_message) {
				// Debug text goes out through Message, so Unity logs it as a normal info message.
				this.Message(_fname, _msg);
			}
		}
		public static void xxxSDEBUGxxx(string _msg) {
			// The logger has no module name, so MakeMsg passes the text through with no bracketed
			// prefix.
			LogWriter.Create().Message(_msg);
		}


		private static bool s_first_warning_message = true;
		private static bool s_enable_warning_message = false;

		/// <summary>
		/// Examples: module "Env", fname "Init", msg "ok" give "[ Env.Init() ] ok"; without a
		/// module, "[ Init() ] ok"; without fname, "[ Env ] ok".
		/// </summary>
		private static string MakeMsg(string _module_name, string _fname, string _msg) {
			if (_module_name == null || _module_name.Length < 1) {
				if (_fname == null) return _msg != null ? _msg : "";
				return "[ " + _fname + "() ] " + _msg;
			}
			if (_fname == null) return "[ " + _module_name + " ] " + _msg;
			return "[ " + _module_name + "." + _fname + "() ] " + _msg;
		}

	}

	//-------- #### --------	--  TextLogWriter  -- --

	public class TextLogWriter {
		private const string C_StdLogname = "log";

		private static TextLogWriter s_std_log = null;
		/// <summary>　実行している実行ファイルの階層にlogディレクトリ以下に日ごとのテキストログファイルを作る</summary>
		public static TextLogWriter std {
			get {
				if (s_std_log != null) return s_std_log;

				// The file is "log_" + yyyy-MM-dd + ".txt" under "log". That folder is relative to
				// the working directory until AutoLogger.Regist replaces dirname.
				s_std_log = TextLogWriter.Create(C_StdLogname, C_StdLogname, DateFile.DirType.None, DateFile.FilenameType.DateOnly, "txt");

				return s_std_log;
			}
		}


		/// log書き込みデリゲート
		public delegate bool WriteHeaderDelegate(CsvWriter _csv);

		private DateFile.DirType i_dir_type = DateFile.DirType.None;
		private DateFile.FilenameType i_filename_type = DateFile.FilenameType.DateOnly;
		private string i_dirname = null;
		private string i_filename = null;
		private string i_extname;
		private string i_pathfilename = null;
		/// <summary>
		/// Compared with the current time on each write to detect a change of day.
		/// </summary>
		private DateTime i_last_write_time = DateTime.Now;
		private object i_lock = null;

		/// <summary>
		/// Called only when the file is new, to add header fields on the first line; its return
		/// value is ignored.
		/// </summary>
		public WriteHeaderDelegate WriteHeader = null;

		public DateFile.DirType dir_type {
			get { return i_dir_type; }
			set { i_dir_type = value; }
		}

		public DateFile.FilenameType filename_type {
			get { return i_filename_type; }
			set { i_filename_type = value; }
		}

		public string dirname {
			get { return i_dirname; }
			set { i_dirname = value; }
		}

		public string filename {
			get { return i_filename; }
			set { i_filename = value; }
		}

		public DateTime last_write_time {
			get { return i_last_write_time; }
		}


		public static TextLogWriter Create(string _dirname, string _filename, DateFile.DirType _dir_type = DateFile.DirType.None, DateFile.FilenameType _filename_type = DateFile.FilenameType.DateOnly, string _extname = "txt") {
			return new TextLogWriter(_dirname, _filename, _dir_type, _filename_type, _extname);
		}

		/// <summary>
		/// i_pathfilename starts null, so the first write computes the file path.
		/// </summary>
		public TextLogWriter(string _dirname, string _filename, DateFile.DirType _dir_type = DateFile.DirType.None, DateFile.FilenameType _filename_type = DateFile.FilenameType.DateOnly, string _extname = "txt") {
			i_dir_type = _dir_type;
			i_filename_type = _filename_type;
			i_dirname = _dirname;
			i_filename = _filename;
			i_pathfilename = null;
			i_extname = _extname;
			i_last_write_time = DateTime.Now;
			i_lock = new object();
		}

		public void Write(string _msg, bool _insert_date_time = true) {
			// A per-instance lock, so concurrent writers to one TextLogWriter never interleave
			// records.
			lock (i_lock) {
				WriteMessage(_msg, _insert_date_time);
			}
		}

		private string MakePathFilename(DateTime _t) {
			// Passes filename as the head and an empty tail, so names read like
			// "log_yyyy-MM-dd.txt".
			return DateFile.GetNowFilename(_t, i_dirname, i_dir_type, i_filename_type, i_filename, "", i_extname);
		}

		private void WriteMessage(string _msg, bool _insert_date_time = true) {
			DateTime now = DateTime.Now;

			// Only the day of the month is compared. Changes to dirname, filename or the type
			// properties apply only when the path is next recomputed.
			if (i_last_write_time.Day != now.Day) {
				// 日付が変わってる時は、強制的に再設定
				i_pathfilename = null;
			}

			if (i_pathfilename == null) {
				i_pathfilename = MakePathFilename(now);
			}

			// Checked before opening, because opening in append mode creates the file.
			var is_exist = System.IO.File.Exists(i_pathfilename);

			CsvWriter csv = CsvWriter.Create(i_pathfilename, true);
			if (csv != null) {
				if (!is_exist) {
					if (_insert_date_time) {
						csv.WriteString("");		// CsvWriterLogと見出しの位置関係が合うように、時刻の部分をダミーで作っておく
						csv.WriteString("");		// CsvWriterLogと見出しの位置関係が合うように、時刻の部分をダミーで作っておく
					}
					// With date and time on, the header row starts with two empty fields, matching
					// the data rows' date and time columns.
					WriteHeader?.Invoke(csv);
					csv.Next();
				}

				if (_insert_date_time) {
					csv.WriteString(String.Format("{0}/{1:00}/{2:00}", now.Year, now.Month, now.Day));
					// Zero-padded values, e.g. 9:05:03 and 7 ms give "09:05:03.007".
					csv.WriteString(String.Format("{0:00}:{1:00}:{2:00}.{3:000}", now.Hour, now.Minute, now.Second, now.Millisecond));
				}
				csv.WriteString(_msg);
				csv.Next();	// これはすぐに書き込み
				// The file is opened and closed per message, so each record is on disk once Write
				// returns.
				csv.Close();
			}

			// Updated even when the file could not be opened.
			i_last_write_time = now;
		}
	}
}
