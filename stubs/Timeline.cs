// Stand-in for the game engine's Playables and Timeline, written for this project from the
// scripts' calls: a playing director advances with the frames, fires each signal marker once as
// its time is passed, and stops at the asset's duration. No clip is evaluated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableAsset : ScriptableObject { }

    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        PlayableAsset asset;
        public double time;
        public PlayableAsset playableAsset
        {
            get => asset;
            set { if (value != asset) time = 0; asset = value; }
        }
        public PlayState state { get; private set; }

        public void Play()
        {
            if (asset is TimelineAsset t && time >= t.duration) time = 0;
            state = PlayState.Playing;
        }
        public void Play(PlayableAsset playable)
        {
            playableAsset = playable;
            Play();
        }
        public void Pause() { state = PlayState.Paused; }

        internal override void EngineUpdate()
        {
            var timeline = playableAsset as TimelineAsset;
            if (state != PlayState.Playing || timeline == null) return;
            double before = time;
            time = Math.Min(time + Time.deltaTime, timeline.duration);
            foreach (var m in timeline.markerTrack?.GetMarkers().OfType<SignalEmitter>() ?? Enumerable.Empty<SignalEmitter>())
                if (m.time > before && m.time <= time || m.time == 0 && before == 0 && time > 0)
                {
                    // A signal goes to a SignalReceiver on the director's object or else the first
                    // one found in the scene, unlike Unity, which sends it only to receivers on
                    // the GameObject the track is bound to.
                    var receiver = GetComponent<SignalReceiver>() ?? Object.FindObjectOfType<SignalReceiver>();
                    receiver?.GetReaction(m.asset)?.Invoke();
                }
            if (time >= timeline.duration) state = PlayState.Paused;
        }
    }

    public interface IMarker
    {
        double time { get; set; }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TrackAsset : ScriptableObject { }

    public class Marker : ScriptableObject, IMarker
    {
        public double time { get; set; }
        public virtual void OnInitialize(TrackAsset track) { }
    }

    public class MarkerTrack : TrackAsset
    {
        readonly List<IMarker> markers = new List<IMarker>();
        public IEnumerable<IMarker> GetMarkers() => markers.ToArray();
        public int GetMarkerCount() => markers.Count;
        public IMarker CreateMarker(Type type, double time)
        {
            var m = (IMarker)Activator.CreateInstance(type);
            m.time = time;
            markers.Add(m);
            return m;
        }
        public bool DeleteMarker(IMarker marker) => markers.Remove(marker);
    }

    public class TimelineAsset : PlayableAsset
    {
        public double duration { get; set; }
        public MarkerTrack markerTrack { get; private set; }
        public void CreateMarkerTrack() { markerTrack = new MarkerTrack(); }
    }

    public class SignalAsset : ScriptableObject { }

    public class SignalEmitter : Marker
    {
        public SignalAsset asset;
    }

    public class SignalReceiver : Behaviour
    {
        readonly List<(SignalAsset asset, UnityEvent reaction)> reactions = new List<(SignalAsset, UnityEvent)>();
        public void AddReaction(SignalAsset asset, UnityEvent reaction) => reactions.Add((asset, reaction));
        public UnityEvent GetReaction(SignalAsset key) => reactions.FirstOrDefault(r => r.asset == key).reaction;
        public void ChangeReactionAtIndex(int idx, UnityEvent reaction) => reactions[idx] = (reactions[idx].asset, reaction);
    }
}
