// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms, headless.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null and is false, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Returns the bare name; Unity's gives the name followed by the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true;
		string objectTag = "Untagged";

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			if (withTransform)
			{
				tr = (Transform)Attach(new Transform());
			}
			Engine.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
		/// in the project.
		/// </summary>
		public string tag { get { return objectTag; } set { objectTag = value; } }
		public bool CompareTag(string t) { return objectTag == t; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
			{
				Engine.ActiveChanged(this, !was);
			}
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = (T)Attach(new T());
			if (activeInHierarchy && !Engine.building && c is MonoBehaviour)
			{
				Engine.Wake((MonoBehaviour)(object)c);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		// Like Unity's, it looks only through active objects.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
			{
				return default(T);
			}
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < tr.childCount; i++)
			{
				found = tr.GetChild(i).gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public void SendMessage(string methodName, object value = null)
		{
			if (!Engine.Send(this, methodName, value))
			{
				// A message that no behaviour receives throws here; Unity's SendMessage logs an
				// error instead.
				throw new MissingMethodException(name, methodName);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.CompareTag(t); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		// The Unity 4 shortcuts.
		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public Animation animation { get { return go.GetComponent<Animation>(); } }

		/// <summary>
		/// Copies every field, private and unserialized ones too, with lists and other reference
		/// fields shared with the original; Unity's Instantiate copies only serialized fields and
		/// gives the clone its own lists.
		/// </summary>
		internal Component Copy() { return (Component)MemberwiseClone(); }
		// Clears what a copy must not share with its original.
		internal virtual void OnCopied() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					Engine.EnabledChanged(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal override void OnCopied() { awoken = started = false; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			return Engine.StartRoutine(this, (IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null), methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, methodName); }
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public static void print(object message) { Host.Log.WriteLine(message); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		internal override void OnCopied() { children = new List<Transform>(); parentTransform = null; }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// Setting the parent keeps the world pose, as in Unity.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				bool was = go.activeInHierarchy;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = p;
				rotation = r;
				if (was != go.activeInHierarchy)
				{
					Engine.ActiveChanged(go, !was);
				}
			}
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
		public Vector3 InverseTransformPoint(Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void LookAt(Transform target) { forward = target.position - position; }
	}
}
