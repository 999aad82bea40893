/*
 * Named on/off switches held in a dictionary. A name must first be registered with Create, which
 * also overwrites an existing value. IsOn, IsOff, On and Off report an error for unknown names and
 * return the logger's result without touching the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Sc;
using YamlDotNet.Serialization;
using System.IO;

namespace MazeWalker {
	public class Flag {

		private LogWriter i_log = null;

		private Dictionary<string, bool> i_dic = null;

		public static
		Flag Create() {
			Flag n = new Flag();
			if (false == n.Init()) { return null; }
			return n;
		}//Create

		private bool Init() {
			i_log = LogWriter.Create(null, "Flag");
			i_dic = new Dictionary<string, bool>();
			return true;
		}//Init

		public bool IsExist(string _name) { return i_dic.ContainsKey(_name); }
		public void Create (string _name, bool _st) { i_dic[_name] = _st; }

		/// <summary>
		/// For an unregistered name, IsOn and IsOff both return the logger's result, so the two
		/// need not be opposites.
		/// </summary>
		public bool IsOn (string _name) { if (false == IsExist(_name)) { return i_log.Error("IsOn",  $"not exist. name={_name}", false); } return      i_dic[_name]; }
		public bool IsOff(string _name) { if (false == IsExist(_name)) { return i_log.Error("IsOff", $"not exist. name={_name}", false); } return (false==i_dic[_name]); }

		public bool On (string _name) { if (false == IsExist(_name)) { return i_log.Error("On",  $"not exist. name={_name}", false); } i_dic[_name] = true;  return true; }
		public bool Off(string _name) { if (false == IsExist(_name)) { return i_log.Error("Off", $"not exist. name={_name}", false); } i_dic[_name] = false; return true; }

	}//Flag

}//namespace
