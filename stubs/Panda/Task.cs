// Working replacement for Panda BT (Panda): the state of one task node, seen by the [Task] member it calls.
namespace Panda
{
    internal enum Status
    {
        Ready,
        Running,
        Succeeded,
        Failed
    }

    /// <summary>
    /// One per task leaf of a compiled tree. <see cref="item"/> stays with the node between ticks
    /// (and across restarts); <see cref="isStarting"/> is true on the first tick after the node
    /// was (re)started.
    /// </summary>
    public sealed class Task
    {
        /// <summary>The task being ticked right now; null outside a tick.</summary>
        public static Task current { get; internal set; }

        /// <summary>No inspector here, so never inspected.</summary>
        public static bool isInspected
        {
            get { return false; }
        }

        public bool isStarting { get; internal set; }

        public object item { get; set; }

        public string debugInfo { get; set; }

        internal Status status = Status.Ready;

        public void Succeed()
        {
            status = Status.Succeeded;
        }

        public void Fail()
        {
            status = Status.Failed;
        }

        public void Complete(bool succeed)
        {
            status = succeed ? Status.Succeeded : Status.Failed;
        }
    }
}
