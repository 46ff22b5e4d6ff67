/*
 * Holds the display settings for an overview grid: colours, font family, tint settings, grid
 * sizes, icon size and image scaling. The constructor fills in defaults. Colours are stored as
 * HTML colour strings in a dictionary keyed by the name of each colour property. The read-only
 * Color properties parse that dictionary on every read, and because they are marked JsonIgnore,
 * Newtonsoft.Json persists only the dictionary. A failure in the constructor is logged and then
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Configuration;

public class OverviewSettings
{
    #region Methods Public

    public OverviewSettings()
    {
        try
        {

            // Each key is the nameof a Color property below, so renaming a property changes its
            // key, and saved dictionaries using the old name will no longer match. Values come
            // from ColorTranslator.ToHtml, for example (240, 240, 240) becomes "#F0F0F0". The 100
            // is only the initial capacity and does not limit the number of entries.
            _overviewColors = new Dictionary<string, string>(100)
                             {
                                 { nameof(NewAccrualColor), ColorTranslator.ToHtml(Color.FromArgb(177, 228, 156)) },
                                 { nameof(NewProvisionalColor), ColorTranslator.ToHtml(Color.FromArgb(135, 221, 125)) },
                                 { nameof(NewTaxReturnColor), ColorTranslator.ToHtml(Color.FromArgb(110, 215, 110)) },
                                 { nameof(NewCarbonTaxColor), ColorTranslator.ToHtml(Color.FromArgb(77, 179, 77)) },
                                 { nameof(NeedsAdjustmentColor), ColorTranslator.ToHtml(Color.FromArgb(255, 196, 230)) },
                                 { nameof(ApprovedAccrualColor), ColorTranslator.ToHtml(Color.FromArgb(177, 228, 156)) },
                                 { nameof(ApprovedProvisionalColor), ColorTranslator.ToHtml(Color.FromArgb(135, 221, 125)) },
                                 { nameof(ApprovedTaxReturnColor), ColorTranslator.ToHtml(Color.FromArgb(110, 215, 110)) },
                                 { nameof(PlaceholderColor), ColorTranslator.ToHtml(Color.FromArgb(191, 191, 191)) },
                                 { nameof(GridBackgroundColor), ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)) },
                                 { nameof(GridHeaderColor), ColorTranslator.ToHtml(Color.FromArgb(212, 222, 221)) },
                                 { nameof(GridHeaderRowColor), ColorTranslator.ToHtml(Color.FromArgb(212, 222, 221)) },
                                 { nameof(YearEndBorderColor), nameof(Color.Black) },
                                 { nameof(OverviewGridBorderColor), ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)) }
                             };

            // A default only; nothing in this class checks that the font is installed.
            _defaultFontFamilyName = "Segoe UI";

            _tintSettings = new TintSettings();

            #region Grid Elements

            // These grid defaults are plain numbers, and no unit or range is enforced here or in
            // the setters.
            _gridBorderThickness = 1;
            _columnWidth = 55;
            _maximumCompanyWidth = 400;
            _rowHeight = 28;

            _iconSize = 18;

            #endregion Grid Elements

            // Declutter, HideMonthColumn and GridNoBorderBottomThickness are not set here, so they
            // start as false, false and 0.
            _imageScaling = 1;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, ex.Message);
            // A bare throw rethrows the same exception with its original stack trace after
            // logging.
            throw;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Replacing the dictionary through this setter replaces every colour at once. If the new
    /// dictionary lacks a key, the matching Color property throws KeyNotFoundException when it is
    /// read.
    /// </summary>
    public Dictionary<string, string> OverviewColors
    {
        get
        {
            return _overviewColors;
        }
        set
        {
            _overviewColors = value;
        }
    }

    /// <summary>
    /// A stored flag only; this class does not read it.
    /// </summary>
    public bool Declutter
    {
        get
        {
            return _declutter;
        }
        set
        {
            _declutter = value;
        }
    }

    public string DefaultFontFamilyName
    {
        get
        {
            return _defaultFontFamilyName;
        }
        set
        {
            _defaultFontFamilyName = value;
        }
    }

    public TintSettings TintSettings
    {
        get
        {
            return _tintSettings;
        }
        set
        {
            _tintSettings = value;
        }
    }

    #region Colours

    // Each colour is read from OverviewColors under its own name; they are not serialized, the
    // dictionary is.
    [JsonIgnore] public Color NewAccrualColor => GetOverviewColor(nameof(NewAccrualColor));
    [JsonIgnore] public Color NewProvisionalColor => GetOverviewColor(nameof(NewProvisionalColor));
    [JsonIgnore] public Color NewTaxReturnColor => GetOverviewColor(nameof(NewTaxReturnColor));
    [JsonIgnore] public Color NewCarbonTaxColor => GetOverviewColor(nameof(NewCarbonTaxColor));
    [JsonIgnore] public Color NeedsAdjustmentColor => GetOverviewColor(nameof(NeedsAdjustmentColor));
    [JsonIgnore] public Color ApprovedAccrualColor => GetOverviewColor(nameof(ApprovedAccrualColor));
    [JsonIgnore] public Color ApprovedProvisionalColor => GetOverviewColor(nameof(ApprovedProvisionalColor));
    [JsonIgnore] public Color ApprovedTaxReturnColor => GetOverviewColor(nameof(ApprovedTaxReturnColor));
    [JsonIgnore] public Color PlaceholderColor => GetOverviewColor(nameof(PlaceholderColor));
    [JsonIgnore] public Color GridBackgroundColor => GetOverviewColor(nameof(GridBackgroundColor));
    [JsonIgnore] public Color GridHeaderColor => GetOverviewColor(nameof(GridHeaderColor));
    [JsonIgnore] public Color GridHeaderRowColor => GetOverviewColor(nameof(GridHeaderRowColor));
    [JsonIgnore] public Color YearEndBorderColor => GetOverviewColor(nameof(YearEndBorderColor));
    [JsonIgnore] public Color OverviewGridBorderColor => GetOverviewColor(nameof(OverviewGridBorderColor));

    /// <summary>
    /// Looks up and parses the colour on every call, with no caching, so edits to the dictionary
    /// show up on the next read. A missing key throws from the indexer, and FromHtml throws on text
    /// it cannot parse. Because FromHtml accepts named colours as well as hex, the "Black" entry
    /// stored for YearEndBorderColor also works.
    /// </summary>
    private Color GetOverviewColor(string key)
    {
        return ColorTranslator.FromHtml(_overviewColors[key]);
    }

    #endregion Colours

    #region Grid Elements

    public int GridBorderThickness
    {
        get
        {
            return _gridBorderThickness;
        }
        set
        {
            _gridBorderThickness = value;
        }
    }

    public bool HideMonthColumn
    {
        get
        {
            return _hideMonthColumn;
        }
        set
        {
            _hideMonthColumn = value;
        }
    }

    public int ColumnWidth
    {
        get
        {
            return _columnWidth;
        }
        set
        {
            _columnWidth = value;
        }
    }

    public int MaximumCompanyWidth
    {
        get
        {
            return _maximumCompanyWidth;
        }
        set
        {
            _maximumCompanyWidth = value;
        }
    }

    public int RowHeight
    {
        get
        {
            return _rowHeight;
        }
        set
        {
            _rowHeight = value;
        }
    }

    /// <summary>
    /// Unlike the other grid sizes, this one has no default set in the constructor, so it stays 0
    /// until it is assigned.
    /// </summary>
    public int GridNoBorderBottomThickness
    {
        get
        {
            return _gridNoBorderBottomThickness;
        }
        set
        {
            _gridNoBorderBottomThickness = value;
        }
    }

    public int IconSize
    {
        get
        {
            return _iconSize;
        }
        set
        {
            _iconSize = value;
        }
    }

    #endregion Grid Elements

    /// <summary>
    /// A float starting at 1; this class does no range check, so zero or negative values are stored
    /// as given.
    /// </summary>
    public float ImageScaling
    {
        get
        {
            return _imageScaling;
        }
        set
        {
            _imageScaling = value;
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Static, so every instance shares one logger; it is used only by the constructor's catch
    /// block.
    /// </summary>
    private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(OverviewSettings));
    private Dictionary<string, string> _overviewColors;
    private bool _declutter;

    private string _defaultFontFamilyName;
    private TintSettings _tintSettings;

    #region Grid Elements

    private int _gridBorderThickness;
    private bool _hideMonthColumn;
    private int _columnWidth;
    private int _maximumCompanyWidth;
    private int _rowHeight;
    private int _gridNoBorderBottomThickness;
    private int _iconSize;

    #endregion Grid Elements

    private float _imageScaling;

    #endregion
}
