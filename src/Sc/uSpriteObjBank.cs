/*
 * Keeps a scene-wide registry of uSpriteObj instances, keyed first by group name and then by
 * object name, and parents each registered object under one root GameObject. Registering creates a
 * missing group (GetGroupDic). Lookups and removals only peek (PeekGroupDic), so asking for an
 * unknown group logs an error instead of creating an empty one. Removal destroys the GameObject as
 * well as dropping the entry. The root is found by name among the active scene's root objects, or
 * created there, and then cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Sc {


/**
 *	@brief		uSpriteObjの格納場所
 */
public class uSpriteObjBank {
	//========================================================================

	//------------------------------------------------------------------------
	//	定義
	//------------------------------------------------------------------------
	public const string	C_RootGameObjectName	= "uSpriteObjBank";				///< ルートゲームオブジェクト名
	public const string	C_DefaultGroup			= "DefaultGroup";				///< デフォルトのグループ名

	//------------------------------------------------------------------------
	//	データ実体
	//------------------------------------------------------------------------
	static GameObject						s_root;			///< ルートゲームオブジェクトキャッシュ
	/// <summary>
	/// Group name to a dictionary of object name to sprite object; names are unique within a group
	/// but may repeat across groups.
	/// </summary>
	static Dictionary<string, Dictionary<string, uSpriteObj>>
											i_group_dic	= new Dictionary<string, Dictionary<string, uSpriteObj>>();

	//------------------------------------------------------------------------
	//	Static Variables
	//------------------------------------------------------------------------
	static LogWriter						s_log		= LogWriter.Create(null, "uSpriteObjBank");

	//------------------------------------------------------------------------
	//	Static Properties
	//------------------------------------------------------------------------
	static GameObject root { get { return GetRootGameObject(); } }


	//========================================================================

	//------------------------------------------------------------------------
	//	登録
	//------------------------------------------------------------------------
	static public bool Regist(uSpriteObj _sobj) {
		// Registers into DefaultGroup; Get, Rename and Remove use the same group.
		return RegistAt(C_DefaultGroup, _sobj);
	}

	//------------------------------------------------------------------------
	//	登録
	//------------------------------------------------------------------------
	static public bool RegistAt(string _group_name, uSpriteObj _sobj) {
		//--------
		//	グループ取得
		//--------
		var	group	= GetGroupDic(_group_name);

		//--------
		//	同じ名前があるかチェック
		//--------
		var s_name	= _sobj.name;
		// The key is the object's current name; a duplicate is rejected before the object is added
		// or reparented.
		if(group.ContainsKey(s_name)) {
			return s_log.Error("Regist", "same name exists. spriteobj-name="+s_name);
		}

		//--------
		//	登録
		//--------
		group[s_name]	= _sobj;

		//--------
		//	親再登録
		//--------
		_sobj.transform.parent	= root.transform;

		// By now the object is parented under the root, which is found or created on first use.
		return true;
	}

	//------------------------------------------------------------------------
	//	rename
	//------------------------------------------------------------------------
	static public bool Rename(string _old_name, string _new_name) {
		return RenameAt(C_DefaultGroup, _old_name, _new_name);
	}
	/// <summary>
	/// The object must exist under the old name and the new name must be free. Renaming to the same
	/// name fails, because the new name is already a key.
	/// </summary>
	static public bool RenameAt(string _group_name, string _old_name, string _new_name) {
		//--------
		//	uSpriteObj取得
		//--------
		var	sobj	= GetFrom(_group_name, _old_name);
		// GetFrom has already logged its own error, so this failure logs twice.
		if(sobj == null) {
			return s_log.Error("Rename", "failed. old_name="+_old_name);
		}

		//--------
		//	rename先が存在していないかをチェック
		//--------
		var	group	= GetGroupDic(_group_name);
		if(group.ContainsKey(_new_name)) {
			return s_log.Error("Rename", "already exist. new_name="+_new_name);
		}

		//--------
		//	リネーム
		//--------
		group.Remove(_old_name);
		// The entry is taken out under the old key and stored under the new one, so the group
		// never holds the object twice.
		sobj.Rename(_new_name);
		group[_new_name]	= sobj;

		return true;
	}

	//------------------------------------------------------------------------
	//	座標指定の検索
	//------------------------------------------------------------------------
	static public uSpriteObj FindByPos(string _group_name, double _x, double _y, double _z, double _dist) {
		// The test is a box rather than a sphere: each axis difference must be strictly below
		// _dist. With _dist 0.5, an offset of (0.4, 0.4, 0.4) matches; with _dist 0, nothing can
		// match.
		var	group	= PeekGroupDic(_group_name);
		if(group == null) {
			s_log.Error("FindByPos", "group not exist. group-name="+_group_name);
			return null;
		}

		foreach(var sobj in group.Values) {
			var	v	= sobj.transform.position;
			var diff_x	= System.Math.Abs(v.x - _x);
			var diff_y	= System.Math.Abs(v.y - _y);
			var diff_z	= System.Math.Abs(v.z - _z);
			if(diff_x < _dist && diff_y < _dist && diff_z < _dist) {
				// Returns the first match in dictionary order, not the nearest one.
				return sobj;
			}
		}

		return null;
	}

	//========================================================================

	//------------------------------------------------------------------------
	//	指定名のuSpriteObjを得る
	//------------------------------------------------------------------------
	static public uSpriteObj Get(string _name) {
		return GetFrom(C_DefaultGroup, _name);
	}

	//------------------------------------------------------------------------
	//	指定名のuSpriteObjを得る
	//------------------------------------------------------------------------
	static public uSpriteObj GetFrom(string _group_name, string _name) {
		//--------
		//	グループ取得
		//--------
		var	group	= PeekGroupDic(_group_name);
		// PeekGroupDic is used, so a lookup never creates the group.
		if(group == null) {
			s_log.Error("Get", "group not exist. group-name="+_group_name);
			return null;
		}

		//--------
		//	指定名のオブジェクトなし
		//--------
		if(!group.ContainsKey(_name)) {
			s_log.Error("Get", "spriteobj not exist. name="+_name);
			return null;
		}

		return group[_name];
	}
	
	//------------------------------------------------------------------------
	//	指定名のuSpriteObjを削除
	//------------------------------------------------------------------------
	static public void Remove(string _name) {
		RemoveAt(C_DefaultGroup, _name);
	}

	//------------------------------------------------------------------------
	//	指定名のuSpriteObjを削除
	//------------------------------------------------------------------------
	static public void RemoveAt(string _group_name, string _name) {
		//--------
		//	グループ取得
		//--------
		var	group	= PeekGroupDic(_group_name);
		if(group == null) {
			s_log.Error("Remove", "group not exist. group-name="+_group_name);
			return;
		}

		//--------
		//	指定名のオブジェクトなし
		//--------
		if(!group.ContainsKey(_name)) {
			s_log.Error("Remove", "spriteobj not exist. name="+_name);
			return;
		}

		//--------
		//	削除
		//--------
		Object.Destroy(group[_name].gameObject);
		group.Remove(_name);
	}

	//------------------------------------------------------------------------
	//	下にいるの消す
	//------------------------------------------------------------------------
	static public void RemoveUnderY(string _group_name, double _y) {
		//--------
		//	グループ取得
		//--------
		var	group	= PeekGroupDic(_group_name);
		if(group == null) {
			s_log.Error("RemoveUnderY", "group not exist. group-name="+_group_name);
			return;
		}

		// Names are gathered first because RemoveAt changes the dictionary, which would break the
		// running enumeration. Only objects strictly below _y go; one exactly at _y stays.
		var	list	= new List<string>();
		foreach(var name in group.Keys) {
			if(group[name].transform.position.y < _y) {
				list.Add(name);
			}
		}
		foreach(var name in list) {
			RemoveAt(_group_name, name);
		}
	}

	//------------------------------------------------------------------------
	//	上にいるの消す
	//------------------------------------------------------------------------
	static public void RemoveOverY(string _group_name, double _y) {
		//--------
		//	グループ取得
		//--------
		var	group	= PeekGroupDic(_group_name);
		if(group == null) {
			s_log.Error("RemoveOverY", "group not exist. group-name="+_group_name);
			return;
		}

		// Only objects strictly above _y are removed; the same two-pass collection keeps the
		// enumeration intact.
		var	list	= new List<string>();
		foreach(var name in group.Keys) {
			if(_y < group[name].transform.position.y) {
				list.Add(name);
			}
		}
		foreach(var name in list) {
			RemoveAt(_group_name, name);
		}
	}

	//------------------------------------------------------------------------
	//	指定グループを削除
	//------------------------------------------------------------------------
	static public void RemoveGroup(string _group_name) {
		var	group	= PeekGroupDic(_group_name);
		// Unlike the other removals, a missing group is ignored without logging.
		if(group == null) {
			return;
		}

		//--------
		//	GameObject消去
		//--------
		foreach(var item in group) {
			// Each GameObject is destroyed, then the whole group entry is dropped, so a later
			// Regist starts the group empty.
			Object.Destroy(item.Value.gameObject);
		}

		//--------
		//	キー消去
		//--------
		i_group_dic.Remove(_group_name);
	}

	//------------------------------------------------------------------------
	//	全削除
	//------------------------------------------------------------------------
	static public void RemoveAll() {
		// Keys are copied first because RemoveGroup removes entries from i_group_dic while the
		// loop runs.
		foreach(var gname in i_group_dic.Keys.ToArray()) {
			RemoveGroup(gname);
		}
	}

	//========================================================================

	//------------------------------------------------------------------------
	//	ルートゲームオブジェクトの取得
	//------------------------------------------------------------------------
	static GameObject GetRootGameObject() {
		//--------
		//	キャッシュがない時探す
		//--------
		if(s_root == null) {
			// Unity's == treats a destroyed object as null, so a destroyed root is searched for
			// again here rather than reused.
			foreach(GameObject gobj in SceneManager.GetActiveScene().GetRootGameObjects()) {
				if(gobj.name == C_RootGameObjectName) {
					s_root	= gobj;
					break;
				}
			}
		}

		//--------
		//	探しても見つからない時は作る
		//--------
		if(s_root == null) {
			// A new root is created in the active scene when none is found by name.
			s_root	= new GameObject(C_RootGameObjectName);
		}
		return s_root;
	}

	//------------------------------------------------------------------------
	//	グループ辞書の取得
	//------------------------------------------------------------------------
	static Dictionary<string, uSpriteObj> GetGroupDic(string _group_name) {
		//--------
		//	グループがない時は作る
		//--------
		if(!i_group_dic.ContainsKey(_group_name)) {
			// Only registration reaches this creating path; reads and removals use PeekGroupDic.
			i_group_dic.Add(_group_name, new Dictionary<string, uSpriteObj>());
		}

		//--------
		//	グループを返す
		//--------
		return i_group_dic[_group_name];
	}

	//------------------------------------------------------------------------
	//	グループ辞書参照
	//------------------------------------------------------------------------
	static Dictionary<string, uSpriteObj> PeekGroupDic(string _group_name) {
		//--------
		//	グループがない時
		//--------
		if(!i_group_dic.ContainsKey(_group_name)) {
			// Null signals an unknown group, and callers log it or ignore it.
			return null;
		}

		//--------
		//	グループを返す
		//--------
		return i_group_dic[_group_name];
	}


	//========================================================================
}//class
}//namespace
