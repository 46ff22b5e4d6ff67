using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Framework.Model.Entities
{
  /// <summary>
  ///     TR Input DTC Item
  /// </summary>
  public class TRDTCItem : ModifiedFieldsWithActiveBaseObject
  {
    /// <summary>
    /// The logger is shared by every instance; the ToString tracing below goes through it and adds
    /// nothing to the persisted fields.
    /// </summary>
    private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TRDTCItem));

    /// <summary>
    ///     Constructor
    /// </summary>
    public TRDTCItem()
    {
      // Primitive Constructors
      IsNonMonetary = false;
      // Both timestamps use local time, not UTC, and come from separate reads of the clock, so
      // they can differ by a few ticks on a new object.
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      // New items start active, and every other entity in this set does the same.
      Active = true;
      // Navigation Property Constructors

      TRDTCHistory = new List<TRDTCHistory>();
      // TRDTCItem1 holds the items whose LinkedTRDTCItemID points back at this one. It is the
      // inverse side of TRDTCItem_LinkedTRDTCItemID, not a list of children chosen by any other
      // rule.
      TRDTCItem1 = new List<TRDTCItem>();
      // The collections are created empty, so callers can add to them before the entity is
      // attached without checking for null.
      TRDTCMapping = new List<TRDTCMapping>();
    }

    // Primitive Properties

    /// <summary>
    ///     TR Input DTC Item ID
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Trdtci tem ID")]
    public long TRDTCItemID { get; set; }

    /// <summary>
    ///     TR Year ID
    /// </summary>
    [Required]
    [Display(Name = "Try ear ID")]
    public int TRYearID { get; set; }

    /// <summary>
    ///     Calculation Group ID
    /// </summary>
    [Required]
    [Display(Name = "Calculation group ID")]
    public int CalculationGroupID { get; set; }

    /// <summary>
    ///     Calculation Item ID
    /// </summary>
    [Display(Name = "Calculation item ID")]
    public long? CalculationItemID { get; set; }

    /// <summary>
    ///     Linked TRDTCItem ID
    /// </summary>
    [Display(Name = "Linked trdtci tem ID")]
    public long? LinkedTRDTCItemID { get; set; }

    /// <summary>
    ///     Closing CA
    /// </summary>
    [Required]
    [Display(Name = "Closing ca")]
    public decimal ClosingCA { get; set; }

    /// <summary>
    ///     Closing TB
    /// </summary>
    [Required]
    [Display(Name = "Closing tb")]
    public decimal ClosingTB { get; set; }

    /// <summary>
    ///     Closing tax rate
    /// </summary>
    [Required]
    [Display(Name = "Closing rate")]
    public decimal ClosingRate { get; set; }

    /// <summary>
    ///     Opening CA
    /// </summary>
    [Required]
    [Display(Name = "Opening ca")]
    public decimal OpeningCA { get; set; }

    /// <summary>
    ///     Opening TB
    /// </summary>
    [Required]
    [Display(Name = "Opening tb")]
    public decimal OpeningTB { get; set; }

    /// <summary>
    ///     Opening tax rate
    /// </summary>
    [Required]
    [Display(Name = "Opening rate")]
    public decimal OpeningRate { get; set; }

    /// <summary>
    ///     Original closing CA
    /// </summary>
    [Required]
    [Display(Name = "Original closing ca")]
    public decimal OriginalClosingCA { get; set; }

    /// <summary>
    ///     Original closing TB
    /// </summary>
    [Required]
    [Display(Name = "Original closing tb")]
    public decimal OriginalClosingTB { get; set; }

    /// <summary>
    ///     Original closing tax rate
    /// </summary>
    [Required]
    [Display(Name = "Original closing rate")]
    public decimal OriginalClosingRate { get; set; }

    /// <summary>
    ///     Original opening CA
    /// </summary>
    [Required]
    [Display(Name = "Original opening ca")]
    public decimal OriginalOpeningCA { get; set; }

    /// <summary>
    ///     Original opening TB
    /// </summary>
    [Required]
    [Display(Name = "Original opening tb")]
    public decimal OriginalOpeningTB { get; set; }

    /// <summary>
    ///     Original opening tax rate
    /// </summary>
    [Required]
    [Display(Name = "Original opening rate")]
    public decimal OriginalOpeningRate { get; set; }

    /// <summary>
    ///     Default journal
    /// </summary>
    [MaxLength(300)]
    [StringLength(300)]
    [Required(AllowEmptyStrings = true)]
    [Display(Name = "Default journal")]
    public string DefaultJournal { get; set; }

    /// <summary>
    ///     Is non-monetary
    /// </summary>
    [Required]
    [Display(Name = "Is non monetary")]
    public bool IsNonMonetary { get; set; }

    /// <summary>
    ///     The item's values were entered in foreign currency
    /// </summary>
    [Display(Name = "Is FC")]
    public bool IsFC { get; set; }

    /// <summary>
    ///     CR journal code taken from the TB
    /// </summary>
    [Display(Name = "CR journal from TB")]
    public string CRJournalFromTB { get; set; }

    /// <summary>
    ///     FC Closing CA.
    /// </summary>
    [Required]
    [Display(Name = "Fcc losing ca")]
    public decimal FCClosingCA { get; set; }

    /// <summary>
    ///     FC Closing TB
    /// </summary>
    [Required]
    [Display(Name = "Fcc losing tb")]
    public decimal FCClosingTB { get; set; }

    /// <summary>
    ///     FC Opening CA.
    /// </summary>
    [Required]
    [Display(Name = "Fco pening ca")]
    public decimal FCOpeningCA { get; set; }

    /// <summary>
    ///     FC Opening TB
    /// </summary>
    [Required]
    [Display(Name = "Fco pening tb")]
    public decimal FCOpeningTB { get; set; }

    /// <summary>
    ///     Original FC Closing CA.
    /// </summary>
    [Required]
    [Display(Name = "Original fcc losing ca")]
    public decimal OriginalFCClosingCA { get; set; }

    /// <summary>
    ///     Original FC Closing TB
    /// </summary>
    [Required]
    [Display(Name = "Original fcc losing tb")]
    public decimal OriginalFCClosingTB { get; set; }

    /// <summary>
    ///     Original FC Opening CA.
    /// </summary>
    [Required]
    [Display(Name = "Original fco pening ca")]
    public decimal OriginalFCOpeningCA { get; set; }

    /// <summary>
    ///     Original FC Opening TB
    /// </summary>
    [Required]
    [Display(Name = "Original fco pening tb")]
    public decimal OriginalFCOpeningTB { get; set; }

    [Required]
    [Display(Name = "Current TD")]
    public decimal CurrentTD { get; set; }

    [Required]
    [Display(Name = "Current Rate")]
    public decimal CurrentRate { get; set; }

    // Navigation Properties

    /// <summary>
    ///     TR Input DTC History
    /// </summary>
    public ICollection<TRDTCHistory> TRDTCHistory { get; set; }

    /// <summary>
    ///     TR Input DTC Item
    /// </summary>
    public ICollection<TRDTCItem> TRDTCItem1 { get; set; }

    /// <summary>
    ///     TR Input DTC Mapping
    /// </summary>
    public ICollection<TRDTCMapping> TRDTCMapping { get; set; }

    /// <summary>
    ///     Calculation Group
    /// </summary>
    public CalculationGroup CalculationGroup { get; set; }

    /// <summary>
    ///     Calculation Item
    /// </summary>
    public CalculationItem CalculationItem { get; set; }

    /// <summary>
    ///     TR Input DTC Item
    /// </summary>
    public TRDTCItem TRDTCItem_LinkedTRDTCItemID { get; set; }

    /// <summary>
    ///     TR Year
    /// </summary>
    public TRYear TRYear { get; set; }

    /// <summary>
    ///     Opening tax difference
    /// </summary>
    public decimal OpeningTD => OpeningTB - OpeningCA;

    /// <summary>
    ///     Foreign currency opening tax difference
    /// </summary>
    public decimal FCOpeningTD => FCOpeningTB - FCOpeningCA;

    /// <summary>
    ///     Opening DT
    /// </summary>
    public decimal OpeningDT => OpeningTD * OpeningRate / 100;

    /// <summary>
    ///     Foreign currency opening DT
    /// </summary>
    public decimal FCOpeningDT => FCOpeningTD * OpeningRate / 100;

    /// <summary>
    ///     Closing tax difference
    /// </summary>
    public decimal ClosingTD => ClosingTB - ClosingCA;

    /// <summary>
    ///     Foreign currency closing tax difference
    /// </summary>
    public decimal FCClosingTD => FCClosingTB - FCClosingCA;

    /// <summary>
    ///     Closing DT
    /// </summary>
    public decimal ClosingDT => ClosingTD * ClosingRate / 100;

    /// <summary>
    ///     Foreign currency closing DT
    /// </summary>
    public decimal FCClosingDT => FCClosingTD * ClosingRate / 100;

    /// <summary>
    ///     Opening tax difference
    /// </summary>
    public decimal OriginalOpeningTD => OriginalOpeningTB - OriginalOpeningCA;

    /// <summary>
    ///     Foreign currency opening tax difference
    /// </summary>
    public decimal OriginalFCOpeningTD => OriginalFCOpeningTB - OriginalFCOpeningCA;

    /// <summary>
    ///     Opening DT
    /// </summary>
    public decimal OriginalOpeningDT => OriginalOpeningTD * OriginalOpeningRate / 100;

    /// <summary>
    ///     Foreign currency opening DT
    /// </summary>
    public decimal OriginalFCOpeningDT => OriginalFCOpeningTD * OriginalOpeningRate / 100;

    /// <summary>
    ///     Closing tax difference
    /// </summary>
    public decimal OriginalClosingTD => OriginalClosingTB - OriginalClosingCA;

    /// <summary>
    ///     Foreign currency closing tax difference
    /// </summary>
    public decimal OriginalFCClosingTD => OriginalFCClosingTB - OriginalFCClosingCA;

    /// <summary>
    ///     Closing DT
    /// </summary>
    public decimal OriginalClosingDT => OriginalClosingTD * OriginalClosingRate / 100;

    /// <summary>
    ///     Foreign currency closing DT
    /// </summary>
    public decimal OriginalFCClosingDT => OriginalFCClosingTD * OriginalClosingRate / 100;

    /// <summary>
    ///     Returns a string representation of this object.
    /// </summary>
    public override string ToString()
    {
      // Trace level "1" is passed on every call. The lookups and timing below run only when
      // ShouldTrace allows them, so an untraced ToString costs only the format call.
      var traceSettings = new[] { Tuple.Create("traceLevel", "1") };
      // This stays 0 when tracing is off, and TraceLeaveToString then passes 0 as the start.
      // Durations are meaningful only when the enter trace ran.
      long startTimestamp = 0;
      if (Log.ShouldTrace("ToString()", traceSettings, null, null))
      {
        Log.TraceEnter("ToString()", traceSettings, null, null);
        startTimestamp = Stopwatch.GetTimestamp();
      }

      // The values pass through unrounded. The rates are printed with a literal "%" because they
      // are stored as whole percentages, for example 28 means 28%. The same convention is behind
      // the "/ 100" in the DT properties: a TD of 1000 at a rate of 28 gives a DT of 280.
      string trace;
      try
      {
        // The invariant culture keeps the decimal separator fixed, so trace output reads the same
        // on any server locale. A null or empty DefaultJournal is shown as "NULL".
        trace = string.Format(CultureInfo.InvariantCulture,
          "(O: {0} | {1} | {2}%) (C: {3} | {4} | {5}%) (FCO: {6} | {7}) (FCC: {8} | {9}) " +
          "(J: {10})\n" +
          "(OO: {11} | {12} | {13}%) (OC: {14} | {15} | {16}%)",
          OpeningCA, OpeningTB, OpeningRate,
          ClosingCA, ClosingTB, ClosingRate,
          FCOpeningCA, FCOpeningTB, FCClosingCA, FCClosingTB,
          string.IsNullOrEmpty(DefaultJournal) ? "NULL" : DefaultJournal,
          OriginalOpeningCA, OriginalOpeningTB, OriginalOpeningRate,
          OriginalClosingCA, OriginalClosingTB, OriginalClosingRate);
      }
      catch (Exception ex)
      {
        // The exception is recorded as the leave value under the name "$exception" and then
        // rethrown unchanged, so the trace never swallows the failure.
        TraceLeaveToString(startTimestamp, "$exception", ex);
        throw;
      }

      // On success the formatted string itself is logged as the return value, with no name.
      TraceLeaveToString(startTimestamp, null, trace);
      return trace;
    }

    /// <summary>
    /// This is shared by the success and failure paths, so the leave trace is written in only one
    /// place. Its settings must match those in ToString, or enter and leave will be filtered
    /// differently.
    /// </summary>
    private static void TraceLeaveToString(long startTimestamp, string name, object value)
    {
      var traceSettings = new[] { Tuple.Create("traceLevel", "1") };
      var names = new[] { name };
      var values = new[] { value };
      // ShouldTrace is asked again with the outgoing name and value, so the leave can be filtered
      // separately from the enter.
      if (Log.ShouldTrace("ToString()", traceSettings, names, values))
      {
        Log.TraceLeave("ToString()", traceSettings, startTimestamp, Stopwatch.GetTimestamp(), names, values);
      }
    }
  }
}
