// Stand-in for the Unity engine (UnityEngine): the built-in components, headless. The art is missing:
// every animation clip is a blank placeholder 1 s long, and a sound is one line on the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

	// No gravity and no push-back: each physics step slows the body by its drag, standing in for the
	// ground's friction, and moves it by its velocity.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public RigidbodyConstraints constraints;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	// Axis-aligned: the centre turns with the object, the box does not.
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), size); } }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { name = shader.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		internal bool wasVisible;

		internal override void OnCopied() { wasVisible = false; }

		// Inside the main camera's view cone and range, while enabled and active.
		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				if (!enabled || !go.activeInHierarchy || cam == null)
				{
					return false;
				}
				Vector3 d = transform.position - cam.transform.position;
				float dist = d.magnitude;
				return dist <= cam.farClipPlane && (dist < 1E-03f || Vector3.Dot(d / dist, cam.transform.forward) >= Math.Cos(cam.fieldOfView / 2f * Mathf.Deg2Rad));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;

		static Camera mainCamera;
		static int foundInFrame = -1;

		// Looked up once a frame.
		public static Camera main
		{
			get
			{
				if (foundInFrame != Engine.frame || mainCamera == null)
				{
					foundInFrame = Engine.frame;
					mainCamera = Engine.FindAll<Camera>().Find(c => c.CompareTag("MainCamera"));
				}
				return mainCamera;
			}
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public float speed = 1f;
		public float length = 1f;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		internal override void OnCopied() { states = new Dictionary<string, AnimationState>(); }

		// The clip playing now, or fading in.
		public string playing { get; private set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					states[name] = s = new AnimationState();
				}
				return s;
			}
		}
		public AnimationClip GetClip(string name) { return new AnimationClip { name = name, length = this[name].length }; }
		public void CrossFade(string name) { playing = name; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	// Each Play prints one line naming the clip: that line is the speaker.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		double playingUntil;

		internal override void OnCopied() { playingUntil = 0; }

		public bool isPlaying { get { return clip != null && Time.now < playingUntil; } }
		public void Play()
		{
			if (clip != null)
			{
				playingUntil = Time.now + clip.length;
				Host.Output.WriteLine("[sound] " + clip.name);
			}
		}
		public void Stop() { playingUntil = 0; }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}
}
