/*
 * Exposes WorldVM's maze map operations to Lua through the WorldVM handed to Create.
 * CreateBlankMazemap, GetMazemap and GetWalkerview pass the VM's result through and write an error
 * to the VM's log when it is null. IsExistMazemap makes the same lookup without logging, so a
 * script can test for a map quietly.
 */
using Sc;
using XLua;

namespace MazeWalker.VM {
    [LuaCallCSharp( GenFlag.No )]
    public class World_libcs_Maze {
        private WorldVM i_vm;

        //----

        public static World_libcs_Maze Create( WorldVM _vm ) {
            var rv = new World_libcs_Maze();
            if( ! rv.Init( _vm ) ) { return null; }
            return rv;
        }

        private bool Init( WorldVM _vm ) {
            i_vm = _vm;
            return true;
        }

        //----

        /// <summary> 迷路マップの作成 </summary>
        public Map CreateBlankMazemap( int _w, int _h, string _floor, string _wall ) {
            var rv = i_vm.CreateBlankMazemap( _w, _h, _floor, _wall );
            if( rv == null ) { i_vm.log.Error( "CreateBlankMazemap", "failed.", false ); return null; }
            return rv;
        }

        public Map GetMazemap() {
            var rv = i_vm.GetMazemap();
            if( rv == null ) { i_vm.log.Error( "GetMazemap", "not found, or invalid format.", false ); return null; }
            return rv;
        }

        public bool IsExistMazemap() {
            return i_vm.GetMazemap() != null;
        }

        public Map GetWalkerview() {
            var rv = i_vm.GetWalkerview();
            if( rv == null ) { i_vm.log.Error( "GetWalkerview", "not found, or invalid format.", false ); return null; }
            return rv;
        }

        public bool IsProwler( string _c ) {
            // Whether a map character counts as a prowler is decided by ProwlerMapchip against
            // this VM.
            return ProwlerMapchip.IsProwler( i_vm, _c );
        }

    };

}
