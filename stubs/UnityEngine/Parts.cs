// Stand-in for the Unity engine's parts that have no device behind them here: renderers, sprites,
// camera, audio (state only, no sound), animation clips with timed events, the Animator, and 2D
// trigger colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    /// <summary>Every sprite is a blank placeholder with a 256x256 texture.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        internal static Sprite Blank(string name)
        {
            return new Sprite { name = name, texture = new Texture2D { name = name, width = 256, height = 256 } };
        }
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Camera : Behaviour { }

    public class AudioClip : Object { }

    /// <summary>Keeps the play and pause state and the clip; makes no sound.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool paused;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; paused = false; }
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying |= paused; paused = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public enum WrapMode { Once = 1, Loop = 2 }

    /// <summary>Calls functionName (with parameter, if any) on the object's scripts at time.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public object parameter;
    }

    /// <summary>A clip of the game's animation assets: its length and its timed events.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimationClip(string name, float length, params AnimationEvent[] events)
        {
            this.name = name;
            this.length = length;
            this.events.AddRange(events);
        }
    }

    public class AnimationState
    {
        public float time;
        public WrapMode wrapMode = WrapMode.Once;
        internal AnimationClip clip;
        internal bool playing;
        bool fresh;

        internal void Play()
        {
            if (!playing)
                fresh = playing = true;
        }

        /// <summary>Moves the time on, calling the events passed; a Once clip stops at its end.</summary>
        internal void Advance(GameObject go, float dt)
        {
            float from = time, to = Math.Min(time + dt, clip.length);
            foreach (AnimationEvent e in clip.events.OrderBy(e => e.time).ToList())
                if ((fresh ? e.time >= from : e.time > from) && e.time <= to && playing && go.activeInHierarchy)
                    go.SendMessage(e.functionName, e.parameter);
            fresh = false;
            if (!playing)
                return;
            time = to;
            if (time >= clip.length)
            {
                time = 0;
                fresh = true;
                playing = wrapMode == WrapMode.Loop;
            }
        }
    }

    /// <summary>Plays named clips (the first added is the default) and their events.</summary>
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;

        internal override void OnCloned()
        {
            states = states.ToDictionary(s => s.Key, s => new AnimationState { clip = s.Value.clip, wrapMode = s.Value.wrapMode });
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { clip = clip };
            if (this.clip == null)
                this.clip = clip;
        }

        public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState s) ? s : null; } }
        public bool isPlaying { get { return states.Values.Any(s => s.playing); } }
        public WrapMode wrapMode { set { foreach (AnimationState s in states.Values) s.wrapMode = value; } }

        public bool Play() { return clip != null && Play(clip.name); }

        /// <summary>Stops the other clips; a clip already playing is not rewound.</summary>
        public bool Play(string animation)
        {
            if (!states.ContainsKey(animation))
                return false;
            foreach (var s in states)
                if (s.Key != animation)
                    s.Value.playing = false;
            states[animation].Play();
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states.Values)
            {
                s.playing = false;
                s.time = 0;
            }
        }

        internal override void Tick(float deltaTime)
        {
            foreach (AnimationState s in states.Values.Where(s => s.playing).ToList())
                s.Advance(gameObject, deltaTime);
        }
    }

    /// <summary>Keeps bools and a speed; setting a bool to true may start the clip bound to it.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, AnimationClip> boolClips = new Dictionary<string, AnimationClip>();
        AnimationState current;

        internal override void OnCloned()
        {
            bools = new Dictionary<string, bool>(bools);
            current = null;
        }

        /// <summary>Binds a clip to a bool, as the animator controller's transition does.</summary>
        public void BindClip(string boolName, AnimationClip clip) { boolClips[boolName] = clip; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was && boolClips.TryGetValue(name, out AnimationClip clip))
            {
                current = new AnimationState { clip = clip };
                current.Play();
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (current != null && current.playing)
                current.Advance(gameObject, deltaTime * speed);
        }
    }

    public class StateMachineBehaviour : Object { }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// Each frame, overlapping enabled circles of active objects, one of them a trigger, get
    /// OnTriggerEnter2D on the first frame and OnTriggerStay2D after, on both objects.
    /// </summary>
    static class Physics2D
    {
        static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static float Radius(CircleCollider2D c)
        {
            Vector3 s = c.transform.lossyScale;
            return c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }

        internal static void Step()
        {
            var all = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<CircleCollider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    CircleCollider2D a = all[i], b = all[j];
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
                        && Vector3.Distance(a.transform.position, b.transform.position) < Radius(a) + Radius(b))
                        now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                if (a.isActiveAndEnabled && b.isActiveAndEnabled)
                    a.gameObject.SendMessage(message, b);
                if (a.isActiveAndEnabled && b.isActiveAndEnabled)
                    b.gameObject.SendMessage(message, a);
            }
            touching = now;
        }
    }
}
