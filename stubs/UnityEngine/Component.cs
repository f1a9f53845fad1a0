// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component side of the
// object model, coroutines and Invoke (run by Engine's frame loop).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject game_object_;

        public GameObject gameObject { get { return game_object_; } }
        public Transform transform { get { return game_object_.transform; } }
        public override string name { get { return game_object_ != null ? game_object_.name : base.name; } set { game_object_.name = value; } }
        public string tag { get { return game_object_.tag; } set { game_object_.tag = value; } }
        public bool CompareTag(string tag) { return game_object_.CompareTag(tag); }

        public T GetComponent<T>() { return game_object_.GetComponent<T>(); }
        public Component GetComponent(Type type) { return game_object_.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return game_object_.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return game_object_.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return game_object_.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return game_object_.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return game_object_.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return game_object_.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return game_object_.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { game_object_.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { game_object_.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        internal bool awoken_;
        internal bool on_enabled_;
        internal bool started_;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value)
                    return;
                enabled_ = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabled_ && game_object_.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts even when the object is inactive; Unity refuses to start a coroutine on an
        /// inactive GameObject and logs an error instead.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = (IEnumerator)Engine.CallMethod(this, methodName, null);
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine, null, null); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, null, routine, null); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, null, null, methodName); }
        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
