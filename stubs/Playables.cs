// Stand-in for the Unity engine (not Unity itself): PlayableDirector as a timer with timed signals.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        sealed class Signal { public double time; public Action action; public bool fired; }

        readonly List<Signal> signals = new List<Signal>();
        bool paused;

        public double time { get; set; }
        public double duration { get; set; }
        public PlayState state { get; private set; }

        public event Action<PlayableDirector> stopped;

        // Stand-in: an action fired once when the playing time reaches the given time.
        public void AddSignal(double time, Action action) => signals.Add(new Signal { time = time, action = action });

        // From 0, unless paused mid-way (then it resumes).
        public void Play()
        {
            if (!paused)
            {
                time = 0;
                foreach (Signal s in signals) s.fired = false;
            }
            paused = false;
            state = PlayState.Playing;
        }

        public void Pause()
        {
            if (state != PlayState.Playing) return;
            paused = true;
            state = PlayState.Paused;
        }

        public void Resume()
        {
            if (!paused) return;
            paused = false;
            state = PlayState.Playing;
        }

        // Back to time 0; raises stopped if it was playing or paused.
        public void Stop()
        {
            bool wasRunning = state == PlayState.Playing || paused;
            state = PlayState.Paused;
            paused = false;
            time = 0;
            if (!wasRunning || stopped == null) return;
            foreach (Action<PlayableDirector> handler in stopped.GetInvocationList())
                EngineLoop.Guard(() => handler(this));
        }

        internal override void Hook(Callback cb)
        {
            if (cb != Callback.Update || state != PlayState.Playing) return;
            if (!FireSignals()) return;
            time += Time.deltaTime;
            if (time < duration) return;
            time = duration;
            if (FireSignals()) Stop();
        }

        // Fires reached signals in time order; false if one of them paused or stopped the director.
        bool FireSignals()
        {
            List<Signal> due = signals.FindAll(s => !s.fired && s.time <= time);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (Signal s in due)
            {
                if (state != PlayState.Playing) return false;
                s.fired = true;
                EngineLoop.Guard(s.action);
            }
            return state == PlayState.Playing;
        }
    }
}
