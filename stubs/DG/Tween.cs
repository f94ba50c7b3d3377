// Stand-in for DG.Tweening.Tween, Tweener, TweenCallback and Ease (DOTween): a timed run from 0 to its duration.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases src names; a tween's default is OutQuad, as DOTween's.</summary>
    public enum Ease
    {
        InSine,
        OutSine,
        InQuad,
        OutQuad
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal float elapsed;

        internal Tween()
        {
            DOTween.tweens.Add(this);
        }

        /// <summary>Sets the tween's state to the given time (0..duration).</summary>
        internal abstract void Apply(float time);

        /// <summary>Moves on by dt seconds; reaching the end completes the tween.</summary>
        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed >= duration)
            {
                Complete();
            }
            else
            {
                Goto(elapsed);
            }
        }

        /// <summary>Goes to the given time; a destroyed target stops the tween silently.</summary>
        internal void Goto(float time)
        {
            if (!active)
            {
                return;
            }
            if (target is UnityEngine.Object o && o == null)
            {
                Kill(false);
                return;
            }
            Apply(time);
        }

        /// <summary>Jumps to the end, ends the tween and calls OnComplete.</summary>
        internal void Complete()
        {
            Goto(duration);
            if (!active)
            {
                return;
            }
            Kill(false);
            onComplete?.Invoke();
        }

        /// <summary>Stops the tween at once (completing it first if complete).</summary>
        internal void Kill(bool complete)
        {
            if (complete && active)
            {
                Complete();
            }
            active = false;
            DOTween.tweens.Remove(this);
        }

        /// <summary>The eased position (0..1) at the given time.</summary>
        internal float Eased(float time)
        {
            float s = duration > 0 ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(s * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(s * MathF.PI / 2f);
                case Ease.InQuad: return s * s;
                default: return s * (2f - s);
            }
        }
    }

    /// <summary>A tween that drives one value.</summary>
    public abstract class Tweener : Tween
    {
    }
}
