/*
 * Plays background music for Lua scripts as named scenes, each an ordered list of audio clips
 * parented under one BGM GameObject. Create builds a single shared instance on first use. Play and
 * Stop only set a scene's flags, and the clips are started by the static Proc, which must be
 * called repeatedly. Proc plays one clip at a time and picks the next once the current one ends.
 * LoadAt, Play and Stop map a null scene name to Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MazeWalker.LuaScript;
using Sc;
using UnityEngine;
using XLua;

namespace MazeWalker.VM {

    /// <summary>
    /// インスタンス型ライブラリ - BGM系
    /// </summary>
    [LuaCallCSharp( GenFlag.No )]
    public class World_libcs_BGM {
        /* static */
        private const string C_DefaultScene= "Default";

        // static インスタンス
        private static World_libcs_BGM s_bgm;
        /// <summary>
        /// Goes through Create on each read, so the first read builds the instance and later reads
        /// return the cached one.
        /// </summary>
        public  static World_libcs_BGM ins {
            get{ return World_libcs_BGM.Create(); }
        }

        private LogWriter i_log;

        private Dictionary <string, BgmScene> i_scene_dic;
        private GameObject i_group;

        //----

        public static World_libcs_BGM Create() {
            if( s_bgm != null ) { return s_bgm; }

            s_bgm = new World_libcs_BGM();
            if( ! s_bgm.Init() ) { return null; }

            return s_bgm;
        }

        private bool Init() {
            i_log       = LogWriter.Create( this, null );
            i_scene_dic = new Dictionary <string, BgmScene>();
            i_group     = new GameObject( "BGM" );
            return true;
        }

        /// <summary>
        /// BGMと見なせる音源を登録する。
        /// 指定の情報量が小さめのWAVなどではシームレスなループは望めない...
        /// </summary>
        public bool Load( string _filename, float _volume = 1.0f ) {
            return LoadAt( null, _filename, _volume );
        }

        public bool LoadAt( string _scene, string _filename, float _volume = 1.0f ) {
            _scene = ( _scene == null ) ? C_DefaultScene : _scene;

            // Loading into an unknown scene creates it, so a scene comes into being with its first
            // clip.
            if( ! i_scene_dic.ContainsKey( _scene ) ) {
                i_scene_dic[ _scene ] = new BgmScene();
            }
            var it = i_scene_dic[ _scene ];

            // Names each clip by its scene and position: the third clip loaded into Default is
            // named Default:02, because count is 2 before the add.
            var newname = String.Format( "{0}:{1:D2}", _scene, it.count );
            var dirname = FileLister.GetThemeDir( Config.data.themename );
            var clip    = uAudioClip.Create( newname, dirname + "/" + _filename, "BGM", _volume );
            if( clip == null ) { return false; }

            clip.transform.parent = i_group.transform;
            it.Add( clip );
            return true;
        }

        public bool Free() {
            return Free( C_DefaultScene );
        }

        public bool Free( string _scene ) {
            // Freeing a scene that does not exist counts as success.
            if( ! i_scene_dic.ContainsKey( _scene ) ) { return true; }

            i_scene_dic[ _scene ].Free();
            i_scene_dic.Remove( _scene );
            return true;
        }

        public bool FreeAll() {
            // The keys are copied to an array first because Free removes entries, and a Dictionary
            // cannot change while it is being enumerated.
            var key_arr = i_scene_dic.Keys.ToArray();
            foreach( var it in key_arr ) {
                Free( it );
            }
            return true;
        }

        /// <summary>
        /// Hidden from Lua. It advances every scene and builds the shared instance if none exists
        /// yet.
        /// </summary>
        [BlackList]
        public static void Proc() {
            foreach( var bgm_scene in World_libcs_BGM.ins.i_scene_dic.Values ) {
                bgm_scene.Proc();
            }
        }

        public bool Play( bool _is_random = false ) {
            return Play( null, _is_random );
        }

        public bool Play( string _scene, bool _is_random = false ) {
            _scene = ( _scene == null ) ? C_DefaultScene : _scene;

            if( ! i_scene_dic.ContainsKey( _scene ) ) {
                return i_log.Error( "Play", "not exist. scene=" + _scene, false );
            }
            i_scene_dic[ _scene ].Play( _is_random );
            return true;
        }

        public bool Stop() {
            return Stop( null );
        }

        public bool Stop( string _scene ) {
            _scene = ( _scene == null ) ? C_DefaultScene : _scene;

            if( ! i_scene_dic.ContainsKey( _scene ) ) {
                return i_log.Error( "Stop", "not exist. scene=" + _scene, false );
            }
            i_scene_dic[ _scene ].Stop();
            return true;
        }

        //----

        private class BgmScene {
            private List <uAudioClip> i_list;
            /// <summary>
            /// -1 means no clip is current; Proc moves it on to the next clip.
            /// </summary>
            private int     i_idx;
            private bool    i_is_random;
            private bool    i_is_playing;

            public int      count {
                get {
                    return i_list.Count;
                }
            }

            public BgmScene() {
                i_list       = new List <uAudioClip>();
                i_idx        = -1;
                i_is_random  = false;
                i_is_playing = false;
            }

            public void Add( uAudioClip _clip ) {
                i_list.Add( _clip );
            }

            public void Free() {
                this.Stop();

                foreach( var it in i_list ) {
                    GameObject.Destroy( it.gameObject );
                }
                i_list.Clear();
            }

            public void Play( bool _is_random ) {
                i_is_random  = _is_random;
                i_is_playing = true;
            }

            public void Stop() {
                i_is_playing = false;
                // Resetting to -1 makes a later linear Play start again from the first clip.
                i_idx        = -1;

                foreach( var it in i_list ) {
                    if( it.is_playing ) { it.Stop(); }
                }
            }

            /// <summary>
            /// シーンの状態に応じて一回一曲を再生。
            /// 再生完了後、状態に応じて次曲再生へ移る。
            /// </summary>
            public void Proc() {
                // 再生条件
                if( ! i_is_playing ) { return; }
                // An empty scene does nothing. After this check, a current clip that is still
                // playing also ends the call, so a new clip starts only once the previous one has
                // finished or been stopped.
                if( count < 1 )      { return; }

                // 現在の曲が演奏中ならここで無事故退出
                if( i_idx >= 0 && i_list[ i_idx ].is_playing ) { return; }

                // 次曲の決定
                if( i_is_random ) {
                    // In random mode a lone clip is simply replayed. In linear mode, further down,
                    // the index steps -1, 0, 1, 2, 0 for three clips.
                    if( count == 1 ) {
                        i_idx = 0;

                    } else {
                        // ノンストップランダム:
                        // 現在の曲を除去し、それ以外からランダム再生
                        var tmp = i_idx;
                        // Draws again until the index differs from the previous one, so the same
                        // clip never plays twice in a row. Starting from -1, any draw in
                        // 0..count-1 ends the loop at once.
                        while( i_idx == tmp ) {
                            i_idx = (new System.Random()).Next( count );
                        }
                    }

                } else {
                    // ノンストップリニア = ループ再生
                    i_idx = ( i_idx + 1 ) % count;
                }

                // 決まった曲を１回だけ再生開始
                i_list[ i_idx ].Play( false );
            }
        }
    }

}
