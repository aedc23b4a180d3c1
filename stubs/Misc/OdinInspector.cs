// Stand-in for the Odin Inspector plugin (Sirenix.OdinInspector): editor-only attributes with no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Only Small is defined here, while Odin's enum also offers Medium, Large and Gigantic.
    /// </summary>
    public enum ButtonSizes
    {
        Small
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group, float width)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ButtonGroupAttribute : Attribute
    {
        public ButtonGroupAttribute(string group)
        {
        }
    }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name, ButtonSizes buttonSize = ButtonSizes.Small)
        {
        }
    }

    public class HideLabelAttribute : Attribute
    {
    }

    public class PropertyTooltipAttribute : Attribute
    {
        public PropertyTooltipAttribute(string tooltip)
        {
        }
    }
}
