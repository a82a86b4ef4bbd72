// Stand-in for the DOTween tween plugin (DG.Tweening) of the Unity engine: it moves transforms and
// colours over game time, advanced by the engine stand-in once a frame; there is no rendering.
// Only what the game's scripts call is here (and what that needs).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Core.PathCore;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>OutQuad is the default ease of a tween.</summary>
    public enum Ease { Linear, InOutQuart, OutQuad }
    public enum RotateMode { FastBeyond360 }
    public enum PathType { CatmullRom }
    public enum PathMode { Sidescroller2D }
    public enum LogBehaviour { }

    /// <summary>The live tweens, and the frame step that advances them.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Accepted as given: nothing is recycled, and safe mode is always on.</summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills every tween; no callback runs.</summary>
        public static void KillAll()
        {
            foreach (var t in tweens) t.dead = true;
            tweens.Clear();
        }

        /// <summary>Nothing is cached here, so this drops every tween, as KillAll does.</summary>
        public static void ClearCachedTweens() => KillAll();

        /// <summary>Drops every tween; there is no other state to reset.</summary>
        public static void Clear() => KillAll();

        /// <summary>Called by the engine stand-in once a frame with the frame's game time.</summary>
        internal static void Step(float deltaTime)
        {
            // A copy: callbacks may create or kill tweens meanwhile.
            foreach (var t in tweens.ToArray())
            {
                bool done;
                try { done = t.Advance(deltaTime); }
                catch (Exception e) { Debug.LogException(e); done = t.dead = true; }
                if (done) tweens.Remove(t);
            }
        }

        /// <summary>Runs a callback; one that throws is logged and stops nothing else.</summary>
        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A tween or a sequence: delay, loops, ease, speed, callbacks, advanced by game time.</summary>
    public abstract class Tween
    {
        /// <summary>Scales the game time this tween advances by; 0 freezes it.</summary>
        public float timeScale = 1f;
        public object id;

        internal float delay, duration; // duration: of one cycle (a speed until start when speed-based)
        internal int loops = 1;         // -1: forever
        internal Ease ease = Ease.OutQuad;
        internal bool speedBased, playing = true, started, dead;
        internal TweenCallback onComplete, onStepComplete;
        float waited, time;             // time: into the current cycle
        int cycles;

        protected Tween(float duration)
        {
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        internal float FullDuration => delay + duration * Math.Max(1, loops);
        internal virtual bool TargetGone => false;

        /// <summary>Starts the tween (after its delay).</summary>
        internal virtual void Begin() => started = true;

        /// <summary>Shows the state at time t of the current cycle.</summary>
        internal abstract void Render(float t);

        public void Play() => playing = true;
        public void Pause() => playing = false;

        /// <summary>Removes the tween; with complete, first jumps to its end and runs OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (dead) return;
            dead = true;
            DOTween.tweens.Remove(this);
            if (!complete || TargetGone) return;
            if (!started) Begin();
            Render(duration);
            DOTween.Call(onComplete);
        }

        /// <summary>Moves the tween on by dt of game time; true once it is finished or killed.</summary>
        internal bool Advance(float dt)
        {
            if (dead) return true;
            if (TargetGone) return dead = true; // safe mode: a destroyed target ends it silently
            if (!playing || (dt *= timeScale) <= 0) return false;
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay) return false;
                dt = waited - delay;
            }
            if (!started) Begin();
            time += dt;
            while (time >= duration)
            {
                Render(duration);
                if (dead) return true;
                DOTween.Call(onStepComplete);
                if (dead) return true;
                if (loops >= 0 && ++cycles >= loops)
                {
                    dead = true;
                    DOTween.Call(onComplete);
                    return true;
                }
                time = duration > 0 ? time - duration : 0;
                if (duration <= 0) return false; // an empty cycle loops once a frame
            }
            Render(time);
            return dead;
        }

        internal static float Eval(Ease ease, float x) => ease switch
        {
            Ease.Linear => x,
            Ease.InOutQuart => x < 0.5f ? 8 * x * x * x * x : 1 - (float)Math.Pow(2 - 2 * x, 4) / 2,
            _ => 1 - (1 - x) * (1 - x),
        };
    }

    /// <summary>A tween of one value of one target.</summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<float> startup;  // captures the start value; returns the distance to cover
        readonly Action<float> apply;  // sets the value for an eased progress from 0 to 1
        internal float lookAhead;      // DOPath: how far ahead (a fraction of the path) to look

        internal Tweener(UnityEngine.Object target, float duration, Func<float> startup, Action<float> apply)
            : base(duration)
        {
            this.target = target;
            this.startup = startup;
            this.apply = apply;
        }

        internal override bool TargetGone => target == null;

        internal override void Begin()
        {
            started = true;
            float distance = startup();
            if (speedBased) duration = duration > 0 ? distance / duration : 0;
        }

        internal override void Render(float t) => apply(duration > 0 ? Eval(ease, Math.Min(1, t / duration)) : 1);
    }

    /// <summary>Tweens placed on a timeline; each starts when the sequence's time reaches its place.</summary>
    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>(); // ordered by place
        float last; // the time rendered last

        internal Sequence() : base(0) { }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t); // driven by this sequence from now on
            items.Insert(items.FindLastIndex(e => e.at <= atPosition) + 1, (atPosition, t));
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        /// <summary>Places the tween at the current end of the sequence.</summary>
        public Sequence Append(Tween t) => Insert(duration, t);

        internal override void Render(float t)
        {
            foreach (var (at, tween) in items.ToArray())
            {
                if (t < at || tween.dead) continue;
                tween.Advance(t - Math.Max(last, at));
                if (t >= duration) tween.Kill(true); // rounding must not leave one short of its end
            }
            last = t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        /// <summary>Restart loops; -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

        /// <summary>The duration given is then a speed in units per second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }

        /// <summary>DOPath: turns the z rotation toward the point lookAhead (a fraction of the path) further on.</summary>
        public static T SetLookAt<T>(this T t, float lookAhead) where T : Tween
        {
            if (t is Tweener tweener) tweener.lookAhead = lookAhead;
            return t;
        }

        /// <summary>Nothing is recycled here.</summary>
        public static T SetRecyclable<T>(this T t) where T : Tween => t;

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Runs after each cycle, the single one of a tween that does not loop too.</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    /// <summary>The tweens the scripts create. Each captures its start value when it starts.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Moves the world position (snapping is ignored).</summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => Vector3.Distance(from = t.position, endValue),
                p => t.position = Vector3.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOScale(this Transform t, float scale, float duration)
        {
            Vector3 from = default, endValue = new Vector3(scale, scale, scale);
            return new Tweener(t, duration, () => Vector3.Distance(from = t.localScale, endValue),
                p => t.localScale = Vector3.LerpUnclamped(from, endValue, p));
        }

        /// <summary>FastBeyond360: goes from the current angles (0 to 360) to the raw end values, so
        /// -3600 spins ten turns.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => Vector3.Distance(from = t.eulerAngles, endValue),
                p => t.eulerAngles = Vector3.LerpUnclamped(from, endValue, p));
        }

        /// <summary>Moves the world position from where the target is at start through the waypoints,
        /// at constant speed along the curve; with SetLookAt it turns the z rotation along the path.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType,
            PathMode pathMode, int resolution = 10, Color? gizmoColor = null)
        {
            Path curve = null;
            Tweener tween = null;
            tween = new Tweener(t, duration, () => (curve = new Path(t.position, path, resolution)).length, p =>
            {
                Vector3 position = curve.GetPoint(p);
                t.position = position;
                if (tween.lookAhead <= 0) return;
                Vector3 d = curve.GetPoint(Math.Min(1, p + tween.lookAhead)) - position;
                if (d.magnitude < 1e-4f) return; // at the very end: keep the last heading
                Vector3 e = t.eulerAngles;
                t.eulerAngles = new Vector3(e.x, e.y, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
            });
            return tween;
        }

        /// <summary>A linear move with numJumps arcs of height jumpPower on top.</summary>
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => Vector3.Distance(from = t.position, endValue), p =>
                t.position = Vector3.LerpUnclamped(from, endValue, p)
                    + new Vector3(0, jumpPower * Mathf.Abs(Mathf.Sin(p * numJumps * Mathf.PI)), 0));
        }

        /// <summary>Shakes the z rotation by up to strength.z, vibrato times a second, fading out, and
        /// returns to the start (randomness is ignored, so the game's random sequence is untouched).</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato,
            float randomness, bool fadeOut)
        {
            Vector3 from = default;
            return new Tweener(t, duration, () => { from = t.localEulerAngles; return 1; }, p =>
            {
                float amount = p >= 1 ? 0 : (1 - p) * Mathf.Sin(p * duration * vibrato * 2 * Mathf.PI);
                t.localEulerAngles = new Vector3(from.x, from.y, from.z + strength.z * amount);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            Color from = default;
            return new Tweener(r, duration, () => { from = r.color; return 1; }, p => r.color = Color.Lerp(from, endValue, p));
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            Fade(r, () => r.color, c => r.color = c, endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Fade(g, () => g.color, c => g.color = c, endValue, duration);

        /// <summary>Changes only the alpha of the colour. Colours have no distance: a speed-based one
        /// counts as 1 unit.</summary>
        static Tweener Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => { from = get().a; return 1; }, p =>
            {
                Color c = get();
                c.a = Mathf.Lerp(from, endValue, p);
                set(c);
            });
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>The curve DOPath moves along: the start point and the waypoints, each CatmullRom
    /// segment sampled `resolution` times into a polyline that is walked by distance.</summary>
    public class Path
    {
        readonly List<Vector3> points = new List<Vector3>();
        readonly List<float> distances = new List<float>(); // from the start to each point

        public Path(Vector3 start, Vector3[] waypoints, int resolution)
        {
            var w = new List<Vector3> { start };
            w.AddRange(waypoints);
            Add(start);
            for (int i = 0; i + 1 < w.Count; i++)
            {
                Vector3 p0 = w[Math.Max(i - 1, 0)], p1 = w[i], p2 = w[i + 1], p3 = w[Math.Min(i + 2, w.Count - 1)];
                int n = Math.Max(1, resolution);
                for (int s = 1; s <= n; s++) Add(CatmullRom(p0, p1, p2, p3, s / (float)n));
            }
        }

        public float length => distances[distances.Count - 1];

        /// <summary>The point at the fraction perc (0 to 1) of the path's length.</summary>
        public Vector3 GetPoint(float perc)
        {
            if (points.Count == 1) return points[0];
            float d = Mathf.Clamp01(perc) * length;
            int i = 1;
            while (i < points.Count - 1 && distances[i] < d) i++;
            float segment = distances[i] - distances[i - 1];
            return segment <= 0 ? points[i] : Vector3.LerpUnclamped(points[i - 1], points[i], (d - distances[i - 1]) / segment);
        }

        void Add(Vector3 p)
        {
            distances.Add(points.Count == 0 ? 0 : distances[distances.Count - 1] + Vector3.Distance(points[points.Count - 1], p));
            points.Add(p);
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) =>
            (p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (t * t) + (p1 * 3 - p0 - p2 * 3 + p3) * (t * t * t)) * 0.5f;
    }
}
