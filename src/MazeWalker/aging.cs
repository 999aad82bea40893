/*
 * Keeps named integer values that change linearly with an elapsed count and are held within a
 * range. Aging stores items by name: CreateObj replaces any item with the same name, Elapse and
 * Reset push one count to every item, and GetValue reads one item's value or logs an error. Each
 * AgingItem computes its value from its starting value, rate and the given count, not from its
 * previous value, so repeated Elapse calls do not accumulate; Elapse(5) twice gives the same value
 * as Elapse(5) once.
 */
using System.Collections.Generic;


namespace MazeWalker {
/**
 *	@brief		エージング管理
 */
public class Aging {
	//========================================================================

	//------------------------------------------------------------------------
	//	実体
	//------------------------------------------------------------------------
	Sc.LogWriter					i_log;
	/// <summary>
	/// Items keyed by name; one entry per name, since CreateObj replaces duplicates.
	/// </summary>
	Dictionary<string, AgingItem>	i_dic;


	//========================================================================

	//------------------------------------------------------------------------
	//	生成
	//------------------------------------------------------------------------
	public static Aging Create() {
		// Null is returned only if Init reports failure.
		var	r	= new Aging();
		if(!r.Init()) {
			return null;
		}
		return r;
	}

	//------------------------------------------------------------------------
	//	初期化
	//------------------------------------------------------------------------
	bool Init() {
		//--------
		//	log
		//--------
		i_log	= Sc.LogWriter.Create(null, "Aging");

		//--------
		//	変数生成
		//--------
		i_dic	= new Dictionary<string, AgingItem>();

		return true;
	}

	//------------------------------------------------------------------------
	//	名前有無
	//------------------------------------------------------------------------
	public bool IsExist(string _name) {
		return i_dic.ContainsKey(_name);
	}

	//------------------------------------------------------------------------
	//	作成
	//------------------------------------------------------------------------
	public AgingItem CreateObj(string _name, int _ini, double _delta, int _min, int _max) {
		//--------
		//	あったら削除
		//--------
		if(IsExist(_name)) {
			// The old item is dropped from the dictionary; anyone still holding it keeps an object
			// that Elapse and Reset no longer update.
			i_dic.Remove(_name);
		}

		//--------
		//	生成
		//--------
		var	itm	= new AgingItem(_ini, _delta, _min, _max);
		i_dic[_name]	= itm;

		return itm;
	}

	//------------------------------------------------------------------------
	//	値参照
	//------------------------------------------------------------------------
	public int GetValue(string _name) {
		//--------
		//	なければエラー
		//--------
		if(!IsExist(_name)) {
			i_log.Error("GetValue", "not exist. name="+_name);
			// A missing name yields 0, which callers cannot tell apart from a real value of 0.
			return 0;
		}

		return i_dic[_name].val;
	}

	//------------------------------------------------------------------------
	//	リセット
	//------------------------------------------------------------------------
	public void Reset() {
		// Reset is Elapse(0), so every item returns to its clamped starting value.
		Elapse(0);
	}

	//------------------------------------------------------------------------
	//	経過
	//------------------------------------------------------------------------
	public void Elapse(int _count) {
		// The same count goes to every item; items differ only through their own start, rate and
		// range.
		foreach(var itm in i_dic.Values) {
			itm.Elapse(_count);
		}
	}

	//========================================================================
}


/**
 *	@brief		エージング管理アイテム
 *	@details	MazeWalker.Agingに登録されているもの
 */
public class AgingItem {
	//========================================================================

	//------------------------------------------------------------------------
	//	実体
	//------------------------------------------------------------------------
	private int			i_val;		///< 発表する値
	/// <summary>
	/// Holds the starting value after the constructor has clamped it into range.
	/// </summary>
	private int			i_ini;		///< 最初の値
	private double		i_delta;	///< 変化率
	private int			i_min;		///< 最小値
	private int			i_max;		///< 最大値


	//========================================================================

	//------------------------------------------------------------------------
	//	アーキテクチャ
	//------------------------------------------------------------------------
	public int			val	{ get { return i_val; } }
	public int			min { get { return i_min; } }
	public int			max { get { return i_max; } }


	//========================================================================

	//------------------------------------------------------------------------
	//	生成
	//------------------------------------------------------------------------
	public AgingItem(int _ini, double _delta, int _min, int _max) {
		//--------
		//	経過が無ければ値をおさめる
		//--------
		if(_ini < _min) {
			_ini	= _min;
		}
		if(_max < _ini) {
			_ini	= _max;
		}

		//--------
		//	記録
		//--------
		i_ini	= _ini;
		i_delta	= _delta;
		i_min	= _min;
		i_max	= _max;

		//--------
		//	リセットで生存開始
		//--------
		Reset();
	}

	//------------------------------------------------------------------------
	//	リセット
	//------------------------------------------------------------------------
	public void Reset() {
		Elapse(0);
	}

	//------------------------------------------------------------------------
	//	経過
	//------------------------------------------------------------------------
	public void Elapse(int _count) {
		// The cast truncates toward zero: ini 10, delta -0.5, count 7 gives 10 + (int)(-3.5) = 10
		// - 3 = 7, which is then clamped to min and max, max last.
		i_val	= i_ini + (int)(i_delta * _count);
		if(i_val < i_min) {
			i_val	= i_min;
		}
		if(i_max < i_val) {
			i_val	= i_max;
		}
	}


	//========================================================================
}
}
