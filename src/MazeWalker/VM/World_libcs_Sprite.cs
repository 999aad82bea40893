/*
 * Lets Lua scripts manage sprites in two layers. Models are loaded from the theme directory into
 * uSpriteModelBank, and named sprite objects built from a model name are kept in uSpriteObjBank.
 * Both banks are organised into groups, and the variants without a group name use DefaultGroup.
 * Removal works per name, per group, or, for objects, by comparing against a y value through the
 * bank.
 */
using MazeWalker.LuaScript;
using Sc;
using XLua;

namespace MazeWalker.VM {
    [LuaCallCSharp( GenFlag.No )]
    public class World_libcs_Sprite {
        public static World_libcs_Sprite Create() {
            var rv = new World_libcs_Sprite();
            if( ! rv.Init() ) { return null; }
            return rv;
        }

        private bool Init() {
            return true;
        }

        //------------
        // スプライト
        //------------
        public bool LoadModel( string _filename ) {
            return LoadModelAt( "DefaultGroup", _filename );
        }

        public bool LoadModelAt( string _group_name, string _filename ) {
            // Returns false when the model cannot be loaded; otherwise it returns the bank's
            // registration result.
            var   m = uSpriteModel.Load( FileLister.GetThemeDir( Config.data.themename ), _filename );
            if( m == null ){ return false; }

            return uSpriteModelBank.RegistAt( _group_name, m );
        }

        public void FreeModel( string _name ) {
            uSpriteModelBank.RemoveAt( "DefaultGroup", _name );
        }

        public void FreeModelAt( string _group_name, string _name ) {
            uSpriteModelBank.RemoveAt( _group_name, _name );
        }

        public void FreeModelGroup( string _group_name ) {
            // A null group name means DefaultGroup here and in DestroyObjectGroup, while the other
            // methods pass their group arguments on as given.
            uSpriteModelBank.RemoveGroup( _group_name == null ? "DefaultGroup" : _group_name );
        }

        public uSpriteObj CreateObject( string _name, string _model_name ) {
            return CreateObjectAt( "DefaultGroup", _name, _model_name );
        }

        public uSpriteObj CreateObjectAt( string _group_name, string _name, string _model_name ) {
            var  s = uSpriteObj.Create( _name, _model_name );
            if( s == null ){ return null; }

            // Null is returned both when the object cannot be created and when the bank refuses
            // it, so a caller cannot tell the two cases apart.
            if( ! uSpriteObjBank.RegistAt( _group_name, s ) ){ return null; }
            return s;
        }

        /// <summary> スプライトオブジェクトの改名 </summary>
        public bool Rename( string _old_name, string _new_name ) {
            // Renames without a group and leaves the lookup to the bank; RenameAt limits the
            // rename to one group.
            return uSpriteObjBank.Rename( _old_name, _new_name );
        }
        public bool RenameAt( string _group_name, string _old_name, string _new_name ) {
            return uSpriteObjBank.RenameAt( _group_name, _old_name, _new_name );
        }

        public uSpriteObj FindByPos( string _group_name, double _x, double _y, double _z, double _dist ) {
            // The search is left to the bank, which is given the group, a point and a distance.
            return uSpriteObjBank.FindByPos( _group_name, _x, _y, _z, _dist );
        }

        public uSpriteObj GetObject( string _name ) {
            return uSpriteObjBank.Get( _name );
        }

        public uSpriteObj GetObjectAt( string _group_name, string _name ) {
            return uSpriteObjBank.GetFrom( _group_name, _name );
        }

        public void DestroyObject( string _name ) {
            uSpriteObjBank.RemoveAt( "DefaultGroup", _name );
        }

        public void DestroyObjectAt( string _group_name, string _name ) {
            uSpriteObjBank.RemoveAt( _group_name, _name );
        }

        public void DestroyObjectGroup( string _group_name ) {
            uSpriteObjBank.RemoveGroup( _group_name == null ? "DefaultGroup" : _group_name );
        }

        public void DestroyUnderY( string _group_name, double _y ) {
            uSpriteObjBank.RemoveUnderY( _group_name, _y );
        }

        public void DestroyOverY( string _group_name, double _y ) {
            uSpriteObjBank.RemoveOverY( _group_name, _y );
        }
    };

}
