// Stand-in for the Unity engine: the player's loop. A scene is built by the builder that the example
// registers under its name; each frame runs Start for new scripts, the fixed steps with the coroutines
// waiting on them, then Update.
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static bool quit;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<IEnumerator> waiting = new List<IEnumerator>();
		internal static string levelToLoad;
		static double now, fixedNow;

		// Runs one frame of 0.02 s, times Time.timeScale; the key or tap holds for this frame only.
		public static void Frame(KeyCode? key = null, bool tap = false) {
			if (levelToLoad != null) {
				objects.Clear();
				waiting.Clear();
				Application.loadedLevelName = levelToLoad;
				levelToLoad = null;
				scenes[Application.loadedLevelName]();
			}
			Input.key = key;
			Input.touches = tap ? new Touch[] { new Touch { phase = TouchPhase.Began } } : new Touch[0];
			foreach (MonoBehaviour script in Scripts()) {
				if (!script.started) {
					script.started = true;
					Call(script, "Start");
				}
			}
			now += 0.02f * Time.timeScale;
			Time.time = (float)now;
			while (now - fixedNow >= Time.fixedDeltaTime - 1e-6) {
				fixedNow += Time.fixedDeltaTime;
				foreach (MonoBehaviour script in Scripts()) {
					Call(script, "FixedUpdate");
				}
				// Every yield waits for the end of the next fixed step; src/ yields only WaitForFixedUpdate.
				IEnumerator[] resumed = waiting.ToArray();
				waiting.Clear();
				foreach (IEnumerator routine in resumed) {
					if (routine.MoveNext()) {
						waiting.Add(routine);
					}
				}
			}
			foreach (MonoBehaviour script in Scripts()) {
				Call(script, "Update");
			}
			Time.frameCount++;
		}

		static MonoBehaviour[] Scripts() {
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();
		}

		static void Call(MonoBehaviour script, string message) {
			script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
		}
	}

	public static class Application {
		public static string persistentDataPath = Directory.GetCurrentDirectory();
		public static string loadedLevelName { get; internal set; }

		// Takes effect at the next frame.
		public static void LoadLevel(string name) {
			Engine.levelToLoad = name;
		}

		public static void Quit() {
			Engine.quit = true;
		}
	}

	public static class Time {
		public static float timeScale = 1, fixedDeltaTime = 0.02f, time;
		public static int frameCount;
	}

	public enum KeyCode { Escape, Space, Z }
	public enum TouchPhase { Began }

	public struct Touch {
		public TouchPhase phase;
	}

	public static class Input {
		internal static KeyCode? key;
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount => touches.Length;

		public static bool GetKeyDown(KeyCode code) {
			return key == code;
		}
	}

	public static class Debug {
		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}
}
