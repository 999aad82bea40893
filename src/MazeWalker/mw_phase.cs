/*
 * Runs the game as a state machine. Phase keeps the current state in a reactive property, derives
 * four flags from it, and moves on either through a fixed successor table (Next) or by jumping
 * directly (Change, QuestStart, QuestClear and the like). PhaseProc is a Unity component whose
 * Update runs once per frame: it counts frames spent in the current state, runs that state's
 * handler, then passes the situation to the event manager. Most handlers do their one-time work,
 * such as loading or calling a stage Lua function, on the first frame of a state, then wait until
 * the event manager allows switching. Any failed load or script call jumps to Error, which Next
 * never leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UniRx;

using XLua;

using Sc;
using MazeWalker.LuaScript;

using vm		= MazeWalker.VM;


namespace MazeWalker {


/**
 *	@brief		phase定義
 */
static public class Phase {
	//========================================================================

	//------------------------------------------------------------------------
	//	型定義
	//------------------------------------------------------------------------
	public enum State {
		/// <summary>
		/// Order matters: the flag subscriptions in the static constructor compare states by range,
		/// so inserting or moving a value changes which states count as no-rule, no-theme, playable
		/// or in-play.
		/// </summary>
		Boot,				///< 起動
		NoRule,
		LoadRule,
		NoTheme,
		LoadTheme,

		/// <summary>
		/// Playable through QuestFailure all make is_playable true.
		/// </summary>
		Playable,			///< 再生可能
		QuestInit,
		QuestStart,
		/// <summary>
		/// RoundSetup through RoundNext form the repeating round loop and make is_inplay true.
		/// </summary>
		RoundSetup,			///< 往復
		RoundJudge,
		RoundInput,
		RoundAction,
		RoundNext,
		QuestStop,			///< 終了処理
		QuestClear,
		QuestFailure,
		Error,				///< 失敗終了（ゲームオーバーと少し違う）
	}

	//------------------------------------------------------------------------
	///	@brief		phase記録用の管理ステータス
	//------------------------------------------------------------------------
	public class PhaseSituation {
		/// <summary>
		/// Frames run in the current state; 0 on the first frame, which is_first tests.
		/// </summary>
		public int count { get; set; }
		/// <summary>
		/// Filled each frame from Time.deltaTime before the handler runs.
		/// </summary>
		public float delta_time { get; set; }
		public bool is_first { get { return count == 0; } }

		public PhaseSituation() {
			count			= 0;
			delta_time		= 0F;
		}
	}
	[Serializable]
	public class PhaseStateReactiveProperty : ReactiveProperty<State> {
		public PhaseStateReactiveProperty(State _st) : base(_st) {
		}
	}


	//========================================================================

	//------------------------------------------------------------------------
	//	変数実体
	//------------------------------------------------------------------------
	static PhaseStateReactiveProperty	i_rx		= new PhaseStateReactiveProperty(State.Boot);
	static PhaseSituation				i_situation	= new PhaseSituation();

	//------------------------------------------------------------------------
	//	phase制御関係
	//

	static xBool	i_is_norule		= xBool.Create("is_norule", false);			///< ルールなしならtrue
	static xBool	i_is_notheme	= xBool.Create("is_notheme", false);		///< テーマなしならtrue
	static xBool	i_is_playable	= xBool.Create("is_playable", false);		///< 再生可能ならtrue
	static xBool	i_is_inplay		= xBool.Create("is_inplay", false);			///< 再生中ならtrue

	//========================================================================

	//------------------------------------------------------------------------
	//	アーキテクチャ
	//------------------------------------------------------------------------
	static public State				state			{ get { return i_rx.Value; } }
	static public PhaseStateReactiveProperty
									rx				{ get { return i_rx; } }
	static public PhaseSituation	situation		{ get { return i_situation; } }
	static public bool				is_norule		{ get { return i_is_norule.is_true; } }
	static public bool				is_notheme		{ get { return i_is_notheme.is_true; } }
	static public bool				is_playable		{ get { return i_is_playable.is_true; } }
	static public bool				is_inplay		{ get { return i_is_inplay.is_true; } }
	static public bool				is_round_input	{ get { return state == State.RoundInput; } }


	//========================================================================

	//------------------------------------------------------------------------
	//	コンストラクタ
	//------------------------------------------------------------------------
	static Phase() {
		//--------
		//	state変わったらカウントリセット
		//--------
		i_rx.
			DistinctUntilChanged().
			Subscribe(_ => {
				// Update increments the count before calling the handler, so -1 becomes 0 on the
				// first frame in the new state. DistinctUntilChanged means setting the same state
				// again does not restart the count. A reactive property also reports its current
				// value when subscribed, so Boot starts at -1 as well.
				i_situation.count	= -1;	///< -1にすると、この後Updateが呼ばれて0になる
			});

		//--------
		//	ルール無し
		//--------
		i_rx.
			DistinctUntilChanged().
			Subscribe(p => i_is_norule.val = (p <= State.NoRule));

		//--------
		//	テーマ無し
		//--------
		i_rx.
			DistinctUntilChanged().
			Subscribe(p => i_is_notheme.val = (p <= State.NoTheme));

		//--------
		//	再生可能
		//--------
		i_rx.
			DistinctUntilChanged().
			Subscribe(p => i_is_playable.val = (State.Playable <= p) && (p <= State.QuestFailure));

		//--------
		//	再生中
		//--------
		i_rx.
			DistinctUntilChanged().
			Subscribe(p => i_is_inplay.val = (State.RoundSetup <= p) && (p <= State.RoundNext));
	}


	//========================================================================

	//------------------------------------------------------------------------
	//	phase設定
	//------------------------------------------------------------------------
	static public void Change(State _s) {
		// Jumps straight to the given state without consulting the successor table.
		i_rx.Value	= _s;
	}

	//------------------------------------------------------------------------
	//	次のphaseへ
	//------------------------------------------------------------------------
	static public void Next() {
		// The table is rebuilt on each call and covers all seventeen states, so the lookup cannot
		// miss. Traced: Boot to NoRule to LoadRule to NoTheme to LoadTheme to Playable to
		// QuestInit to QuestStart, then the round loop RoundSetup, RoundJudge, RoundInput,
		// RoundAction, RoundNext and back to RoundSetup. QuestStop, QuestClear and QuestFailure
		// each lead back to Playable, and Error leads to itself. Note that LoadRule leads to
		// NoTheme, not to LoadTheme.
		var table = new Dictionary<State, State>() {
			//	ゲームは起動
			{	State.Boot,			State.NoRule },

			//	ルールが登録されていない: この状態ではスクリプトは実行されない
			{	State.NoRule,		State.LoadRule },
			{	State.LoadRule,		State.NoTheme },

			//	テーマが登録されていない: この状態ではスクリプトは実行されない。
			{	State.NoTheme,		State.LoadTheme },
			{	State.LoadTheme,	State.Playable },

			//	テーマあり（ゲームはプレイ可能）
			{	State.Playable,		State.QuestInit },

			//	プレイ（迷宮攻略）開始処理
			//	stage生成
			{	State.QuestInit,	State.QuestStart },
			//	破壊の閃光
			//	手数制限
			//	キー初期化
			//	セーブポイント有効、無効
			{	State.QuestStart,	State.RoundSetup },

			//	===== 往復ここから =====
			//	スペ、インベントリ開く、など
			//	破壊の閃光
			//	手数制限
			//	時間制限
			//	actionがなければ娘た走
			//	アニメーション
			{	State.RoundSetup,	State.RoundJudge },

			//	trap
			//	kill
			//	失格判定
			{	State.RoundJudge,		State.RoundInput },

			//	ユーザ入力待ち

			//	アニメーション
			//	object
			{	State.RoundInput,	State.RoundAction },

			//	scroll or goal
			//	goal ... 移動した後になるので、マス移動中にやること注意
			//	scroll ... 移動した後になるので、マス移動中にやること注意
			//	map initされてれば。。
			{	State.RoundAction,	State.RoundNext },

			//	===== 往復ここまで =====
			{	State.RoundNext,	State.RoundSetup },

			//	QuestStopが呼ばれたら
			{	State.QuestStop,	State.Playable },

			//	QuestClearが呼ばれたら
			{	State.QuestClear,	State.Playable },

			//	QuestFailureが呼ばれたら
			{	State.QuestFailure,	State.Playable },

			//	エラー発生中 => 抜け出せない
			{	State.Error,		State.Error },
		};

		//--------
		//	次のstate取得
		//--------
		var nx	= table[state];

		//--------
		//	ステート遷移
		//--------
		i_rx.Value		= nx;
	}

	//------------------------------------------------------------------------
	//	探索開始
	//------------------------------------------------------------------------
	static public void QuestStart() {
		// Starting a quest enters QuestInit; the QuestStart state follows only after
		// initialisation succeeds.
		i_rx.Value	= State.QuestInit;
	}

	//------------------------------------------------------------------------
	//	探索中断
	//------------------------------------------------------------------------
	static public void QuestStop() {
		// QuestStop, QuestClear and QuestFailure can be entered from any state, and each then
		// returns to Playable through Next.
		i_rx.Value	= State.QuestStop;
	}

	//------------------------------------------------------------------------
	//	探索成功終了
	//------------------------------------------------------------------------
	static public void QuestClear() {
		i_rx.Value	= State.QuestClear;
	}

	//------------------------------------------------------------------------
	//	探索失敗終了
	//------------------------------------------------------------------------
	static public void QuestFailure() {
		i_rx.Value	= State.QuestFailure;
	}

	//------------------------------------------------------------------------
	//	もう無理
	//------------------------------------------------------------------------
	static public void ErrorOccurred() {
		// Error can only be left by a direct Change; Next keeps it in Error.
		i_rx.Value	= State.Error;
	}

	//------------------------------------------------------------------------
	//	フェイズ更新を許可するか
	//------------------------------------------------------------------------
	static public bool AllowSwitch() {
		// Handlers stay in their current state until the event manager allows a switch, so
		// transitions can wait for work running in events.
		return vm.WorldVM.evmanager.AllowSwitchPhase();
	}


	//========================================================================
}

/**
 *	@brief		phase制御
 */
public class PhaseProc : MonoBehaviour {
	//========================================================================

	//------------------------------------------------------------------------
	//	Constants
	//------------------------------------------------------------------------
	public const string	C_ScriptFunction_QuestStart		= "stage.QuestStart";
	public const string	C_ScriptFunction_RoundSetup		= "stage.RoundSetup";
	public const string	C_ScriptFunction_RoundJudge		= "stage.RoundJudge";
	public const string	C_ScriptFunction_RoundAction	= "stage.RoundAction";
	public const string	C_ScriptFunction_RoundNext		= "stage.RoundNext";
	public const string	C_ScriptFunction_QuestStop		= "stage.QuestStop";
	public const string	C_ScriptFunction_QuestClear		= "stage.QuestClear";
	public const string	C_ScriptFunction_QuestFailure	= "stage.QuestFailure";

	/// <summary>
	/// Name of the state object that the RoundJudge script sets to nop, clear, failure or stop.
	/// </summary>
	public const string	C_State_QuestJudge				= "judge";

	//------------------------------------------------------------------------
	//	共通施設
	//------------------------------------------------------------------------
	LogWriter	i_log;


	//========================================================================

	//------------------------------------------------------------------------
	//	コンストラクタ
	//------------------------------------------------------------------------
	void Start() {
		// The Quest.Judge type and the judge object are created here, before any RoundJudge frame
		// can reset or read them.
		i_log		= LogWriter.Create(this);

		//--------
		//	勝敗判定
		//--------
		vm.WorldVM.state.CreateType("Quest.Judge", new[] {
			"nop", "clear", "failure", "stop"
		});
		// Creates the judge object from the type defined just above, so the type must exist first.
		vm.WorldVM.state.CreateObj("Quest.Judge", C_State_QuestJudge);
	}


	//========================================================================

	//------------------------------------------------------------------------
	//	更新
	//------------------------------------------------------------------------
	void Update() {
		//--------
		//	関数テーブル
		//--------
		var	proc_table = new Dictionary<Phase.State, Func<bool>>() {
			{	Phase.State.Boot,			Proc_Boot			},
			{	Phase.State.NoRule,			Proc_NoRule			},
			{	Phase.State.LoadRule,		Proc_LoadRule		},
			{	Phase.State.NoTheme,		Proc_NoTheme		},
			{	Phase.State.LoadTheme,		Proc_LoadTheme		},

			{	Phase.State.Playable,		Proc_Playable		},
			{	Phase.State.QuestInit,		Proc_QuestInit		},
			{	Phase.State.QuestStart,		Proc_QuestStart		},
			{	Phase.State.RoundSetup,		Proc_RoundSetup		},
			{	Phase.State.RoundJudge,		Proc_RoundJudge		},
			{	Phase.State.RoundInput,		Proc_RoundInput		},
			{	Phase.State.RoundAction,	Proc_RoundAction	},
			{	Phase.State.RoundNext,		Proc_RoundNext		},
			{	Phase.State.QuestStop,		Proc_QuestStop		},
			{	Phase.State.QuestClear,		Proc_QuestClear		},
			{	Phase.State.QuestFailure,	Proc_QuestFailure	},
			{	Phase.State.Error,			Proc_Error			},
		};

		//--------
		//	phaseステートを加算
		//--------
		++Phase.situation.count;
		// The handler table is rebuilt each frame and lists every state. The count is raised
		// before the handler runs, so a state changed during the previous frame starts at 0. The
		// handler's return value is not used, and the event manager receives the situation after
		// the handler, even on a frame where the state has just changed.
		Phase.situation.delta_time	= Time.deltaTime;

		//--------
		//	処理実行
		//--------
		proc_table[Phase.state]();

		//--------
		//	イベント呼び出し
		//--------
		vm.WorldVM.evmanager.CallAll(Phase.situation);
	}


	//========================================================================
	#region ***** ステート別処理 *****
	//------------------------------------------------------------------------
	//	起動
	//------------------------------------------------------------------------
	private bool Proc_Boot() {
		// On the first frame this loads the rule and theme in one pass, without stepping through
		// LoadRule and LoadTheme.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_Boot ===");

			//--------
			//	設定されたルール読み込み
			//--------
			if(!Rule.Load()) {
				// A missing or broken rule ends in Error here, rather than in NoRule as
				// Proc_LoadRule does.
				return ErrorOccurred();
			}

			//--------
			//	テーマ所持なしにする
			//--------
			Phase.Change(Phase.State.NoTheme);

			//--------
			//	テーマ
			//--------
			if(!Theme.Load() || !Theme.Init()) {
				return ErrorOccurred();
			}
			InfoMenu.UpdateWorldMenu();
		}

		// Checked every frame; on the first frame it can move the state to Playable right after
		// the theme loads. Once the state is NoTheme, later frames run Proc_NoTheme, not this
		// handler.
		if(Phase.AllowSwitch()) {
			//--------
			//	プレイ可能に
			//--------
			Phase.Change(Phase.State.Playable);
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	新規プレイ
	//------------------------------------------------------------------------
	private bool Proc_NoRule() {
		// NoRule only logs; leaving it takes an outside Next or Change, which leads to LoadRule.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx(" === Proc_NoRule ===");
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	デフォルトルールロード
	//------------------------------------------------------------------------
	private bool Proc_LoadRule() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_LoadRule ===");

			//--------
			//	設定されたルール読み込み
			//--------
			if(Rule.Load()) {
				//--------
				//	出来たらテーマ選択
				//--------
				var themes	= FileLister.GetThemes(Rule.GetActiveName());
				// When the configured theme does not belong to the newly loaded rule, the first listed
				// theme is chosen instead. An empty theme list would throw here.
				if(!themes.Contains(Config.data.themename)) {
					Config.data.themename	= themes[0];
				}
				
				InfoMenu.UpdateWorldMenu();

				// Next from LoadRule leads to NoTheme, so loading the theme needs a further step.
				Phase.Next();
			}
			else {
				//--------
				//	失敗してたらルール設定してもらう
				//--------
				Phase.Change(Phase.State.NoRule);
			}
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	道具なし
	//------------------------------------------------------------------------
	private bool Proc_NoTheme() {
		// NoTheme only logs; an outside Next leads to LoadTheme.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_NoTheme ===");
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	道具ロード
	//------------------------------------------------------------------------
	private bool Proc_LoadTheme() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_LoadTheme ===");

			//--------
			//	active解除
			//--------
			if(!Theme.Inactivate()) {
				return ErrorOccurred();
			}

			//--------
			//	道具セットをロード
			//--------
			if(!Theme.Load()) {
				return ErrorOccurred();
			}

			//--------
			//	テーマ初期化
			//--------
			if(!Theme.Init()) {
				return ErrorOccurred();
			}

			//--------
			//	テーマのメニュー更新
			//--------
			InfoMenu.UpdateWorldMenu();

			// Next from LoadTheme leads to Playable.
			Phase.Next();
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	再生可能
	//------------------------------------------------------------------------
	private bool Proc_Playable() {
		// Playable waits for Phase.QuestStart to begin a quest.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_Playable ===");
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	ゲーム開始
	//------------------------------------------------------------------------
	private bool Proc_QuestInit() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_QuestInit ===");

			//--------
			//	ランダム
			//--------
			if(Config.data.stage.is_random_seed) {
				// The new seed is written into the config data, so Stage.Generate below uses it
				// and a later Save keeps it.
				Config.data.stage.seed	= new System.Random().Next();
			}

			//--------
			//	一通りのオブジェクトを生成
			//--------
			var	succeeded	= true;
			// The || chain stops at the first failure, so, for example, a failed Stage.Generate
			// means the walker is never started.
			if(	!Rule.QuestInit()							||
				!Stage.Generate(Config.data.stage.name, Config.data.stage.seed)	||
				!LuaScript.Walker.Start(Config.data.walkername)) {
				succeeded	= false;
			}

			//--------
			//	失敗していたら
			//--------
			if(!succeeded) {
				return ErrorOccurred();
			}

			//--------
			//	動き手メニューを開く
			//--------
			var	common_func	= WalkerMenu.xt.rgui.folder;
			// Opens the walker menu folder only when it is closed.
			if(!common_func.isOpen) {
				common_func.Open();
			}

			// Next from QuestInit leads to the QuestStart state.
			Phase.Next();
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	ゲーム開始直後
	//------------------------------------------------------------------------
	private bool Proc_QuestStart() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_QuestStart ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_QuestStart);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		// The action history is cleared only when leaving QuestStart, so it covers the whole quest
		// from the first round on.
		if(Phase.AllowSwitch()) {
			//--------
			//	アクションヒストリを初期化する
			//--------
			WalkerActionHistory.Reset();

			Phase.Next();
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	毎ターン開始
	//------------------------------------------------------------------------
	private bool Proc_RoundSetup() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundSetup ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_RoundSetup);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			//--------
			//	アクションリスト生成
			//--------
			Quest.UpdateWalkerActions();

			//--------
			//	左右メニュー更新
			//	左は動き手入れたりするので、最初に戻すとおkじゃない
			//--------
			InfoMenu.UpdateWorldMenu();
			InfoMenu.UpdateLocalMenu();

			// Next from RoundSetup leads to RoundJudge.
			Phase.Next();
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	判定
	//------------------------------------------------------------------------
	private bool Proc_RoundJudge() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundJudge ===");

			//--------
			//	判定を初期化しておく
			//--------
			vm.WorldVM.state[C_State_QuestJudge].Reset();

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_RoundJudge, Phase.situation);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			//--------
			//	judge文字列で処理する
			//--------
			switch(vm.WorldVM.state[C_State_QuestJudge].val) {
			case "clear":
				Phase.QuestClear();
				break;
			case "failure":
				Phase.QuestFailure();
				break;
			case "stop":
				Phase.QuestStop();
				break;
			default:
				Phase.Next();
				break;
			}
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	キー入力受付
	//------------------------------------------------------------------------
	private bool Proc_RoundInput() {
		// RoundInput only logs; Quest.SendAction stores the chosen action and calls Next, which
		// leads to RoundAction.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundInput ===");
		}
		return true;
	}

	//------------------------------------------------------------------------
	//	プレイヤーのアクションを処理
	//------------------------------------------------------------------------
	private bool Proc_RoundAction() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundAction ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_RoundAction, Quest.walker_action_act, Quest.walker_action_obj);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			// Next from RoundAction leads to RoundNext.
			Phase.Next();
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	終了した
	//------------------------------------------------------------------------
	private bool Proc_RoundNext() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundNext ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_RoundNext);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			// Next from RoundNext returns to RoundSetup and starts the next round.
			Phase.Next();
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	継続のまま強制終了した
	//------------------------------------------------------------------------
	private bool Proc_QuestStop() {
		// The log text says RoundStop although this handles the QuestStop state.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundStop ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_QuestStop);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			// Next from QuestStop, and likewise from QuestClear and QuestFailure below, leads back
			// to Playable.
			Phase.Next();
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	成功でゲーム終了した
	//------------------------------------------------------------------------
	private bool Proc_QuestClear() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundClear ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_QuestClear);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			Phase.Next();
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	失敗でゲーム終了した
	//------------------------------------------------------------------------
	private bool Proc_QuestFailure() {
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_RoundFailure ===");

			//--------
			//	スクリプト実行
			//--------
			var	retb	= vm.WorldVM.SI.cres.Call(out var retv, C_ScriptFunction_QuestFailure);

			//--------
			//	失敗していたら
			//--------
			if(CallFailure(retb, retv)) {
				return ErrorOccurred();
			}
		}

		if(Phase.AllowSwitch()) {
			Phase.Next();
		}

		return true;
	}

	//------------------------------------------------------------------------
	//	エラー発生
	//------------------------------------------------------------------------
	private bool Proc_Error() {
		// Error only logs; Next keeps it in Error.
		if(Phase.situation.is_first) {
			i_log.xxxDEBUGxxx("=== Proc_Error ===");
		}
		return true;
	}

	#endregion
	//========================================================================
	#region ***** ステート処理ヘルパ *****

	//------------------------------------------------------------------------
	//	エラー発生
	//------------------------------------------------------------------------
	private bool ErrorOccurred() {
		// Moves to Error and returns false; Update does not use the false, so the Error handler
		// runs from the next frame.
		Phase.ErrorOccurred();
		return false;
	}

	//------------------------------------------------------------------------
	//	関数成功したか
	//------------------------------------------------------------------------
	private bool	CallSuccess(bool _retb, object[] _retv) {
		//--------
		//	呼び出し成功かつ返り値ありならチェック
		//--------
		if(_retb && _retv != null && _retv.Length > 0) {
			//--------
			//	最初の返り値がboolならそれ
			//--------
			if(_retv[0] is bool b
			&& b) {
				return true;
			}
		}
		return false;
	}

	//------------------------------------------------------------------------
	//	関数失敗したか
	//------------------------------------------------------------------------
	private bool CallFailure(bool _retb, object[] _retv) {
		// The exact negation of CallSuccess, used by every handler that calls a script.
		return !CallSuccess(_retb, _retv);
	}

	#endregion
	//========================================================================
}

}//namespace
