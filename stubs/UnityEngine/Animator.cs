// Stands in for the Unity engine: Animator. A state plays for its clip's length (1 s unless the prefab's `lengths`
// gives one); the prefab's `events` name the message (an animation event) sent when a state's or trigger's clip ends.
using System.Collections.Generic;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		internal string name;
		public float normalizedTime { get; internal set; }
	}

	public sealed class Animator : Behaviour {
		static readonly List<Animator> live = new List<Animator>();

		[SerializeField] Dictionary<string, string> events = new Dictionary<string, string>();
		[SerializeField] Dictionary<string, float> lengths = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();
		AnimatorStateInfo state;
		bool ended;

		public Animator() { live.Add(this); }

		public void Play(string stateName) {
			state = new AnimatorStateInfo { name = stateName };
			ended = false;
		}

		/// <summary>A trigger the prefab names in `events` or `lengths` plays a clip of that name; any other is only remembered.</summary>
		public void SetTrigger(string name) {
			triggers.Add(name);
			if (events?.ContainsKey(name) == true || lengths?.ContainsKey(name) == true) Play(name);
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

		internal static void TickAll(float deltaTime) {
			live.RemoveAll(a => a == null);
			foreach (Animator a in live.ToArray()) {
				if (a != null && a.enabled && a.gameObject.activeInHierarchy && a.state.name != null) a.Tick(deltaTime);
			}
		}

		void Tick(float deltaTime) {
			float length = lengths != null && lengths.TryGetValue(state.name, out float l) && l > 0 ? l : 1;
			state.normalizedTime += deltaTime / length;
			if (ended || state.normalizedTime < 1) return;
			ended = true;
			if (events != null && events.TryGetValue(state.name, out string message)) gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
