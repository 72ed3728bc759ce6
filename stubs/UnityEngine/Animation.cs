/*
 * Stand-in for Unity's legacy Animation and the Animator (a plain stand-in, not the real engine):
 * nothing is animated. Animation keeps its clips and states and records what it plays; a clip plays
 * until it is stopped. Animator records the last state it cross-faded to, the last trigger and the
 * parameters set on it.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float normalizedTime;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        /// <summary>The names of the clips played, in order (not Unity API: a record for tests).</summary>
        public readonly List<string> played = new List<string>();
        private readonly List<AnimationState> _states = new List<AnimationState>();

        public bool isPlaying { get; private set; }

        /// <summary>The state of that name (the default clip has one too); null for an unknown name.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (clip != null && clip.name == name && !_states.Exists(s => s.name == name)) AddClip(clip, name);
                return _states.Find(s => s.name == name);
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState { name = newName, clip = clip });
        }

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            if (this[animation] == null) return false;
            isPlaying = true;
            played.Add(animation);
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
            Rewind();
        }

        public void Rewind()
        {
            foreach (AnimationState s in _states) s.normalizedTime = 0f;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Not Unity API: the last state cross-faded to, the last trigger set, the parameters set.</summary>
        public string lastState, lastTrigger;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) => lastTrigger = name;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => lastState = stateName;
    }
}
