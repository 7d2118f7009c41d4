// Stand-in for Unity (UnityEngine): objects, game objects, components, behaviours and coroutines.
// Nothing is drawn; objects hold the values they are given. The host plays the Unity player:
// it creates the scene's objects and calls MonoBehaviour.RunFrame() (or its own lifecycle calls
// and MonoBehaviour.StepCoroutines()) once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Base of everything Unity owns. A destroyed object compares equal to null and converts to
	// false, as in Unity.
	public class Object
	{
		internal bool destroyed;
		private string obj_name = "";

		public string name
		{
			get { return read_name(); }
			set { write_name(value); }
		}

		internal virtual string read_name()
		{
			return obj_name;
		}

		internal virtual void write_name(string value)
		{
			obj_name = value;
		}

		public static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed) {
				return;
			}
			obj.on_destroy();
		}

		internal virtual void on_destroy()
		{
			destroyed = true;
		}

		// A copy named "<name>(Clone)"; a GameObject copy joins the scene with copies of its
		// components.
		public static Object Instantiate(Object original)
		{
			if ((object)original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Object copy = original.make_clone();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal virtual Object make_clone()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		private static bool compare_base_objects(Object lhs, Object rhs)
		{
			bool lhs_null = (object)lhs == null;
			bool rhs_null = (object)rhs == null;
			if (lhs_null && rhs_null) {
				return true;
			}
			if (rhs_null) {
				return lhs.destroyed;
			}
			if (lhs_null) {
				return rhs.destroyed;
			}
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y)
		{
			return compare_base_objects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !compare_base_objects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return !compare_base_objects(exists, null);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) {
				return false;
			}
			return compare_base_objects(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	// A scene object: a name, a transform and a list of components. Objects made with `new`
	// belong to the scene (GameObject.Find sees them); models loaded by Resources do not.
	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		private bool active = true;
		private Transform obj_transform;

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool in_scene)
		{
			this.name = name;
			obj_transform = new Transform();
			attach(obj_transform);
			if (in_scene) {
				scene.Add(this);
			}
		}

		public Transform transform
		{
			get { return obj_transform; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
		}

		// Finds an active scene object by name, null when there is none.
		public static GameObject Find(string name)
		{
			foreach (GameObject obj in scene) {
				if (!obj.destroyed && obj.active && obj.name == name) {
					return obj;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			T comp = (T)Activator.CreateInstance(typeof(T), true);
			attach(comp);
			MonoBehaviour mb = comp as MonoBehaviour;
			if ((object)mb != null && active) {
				mb.send_awake();
			}
			return comp;
		}

		internal void attach(Component comp)
		{
			comp.game_object = this;
			components.Add(comp);
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component comp in components) {
				T t = comp as T;
				if ((object)t != null && !comp.destroyed) {
					return t;
				}
			}
			return null;
		}

		// Finds a component by its type name, e.g. "Animation".
		public Component GetComponent(string type)
		{
			foreach (Component comp in components) {
				if (!comp.destroyed && comp.GetType().Name == type) {
					return comp;
				}
			}
			return null;
		}

		// Objects here have no children, so this returns the object's own components (none while
		// the object is inactive, as in Unity).
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			if (active) {
				foreach (Component comp in components) {
					T t = comp as T;
					if ((object)t != null && !comp.destroyed) {
						list.Add(t);
					}
				}
			}
			return list.ToArray();
		}

		internal override Object make_clone()
		{
			GameObject copy = new GameObject(name);
			copy.active = active;
			copy.layer = layer;
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component comp in components) {
				if (!(comp is Transform) && !comp.destroyed) {
					copy.attach((Component)comp.make_clone());
				}
			}
			return copy;
		}

		internal override void on_destroy()
		{
			destroyed = true;
			foreach (Component comp in components) {
				comp.destroyed = true;
			}
			scene.Remove(this);
		}
	}

	// Anything attached to a GameObject.
	public class Component : Object
	{
		internal GameObject game_object;

		public GameObject gameObject
		{
			get { return game_object; }
		}

		public Transform transform
		{
			get { return (object)game_object == null ? null : game_object.transform; }
		}

		// Unity 4's shortcut to the Camera on the same object.
		public Camera camera
		{
			get { return (object)game_object == null ? null : game_object.GetComponent<Camera>(); }
		}

		internal override string read_name()
		{
			return (object)game_object == null ? base.read_name() : game_object.name;
		}

		internal override void write_name(string value)
		{
			if ((object)game_object == null) {
				base.write_name(value);
			} else {
				game_object.name = value;
			}
		}

		internal override void on_destroy()
		{
			if (this is Transform) {
				return;
			}
			destroyed = true;
			if ((object)game_object != null) {
				game_object.components.Remove(this);
			}
		}
	}

	public class Behaviour : Component
	{
		private bool is_enabled = true;

		public bool enabled
		{
			get { return is_enabled; }
			set { is_enabled = value; }
		}
	}

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it
	// waits for (a Coroutine or a WWW).
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal bool done;
		internal int started_frame;
	}

	public class MonoBehaviour : Behaviour
	{
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static int frame_no;
		private static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

		private bool started;

		// Runs the enumerator to its first yield now, then once a frame from the next
		// StepCoroutines() on.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = this;
			co.stack.Push(routine);
			co.started_frame = frame_no;
			step(co);
			if (!co.done) {
				coroutines.Add(co);
			}
			return co;
		}

		// Host: resumes every coroutine started before this frame once, as Unity does after
		// Update. Call once a frame.
		public static void StepCoroutines()
		{
			Coroutine[] list = coroutines.ToArray();
			foreach (Coroutine co in list) {
				if (co.started_frame < frame_no && !co.done) {
					step(co);
				}
			}
			coroutines.RemoveAll(c => c.done);
			frame_no++;
		}

		// Host: one frame of the Unity player: Start for behaviours not started yet, Update for
		// every enabled behaviour on an active scene object, then the coroutines.
		public static void RunFrame()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject obj in GameObject.scene.ToArray()) {
				if (!obj.destroyed && obj.activeSelf) {
					foreach (Component comp in obj.components.ToArray()) {
						MonoBehaviour mb = comp as MonoBehaviour;
						if ((object)mb != null && !mb.destroyed && mb.enabled) {
							list.Add(mb);
						}
					}
				}
			}
			foreach (MonoBehaviour mb in list) {
				if (!mb.started && !mb.destroyed) {
					mb.started = true;
					mb.send_message(1);
				}
			}
			foreach (MonoBehaviour mb in list) {
				if (!mb.destroyed) {
					mb.send_message(2);
				}
			}
			StepCoroutines();
		}

		internal static void reset_all()
		{
			coroutines.Clear();
			frame_no = 0;
		}

		internal void send_awake()
		{
			send_message(0);
		}

		// 0 Awake, 1 Start, 2 Update: declared with any access, no parameters, as Unity finds them.
		private void send_message(int idx)
		{
			MethodInfo[] tbl;
			Type type = GetType();
			if (!messages.TryGetValue(type, out tbl)) {
				tbl = new MethodInfo[3];
				string[] names = { "Awake", "Start", "Update" };
				for (int i = 0; i < 3; i++) {
					for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
						MethodInfo m = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
						if (m != null) {
							tbl[i] = m;
							break;
						}
					}
				}
				messages[type] = tbl;
			}
			if (tbl[idx] == null) {
				return;
			}
			try {
				object ret = tbl[idx].Invoke(this, null);
				IEnumerator routine = ret as IEnumerator;
				if (routine != null) {
					StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private static void step(Coroutine co)
		{
			while (true) {
				GameObject obj = co.owner.game_object;
				if (co.owner.destroyed || ((object)obj != null && (obj.destroyed || !obj.activeSelf))) {
					co.done = true;
					return;
				}
				Coroutine wait_co = co.waiting as Coroutine;
				if (wait_co != null && !wait_co.done) {
					return;
				}
				WWW wait_www = co.waiting as WWW;
				if ((object)wait_www != null && !wait_www.isDone) {
					return;
				}
				co.waiting = null;

				IEnumerator top = co.stack.Peek();
				if (!top.MoveNext()) {
					co.stack.Pop();
					if (co.stack.Count == 0) {
						co.done = true;
						return;
					}
					// The outer enumerator goes on in the same frame.
					continue;
				}
				object cur = top.Current;
				IEnumerator nested = cur as IEnumerator;
				if (nested != null) {
					co.stack.Push(nested);
					continue;
				}
				if (cur is Coroutine || cur is WWW) {
					co.waiting = cur;
				}
				// null, 0 and the rest: resume next frame.
				return;
			}
		}
	}

	// Position, rotation and scale. Objects have no parent here, so local equals world.
	public class Transform : Component
	{
		private Vector3 pos;
		private Quaternion rot = Quaternion.identity;
		private Vector3 scale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			get { return pos; }
			set { pos = value; }
		}

		public Vector3 localPosition
		{
			get { return pos; }
			set { pos = value; }
		}

		public Quaternion rotation
		{
			get { return rot; }
			set { rot = value; }
		}

		public Vector3 localScale
		{
			get { return scale; }
			set { scale = value; }
		}

		// Turns the object so that its up axis points along the value.
		public Vector3 up
		{
			get { return VecMath.rotate(rot, new Vector3(0, 1, 0)); }
			set { rot = VecMath.from_to(new Vector3(0, 1, 0), value); }
		}

		// Turns the forward axis (+z) to the point, keeping world up.
		public void LookAt(Vector3 worldPosition)
		{
			rot = VecMath.look_rotation(VecMath.sub(worldPosition, pos), new Vector3(0, 1, 0));
		}

		// Rotates by Euler angles (degrees) about the object's own axes.
		public void Rotate(Vector3 eulers)
		{
			rot = VecMath.mul(rot, Quaternion.Euler(eulers));
		}
	}
}
