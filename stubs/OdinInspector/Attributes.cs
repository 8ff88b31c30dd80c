// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): they only shape Unity's
// inspector, which does not exist here, so they carry their arguments and do nothing.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1f)
        {
            Color = new UnityEngine.Color(r, g, b, a);
        }

        public UnityEngine.Color Color { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class PropertyTooltipAttribute : Attribute
    {
        public PropertyTooltipAttribute(string tooltip)
        {
            Tooltip = tooltip;
        }

        public string Tooltip { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group)
        {
            GroupID = group;
        }

        public string GroupID { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tab)
        {
            TabName = tab;
        }

        public string TabName { get; }
    }

    // An inspector button that calls the method it marks.
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
