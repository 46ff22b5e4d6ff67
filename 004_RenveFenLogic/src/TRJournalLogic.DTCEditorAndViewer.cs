/*
 * Builds XML for the DTC editor and the viewer, and saves edits to a journal's CR display text.
 * Each Get method awaits a helper that returns a pair of elements, wraps the pair in an XmlList
 * named "u" and serializes it without formatting. Each Update method first takes a lock through
 * AccessLogic.GetLockOrFail and passes edits through LogLogic.LogChange with the transaction and
 * user IDs. It then saves, and in a finally block removes the screen lock when lockInfo.OnceOff is
 * set. The CR journal update also copies the text to matching history rows and sibling JN_02
 * journals, then swaps the item or recalculates.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel;

namespace RenveFen.Logic
{
  public static partial class TRJournalLogic
  {
    public static async Task<string> GetDTCEditorXML(IRenveFenDbContext db, int trYearID, long itemID, LockInfo lockInfo, params string[] roles)
    {
      using (Profiler.Func(traceLevel: TraceLevel.Info))
      {
        (var ls, var g) = await CreateDTJournalEditorXML(db, trYearID, itemID, lockInfo, roles);
        // The two elements from the helper become the only children of the "u" root, in the order
        // they were returned.
        return new XmlList("u")
        {
          ls,
          g
        }.ToXML().ToString(SaveOptions.DisableFormatting);
      }
    }

    public static async Task<string> GetViewerXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int trYearID, bool showFC, LockInfo lockInfo)
    {
      using (Profiler.Func(traceLevel: TraceLevel.Info))
      {
        (var ls, var g) = await CreateViewerXML(db, serverVersionInfoService, trYearID, showFC, lockInfo);
        return new XmlList("u")
        {
          ls,
          g
        }.ToXML().ToString(SaveOptions.DisableFormatting);
      }
    }

    /// <summary>
    /// Sets the CR display text of the journal behind a journal item, then copies it to related
    /// rows and refreshes the calculated journals.
    /// </summary>
    public static async Task UpdateDTCEditorCRJournal(IRenveFenDbContext db, long currentItemID, long currentTRDTItemID, string newValue, LockInfo lockInfo)
    {
      using (Profiler.Func(traceLevel: TraceLevel.Info))
      {
        // The lock is taken before the try, so if this call throws, the finally block that removes
        // the lock does not run.
        await AccessLogic.GetLockOrFail(db, lockInfo);

        try
        {
          var trji = db.SelectTRJournalItem(currentItemID);
          var trjn = db.TrackCompanyJournal(trji.CompanyJournalID);
          var entity_TRDTCItem = db.TrackTRDTCItem(currentTRDTItemID);

          // Track the related entities first to get accurate audit log
          var entityHistory = db.TrackTRDTCHistoryByDTCItem(currentTRDTItemID);
          // CalculationItemID.Value throws if the DTC item has no calculation item, and this
          // happens before any change is logged.
          var relatedCompJournals = db.SelectCompanyJournalsByTaxReturnAndCalculationItem(trji.TRYearID, entity_TRDTCItem.CalculationItemID.Value);

          LogLogic.LogChange(db.TransactionID, trjn.CompanyJournalID, lockInfo.UserID, trjn, x =>
          {
            x.CRDisplayText = newValue;
          });

          // History rows are updated only for journal codes that match REGEX_NEWJN.
          if (TRCalculationLogic.REGEX_NEWJN.IsMatch(trjn.Code))
          {
            // The prefix picks the history operation: "JN_04X-ACY" gives CTA, but "JN_04X" gives
            // CTD, so the -ACY test must come before the plain JN_04 test. If no prefix matches,
            // only history rows whose Operation is an empty string are updated.
            var operations = string.Empty;
            if (trjn.Code.StartsWith("Adj", StringComparison.Ordinal)) operations = "PYA";
            else if (trjn.Code.StartsWith("Reval", StringComparison.Ordinal)) operations = "REV";
            else if (trjn.Code.StartsWith("JN_04", StringComparison.Ordinal) && trjn.Code.EndsWith("-ACY", StringComparison.Ordinal)) operations = "CTA";
            else if (trjn.Code.StartsWith("JN_04", StringComparison.Ordinal)) operations = "CTD";
            else if (trjn.Code.StartsWith("JN_11", StringComparison.Ordinal)) operations = "CTS";
            else if (trjn.Code.StartsWith("JN_28", StringComparison.Ordinal)) operations = "ICO";

            foreach (var entityCR in entityHistory)
            {
              if (entityCR.Operation == operations)
                LogLogic.LogChange(db.TransactionID, entityCR.TRDTCHistoryID, lockInfo.UserID, entityCR, x =>
                {
                  x.CRDisplayText = newValue;
                });
            }
          }

          // Only edit the 'New' journal if the CR Display text is NOT 'Deferred tax balance sheet'
          // the intention is to edit the TR report's DT journal's CR Display text, NOT the balance sheet journal's CR Display text
          if (!trjn.CRDisplayText.Equals("Deferred tax balance sheet", StringComparison.Ordinal)
            && trjn.Code.StartsWith("JN_02", StringComparison.Ordinal))
          {
            // This value is read after the LogChange call above, so it holds whatever that call
            // left on trjn.
            var sSavedJournal = trjn.CRDisplayText;

            LogLogic.LogChange(db.TransactionID, entity_TRDTCItem.TRDTCItemID, lockInfo.UserID, entity_TRDTCItem, p =>
            {
              p.DefaultJournal = sSavedJournal;
            });

            foreach (var cj in relatedCompJournals)
            {
              // The edited journal itself is skipped, so only the other JN_02 journals for the
              // same year and calculation item get the copied text.
              if (cj.Code.StartsWith("JN_02", StringComparison.Ordinal) && cj.CompanyJournalID != trjn.CompanyJournalID)
              {
                var entity_CompanyJournal = db.TrackCompanyJournal(cj.CompanyJournalID);

                LogLogic.LogChange(db.TransactionID, entity_CompanyJournal.CompanyJournalID, lockInfo.UserID, entity_CompanyJournal, y =>
                {
                  y.CRDisplayText = sSavedJournal;
                });
              }
            }
          }

          // The edits are saved before the swap or recalculation below, so those calls run on
          // persisted data.
          await db.SaveChangesAsync();

          // For a DTC_A item whose DefaultJournal is, say, "Deferred tax balance sheet", the
          // comparison gives false and the item is swapped. A null DefaultJournal gives null,
          // which is not equal to false, so it goes to the recalculation branch.
          if(
            db.SelectCalculationGroup(entity_TRDTCItem.CalculationGroupID).GroupCode == "DTC_A" &&
            entity_TRDTCItem.DefaultJournal?.Equals("Deferred tax income statement", StringComparison.Ordinal) == false
            )
            await TRDTCLogic.SwapItem(db, entity_TRDTCItem.TRYearID, entity_TRDTCItem.TRDTCItemID, lockInfo);
          else
          {
            // The three calculations run in this order: DTC for the year, then the DT journal for
            // this item, then the journal for the year.
            await TRCalculationLogic.CalculateTRDTC(db, trji.TRYearID, lockInfo);
            await TRCalculationLogic.CalculateTRDTJournal(db, currentTRDTItemID, lockInfo);
            await TRCalculationLogic.CalculateTRJournal(db, trji.TRYearID, lockInfo);
          }
        }
        finally
        {
          if (lockInfo.OnceOff)
            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
      }
    }

    /// <summary>
    /// Changes only the CR display text of the item's journal, with no copying to other rows and no
    /// recalculation.
    /// </summary>
    public static async Task UpdateDTCEditorDescription(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
    {
      using (Profiler.Func(traceLevel: TraceLevel.Info))
      {
        await AccessLogic.GetLockOrFail(db, lockInfo);

        try
        {
          var trji = db.SelectTRJournalItem(currentItemID);
          var entity = db.TrackCompanyJournal(trji.CompanyJournalID);

          LogLogic.LogChange(db.TransactionID, entity.CompanyJournalID, lockInfo.UserID, entity, (x) =>
          {
            x.CRDisplayText = newValue;
          });

          await db.SaveChangesAsync();
        }
        finally
        {
          if (lockInfo.OnceOff)
            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
      }
    }
  }
}
