// Stand-in for DG.Tweening.Sequence (DOTween): nested tweens, intervals and callbacks run in time order.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        /// <summary>A tween or callback placed at a time of the sequence.</summary>
        private class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                // The sequence runs it from now on.
                DOTween.tweens.Remove(tween);
            }
            items.Add(new Item { at = at, tween = tween, callback = callback });
        }

        internal override void Apply(float time)
        {
            // Items are appended in time order, so each one reached is run in turn.
            for (int i = 0; i < items.Count && items[i].at <= time && active; i++)
            {
                Item item = items[i];
                if (item.done)
                {
                    continue;
                }
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                }
                else if (time - item.at >= item.tween.duration)
                {
                    item.done = true;
                    item.tween.Complete();
                }
                else
                {
                    item.tween.Goto(time - item.at);
                }
            }
        }
    }
}
