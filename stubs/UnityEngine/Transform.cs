// Stand-in for UnityEngine.Transform (Unity engine): parent, ordered children, position, scale and rotation.
// Positions ignore rotation: world position = parent position + parent scale * local position.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every parent change goes through Detach and Attach, which keep EngineLoop.roots listing
    /// parentless non-asset objects; Reparent then wakes or disables the object through Lifecycle.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;
        internal Vector3 scale = Vector3.one;
        internal Quaternion rot = Quaternion.identity;
        internal Vector3 euler = Vector3.zero;

        internal Transform()
        {
        }

        public Transform parent => parentT;

        public int childCount => children.Count;

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Vector3 localScale
        {
            get => scale;
            set => scale = value;
        }

        public Quaternion rotation
        {
            get => rot;
            set => rot = value;
        }

        internal Vector3 lossyScale => parentT is null ? scale : Mul(parentT.lossyScale, scale);

        public Vector3 position
        {
            get => parentT is null ? localPos : parentT.position + Mul(parentT.lossyScale, localPos);
            set => localPos = parentT is null ? value : Div(value - parentT.position, parentT.lossyScale);
        }

        /// <summary>The i-th child; a placeholder asked for a child it lacks adds blank ones.</summary>
        public Transform GetChild(int index)
        {
            // Unlike Unity, which throws for an index past the last child, a placeholder grows
            // blank children up to that index.
            while (go.placeholder && index >= children.Count)
            {
                var child = new GameObject("child" + children.Count, false) { placeholder = true };
                child.rect.Attach(this);
            }
            return children[index];
        }

        /// <summary>Moves under parent keeping the world position and scale.</summary>
        public void SetParent(Transform parent)
        {
            Vector3 pos = position;
            Vector3 lossy = lossyScale;
            Reparent(parent);
            position = pos;
            scale = parentT is null ? lossy : Div(lossy, parentT.lossyScale);
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                child.SetParent(null);
            }
        }

        public void SetAsLastSibling()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT.children.Add(this);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // Angles add up as stored Euler values, and setting rotation leaves them unchanged,
            // unlike Unity, which turns the current rotation.
            euler = euler + new Vector3(xAngle, yAngle, zAngle);
            rot = Quaternion.Euler(euler.x, euler.y, euler.z);
        }

        public void Translate(float x, float y, float z)
        {
            position = position + new Vector3(x, y, z);
        }

        /// <summary>Changes the parent keeping local values, with OnEnable/OnDisable if activity in the hierarchy changes.</summary>
        internal void Reparent(Transform parent)
        {
            if (ReferenceEquals(parent, parentT))
            {
                // As the engine's, a child set to its own parent again becomes the last sibling.
                SetAsLastSibling();
                return;
            }
            bool was = go.activeInHierarchy;
            Detach();
            Attach(parent);
            bool now = go.activeInHierarchy;
            if (!was && now)
            {
                Lifecycle.Activate(go);
            }
            else if (was && !now)
            {
                Lifecycle.Deactivate(go);
            }
        }

        internal void Detach()
        {
            if (parentT is null)
            {
                EngineLoop.roots.Remove(go);
            }
            else
            {
                parentT.children.Remove(this);
            }
            parentT = null;
        }

        internal void Attach(Transform parent)
        {
            parentT = parent;
            if (parent is null)
            {
                if (!go.asset)
                {
                    EngineLoop.roots.Add(go);
                }
            }
            else
            {
                parent.children.Add(this);
            }
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }
}
