// Stand-in for DOTween Pro's SpiralPlugin, SpiralOptions and SpiralMode: moves a Vector3 along a spiral round an axis.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum SpiralMode
    {
        /// <summary>The spiral widens until the end.</summary>
        Expand,
        /// <summary>The spiral widens until half way, then narrows back onto its axis.</summary>
        ExpandThenContract
    }
}

namespace DG.Tweening.Plugins
{
    public struct SpiralOptions : IPlugOptions
    {
        public SpiralMode mode;
        /// <summary>Turns per second.</summary>
        public float speed;
        /// <summary>Arms per 10 units of radius: lower values give a wider spiral.</summary>
        public float frequency;
        /// <summary>How far the value moves along the axis over the whole tween.</summary>
        public float depth;
        public bool snapping;
    }

    /// <summary>
    /// The tween's end value is the spiral's axis. At eased position s the angle is 2π·speed·s·duration and the
    /// radius grows with the angle (an Archimedean spiral, 10/frequency units between arms): up to the end for
    /// Expand, to half way and back to 0 for ExpandThenContract. The point is start + radius·(cos, sin) in the
    /// plane across the axis + depth·s along it.
    /// </summary>
    public class SpiralPlugin : ABSTweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        private static SpiralPlugin instance;

        public static ABSTweenPlugin<Vector3, Vector3, SpiralOptions> Get()
        {
            return instance ??= new SpiralPlugin();
        }

        public override Vector3 Evaluate(TweenerCore<Vector3, Vector3, SpiralOptions> t, float s)
        {
            SpiralOptions o = t.plugOptions;
            float unit = o.mode == SpiralMode.ExpandThenContract ? 1f - Math.Abs(2f * s - 1f) : s;
            float turns = o.speed * t.duration;
            float angle = 2f * MathF.PI * turns * s;
            float radius = unit * turns * 10f / o.frequency;
            // n: the axis; u and v: two unit vectors across it (u = ref × n, v = n × u).
            Vector3 n = Normalized(t.endValue);
            Vector3 r = Math.Abs(n.y) < 0.999f ? new Vector3(0f, 1f, 0f) : new Vector3(1f, 0f, 0f);
            Vector3 u = Normalized(Cross(r, n));
            Vector3 v = Cross(n, u);
            float a = radius * MathF.Cos(angle), b = radius * MathF.Sin(angle), d = o.depth * s;
            Vector3 p = t.startValue;
            p = new Vector3(p.x + u.x * a + v.x * b + n.x * d, p.y + u.y * a + v.y * b + n.y * d, p.z + u.z * a + v.z * b + n.z * d);
            return o.snapping ? new Vector3(MathF.Round(p.x), MathF.Round(p.y), MathF.Round(p.z)) : p;
        }

        private static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        private static Vector3 Normalized(Vector3 a)
        {
            float m = MathF.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);
            return new Vector3(a.x / m, a.y / m, a.z / m);
        }
    }
}
