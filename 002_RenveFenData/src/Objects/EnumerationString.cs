using System;

namespace RenveFen.Data.Objects
{
    /// <summary>
    /// A fixed value named by a string (for example a formula template), with a display name. The
    /// display name is what lists and combo boxes show.
    /// </summary>
    public abstract class EnumerationString
    {
        protected EnumerationString()
        {
        }

        protected EnumerationString(string value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public string Value { get; set; }

        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
