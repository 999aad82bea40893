/*
 * Turns the script table walker.actions into a lookup of action names and their target names, and
 * passes the chosen action on to the phase machine. UpdateWalkerActions rebuilds the dictionary
 * that GetActions and GetObjects read. SendAction logs the choice, stores it in the two public
 * fields, records it in the action history and advances the phase. Step asks the walker script for
 * its next action and drops back to Playable when none comes. The stored action and target are
 * what the RoundAction script later receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XLua;

using Sc;

using vm		= MazeWalker.VM;
using wscript	= MazeWalker.LuaScript;


namespace MazeWalker {
/**
 *	@brief		ゲーム管理
 */
public static class Quest {
	//========================================================================

	//------------------------------------------------------------------------
	//	Static Variables
	//------------------------------------------------------------------------
	static LogWriter	i_log							= LogWriter.Create(null, "Quest");
	/// <summary>
	/// Maps each action name to its target names; a null value marks an action that takes no
	/// target.
	/// </summary>
	static Dictionary<string, string[]>
						i_dic_walker_actions			= new Dictionary<string, string[]>();
	public static string
						walker_action_act;
	public static string
						walker_action_obj;


	//========================================================================

	//------------------------------------------------------------------------
	//	walker.actionsからdicを作る
	//------------------------------------------------------------------------
	public static bool UpdateWalkerActions() {
		//--------
		//	作り直すので空にする
		//--------
		i_dic_walker_actions.Clear();

		//--------
		//	actionリスト
		//--------
		if(!vm.WorldVM.SI.cres.Get<XLua.LuaTable>("walker.actions", out var actions, false)) {
			// The dictionary is already cleared here, so a missing table leaves no actions and
			// returns false.
			return false;
		}
		actions.ForEach((string _act, object _obj) => {
			//--------
			//	アクション名なしなら無視
			//--------
			if(_act == null || _act.Length < 1) {
				return;
			}

			//--------
			//	対象なしアクションなら
			//--------
			var	_objs	= _obj as XLua.LuaTable;
			// A value that is not a table, such as true or a string, makes the action targetless.
			if(_objs == null) {
				i_dic_walker_actions.Add(_act, null);
				return;
			}

			//--------
			//	listなら
			//--------
			var	list	= new List<string>();
			// Lua arrays start at 1, so cnt 0..Length-1 reads indices 1..Length; entries that are
			// not strings are dropped, e.g. {"door", 3, "key"} gives ["door", "key"].
			for(var cnt=0; cnt<_objs.Length; cnt++) {
				var	obj	= _objs.Get<object, object>(1+cnt) as string;
				if(obj != null) {
					list.Add(obj);
				}
			}
			i_dic_walker_actions.Add(_act, list.ToArray());
		});

		return true;
	}

	//------------------------------------------------------------------------
	//	生成してあるアクションのリスト取得
	//------------------------------------------------------------------------
	public static string[] GetActions() {
		return i_dic_walker_actions.Keys.ToArray();
	}

	//------------------------------------------------------------------------
	//	生成してある対象のリスト取得
	//------------------------------------------------------------------------
	public static string[] GetObjects(string _action) {
		//--------
		//	指定アクションがないなら
		//--------
		if(!i_dic_walker_actions.ContainsKey(_action)) {
			return new string[0];
		}

		//--------
		//	対象リストを返す
		//--------
		var	list	= i_dic_walker_actions[_action];
		// Unknown and targetless actions both yield an empty array, so callers never receive null.
		return list == null ? new string[0] : list;
	}

	//------------------------------------------------------------------------
	//	player行動発生
	//------------------------------------------------------------------------
	public static void SendAction(string _action, string _object) {
		// The action is left-aligned and padded to 12 characters, e.g. "action=open        ,
		// object=door".
		var	message	= string.Format("action={0,-12}", _action);
		if(_object != null) {
			message	= message + ", object=" + _object;
		}
		i_log.Message(message, true);

		// Both fields must be set before Phase.Next, because the RoundAction handler reads them
		// when it calls the script.
		walker_action_act	= _action;
		walker_action_obj	= _object;

		WalkerActionHistory.Set(_action, _object);

		Phase.Next();
	}

	//------------------------------------------------------------------------
	//	進行
	//------------------------------------------------------------------------
	public static bool Step() {
		if(!wscript.Walker.Action(out var action, out var obj)) {
			// When the walker gives no action, the quest is abandoned by jumping straight to
			// Playable rather than through QuestStop.
			Phase.Change(Phase.State.Playable);
			i_log.Warning("Quest interrupted.", true);
			return false;
		}

		SendAction(action, obj);

		return true;
	}

	//========================================================================
}


}//namespace
