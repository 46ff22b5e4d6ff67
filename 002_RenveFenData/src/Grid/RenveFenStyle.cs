using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid
{
    /// <summary>
    /// This represents a Cell Style used in the RenveFen Grid.
    /// </summary>
    /// <remarks>
    /// All Parameters in this class are <see cref="Nullable"/>. This means that you can freely set any
    /// style for any cell, however you wont specify any style parameter that you dont want to change.
    /// Alot easier than specifying styles for all cells, all the time.
    /// </remarks>
    public class RenveFenStyle : XmlObject, IComparable<RenveFenStyle>
    {
        /// <summary>
        /// Name of the style used only when adding a style to the RenveFenStyleRepository.
        /// </summary>
        public string Name;

        /// <summary>
        /// Full name (including hierarchy) of style (e.g. MyStyle/SubStyle/SubSubStyle).
        /// </summary>
        /// <remarks>
        /// Used in <see cref="RenveFen.Utilities.RenveFenStyleRepository"/> to create an internal lookup dictionary and, provides extra fallbacks to parent styles
        /// </remarks>
        public string FullName;

        /// <summary>
        /// Name of the font to use.
        /// </summary>
        public string FontName;

        /// <summary>
        /// Size of the font to use.
        /// </summary>
        public int FontSize;

        /// <summary>
        /// Style of the font to use.
        /// </summary>
        public System.Drawing.FontStyle? FontStyle;

        /// <summary>
        /// Colour of the font.
        /// </summary>
        public Color? FontColour;

        /// <summary>
        /// Background colour of the cell.
        /// </summary>
        public Color? BackgroundColour;

        /// <summary>
        /// Alignment of the text in the cell.
        /// </summary>
        public DataGridViewContentAlignment? Alignment;

        /// <summary>
        /// Format definition of the text in the cell.
        /// </summary>
        public string Format;

        /// <summary>
        /// Padding width-wise (left side)
        /// </summary>
        public int? PadLeft;

        /// <summary>
        /// Padding height-wise (on top)
        /// </summary>
        public int? PadTop;

        /// <summary>
        /// Padding width-wise (right side)
        /// </summary>
        public int? PadRight;

        /// <summary>
        /// Padding height-wise (on bottom)
        /// </summary>
        public int? PadBottom;

        /// <inheritdoc />
        public RenveFenStyle() : base("s")
        {
            // Font name and size are the only values given defaults; every nullable setting stays
            // null so it does not override anything.
            FontName = "Arial";
            // FontSize is a plain int, so it always carries a value, 8 unless changed.
            FontSize = 8;
        }

        /// <inheritdoc />
        public int CompareTo(RenveFenStyle other)
        {
            // Orders styles by Name with culture-invariant rules; a null Name sorts before any
            // other name. Other must not be null.
            return string.Compare(Name, other.Name, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="RenveFenStyle"/>s used in the RenveFen Grid.
    /// </summary>
    public class RenveFenStyleList : XmlList<RenveFenStyle>
    {
        /// <inheritdoc />
        public RenveFenStyleList() : base("sl")
        {
        }

        /// <inheritdoc />
        public RenveFenStyleList(IList<RenveFenStyle> styles) : base("sl", styles)
        {
        }

        /// <summary>
        /// Allows indexing into the <see cref="RenveFenStyleList"/> by the name of the style.
        /// </summary>
        /// <param name="index">Name of the style</param>
        /// <returns>The style with the provided name</returns>
        public RenveFenStyle this[string index]
        {
            get
            {
                // Matching is exact and case-sensitive; with duplicate names only the first is
                // returned.
                var result = this.FirstOrDefault(i => i.Name == index);
                // An unknown name throws instead of returning null, so callers must use a name
                // that is present.
                if (result == null) throw new ArgumentException($"Invalid style name: {index}");
                return result;
            }
            set
            {
                // The setter only replaces an existing style; it never adds a new one.
                var found = false;
                for (var i = 0; i < Count; i++)
                {
                    if (this[i].Name != index) continue;
                    // The stored style is swapped in place at the same position, and only the
                    // first match is replaced. The new value's own Name is not checked against the
                    // index.
                    this[i] = value;
                    found = true;
                    break;
                }

                // Assigning to a name that is not in the list throws, just as reading one does.
                if (!found) throw new ArgumentException($"Invalid style name: {index}");
            }
        }
    }

}
