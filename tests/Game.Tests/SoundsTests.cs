using System.Linq;
using UnityEngine;
using Xunit;

public class SoundsTests
{
	[Fact]
	public void Sounds_PlayByNameIgnoringCase_ControlledById_SilentWithEffectsOff()
	{
		TestGame.Fresh();
		TestGame.Prefs();
		Manager manager = new GameObject("Manager").AddComponent<Manager>();
		GameObject audio = new GameObject("Audio");
		audio.SetActive(false);
		sc_AudioDictionary sounds = audio.AddComponent<sc_AudioDictionary>();
		sounds.sounds = new[] { AudioClip.Create("Word_Correct", 44100, 1, 44100, false), AudioClip.Create("wheel_spin", 44100, 1, 44100, false) };
		sounds.Global = true;
		audio.SetActive(true);
		manager.Effects = true;

		int spin = SoundsManager.PlayEffect("WHEEL_SPIN", 0, true);
		int word = SoundsManager.PlayEffect(SoundsDictionary.WORD_CORRECT);
		AudioSource[] playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
		AudioSource spinSource = playing.Single(s => s.clip.name == "wheel_spin");
		Assert.Equal(2, playing.Length);
		Assert.NotEqual(spin, word);
		Assert.Equal(0f, spinSource.pitch);
		SoundsManager.SetVolume(spin, 0.3f);
		SoundsManager.SetPitch(spin, 1.5f);
		Assert.Equal(0.3f, spinSource.volume);
		Assert.Equal(1.5f, spinSource.pitch);
		SoundsManager.Stop(spin);
		Assert.False(spinSource.isPlaying);
		Engine.RunSeconds(1.1f);
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);

		manager.Effects = false;
		Assert.Equal(-1, SoundsManager.PlayEffect("word_correct"));
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
	}
}
