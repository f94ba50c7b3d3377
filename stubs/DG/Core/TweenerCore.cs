// Stand-in for DG.Tweening.Core.TweenerCore, DOGetter and DOSetter (DOTween): a tween driving one value through a plugin.
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        /// <summary>A field, so callers can set its members in place.</summary>
        public TPlugOptions plugOptions;
        public T1 startValue;
        public T2 endValue;
        internal readonly DOGetter<T1> getter;
        internal readonly DOSetter<T1> setter;
        private readonly ABSTweenPlugin<T1, T2, TPlugOptions> plugin;
        private bool started;

        internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void Apply(float time)
        {
            if (!started)
            {
                // The tween starts from the value the target has when it first runs.
                startValue = getter();
                started = true;
            }
            setter(plugin.Evaluate(this, Eased(time)));
        }
    }
}
