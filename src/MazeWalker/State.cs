/*
 * Registry of named state types, each built from a keyword list, and of named objects that each
 * hold one registered type. A type must exist before objects of it are created. A type can be
 * redefined only while no object uses it.
 */
using System.Collections.Generic;
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;
using System.IO;
using XLua;
using MazeWalker.StateDef;

namespace MazeWalker {
	[LuaCallCSharp(GenFlag.No)]
	public class State {

		private LogWriter i_log = null;

		private Dictionary<string, StateType> i_type_dic = null;
		private Dictionary<string, StateObj>  i_obj_dic = null;

		[BlackList]
		public StateObj this[string _obj_name] { get{ return Get(_obj_name); } }

		public static
		State Create() {
			State n = new State();
			if (false == n.Init()) { return null; }
			return n;
		}//Create

		private bool Init() {
			i_log = LogWriter.Create(this, null);
			i_type_dic = new Dictionary<string, StateType>();
			i_obj_dic = new Dictionary<string, StateObj>();
			return true;
		}//Init

		public bool CreateType(string _type_name, string[] _keywords) {

			// Redefining first removes the old type, which fails while any object of that type
			// exists. An unknown type name passes.
			if (false==RemoveType(_type_name)) { return false; }

			StateType st = StateType.Create(_type_name, _keywords);
			if (null == st) { return false; }

			i_type_dic[_type_name] = st;

			return true;

		}//CreateType

		public bool CreateObj(string _type_name, string _obj_name) {

			if (false == i_type_dic.ContainsKey(_type_name)) { return i_log.Error("CreateObj", "Not registered type. type="+_type_name, false); }

			StateObj so = StateObj.Create(_obj_name, i_type_dic[_type_name]);
			if (null == so) { return i_log.Error("CreateObj", "failed. type="+_type_name+", name="+_obj_name, false); }

			// An existing object of the same name is replaced.
			i_obj_dic[_obj_name] = so;

			return true;
		}//CreateObj

		public bool DestroyObj(string _obj_name) {

			// Unknown names also succeed, so DestroyObj can be repeated for the same name.
			if (false == i_obj_dic.ContainsKey(_obj_name)) { return true; }

			i_obj_dic.Remove(_obj_name);

			return true;
		}//DestroyObj

		public StateObj Get(string _obj_name) {
			if (false == i_obj_dic.ContainsKey(_obj_name)) { i_log.Error("Get", "Doesn't exist object-name. name="+_obj_name, false);  return null; }
			return i_obj_dic[_obj_name];
		}

		private bool RemoveType(string _type_name) {
			if (false == i_type_dic.ContainsKey(_type_name)) { return true; }
			foreach (var v in i_obj_dic.Values) {
				// Matches by the type's name, so any object holding this type blocks the removal.
				if (v.type.name == _type_name) { return i_log.Error("RemoveType", "That type is in use. type="+_type_name, false); }
			}
			i_type_dic.Remove(_type_name);
			return true;
		}

	}//State

}//namespace
