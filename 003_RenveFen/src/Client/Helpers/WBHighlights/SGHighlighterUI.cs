/*
 * Defines an empty UI class that has only a default constructor, plus a plain record of public
 * fields describing one highlight: a rectangle, two coordinate pairs, two fill colours, flags, a
 * count and tooltip text.
 */
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using SourceGrid;
using RenveFen.Data;
using DevExpress.XtraEditors;
using System.Drawing;
using DevExpress.Utils;
using SourceGrid.Cells;

namespace RenveFen.Client.Helpers.WBHighlights
{
    class SGHighlighterUI
    {
        public SGHighlighterUI()
        {

        }
    }

    public class HighlightDefinitionRecord
    {
        public Rectangle rectangle;
        public double xpos;
        public double ypos;
        public double xpos2;
        public double ypos2;
        /// <summary>
        /// Color.FromArgb takes alpha first: colour1 defaults to grey 100 at alpha 125, and colour2
        /// to a lighter grey 150 at alpha 200.
        /// </summary>
        public Color colour1 = Color.FromArgb(125, 100, 100, 100);
        public Color colour2 = Color.FromArgb(200, 150, 150, 150);
        public bool DrawBackground;
        public bool ismappable;
        public bool islookup;
        public bool isopengrouping;
        public bool isclosinggrouping;
        public bool hasattachment;
        public bool ismapped;

        public bool isComment;
        public bool isCommentValidated;
        public bool CanCommentValidate;

        public int mappedCount;
        /// <summary>
        /// Starts empty rather than null. ForeColour has no initialiser and stays Color.Empty until
        /// set.
        /// </summary>
        public string ToolTipText = "";
        public Color ForeColour;
    }
}
