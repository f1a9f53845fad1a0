// Stand-in for UnityEngine.Transform and RectTransform: a parent/child tree with local and world
// positions, rotations and scales (every object carries a RectTransform, as UI objects do).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children_ = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return parent_; } set { SetParent(value, true); } }
        public Transform root { get { return parent_ == null ? this : parent_.root; } }
        public int childCount { get { return children_.Count; } }
        public Transform GetChild(int index) { return children_[index]; }
        /// <summary>
        /// This enumerates a copy of the child list, so reparenting children inside a foreach still
        /// visits each one; Unity walks the live list by index, which can skip children.
        /// </summary>
        public IEnumerator GetEnumerator() { return new List<Transform>(children_).GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_)
                return;
            Vector3 world = position;
            Quaternion world_rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parent_ != null)
                parent_.children_.Remove(this);
            parent_ = p;
            if (p != null)
            {
                p.children_.Add(this);
                gameObject.scene_ = p.gameObject.scene_;
                gameObject.template_ = p.gameObject.template_;
            }
            if (worldPositionStays)
            {
                position = world;
                rotation = world_rot;
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now)
                Engine.Activate(gameObject);
            else if (was && !now)
                Engine.Deactivate(gameObject, true);
        }

        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
            set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
            set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); }
        }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }
        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform child in t.children_)
                    if (child.name == part) { found = child; break; }
                if (found == null)
                    return null;
                t = found;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parent_)
                if (t == p) return true;
            return false;
        }

        /// <summary>
        /// Root objects always report index 0, and SetSiblingIndex ignores them; in Unity roots
        /// have an order among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parent_ == null ? 0 : parent_.children_.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parent_ == null) return;
            parent_.children_.Remove(this);
            parent_.children_.Insert(Mathf.Clamp(index, 0, parent_.children_.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void DetachChildren()
        {
            foreach (Transform child in new List<Transform>(children_))
                child.SetParent(null);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The size comes straight from sizeDelta whatever the anchors are; in Unity sizeDelta
        /// equals the size only when anchorMin equals anchorMax, and stretched anchors add the
        /// parent's size.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
