// Stand-in for EasyEditor (inspector layout attributes): plain stand-in, attributes only; they change nothing at run time.
using System;

namespace EasyEditor
{
    public enum MessageType { Info, Warning }

    /// <summary>Shows a field in the inspector, or a method as a button.</summary>
    public sealed class InspectorAttribute : Attribute
    {
        public string group;
        public int order;
    }

    public sealed class BeginHorizontalAttribute : Attribute
    {
    }

    public sealed class EndHorizontalAttribute : Attribute
    {
    }

    public sealed class VisibilityAttribute : Attribute
    {
        public VisibilityAttribute(string id, object value) { }
    }

    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    public sealed class MessageAttribute : Attribute
    {
        public string text, method;
        public MessageType messageType;

        public MessageAttribute(string text = null) { this.text = text; }
    }
}
