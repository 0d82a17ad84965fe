// Stand-in for the Unity engine (not Unity itself): audio clips, sources and mixers (nothing is heard; playback is timed).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        // Stand-in constructor.
        public AudioClip(string name, float length = 1f)
        {
            this.name = name;
            this.length = length;
        }
    }

    // Playback follows game time: a non-looping clip ends after its length.
    public class AudioSource : Behaviour
    {
        bool playing;
        double startAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Stand-in: the last clip given to PlayOneShot.
        public AudioClip lastOneShot;

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null || Time.now < startAt) return false;
                if (!loop && Time.now >= startAt + clip.length) playing = false;
                return playing;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            playing = true;
            startAt = Time.now + delay;
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            lastOneShot = clip;
        }

        internal override void Hook(Callback cb)
        {
            if (cb == Callback.OnEnable && playOnAwake && clip != null) Play();
            else if (cb == Callback.OnDisable) Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(string name) { this.name = name; }
    }

    public class AudioMixer : Object
    {
        internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        // Groups whose name contains the text.
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => g.name.Contains(subPath ?? "", StringComparison.Ordinal)).ToArray();
    }
}
