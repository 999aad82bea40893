// Stand-in for the Unity engine (UnityEngine): objects, components and the scene.
// Unity is the host program and is not rebuilt; this holds only the members the game calls,
// doing their plain work, so that the game's own code runs outside the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		/// Destroys at once: a GameObject leaves the scene with its children and components,
		/// and each MonoBehaviour gets OnDestroy.
		public static void Destroy(Object _obj)
		{
			if (_obj == null || _obj.destroyed) { return; }
			_obj.destroyed = true;
			_obj.OnDestroyed();
		}

		internal virtual void OnDestroyed() {}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> s_live = new List<GameObject>();
		readonly List<Component> i_components = new List<Component>();

		public Transform transform { get; }

		public GameObject(string _name = "New Game Object")
		{
			name = _name;
			transform = new Transform();
			Attach(transform);
			s_live.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			(c as MonoBehaviour)?.Register();
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			return i_components.OfType<T>().FirstOrDefault();
		}

		public static GameObject Find(string _name)
		{
			return s_live.FirstOrDefault(go => go.name == _name);
		}

		void Attach(Component _c)
		{
			_c.gameObject = this;
			i_components.Add(_c);
		}

		internal void Detach(Component _c) { i_components.Remove(_c); }

		internal override void OnDestroyed()
		{
			s_live.Remove(this);
			foreach (var child in s_live.Where(go => go.transform.parent == transform).ToArray()) { Destroy(child); }
			foreach (var c in i_components.ToArray()) { Destroy(c); }
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

		internal override void OnDestroyed() { gameObject.Detach(this); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled { get { return enabled && !destroyed && !gameObject.destroyed; } }
	}

	/// The player calls Start before its first Update, then Update and OnGUI every frame,
	/// and OnDestroy when it is destroyed.
	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> s_live = new List<MonoBehaviour>();
		internal bool started;

		internal void Register() { s_live.Add(this); }

		internal void Invoke(string _method)
		{
			var m = GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(this, null);
		}

		/// As in the engine, an exception from OnDestroy is logged and does not reach the caller of Destroy.
		internal override void OnDestroyed()
		{
			s_live.Remove(this);
			try {
				Invoke("OnDestroy");
			} catch (TargetInvocationException e) {
				Debug.unityLogger.logHandler.LogException(e.InnerException, this);
			}
			base.OnDestroyed();
		}
	}

	public class Transform : Component
	{
		public Transform parent { get; set; }
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public void Rotate(float _x, float _y, float _z)
		{
			var e = rotation.eulerAngles;
			rotation = Quaternion.Euler(e.x + _x, e.y + _y, e.z + _z);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public GameObject[] GetRootGameObjects()
		{
			return GameObject.s_live.Where(go => go.transform.parent == null).ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}

namespace UnityEngine.UI {}
namespace UnityEngine.Serialization {}
