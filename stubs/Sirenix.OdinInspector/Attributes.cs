// Stand-in for Sirenix Odin Inspector's attributes (empty; no editor here).
using System;

namespace Sirenix.OdinInspector
{
    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// Drops its argument, as every constructor here does; Odin's own attributes keep theirs,
        /// such as TitleAttribute's Title.
        /// </summary>
        public TitleAttribute(string title)
        {
        }
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group)
        {
        }
    }

    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message)
        {
        }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string memberName, object optionalValue = null)
        {
        }
    }

    public class MinValueAttribute : Attribute
    {
        public MinValueAttribute(double minValue)
        {
        }
    }

    public class MaxValueAttribute : Attribute
    {
        public MaxValueAttribute(double maxValue)
        {
        }
    }

    public class SuffixLabelAttribute : Attribute
    {
        public SuffixLabelAttribute(string label)
        {
        }
    }

    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text)
        {
        }
    }
}
