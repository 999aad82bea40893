/*
 * Adds a folder view of a Lua table to the info menu for one of three VMs. The VM's state and its
 * view list are picked by the same index from two parallel arrays. The new view's xTable is then
 * added under the parent given to Create, and the view itself goes into the matching InfoMenu
 * list.
 */
using System;
using System.Collections.Generic;
using MazeWalker.VM;
using Sc;
using UnityEngine;
using XLua;

namespace MazeWalker.VmInstruction {

    [LuaCallCSharp( GenFlag.No )]
    public class InstInfoMenu {
        private LogWriter i_log;
        private xTable i_parent;

        //----

        public static InstInfoMenu Create( LogWriter _log, xTable _parent ) {
            var ins = new InstInfoMenu();
            if( ! ins.Init( _log, _parent ) ) { return null; }
            return ins;
        }

        private bool Init( LogWriter _log, xTable _parent ) {
            i_log    = _log;
            i_parent = _parent;
            return true;
        }

        public bool AddFolder( string _title, int _vm_no, string _path, bool _enable_func, bool _is_open ) {
            _title = _title == null ? "" : _title;
            _path  = _path  == null ? "" : _path;

            // Accepted numbers are 0 for Env, 1 for WorldVM and 2 for LocalVM, matching the order
            // of both arrays below.
            if( _vm_no < 0 || 2 < _vm_no ) {
                return i_log.Error( "AddView", $"select 1~2. vm_no={_vm_no}", false );
            }

            // 「_G」はつけても無意味なので排除
            if( _path == "_G" || 0 <= _path.IndexOf("_G._G") ) {
                // A path of _G, or one containing _G._G anywhere, is cleared entirely, so
                // "_G._G.stage" also becomes "".
                _path = "";
            }

            // 情報を格納する序列つきVM
            var cres_list = new Cres[] {
                Env         .cres,
                WorldVM.SI.cres,
                LocalVM.SI.cres,
            };

            // LuaTableView を貯めておくコンテナ
            var tableview_list = new List <LuaTableView>[] {
                InfoMenu.env_view_list,
                InfoMenu.world_view_list,
                InfoMenu.local_view_list,
            };

            // 新たな LuaTableView を生成
            var v = LuaTableView.Create( cres_list[ _vm_no ], _path, _title, _enable_func );

            // When this fails, nothing has been registered yet.
            if( v == null ) {
                return i_log.Error( "AddFolder", $"failed. - path={_path}, title={_title}", false );
            }

            if( _is_open ) {
                v.xt.rgui.folder.Open();
            }

            // 生成したものを各々登録
            // 1.xTable
            i_parent.Add( v.xt );

            // 2.コンテナ
            tableview_list[ _vm_no ].Add( v );

            return true;
        }
    }

}
