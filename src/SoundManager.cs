/*
 * Plays the game's audio on AudioSources under one SoundSystem object beneath GameRoot. There is a
 * looping music source, a looping noise source, and one source per effect, each placed on the
 * TimeBomb that PlaySound returns. Clips load by name from Sounds/ in Resources; a missing clip is
 * logged and nothing plays. The music source also plays the back sound, but only while
 * BackSoundEnabled is set, and mBackSoundPlaying marks when the back sound is on. Volumes come
 * from the current profile, so GameRoot.Profiles must exist before this manager is built.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager
{
	// Match-3 and the shop have no music of their own: their background sound is the game's music.
	private const string BackSoundName = "fon_hidden";

	private GameObject mRoot;
	private AudioSource mMusic;
	private AudioSource mNoise;
	private List<AudioSource> mEffects = new List<AudioSource>();
	private bool mBackSoundEnabled;
	private bool mBackSoundPlaying;

	public SoundManager()
	{
		mRoot = new GameObject("SoundSystem");
		mRoot.transform.parent = GameRoot.Instance.gameObject.transform;
		mMusic = new GameObject("Music").AddComponent<AudioSource>();
		mMusic.transform.parent = mRoot.transform;
		mMusic.loop = true;
		mNoise = new GameObject("InterNoise").AddComponent<AudioSource>();
		mNoise.transform.parent = mRoot.transform;
		mNoise.loop = true;
		UpdateVolume();
	}

	public bool BackSoundEnabled
	{
		get { return mBackSoundEnabled; }
		set
		{
			mBackSoundEnabled = value;
			// Turning it off stops the music source only while it plays the back sound, never
			// regular music.
			if (!value && mBackSoundPlaying)
				StopMusic();
		}
	}

	private AudioClip LoadClip(string name)
	{
		AudioClip clip = Resources.Load("Sounds/" + name) as AudioClip;
		if (clip == null)
			Logger.Message("Sound absent: " + name);
		return clip;
	}

	private void PlayLoop(AudioSource source, string name)
	{
		AudioClip clip = LoadClip(name);
		// The source stops even when the clip is missing, so an unknown name leaves it silent.
		source.Stop();
		if (clip == null)
			return;
		source.clip = clip;
		source.Play();
	}

	// The returned timer fires when the sound ends (at once for an unknown sound).
	public TimeBomb PlaySound(string name)
	{
		AudioClip clip = LoadClip(name);
		// A clip with the same name that is still sounding is not started again. The timer then
		// runs for the time left: a 2-second clip that is 0.5 seconds in gives 1.5.
		AudioSource playing = mEffects.Find(delegate(AudioSource s) { return s != null && s.isPlaying && s.clip.name == name; });
		TimeBomb bomb = TimeBomb.Create(mRoot, clip == null ? 0.0f : playing != null ? clip.length - playing.time : clip.length);
		if (clip != null && playing == null)
		{
			// Entries whose objects were destroyed compare equal to null and are dropped before
			// the new source is added.
			mEffects.RemoveAll(delegate(AudioSource s) { return s == null; });
			AudioSource source = bomb.gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = Mathf.Clamp01(GameRoot.Profiles.CurrentSoundVolue);
			source.Play();
			mEffects.Add(source);
		}
		return bomb;
	}

	public void PlayMusick(string name)
	{
		// Regular music takes the place of the back sound, so the flag is cleared.
		mBackSoundPlaying = false;
		PlayLoop(mMusic, name);
	}

	public void PlayInterNoise(string name)
	{
		PlayLoop(mNoise, name);
	}

	public void PlayBackSound()
	{
		if (!mBackSoundEnabled)
			return;
		PlayLoop(mMusic, BackSoundName);
		mBackSoundPlaying = true;
	}

	public void StopMusic()
	{
		mMusic.Stop();
		mBackSoundPlaying = false;
	}

	public void StopMusic(float fadeTime)
	{
		StopMusic();
	}

	public void StopAllSound()
	{
		StopMusic();
		mNoise.Stop();
		foreach (AudioSource source in mEffects)
		{
			if (source != null)
				source.Stop();
		}
		// Stopped effects are forgotten, so later UpdateVolume calls no longer reach them.
		mEffects.Clear();
	}

	public void StopAllSound(float fadeTime)
	{
		StopAllSound();
	}

	public void UpdateVolume()
	{
		float music = Mathf.Clamp01(GameRoot.Profiles.CurrentMusicVolue);
		mMusic.volume = music;
		// The noise loop follows the music volume.
		mNoise.volume = music;
		float sound = Mathf.Clamp01(GameRoot.Profiles.CurrentSoundVolue);
		foreach (AudioSource source in mEffects)
		{
			if (source != null)
				source.volume = sound;
		}
	}
}
