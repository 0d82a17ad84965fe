/*
 * Starts an assigned AudioSource at Start, optionally after a delay, and can stop it after a set
 * play time or whenever another script asks.
 */
using UnityEngine;
using System.Collections;

public class DelayedMusic : MonoBehaviour
{
    public AudioSource audioSource;
    public float startDelay = 0f;
    public float stopAfter = 0f; // 0 = don't stop

    void Start()
    {
        if (audioSource == null) return;
        
        if (startDelay > 0)
            audioSource.PlayDelayed(startDelay);
        else
            audioSource.Play();

        if (stopAfter > 0)
            StartCoroutine(StopAfterDelay(startDelay + stopAfter));
    }

    IEnumerator StopAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        audioSource.Stop();
    }

    public void PlayNow() => audioSource?.Play();
    public void StopNow() => audioSource?.Stop();
}
