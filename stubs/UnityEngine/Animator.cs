// Stand-in for the Unity engine: Animator (state hashes, parameters, speed, and the clip's events sent by SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every state lasts 1 s (normalizedTime = seconds played * speed). The clip's events (the serialized list
    /// "events": time in seconds + function name) are sent by SendMessage to this GameObject, each once per play,
    /// while the Animator is enabled on an active object and speed &gt; 0; the clock restarts when it is enabled
    /// or a state is played. Speed 0 holds it, 1 resumes. "layers" (serialized) gives layerCount.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        public class ClipEvent
        {
            public float time;
            public string function;
        }

        public List<ClipEvent> events = new List<ClipEvent>();
        public int layers = 1;
        private float _speed = 1f;
        private int _state;
        private float _elapsed;
        private readonly HashSet<ClipEvent> _fired = new HashSet<ClipEvent>();
        private readonly Dictionary<string, bool> _params = new Dictionary<string, bool>();
        private readonly Dictionary<int, float> _weights = new Dictionary<int, float>();

        public float speed { get { return _speed; } set { _speed = value; } }
        public int layerCount { get { return layers; } }

        /// <summary>A stable hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _state = stateNameHash;
            Restart(float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
        /// <summary>No blending: the state starts at once.</summary>
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state, _elapsed); }

        /// <summary>Parameters and weights are only stored (no state machine).</summary>
        public void SetBool(string name, bool value) { _params[name] = value; }
        public void SetLayerWeight(int layerIndex, float weight) { _weights[layerIndex] = weight; }

        private void OnEnable() { Restart(0f); }

        private void Restart(float seconds)
        {
            _elapsed = seconds;
            _fired.Clear();
            if (events != null) foreach (ClipEvent e in events) if (e.time < seconds) _fired.Add(e);
        }

        /// <summary>Called by the frame loop after coroutines and Invoke timers.</summary>
        internal void Advance(float dt)
        {
            if (_speed <= 0f) return;
            _elapsed += dt * _speed;
            if (events == null) return;
            List<ClipEvent> due = events.FindAll(e => e != null && e.time <= _elapsed + 1e-5f && !_fired.Contains(e));
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (ClipEvent e in due)
            {
                if (_destroyed || !isActiveAndEnabled) return;
                _fired.Add(e);
                gameObject.SendMessage(e.function, null, SendMessageOptions.RequireReceiver);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int _hash;
        private readonly float _time;
        internal AnimatorStateInfo(int hash, float time) { _hash = hash; _time = time; }
        public int nameHash { get { return _hash; } }
        public float normalizedTime { get { return _time; } }
    }
}
