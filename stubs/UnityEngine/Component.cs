// Stands in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name ?? ""; set { if (go != null) go.name = value; } }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

		public T[] GetComponents<T>() => go.GetComponents<T>();

		/// <summary>This object's component of the type, else the nearest parent's.</summary>
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				if (t.gameObject.GetComponent<T>() is T found) return found;
			}
			return default;
		}
	}

	public class Behaviour : Component {
		internal bool enabledField = true;

		/// <summary>On a script, OnEnable or OnDisable follow when this changes while its object is active.</summary>
		public bool enabled {
			get => enabledField;
			set {
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour mb) Engine.Refresh(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>awoken: Awake was called; live: OnEnable was called and OnDisable not since; started: Start was called.</summary>
		internal bool awoken, live, started;

		/// <summary>Runs the routine up to its first yield now, then on as the engine loop finds its yield done.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.routine == routine) c.done = true;
		}

		/// <summary>Calls the method of that name (any visibility) after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.now + time, 0));

		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.now + time, repeatRate));
	}

	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal object wait;
		internal double until;
		internal int stepFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}
	}

	/// <summary>Waits in scaled time.</summary>
	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class AsyncOperation {
		internal bool done;
	}

	/// <summary>Any other yielded object the coroutine runner waits on (WWW is one).</summary>
	internal interface IEngineWait {
		bool keepWaiting { get; }
	}
}
