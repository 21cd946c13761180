// Stands in for the Unity engine: AudioClip and AudioSource (nothing sounds; a source is playing for its clip's length, on the unscaled clock).
namespace UnityEngine {
	public sealed class AudioClip : Object {
		public float length = 1;
	}

	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float volume = 1, pitch = 1;
		bool playing, paused;
		float endTime, pausedLeft;

		public bool isPlaying => playing && !paused && (loop || Time.unscaledTime < endTime);

		public void Play() => PlayDelayed(0);

		public void PlayDelayed(float delay) {
			playing = clip != null;
			paused = false;
			endTime = Time.unscaledTime + delay + (clip != null ? clip.length : 0);
		}

		public void Stop() => playing = paused = false;

		public void Pause() {
			if (!isPlaying) return;
			paused = true;
			pausedLeft = endTime - Time.unscaledTime;
		}

		public void UnPause() {
			if (!paused) return;
			paused = false;
			endTime = Time.unscaledTime + pausedLeft;
		}
	}
}
