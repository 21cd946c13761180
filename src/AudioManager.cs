using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays music or one-shot sound effects that are global to the game.
/// </summary>
public class AudioManager : SingletonBehaviour<AudioManager>
{
    /// <summary>
    /// Public so a starting value can be set in the inspector, but Start overwrites it with the
    /// saved PlayerPrefs value.
    /// </summary>
    public float masterVolume = 1.0f;

    private AudioSource musicSource;
    private float sfxVolume = 1.0f;
    private float musicVolume = 1.0f;

    private List<AudioSource> genericSources;
    //cached audio sources used for tracking individual sound clips
    private List<AudioSource> standAloneSources;
    /// <summary>
    /// Volume requested per source before scaling; the volume a source actually plays at is base *
    /// category volume * master, e.g. 0.5 * 0.8 * 0.5 = 0.2.
    /// </summary>
    private Dictionary<AudioSource, float> baseVolumes = new Dictionary<AudioSource, float>();
    /// <summary>
    /// Number of generic sources made in Start; GetAudioSource adds more when all are busy, so the
    /// pool only grows.
    /// </summary>
    public int defaultSfxSourceCount;	
	
    /// <summary>
    /// Clips already started this frame, cleared in LateUpdate; used to drop duplicate plays of one
    /// clip in the same frame.
    /// </summary>
    private List<AudioClip> clipsStartedThisFrame;
    public bool isVerbose;

    public float MasterVolume
    {
        get
        {
            return masterVolume;
        }

        set
        {
            // Clamped to 0..1 before saving, so stored values stay in range; master scales both
            // sound effects and music, so both are refreshed.
            masterVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("masterVolume", masterVolume);
            UpdateSfxVolumes();
            UpdateMusicVolume();
        }
    }

    public float SfxVolume
    {
        get
        {
            return sfxVolume;
        }

        set
        {
            sfxVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
            UpdateSfxVolumes();
        }
    }

    public float MusicVolume
    {
        get
        {
            return musicVolume;
        }

        set
        {
            musicVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("musicVolume", musicVolume);
            UpdateMusicVolume();
        }
    }

    void Start () 
	{
        // Defaults of 1 apply on first run, when nothing has been saved yet.
        masterVolume = PlayerPrefs.GetFloat("masterVolume", 1.0f);
        sfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1.0f);
        musicVolume = PlayerPrefs.GetFloat("musicVolume", 1.0f);

        //inits the music source
	    musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
        // Every source gets an entry in baseVolumes when it is created, because the volume updates
        // index the dictionary directly and would throw on a missing key.
        baseVolumes.Add(musicSource, 1.0f);

		//inits the source list 
		standAloneSources = new List<AudioSource>();

		genericSources = new List<AudioSource> ();
        for (var i = 0; i < defaultSfxSourceCount; i++)
        {
			var newSource = gameObject.AddComponent<AudioSource>();
			newSource.playOnAwake = false;
			genericSources.Add (newSource);
            baseVolumes.Add(newSource, 1.0f);
        }

		// Created last, so PlaySound called before Start runs would fail on the still-null lists.
		clipsStartedThisFrame = new List<AudioClip> ();
	}

	public void PlayMusic(AudioClip audioClip, float volume = 1.0f, bool loop = true)
	{
        //assigns the track from the option provided by the caller
		musicSource.clip = audioClip;
        // Stored so that later master or music volume changes can rescale this track without
        // losing the requested level.
        baseVolumes[musicSource] = volume;
        musicSource.volume = baseVolumes[musicSource] * MusicVolume * masterVolume;
        musicSource.loop = loop;
		musicSource.Play();
	}

	/// <summary>
	/// Allows setting the a volume of an AudioSource created via <see cref="GetManagedAudioSource"/>.
	/// </summary>
	/// <param name="audioSource">An AudioSource created via <see cref="GetManagedAudioSource"/></param>
	/// <param name="volume">Desired volume</param>
	public void SetManagedAudioSourceVolume(AudioSource audioSource, float volume)
	{
		// Only standalone sources are accepted here; the generic pool and the music source are
		// rejected with an error.
		if (standAloneSources.Contains (audioSource)) {
            baseVolumes[audioSource] = volume;
            audioSource.volume = baseVolumes[audioSource] * SfxVolume * masterVolume;
        } else {
			Debug.LogError ("AudioSource " + audioSource + " is not managed by AudioManager!");
		} 
	}

	public void PlaySound (AudioClip audioClip, float volume = 1.0f, float pitch = 1.0f, float delay = 0.0f, bool loop = false, bool limitOnePerFrame = true)
	{
		// Checked again in PlaySoundWithSource, but testing here first avoids taking a free source
		// for a sound that would be dropped.
		if (limitOnePerFrame && clipsStartedThisFrame.Contains (audioClip)) {
			return;
		}

	    if (isVerbose)
	    {
	        Debug.Log("PlaySound( " + audioClip + ")");
	    }

		PlaySoundWithSource (GetAudioSource (), audioClip, volume, pitch, delay, loop, limitOnePerFrame);
	}

	/// <summary>
	/// Plays a sound with the desired clip on an AudioSource previously created using <see cref="GetManagedAudioSource"/>.
	/// </summary>
	/// <param name="audioSource">An AudioSource created via <see cref="GetManagedAudioSource"/></param>
	/// <param name="audioClip">Clip to play.</param>
	public void PlaySoundWithSource (AudioSource audioSource, AudioClip audioClip, float volume = 1.0f, float pitch = 1.0f, float delay = 0.0f, bool loop = false, bool limitOnePerFrame = true)
    {
		if (limitOnePerFrame && clipsStartedThisFrame.Contains (audioClip)) {
			return;
		}

        // Indexing the dictionary this way adds an entry for a source it did not know, so outside
        // sources become entries that UpdateSfxVolumes never visits.
        baseVolumes[audioSource] = volume;
        audioSource.clip = audioClip;
		audioSource.pitch = pitch;
        audioSource.volume = baseVolumes[audioSource] * SfxVolume * masterVolume;
        audioSource.loop = loop;
        audioSource.playOnAwake = false;
		audioSource.PlayDelayed(delay);

		// Recorded even when the limit was off for this call, so a later limited play of the same
		// clip in this frame is still skipped.
		clipsStartedThisFrame.Add (audioClip);
	}

	/// <summary>
	/// Instantiates a new AudioSource managed by AudioManager.
	/// </summary>
	/// <returns>The new source.</returns>
	public AudioSource GetManagedAudioSource () 
	{
		var newSource = gameObject.AddComponent<AudioSource>();
		standAloneSources.Add (newSource);
        baseVolumes.Add(newSource, 1.0f);
        return newSource;
	}

	/// <summary>
	/// Removes an AudioSource created via <see cref="GetManagedAudioSource"/> from AudioManager management.
	/// </summary>
	/// <param name="audioSource">An AudioSource created via <see cref="GetManagedAudioSource"/></param>
	public void RemoveManagedAudioSource(AudioSource audioSource)
	{
		if (standAloneSources.Contains (audioSource)) {
			standAloneSources.Remove (audioSource);
            baseVolumes.Remove(audioSource);
			Destroy (audioSource);
		} else {
			Debug.LogError ("AudioSource " + audioSource + " is not managed by AudioManager!");
		} 
	}

	/// <summary>
	/// Runs after every Update, so plays made anywhere in this frame are limited together before
	/// the list resets.
	/// </summary>
	private void LateUpdate ()
	{
		clipsStartedThisFrame.Clear ();
	}

	public void StopMusic ()
	{
		musicSource.Stop ();
	}

	public void StopAllSounds ()
	{
		// Only the generic pool is stopped; music and standalone sources keep playing.
		foreach (AudioSource audioSource in genericSources) 
		{
            if (audioSource.isPlaying)
                audioSource.Stop();
		}
	}

	/// <summary>
	/// Gets the first unoccupied AudioSource, instantiating a new AudioSource if there are no source currently available.
	/// </summary>
	/// <returns>The available source.</returns>
	private AudioSource GetAudioSource()
	{
        foreach (AudioSource source in genericSources)
        {
			// A source scheduled with PlayDelayed already reports isPlaying, so it is not handed
			// out twice.
			if (!source.isPlaying)
			{
				return source;
			} else {
				continue;
			}
        }

        // The new source has no playOnAwake setting here; PlaySoundWithSource turns it off before
        // playing.
        var newSource = gameObject.AddComponent<AudioSource>();
        genericSources.Add(newSource);
        baseVolumes.Add(newSource, 1.0f);

        if (isVerbose)
        {
            Debug.Log("No unoccupied AudioSources found. Adding a new one:" + newSource);
        }

        return newSource;
    }

    private void UpdateSfxVolumes()
    {
        foreach (AudioSource audioSource in genericSources)
        {
            audioSource.volume = baseVolumes[audioSource] * SfxVolume * masterVolume;
        }
        foreach (AudioSource audioSource in standAloneSources)
        {
            audioSource.volume = baseVolumes[audioSource] * SfxVolume * masterVolume;
        }
    }

    private void UpdateMusicVolume()
    {
        musicSource.volume = baseVolumes[musicSource] * MusicVolume * masterVolume;
    }
}
