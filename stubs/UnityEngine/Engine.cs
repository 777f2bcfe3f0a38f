// Stand-in for the Unity engine (UnityEngine): the frame loop, messages, coroutines, invokes, copying,
// destruction and the box-collider physics step, headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool building;
		internal static int frame;
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> toDestroy = new List<Object>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), (Action<MonoBehaviour, object>, bool)> messages = new Dictionary<(Type, string), (Action<MonoBehaviour, object>, bool)>();

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
			public bool cancelled;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						return m;
					}
				}
			}
			return null;
		}

		// Calls a message on one behaviour, as Unity does, whatever its access; false if it has none. A
		// method that needs a value it was not given is not called, and the log says so.
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			Type type = b.GetType();
			(Action<MonoBehaviour, object>, bool) found;
			if (!messages.TryGetValue((type, name), out found))
			{
				MethodInfo m = FindMethod(type, name);
				if (m != null)
				{
					ParameterExpression self = Expression.Parameter(typeof(MonoBehaviour)), value = Expression.Parameter(typeof(object));
					ParameterInfo[] ps = m.GetParameters();
					Expression[] args = ps.Length == 0 ? new Expression[0] : new Expression[] { Expression.Convert(value, ps[0].ParameterType) };
					found = (Expression.Lambda<Action<MonoBehaviour, object>>(Expression.Call(Expression.Convert(self, type), m, args), self, value).Compile(), ps.Length == 1 && ps[0].ParameterType.IsValueType);
				}
				messages[(type, name)] = found;
			}
			if (found.Item1 == null)
			{
				return false;
			}
			if (found.Item2 && arg == null)
			{
				Host.Log.WriteLine("Failed to call function " + name + " of class " + type.Name + ": it requires a value");
				return true;
			}
			found.Item1(b, arg);
			return true;
		}

		internal static bool Send(GameObject g, string name, object arg)
		{
			bool found = false;
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken)
				{
					found |= Call(b, name, arg);
				}
			}
			return found;
		}

		internal static List<T> FindAll<T>()
		{
			List<T> list = new List<T>();
			foreach (GameObject g in objects)
			{
				if (g.activeInHierarchy)
				{
					foreach (Component c in g.components)
					{
						if (c is T)
						{
							list.Add((T)(object)c);
						}
					}
				}
			}
			return list;
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				behaviours.Add(b);
				Call(b, "Awake");
				if (b.enabled && b.go.activeInHierarchy && !b.destroyed)
				{
					Call(b, "OnEnable");
				}
			}
		}

		// Awake and OnEnable, or OnDisable, down the objects whose own flag is on; deactivating stops
		// their coroutines.
		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			if (building)
			{
				return;
			}
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed)
				{
					continue;
				}
				if (nowActive && !b.awoken)
				{
					Wake(b);
				}
				else if (b.awoken && b.enabled)
				{
					Call(b, nowActive ? "OnEnable" : "OnDisable");
				}
				if (!nowActive)
				{
					StopRoutines(b, null);
				}
			}
			foreach (Transform child in g.tr.children.ToArray())
			{
				if (child.go.active)
				{
					ActiveChanged(child.go, nowActive);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour m = b as MonoBehaviour;
			if (!building && m != null && m.awoken && b.go.activeInHierarchy)
			{
				Call(m, b.enabled ? "OnEnable" : "OnDisable");
			}
		}

		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = building;
			building = true;
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.tr.localPosition = source.tr.position;
			copy.tr.localRotation = source.tr.rotation;
			foreach (Object o in map.Values)
			{
				if (o is Component && !(o is Transform))
				{
					Remap((Component)o, map);
				}
			}
			building = wasBuilding;
			if (copy.activeInHierarchy)
			{
				ActiveChanged(copy, true);
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name, false) { active = source.active, tag = source.tag };
			map[source] = g;
			foreach (Component c in source.components)
			{
				Component k = c.Copy();
				k.OnCopied();
				g.Attach(k);
				if (k is Transform)
				{
					g.tr = (Transform)k;
				}
				map[c] = k;
			}
			foreach (Transform child in source.tr.children)
			{
				Transform t = CopyTree(child.go, map).tr;
				t.parentTransform = g.tr;
				g.tr.children.Add(t);
			}
			return g;
		}

		// Arrays are copied, and a reference to an object inside the copied tree points at its copy.
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					Object copy;
					if (value is Object && map.TryGetValue((Object)value, out copy))
					{
						f.SetValue(c, copy);
					}
					else if (value is Array)
					{
						Array array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							object item = array.GetValue(i);
							if (item is Object && map.TryGetValue((Object)item, out copy))
							{
								array.SetValue(copy, i);
							}
						}
						f.SetValue(c, array);
					}
				}
			}
		}

		internal static void Destroy(Object o)
		{
			if (o != null)
			{
				toDestroy.Add(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed)
			{
				return;
			}
			GameObject g = o as GameObject;
			if (g == null)
			{
				Component c = (Component)o;
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken)
				{
					if (b.enabled && c.go.activeInHierarchy)
					{
						Call(b, "OnDisable");
					}
					Call(b, "OnDestroy");
				}
				Forget(c);
				c.go.components.Remove(c);
				return;
			}
			if (g.activeInHierarchy)
			{
				ActiveChanged(g, false);
			}
			List<GameObject> tree = new List<GameObject>();
			Collect(g, tree);
			foreach (GameObject member in tree)
			{
				foreach (Component c in member.components.ToArray())
				{
					if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
					{
						Call((MonoBehaviour)c, "OnDestroy");
					}
				}
			}
			foreach (GameObject member in tree)
			{
				member.destroyed = true;
				objects.Remove(member);
				foreach (Component c in member.components)
				{
					Forget(c);
				}
			}
			if (g.tr.parentTransform != null)
			{
				g.tr.parentTransform.children.Remove(g.tr);
			}
		}

		static void Collect(GameObject g, List<GameObject> tree)
		{
			tree.Add(g);
			foreach (Transform child in g.tr.children)
			{
				Collect(child.go, tree);
			}
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				behaviours.Remove(b);
				StopRoutines(b, null);
				CancelInvokes(b, null);
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.go.activeInHierarchy)
			{
				Host.Log.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { routine = routine, owner = owner, methodName = methodName };
			routines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.steppedFrame = frame;
			if (!co.routine.MoveNext())
			{
				routines.Remove(co);
				return;
			}
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			// Only WaitForSeconds holds a coroutine back, measured against Time.now; any other
			// yielded value, a nested Coroutine included, resumes it on the next frame, whereas
			// Unity waits for a yielded Coroutine to finish before going on.
			co.wakeAt = wait == null ? 0 : Time.now + wait.seconds;
		}

		internal static void StopRoutines(MonoBehaviour owner, string methodName)
		{
			routines.RemoveAll(co => co.owner == (object)owner && (methodName == null || co.methodName == methodName));
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.now + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (Invocation inv in invokes)
			{
				if (inv.owner == (object)owner && (method == null || inv.method == method))
				{
					inv.cancelled = true;
				}
			}
			invokes.RemoveAll(inv => inv.cancelled);
		}

		static void ForEach(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy)
				{
					Call(b, message);
				}
			}
		}

		static void RunStarts()
		{
			bool any = true;
			for (int pass = 0; any && pass < 10; pass++)
			{
				any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (!b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy)
					{
						b.started = any = true;
						Call(b, "Start");
					}
				}
			}
		}

		static Rigidbody BodyOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parentTransform)
			{
				Rigidbody body = t.go.GetComponent<Rigidbody>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}

		// Moves every body by its velocity, then tells both sides of each pair of boxes that starts or
		// stops touching: collision messages when both are solid, trigger messages otherwise.
		static void PhysicsStep(float dt)
		{
			// Bodies only drift by their velocity, slowed by drag and held by the position
			// constraints: there is no gravity, no turning and no pushing apart of overlapping
			// colliders, all of which Unity's physics applies.
			foreach (Rigidbody body in FindAll<Rigidbody>())
			{
				body.velocity = body.velocity / (1f + dt * body.drag);
				Vector3 v = body.velocity * dt;
				RigidbodyConstraints k = body.constraints;
				v = new Vector3((k & RigidbodyConstraints.FreezePositionX) != 0 ? 0 : v.x, (k & RigidbodyConstraints.FreezePositionY) != 0 ? 0 : v.y, (k & RigidbodyConstraints.FreezePositionZ) != 0 ? 0 : v.z);
				body.transform.position += v;
			}
			// Boxes closer than Unity's default contact offset, 0.01, touch.
			List<Collider> colliders = FindAll<Collider>().FindAll(c => c.enabled);
			// Each collider counts as its axis-aligned world bounds, so a rotated or rounded one
			// touches over its whole box, where Unity tests the collider's real shape.
			Bounds[] boxes = colliders.ConvertAll(c => new Bounds(c.bounds.center, c.bounds.size + new Vector3(0.01f, 0.01f, 0.01f))).ToArray();
			Rigidbody[] bodies = colliders.ConvertAll(BodyOf).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					if ((bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && boxes[i].Intersects(boxes[j]))
					{
						(Collider, Collider) pair = (colliders[i], colliders[j]);
						now.Add(pair);
						if (!contacts.Contains(pair))
						{
							entered.Add(pair);
						}
					}
				}
			}
			List<(Collider, Collider)> left = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) pair in contacts)
			{
				if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed && pair.Item1.go.activeInHierarchy && pair.Item2.go.activeInHierarchy)
				{
					left.Add(pair);
				}
			}
			contacts = now;
			foreach ((Collider, Collider) pair in entered)
			{
				Touch(pair.Item1, pair.Item2, "Enter");
			}
			foreach ((Collider, Collider) pair in left)
			{
				Touch(pair.Item1, pair.Item2, "Exit");
			}
		}

		static void Touch(Collider a, Collider b, string phase)
		{
			// The messages reach only the two colliders' own objects; Unity also sends them to the
			// object holding the attached Rigidbody when that is a different one.
			if (a.isTrigger || b.isTrigger)
			{
				Send(a.go, "OnTrigger" + phase, b);
				Send(b.go, "OnTrigger" + phase, a);
			}
			else
			{
				Send(a.go, "OnCollision" + phase, new Collision { collider = b });
				Send(b.go, "OnCollision" + phase, new Collision { collider = a });
			}
		}

		static void Visibility()
		{
			foreach (Renderer r in FindAllRenderers())
			{
				bool visible = r.isVisible;
				if (visible != r.wasVisible)
				{
					r.wasVisible = visible;
					if (r.go.activeInHierarchy)
					{
						Send(r.go, visible ? "OnBecameVisible" : "OnBecameInvisible", null);
					}
				}
			}
		}

		static List<Renderer> FindAllRenderers()
		{
			List<Renderer> list = new List<Renderer>();
			foreach (GameObject g in objects)
			{
				Renderer r = g.GetComponent<Renderer>();
				if (r != null)
				{
					list.Add(r);
				}
			}
			return list;
		}

		internal static void Frame()
		{
			frame++;
			Time.now += Time.deltaTime;
			RunStarts();
			// FixedUpdate and the physics step run exactly once per frame here, and not at all
			// while timeScale is zero; Unity runs them as many times as whole fixed steps have
			// passed, which can be none or several in one frame.
			if (Time.timeScale > 0)
			{
				ForEach("FixedUpdate");
				PhysicsStep(Time.deltaTime);
			}
			ForEach("Update");
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.steppedFrame < frame && Time.now + 1E-06 >= co.wakeAt && routines.Contains(co) && co.owner.go.activeInHierarchy)
				{
					Advance(co);
				}
			}
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!inv.cancelled && Time.now + 1E-06 >= inv.due)
				{
					if (inv.rate > 0)
					{
						inv.due += inv.rate;
					}
					else
					{
						inv.cancelled = true;
						invokes.Remove(inv);
					}
					Call(inv.owner, inv.method);
				}
			}
			ForEach("LateUpdate");
			Visibility();
			FlushDestroy();
			Input.down.Clear();
		}

		internal static void FlushDestroy()
		{
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void Unload()
		{
			// Every root object is destroyed on a load here; Unity keeps the ones marked with
			// DontDestroyOnLoad.
			foreach (GameObject g in objects.ToArray())
			{
				if (g.tr.parentTransform == null)
				{
					DestroyNow(g);
				}
			}
			FlushDestroy();
			routines.Clear();
			invokes.Clear();
			contacts.Clear();
		}

		internal static void Build(Action builder)
		{
			building = true;
			builder();
			building = false;
			foreach (GameObject g in objects.ToArray())
			{
				if (g.tr.parentTransform == null && g.active)
				{
					ActiveChanged(g, true);
				}
			}
		}
	}
}
