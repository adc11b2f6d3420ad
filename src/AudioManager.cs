/*
 * Keeps one AudioSource per sound or ambient name on child objects, created on first use and
 * reused after, plus one shared source for music. Init must run before any other call, since it
 * creates the dictionaries and the music source. Music and ambients reach their volume through
 * FadeSource coroutines on unscaled time. An ambient's target is always the product of its own
 * stored volume, the shared level from FadeAmbients and the FX volume, so ChangeSFXVolume and
 * FadeAmbients recompute that same product. Only the music fade is tracked, so a new music call
 * can stop the running one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music, 2D sounds and looping ambients through AudioSources on child objects, with clips
/// loaded by name from Resources/Sounds. Volumes come from the saved options once they are loaded.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// PlayMusic maps Menu to "music_menu" and every other value to "music_logo".
    /// </summary>
    public enum Music_Type
    {
        Menu,
        Logo
    }

    private AudioSource mMusic;
    private Dictionary<string, AudioSource> mSounds;
    private Dictionary<string, AudioSource> mAmbients;
    private Dictionary<string, float> mAmbientVolumes;
    private Coroutine mMusicFade;
    /// <summary>
    /// Shared factor set by FadeAmbients; it starts at 1, so ambients play at their full stored
    /// volume.
    /// </summary>
    private float mAmbientsLevel = 1f;
    /// <summary>
    /// A value of -1 marks that ChangeSFXVolume has not been called yet; any value of 0 or more
    /// overrides the stored option.
    /// </summary>
    private float mFXVolume = -1f;

    public void Init()
    {
        mSounds = new Dictionary<string, AudioSource>();
        mAmbients = new Dictionary<string, AudioSource>();
        mAmbientVolumes = new Dictionary<string, float>();
        // The music source is named "music", so CreateSource also tries to load Sounds/music as
        // its clip; PlayMusic replaces that clip before playing.
        mMusic = CreateSource("music");
    }

    private AudioSource CreateSource(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        AudioSource source = go.AddComponent<AudioSource>();
        // The child's name doubles as the resource path, so a name with no matching clip leaves
        // clip null.
        source.clip = Resources.Load<AudioClip>("Sounds/" + name);
        return source;
    }

    /// <summary>
    /// A volume option as 0..1; before the options are loaded, full volume.
    /// </summary>
    private float GetVolume(string option)
    {
        float volume;
        // Missing options or text that does not parse as a float give 1; for example "0.5" gives
        // 0.5, parsed with the current culture's number format.
        if (Manager.options == null || !float.TryParse(Manager.options.GetValue(option), out volume))
            return 1f;
        return volume;
    }

    /// <summary>
    /// The FX level last given to ChangeSFXVolume; the stored option until then.
    /// </summary>
    private float GetFXVolume()
    {
        return mFXVolume >= 0f ? mFXVolume : GetVolume("audio_fx_volume");
    }

    public void PlayMusic(Music_Type type, float fadeTime = 1f, bool loop = true)
    {
        string clipName = type == Music_Type.Menu ? "music_menu" : "music_logo";
        if (mMusicFade != null)
            StopCoroutine(mMusicFade);

        mMusic.clip = Resources.Load<AudioClip>("Sounds/" + clipName);
        mMusic.loop = loop;
        // Starting at 0 makes the fade rise from silence, because FadeSource takes the source's
        // volume at its start.
        mMusic.volume = 0f;
        mMusic.Play();
        mMusicFade = StartCoroutine(FadeSource(mMusic, GetVolume("audio_music_volume"), fadeTime, false));
    }

    public void StopMusic(float fadeTime)
    {
        if (mMusicFade != null)
            StopCoroutine(mMusicFade);
        // With stopAtEnd the source stops once it reaches 0; a later PlayMusic stops this fade
        // first, so the new track is not stopped by it.
        mMusicFade = StartCoroutine(FadeSource(mMusic, 0f, fadeTime, true));
    }

    public void PlaySound2D(string name, float pitch = 1f, bool loop = false, bool ignoreListenerPause = false)
    {
        AudioSource source;
        if (!mSounds.TryGetValue(name, out source))
        {
            source = CreateSource(name);
            mSounds[name] = source;
        }

        source.pitch = pitch;
        source.loop = loop;
        source.ignoreListenerPause = ignoreListenerPause;
        // Sounds take the FX volume at once, with no fade.
        source.volume = GetFXVolume();
        source.Play();
    }

    public void StopSound(string name, float fadeTime)
    {
        AudioSource source;
        // Unknown names and sounds that are not playing are ignored.
        if (mSounds.TryGetValue(name, out source) && source.isPlaying)
            StartCoroutine(FadeSource(source, 0f, fadeTime, true));
    }

    public void PlayAmbient(string name, float volume = 1f, float fadeTime = 1f)
    {
        AudioSource source;
        if (!mAmbients.TryGetValue(name, out source))
        {
            source = CreateSource(name);
            mAmbients[name] = source;
        }

        // The ambient's own volume is kept so later FX or level changes can rescale it.
        mAmbientVolumes[name] = volume;
        source.loop = true;
        // An ambient that is already playing is not restarted; it fades from its current volume to
        // the new target.
        if (!source.isPlaying)
        {
            source.volume = 0f;
            source.Play();
        }
        // For example volume 0.8, level 0.5 and FX 0.5 fade the ambient to 0.2.
        StartCoroutine(FadeSource(source, volume * mAmbientsLevel * GetFXVolume(), fadeTime, false));
    }

    public void StopAmbient(string name)
    {
        AudioSource source;
        if (mAmbients.TryGetValue(name, out source))
            source.Stop();
    }

    public void StopAmbients()
    {
        foreach (AudioSource source in mAmbients.Values)
            source.Stop();
    }

    /// <summary>
    /// Brings every playing ambient to targetVolume of its own volume, on unscaled time, since it
    /// runs while the game is paused.
    /// </summary>
    public void FadeAmbients(bool down, float time, float targetVolume)
    {
        mAmbientsLevel = targetVolume;
        foreach (KeyValuePair<string, AudioSource> ambient in mAmbients)
        {
            // Stopped ambients keep their old volume and get the new level on their next
            // PlayAmbient.
            if (ambient.Value.isPlaying)
                StartCoroutine(FadeSource(ambient.Value, mAmbientVolumes[ambient.Key] * mAmbientsLevel * GetFXVolume(), time, false));
        }
    }

    IEnumerator FadeSource(AudioSource source, float target, float time, bool stopAtEnd)
    {
        float start = source.volume;
        float t = 0f;
        while (t < 1f)
        {
            // A time of 0 or less jumps t to 1, so the target is set in the first step; with time
            // 2 at 60 frames per second the fade takes about 120 frames. t may pass 1, but
            // Mathf.Lerp clamps it, so the last volume is exactly the target.
            t = time > 0f ? t + Time.unscaledDeltaTime / time : 1f;
            source.volume = Mathf.Lerp(start, target, t);
            // The first step runs inside StartCoroutine, then one step per frame.
            yield return null;
        }

        if (stopAtEnd)
            source.Stop();
    }

    public void ChangeSFXVolume(float volume)
    {
        mFXVolume = volume;
        foreach (AudioSource source in mSounds.Values)
            source.volume = volume;
        foreach (KeyValuePair<string, AudioSource> ambient in mAmbients)
            ambient.Value.volume = mAmbientVolumes[ambient.Key] * mAmbientsLevel * volume;
    }

    public void ChangeMusicVolume(float volume)
    {
        // Stopping the fade keeps it from overriding the new volume; a fade-out stopped here also
        // never calls Stop on the source. The volume is not stored, so the next PlayMusic reads
        // the option again.
        if (mMusicFade != null)
            StopCoroutine(mMusicFade);
        mMusic.volume = volume;
    }
}
