/*
 * Builds the unsorted "System" folder where the rule and theme scripts are chosen, sound options
 * are set and config.yaml is saved. The selections go into Config on each GUI pass. When a
 * selected name differs from the active script, the phase switches to the matching load state, so
 * choosing a name is itself what requests the reload.
 */
using RapidGUI;
using UnityEngine;
using UniRx;

using Cnv = Sc.StringConv;

namespace MazeWalker
{
public static class SystemMenu
{
  static SystemMenu()
  {
    i_xt = Sc.xTable.Create("System", null, false);  //$ not sorted
    i_xt.is_sorted = false;
    i_xt.rgui.style = "folder";
    i_xt.rgui.preGenerateGuiItems = PreGenerateGuiItems;

    i_log = Sc.LogWriter.Create(null, "SystemMenu");

    i_option = InitOption();
  }

  public static Sc.xTable xt { get{ return  i_xt;  } }

  private static RapidGUI.Folds InitOption()
  {
    var folds = new Folds();
    // opt is read once when the class initializes, so the sliders edit that option object; both
    // folds are added under the same label.
    var opt = Config.data.option;

    folds.Add("Sound", () => {
      opt.sound.volume_BGM = RGUI.Slider(opt.sound.volume_BGM, 0, 100, "volume_BGM");
    });
    folds.Add("Sound", () => {
      opt.sound.volume_SE = RGUI.Slider(opt.sound.volume_SE, 0, 100, "volume_SE");
    });

    return  folds;
  }

  private static void PreGenerateGuiItems()
  {
    using (new GUILayout.HorizontalScope()) {
      using (new GUILayout.VerticalScope()) {
        using(new RGUI.EnabledScope(!Phase.is_inplay)) {  GUI_Rule();  }
        using(new RGUI.EnabledScope((LuaScript.Rule.is_active) && !Phase.is_inplay)) {  GUI_Theme();  }
        using(new RGUI.EnabledScope(!Phase.is_inplay)) {  i_option.DoGUI();  }

        GUILayout.Space(20);
        using(new RGUI.EnabledScope(!Phase.is_inplay)) {
          // Saving is disabled while a quest is in play.
          if(GUILayout.Button("Save config.yaml")) {  Config.Save();  }
        }
      }
      GUILayout.Label(new string(' ', 30));
    }
    GUILayout.Space(20);
  }

  private static void GUI_Rule()
  {
    string name = LuaScript.Rule.is_active ? LuaScript.Rule.GetActiveName() : "---";

    using(new GUILayout.HorizontalScope()) {
      using(new RGUI.ColorScope(LuaScript.Rule.is_active ? Color.green : Color.red)) {
        GUILayout.Label($"RuleScript [ {name} ]");
      }
      Config.SetRulename(RGUI.SelectionPopup(Config.data.rulename, LuaScript.FileLister.GetRules()));
      // Checked on every pass, so the phase change is requested whenever the chosen name and the
      // active rule differ.
      if(Config.data.rulename != LuaScript.Rule.GetActiveName())
      {   Phase.Change(Phase.State.LoadRule);  }  // リロード要求
    }
  }

  private static void GUI_Theme()
  {
    // Theme selection needs an active rule, a phase at or after NoTheme in the State enum order,
    // and no quest in play.
    using(new RGUI.EnabledScope(LuaScript.Rule.is_active && (Phase.State.NoTheme <= Phase.state) && !Phase.is_inplay)) {
      string name = LuaScript.Theme.is_active ? LuaScript.Theme.GetActiveName() : "---";

      using(new GUILayout.HorizontalScope()) {
        using(new RGUI.ColorScope(LuaScript.Theme.is_active ? Color.green : Color.red)) {
          GUILayout.Label($"ThemeScript [ {name} ]");
        }
        Config.SetThemename(RGUI.SelectionPopup(Config.data.themename, LuaScript.FileLister.GetThemes(Config.data.rulename)));
        if(Config.data.themename != LuaScript.Theme.GetActiveName())
        {   Phase.Change(Phase.State.LoadTheme);  }  // リロード要求
      }
    }
  }
  

  ////

  private static Sc.LogWriter i_log;
  private static Sc.xTable i_xt;
  private static Folds i_option;
}
}
