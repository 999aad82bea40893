/*
 * Lets Lua scripts load, play, stop and free sound effects held in uAudioClipBank. Clips are
 * grouped by name, and DefaultGroup is used when no group is given. Files are read from the
 * current theme directory, and a load returns false when the clip cannot be created; otherwise it
 * returns whatever the bank's registration returns. Play, Stop and Get look a clip up by name
 * alone, while GetAt and the At variants of loading and freeing name the group.
 */
using MazeWalker.LuaScript;
using Sc;
using XLua;

namespace MazeWalker.VM {
    /// <summary>
    /// インスタンス型ライブラリ - SE系
    /// </summary>
    [LuaCallCSharp( GenFlag.No )]
    public class World_libcs_SE {

        //----

        public static World_libcs_SE Create() {
            var rv = new World_libcs_SE();
            if( ! rv.Init() ) { return null; }
            return rv;
        }

        private bool Init() {
            return true;
        }

        /// <summary>
        /// BGM「のような」音声資源とみなして登録する。。
        /// </summary>
        public bool LoadAsBGM( string _name, string _filename, float _volume ) {
            string   d= FileLister.GetThemeDir( Config.data.themename );
            // Unlike Load, the clip is created with the BGM category string, yet it is registered
            // in DefaultGroup like an ordinary effect.
            uAudioClip a= uAudioClip.Create( _name, d + "/" + _filename, "BGM", _volume );
            if( a == null ){ return false; }

            return uAudioClipBank.RegistAt( "DefaultGroup", a );
        }

        public bool Load( string _name, string _filename, float _volume = 1.0f ) {
            return LoadAt( "DefaultGroup", _name, _filename, _volume );
        }

        public bool LoadAt( string _group_name, string _name, string _filename, float _volume = 1.0f ) {
            string   d= FileLister.GetThemeDir( Config.data.themename );
            uAudioClip a= uAudioClip.Create( _name, d + "/" + _filename, "SE", _volume );
            if( a == null ){ return false; }

            return uAudioClipBank.RegistAt( _group_name, a );
        }

        public bool Play( string _name, bool _loop = false ) {
            uAudioClip a= uAudioClipBank.Get( _name );
            // A name not found in the bank gives false rather than an error.
            if( a == null ){ return false; }

            a.Play( _loop );
            return true;
        }

        public bool Stop( string _name ) {
            uAudioClip a= uAudioClipBank.Get( _name );
            if( a == null ){ return false; }

            a.Stop();
            return true;
        }

        public bool StopAll() {
            // Stops only DefaultGroup; clips loaded into other groups are not touched by this
            // call.
            return uAudioClipBank.StopGroup( "DefaultGroup" );
        }

        public uAudioClip Get( string _name ) {
            return uAudioClipBank.Get( _name );
        }

        public uAudioClip GetAt( string _group_name, string _name ) {
            return uAudioClipBank.GetFrom( _group_name, _name );
        }

        public void Free( string _name ) {
            uAudioClipBank.RemoveAt( "DefaultGroup", _name );
        }

        public void FreeAt( string _group_name, string _name ) {
            uAudioClipBank.RemoveAt( _group_name, _name );
        }

        public void FreeGroup( string _group_name = "DefaultGroup" ) {
            uAudioClipBank.RemoveGroup( _group_name );
        }
    }

}
