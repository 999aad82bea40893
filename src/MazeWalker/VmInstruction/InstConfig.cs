/*
 * Gives Lua scripts read and write access to the stage seed in Config.data, so a script that sets
 * stage_seed changes the shared configuration value directly.
 */
using Sc;
using XLua;

namespace MazeWalker.VmInstruction {
    [LuaCallCSharp( GenFlag.No )]
    public class InstConfig {

        public int stage_seed {
            get {
                return Config.data.stage.seed;
            }
            set {
                Config.data.stage.seed = value;
            }
        }

        //----

        public static InstConfig Create() {
            var ins = new InstConfig();
            if( ! ins.Init() ) { return null; }
            return ins;
        }

        private bool Init() {
            return true;
        }
    };

}
