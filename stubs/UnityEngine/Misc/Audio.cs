// Engine stand-in: audio. Nothing is heard: a source plays for its clip's length (or on, when looping).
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
		public bool mute { get; set; }
		public bool isPlaying { get { return startedAt >= 0f && clip != null && (loop || (Time.time - startedAt) * Mathf.Abs(pitch) < clip.length); } }
		public void Play() { startedAt = Time.time; }
		public void Stop() { startedAt = -1f; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
