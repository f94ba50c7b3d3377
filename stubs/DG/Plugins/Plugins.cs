// Stand-in for DOTween's plugin base, plug options and the Vector2/Vector3/Color plugins: how a value is interpolated.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
    }

    public struct VectorOptions : IPlugOptions
    {
        /// <summary>0: every component moves; 1: only x; 2: only y (DOMoveX, DOAnchorPosX/Y).</summary>
        internal int axis;
        internal bool snapping;
    }

    public struct ColorOptions : IPlugOptions
    {
        internal bool alphaOnly;
    }
}

namespace DG.Tweening.Plugins.Core
{
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct, IPlugOptions
    {
        /// <summary>The value at eased position s (0..1) of the tween.</summary>
        public abstract T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float s);

        internal static float Lerp(float a, float b, float s, bool snapping = false)
        {
            float v = a + (b - a) * s;
            return snapping ? MathF.Round(v) : v;
        }
    }
}

namespace DG.Tweening.Plugins
{
    public class Vector3Plugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
    {
        internal static readonly Vector3Plugin instance = new Vector3Plugin();

        public override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float s)
        {
            VectorOptions o = t.plugOptions;
            Vector3 a = t.startValue, b = t.endValue;
            // Axis 1 keeps y and z as the getter reads them, and axis 2 keeps x and z. None of 0,
            // 1 or 2 moves z alone, unlike DOTween's AxisConstraint.Z (used by DOMoveZ).
            Vector3 v = o.axis == 0 ? a : t.getter();
            if (o.axis != 2)
            {
                v.x = Lerp(a.x, b.x, s, o.snapping);
            }
            if (o.axis != 1)
            {
                v.y = Lerp(a.y, b.y, s, o.snapping);
            }
            if (o.axis == 0)
            {
                v.z = Lerp(a.z, b.z, s, o.snapping);
            }
            return v;
        }
    }

    public class Vector2Plugin : ABSTweenPlugin<Vector2, Vector2, VectorOptions>
    {
        internal static readonly Vector2Plugin instance = new Vector2Plugin();

        public override Vector2 Evaluate(TweenerCore<Vector2, Vector2, VectorOptions> t, float s)
        {
            VectorOptions o = t.plugOptions;
            Vector2 v = o.axis == 0 ? t.startValue : t.getter();
            if (o.axis != 2)
            {
                v.x = Lerp(t.startValue.x, t.endValue.x, s, o.snapping);
            }
            if (o.axis != 1)
            {
                v.y = Lerp(t.startValue.y, t.endValue.y, s, o.snapping);
            }
            return v;
        }
    }

    public class ColorPlugin : ABSTweenPlugin<Color, Color, ColorOptions>
    {
        internal static readonly ColorPlugin instance = new ColorPlugin();

        public override Color Evaluate(TweenerCore<Color, Color, ColorOptions> t, float s)
        {
            Color a = t.startValue, b = t.endValue;
            Color v = t.plugOptions.alphaOnly ? t.getter() : new Color(Lerp(a.r, b.r, s), Lerp(a.g, b.g, s), Lerp(a.b, b.b, s), 0f);
            v.a = Lerp(a.a, b.a, s);
            return v;
        }
    }
}
