// Stand-in for UnityEngine's Android bridge (AndroidJavaClass, AndroidJavaObject,
// AndroidJavaRunnable): this player is a desktop one with no Java VM, so using it throws; the game
// only reaches it when Application.platform is Android.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw no_vm(); }
        protected AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) { throw no_vm(); }
        public T Call<T>(string methodName, params object[] args) { throw no_vm(); }
        public T GetStatic<T>(string fieldName) { throw no_vm(); }
        /// <summary>
        /// Empty here; Unity's frees the underlying Java reference.
        /// </summary>
        public void Dispose() { }
        internal static Exception no_vm() { return new NotSupportedException("No Android Java VM in this player"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw no_vm(); }
    }
}
