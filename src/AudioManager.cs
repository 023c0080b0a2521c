using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music on one source of its own and other sounds on the callers' sources, as the audio
/// settings allow, and pauses and resumes them together.
/// </summary>
public static class AudioManager {

	private static AudioSource music;
	private static List<AudioSource> sources = new List<AudioSource>();
	private static List<AudioSource> paused = new List<AudioSource>();

	/// <summary>
	/// A null clip, or music turned off, stops the music; the clip already playing keeps playing.
	/// </summary>
	public static void PlayMusic (AudioClip clip, bool loop) {

		if (music == null) {
			music = new GameObject("Music Player").AddComponent<AudioSource>();
		}

		Settings settings = SceneReferences.Instance.Settings;
		if (clip == null || !settings.AllAudio || !settings.Music) {
			music.Stop();
			return;
		}

		if (music.clip == clip && music.isPlaying) {
			return;
		}

		music.clip = clip;
		music.loop = loop;
		music.Play();
	}

	public static void Play (AudioSource source, AudioType type, ulong delay = 0) {

		if (!sources.Contains(source)) {
			sources.Add(source);
		}

		Settings settings = SceneReferences.Instance.Settings;
		if (settings.AllAudio && IsOn(settings, type)) {
			source.Play(delay);
		}
	}

	public static void PauseAll () {

		sources.RemoveAll(source => source == null);

		if (music != null && music.isPlaying) {
			Pause(music);
		}
		foreach (AudioSource source in sources) {
			if (source.isPlaying) {
				Pause(source);
			}
		}
	}

	public static void ResumeAll () {

		foreach (AudioSource source in paused) {
			if (source != null) {
				source.UnPause();
			}
		}
		paused.Clear();
	}

	private static void Pause (AudioSource source) {
		source.Pause();
		if (!paused.Contains(source)) {
			paused.Add(source);
		}
	}

	private static bool IsOn (Settings settings, AudioType type) {
		switch (type) {
		case AudioType.Music:
			return settings.Music;
		case AudioType.FlySound:
			return settings.FlySound;
		case AudioType.SlapSound:
			return settings.SlapSound;
		default:
			return settings.UISound;
		}
	}
}
