/*
 * Holds one named display style: font, colours, cell alignment, a format string and four optional
 * paddings, with the key "s" passed to the XmlObject base. Styles sort by Name, which is also the
 * key StyleList uses to find them.
 */
using DevExpress.Utils;
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Grid
{
    public class Style : XmlObject, IComparable<Style>
    {
        public string Name;
        public string FullName;

        public string FontName;
        public int FontSize;
        public FontStyle? FontStyle;
        public Color? FontColour;

        public Color? BackgroundColour;

        public DataGridViewContentAlignment? Alignment;
        public string Format;

        public int? PadLeft;
        public int? PadTop;
        public int? PadRight;
        public int? PadBottom;

        /// <summary>
        /// Only the font name and size get defaults (Arial at 8); every nullable field starts as
        /// null.
        /// </summary>
        public Style()
            : base("s")
        {
            FontName = "Arial";
            FontSize = 8;
        }

        /// <summary>
        /// Orders by Name using invariant-culture comparison; other must be non-null, since its
        /// Name is read directly.
        /// </summary>
        public int CompareTo(Style other)
        {
            return string.Compare(Name, other.Name, StringComparison.InvariantCulture);
        }
    }
}
