/*
 * Loads a YAML file into a tree of nested dictionaries and lists, then walks that tree once to
 * flatten "<<" merge entries and turn string scalars into ints, doubles or bools. The indexer
 * reads and writes values by dot-separated paths, where each token indexes one level of nested
 * dictionaries. Save writes the tree back as YAML, and Dump writes an indented listing with one
 * entry per row through CsvWriter. A failed Load is logged and returns a VMap whose tree is null,
 * so indexer reads give null and writes do nothing.
 */
using System;
using UnityEngine;
using System.Diagnostics;

using System.IO;
using YamlDotNet.Serialization;
using System.Collections.Generic;
using System.Globalization;

namespace Sc
{
	public class VMap
	{
		/// <summary>
		/// Root of the loaded tree, null until Load succeeds; it is dynamic so that each nested
		/// index binds at run time against whatever container the deserializer built.
		/// </summary>
		private dynamic i_map = null;
		/// <summary>
		/// A path such as "a.b.c" reads i_map["a"]["b"]["c"]. Tokens are always strings, so a list
		/// on the path cannot be indexed and the get yields null.
		/// </summary>
		public object this[string _path] {
      get {
        return GetObjByPath(i_map, _path);
      }
      set {
        SetObjByPath(i_map, _path, value);
      }
		}
    public object dmap { get { return i_map; } }
    
    /// <summary>
    /// Untyped deserialization leaves scalars as strings inside dictionaries and lists, which is
    /// why ProcMerge runs on the whole tree before it is stored.
    /// </summary>
    public static VMap Load(string _path) {
      VMap vmap = new VMap();

      try
      {
        using StreamReader sr = File.OpenText(Dir.MakePath(_path));
        var deserializer = new Deserializer();
        object obj = deserializer.Deserialize(sr);
        sr.Close();
        vmap.i_map = ProcMerge(obj);
      }
      catch (Exception ex)
      {
        UnityEngine.Debug.LogError("Load failed. - " + _path);
        UnityEngine.Debug.LogError(ex.Message);
      }

      return vmap;
    }

    /// <summary>
    /// ProcMerge changes the T result only if its runtime type name contains "Dictionary" or
    /// "List"; any other object is stored unchanged.
    /// </summary>
    public static VMap Load<T>(string _path) {
      VMap vmap = new VMap();

      try
      {
        using StreamReader sr = File.OpenText(Dir.MakePath(_path));
        var deserializer = new Deserializer();
        T obj = deserializer.Deserialize<T>(sr);
        sr.Close();
        vmap.i_map = ProcMerge(obj);
      }
      catch (Exception ex)
      {
        UnityEngine.Debug.LogError("Load failed. - " + _path);
        UnityEngine.Debug.LogError(ex.Message);
      }

      return vmap;
    }

    public void Dump(string _filename) {
      CsvWriter csv = CsvWriter.Create(Dir.MakePath(_filename), false);
      DumpDictionary(csv, "", i_map, "");
      csv.Close();
    }

		/// <summary>
		/// Returns false after logging if the file cannot be created or serialization throws;
		/// otherwise returns true.
		/// </summary>
		public bool Save(string _filename) {
			try
			{
				using TextWriter tw = File.CreateText(Dir.MakePath(_filename));
				Serializer s = new Serializer();
				s.Serialize(tw, i_map);
				tw.Close();
			}
			catch (Exception ex)
			{
        UnityEngine.Debug.LogError("Save failed. - " + _filename);
        UnityEngine.Debug.LogError(ex.Message);
        return false;
			}
      return true;
		}

    /// <summary>
    /// The root call passes an empty name, so it writes no heading row and adds no indent; each
    /// named level below adds four spaces. For example, {a:{b:"1"}} after Load dumps as "a" and
    /// then "    b = 1 (Int32)".
    /// </summary>
    private void DumpDictionary(CsvWriter _csv, string _name, dynamic _map, string _header) {
      if (_name != null && 0 < _name.Length)
      {
        _csv.WriteString(_header + _name);
        _csv.Next();

        _header += "    ";
      }

      foreach (var elem in _map.Keys) {
        dynamic map = _map[elem];

        if (IsDictionary(map))
        {
          DumpDictionary(_csv, elem.ToString(), map, _header);
        }
        else if (IsList(map))
        {
          DumpList(_csv, elem.ToString(), map, _header);
        }
        else
        {
          _csv.WriteString(_header + elem.ToString() + " = " + map?.ToString() + " (" + map?.GetType().Name + ")");
          _csv.Next();
        }
      }
    }

    /// <summary>
    /// Elements are labelled by index, so the second scalar of a list prints as "[1] value (Type)"
    /// under the list's name.
    /// </summary>
    private void DumpList(CsvWriter _csv, string _name, dynamic _map, string _header) {
      if (_name != null && 0 < _name.Length)
      {
        _csv.WriteString(_header + _name);
        _csv.Next();

        _header += "    ";
      }

      for (int cnt = 0; cnt < _map.Count; ++cnt)
      {
        dynamic map = _map[cnt];
        string num = "[" + cnt.ToString() + "]";

        if (IsDictionary(map))
        {
          DumpDictionary(_csv, num, map, _header);
        }
        else if (IsList(map))
        {
          DumpList(_csv, num, map, _header);
        }
        else
        {
          _csv.WriteString(_header + num + " " + map?.ToString() + " (" + map?.GetType().Name + ")");
          _csv.Next();
        }
      }
    }

    static private bool IsDictionary(dynamic _obj) {
      // Containers are detected by type name, so any type whose name contains "Dictionary" or
      // "List" is treated as one. A null value, such as an empty YAML entry, is neither.
      return _obj != null && -1 < _obj.GetType().Name.IndexOf("Dictionary");
    }
    
    static private bool IsList(dynamic _obj) {
      return _obj != null && -1 < _obj.GetType().Name.IndexOf("List");
    }

    /// <summary>
    /// Sends dictionaries and lists to their rebuild routines and returns any other value
    /// unchanged; scalars at the root are not passed through ProcValue.
    /// </summary>
    static private object ProcMerge(dynamic _map) {
      dynamic map = _map;
      if (!IsDictionary(map))
      {
        if (IsList(map))
        {
          return ProcMergeList(map);
        }
        return _map;
      }

      return ProcMergeDictionary(map);
    }

    static private object ProcMergeDictionary(dynamic _map) {
      dynamic map = _map;
      // Keys and values are snapshotted before Clear because the dictionary is rebuilt in place
      // and changing it during enumeration would throw; both collections enumerate in the same
      // order, so index cnt pairs each key with its value.
      object[] keys = new object[map.Keys.Count];
      ((System.Collections.ICollection)map.Keys).CopyTo(keys, 0);

      object[] values = new object[map.Values.Count];
      ((System.Collections.ICollection)map.Values).CopyTo(values, 0);

      map.Clear();

      for (int cnt = 0; cnt < keys.Length; ++cnt)
      {
        dynamic key = keys[cnt];
        dynamic value = values[cnt];

        if (IsDictionary(value))
        {
          // Entries are copied in key order, so a later key overrides a merged one and a merged
          // one overrides an earlier key: {x:"1", <<:{x:"2"}, y:"4"} ends with x="2" still a
          // string, since merged values skip ProcValue.
          if (key == "<<")
          {
            // << と判定した key は item を展開
            foreach (dynamic item in value.Keys)
            {
              map[item] = value[item];
            }
          }
          else
          {
            map[key] = ProcMergeDictionary(value);
          }
        }
        else if (IsList(value))
        {
          map[key] = ProcMergeList(value);
        }
        else
        {
          map[key] = ProcValue(value);
        }
      }
      return _map;
    }

    static private object ProcMergeList(dynamic _map) {
      dynamic map = _map;
      object[] keys = new object[map.Count];
      // The list is copied, cleared and refilled so the same instance comes back with its order
      // kept.
      map.CopyTo(keys, 0);

      map.Clear();
      foreach (dynamic key in keys)
      {
        dynamic map2 = IsDictionary(key);

        if (map2 || IsList(key))
        {
          map.Add(ProcMerge(key));
        }
        else
        {
          map.Add(ProcValue(key));
        }
      }
      return _map;
    }

    /// <summary>
    /// The checks run in order: "42" becomes int 42, "3.5" and "1,000" become doubles 3.5 and
    /// 1000.0, and "0x1F" fails both numeric parses and becomes 31 through the hex branch. Any
    /// value that is not a string is returned as is.
    /// </summary>
    static private object ProcValue(dynamic _obj) {
      if (_obj is string == false)
      {
        return _obj;
      }
    	string vstr = (string)_obj;

      int result1 = 0;
      if (int.TryParse(vstr, out result1))
      {
        return result1;
      }

      double result2 = 0;
      if (double.TryParse(vstr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result2))
      {
        return result2;
      }

      if (vstr.IndexOf("0x") == 0)
      {
      	// A "0x" string with invalid hex digits falls through to the bool checks and stays a
      	// string if none of them match.
      	try {
	      return System.Convert.ToInt32(vstr, 16);
      	}
      	catch {}
      }

      // Only these six exact spellings count, so "yes" or "tRUE" stays a string.
      if (vstr == "true" || vstr == "True" || vstr == "TRUE" || vstr == "on" || vstr == "On" || vstr == "ON")
      {
        return true;
      }

      if (vstr == "false" || vstr == "False" || vstr == "FALSE" || vstr == "off" || vstr == "Off" || vstr == "OFF")
      {
      	return false;
      }

      return _obj;
    }

    private object GetObjByPath(dynamic _map, string _path) {
      if (_path == null || _path.Length < 1)
      {
        return null;
      }

      return GetObjByPath(_map, _path.Split('.'));
    }

    private object GetObjByPath(dynamic _map, string[] _tokens) {
      if (_tokens == null || _tokens.Length < 1)
      {
        return null;
      }

      dynamic map = _map;
      for (int cnt = 0; cnt < _tokens.Length; ++cnt)
      {
        string key = _tokens[cnt];
        // An empty token, as in "a..b", stops the walk and returns null.
        if (key == null || key.Length < 1)
        {
          return null;
        }

        try
        {
          map = map[key];
        }
        catch
        {
          return null;
        }
      }

      return map;
    }

    private void SetObjByPath(dynamic _map, string _path, object _value) {
      if (_path == null || _path.Length < 1)
      {
        return;
      }
      SetObjByPath(_map, _path.Split('.'), _value);
    }

    private void SetObjByPath(dynamic _map, string[] _tokens, object _value) {
      if (_tokens == null || _tokens.Length < 1)
      {
        return;
      }

      dynamic map = _map;
      for (int cnt = 0; cnt < _tokens.Length; ++cnt)
      {
        string key = _tokens[cnt];
        if (key == null || key.Length < 1)
        {
          return;
        }

        try
        {
          // Only the last token assigns, which adds the key to a dictionary if it is absent.
          // Intermediate levels are never created, so a missing parent throws, the catch stops the
          // loop and nothing is written.
          if (cnt == _tokens.Length - 1)
          {
            map[key] = _value;
          }
          else
          {
            map = map[key];
          }
        }
        catch
        {
          break;
        }
      }
    }
	}
}
