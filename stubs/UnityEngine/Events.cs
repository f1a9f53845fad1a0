// Stand-in for UnityEngine.Events: UnityEvent and UnityAction keep their listeners and call them.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners_ = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners_.Add(call); }
        public void RemoveListener(UnityAction call) { listeners_.Remove(call); }
        public void RemoveAllListeners() { listeners_.Clear(); }
        /// <summary>
        /// Only listeners added with AddListener are called here; Unity's UnityEvent also calls
        /// persistent listeners set in the Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction a in new List<UnityAction>(listeners_))
                a();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners_ = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners_.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners_.Remove(call); }
        public void RemoveAllListeners() { listeners_.Clear(); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in new List<UnityAction<T0>>(listeners_))
                a(arg0);
        }
    }
}
