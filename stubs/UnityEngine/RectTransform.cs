// Stand-in for UnityEngine.RectTransform (Unity engine): a UI transform with size, pivot and anchors.
// Every GameObject here has one. anchoredPosition is the local position's x and y (anchors as at the parent's pivot).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = Vector2.zero;
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPos.x, localPos.y);
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }

        /// <summary>The rectangle around the pivot, in local units.</summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        internal void CopyLayout(RectTransform from)
        {
            localPos = from.localPos;
            scale = from.scale;
            rot = from.rot;
            euler = from.euler;
            sizeDelta = from.sizeDelta;
            pivot = from.pivot;
            anchorMin = from.anchorMin;
            anchorMax = from.anchorMax;
        }
    }
}
