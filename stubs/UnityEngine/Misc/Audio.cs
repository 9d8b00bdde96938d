// Engine stand-in: audio. Nothing is heard: a source plays for its clip's length (or on, when looping). Play and Stop
// log what is heard ("audio: plays NAME", "audio: stops NAME"), nothing while the source is at volume 0.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)lengthSamples / frequency }; }
	}

	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return startedAt >= 0f && clip != null && (loop || (Time.time - startedAt) * Mathf.Abs(pitch) < clip.length); } }
		public void Play() { startedAt = Time.time; Heard("plays"); }
		public void Stop() { if (isPlaying) Heard("stops"); startedAt = -1f; }
		void Heard(string what) { if (clip != null && volume > 0f) Debug.Log("audio: " + what + " " + clip.name); }
	}
}
