// Working replacement for Panda BT (Panda): the [Task] attribute and the state of the task being ticked.
using System;

namespace Panda
{
    /// <summary>A bool method, field or property ends at once; a void method runs until it calls Succeed, Fail or Complete.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
    public class TaskAttribute : Attribute
    {
    }

    /// <summary>One per task node: item stays with it; isStarting is true on its first tick after a (re)start.</summary>
    public sealed class Task
    {
        public static Task current { get; internal set; }
        public static bool isInspected => false;
        public bool isStarting { get; internal set; }
        public object item { get; set; }
        public string debugInfo { get; set; }

        internal bool? status; // null while running

        public void Succeed() => status = true;
        public void Fail() => status = false;
        public void Complete(bool succeed) => status = succeed;
    }
}
