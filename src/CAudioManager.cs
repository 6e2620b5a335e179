/*
 * Keeps one persistent set of named sounds, each with its own AudioSource, and plays, stops and
 * fades them by name for the other scripts. Awake makes the first instance the shared one and
 * builds the sources, so name lookups need it to have run. Each fade is a coroutine that sets the
 * volume once per frame through the passed interpolation function, with a parameter running from 0
 * to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class CAudioManager : MonoBehaviour
{
    public static CAudioManager instance;
    public AudioMixerGroup mixerGroup;
    public Sound[] sounds;

    void Awake() 
    {
        // A second manager, for example one in a later scene, destroys its own object, so the
        // first instance and its sources stay shared.
        if(instance != null)
        {
            Destroy(this.gameObject);
        }

        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        // Each Sound gets its own AudioSource on this object, so sounds can play and fade
        // independently.
        foreach(Sound s in sounds)
        {
            s.source = this.gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.loop = s.loop;
          
        }
    }

    public void Stop(string sound)
    {
        Sound s = Array.Find(sounds, item => item.name == sound);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }
        s.source.outputAudioMixerGroup = s.mixerGroup;

        s.source.Stop();
    }

    public void Play(string sound, bool startMuted = false, bool playOneShot = false)
    {
        Sound s = FindSoundByName(sound);

        s.source.outputAudioMixerGroup = s.mixerGroup;

        // A muted start leaves the sound running at volume 0, so a later volume-only fade can
        // raise it without restarting it.
        if (startMuted)
        {
            s.source.volume = 0;
        }
        else
        {
            s.source.volume = s.volume;
        }

        if(playOneShot)
        {
            s.source.PlayOneShot(s.clip);
        }
        else
        {
            s.source.Play();
        }
    }

    public IEnumerator FadeOut(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        Sound s = FindSoundByName(sound);

        float startVolume = s.source.volume;

        // The frame count is estimated from the current frame's deltaTime. For example, 2 s at
        // 0.02 s per frame gives 100, and the loop then runs 101 times with the parameter going 0,
        // 0.01, and so on up to 1.
        float frameCount = fadingTime / Time.deltaTime;
        float framesPassed = 0;
        while (framesPassed <= frameCount)
        {
            float parameter = framesPassed++ / frameCount;
            s.source.volume = Interpolate(startVolume, 0, parameter);

            yield return null;
        }

        // Unlike FadeOutSoundRoutine, this fade ends by pausing the source instead of leaving it
        // playing silently.
        s.source.outputAudioMixerGroup = s.mixerGroup;
        s.source.volume = 0;
        s.source.Pause();
    }

    private Sound FindSoundByName(string name)
    {
        Sound s = Array.Find(sounds, item => item.name == name);
        return s;
    }

    public IEnumerator FadeInRoutine(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        Sound s = FindSoundByName(sound);

        s.source.outputAudioMixerGroup = s.mixerGroup;
        s.source.Play();

        // The volume is zeroed in the same frame as Play, so the sound does not briefly play at
        // its old volume.
        s.source.volume = 0;
        float resultVolume = s.volume;

        float frameCount = fadingTime / Time.deltaTime;
        float framesPassed = 0;

        while (framesPassed <= frameCount)
        {
            float parameter = framesPassed++ / frameCount;
            s.source.volume = Interpolate(0, resultVolume, parameter);
            yield return null;
        }

        s.source.volume = resultVolume;
    }

    public void FadeIn(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        StartCoroutine(FadeInRoutine(sound, fadingTime, Interpolate));
    }

    public void FadeInSound(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        StartCoroutine(FadeSoundInRoutine(sound, fadingTime, Interpolate));
    }
    public void FadeOutSound(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        StartCoroutine(FadeOutSoundRoutine(sound, fadingTime, Interpolate));
    }

    /// <summary>
    /// This only ramps the volume and never starts playback, so it is heard only on a source that
    /// is already playing, such as one started muted or faded out by FadeOutSoundRoutine.
    /// </summary>
    public IEnumerator FadeSoundInRoutine(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        Sound s = FindSoundByName(sound);

        float resultVolume = s.volume;

        float frameCount = fadingTime / Time.deltaTime;
        float framesPassed = 0;

        while (framesPassed <= frameCount)
        {
            float parameter = framesPassed++ / frameCount;
            s.source.volume = Interpolate(0, resultVolume, parameter);
            yield return null;
        }

        s.source.volume = resultVolume;
    }
    public IEnumerator FadeOutSoundRoutine(string sound, float fadingTime, Func<float, float, float, float> Interpolate)
    {
        Sound s = Array.Find(sounds, item => item.name == sound);
        // A missing name logs a warning and ends the coroutine without touching any source.
        if (s == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            yield break;

        }

        float startVolume = s.source.volume;
        float frameCount = fadingTime / Time.deltaTime;
        float framesPassed = 0;

        while (framesPassed <= frameCount)
        {
            float parameter = framesPassed++ / frameCount;
            s.source.volume = Interpolate(startVolume, 0, parameter);

            yield return null;
        }
        // The source stays playing at volume 0, which lets FadeSoundInRoutine bring it back later.
        s.source.volume = 0;

    }
}
