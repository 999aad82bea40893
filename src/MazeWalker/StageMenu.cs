/*
 * Builds the unsorted "Quest" folder where the player picks the stage script, the seed and the
 * walker script, and starts or stops a quest. The static constructor registers PreGenerateGuiItems
 * as the folder's drawing callback, and the choices are written into Config through its setters on
 * each GUI pass.
 */
using RapidGUI;
using UnityEngine;
using UniRx;

using Cnv = Sc.StringConv;

namespace MazeWalker
{
public static class StageMenu
{
  static StageMenu()
  {
    i_xt = Sc.xTable.Create("Quest", null, false);  //$ not sorted
    i_xt.is_sorted = false;
    i_xt.rgui.style = "folder";
    i_xt.rgui.preGenerateGuiItems = PreGenerateGuiItems;

    i_log = Sc.LogWriter.Create(null, "QuestMenu");
  }

  public static Sc.xTable xt { get{ return  i_xt;  } }

  private static void PreGenerateGuiItems()
  {
    using (new GUILayout.HorizontalScope()) {
      using (new GUILayout.VerticalScope()) {
        // Stage selection needs an active rule; both selections lock while a quest is in play.
        using(new RGUI.EnabledScope((LuaScript.Rule.is_active) && !Phase.is_inplay)) {  GUI_Stage();  }
        using(new RGUI.EnabledScope(!Phase.is_inplay)) {  GUI_Walker();  }

        GUILayout.Space(20);
        GUI_Start("Start", "Stop");
      }
      // A fixed run of 30 spaces pads the column width.
      GUILayout.Label(new string(' ', 30));
    }
    GUILayout.Space(20);
  }

  private static void GUI_Stage()
  {
    using(new GUILayout.HorizontalScope()) {
      GUILayout.Label("Stage script");
      Config.SetStagename(RGUI.SelectionPopup(Config.data.stage.name, LuaScript.FileLister.GetStages(Config.data.rulename)));
    }

    using(new RGUI.IndentScope(32)) {
      using (new GUILayout.HorizontalScope()) {
        // The seed field can be edited only while random seeding is off.
        using(new RGUI.EnabledScope((!Config.data.stage.is_random_seed) && (!Phase.is_inplay))) {
          Config.data.stage.seed = RGUI.Field<int>(Config.data.stage.seed, "Seed");
        }
        Config.data.stage.is_random_seed = RGUI.Field<bool>(Config.data.stage.is_random_seed, "Random");
      }
    }
  }

  private static void GUI_Walker()
  {
    using (new GUILayout.HorizontalScope()) {
      GUILayout.Label("Walker script");
      Config.SetWalkername(RGUI.SelectionPopup(Config.data.walkername, LuaScript.FileLister.GetWalkers()));
    }

    using(new RGUI.IndentScope(32)) {
    }
  }



  /// <summary>
  /// The menubar also draws these buttons, with its own labels. Start needs a playable phase, no
  /// quest in play, and valid stage and walker names; Stop is enabled only while a quest is in
  /// play.
  /// </summary>
  public static void GUI_Start(string _start_text, string _stop_test)
  {
    using (new GUILayout.HorizontalScope()) {
      using(new RGUI.EnabledScope(Phase.is_playable && !Phase.is_inplay && LuaScript.Stage.IsValidNameSelected() && LuaScript.Walker.IsValidNameSelected())) {
        if(GUILayout.Button(_start_text))   {  Phase.QuestStart();  }
      }
      using(new RGUI.EnabledScope(Phase.is_inplay)) {
        using (new RGUI.BackgroundColorScope(Color.red)) {
          if(GUILayout.Button(_stop_test))  {  Phase.QuestStop();  }
        }
      }
    }
  }



  private static Sc.LogWriter i_log;
  private static Sc.xTable i_xt;
}
}
