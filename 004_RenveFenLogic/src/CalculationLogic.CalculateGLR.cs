using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq;
using System.Data.Entity;
using System.Linq.Expressions;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using EnumsNET;
using RenveFen.Framework;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
		/// <summary>
    /// Calculates existing GLR journals.
    /// </summary>
    /// <param name="db">The database context.</param>
    /// <param name="glrHeaderID">The GLR header ID.</param>
    /// <param name="lockInfo">The lock info</param>
    public static async Task CalculateGLR(IRenveFenDbContext db, int glrHeaderID, LockInfo lockInfo)
    {
      // Get all of the GLRItems                           
      List<GLRItem> glrItems = db.GLRItem.Where(x => x.GLRHeaderID == glrHeaderID).ToList();

      // Get all the journals from DB.
      List<GLRJournal> glrJournalList = DatabaseSelector.SelectGLRJournals(db, glrHeaderID);

      // Get decimal places
      Int32 decimalPlaces = await GlobalLogic.GetDecimalPlaces(db).ConfigureAwait(false);

      // Loop through each GLRItem
      foreach (GLRItem glrItem in glrItems)
      {
        // Local variables
        Decimal itemTotal = glrItem.OriginalAmount;
        Decimal fcItemTotal = glrItem.FCOriginalAmount;
        // Every matching journal is applied on top of the opening figure. An item with no journals
        // keeps its opening amount, rounded.
        List<GLRJournal> filteredJournals = glrJournalList.FilterAnyByGLRItem(glrItem.GLRItemID);

        // Loop through each GLRJournal
        foreach (GLRJournal glrJournal in filteredJournals)
        {
          // Determine if the journal is swapped.
          // If it's swapped, we need to opposite 
          if (glrJournal.Swap)
          {
            // Apply journal amount to the total.
            if (glrJournal.DRItemID == glrItem.GLRItemID)
            {
              // Subtract 
              itemTotal -= glrJournal.Value;
              // A swapped journal reverses the sign, so the debit side subtracts and the credit
              // side adds. Example: Value 50 swapped against the debit item moves the total from
              // 200 to 150.
              fcItemTotal -= glrJournal.FCValue;
            }

            // Apply journal amount to the total.
            if (glrJournal.CRItemID == glrItem.GLRItemID)
            {
              // Add 
              itemTotal += glrJournal.Value;
              // If one journal names this item as both debit and credit, both branches run and the
              // two amounts cancel.
              fcItemTotal += glrJournal.FCValue;
            }
          }
          else
          {
            // Apply journal amount to the total.
            if (glrJournal.DRItemID == glrItem.GLRItemID)
            {
              // Add 
              itemTotal += glrJournal.Value;
              // Without a swap, the debit side adds and the credit side subtracts.
              fcItemTotal += glrJournal.FCValue;
            }

            // Apply journal amount to the total.
            if (glrJournal.CRItemID == glrItem.GLRItemID)
            {
              // Subtract
              itemTotal -= glrJournal.Value;
              fcItemTotal -= glrJournal.FCValue;
            }
          }
        }
        // Round and assign item total
        glrItem.CurrentAmount = Math.Round(itemTotal, decimalPlaces);
        // Rounding happens once, on the final sum, so per-journal fractions add up before
        // rounding.
        glrItem.FCCurrentAmount = Math.Round(fcItemTotal, decimalPlaces);
        glrItem.ModifiedByUserID = lockInfo.UserID;
        glrItem.DateModified = DateTime.Now;
      }

      // Save Database
      await db.SaveChangesAsync().ConfigureAwait(false);

      // Calculate step 2
      await CalculateGLRStep2(db, glrHeaderID, lockInfo).ConfigureAwait(false);
	}

    /// <summary>
    /// Calculates existing GLR journals.
    /// </summary>
    /// <param name="db">The database context.</param>
    /// <param name="glrHeaderID">The GLR header ID.</param>
    /// <param name="lockInfo">The lock info</param>
    private static async Task CalculateGLRStep2(IRenveFenDbContext db, int glrHeaderID, LockInfo lockInfo)
    {
      // Get GLRHeader object and companyID
      GLRHeader glrHeader = db.GLRHeader.FirstOrDefault(x => x.GLRHeaderID == glrHeaderID);
      // The header must exist, because FirstOrDefault returns null for a missing ID and the
      // property read would then fail.
      Int32 companyID = glrHeader.CompanyID;
      Int32 taxPeriodID = glrHeader.TaxPeriodID;

      // Get all of the GLRItems
      List<GLRItem> glrItems = db.GLRItem.Where(x => x.GLRHeaderID == glrHeaderID).ToList();

      // Get all of the journals and mappings.
      List<GLRJournal> journals = DatabaseSelector.SelectGLRJournals(db, glrHeaderID);
      List<GLRMapping> mappings = DatabaseSelector.SelectGLRMappings(db, glrHeaderID);

      // Get the DDT and DISBS headers.
      DDTHeader thisDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, companyID, taxPeriodID);
      DISBSHeader thisDISBS = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, companyID, taxPeriodID);

      // Get the DISBS and DDT items.
      List<DISBSItem> disbsItems = db.DISBSView.Include(x => x.DISBSItem).Single(x => (x.DISBSHeaderID == thisDISBS.DISBSHeaderID) && x.UseForJournals).DISBSItem.ToList();
      List<DDTItem> ddtItems = db.DDTView.Include(x => x.DDTItem).Single(x => (x.DDTHeaderID == thisDDT.DDTHeaderID) && x.UseForJournals).DDTItem.ToList();

      // Uses the same precision as CalculateGLR, so the stored current amounts and the mapped
      // totals are compared at one scale.
      Int32 decimalPlaces = await GlobalLogic.GetDecimalPlaces(db).ConfigureAwait(false);

      // Local variables.
      Decimal grandTotal = default(Decimal);
      Decimal grandTotalDifference = default(Decimal);
      Decimal fcGrandTotalDifference = default(Decimal);

      // Loop through each glr item.
      foreach (GLRItem glrItem in glrItems)
      {
        Boolean hasTotal;
        // hasTotal is only meaningful after this call, so the call must come before the check
        // below.
        Decimal renveFenTotal = Math.Round(GetGLRMappedTotal(glrItem.GLRItemID, mappings, disbsItems, ddtItems, out hasTotal), decimalPlaces);

        // With no mapping result, the user-captured amount stands in and is used unrounded.
        if (!hasTotal)
        {
          // Set the amount
          renveFenTotal = glrItem.CapturedAmount;
        }

        Boolean hasFCTotal;
        Decimal fcRenveFenTotal = Math.Round(GetFCGLRMappedTotal(glrItem.GLRItemID, mappings, disbsItems, ddtItems, out hasFCTotal), decimalPlaces);

        if (!hasFCTotal)
        {
          // Set the amount
          fcRenveFenTotal = glrItem.FCCapturedAmount;
        }

        // Trial balance
        Decimal currentAmount = default(Decimal);
        Decimal fcCurrentAmount = default(Decimal);
        // The journals sum starts from zero, not from the opening amount, unlike CalculateGLR.
        List<GLRJournal> associatedJournals = journals.FilterAnyByGLRItem(glrItem.GLRItemID);

        // Loop through journals.
        foreach (GLRJournal journal in associatedJournals)
        {
          // Determine if the journal is swapped.
          // If it's swapped, we need to opposite 
          if (journal.Swap)
          {
            // Apply journal amount to the total.
            if (journal.DRItemID == glrItem.GLRItemID)
            {
              // Subtract 
              currentAmount -= journal.Value;
              fcCurrentAmount -= journal.FCValue;
            }

            // Apply journal amount to the total.
            if (journal.CRItemID == glrItem.GLRItemID)
            {
              // Add 
              currentAmount += journal.Value;
              fcCurrentAmount += journal.FCValue;
            }
          }
          else
          {
            // Apply journal amount to the total.
            if (journal.DRItemID == glrItem.GLRItemID)
            {
              // Add 
              currentAmount += journal.Value;
              fcCurrentAmount += journal.FCValue;
            }

            // Apply journal amount to the total.
            if (journal.CRItemID == glrItem.GLRItemID)
            {
              // Subtract
              currentAmount -= journal.Value;
              fcCurrentAmount -= journal.FCValue;
            }
          }
        }

        // Journal amounts are stored unrounded. The tax amounts above are rounded, or taken from
        // the captured figure.
        glrItem.JournalAmount = currentAmount;
        glrItem.FCJournalAmount = fcCurrentAmount;
        glrItem.RenveFenAmount = renveFenTotal;
        glrItem.FCRenveFenAmount = fcRenveFenTotal;

        // First totalling.
        grandTotal += currentAmount;

        // Uses CurrentAmount as saved by CalculateGLR, which is the opening figure plus journals.
        // currentAmount here is the journals alone, so it only feeds JournalAmount and grandTotal.
        // Example: opening 100, journals net +20, mapped 130 gives a difference of 10.
        Decimal difference = renveFenTotal - Math.Round(glrItem.CurrentAmount, decimalPlaces);
        Decimal fcDifference = fcRenveFenTotal - Math.Round(glrItem.FCCurrentAmount, decimalPlaces);

        glrItem.DifferenceAmount = difference;
        glrItem.FCDifferenceAmount = fcDifference;

        // Save Database
        await db.SaveChangesAsync().ConfigureAwait(false);

        // Second the totaling.
        if (hasTotal)
        {
          // Only items with a mapped local total count towards the header difference. An item that
          // falls back to CapturedAmount still gets its own difference stored but is left out of
          // DifferenceTotal.
          grandTotalDifference += difference;
        }

        if (hasFCTotal)
        {
          // Foreign currency is counted on its own flag, so an item can count in one currency's
          // total and not the other.
          fcGrandTotalDifference += fcDifference;
        }
      }

      // These header totals sum only the item differences whose flag was set in the loop.
      glrHeader.DifferenceTotal = grandTotalDifference;
      glrHeader.FCDifferenceTotal = fcGrandTotalDifference;

      // Save Database
      await db.SaveChangesAsync().ConfigureAwait(false);

      // Check value change.
      await CommentsLogic.CheckValueChange(db, taxPeriodID, "GLRecon").ConfigureAwait(false);
    }

    /// <summary>
    /// Sums the current-year values of the DISBS and DDT items mapped to a GLR item. hasTotal is
    /// false when none of the item's mappings points at an item in the given lists.
    /// </summary>
    private static Decimal GetGLRMappedTotal(Int64 glrItemID, List<GLRMapping> mappings, List<DISBSItem> disbsItems, List<DDTItem> ddtItems, out Boolean hasTotal)
    {
      return SumGLRMapped(glrItemID, mappings, disbsItems, ddtItems, x => x.CurrentYearValue, x => x.CurrentYearValue, out hasTotal);
    }

    /// <summary>
    /// The functional-currency counterpart of GetGLRMappedTotal.
    /// </summary>
    private static Decimal GetFCGLRMappedTotal(Int64 glrItemID, List<GLRMapping> mappings, List<DISBSItem> disbsItems, List<DDTItem> ddtItems, out Boolean hasTotal)
    {
      return SumGLRMapped(glrItemID, mappings, disbsItems, ddtItems, x => x.FCCurrentYearValue, x => x.FCCurrentYearValue, out hasTotal);
    }

    private static Decimal SumGLRMapped(Int64 glrItemID, List<GLRMapping> mappings, List<DISBSItem> disbsItems, List<DDTItem> ddtItems, Func<DISBSItem, Decimal> disbsValue, Func<DDTItem, Decimal> ddtValue, out Boolean hasTotal)
    {
      Decimal total = default(Decimal);
      hasTotal = false;

      foreach (GLRMapping mapping in mappings.Where(x => x.GLRItemID == glrItemID))
      {
        DISBSItem disbsItem = disbsItems.FirstOrDefault(x => x.DISBSItemID == mapping.DISBSItemID);
        if (disbsItem != null)
        {
          total += disbsValue(disbsItem);
          hasTotal = true;
        }

        DDTItem ddtItem = ddtItems.FirstOrDefault(x => x.DDTItemID == mapping.DDTItemID);
        if (ddtItem != null)
        {
          total += ddtValue(ddtItem);
          hasTotal = true;
        }
      }

      return total;
    }


    }
}
