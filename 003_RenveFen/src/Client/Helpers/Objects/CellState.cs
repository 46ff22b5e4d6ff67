/*
 * Describes how a spreadsheet cell is drawn: a fill pattern with its colour, and a line style and
 * weight for each of the four borders. The static constructor builds four shared presets, each a
 * solid fill in its own colour, which callers can read and apply.
 */
using System.Drawing;
using DevExpress.Spreadsheet;

namespace RenveFen.Client.Helpers.Objects;

/// <summary>
///     NB: This class has been created because the one provided by Devex, "SampleSpreadsheetApp.Helpers.CellState",
///     is marked as private and can't be consumed by 3rd parties.
/// </summary>
internal class CellState
{
    /// <summary>
    /// Readonly fixes only which object each preset field refers to. Its properties can still be
    /// set, so a change made through one of them is seen by every later reader.
    /// </summary>
    public static readonly CellState MarkedState;
    public static readonly CellState ReconState;
    public static readonly CellState OBState;
    public static readonly CellState BGAndMappedState;

    /// <summary>
    /// The pattern and its colour together describe the fill. The presets pair Solid with a named
    /// colour.
    /// </summary>
    private PatternType _pattern;

    private Color _patternColour;

    /// <summary>
    /// Each side has a matching style and weight pair. The weight is a plain int that no code here
    /// checks against any range.
    /// </summary>
    private BorderLineStyle _borderTopStyle;

    private int _borderTopWeight;

    private BorderLineStyle _borderRightStyle;

    private int _borderRightWeight;

    private BorderLineStyle _borderBottomStyle;

    private int _borderBottomWeight;

    private BorderLineStyle _borderLeftStyle;

    private int _borderLeftWeight;

    public PatternType Pattern
    {
        get { return _pattern; }
        set { _pattern = value; }
    }

    public Color PatternColour
    {
        get { return _patternColour; }
        set { _patternColour = value; }
    }

    public BorderLineStyle BorderTopStyle
    {
        get { return _borderTopStyle; }
        set { _borderTopStyle = value; }
    }

    public int BorderTopWeight
    {
        get { return _borderTopWeight; }
        set { _borderTopWeight = value; }
    }

    public BorderLineStyle BorderRightStyle
    {
        get { return _borderRightStyle; }
        set { _borderRightStyle = value; }
    }

    public int BorderRightWeight
    {
        get { return _borderRightWeight; }
        set { _borderRightWeight = value; }
    }

    public BorderLineStyle BorderBottomStyle
    {
        get { return _borderBottomStyle; }
        set { _borderBottomStyle = value; }
    }

    public int BorderBottomWeight
    {
        get { return _borderBottomWeight; }
        set { _borderBottomWeight = value; }
    }

    public BorderLineStyle BorderLeftStyle
    {
        get { return _borderLeftStyle; }
        set { _borderLeftStyle = value; }
    }

    public int BorderLeftWeight
    {
        get { return _borderLeftWeight; }
        set { _borderLeftWeight = value; }
    }

    /// <summary>
    /// Runs once, before the class is first used. Each preset sets only Pattern and PatternColour,
    /// so all eight border fields keep their default values.
    /// </summary>
    static CellState()
    {
        MarkedState = new CellState
        {
            Pattern = PatternType.Solid,
            PatternColour = Color.YellowGreen
        };
        ReconState = new CellState
        {
            Pattern = PatternType.Solid,
            PatternColour = Color.PaleVioletRed
        };
        OBState = new CellState
        {
            Pattern = PatternType.Solid,
            PatternColour = Color.BlueViolet
        };
        BGAndMappedState = new CellState
        {
            Pattern = PatternType.Solid,
            PatternColour = Color.BurlyWood
        };
    }
}
