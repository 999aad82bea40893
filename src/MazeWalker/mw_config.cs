/*
 * Holds the game settings that are read from and written to config/config.yaml with YamlDotNet.
 * The data property loads the file on first access and then returns the cached instance. The Set
 * methods check that the named rule, theme, stage or walker exists before storing it, and store an
 * empty name when it does not. Save writes the cached instance back to the same path, so changes
 * made through data are what get saved.
 */
using System.IO;

using MazeWalker.LuaScript;
using Sc;


namespace MazeWalker {
/**
 *	@brief		MW設定記録クラス
 */
static public class Config {
	//========================================================================

	//------------------------------------------------------------------------
	//	Static Variables
	//------------------------------------------------------------------------
	static LogWriter	s_log	= LogWriter.Create(null, "Config");

	//------------------------------------------------------------------------
	//	定義
	//------------------------------------------------------------------------
	const string	C_Filename	= "config/config.yaml";

	//------------------------------------------------------------------------
	//	実体
	//------------------------------------------------------------------------
	static	ConfigData	s_instance;


	//========================================================================

	//------------------------------------------------------------------------
	//	アーキテクチャ
	//------------------------------------------------------------------------
	static public ConfigData data { get {
		// Loads lazily on first access; if the file cannot be opened, the StreamReader constructor
		// throws and nothing is cached.
		return s_instance == null ? Load() : s_instance;
	}}


	//========================================================================

	//------------------------------------------------------------------------
	//	ロード
	//------------------------------------------------------------------------
	static ConfigData Load() {
		using(var sr = new StreamReader(Dir.MakePath(C_Filename))) {
			// The deserialized object replaces any cached instance.
			s_instance	= new YamlDotNet.Serialization.Deserializer().Deserialize<ConfigData>(sr);
		}
		return s_instance;
	}

	//------------------------------------------------------------------------
	//	セーブ
	//------------------------------------------------------------------------
	static public void Save() {
		using(var sw = new StreamWriter(Dir.MakePath(C_Filename))) {
			// Serializes the cached instance as it stands, including any seed or names set since
			// loading.
			new YamlDotNet.Serialization.Serializer().Serialize(sw, s_instance);
		}
		s_log.Message("saved", true);
	}

	//========================================================================

	//------------------------------------------------------------------------
	//	ルール設定
	//------------------------------------------------------------------------
	static public void SetRulename(string _rulename) {
		//--------
		//	本当にある？
		//--------
		if(!FileLister.IsExistRule(_rulename)) {
			//--------
			//	ないならbootしてくれ
			//--------
			_rulename	= "";
		}
		// Either the checked name or an empty string is stored; an unknown rule is never kept.
		data.rulename	= _rulename;
	}

	//------------------------------------------------------------------------
	//	テーマ設定
	//------------------------------------------------------------------------
	static public void SetThemename(string _themename) {
		//--------
		//	本当にある？
		//--------
		if(!FileLister.IsExistTheme(_themename)) {
			//--------
			//	ないならbootしてくれ
			//--------
			_themename	= "";
		}
		data.themename	= _themename;
	}
	
	//------------------------------------------------------------------------
	//	ステージ設定
	//------------------------------------------------------------------------
	static public void SetStagename(string _stagename) {
		//--------
		//	本当にある？
		//--------
		if(!FileLister.IsExistStage(data.rulename, _stagename)) {
			//--------
			//	ないならbootしてくれ
			//--------
			_stagename	= "";
		}
		// stage is a struct held in a field, so assigning through data.stage changes the stored
		// instance in place; a copy taken into a local would not.
		data.stage.name	= _stagename;
	}

	//------------------------------------------------------------------------
	//	動き手設定
	//------------------------------------------------------------------------
	static public void SetWalkername(string _walkername) {
		//--------
		//	本当にある？
		//--------
		if(!FileLister.IsExistWalker(_walkername)) {
			//--------
			//	ないならbootしてくれ
			//--------
			_walkername	= "";
		}
		data.walkername	= _walkername;
	}


	//========================================================================
}

/**
 *	@brief		MW設定記録データ
 */
public class ConfigData {
	public string		rulename;
	public string		themename;
	/// <summary>
	/// A value type: reading data.stage into a variable copies it, so write through data.stage
	/// directly.
	/// </summary>
	public Stage		stage;
	public string		walkername;
	public Option		option;

	//------------------------------------------------------------------------
	//	アーキテクチャ
	//------------------------------------------------------------------------
	public struct Stage {
		public string	name;
		/// <summary>
		/// Used as the stage generation seed, and overwritten on each quest start when
		/// is_random_seed is true.
		/// </summary>
		public int		seed;
		public bool		is_random_seed;
	}

	public class Option {
		public SoundOption	sound;
	}
}


}//namespace
