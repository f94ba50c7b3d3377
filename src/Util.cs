using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small helpers shared by the game: random picks for map generation, list shuffling, pooled
/// children, scrolling and UI event wiring.
/// </summary>
public static class Util
{
    public delegate void VoidCallback();

    /// <summary>
    /// A ring around a centre point: a point whose distance lies between the two radii (either
    /// order) gets the weight in weighted random picks.
    /// </summary>
    public class DistanceWeight
    {
        public float maxDistance;
        public float minDistance;
        public float weight;

        public DistanceWeight(float _maxDistance, float _minDistance, float _weight)
        {
            maxDistance = Mathf.Max(_maxDistance, _minDistance);
            minDistance = Mathf.Min(_maxDistance, _minDistance);
            weight = _weight;
        }
    }

    /// <summary>
    /// Picks one of the points at random, each with the summed weight of the rings its distance
    /// from center falls in; when no point lies in any ring, every point is equally likely.
    /// </summary>
    public static Vector2 RandomWeightedCoordinateDistributionAmongPoints(List<Vector2> points, List<DistanceWeight> weights, Vector2 center)
    {
        float[] pointWeights = new float[points.Count];
        float total = 0;
        for (int i = 0; i < points.Count; i++)
        {
            float dist = Vector2.Distance(points[i], center);
            foreach (DistanceWeight w in weights)
            {
                if (dist >= w.minDistance && dist <= w.maxDistance)
                {
                    pointWeights[i] += w.weight;
                }
            }
            total += pointWeights[i];
        }
        if (total <= 0)
        {
            return points[Random.Range(0, points.Count)];
        }
        float roll = Random.Range(0f, total);
        for (int i = 0; i < points.Count; i++)
        {
            roll -= pointWeights[i];
            if (roll < 0)
            {
                return points[i];
            }
        }
        // A roll of exactly total lands past the loop: the last point with weight gets it.
        for (int i = points.Count - 1; ; i--)
        {
            if (pointWeights[i] > 0)
            {
                return points[i];
            }
        }
    }

    /// <summary>
    /// The diagonal of an n by n square (the long side of the right triangle with two sides n):
    /// n times the square root of 2.
    /// </summary>
    public static float SqrtEvenSidedTriangle(int n)
    {
        return Mathf.Sqrt(2f * n * n);
    }

    /// <summary>
    /// count random values in 0..range-1 spread evenly: no value comes twice before every value
    /// has come once.
    /// </summary>
    public static List<int> RandomEvenDistribution(int count, int range)
    {
        List<int> result = new List<int>();
        List<int> round = new List<int>();
        while (result.Count < count)
        {
            if (round.Count == 0)
            {
                round = FillIndexList(range);
                ShuffleList(ref round);
            }
            result.Add(round[round.Count - 1]);
            round.RemoveAt(round.Count - 1);
        }
        return result;
    }

    /// <summary>
    /// The list 0, 1, ..., count-1.
    /// </summary>
    public static List<int> FillIndexList(int count)
    {
        List<int> list = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            list.Add(i);
        }
        return list;
    }

    /// <summary>
    /// Shuffles the list in place, each order equally likely.
    /// </summary>
    public static void ShuffleList<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    /// <summary>
    /// Orders the pair so that a is the smaller.
    /// </summary>
    public static void SortTwo(ref int a, ref int b)
    {
        if (a > b)
        {
            int swap = a;
            a = b;
            b = swap;
        }
    }

    /// <summary>
    /// Gives every child of parent back to the object pool (children the pool did not issue stay).
    /// </summary>
    public static void ReturnAllChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            IxnenexPoolManager.Return(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// As ReturnAllChildren, for the children that carry a T component only.
    /// </summary>
    public static void ReturnAllChildrenOfType<T>(Transform parent) where T : Component
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            if (child.GetComponent<T>() != null)
            {
                IxnenexPoolManager.Return(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Sets the image to from and tweens it to to over duration seconds; unscaledTime keeps the
    /// fade running while the game is paused.
    /// </summary>
    public static void FadeColor(Image image, float duration, Color from, Color to, bool unscaledTime)
    {
        image.color = from;
        image.DOColor(to, duration).SetUpdate(unscaledTime);
    }

    /// <summary>
    /// Makes the trigger call callback on the event of the given type.
    /// </summary>
    public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, VoidCallback callback)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback.AddListener(eventData => callback());
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Scrolls a vertical list down by amount of its range (normalized y is 1 at the top).
    /// </summary>
    public static void ScrollDown(ScrollRect rect, float amount)
    {
        rect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, rect.normalizedPosition.y - amount));
    }

    public static void ScrollUp(ScrollRect rect, float amount)
    {
        rect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, rect.normalizedPosition.y + amount));
    }

    /// <summary>
    /// One frame of held-button scrolling: direction 1 moves down, -1 up, speed in ranges per
    /// second.
    /// </summary>
    public static void ScrollGamepad(ScrollRect rect, int direction, float speed)
    {
        float newY = Mathf.Clamp01(rect.normalizedPosition.y - speed * Time.deltaTime * direction);
        rect.normalizedPosition = new Vector2(0f, newY);
    }
}
