// Stand-in for UnityEngine's 2D physics: colliders give axis-aligned bounds from their size,
// offset and the object's position and scale; OverlapPoint, OverlapCollider, IsTouching and OnTriggerEnter2D
// are computed from those bounds. Layers are named by LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable]
    public struct Bounds
    {
        Vector3 center_, extents_;
        public Bounds(Vector3 center, Vector3 size) { center_ = center; extents_ = size * 0.5f; }
        public Vector3 center { get { return center_; } set { center_ = value; } }
        public Vector3 size { get { return extents_ * 2f; } set { extents_ = value * 0.5f; } }
        public Vector3 extents { get { return extents_; } set { extents_ = value; } }
        public Vector3 min { get { return center_ - extents_; } }
        public Vector3 max { get { return center_ + extents_; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
        public bool Contains(Vector3 p)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed list, so "Player" is layer 8 and "Enemies" layer 9,
        /// whereas Unity reads them from the project's settings.
        /// </summary>
        static readonly List<string> names_ = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Enemies" };
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string layerName) { return names_.IndexOf(layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useDepth;
        public LayerMask layerMask;
        public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        protected virtual Vector2 local_size { get { return Vector2.one; } }

        /// <summary>
        /// Rotation is ignored and every shape, circles and capsules included, becomes one
        /// axis-aligned box; Unity's overlap tests use the collider's real rotated shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(center, new Vector3(Mathf.Abs(local_size.x * scale.x), Mathf.Abs(local_size.y * scale.y), 0));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        /// <summary>The active colliders (passing the filter) whose bounds overlap this one's.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D other in Engine.ActiveColliders())
            {
                if (count >= results.Length)
                    break;
                if (other == this || !passes(contactFilter, other) || !overlaps(other))
                    continue;
                results[count++] = other;
            }
            return count;
        }

        /// <summary>
        /// This is a bounds test made at the moment of the call; Unity's IsTouching reports
        /// contacts found by the last physics step.
        /// </summary>
        public bool IsTouching(Collider2D collider)
        {
            return overlaps(collider);
        }

        static bool passes(ContactFilter2D filter, Collider2D other)
        {
            // useDepth is ignored here, unlike Unity's filter.
            if (!filter.useTriggers && other.isTrigger)
                return false;
            return !filter.useLayerMask || (filter.layerMask.value & (1 << other.gameObject.layer)) != 0;
        }

        internal bool overlaps(Collider2D other)
        {
            Bounds a = bounds, b = other.bounds;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Vector2 local_size { get { return size; } }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Vector2 local_size { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        protected override Vector2 local_size { get { return new Vector2(radius * 2f, radius * 2f); } }
    }
}
