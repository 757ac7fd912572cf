// Stand-in for the Unity engine: the object tree and the components that src/ and the example use.
// Nothing is drawn and nothing sounds; what the scripts read back is kept.
using System.Collections;

namespace UnityEngine {
	public class Component {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return gameObject.GetComponents<T>();
		}

		// The object itself and all below it.
		public T[] GetComponentsInChildren<T>() {
			// Inactive children are included here, unlike Unity, whose default call skips inactive
			// objects.
			return GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Runs to the first yield at once; the loop resumes it after each fixed step.
		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) {
				Engine.waiting.Add(routine);
			}
		}
	}

	public class GameObject {
		public string name;
		public Transform transform { get; }
		List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name, params Type[] components) {
			this.name = name;
			transform = AddComponent<Transform>();
			foreach (Type type in components) {
				// Awake is never called here, unlike Unity, which calls it when a script is added
				// to an active object.
				Add((Component)Activator.CreateInstance(type));
			}
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			return Add(new T());
		}

		T Add<T>(T component) where T : Component {
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}

		// Finds active objects only.
		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static T[] FindObjectsOfType<T>() {
			return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
		}
	}

	public class Transform : Component {
		public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
		public Transform parent { get; private set; }
		internal List<Transform> children = new List<Transform>();

		public void SetParent(Transform newParent) {
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}

		// Looks at the direct children, inactive ones too.
		public Transform Find(string name) {
			return children.FirstOrDefault(c => c.gameObject.name == name);
		}
	}

	public class Camera : Component {
		/// <summary>
		/// Returns the first camera on an active object whatever its tag, unlike Unity, which wants
		/// the MainCamera tag.
		/// </summary>
		public static Camera main => GameObject.FindObjectsOfType<Camera>().FirstOrDefault();
	}

	public class Material {
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Vector2 mainTextureOffset;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		public Color GetColor(string name) {
			return colors.GetValueOrDefault(name);
		}

		public void SetColor(string name, Color value) {
			colors[name] = value;
		}
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer {
	}

	public class LineRenderer : Component {
		public int numPositions;

		/// <summary>
		/// The positions are dropped here, unlike Unity, which stores them.
		/// </summary>
		public void SetPositions(Vector3[] positions) {
		}
	}

	public class AudioSource : Component {
		public float volume = 1;

		public void Play() {
		}
	}

	public class WaitForFixedUpdate {
	}

	public class Gradient {
		/// <summary>
		/// The keys are dropped here, unlike Unity, which stores them.
		/// </summary>
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
		}
	}

	public struct GradientColorKey {
		public Color color;
		public float time;

		public GradientColorKey(Color color, float time) {
			this.color = color;
			this.time = time;
		}
	}

	public struct GradientAlphaKey {
		public float alpha, time;

		public GradientAlphaKey(float alpha, float time) {
			this.alpha = alpha;
			this.time = time;
		}
	}

	public class ParticleSystem : Component {
		public float startSize;
		Gradient colorGradient;
		bool emissionEnabled = true;
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };
		public EmissionModule emission => new EmissionModule { system = this };

		public void Emit(int count) {
		}

		public void Play() {
		}

		// The modules write through to their system.
		public struct ColorOverLifetimeModule {
			internal ParticleSystem system;
			public Gradient color { get => system.colorGradient; set => system.colorGradient = value; }
		}

		public struct EmissionModule {
			internal ParticleSystem system;
			public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}

	public class Button : Component {
		/// <summary>
		/// A plain delegate that is called directly, unlike Unity's UnityEvent, which is run with
		/// Invoke.
		/// </summary>
		public Action onClick;
	}
}
