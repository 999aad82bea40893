/*
 * Draws the top menu bar: a lamp showing the current phase, a reload button in the error phase,
 * and controls that step through the stages of the configured rule and start or stop a quest.
 * Create hands PreGenerateGuiItems to an xTable as its drawing callback, which lays the row out on
 * each GUI pass. The stage arrows write Config.data.stage.name directly, and StageMenu.GUI_Start
 * supplies the start and stop buttons.
 */
using RapidGUI;
using UnityEngine;
using UniRx;
using System.Linq;
using YamlDotNet.Core.Events;
using System;

using Cnv = Sc.StringConv;

namespace MazeWalker
{
public static class Menubar
{
  public static Sc.xTable Create()
  {
    var xt = Sc.xTable.Create("Menubar", null, false);
    xt.rgui.style = "none";
    xt.rgui.preGenerateGuiItems = PreGenerateGuiItems;
    return  xt;
  }

  private static void PreGenerateGuiItems()
  {
    using (new GUILayout.VerticalScope()) {
      using (new GUILayout.HorizontalScope()) {
        StateLamp();
        ReloadButton();

        StageControl();
      }

      GUILayout.Space(10);
    }
  }

  private static void StateLamp()
  {
    using(new RGUI.ColorScope(GetStateColor())) {
      // Clicking the lamp writes the description of the current phase to the StateLamp log.
      if(GUILayout.Button(GetStateText())) {   s_state_lamp.Message(GetStateMessage(), true);  }
    }
  }

  private static void ReloadButton()
  {
    // The button is drawn only in the Error phase, and pressing it returns the phase to Boot.
    if(Phase.state != Phase.State.Error)  {   return;  }

    using(new RGUI.ColorScope(Color.yellow)) {
      if(GUILayout.Button(" Reload Rule&Theme "))
      {   Phase.Change(Phase.State.Boot);  }
    }
  }

  private static void StageControl()
  {
    // Null names are shown as "(none)"; these display strings are taken before the stage name is
    // corrected below.
    string rule_name = Config.data.rulename;  rule_name = (rule_name != null) ? rule_name : "(none)";
    string stage_name = Config.data.stage.name;  stage_name = (stage_name != null) ? stage_name : "(none)";
    var stages = LuaScript.FileLister.GetStages(Config.data.rulename);
    int idx = stages.ToList().IndexOf(Config.data.stage.name);  // find index
    // An unknown stage name is replaced with the rule's first stage, or with an empty string when
    // the rule has none; idx stays -1 for this pass, so "<" is disabled and ">" selects stages[0].
    if(idx < 0)  //$ 指定されたstage名が不正.
    {   Config.data.stage.name = (stages.Length > 0) ? stages[0] : "";  }

    // Example with stages {a, b, c} and idx 1: "<" selects a and ">" selects c; at idx 0 or idx 2
    // the matching arrow is disabled, and both arrows are disabled while a quest is in play.
    using(new RGUI.EnabledScope(!Phase.is_inplay && (0 < idx))) {
      if(GUILayout.Button("<"))  {   Config.data.stage.name = stages[idx - 1];  }
    }

    GUILayout.Label(rule_name + ":" + stage_name);

    using(new RGUI.EnabledScope(!Phase.is_inplay && (idx < stages.Length - 1))) {
      if(GUILayout.Button(">"))  {   Config.data.stage.name = stages[idx + 1];  }
    }

    StageMenu.GUI_Start(" Start ", "  Stop  ");
  }

  private static string GetStateText()
  {
    string text = Phase.state.ToString();
    return  $" {text} ";
  } 
 
  private static Color GetStateColor()
  {
    // The result is read with the indexer, so every state Phase.state can hold needs an entry
    // here: loading states are yellow, playable and in-quest states green, and Error red.
    var dic = new System.Collections.Generic.Dictionary<Phase.State, Color>();
    dic.Add(Phase.State.Boot, Color.yellow);
    dic.Add(Phase.State.NoRule, Color.yellow);
    dic.Add(Phase.State.LoadRule, Color.yellow);
    dic.Add(Phase.State.NoTheme, Color.yellow);
    dic.Add(Phase.State.LoadTheme, Color.yellow);
    dic.Add(Phase.State.Playable, Color.green);
    dic.Add(Phase.State.QuestInit, Color.green);
    dic.Add(Phase.State.QuestStart, Color.green);
    dic.Add(Phase.State.RoundSetup, Color.green);
    dic.Add(Phase.State.RoundJudge, Color.green);
    dic.Add(Phase.State.RoundInput, Color.green);
    dic.Add(Phase.State.RoundAction, Color.green);
    dic.Add(Phase.State.RoundNext, Color.green);
    dic.Add(Phase.State.QuestStop, Color.green);
    dic.Add(Phase.State.QuestClear, Color.green);
    dic.Add(Phase.State.QuestFailure, Color.green);
    dic.Add(Phase.State.Error, Color.red);
    return  dic[Phase.state];
  }

  private static string GetStateMessage()
  {
    // Same per-state lookup as GetStateColor; this text is what the lamp logs when clicked.
    var  dic = new System.Collections.Generic.Dictionary<Phase.State, string>();
    dic.Add(Phase.State.Boot, "起動中です.");
    dic.Add(Phase.State.NoRule, "ルールを読み込んでください.");
    dic.Add(Phase.State.LoadRule, "ルールを読み込み中です.");
    dic.Add(Phase.State.NoTheme, "テーマを読み込んでください.");
    dic.Add(Phase.State.LoadTheme, "テーマを読み込み中です.");
    dic.Add(Phase.State.Playable, "ルールとテーマが用意できました.");
    dic.Add(Phase.State.QuestInit, "クエストの初期化をしています");
    dic.Add(Phase.State.QuestStart, "クエストを開始します");
    dic.Add(Phase.State.RoundSetup, "ラウンド開始準備をしています.");
    dic.Add(Phase.State.RoundJudge, "ラウンド終了判定をしています.");
    dic.Add(Phase.State.RoundInput, "Walker/Playerの行動入力待ちです.");
    dic.Add(Phase.State.RoundAction, "Walker行動中.");
    dic.Add(Phase.State.RoundNext, "ラウンド更新処理中.");
    dic.Add(Phase.State.QuestStop, "クエストを中断します.");
    dic.Add(Phase.State.QuestClear, "クエストクリア!");
    dic.Add(Phase.State.QuestFailure, "クエスト失敗.");
    dic.Add(Phase.State.Error, "エラーが発生しました.「Reload Rule&Theme」ボタンを押してリセットしてみてください.ダメな場合はソフトを再起動してください.");
    return  dic[Phase.state];
  }

  ////

  private static Sc.LogWriter s_state_lamp = Sc.LogWriter.Create(null, "StateLamp");
}
}
