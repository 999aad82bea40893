/*
 * Base class for the game's script VMs: each instance owns one log writer and one Cres, and a
 * subclass adds setup by overriding InitFunc, which the constructor passes to Cres.InitProc with
 * the ini file path.
 */
using Sc;
using UnityEngine;
using XLua;

namespace MazeWalker.VM {
    /// <summary>
    /// MW の各 VM スクリプトを抽象化した基底クラス
    /// 
    /// 「外交官」
    /// 各一覧スクリプトの
    /// 初期化、実行、エラー処理を
    /// ここに任せる
    /// </summary>
    public class LuaVM {
        private LogWriter i_log;
        public  LogWriter log  { get{ return i_log;  } }

        private Cres      i_cres;
        public  Cres      cres { get{ return i_cres; } }

        public LuaVM( string _cres_name, string _log_name, string _inifile ) {
            // The log writer is created before InitProc, so an overriding InitFunc can already use
            // log.
            i_log  = LogWriter .Create( null, _log_name );
            i_cres = Cres      .Create( _cres_name );
            i_cres.InitProc( InitFunc, _inifile );
        }

        public void Reset() {
            i_cres.Reset();
        }

        /// <summary> 個々のスクリプトに固有の初期化 </summary>
        protected virtual bool InitFunc( Cres _cres ) { return true; }
    };

}
