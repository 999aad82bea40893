/*
 * Defines named states whose value must be one of a fixed list of keywords. A StateType holds a
 * name and its own copy of the allowed keywords, and the first keyword serves as the default. A
 * StateObj refers to one StateType, starts at that default, and changes value through Set only to
 * a keyword the type lists. Both classes are built through a static Create that returns null when
 * Init reports failure.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using TMPro;

using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using XLua;

namespace MazeWalker.StateDef
{
	// -----------------------------------------------------------------------------------
	// StateType
	// -----------------------------------------------------------------------------------
	public class StateType
	{
		// -------------------------------------------------------------------------------
		// member.
		Sc.LogWriter	i_log;
		string			i_name;
		string[]		i_keywords;


		// -------------------------------------------------------------------------------
		// public member.
		public string name { get { return i_name; } }
		/// <summary>
		/// Index 0 exists because Init rejects a null or empty keyword array, so the first keyword
		/// doubles as the default value.
		/// </summary>
		public string default_keyword { get { return i_keywords[0]; } }

		
		// -------------------------------------------------------------------------------
		// public function.
		static public StateType Create( string _name, string[] _keywords )
		{
			StateType inst = new StateType();
			if( inst.Init( _name, _keywords ) == false ) return null;
			return inst;
		}
		
		bool Init( string _name, string[] _keywords )
		{
			i_log = Sc.LogWriter.Create( this, _name );
			
			if( _keywords == null || _keywords.Length < 1 )
			{
				// Init returns the logger's Error result, and Create returns null when that result
				// is false.
				return i_log.Error( "Init", "invalid parameter." );
			}

			i_name = _name;
			// Copying keeps later changes to the caller's array from altering the allowed set or
			// the default.
			i_keywords = _keywords.ToArray();	// copy.
			return true;
		}

		public bool IsValid( string _keyword )
		{
			// Exact, case-sensitive string match over the copied list.
			return i_keywords.Contains( _keyword );
		}


		// -------------------------------------------------------------------------------
	}



	// -----------------------------------------------------------------------------------
	// StateObj
	// -----------------------------------------------------------------------------------
	public class StateObj
	{
		// -------------------------------------------------------------------------------
		// private member.
		Sc.LogWriter	i_log;
		string			i_name;

		StateType		i_type;
		string			i_val;


		// -------------------------------------------------------------------------------
		// public member.
		public string name { get { return i_name; } }
		public StateType type { get { return i_type; } }
		public string val { get { return i_val; } }


		// -------------------------------------------------------------------------------
		// public function.
		static public StateObj Create( string _name, StateType _type )
		{
			StateObj inst = new StateObj();
			if( inst.Init( _name, _type ) == false ) return null;
			return inst;
		}

		bool Init( string _name, StateType _type )
		{
			i_log = Sc.LogWriter.Create( this, _name );

			i_name = _name;
			i_type = _type;
			// A new state starts at its type's first keyword, the same value Reset restores.
			i_val = i_type.default_keyword;
			return true;
		}
		
		public bool Set( string _keyword )
		{
			if( i_type.IsValid( _keyword ) == false )
			{
				// An unlisted keyword leaves the current value unchanged.
				return i_log.Error( "Set", "invalid state-word. word=" + _keyword );
			}

			i_val = _keyword;
			return true;
		}
		
		public bool Is( string _keyword )
		{
			// This is plain string equality, so any keyword the current value does not match
			// simply gives false.
			return i_val == _keyword;
		}
		
		public bool IsNot( string _keyword )
		{
			return ! Is( _keyword );
		}

		public void Reset()
		{
			i_val = i_type.default_keyword;
		}


		// -------------------------------------------------------------------------------
	}

}   // namespace
