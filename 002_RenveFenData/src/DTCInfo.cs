/*
 * Holds opening and closing CA, TB and rate figures for one named item, alongside original, FC and
 * original-FC copies and a set of journal and change flags. The static helpers derive TD and DT
 * from those figures. The class keeps no link between the stored values and the helpers, so
 * callers pass in whichever CA, TB and rate set they need.
 */
using RenveFen.Utilities;

namespace RenveFen.Data;

public class DTCInfo() : XmlObject("dtcInf")
{
  public long ID { get; set; }
  public string Name { get; set; }
  public long? LinkedID { get; set; }

  #region -- Opening --
  public decimal OpeningCA { get; set; }
  public decimal OpeningTB { get; set; }
  public decimal OpeningRate { get; set; }
  #endregion

  #region -- Closing --
  public decimal ClosingCA { get; set; }
  public decimal ClosingTB { get; set; }
  public decimal ClosingRate { get; set; }
  #endregion

  #region -- Original --
  public decimal OriginalOpeningCA { get; set; }
  public decimal OriginalOpeningTB { get; set; }
  public decimal OriginalOpeningRate { get; set; }

  public decimal OriginalClosingCA { get; set; }
  public decimal OriginalClosingTB { get; set; }
  public decimal OriginalClosingRate { get; set; }
  #endregion

  #region -- Original FC --
  public decimal OriginalFCOpeningCA { get; set; }
  public decimal OriginalFCOpeningTB { get; set; }

  public decimal OriginalFCClosingCA { get; set; }
  public decimal OriginalFCClosingTB { get; set; }
  #endregion

  public string DefaultJournal { get; set; }
  public bool IsNonMonetary { get; set; }

  #region -- Journals --
  public bool Journals { get; set; }
  public bool VA { get; set; }
  public bool PYA { get; set; }
  public bool Revaluation { get; set; }
  public bool Intercompany { get; set; }
  #endregion

  #region -- Changes --
  public bool TaxRate { get; set; } = false;
  public bool RateChangeACY { get; set; } = false;
  public bool RateChangeDCY { get; set; } = false;
  public bool TaxStatus { get; set; } = false;
  public bool SplitOB { get; set; } = false;
  public bool Editable { get; set; } = false;
  #endregion

  #region -- FC --
  public decimal FCOpeningCA { get; set; }
  public decimal FCOpeningTB { get; set; }

  public decimal FCClosingCA { get; set; }
  public decimal FCClosingTB { get; set; }
  #endregion

  /// <summary>
  /// TD is TB minus CA, so CA 100 and TB 150 give 50, while CA 150 and TB 100 give -50.
  /// </summary>
  public static decimal GetTD(decimal ca, decimal tb)
  {
    return tb - ca;
  }

  /// <summary>
  /// The rate is a percentage, so it is divided by 100; for example, TD 50 at rate 28 gives 50 * 28
  /// / 100 = 14. A negative TD gives a negative DT, and decimal arithmetic keeps the cents exact.
  /// </summary>
  public static decimal GetDT(decimal td, decimal rate)
  {
    return td * rate / 100;
  }

  /// <summary>
  /// Chains the two helpers, so CA 100, TB 150 and rate 28 give TD 50 and then DT 14.
  /// </summary>
  public static decimal GetDT(decimal ca, decimal tb, decimal rate)
  {
    return GetDT(GetTD(ca, tb), rate);
  }
}
