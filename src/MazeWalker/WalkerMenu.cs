/*
 * Builds an immediate-mode control panel, registered as a folder-style xTable named "Walker", for
 * driving quest actions either by hand or by stepping a Lua script. Reactive subscriptions only
 * set dirty flags, and the drawing code refreshes the action and object lists from Quest the next
 * time the manual view is drawn. In manual mode, buttons send actions through Quest.SendAction,
 * and rule values in WorldVM.SI.cres toggle each section. In script mode, Quest.Step is called
 * once per panel draw while a run is active, and the run ends when Step returns false or play
 * ends.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using RapidGUI;
using MazeWalker.VM;

namespace MazeWalker
{
	public static class WalkerMenu
	{
		public enum OperationMode
		{
			Manual,
			Script
		}
		
		static Sc.LogWriter			i_log;
		public static Sc.xTable		xt { get { return i_xt; } }
		static Sc.xTable			i_xt;
		
		static OperationMode		i_mode = OperationMode.Manual;
		
		static string[]				i_actions = new string[]{ };
		static Sc.xString			i_action;
		static string[]				i_objects = new string[]{ };
		static Sc.xString			i_object;
		static string[]				i_useitem_objects = new string[]{ };
		static Sc.xString			i_useitem_object;
		
		/// <summary>
		/// Dirty flags set by the subscriptions in InitEvents and cleared in GUI_Manual; they stay
		/// set while the panel shows Script mode.
		/// </summary>
		static bool					i_be_update_actions			= false;
		static bool					i_be_update_objects			= false;
		
		/// <summary>
		/// True only between pressing Run and either Stop, a false result from Quest.Step, or
		/// leaving play.
		/// </summary>
		static Sc.xBool				i_is_script_running			= Sc.xBool.Create("", false);


		static WalkerMenu()
		{
			i_log						= Sc.LogWriter.Create(null, "WalkerMenu");
			i_xt						= Sc.xTable.Create("Walker");
			#region CustomInspectorGUI
			i_xt.is_sorted				= false;
			i_xt.rgui.style				= "folder";
			// All panel content is drawn by PreGenerateGuiItems through this hook.
			i_xt.rgui.postGenerateGuiItems = PreGenerateGuiItems;
			i_xt         .rgui.folder.Open();
			#endregion
			i_action					= Sc.xString.Create("action", "");
			i_object					= Sc.xString.Create("object", "");
			i_useitem_object			= Sc.xString.Create("useitem_object", "");
			InitEvents();
		}
		
		static void InitEvents()
		{
			// Only phase changes that land in round input flag a refresh, so repeated emissions of
			// the same phase do not re-query actions.
			Phase.rx.DistinctUntilChanged().Where(_=>Phase.is_round_input).Subscribe(_=>{
				i_be_update_actions = true;
			});
			(i_action.rx as StringReactiveProperty).DistinctUntilChanged().Subscribe(_=>{
				i_be_update_objects = true;
			});
		}


		static void PreGenerateGuiItems()
		{
			// Falls back to Manual when the script is inactive, because the mode selector is
			// disabled in that state and Script could not be left otherwise.
			if(i_mode==OperationMode.Script && !MazeWalker.LuaScript.Walker.is_active)	i_mode = OperationMode.Manual;
			
			using(new RGUI.EnabledScope(Phase.is_round_input)){
				
				using(new RGUI.EnabledScope(Phase.is_round_input && MazeWalker.LuaScript.Walker.is_active)) GUI_Mode();
				GUILayout.Space(20);
				
				switch(i_mode){
				case OperationMode.Manual : GUI_Manual();break;
				case OperationMode.Script : GUI_Script();break;
				}
			}
			GUILayout.Space(20);
		}
		
		static void GUI_Mode()
		{
			i_mode = RGUI.Field<OperationMode>(i_mode, "Mode");
		}
		
		static void GUI_Manual()
		{
			//update actions
			if(i_be_update_actions){
				i_actions = Quest.GetActions();
				i_useitem_objects = Quest.GetObjects("UseItem");
				if(i_useitem_objects==null || i_useitem_objects.Length<1)   i_useitem_object.val = "";
				i_be_update_actions = false;
				// A new action list can invalidate the current action, so the object list is
				// refreshed in the same draw.
				i_be_update_objects = true;
			}
			//update objects
			if(i_be_update_objects){
				i_objects = Quest.GetObjects(i_action.val);
				if(i_objects==null || i_objects.Length<1)	i_object.val = "";
				i_be_update_objects = false;
			}

			//--------------------
			//	Preset Button
			//--------------------
			PresetButtons();

			////////////////////
			//	UseItem
			////////////////////
			var enable_use_item		= Sc.cvBool.Create(WorldVM.SI.cres, "rule.control.enable_use_item_control", null, true);
			if(enable_use_item!=null && enable_use_item.val==true){
				//Subject:Action  +  Object
				using(new RGUI.EnabledScope(IsExistAction("UseItem"))){
					GUILayout.Label("UseItem");
					using(new RGUI.IndentScope(32))using(new GUILayout.HorizontalScope()){
						// Drops a selection that the refreshed list no longer offers, so the
						// button never sends a stale object.
						if(i_useitem_objects.ToList().Contains(i_useitem_object.val)==false)  i_useitem_object.val = "";
						i_useitem_object.val = RGUI.SelectionPopup(i_useitem_object.val, i_useitem_objects);
						using(new RGUI.EnabledScope(IsExistAction("UseItem") && i_useitem_object.val!=null && ((string)i_useitem_object.val).Length>0))
						if(GUILayout.Button($"UseItem {i_useitem_object.val}")) Quest.SendAction("UseItem", i_useitem_object.val);
					}
				}
			}
			

			////////////////////
			//	Other
			////////////////////
			var enable_other		= Sc.cvBool.Create(WorldVM.SI.cres, "rule.control.enable_other_control", null, true);
			if(enable_other!=null && enable_other.val==true){
				GUILayout.Label("Other");
				using(new RGUI.IndentScope(32)){
					//update list when action does'nt exist
					if(i_actions.ToList().Contains(i_action.val)==false){   i_action.val = ""; i_object.val = ""; }
					if(i_objects.ToList().Contains(i_object.val)==false)   i_object.val = "";
					
					using(new GUILayout.HorizontalScope()){
						GUILayout.Label("Action");
						i_action.val = RGUI.SelectionPopup(i_action.val, i_actions);
					}
					using(new GUILayout.HorizontalScope()){
						GUILayout.Label("Object");
						i_object.val = RGUI.SelectionPopup(i_object.val, i_objects);
					}
					using(new RGUI.EnabledScope(Phase.is_round_input && i_action.val!=null && ((string)i_action.val).Length>0))
					if(GUILayout.Button($"{i_action.val} {i_object.val}")) Quest.SendAction(i_action.val, i_object.val);
				}
			}
		}


		static void GUI_Script()
		{
			var is_remote_peek			= false;
			// Leaving play cancels a run so it does not resume in the next session.
			if(Phase.is_inplay==false)	i_is_script_running.Off();
			
			using(new GUILayout.HorizontalScope()){
				using(new RGUI.EnabledScope(Phase.is_round_input && i_is_script_running.is_off))
				{
					// Step requests exactly one Quest.Step in this draw; it and Run are disabled
					// while a run is active.
					if(GUILayout.Button("Step\n❯"))	is_remote_peek = true;
					if(GUILayout.Button("Run\n▶"))	i_is_script_running.On();
				}
				using(new RGUI.EnabledScope(i_is_script_running.is_on))
				{
					if(GUILayout.Button("Stop\n■"))	i_is_script_running.Off(); 
				}
			}
				
			// While running, every draw that falls in round input performs one step, so the script
			// advances one round at a time.
			if(Phase.is_round_input  &&  i_is_script_running.is_on)
				is_remote_peek = true;

			// Run Script
			if(is_remote_peek && Quest.Step()==false)	i_is_script_running.Off();
		}
		
		static bool IsExistAction(string _act)
		{
			// Outside round input no action is considered available, which also disables the
			// UseItem controls.
			if(Phase.is_round_input==false)  return false;

			foreach(var act in Quest.GetActions())
				if(act==_act) return true;

			return false;
		}
		
		
		
		/**
		[control]
		preset_buttons = {
			{
				{ label='Push1', action='PushButton', object='Button1' },
				{ label='Push2', action='PushButton', object='Button2' },
			},
			{
				{ label='Leave', action='Leave', object=null },
				{ label='Replay', action='ReplayStage', object=null },
			}
		}
		**/
		static void PresetButtons()
		{
			// Expects a table of rows, each a list of button tables as in the comment above; each
			// row is laid out horizontally.
			var lt_buttons	= WorldVM.SI.cres.Get<XLua.LuaTable>("rule.control.preset_buttons");
			if(lt_buttons==null) return;
			
			lt_buttons.ForEach<int, XLua.LuaTable>((i, v)=>{
				using(new GUILayout.HorizontalScope()) v.ForEach<int, XLua.LuaTable>((a, lt)=>{
					PresetButton(lt);
				});
			});
		}

		static void PresetButton(XLua.LuaTable _lt)
		{
			string label	= null;
			string action	= null;
			string obj		= null;

			if(_lt!=null){
				label		= _lt.Get<string>("label");
				action		= _lt.Get<string>("action");
				obj			= _lt.Get<string>("object");
			}
			
			// A missing label or action still draws a disabled blank button, keeping the row's
			// slot count; object may be null, as in Leave.
			if(label==null || label.Length<1
			   ||action==null || action.Length<1)
			{
				using(new RGUI.EnabledScope(false)) GUILayout.Button("");
				return;
			}

			if(GUILayout.Button(label)) Quest.SendAction(action, obj);
		}
	}
}
