/*
 * Instance builds the single object lazily on first use: a GameObject kept across scene loads that
 * carries the manager and two AudioSources, the first of them looping for music. onLaunch copies
 * the saved switches onto the mute flags of both sources, and setting isMusicOn or isSoundOn saves
 * the switch and mutes or unmutes at once. Effects go through PlayOneShot, so several clips may
 * overlap, and playEffectOnce adds a time guard per clip.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays the effects and the background music through two AudioSources that live across scenes;
// music and sound switches are saved settings.
public class SoundManager : MonoBehaviour
{
    private const string STORAGE_MUSIC = "sound.music";
    private const string STORAGE_SOUND = "sound.effects";

    private static SoundManager _instance;

    private AudioSource _music;
    private AudioSource _effects;
    private readonly Dictionary<AudioClip, long> _lastPlayed = new Dictionary<AudioClip, long>();

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var obj = new GameObject("SoundManager");
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<SoundManager>();
                _instance._music = obj.AddComponent<AudioSource>();
                _instance._music.loop = true;
                _instance._effects = obj.AddComponent<AudioSource>();
            }
            return _instance;
        }
    }

    public void onLaunch()
    {
        _music.mute = !isMusicOn;
        _effects.mute = !isSoundOn;
    }

    public static bool isMusicOn
    {
        // With nothing saved the default 1 is read, so music and sound both count as on.
        get { return KeyValue.readInt(STORAGE_MUSIC, 1) != 0; }
        set
        {
            KeyValue.writeBool(STORAGE_MUSIC, value);
            Instance._music.mute = !value;
        }
    }

    public static bool isSoundOn
    {
        get { return KeyValue.readInt(STORAGE_SOUND, 1) != 0; }
        set
        {
            KeyValue.writeBool(STORAGE_SOUND, value);
            Instance._effects.mute = !value;
        }
    }

    public static void playEffect(AudioClip clip)
    {
        // Besides the mute flag, the saved switch is checked here, so no clip is started while
        // sound is off.
        if (clip == null || !isSoundOn) return;
        Instance._effects.PlayOneShot(clip);
    }

    // The same clip is not played again until msGuard milliseconds have passed.
    public static void playEffectOnce(AudioClip clip, int msGuard)
    {
        if (clip == null) return;
        long now = TimeUtilsMS.Now;
        long last;
        // Example with msGuard 300: a clip played at 1000 is skipped at 1200 (200 < 300) and plays
        // at 1300, which becomes the new stamp. The stamp is written before playEffect, so the
        // guard starts even when sound is off.
        if (Instance._lastPlayed.TryGetValue(clip, out last) && now - last < msGuard) return;
        Instance._lastPlayed[clip] = now;
        playEffect(clip);
    }

    public static void playBackgroundMusic(AudioClip clip)
    {
        var music = Instance._music;
        // The clip that is already playing is not restarted; the same clip, paused or stopped,
        // falls through and is played again.
        if (music.clip == clip && music.isPlaying) return;
        music.clip = clip;
        // A null clip is stored, but Play is not called.
        if (clip != null) music.Play();
    }

    public static void pauseBackgroundMusic()
    {
        Instance._music.Pause();
    }
}
