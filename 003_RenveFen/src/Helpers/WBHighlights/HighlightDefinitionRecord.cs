/*
 * Holds the drawing and state data for one highlight in mutable public fields: two colours, a
 * rectangle, two coordinate pairs, tooltip text, flags and a mapped count.
 */
using System.Drawing;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.WBHighlights {
    public class HighlightDefinitionRecord {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(HighlightDefinitionRecord));

        public Color colour1;
        public Color colour2;
        public Rectangle rectangle;
        public double xpos;
        public double ypos;
        public double xpos2;
        public double ypos2;
        public string ToolTipText;
        public bool DrawBackground;
        public bool ismappable;
        public bool islookup;
        public bool isopengrouping;
        public bool isclosinggrouping;
        public bool hasattachment;
        public bool isComment;
        public bool isCommentValidated;
        public bool CanCommentValidate;
        public int mappedCount;

        public HighlightDefinitionRecord() {
            // Both defaults are grey, but colour2 is lighter (150 against 100 per channel) and
            // more opaque (alpha 200 against 125).
            colour1     = Color.FromArgb(125, 100, 100, 100);
            colour2     = Color.FromArgb(200, 150, 150, 150);
            // Tooltip text starts empty rather than null, while the other fields keep their type
            // defaults.
            ToolTipText = "";
        }
    }
}
