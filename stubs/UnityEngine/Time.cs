// Stand-ins for UnityEngine.Time, the coroutine handles and yield instructions, and the
// attributes the scripts put on their fields.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Engine.time_; } }
        public static float deltaTime { get { return Engine.delta_time_; } }
        public static float unscaledDeltaTime { get { return Engine.unscaled_delta_time_; } }
        public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return Engine.frame_count_; } }
        public static float timeScale { get { return Engine.time_scale_; } set { Engine.time_scale_ = value; } }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done_;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds_;
        public WaitForSeconds(float seconds) { seconds_ = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until_;
        /// <summary>
        /// The deadline is fixed when the object is built, so assigning waitTime later changes
        /// nothing; Unity works out the deadline from waitTime when the wait is first checked.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; until_ = Engine.realtime + time; }
        public float waitTime { get; set; }
        public override bool keepWaiting { get { return Engine.realtime < until_; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate_;
        public WaitUntil(Func<bool> predicate) { predicate_ = predicate; }
        public override bool keepWaiting { get { return !predicate_(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate_;
        public WaitWhile(Func<bool> predicate) { predicate_ = predicate; }
        public override bool keepWaiting { get { return predicate_(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only 0 or 1, and nothing in this stub reads allowSceneActivation; in
        /// Unity progress can take values in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>A component whose text the screen dump prints.</summary>
    public interface IScreenText
    {
        string ScreenText { get; }
    }
}
