// Stand-in for the Unity engine (UnityEngine): time, input, randomness, levels, saved prefs and physics
// queries, headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
		internal static double now;
		public static float timeScale = 1f;
		/// <summary>
		/// In this stub every frame lasts fixedDeltaTime scaled by timeScale, unlike Unity, where
		/// deltaTime is the measured frame time.
		/// </summary>
		public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
		public static float time { get { return (float)now; } }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		public static int seed { set { generator = new System.Random(value); } }
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
	}

	public static class Application
	{
		internal static string levelToLoad;
		/// <summary>
		/// Always LinuxPlayer in this stub; Unity reports the platform it actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// Only records the name in this stub; Unity loads the level itself.
		/// </summary>
		public static void LoadLevel(string name) { levelToLoad = name; }
	}

	public static class Resources
	{
		public static void UnloadUnusedAssets() { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine
	{
		internal System.Collections.IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal double wakeAt;
		internal int steppedFrame;
	}

	// Kept in the file that the host names, so progress lasts from one run to the next.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		internal static string File
		{
			set
			{
				file = value;
				values.Clear();
				if (System.IO.File.Exists(file))
				{
					foreach (string line in System.IO.File.ReadAllLines(file))
					{
						int tab = line.IndexOf('\t');
						values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
			}
		}

		static void Save()
		{
			if (file != null)
			{
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, string> kv in values)
				{
					lines.Add(kv.Key + "\t" + kv.Value);
				}
				System.IO.File.WriteAllLines(file, lines);
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v;
			return values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue;
		}
		/// <summary>
		/// Every Set writes the whole file at once in this stub, whereas Unity keeps changes in
		/// memory until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }
		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetString(string key, string value) { values[key] = value; Save(); }
	}

	// Queries against the active box colliders; a ray that starts inside a box does not hit it.
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			foreach (Collider c in Engine.FindAll<Collider>())
			{
				Bounds b = c.bounds;
				float near = 0f, far = float.PositiveInfinity;
				int axis = -1;
				bool missed = b.Contains(origin) || !c.enabled;
				for (int i = 0; i < 3 && !missed; i++)
				{
					float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
					float d = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
					float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
					float hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
					if (Math.Abs(d) < 1E-06f)
					{
						missed = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2)
					{
						float t = t1; t1 = t2; t2 = t;
					}
					if (t1 > near)
					{
						near = t1;
						axis = i;
					}
					far = Math.Min(far, t2);
					missed = near > far;
				}
				if (!missed && axis >= 0 && near <= best)
				{
					best = near;
					float s = axis == 0 ? -dir.x : axis == 1 ? -dir.y : -dir.z;
					Vector3 normal = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
					hitInfo = new RaycastHit { collider = c, point = origin + dir * near, normal = normal * Math.Sign(s) };
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance); }

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end)); }
	}
}
