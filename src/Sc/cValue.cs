using System;
using XLua;

namespace Sc
{
    //---------------------------------------------
    /// <summary>
    /// Value
    /// </summary>
    public class cValue
    {
        //! ログ出力
        protected LogWriter i_log;
        //! Cres
        protected Cres i_cres;

        //! 変数名(最後のドット以降)
        private string i_name;
        public string name {
            get { return i_name; }
            set { i_name = value; }
        }

        //! テーブルまでのパス(最後のドットまで)
        private string i_path_tbl;
        public string path_tbl { get { return i_path_tbl; } }

        //! テーブルを除いたフルパス
        private string i_path_full;
        public string path_full { get { return i_path_full; } }

        //! 値
        public dynamic val {
            get { return LockedGetVal();  }
            set { LockedSetVal(value); }
        }
        //! 表示形式
        public string str { get { return LockedGetStr(); } }
        //! フォーマットを指定
        public string format {set { LockedSetFormat(value); } }

        //! 既に存在しているかどうか （新規追加の時は、false にしておく）
        private bool i_be_exist;
        protected bool be_exist { get { return i_be_exist; } }

        //! 排他ロック（２バイトデータが壊れることがあるため）
        private static System.Object s_lock = new System.Object();

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        protected cValue() {}
        /// <summary>
        /// Returns null when Init fails, so callers must check the result before use. With no Cres
        /// given, Init falls back to Env.cres.
        /// </summary>
        public static cValue Create(string _path, string _name=null, bool _be_exist=true)
        {
            cValue obj = new cValue();
            if (!obj.Init(null, _path, _name, _be_exist)) { return null; }
            return obj;
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="_cres">Cres</param>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        public static cValue Create(Cres _cres, string _path, string _name=null, bool _be_exist=true)
        {
            cValue obj = new cValue();
            if (!obj.Init(_cres, _path, _name, _be_exist)) { return null; }
            return obj;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="_cres">Cres</param>
        /// <param name="_path">フルパス</param>
        /// <param name="_name">変数名</param>
        /// <param name="_be_exist">既に存在するかどうか</param>
        /// <returns></returns>
        protected bool Init(Cres _cres, string _path, string _name, bool _be_exist)
        {
            i_log = LogWriter.Create(this, _name);
            // A null _cres means the shared Env.cres; every later read and write goes through
            // i_cres.
            i_cres = _cres==null ? Env.cres : _cres;

            // A non-empty _name means _path is only the table path, so "a.b" with "c" gives
            // path_full "a.b.c". Otherwise _path must hold the name after its last dot.
            if (_name!=null && 0<_name.Length) {
                i_name = _name;
                i_path_tbl = _path;
                i_path_full = _path+"."+_name;
            }
            else {
                // SplitPath fails on a path with no dot or a trailing dot, and Create then returns
                // null.
                if (!SplitPath(_path, out i_path_tbl, out i_name)) {
                    return i_log.Error("Create", "bad parameter - path_full="+_path, false);
                }
                i_path_full = _path;
            }
            i_be_exist = _be_exist;
            // Only when the value should already exist is the table checked. A new entry
            // (_be_exist false) skips the check, since its table may not exist yet.
            if (i_be_exist) {
                if (i_cres.GetNolog<LuaTable>(i_path_tbl)==null) {
                    return i_log.Error("Create", "is not LuaTable - "+i_path_tbl, false);
                }
                // The full path must name a plain value, not a sub-table, or the typed Get and Set
                // would target a table.
                if (i_cres.GetNolog<LuaTable>(i_path_full)!=null) {
                    return i_log.Error("Create", "is LuaTable - path_full="+i_path_full, false);
                }
            }
            return true;
        }

        /// <summary>
        /// フルパスから変数名を分離
        /// </summary>
        /// <param name="_path">フルパス</param>
        /// <param name="_path_tbl">out テーブルまでのパス(最後のドットまで)</param>
        /// <param name="_name">out 変数名(最後のドット以降)</param>
        /// <returns></returns>
        private bool SplitPath(string _path, out string _path_tbl, out string _name)
        {
            _path_tbl = _name = null;
            // The split is at the last dot: "a.b.c" gives table "a.b" and name "c".
            int index = _path.LastIndexOf('.');
            // No dot, or a dot as the last character, leaves no name to split off.
            if (index<0 || _path.Length-1<=index) { return false; }
            _path_tbl = _path.Substring(0, index);
            _name = _path.Substring(index+1);
            // This also rejects a leading dot, such as ".x", which would leave the table part
            // empty.
            if (_path_tbl==null || _path_tbl.Length<1
            || _name==null || _name.Length<1) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 値を設定（未設定のとき、指定値を設定する）
        /// </summary>
        /// <param name="_value">値</param>
        public cValue SetValueIfNotExist(dynamic _value)
        {
            // Any non-null value, including false or 0, counts as set and is left unchanged. The
            // check and the write are one step under the shared lock.
            lock (s_lock) {
                if (i_cres.GetNolog<dynamic>(i_path_full)==null) {
                    SetVal(_value);
                }
            }
            // Returns this, so the call can be chained after Create.
            return this;
        }

        /// <summary>
        /// 値を返す
        /// </summary>
        protected virtual dynamic GetVal()
        {
            return null;
        }

        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="_value">値</param>
        protected virtual void SetVal(dynamic _value)
        {
            return;
        }

        /// <summary>
        /// 文字列を返す
        /// </summary>
        protected virtual string GetStr()
        {
            return null;
        }

        /// <summary>
        /// フォーマットを指定
        /// </summary>
        /// <param name="_value">値</param>
        protected virtual bool SetFormat(string _value)
        {
            return true;
        }

        /// <summary>
        /// 値を返す (排他ロックして戻す)
        /// </summary>
        private dynamic LockedGetVal()
        {
            // One static lock serves every instance of every subclass, so all reads and writes
            // through val, str and format run one at a time across the whole table.
            lock (s_lock) {
                return GetVal();
            }
        }

        /// <summary>
        /// 値を設定 (排他ロックして戻す)
        /// </summary>
        /// <param name="_value">値</param>
        private void LockedSetVal(dynamic _value)
        {
            lock (s_lock) {
                SetVal(_value);
            }
        }

        /// <summary>
        /// 文字列を返す (排他ロックして戻す)
        /// </summary>
        private string LockedGetStr()
        {
            lock (s_lock) {
                return GetStr();
            }
        }

        /// <summary>
        /// フォーマットを指定 (排他ロックして戻す)
        /// </summary>
        /// <param name="_value">値</param>
        private bool LockedSetFormat(string _value)
        {
            lock (s_lock) {
                return SetFormat(_value);
            }
        }

    }
}
