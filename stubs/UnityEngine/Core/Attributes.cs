// Stand-in for Unity's engine (UnityEngine): the inspector and serialization attributes the scripts carry.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public sealed class SelectionBaseAttribute : Attribute
    {
    }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    public sealed class RequireComponent(Type requiredComponent) : Attribute
    {
        internal readonly Type m_Type = requiredComponent;
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
