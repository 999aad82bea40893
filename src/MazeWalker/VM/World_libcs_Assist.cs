/*
 * Gives Lua scripts small helpers: a true-valued IsSuccess, System.Random instances, and copying
 * of Lua tables between the WorldVM and LocalVM singletons. A copy wraps the source path's table
 * in an xTable and pastes it into the table at the destination path in the other state. The public
 * names are seen from the world side, so CopyTo goes from world to local and CopyFrom from local
 * to world. Failures are logged through this instance's own log writer and come back as false.
 */
using System;
using Sc;
using XLua;

namespace MazeWalker.VM {

    /// <summary>
    /// インスタンス型ライブラリ - 便利関数系
    /// </summary>
    [LuaCallCSharp( GenFlag.No )]
    public class World_libcs_Assist {
        private LogWriter i_log;

        //----

        public static World_libcs_Assist Create() {
            var ins = new World_libcs_Assist();
            if( ! ins.Init() ) { return null; }
            return ins;
        }

        private bool Init() {
            i_log = LogWriter.Create( null, "Assist" );
            return true;
        }

        /// <summary>
        /// 真偽型
        /// </summary>
        public IsSuccess CreateIsSuccess() {
            return new IsSuccess( IsSuccess.C_DefaultTrueRetcode );
        }

        public System.Random CreateRandom() {
            return new System.Random();
        }

        /// <summary>
        /// The same seed yields the same sequence, so random choices can be repeated.
        /// </summary>
        public System.Random CreateRandom( int _seed ) {
            return new System.Random( _seed );
        }

        /// <summary>
        /// WorldVM のテーブル情報を LocalVM にコピー
        /// </summary>
        public bool CopyTo( string _wvm_path, string _lvm_path = null ) {
            return CopyW2L( _wvm_path, _lvm_path );
        }

        /// <summary>
        /// LocalVM のテーブル情報を WorldVM にコピー
        /// </summary>
        public bool CopyFrom( string _wvm_path, string _lvm_path = null ) {
            return CopyL2W( _lvm_path, _wvm_path );
        }

        //----

        private bool CopyW2L( string _wvm_path, string _lvm_path ) {
            // A null or empty local path falls back to the world path, so CopyTo("stage.items")
            // copies WorldVM's stage.items into LocalVM's stage.items.
            _lvm_path = ( _lvm_path == null || _lvm_path.Length < 1 )
                      ? _wvm_path : _lvm_path;

            var xt = xTable.Create( _wvm_path, WorldVM.SI.cres.Get<LuaTable>( _wvm_path, true ), true );

            if( xt == null ) {
                // Returns whatever Error gives back when it is handed false.
                return i_log.Error( "CopyTo", "can't get WorldVM-table. path=" + _wvm_path, false );
            }

            if( ! xt.Paste( LocalVM.SI.cres, LocalVM.SI.cres.Get<LuaTable>( _lvm_path, true ) ) ) {
                return i_log.Error( "CopyTo", "failed.", false );
            }
            return true;
        }

        private bool CopyL2W( string _lvm_path, string _wvm_path ) {
            _lvm_path = ( _lvm_path == null || _lvm_path.Length < 1 )
                      ? _wvm_path : _lvm_path;

            // Same steps as CopyW2L with the two VMs swapped, and the same fallback for the local
            // path.
            var xt = xTable.Create( _lvm_path, LocalVM.SI.cres.Get<LuaTable>( _lvm_path, true ), true );

            if( xt == null ) {
                return i_log.Error( "CopyFrom", "can't get LocalVM-table. path=" + _lvm_path, false );
            }

            if( ! xt.Paste( WorldVM.SI.cres, WorldVM.SI.cres.Get<LuaTable>( _wvm_path, true ) ) ) {
                return i_log.Error( "CopyFrom", "failed.", false );
            }
            return true;
        }
    };

}
