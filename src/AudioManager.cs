/*
 * Plays the game's music and sound effects from one object that survives scene loads, and any
 * later copy destroys itself in Awake. Awake adds three AudioSources to this object: a looping
 * music source and two effect sources. Each is routed to the first mixer group matching "Music" or
 * "SFX". On each scene load, the kept instance checks silentScenes first and then sceneMusic, and
 * starts the matching clip after its delay through PlayMusic. Other scripts reach the effects
 * through Instance and the public clip fields.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// One row of the scene-to-music table: when a scene named sceneName loads, clip plays at volume
/// after delay seconds, and a delay of zero or less plays it at once.
/// </summary>
[System.Serializable]
public class SceneMusic
{
    public string sceneName;
    public AudioClip clip;
    public float volume = 1f;
    public float delay;
}

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake, and every later copy destroys itself, so callers use
    /// Instance?. wherever none may exist yet.
    /// </summary>
    public static AudioManager Instance;
     
    public AudioMixer audioMixer;

    public List<SceneMusic> sceneMusic = new List<SceneMusic>();

    [Header("SFX — UI")]
    public AudioClip uiClick;

    [Header("SFX — Transport")]
    public AudioClip travelWalk;
    public AudioClip travelBike;
    public AudioClip travelBus;
    public AudioClip travelTaxi;

    [Header("SFX — Bed")]
    public AudioClip bedOpen;
    public AudioClip bedSleep;

    [Header("SFX — Work")]
    public AudioClip workOpen;
    public AudioClip workConfirm;

    [Header("SFX — Computer")]
    public AudioClip computerOpen;
    public AudioClip computerEntertain;
    public AudioClip computerStudy;

    [Header("SFX — Food Shop")]
    public AudioClip shopOpen;
    public AudioClip shopBuy;

    [Header("SFX — Upgrade Shop")]
    public AudioClip upgradeShopOpen;
    public AudioClip upgradeShopBuy;

    [Header("SFX — Fridge")]
    public AudioClip fridgeOpen;
    public AudioClip fridgeEat;

    [Header("SFX — Map")]
    public AudioClip mapOpen;
    public AudioClip mapTravel;
    public AudioClip travelPanelOpen;

    [Header("SFX — Perks")]
    public AudioClip perkOpen;
    public AudioClip perkUnlock;

    [Header("SFX — Random Event")]
    public AudioClip randomEventOpen;

    // Scenes where music should stop
    [Tooltip("Music stops when these scenes load")]
    public List<string> silentScenes = new List<string>();

    private AudioSource _music;
    private AudioSource _sfx;
    /// <summary>
    /// Kept apart from _sfx so a capped clip can be stopped without cutting off one-shots still
    /// sounding on _sfx.
    /// </summary>
    private AudioSource _sfxCapped;
    /// <summary>
    /// Handle of the pending delayed music start, kept so the next scene load can cancel it.
    /// </summary>
    private Coroutine _musicDelay;
    /// <summary>
    /// Handle of the timer that will stop _sfxCapped, kept so a newer capped clip can cancel it.
    /// </summary>
    private Coroutine _capTimer;

    void Awake()
    {
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); return; }

        // Only the kept instance reaches this point, so a destroyed copy never builds any sources.
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        _music.playOnAwake = false;
        SetGroup(_music, "Music");

        _sfx = gameObject.AddComponent<AudioSource>();
        _sfx.playOnAwake = false;
        SetGroup(_sfx, "SFX");

        _sfxCapped = gameObject.AddComponent<AudioSource>();
        _sfxCapped.playOnAwake = false;
        SetGroup(_sfxCapped, "SFX");
    }

    void SetGroup(AudioSource src, string group)
    {
        // With no mixer assigned, or no group matching the name, the source keeps its default
        // output.
        if (audioMixer == null) return;
        var groups = audioMixer.FindMatchingGroups(group);
        if (groups.Length > 0) src.outputAudioMixerGroup = groups[0];
    }

    // Only the kept instance listens; a copy destroyed in Awake has no music source.
    void OnEnable() { if (Instance == this) UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded; }
    void OnDisable() => UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Music still waiting on the last scene's delay does not start in this one.
        if (_musicDelay != null) StopCoroutine(_musicDelay);
        if (silentScenes.Contains(scene.name))
        {
            _music.Stop();
            return;
        }
        // Find returns the first entry whose name matches, or null, and with no entry whatever
        // music was playing carries on unchanged.
        var entry = sceneMusic.Find(e => e.sceneName == scene.name);
        if (entry != null) _musicDelay = StartCoroutine(PlayMusicDelayed(entry));
    }

    System.Collections.IEnumerator PlayMusicDelayed(SceneMusic entry)
    {
        if (entry.delay > 0f)
            yield return new WaitForSeconds(entry.delay);
        PlayMusic(entry.clip, entry.volume);
    }

    public void PlayMusic(AudioClip clip, float volume = 1f)
    {
        // A scene that asks for the clip already playing leaves it running instead of restarting
        // it from the beginning.
        if (_music.clip == clip && _music.isPlaying) return;
        Debug.Log("[AudioManager] PlayMusic: " + clip?.name, this);
        _music.clip = clip;
        _music.volume = volume;
        // A null clip stops the music, so PlayMusic(null) also works as a stop.
        if (clip != null) _music.Play(); else _music.Stop();
    }

    public void PlaySFX(AudioClip clip, float volume = 1f)
    {
        // PlayOneShot lets several effects overlap on one source, and volume scales the source's
        // own volume, which SetSFXVolume sets.
        if (clip != null) _sfx.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Plays one clip at a time for at most maxDuration seconds. For example, a 5-second clip with
    /// the default of 2 is cut at 2 seconds, while a 1-second clip ends on its own first.
    /// </summary>
    public void PlaySFXCapped(AudioClip clip, float maxDuration = 2f, float volume = 1f)
    {
        if (clip == null) return;
        // A new capped clip cuts off the previous one, and the previous clip's timer with it.
        if (_capTimer != null) StopCoroutine(_capTimer);
        _sfxCapped.Stop();
        _sfxCapped.clip = clip;
        _sfxCapped.volume = volume;
        _sfxCapped.Play();
        _capTimer = StartCoroutine(StopAfter(_sfxCapped, maxDuration));
    }

    System.Collections.IEnumerator StopAfter(AudioSource src, float delay)
    {
        yield return new WaitForSeconds(delay);
        src.Stop();
    }

    public void StopMusic()
    {
        Debug.Log($"[AudioManager] StopMusic. clip={_music.clip?.name} isPlaying={_music.isPlaying}");
        _music.Stop();
    }
    public void SetMusicVolume(float volume) => _music.volume = volume;
    /// <summary>
    /// Only _sfx is changed, and _sfxCapped keeps the volume given with each PlaySFXCapped call.
    /// </summary>
    public void SetSFXVolume(float volume) => _sfx.volume = volume;

    public void PlayUIClick() => PlaySFX(uiClick);

    public static void AddClickSound(UnityEngine.UI.Button btn)
    {
        if (btn == null) return;
        // Instance is read when the button is clicked, so buttons wired before the manager exists
        // still click once it does, and stay silent if it never does.
        btn.onClick.AddListener(() => Instance?.PlayUIClick());
    }
}
