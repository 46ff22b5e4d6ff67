/*
 * Describes how a spreadsheet cell looks: a fill pattern, a pattern colour, and a line style and
 * weight for each of the four borders, all as SpreadsheetGear types. Callers either build their
 * own instance through the settable properties or read one of four shared presets built once in
 * the static constructor. Every preset has a Gray75 fill and medium continuous borders on all
 * sides, and they differ only in pattern colour. The presets are shared objects with public
 * setters, so a change to one of their properties is seen by every caller that reads that preset.
 */
namespace RenveFen.Helpers.Objects
{
    using Tracer.Serilog.Adapters;

    /// <summary>
    /// Plain mutable holder with no validation. Each property stores and returns exactly the value
    /// it is given, so any mix of pattern and border settings is accepted.
    /// </summary>
    internal class CellState
    {
        /// <summary>
        /// Logger for this type, obtained through the adapter's log manager when the static
        /// constructor runs.
        /// </summary>
        private static readonly LoggerAdapter Logger;
        /// <summary>
        /// Preset with a YellowGreen pattern colour. The readonly modifier fixes only which object
        /// the field refers to, not that object's property values.
        /// </summary>
        public static readonly CellState MarkedState;
        public static readonly CellState ReconState;
        public static readonly CellState OBState;
        public static readonly CellState BGAndMappedState;
        /// <summary>
        /// Backing fields. On an instance made without an initializer, each one holds the default
        /// of its type until its property is set.
        /// </summary>
        private SpreadsheetGear.Pattern fPattern;
        private SpreadsheetGear.Color fPatternColour;
        private SpreadsheetGear.LineStyle fBorderTopStyle;
        private SpreadsheetGear.BorderWeight fBorderTopWeight;
        private SpreadsheetGear.LineStyle fBorderRightStyle;
        private SpreadsheetGear.BorderWeight fBorderRightWeight;
        private SpreadsheetGear.LineStyle fBorderBottomStyle;
        private SpreadsheetGear.BorderWeight fBorderBottomWeight;
        private SpreadsheetGear.LineStyle fBorderLeftStyle;
        private SpreadsheetGear.BorderWeight fBorderLeftWeight;

        /// <summary>
        /// Runs once, before the first use of any static member or the creation of the first
        /// instance, so the four presets are always built when they are read. Each preset is made
        /// by the parameterless constructor, followed by its initializer's ten setter calls.
        /// </summary>
        static CellState()
        {
            Logger = LogManagerAdapter.GetLogger(typeof (CellState));

            MarkedState = new CellState
            {
                Pattern = SpreadsheetGear.Pattern.Gray75,
                PatternColour = SpreadsheetGear.Colors.YellowGreen,
                BorderTopStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderTopWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderRightStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderRightWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderBottomStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderBottomWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderLeftStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderLeftWeight = SpreadsheetGear.BorderWeight.Medium
            };

            // Same settings as MarkedState except that the pattern colour is PaleVioletRed.
            ReconState = new CellState
            {
                Pattern = SpreadsheetGear.Pattern.Gray75,
                PatternColour = SpreadsheetGear.Colors.PaleVioletRed,
                BorderTopStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderTopWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderRightStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderRightWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderBottomStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderBottomWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderLeftStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderLeftWeight = SpreadsheetGear.BorderWeight.Medium
            };

            // Same settings as MarkedState except that the pattern colour is BlueViolet.
            OBState = new CellState
            {
                Pattern = SpreadsheetGear.Pattern.Gray75,
                PatternColour = SpreadsheetGear.Colors.BlueViolet,
                BorderTopStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderTopWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderRightStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderRightWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderBottomStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderBottomWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderLeftStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderLeftWeight = SpreadsheetGear.BorderWeight.Medium
            };

            // Same settings as MarkedState except that the pattern colour is BurlyWood.
            BGAndMappedState = new CellState
            {
                Pattern = SpreadsheetGear.Pattern.Gray75,
                PatternColour = SpreadsheetGear.Colors.BurlyWood,
                BorderTopStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderTopWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderRightStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderRightWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderBottomStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderBottomWeight = SpreadsheetGear.BorderWeight.Medium,
                BorderLeftStyle = SpreadsheetGear.LineStyle.Continuous,
                BorderLeftWeight = SpreadsheetGear.BorderWeight.Medium
            };
        }

        public SpreadsheetGear.Pattern Pattern
        {
            get => fPattern;
            set => fPattern = value;
        }

        /// <summary>
        /// Colour used together with Pattern. It is the only setting that tells the presets apart.
        /// </summary>
        public SpreadsheetGear.Color PatternColour
        {
            get => fPatternColour;
            set => fPatternColour = value;
        }

        /// <summary>
        /// Each side has a style property and a weight property, set independently of each other.
        /// Copying a state therefore means copying both for all four sides, ten values in all once
        /// the pattern and its colour are counted.
        /// </summary>
        public SpreadsheetGear.LineStyle BorderTopStyle
        {
            get => fBorderTopStyle;
            set => fBorderTopStyle = value;
        }

        public SpreadsheetGear.BorderWeight BorderTopWeight
        {
            get => fBorderTopWeight;
            set => fBorderTopWeight = value;
        }

        public SpreadsheetGear.LineStyle BorderRightStyle
        {
            get => fBorderRightStyle;
            set => fBorderRightStyle = value;
        }

        public SpreadsheetGear.BorderWeight BorderRightWeight
        {
            get => fBorderRightWeight;
            set => fBorderRightWeight = value;
        }

        public SpreadsheetGear.LineStyle BorderBottomStyle
        {
            get => fBorderBottomStyle;
            set => fBorderBottomStyle = value;
        }

        public SpreadsheetGear.BorderWeight BorderBottomWeight
        {
            get => fBorderBottomWeight;
            set => fBorderBottomWeight = value;
        }

        public SpreadsheetGear.LineStyle BorderLeftStyle
        {
            get => fBorderLeftStyle;
            set => fBorderLeftStyle = value;
        }

        /// <summary>
        /// Last of the ten stored settings. No property is derived from another, so nothing has to
        /// be kept consistent between them.
        /// </summary>
        public SpreadsheetGear.BorderWeight BorderLeftWeight
        {
            get => fBorderLeftWeight;
            set => fBorderLeftWeight = value;
        }
    }
}
