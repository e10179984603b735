/*
 * Plays sound effects and music through AudioSources on one GameObject that is created on first
 * use. The on/off switches live in PlayerPrefs. Each effect name and each music channel keeps its
 * own source, so replaying an effect restarts it on its source, while different names and channels
 * overlap. Clips load from Resources under Sound/. A missing clip is logged and nothing plays, and
 * when a switch is off nothing is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public static class BMSoundHelper
{
	static GameObject			holder;
	// One source per effect name, and one per music channel ("bgm" + channel).
	static readonly Dictionary<string, AudioSource>	sources = new Dictionary<string, AudioSource>();

	public static bool			EnableSFX
	{
		// Without a stored value the default is 1, so sound is on until switched off.
		get { return PlayerPrefs.GetInt("EnableSFX", 1) != 0; }
		set { PlayerPrefs.SetInt("EnableSFX", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool			EnableBGM
	{
		get { return PlayerPrefs.GetInt("EnableBGM", 1) != 0; }
		set
		{
			PlayerPrefs.SetInt("EnableBGM", value ? 1 : 0);
			PlayerPrefs.Save();
			// Switching music off stops every source whose key starts with "bgm". Effect keys
			// start with "sfx", so they are untouched. Switching music back on restarts nothing.
			if(!value && holder != null)
				foreach(KeyValuePair<string, AudioSource> pair in sources)
					if(pair.Key.StartsWith("bgm"))
						pair.Value.Stop();
		}
	}

	static AudioSource			Source(string key)
	{
		// Once the holder object has been destroyed, its cached sources are gone as well, so the
		// map is emptied before a new holder is made.
		if(holder == null)
		{
			sources.Clear();
			holder = new GameObject("BMSoundHelper");
		}
		AudioSource source;
		if(!sources.TryGetValue(key, out source))
			sources[key] = source = holder.AddComponent<AudioSource>();
		return source;
	}

	static void					Start(AudioSource source, AudioClip clip, bool loop, float volume)
	{
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.Play();
	}

	static AudioClip			Load(string name)
	{
		AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
		if(clip == null)
			Debugger.LogError("BMSoundHelper : no sound " + name);
		return clip;
	}

	public static void			Play(string name, bool loop = false, float volume = 1f)
	{
		AudioClip clip = EnableSFX ? Load(name) : null;
		if(clip != null)
			Start(Source("sfx" + name), clip, loop, volume);
	}

	/// <summary>
	/// Plays music on a channel; without restart, the same music already playing there goes on.
	/// </summary>
	public static void			PlayBGM(string name, int channel, bool loop, bool restart)
	{
		AudioClip clip = EnableBGM ? Load(name) : null;
		if(clip == null)
			return;

		AudioSource source = Source("bgm" + channel);
		// The source keeps playing only when it is still running the same clip name and no restart
		// is asked. A stopped source or a different clip starts over at volume 1.
		if(restart || !source.isPlaying || source.clip == null || source.clip.name != clip.name)
			Start(source, clip, loop, 1f);
	}
}
