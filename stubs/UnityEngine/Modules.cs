// A stand-in for the Unity engine's events, UI and Playables: the members that src/ calls, and the
// playing of directors and graphs that the engine does.
using System;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        private float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                // Nothing is clamped here: Unity's slider keeps its value between minValue and
                // maxValue, 0 and 1 by default, so a value of 2 would read as 1.
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class RawImage : MonoBehaviour { }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class Playable
    {
        internal double speed = 1;
        internal AnimationClip clip;
        internal PlayableGraph graph;

        public double GetSpeed() => speed;

        public void SetSpeed(double value)
        {
            speed = value;
            graph.Report(this);
        }
    }

    public class PlayableGraph
    {
        private string name;
        private bool playing;
        internal bool destroyed;
        internal Playable root;

        public static PlayableGraph Create(string name)
        {
            PlayableGraph graph = new PlayableGraph { name = name };
            graph.root = new Playable { graph = graph };
            return graph;
        }

        /// <summary>
        /// The index is ignored and any value gives the one root; Unity returns the root playable
        /// at that index.
        /// </summary>
        public Playable GetRootPlayable(int index) => root;

        public void Destroy()
        {
            destroyed = true;
            playing = false;
        }

        public void Stop()
        {
            Validate();
            playing = false;
        }

        public void Play()
        {
            Validate();
            playing = true;
            Report(root);
        }

        // A destroyed playable can't be played or given a speed again.
        public void DestroyPlayable(Playable playable)
        {
            Validate();
            playable.graph = null;
        }

        // As in the engine, a destroyed graph can't be used again.
        private void Validate()
        {
            if (destroyed) throw new InvalidOperationException($"PlayableGraph {name} is destroyed");
        }

        // The engine would play the clip on the animator; this says what it plays and how fast.
        internal void Report(Playable playable)
        {
            if (playing && playable == root && playable.clip != null)
                Console.WriteLine($"PlayableGraph {name}: plays {playable.clip.name} at speed {playable.speed}");
        }
    }

    public class PlayableDirector : MonoBehaviour
    {
        public double time;
        public PlayState state { get; private set; }
        public PlayableGraph playableGraph { get; } = PlayableGraph.Create("Timeline");

        public void Play() => state = PlayState.Playing;

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0;
        }

        // The engine's own step: a playing director's time runs at its root playable's speed.
        private void Update()
        {
            if (state == PlayState.Playing) time += Time.deltaTime * playableGraph.root.speed;
        }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable
    {
        private Playable playable;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) =>
            new AnimationClipPlayable { playable = new Playable { graph = graph, clip = clip } };

        public void SetSpeed(double value) => playable.SetSpeed(value);
        public bool IsValid() => playable?.graph != null && !playable.graph.destroyed;
        public static implicit operator Playable(AnimationClipPlayable clipPlayable) => clipPlayable.playable;
    }

    public struct AnimationPlayableOutput
    {
        private PlayableGraph graph;

        /// <summary>
        /// The name and animator are dropped here; Unity binds the output to the given animator.
        /// </summary>
        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target) =>
            new AnimationPlayableOutput { graph = graph };

        public void SetSourcePlayable(Playable source) => graph.root = source;
    }
}
