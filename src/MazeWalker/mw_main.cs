/*
 * Sets up the game once and then drives it each frame: Start prepares the environment, the log
 * writer, the sound option and the menus, Update advances the background music, and OnGUI draws
 * the menus. Menu.OnGUI relies on the menu bar and lists that Start fills.
 */
using UnityEngine;

using Sc;
using MazeWalker.VmInstruction;

using vm		= MazeWalker.VM;


namespace MazeWalker {


/**
 *	@brief		起動と画面
 *	@details	シーンにPhaseProcと並べて置く
 */
public class MainProc : MonoBehaviour {
	//========================================================================

	//------------------------------------------------------------------------
	//	共通施設
	//------------------------------------------------------------------------
	LogWriter	i_log;


	//========================================================================

	//------------------------------------------------------------------------
	//	コンストラクタ
	//------------------------------------------------------------------------
	void Start() {
		//--------
		//	環境
		//--------
		if(!Env.Init()) {
			// A failed Env.Init is reported to Phase, and Start carries on with the rest of the
			// setup.
			Phase.ErrorOccurred();
		}
		// Made before the info menu below, which is handed this writer.
		i_log		= LogWriter.Create(this);

		//--------
		//	音量設定
		//--------
		uAudioClip.SetOption(Config.data.option.sound);

		//--------
		//	メニュー
		//--------
		Menu.menubar	= Menubar.Create();
		Menu.left.Add(SystemMenu.xt);
		Menu.left.Add(StageMenu.xt);
		Menu.left.Add(WalkerMenu.xt);

		//--------
		//	情報表示: env, world, local
		//--------
		var	info	= InstInfoMenu.Create(i_log, Menu.right);
		// The second argument follows the label's prefix: 0 for Env, 1 for World and 2 for Local,
		// so "walker" is added under both World and Local.
		info.AddFolder("Env: sc",			0, "sc",		false, false);
		info.AddFolder("World: stage",		1, "stage",		false, false);
		info.AddFolder("World: walker",		1, "walker",	false, false);
		info.AddFolder("Local: walker",		2, "walker",	false, false);
	}


	//========================================================================

	//------------------------------------------------------------------------
	//	更新
	//------------------------------------------------------------------------
	void Update() {
		vm.World_libcs_BGM.Proc();
	}

	//------------------------------------------------------------------------
	//	画面
	//------------------------------------------------------------------------
	void OnGUI() {
		Env.SetDefaultSettingUI();
		Menu.OnGUI();
	}


	//========================================================================
}

}//namespace
