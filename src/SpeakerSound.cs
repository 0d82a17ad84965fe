/*
 * Per-speaker audio settings: a clip with a pitch, plus a voice clip with its own pitch.
 */
using UnityEngine;

[System.Serializable]
public class SpeakerSound
{
    public string    speakerName;
    public AudioClip clip;

    [Header("Voice (plays once at node start)")]
    public AudioClip voiceClip;
    [Range(0.5f, 2f)] public float pitch      = 1f;
    [Range(0.5f, 2f)] public float voicePitch = 1f;
}
