// Stand-in for Sound Manager Pro: SoundManager (no audio device: nothing plays; mute flags and volume are kept).
using UnityEngine;

public class SoundManager
{
    private static bool _musicMuted;
    private static bool _sfxMuted;
    private static bool _muted;
    private static float _musicVolume = 1f;

    public static readonly SoundManager Instance = new SoundManager();

    public bool ignoreLevelLoad;

    /// <summary>No clips are loaded: gives null.</summary>
    public static AudioClip LoadFromGroup(string groupName)
    {
        return null;
    }

    /// <summary>Plays nothing; gives null (no audio source).</summary>
    public static AudioSource PlaySFX(AudioClip clip)
    {
        return null;
    }

    public static void Play(AudioClip clip, bool loop)
    {
    }

    public static void SetVolumeMusic(float volume)
    {
        _musicVolume = volume;
    }

    /// <summary>Toggles the music mute and gives the new muted state.</summary>
    public static bool MuteMusic()
    {
        _musicMuted = !_musicMuted;
        return _musicMuted;
    }

    /// <summary>Toggles the sound-effect mute and gives the new muted state.</summary>
    public static bool MuteSFX()
    {
        _sfxMuted = !_sfxMuted;
        return _sfxMuted;
    }

    /// <summary>Toggles the master mute and gives the new muted state.</summary>
    public static bool Mute()
    {
        _muted = !_muted;
        return _muted;
    }

    public static bool IsMusicMuted()
    {
        return _musicMuted;
    }

    public static bool IsSFXMuted()
    {
        return _sfxMuted;
    }
}
