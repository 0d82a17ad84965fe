/*
 * Silences this object's own audio sources and the shared AudioManager music in one call.
 */
using UnityEngine;

public class MusicStopper : MonoBehaviour
{
    public void StopMusic()
    {
        foreach (var src in GetComponents<AudioSource>())
            src.Stop();
        AudioManager.Instance?.StopMusic();
    }
}
