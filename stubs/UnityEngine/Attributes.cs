// Stand-in for UnityEngine's serialization and inspector attributes: plain markers, no editor behind them.
using System;

namespace UnityEngine
{
    /// <summary>Marks a non-public field as serialized (JsonUtility honours it).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Hides a member from the inspector; no effect here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>Inspector heading shown above a field; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>Inspector slider limits for a numeric field; values are not clamped here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>Makes scene-view clicks select this object rather than a child; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelectionBaseAttribute : Attribute
    {
    }
}
