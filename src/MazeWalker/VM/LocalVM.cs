/*
 * Holds the Lua state for the stage in progress through the single instance SI, which the static
 * field initializer creates. UpdateInstance puts fresh his, inv and map objects into its globals,
 * and ClearInstance sets those same three names back to nil, so the two bracket a stage. InitFunc
 * is this VM's setup hook for the base class.
 */
using Sc;
using XLua;

namespace MazeWalker.VM {

    /// <summary>
    /// 1ステージの途中経過・結果として
    /// How have you been walking within the stage?
    /// を保持するスクリプト
    /// </summary>
    public class LocalVM : LuaVM {
        public  static LocalVM SI  { get { return s_SI; } }
        private static LocalVM s_SI= new LocalVM();

        public const string C_Inifile = "config/lua/LocalVM.lua";

        //----

        private LocalVM() : base( "LocalVM", "LocalVM(script)", C_Inifile ) { }

        public void ClearInstance() {
            var cres = SI.cres;

            cres.DoString( "his = nil" );
            cres.DoString( "inv = nil" );
            cres.DoString( "map = nil" );
        }

        public void UpdateInstance() {
            var cres = SI.cres;

            cres.lua.Global.Set( "his", WalkerActionHistory.Create() );
            cres.lua.Global.Set( "inv", Inventory          .Create( this ) );
            cres.lua.Global.Set( "map", WalkerMap          .Create( this ) );
        }

        //----

        /// <summary> 該当スクリプト特有の初期化 </summary>
        protected override bool InitFunc( Cres _cres ) {
            // Sets CS to nil in this state, then exposes the base-class log writer to scripts as
            // the global log.
            _cres.DoString( "_G.CS = nil" );

            _cres.lua.Global.Set<string, LogWriter>( "log", log );
            return true;
        }
    };

}
