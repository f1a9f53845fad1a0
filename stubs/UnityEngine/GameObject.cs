// Stand-in for UnityEngine.GameObject: components, active state (with the life cycle calls that
// activation makes), the transform tree, Find by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components_ = new List<Component>();
        internal bool active_self_ = true;
        internal bool template_;
        internal string scene_;
        readonly Transform transform_;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object here gets a RectTransform, so casting any transform to RectTransform
            // succeeds; in Unity only UI objects carry a RectTransform and others get a plain
            // Transform.
            transform_ = new RectTransform();
            transform_.game_object_ = this;
            components_.Add(transform_);
            Engine.Register(this);
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform { get { return transform_; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return active_self_; } }
        public bool activeInHierarchy
        {
            get { return active_self_ && (transform_.parent == null || transform_.parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// A plain string comparison, so a tag that is not defined in the project just gives false
        /// here, whereas Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (active_self_ == value)
                return;
            bool was = activeInHierarchy;
            active_self_ = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Engine.Activate(this);
            else if (was && !now)
                Engine.Deactivate(this, true);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform_;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.game_object_ = this;
            components_.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components_)
                if (!c.destroyed_ && type.IsInstanceOfType(c))
                    return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components_)
                if (!c.destroyed_ && c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            collect(list, includeInactive);
            return list.ToArray();
        }
        void collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform_.children_)
                child.gameObject.collect(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            // Climbs from this object to the root without checking active state, so a component on
            // an inactive parent is still returned here; Unity's GetComponentInParent without
            // includeInactive skips inactive objects.
            for (Transform t = transform_; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        /// <summary>The active object of that name (or path "a/b").</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name != path[path.Length - 1] || !go.activeInHierarchy)
                    continue;
                Transform t = go.transform_;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; --i)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match)
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value); }
    }
}
