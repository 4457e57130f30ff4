// Working replacement for Panda BT (Panda): marks the methods, fields and properties a tree script may call.
using System;

namespace Panda
{
    /// <summary>
    /// A bool method, field or property is a task that succeeds or fails at once; a void method is
    /// a task that keeps running until it calls Task.current.Succeed, Fail or Complete.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class TaskAttribute : Attribute
    {
    }
}
