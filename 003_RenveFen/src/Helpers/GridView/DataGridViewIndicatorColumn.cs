namespace RenveFen.Helpers.GridView
{
    using System.Drawing;
    using System.Windows.Forms;

    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Defines the <see cref="DataGridViewIndicatorColumn" />
    /// </summary>
    public class DataGridViewIndicatorColumn : DataGridViewTextBoxColumn
    {
        #region Fields

        protected Color _indicatorColour;

        protected Color _textColour;

        protected string _indicatorText;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the IndicatorColour
        /// </summary>
        public Color IndicatorColour
        {
            get { return _indicatorColour; }
            // Setting this only stores the value; the cell template and existing cells keep the
            // colour they were given at construction.
            set { _indicatorColour = value; }
        }

        /// <summary>
        /// Gets or sets the TextColour
        /// </summary>
        public Color TextColour
        {
            get { return _textColour; }
            set { _textColour = value; }
        }

        /// <summary>
        /// Gets or sets the IndicatorText
        /// </summary>
        public string IndicatorText
        {
            get { return _indicatorText; }
            // Only stored here; cells already created keep the text they were given.
            set { _indicatorText = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewIndicatorColumn"/> class.
        /// Use the built in template when the class is constructed.
        /// Once the colours are set then this will be overridden.
        /// </summary>
        public DataGridViewIndicatorColumn()
        {
            // Fields stay at their defaults (Color.Empty and null text), and the template cell
            // keeps its own built-in settings.
            this.CellTemplate = new DataGridViewIndicatorCell();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewIndicatorColumn"/> class.
        /// Use the constructor that allows the user to define the colours within the cell,
        /// or to allow the indicator character to be distinct to the foreground colour
        /// </summary>
        /// <param name="iColour">Indicator Colour <see cref="Color"/></param>
        /// <param name="tColour">Text Colour <see cref="Color"/></param>
        /// <param name="iChar">Indicator Character <see cref="string"/></param>
        public DataGridViewIndicatorColumn(Color iColour, Color tColour, string iChar)
        {
            _indicatorColour = iColour;
            _textColour = tColour;
            _indicatorText = iChar;

            
            // The template cell is cloned for each new row, so these values become the defaults
            // for cells created after this point.
            DataGridViewIndicatorCell indCell  = new DataGridViewIndicatorCell()
            {
                IndicatorColour = _indicatorColour,
                IndicatorTextColour = _textColour,
                IndicatorText = _indicatorText
            };

            // Assigning the template last ensures it carries all three values before any row
            // clones it.
            this.CellTemplate = indCell;
        }
        #endregion
    }
}
