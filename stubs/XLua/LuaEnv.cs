// Stand-in for xLua's runtime (LuaEnv, LuaTable, LuaFunction, LuaException and its marking
// attributes), written from the game's calls. The Lua work is handed to the MoonSharp
// interpreter: C# objects reach Lua as userdata whose public members scripts call, a Lua table
// arrives at a LuaTable parameter as one, and Lua errors surface as LuaException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;

namespace XLua
{
	[AttributeUsage(AttributeTargets.All)] public class LuaCallCSharpAttribute : Attribute { public LuaCallCSharpAttribute(GenFlag _flag = GenFlag.No) {} }
	[AttributeUsage(AttributeTargets.All)] public class CSharpCallLuaAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.All)] public class BlackListAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.All)] public class GCOptimizeAttribute : Attribute { public GCOptimizeAttribute(OptimizeFlag _flag = OptimizeFlag.Default) {} }

	public class LuaException : Exception
	{
		public LuaException(string _message, Exception _inner = null) : base(_message, _inner) {}
	}

	public class LuaEnv : IDisposable
	{
		public delegate byte[] CustomLoader(ref string filepath);

		static readonly ConditionalWeakTable<Script, LuaEnv> s_envs = new ConditionalWeakTable<Script, LuaEnv>();

		internal readonly Script script;
		readonly List<CustomLoader> i_loaders = new List<CustomLoader>();

		public LuaTable Global { get; }

		static LuaEnv()
		{
			// MoonSharp takes the engine stand-in's UnityEngine types for Unity and reports that
			// it has no Unity assets to load; this is a plain .NET process.
			var out_ = Console.Out;
			Console.SetOut(System.IO.TextWriter.Null);
			try { RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle); } finally { Console.SetOut(out_); }
			Script.GlobalOptions.Platform = new MoonSharp.Interpreter.Platforms.DotNetCorePlatformAccessor();
			UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
			var cc = Script.GlobalOptions.CustomConverters;
			cc.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(Of(v.Table.OwnerScript), v.Table));
			cc.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), v => new LuaFunction(Of(v.Function.OwnerScript), v));
			cc.SetClrToScriptCustomConversion<LuaTable>(t => DynValue.NewTable(t.table));
			cc.SetClrToScriptCustomConversion<LuaFunction>(f => f.function);
		}

		static LuaEnv Of(Script _script) { return s_envs.TryGetValue(_script, out var env) ? env : null; }

		public LuaEnv()
		{
			script = new Script(CoreModules.Preset_Complete);
			script.Options.ScriptLoader = new Loader(this);
			s_envs.Add(script, this);
			Global = new LuaTable(this, script.Globals);
		}

		public object[] DoString(string _chunk, string _chunk_name = "chunk")
		{
			return Run(() => script.DoString(_chunk, null, _chunk_name));
		}

		public LuaTable NewTable() { return new LuaTable(this, new Table(script)); }

		/// `require(name)` asks the loaders in turn and runs what the first one returns.
		public void AddLoader(CustomLoader _loader) { i_loaders.Add(_loader); }

		public void Dispose() { i_loaders.Clear(); }

		//-------- conversions

		/// Runs Lua; the values it returned, or null when it returned none.
		internal object[] Run(Func<DynValue> _lua)
		{
			DynValue rv;
			try {
				rv = _lua();
			} catch (InterpreterException e) {
				throw new LuaException(e.DecoratedMessage ?? e.Message, e);
			} catch (Exception e) when (!(e is LuaException)) {
				throw new LuaException(e.Message, e);
			}
			if (rv.Type == DataType.Void) { return null; }
			var values = rv.Type == DataType.Tuple ? rv.Tuple : new[] { rv };
			return values.Select(v => ToCs(v, typeof(object))).ToArray();
		}

		internal DynValue ToLua(object _o) { return DynValue.FromObject(script, _o); }

		internal T ToCs<T>(DynValue _v) { return (T)ToCs(_v, typeof(T)); }

		/// A value that does not convert reads as null for a reference type and raises LuaException
		/// for a value type; nil reads as null/default.
		internal object ToCs(DynValue _v, Type _t)
		{
			if (TryToCs(_v, _t, out var rv)) { return rv; }
			if (_t.IsValueType) { throw new LuaException($"{_v.Type} does not convert to {_t.Name}"); }
			return null;
		}

		internal bool TryToCs(DynValue _v, Type _t, out object _rv)
		{
			_rv = _t.IsValueType ? Activator.CreateInstance(_t) : null;
			switch (_v.Type) {
			case DataType.Nil:
			case DataType.Void:
				return true;
			case DataType.Number:
				var d = _v.Number;
				if (_t == typeof(object)) { _rv = (d == Math.Floor(d) && Math.Abs(d) < 9e15) ? (object)(long)d : d; return true; }
				if (_t == typeof(string)) { _rv = _v.CastToString(); return true; }
				if (_t == typeof(int) || _t == typeof(long) || _t == typeof(float) || _t == typeof(double)) { _rv = Convert.ChangeType(d, _t); return true; }
				return false;
			case DataType.String:
				if (_t == typeof(string) || _t == typeof(object)) { _rv = _v.String; return true; }
				return false;
			case DataType.Boolean:
				if (_t == typeof(bool) || _t == typeof(object)) { _rv = _v.Boolean; return true; }
				return false;
			case DataType.Table:
				if (_t == typeof(LuaTable) || _t == typeof(object)) { _rv = new LuaTable(this, _v.Table); return true; }
				if (_t.IsClass && _t != typeof(string)) { _rv = Fill(_t, _v.Table); return true; }
				return false;
			case DataType.Function:
			case DataType.ClrFunction:
				if (_t == typeof(LuaFunction) || _t == typeof(object)) { _rv = new LuaFunction(this, _v); return true; }
				return false;
			case DataType.UserData:
				var o = _v.UserData.Object;
				if (o != null && _t.IsInstanceOfType(o)) { _rv = o; return true; }
				return false;
			default:
				return false;
			}
		}

		/// A new instance whose public fields take the table's values.
		object Fill(Type _t, Table _table)
		{
			var o = Activator.CreateInstance(_t, true);
			foreach (var f in _t.GetFields().Where(f => !f.IsStatic && !f.IsLiteral)) {
				var v = _table.Get(f.Name);
				if (!v.IsNil()) { f.SetValue(o, ToCs(v, f.FieldType)); }
			}
			return o;
		}

		class Loader : ScriptLoaderBase
		{
			readonly LuaEnv i_env;
			public Loader(LuaEnv _env) { i_env = _env; }

			public override string ResolveModuleName(string _modname, Table _global_context) { return _modname; }
			public override bool ScriptFileExists(string _name) { return true; }

			public override object LoadFile(string _file, Table _global_context)
			{
				foreach (var loader in i_env.i_loaders) {
					var path = _file;
					var bytes = loader(ref path);
					if (bytes != null) { return Encoding.UTF8.GetString(bytes); }
				}
				throw new ScriptRuntimeException("module '" + _file + "' not found");
			}
		}
	}

	public class LuaTable
	{
		internal readonly LuaEnv env;
		internal readonly Table table;

		internal LuaTable(LuaEnv _env, Table _table) { env = _env; table = _table; }

		/// Two handles on one Lua table are equal.
		public override bool Equals(object _other) { return _other is LuaTable t && t.table == table; }
		public override int GetHashCode() { return table.GetHashCode(); }

		public T Get<T>(string _key) { return env.ToCs<T>(table.Get(_key)); }
		public TValue Get<TKey, TValue>(TKey _key) { return env.ToCs<TValue>(table.Get(env.ToLua(_key))); }
		public void Set<TKey, TValue>(TKey _key, TValue _value) { table.Set(env.ToLua(_key), env.ToLua(_value)); }

		/// Walks dotted names; anything missing on the way reads as null/default.
		public T GetInPath<T>(string _path)
		{
			var v = DynValue.NewTable(table);
			foreach (var name in _path.Split('.').Where(n => n.Length > 0)) {
				if (v.Type != DataType.Table) { return env.ToCs<T>(DynValue.Nil); }
				v = v.Table.Get(name);
			}
			return env.ToCs<T>(v);
		}

		/// Assigns the last name in the table that the path leads to.
		public void SetInPath<T>(string _path, T _value)
		{
			var names = _path.Split('.');
			var t = table;
			foreach (var name in names.Take(names.Length - 1)) {
				var v = t.Get(name);
				if (v.Type != DataType.Table) { throw new LuaException($"SetInPath: '{name}' in '{_path}' is not a table"); }
				t = v.Table;
			}
			t.Set(names[names.Length - 1], env.ToLua(_value));
		}

		/// Visits the pairs whose key is of the asked kind (a string key for string, a number key
		/// for a number type) and whose value converts to the asked type.
		public void ForEach<TKey, TValue>(Action<TKey, TValue> _action)
		{
			foreach (var pair in table.Pairs.ToArray()) {
				if (pair.Value.IsNil()) { continue; }
				if (typeof(TKey) == typeof(string) && pair.Key.Type != DataType.String) { continue; }
				if (!Converts(pair.Key, typeof(TKey), out var k) || !Converts(pair.Value, typeof(TValue), out var v)) { continue; }
				_action((TKey)k, (TValue)v);
			}
		}

		bool Converts(DynValue _v, Type _t, out object _rv)
		{
			if (_t == typeof(int) && _v.Type == DataType.Number && _v.Number != Math.Floor(_v.Number)) { _rv = null; return false; }
			return env.TryToCs(_v, _t, out _rv) && _rv != null;
		}

		public int Length { get { return (int)table.Length; } }

		public IEnumerable<object> GetKeys() { return table.Keys.Select(k => env.ToCs(k, typeof(object))).ToList(); }
	}

	public class LuaFunction
	{
		internal readonly LuaEnv env;
		internal readonly DynValue function;

		internal LuaFunction(LuaEnv _env, DynValue _function) { env = _env; function = _function; }

		public object[] Call(params object[] _args)
		{
			return env.Run(() => env.script.Call(function, (_args ?? new object[0]).Select(env.ToLua).ToArray()));
		}
	}
}
