/*
 * Queues of Lua callbacks grouped by section name and run once per pass. The manager keeps one
 * queue per section, and CallAll calls only the head event of each queue. An event leaves its
 * queue after the call unless its Lua function requested a repeat through SetRepeat during that
 * call. In that case it is called again on the next pass with the repeat parameter. Empty sections
 * are dropped at the end of every pass.
 */
using static MazeWalker.Phase;
using MazeWalker.VM;

namespace MazeWalker {
    using Sc;

    using System.Collections.Generic;
    using UnityEngine;
    using System.Linq;
    using YamlDotNet.Serialization;
    using System.IO;
    using XLua;

    /// <summary>
    /// スクリプトイベントキュー
    /// </summary>
    public class ScriptEveneQueue {

        /// <summary>
        /// セクションの名前
        /// </summary>
        private string i_name;

        /// <summary>
        /// スクリプトイベントリスト
        /// </summary>
        private List<ScriptEvent> i_list;

        /// <summary>
        /// 起動しているスクリプトイベント
        /// </summary>
        private ScriptEvent i_act_event;

        /// <summary>
        /// フェーズの前後関係なく実行する場合trueにする
        /// </summary>
        private bool i_can_cross_phases;
        public string name { get { return i_name; } }
        public bool is_empty { get { return i_list.Count < 1; } }
        public bool can_cross_phases { get => i_can_cross_phases; set => i_can_cross_phases=value; }

        public bool is_first_call { get { if (null == i_act_event) { return false; }  return i_act_event.is_first_call; } }

        public static ScriptEveneQueue Create(string _name) {
            ScriptEveneQueue n = new ScriptEveneQueue();
            if (false == n.Init(_name)) { return null; }
            return n;
        }//Create

        private bool Init(string _name) {

            i_name = _name;

            i_list=new List<ScriptEvent>();

            i_act_event=null;

            i_can_cross_phases=false;

            return true;
        }//Init

        public bool Enqueue(ScriptEvent _se) {
            if (null==_se) { return false; }
            i_list.Add(_se);
            return true;
        }

        /// <summary>
        /// An empty queue counts as success. Otherwise the head becomes the active event and is
        /// removed only if it did not request a repeat during this call. A repeating head stays in
        /// place and holds back the events behind it.
        /// </summary>
        public bool Call(PhaseSituation _si) {

            if (i_list.Count < 1) { return true; }

            i_act_event = i_list[0];
            bool ret = i_act_event.Call(_si);
            if (false == i_act_event.do_repeat) { i_list.RemoveAt(0); }

            return ret;
        }

        /// <summary>
        /// Forwards to the event set by the most recent Call.
        /// </summary>
        public void SetRepeat(LuaTable _param) { i_act_event.SetRepeat(_param); }
    }//ScriptEventQueue



    /// <summary>
    /// スクリプトイベントキュー管理
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public class ScriptEveneQueueManager {

        private Dictionary<string, ScriptEveneQueue> i_dic;

        private ScriptEveneQueue i_act_queue;

        public string section_name {
            get {
                if (null == i_act_queue) { return null; }
                return i_act_queue.name;
            }
        }

        public bool is_first_call { get {  if (null==i_act_queue) { return false; }    return i_act_queue.is_first_call; } }

        public static ScriptEveneQueueManager Create() {
            ScriptEveneQueueManager n = new ScriptEveneQueueManager();
            if ( false == n.Init() ) { return null; }
            return n;
        }//Create

        private bool Init() {
            i_dic = new Dictionary<string, ScriptEveneQueue>();
            i_act_queue = null;
            return true;
        }//Init


        /// <summary>
        /// Creates the section's queue on first use. Events of one section run in the order they
        /// were enqueued, one per pass.
        /// </summary>
        public bool Enqueue(string _sec, string _func, LuaTable _st_param) {
            ScriptEvent se = ScriptEvent.Create(_func, _st_param);
            if (false == i_dic.ContainsKey(_sec)) { i_dic[ _sec ] = ScriptEveneQueue.Create(_sec); }
            return i_dic[_sec].Enqueue(se);
        }

        [BlackList]
        public bool CallAll(PhaseSituation _si) {

            IsSuccess suc = IsSuccess.Create(IsSuccess.C_DefaultTrueRetcode);

            // Values and keys are copied with ToArray, so callbacks that add sections and the
            // removal loop below do not modify the dictionary being enumerated. Sections added
            // during a pass are first called on the next pass.
            foreach (var v in i_dic.Values.ToArray()) {
                i_act_queue = v;
                // Every queue is called even after a failure, and each result is handed to suc,
                // which decides the overall return.
                suc.b = v.Call(_si);
            }
            // With no active queue, SetRepeat does nothing until the next pass sets one.
            i_act_queue=null;

            foreach (var sec in i_dic.Keys.ToArray()) { if (i_dic[sec].is_empty) {i_dic.Remove(sec); } }

            return suc.is_success;
        }

        public void SetRepeat(LuaTable _param) {
            if (null==i_act_queue) { return; }
            i_act_queue.SetRepeat(_param);
        }
        public bool IsExist(string _sec) { return i_dic.ContainsKey(_sec); }
        public bool SetCrossPhases(string _sec) { if (i_dic.ContainsKey(_sec)) { i_dic[_sec].can_cross_phases = true; } return true; }
        public bool UnsetCrossPhases(string _sec) { if (i_dic.ContainsKey(_sec)) { i_dic[_sec].can_cross_phases = false; } return true; }

        /// <summary>
        /// Phase switching is allowed only when every remaining section may cross phases. With no
        /// sections, it is allowed.
        /// </summary>
        public bool AllowSwitchPhase() {
            foreach (var v in i_dic.Values) { if (false == v.can_cross_phases) { return false;  } }
            return true;
        }
    }//ScriptEvenManager



    /// <summary>
    /// One pending Lua function call, with a start parameter fixed at creation and a repeat
    /// parameter set by SetRepeat.
    /// </summary>
    public class ScriptEvent {
        /// <summary>
        /// スクリプトの関数名
        /// </summary>
        private string i_func;

        /// <summary>
        /// 初回のみの起動
        /// </summary>
        private object i_st_param;

        /// <summary>
        /// 毎回起動する処理のパラメータ
        /// </summary>
        private object i_rp_param;

        /// <summary>
        /// 初回のみ起動する処理か
        /// </summary>
        private bool i_is_first_call;
        /// <summary>
        /// もう一度起動するか
        /// </summary>
        private bool i_do_repeat;

        /// <summary>
        /// 初回起動か <para/>
        /// MazeWalker側からしか起動させないのでこのメソッドはC#しか存在しない
        /// </summary>
        public bool is_first_call { get { return i_is_first_call; } }

        /// <summary>
        /// もう一度起動するか <para/>
        /// MazeWalker側からしか起動させないのでこのメソッドはC#しか存在しない
        /// </summary>
        public bool do_repeat { get { return i_do_repeat; } }

        public static ScriptEvent Create(string _func, object _st_param) {
            ScriptEvent n = new ScriptEvent();
            if (false == n.Init(_func, _st_param)) { return null; }
            return n;
        }//Create

        private bool Init(string _func, object _st_param) {
            i_func = _func;
            i_st_param = _st_param;
            i_rp_param = null;
            i_is_first_call = true;
            i_do_repeat=false;

            return true;
        }//Init

        /// <summary>
        /// do_repeat is cleared before the call, so only a SetRepeat made during this call keeps
        /// the event queued. The function is looked up by name in the world VM and receives the
        /// situation, the start parameter and the repeat parameter. If CallIfExist fails, false is
        /// returned and is_first_call stays true. Only a first return value of bool true counts as
        /// success.
        /// </summary>
        public bool Call(PhaseSituation _si) {
            i_do_repeat = false;

            object[] ret;
            if (false == WorldVM.SI.cres.CallIfExist(out ret, i_func, _si, i_st_param, i_rp_param)) { return false; }

            i_is_first_call =false;

            if (null!=ret && 0 != ret.Length) { if (ret[0] is bool) { bool b = (bool)ret[0]; if (b) { return true; } } }
            return false;
        }

        public void SetRepeat(object _param) {
            i_rp_param = _param;
            i_do_repeat = true;
        }

    }//ScriptEvent


}//namespace
