/*
 * Moves on to another scene when a timeline stops, optionally deleting the save first, and can
 * stop the music once playback passes a set time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class TimelineSceneLoader : MonoBehaviour
{
    public PlayableDirector director;
    public string sceneName = "House";
    public bool deleteSaveOnLoad;

    [Header("Music")]
    [Tooltip("Stop music at this time (seconds). -1 = don't stop")]
    public float stopMusicAtTime = -1f;

    private bool _musicStopped;

    private void OnEnable()
    {
        director.stopped += OnTimelineStopped;
    }

    private void OnDisable()
    {
        director.stopped -= OnTimelineStopped;
    }

    private void Update()
    {
        // A negative time disables the check, and _musicStopped makes StopMusic run at most once
        // for this component.
        if (stopMusicAtTime < 0f || _musicStopped) return;
        if (director.time >= stopMusicAtTime)
        {
            AudioManager.Instance?.StopMusic();
            _musicStopped = true;
        }
    }

    private void OnTimelineStopped(PlayableDirector d)
    {
        // Re-enable the player before loading the next scene
        var player = Object.FindObjectOfType<ClickToMove>(true);
        // Passing true to FindObjectOfType includes inactive objects, so a player disabled for the
        // cutscene is still found and reactivated.
        if (player != null) player.gameObject.SetActive(true);

        if (deleteSaveOnLoad) SaveSystem.Instance?.DeleteSave();
        // The save is deleted before the load starts; an empty sceneName skips loading.
        if (!string.IsNullOrEmpty(sceneName)) SceneManager.LoadScene(sceneName);
    }
}
