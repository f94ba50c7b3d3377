// Stand-ins for the Unity engine's Inspector attributes: Header, HideInInspector, SerializeField.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>Not shown in the Inspector: the placeholder wiring leaves it alone.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    /// <summary>A non-public field the Inspector shows and the engine serializes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
