// Stand-in for EasyEditor (inspector layout attributes): plain stand-in, attributes only; they change nothing at run time.
using System;

namespace EasyEditor
{
    public enum MessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>Shows a field in the inspector, or a method as a button.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorAttribute : Attribute
    {
        public string group;
        public int order;
    }

    /// <summary>Starts a row of fields laid out side by side.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class BeginHorizontalAttribute : Attribute
    {
    }

    /// <summary>Ends the row started by BeginHorizontal.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class EndHorizontalAttribute : Attribute
    {
    }

    /// <summary>Shows the member only while the named member equals the value.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class VisibilityAttribute : Attribute
    {
        public string id;
        public object value;

        public VisibilityAttribute(string id, object value)
        {
            this.id = id;
            this.value = value;
        }
    }

    /// <summary>Shows the member without letting it be edited.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    /// <summary>A help box above the member, shown while the named method returns true (always
    /// when no method is given).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class MessageAttribute : Attribute
    {
        public string text;
        public MessageType messageType = MessageType.Info;
        public string method;

        public MessageAttribute()
        {
        }

        public MessageAttribute(string text)
        {
            this.text = text;
        }
    }
}
