/*
 * Recomputes, for one tax-return year, the deferred tax journal entries behind each deferred tax
 * item, and writes them as company journals plus per-year TR journal items. All the data is loaded
 * once up front. Each item with a calculation item then gets one reversal entry from its opening
 * and closing balances, followed by one entry per history row for the operations PYA, REV, ICO,
 * FPYA, CTD, CTA and CTS. A company journal is found by a code built from the operation, the group
 * code and the calculation item, and is created when the lookup returns one whose CreatedByUserID
 * is zero. Changes go through LogLogic.LogChange and are saved step by step, so a journal has its
 * ID before a TR journal item points at it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;


namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>Opens the trace of the calling member with the given trace options (e.g. new { traceLevel = "1" }).</summary>
        private static void TraceEnter(object traceOptions) => logger.TraceEnter(parameters: traceOptions);

        /// <summary>Closes the trace opened by TraceEnter.</summary>
        private static void TraceLeave(object traceOptions) => logger.TraceLeave(parameters: traceOptions);

        /// <summary>
        /// Runs the whole recalculation for trYearID on the given context, and lockInfo supplies
        /// the user ID recorded with each logged change. Nothing is returned; the result is the
        /// rows written through db.
        /// </summary>
        public static async Task CalculateAllTRDTJournals(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            // Opens the level-1 trace that TraceLeave closes after the final save.
            TraceEnter(new { traceLevel = "1" });

            // The year supplies CompanyID, which scopes the company journal lookups and is stamped
            // on every journal created below.
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);

            // Number of decimal places that every computed amount is rounded to before it is
            // compared or stored.
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            // The deferred tax items to process; the outer loop walks them in the order this call
            // returns them.
            List<TRDTCItem> trDTItems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);

            // Groups and calculation items are looked up by ID for each deferred tax item inside
            // the loop. The group's GroupCode and the item's CalculationItemID go into every
            // journal code and every written row.
            var calcGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
            var calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);
            // Existing TR journal items for the year, used to find the row already linked to a
            // company journal. The history loop reloads this list before each history row.
            var trJournals = DatabaseSelector.SelectTRJournalItems(db, trYearID);
            // Company journals of the company, searched by code. The history branches reload this
            // list after creating a journal, so a later lookup of the same code finds the stored
            // journal.
            var cJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
            // History rows for the whole year, split per deferred tax item inside the loop.
            var trDTHistory = FetchHelper.SelectTRDTCHistoryByTaxReturn(db, trYearID);

            // Each pass handles one deferred tax item: first its JN_02 reversal entry, then its
            // history rows in turn.
            foreach (var trDTItem in trDTItems)
            {
                // Start DTC At The Opening Balances

                if (trDTItem.CalculationItemID == null)
                    continue;

                // Lookups by the item's group and calculation item IDs; the code below reads
                // GroupCode and CalculationItemID from the results without checking for null.
                var calcGroup = calcGroups.FilterItem(trDTItem.CalculationGroupID);
                var calcItem = calcItems.FilterItem(trDTItem.CalculationItemID);

                // The reversal is the closing position minus the opening position, and both are
                // passed to DTCLogic.GetDT at OpeningRate, so the amount follows the change in CA
                // and TB rather than a change in rate. If GetDT gives 1,200.455 for the closing
                // side and 1,000 for the opening side, newDRValue is 200.455 before rounding.
                decimal newDRValue = DTCLogic.GetDT(trDTItem.ClosingCA, trDTItem.ClosingTB, trDTItem.OpeningRate) -
                                     DTCLogic.GetDT(trDTItem.OpeningCA, trDTItem.OpeningTB, trDTItem.OpeningRate);

                // Math.Round on a decimal rounds halves to the even neighbour, so with two places
                // 200.455 becomes 200.46 while 10.125 becomes 10.12.
                newDRValue = Math.Round(newDRValue, decimalPlaces);

                // Code of the reversal journal for this group and calculation item, built from the
                // JN_02 prefix.
                string code = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, calcItem.CalculationItemID);
                // A journal whose CreatedByUserID is zero is treated as not yet stored, and that
                // test chooses between creating and updating below.
                CompanyJournal JN_Group = cJournals.FilterItem(code);

                // Starts as a fresh unsaved item. It stays that way when the company journal is
                // not yet stored, since no TR journal item can be linked to a journal that does
                // not exist.
                TRJournalItem trJournal = new TRJournalItem();
                bool newItem = true;
                // Only a stored journal can already have a TR journal item, so the search runs
                // only in that case.
                if (JN_Group.CreatedByUserID != 0)
                {
                    // Takes the first TR journal item linked to the journal. When there is none, a
                    // fresh item with CreatedByUserID zero stands in.
                    trJournal = trJournals.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                    newItem = (trJournal.CreatedByUserID == 0);

                    // Swaps the list copy for the context's tracked entity with the same ID, so
                    // the field changes made later are the ones the context saves.
                    trJournal = db.TrackTRJournalItem(trJournal.TRJournalItemID);
                }

                // The year-to-date debit equals the period debit for this entry; both are passed
                // to the change check and both are stored.
                decimal newYTDDRValue = newDRValue;

                bool save = true;
                // Skips all writing when the new amounts are zero and IsZero reports the current
                // item as zero, so a zero entry is neither created nor rewritten. A nonzero
                // existing item still goes on, so it can be updated to zero.
                if (newDRValue == 0 && newYTDDRValue == 0 && trJournal.IsZero())
                    save = false;

                if (save)
                {
                    // Writes only when TRJournalItemChange reports a difference between the item
                    // and the new debit values; otherwise the journal and the item are left as
                    // they are.
                    if (TRJournalItemChange(trJournal, newDRValue, newDRValue, newYTDDRValue, newYTDDRValue))
                    {
                        // A journal that is not yet stored is created here, with its code, group,
                        // company and calculation item set through the logged change.
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, _ =>
                            {
                                _.Code = code;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CompanyID = trYear.CompanyID;
                                _.CalculationItemID = calcItem.CalculationItemID;
                                _.Description = String.Format("Deferred Tax Asset/Liability Reversal");
                            });
                        }
                        else
                        {
                            // For a stored journal only the description is set, through
                            // InitHelper.ProxyWithCopyBack over the entity returned by
                            // db.TrackCompanyJournal.
                            InitHelper.ProxyWithCopyBack(JN_Group, _ => db.TrackCompanyJournal(JN_Group.CompanyJournalID), _ =>
                            {
                                _.Description = String.Format("Deferred Tax Asset/Liability Reversal");
                            });
                        }
                        // Saving here gives a new journal its ID before CompanyJournalID is copied
                        // onto the TR journal item below.
                        await db.SaveChangesAsync();

                        // An item that is not stored, with CreatedByUserID zero, is replaced by a
                        // new entity added to the context.
                        if (trJournal.CreatedByUserID == 0)
                            trJournal = db.TRJournalItem.Add(db.TRJournalItem.Create());

                        // All fields of the TR journal item are set inside the logged change, so
                        // the update is recorded under the transaction and the user.
                        LogLogic.LogChange(db.TransactionID, trJournal.TRJournalItemID, lockInfo.UserID, trJournal, _ =>
                        {
                            _.CompanyJournalID = JN_Group.CompanyJournalID;
                            _.GroupCode = calcGroup.GroupCode;
                            _.CalculationItemID = calcItem.CalculationItemID;
                            _.TRYearID = trDTItem.TRYearID;

                            // Amounts and rates are copied straight from the deferred tax item's
                            // TD and rate fields; only the debit values are computed in this
                            // method.
                            _.OpeningAmount = trDTItem.OpeningTD;
                            _.CurrentAmount = trDTItem.CurrentTD;
                            _.ClosingAmount = trDTItem.ClosingTD;

                            _.OpeningRate = trDTItem.OpeningRate;
                            _.CurrentRate = trDTItem.CurrentRate;
                            _.ClosingRate = trDTItem.ClosingRate;

                            // This entry is debit-only. Both credit values are set to zero, so an
                            // existing item keeps no credit from before.
                            _.YearToDateDRValue = newYTDDRValue;
                            _.DRValue = newDRValue;
                            _.YearToDateCRValue = 0;
                            _.CRValue = 0;

                            // Base-currency values are not computed for this entry and are stored
                            // as zero.
                            _.YTDDRBaseValue = 0;
                            _.DRBaseValue = 0;
                            _.YTDCRBaseValue = 0;
                            _.CRBaseValue = 0;
                        });
                        // Persists the reversal item before any history row of this deferred tax
                        // item is processed.
                        await db.SaveChangesAsync();
                    }
                }

                // Holds one flag per supported operation and is rebuilt for each deferred tax
                // item, so each flag is true until the first history row of that operation is
                // written. The first row of an operation goes to the debit side and later rows go
                // to the credit side of the same TR journal item. For example, PYA rows giving 150
                // and then -40 store a debit of 150 and then a credit of 40.
                Dictionary<string, bool> firstItem = new Dictionary<string, bool>
                {
                    ["PYA"] = true,
                    ["REV"] = true,
                    ["ICO"] = true,
                    ["FPYA"] = true,
                    ["CTD"] = true,
                    ["CTA"] = true,
                    ["CTS"] = true,
                };

                // History rows for this item only. Which row counts as the first of an operation
                // depends on the order this filter returns.
                var trDTCHistory = trDTHistory.FilterByTRDTCItem(trDTItem.TRDTCItemID);

                // Each row is dispatched on Operation. The TR journal list is reloaded at the
                // start of each row, so items saved for earlier rows can be found again.
                foreach (var historyItem in trDTCHistory)
                {
                    // Add A Journal Entry For Each Item In The History Table Of That Item

                    trJournals = DatabaseSelector.SelectTRJournalItems(db, trDTItem.TRYearID);

                    // PYA, REV and ICO share one calculation and differ only in journal prefix and
                    // description.
                    if (historyItem.Operation == "PYA" ||
                        historyItem.Operation == "REV" ||
                        historyItem.Operation == "ICO")
                    {
                        // The explicit casts of the nullable history fields throw
                        // InvalidOperationException when a value is missing, so ToTD, FromTD and
                        // ToRate must be set for these operations. The ?? 0 fallbacks further down
                        // apply only to the stored fields.
                        decimal tdAmount = ((decimal)historyItem.ToTD) - ((decimal)historyItem.FromTD);
                        // The TD movement is passed to DTCLogic.GetDT together with the new rate,
                        // ToRate.
                        decimal prAmount = DTCLogic.GetDT(tdAmount, (decimal)historyItem.ToRate);
                        // Rounded in the same way as the reversal, with halves going to the even
                        // neighbour at the configured number of places.
                        prAmount = Math.Round(prAmount, decimalPlaces);

                        // Maps each operation to its journal prefix: PYA to Adj, REV to Reval and
                        // ICO to JN_28. Inside this branch one of the three always matches, so the
                        // None default is never used.
                        string journalOp = "None";
                        if (historyItem.Operation == "PYA") journalOp = "Adj";
                        else if (historyItem.Operation == "REV") journalOp = "Reval";
                        else if (historyItem.Operation == "ICO") journalOp = "JN_28";

                        // Reuses the code variable from the reversal step. Each operation, group
                        // and calculation item gets its own journal code.
                        code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode, calcItem.CalculationItemID);
                        JN_Group = cJournals.FilterItem(code);

                        // Same zero-CreatedByUserID test as above. The description is chosen by
                        // operation both when the journal is created and when it is updated, so a
                        // stored journal's description is rewritten on every run.
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, _ =>
                            {
                                _.Code = code;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CompanyID = trYear.CompanyID;
                                _.CalculationItemID = calcItem.CalculationItemID;

                                if (historyItem.Operation == "PYA")
                                    _.Description = String.Format("Prior Year Adjustment"); // DT ROLLFORWARD PRIOR PERIOD ADJUSTMENT
                                else if (historyItem.Operation == "REV")
                                    _.Description = String.Format("Currency Revaluation Difference");
                                else if (historyItem.Operation == "ICO")
                                    _.Description = String.Format("Deferred Tax Intra-Company Transfer");
                            });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below
                            // Reloads the company journals so a later row of the same operation
                            // finds this journal by its code instead of creating a second one.
                            cJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            // For a stored journal only the description is set, to the text that
                            // matches the operation.
                            InitHelper.ProxyWithCopyBack(JN_Group, _ => db.TrackCompanyJournal(JN_Group.CompanyJournalID), _ =>
                            {
                                if (historyItem.Operation == "PYA")
                                    _.Description = String.Format("Prior Year Adjustment"); // DT ROLLFORWARD PRIOR PERIOD ADJUSTMENT
                                else if (historyItem.Operation == "REV")
                                    _.Description = String.Format("Currency Revaluation Difference");
                                else if (historyItem.Operation == "ICO")
                                    _.Description = String.Format("Deferred Tax Intra-Company Transfer");
                            });
                            // Persists the description change before the TR journal item is looked
                            // up.
                            await db.SaveChangesAsync();
                        }

                        // Searches the list reloaded for this row, so a TR journal item saved for
                        // an earlier row of the same operation is found and updated rather than
                        // duplicated.
                        trJournal = trJournals.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                        newItem = (trJournal.CreatedByUserID == 0);

                        // Replaces the item with the tracked entity of the same ID. When nothing
                        // was found, the check below adds a new entity.
                        trJournal = db.TrackTRJournalItem(trJournal.TRJournalItemID);
                        {
                            if (trJournal.CreatedByUserID == 0)
                                trJournal = db.TRJournalItem.Add(db.TRJournalItem.Create());

                            LogLogic.LogChange(db.TransactionID, trJournal.TRJournalItemID, lockInfo.UserID, trJournal, _ =>
                            {
                                _.CompanyJournalID = JN_Group.CompanyJournalID;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CalculationItemID = calcItem.CalculationItemID;
                                _.TRYearID = trDTItem.TRYearID;

                                // The stored opening and closing amounts and rates fall back to
                                // zero when the history value is null; the current amount is the
                                // rounded movement.
                                _.OpeningAmount = historyItem.FromTD ?? 0;
                                _.CurrentAmount = prAmount;
                                _.ClosingAmount = historyItem.ToTD ?? 0;

                                _.OpeningRate = historyItem.FromRate ?? 0;
                                _.CurrentRate = historyItem.ToRate ?? 0;
                                _.ClosingRate = historyItem.ToRate ?? 0;

                                // On the first row of this operation only the debit side is
                                // written, and only for a positive amount, so a first-row movement
                                // of -25 stores a debit of zero. The flag is then cleared, so the
                                // next row of the operation goes to the credit side.
                                if (firstItem[historyItem.Operation])
                                {
                                    _.YearToDateDRValue = prAmount > 0 ? prAmount : 0;
                                    _.DRValue = prAmount > 0 ? prAmount : 0;
                                    _.YTDDRBaseValue = 0;
                                    _.DRBaseValue = 0;
                                    firstItem[historyItem.Operation] = false;
                                }
                                else
                                {
                                    // Later rows write only the credit side, as the positive value
                                    // of a negative amount: -40 gives a credit of 40, and +30
                                    // gives a credit of zero. The debit fields are not assigned
                                    // here, so whatever the item already holds in them is kept.
                                    _.YearToDateCRValue = prAmount < 0 ? prAmount * -1 : 0;
                                    _.CRValue = prAmount < 0 ? prAmount * -1 : 0;
                                    _.YTDCRBaseValue = 0;
                                    _.CRBaseValue = 0;
                                }
                            });
                            // Saved per row, so the reload at the start of the next row sees this
                            // item.
                            await db.SaveChangesAsync();
                        }
                    }
                    else if (historyItem.Operation == "FPYA")
                    {
                        // FPYA uses the same movement formula as PYA, REV and ICO, and its casts
                        // have the same requirement that the values are set.
                        decimal tdAmount = ((decimal)historyItem.ToTD) - ((decimal)historyItem.FromTD);
                        decimal prAmount = DTCLogic.GetDT(tdAmount, (decimal)historyItem.ToRate);
                        prAmount = Math.Round(prAmount, decimalPlaces);

                        // DT Unrecognized Tax Benefits – Rollforward Acct. Principle Change
                        CompanyJournal cj_JN_16 = cJournals.FilterItem("JN_16");

                        // Journal Entry Code That Will Be Created (Because We Need Them)
                        string journalOp = "JN_16";

                        // Generate The Journal Code As Necessary
                        code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode, calcItem.CalculationItemID);

                        // Try To Fetch The Journal Entry With The Journal Entry Code
                        JN_Group = cJournals.FilterItem(code);

                        // If The Journal Entry For This Item And This Journal Code Does Not Exists
                        if (JN_Group.CreatedByUserID == 0)
                        {
                            // Create A New Journal Entry
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);

                            // Repot The Addition Of This New Journal Entry
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, _ =>
                            {
                                _.Code = code;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CompanyID = trYear.CompanyID;
                                _.CalculationItemID = calcItem.CalculationItemID;

                                _.Description = String.Format("Unrecognized Tax Benefits Rollforward");
                            });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below
                            // Make The Journal List Up To Date
                            cJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }

                        // Unlike the other operations, a stored JN_16 journal gets no description
                        // update and no save before this lookup.
                        trJournal = trJournals.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                        newItem = (trJournal.CreatedByUserID == 0);

                        trJournal = db.TrackTRJournalItem(trJournal.TRJournalItemID);
                        if (trJournal.CreatedByUserID == 0)
                            trJournal = db.TRJournalItem.Add(db.TRJournalItem.Create());

                        LogLogic.LogChange(db.TransactionID, trJournal.TRJournalItemID, lockInfo.UserID, trJournal, _ =>
                        {
                            _.CompanyJournalID = JN_Group.CompanyJournalID;
                            _.GroupCode = calcGroup.GroupCode;
                            _.CalculationItemID = calcItem.CalculationItemID;
                            _.TRYearID = trDTItem.TRYearID;

                            _.OpeningAmount = historyItem.FromTD ?? 0;
                            _.CurrentAmount = prAmount;
                            _.ClosingAmount = historyItem.ToTD ?? 0;

                            _.OpeningRate = historyItem.FromRate ?? 0;
                            _.CurrentRate = historyItem.ToRate ?? 0;
                            _.ClosingRate = historyItem.ToRate ?? 0;

                            // Same split as the other operations: the first FPYA row of the item
                            // goes to the debit side, and later FPYA rows go to the credit side.
                            if (firstItem[historyItem.Operation])
                            {
                                _.YearToDateDRValue = prAmount > 0 ? prAmount : 0;
                                _.DRValue = prAmount > 0 ? prAmount : 0;
                                _.YTDDRBaseValue = 0;
                                _.DRBaseValue = 0;
                                firstItem[historyItem.Operation] = false;
                            }
                            else
                            {
                                _.YearToDateCRValue = prAmount < 0 ? prAmount * -1 : 0;
                                _.CRValue = prAmount < 0 ? prAmount * -1 : 0;
                                _.YTDCRBaseValue = 0;
                                _.CRBaseValue = 0;
                            }
                        });
                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "CTD")
                    {
                        // CTD measures the effect of the rate change alone. It passes the same
                        // amount, ToTD, to GetDT at the new rate and at the old rate and takes the
                        // difference. If GetDT gives 300 at ToRate and 270 at FromRate, ctdAmount
                        // is 30, and a first CTD row stores it as a debit.
                        decimal ctdAmount = DTCLogic.GetDT((decimal)historyItem.ToTD, (decimal)historyItem.ToRate) -
                                            DTCLogic.GetDT((decimal)historyItem.ToTD, (decimal)historyItem.FromRate);
                        ctdAmount = Math.Round(ctdAmount, decimalPlaces);

                        // Uses the JN_04 prefix with no suffix.
                        code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode, calcItem.CalculationItemID);
                        JN_Group = cJournals.FilterItem(code);

                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, _ =>
                            {
                                _.Code = code;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CompanyID = trYear.CompanyID;
                                _.CalculationItemID = calcItem.CalculationItemID;
                                _.Description = String.Format("Deferred Income Transition Period Forex Translation"); // DT Transition Deferred Transitional Tax – Currency Translation
                            });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below
                            cJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            InitHelper.ProxyWithCopyBack(JN_Group, _ => db.TrackCompanyJournal(JN_Group.CompanyJournalID), _ =>
                            {
                                _.Description = String.Format("Deferred Income Transition Period Forex Translation"); // DT Transition Deferred Transitional Tax – Currency Translation
                            });
                            await db.SaveChangesAsync();
                        }

                        // As in the other branches, the first TR journal item linked to the
                        // journal is reused.
                        trJournal = trJournals.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                        newItem = (trJournal.CreatedByUserID == 0);

                        trJournal = db.TrackTRJournalItem(trJournal.TRJournalItemID);
                        if (trJournal.CreatedByUserID == 0)
                            trJournal = db.TRJournalItem.Add(db.TRJournalItem.Create());

                        LogLogic.LogChange(db.TransactionID, trJournal.TRJournalItemID, lockInfo.UserID, trJournal, _ =>
                        {
                            _.CompanyJournalID = JN_Group.CompanyJournalID;
                            _.GroupCode = calcGroup.GroupCode;
                            _.CalculationItemID = calcItem.CalculationItemID;
                            _.TRYearID = trDTItem.TRYearID;

                            _.OpeningAmount = historyItem.FromTD ?? 0;
                            _.CurrentAmount = ctdAmount;
                            _.ClosingAmount = historyItem.ToTD ?? 0;

                            _.OpeningRate = historyItem.FromRate ?? 0;
                            _.CurrentRate = historyItem.ToRate ?? 0;
                            _.ClosingRate = historyItem.ToRate ?? 0;

                            if (firstItem[historyItem.Operation])
                            {
                                _.YearToDateDRValue = ctdAmount > 0 ? ctdAmount : 0;
                                _.DRValue = ctdAmount > 0 ? ctdAmount : 0;
                                _.YTDDRBaseValue = 0;
                                _.DRBaseValue = 0;
                                firstItem[historyItem.Operation] = false;
                            }
                            else
                            {
                                _.YearToDateCRValue = ctdAmount < 0 ? ctdAmount * -1 : 0;
                                _.CRValue = ctdAmount < 0 ? ctdAmount * -1 : 0;
                                _.YTDCRBaseValue = 0;
                                _.CRBaseValue = 0;
                            }
                        });
                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "CTA")
                    {
                        // CTA applies the rate change to the deferred tax item's closing CA and TB
                        // instead of to the history TD amounts. Every CTA row of an item therefore
                        // uses the same balances and differs only in its two rates.
                        decimal ctaAmount = DTCLogic.GetDT(trDTItem.ClosingCA, trDTItem.ClosingTB, (decimal)historyItem.ToRate) -
                                            DTCLogic.GetDT(trDTItem.ClosingCA, trDTItem.ClosingTB, (decimal)historyItem.FromRate);
                        ctaAmount = Math.Round(ctaAmount, decimalPlaces);

                        // Built from the same JN_04 prefix as CTD.
                        code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode, calcItem.CalculationItemID);
                        code = String.Format("{0}-ACY", code); // DT Transition Deferred Transitional Tax – Currency Translation
                        // The -ACY suffix added above gives CTA a code different from the CTD
                        // journal, so the two keep separate journals and separate TR journal
                        // items.
                        JN_Group = cJournals.FilterItem(code);

                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, _ =>
                            {
                                _.Code = code;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CompanyID = trYear.CompanyID;
                                _.CalculationItemID = calcItem.CalculationItemID;
                                _.Description = String.Format("Deferred Income Transition Period Forex Translation"); // DT Transition Deferred Transitional Tax – Currency Translation
                            });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below
                            cJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            InitHelper.ProxyWithCopyBack(JN_Group, _ => db.TrackCompanyJournal(JN_Group.CompanyJournalID), _ =>
                            {
                                _.Description = String.Format("Deferred Income Transition Period Forex Translation"); // DT Transition Deferred Transitional Tax – Currency Translation
                            });
                            await db.SaveChangesAsync();
                        }

                        trJournal = trJournals.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                        newItem = (trJournal.CreatedByUserID == 0);

                        trJournal = db.TrackTRJournalItem(trJournal.TRJournalItemID);
                        if (trJournal.CreatedByUserID == 0)
                            trJournal = db.TRJournalItem.Add(db.TRJournalItem.Create());

                        LogLogic.LogChange(db.TransactionID, trJournal.TRJournalItemID, lockInfo.UserID, trJournal, _ =>
                        {
                            _.CompanyJournalID = JN_Group.CompanyJournalID;
                            _.GroupCode = calcGroup.GroupCode;
                            _.CalculationItemID = calcItem.CalculationItemID;
                            _.TRYearID = trDTItem.TRYearID;

                            // The opening and closing amounts still come from the history row,
                            // even though the current amount was computed from the item's closing
                            // balances.
                            _.OpeningAmount = historyItem.FromTD ?? 0;
                            _.CurrentAmount = ctaAmount;
                            _.ClosingAmount = historyItem.ToTD ?? 0;

                            _.OpeningRate = historyItem.FromRate ?? 0;
                            _.CurrentRate = historyItem.ToRate ?? 0;
                            _.ClosingRate = historyItem.ToRate ?? 0;

                            if (firstItem[historyItem.Operation])
                            {
                                _.YearToDateDRValue = ctaAmount > 0 ? ctaAmount : 0;
                                _.DRValue = ctaAmount > 0 ? ctaAmount : 0;
                                _.YTDDRBaseValue = 0;
                                _.DRBaseValue = 0;
                                firstItem[historyItem.Operation] = false;
                            }
                            else
                            {
                                _.YearToDateCRValue = ctaAmount < 0 ? ctaAmount * -1 : 0;
                                _.CRValue = ctaAmount < 0 ? ctaAmount * -1 : 0;
                                _.YTDCRBaseValue = 0;
                                _.CRBaseValue = 0;
                            }
                        });
                        await db.SaveChangesAsync();
                    }
                    else if (historyItem.Operation == "CTS")
                    {
                        // CTS combines both movements, ToTD at ToRate minus FromTD at FromRate, so
                        // it reflects the change in amount as well as the change in rate. All four
                        // history values must be set for the casts to succeed.
                        decimal ctsAmount = DTCLogic.GetDT((decimal)historyItem.ToTD, (decimal)historyItem.ToRate) -
                                            DTCLogic.GetDT((decimal)historyItem.FromTD, (decimal)historyItem.FromRate);
                        ctsAmount = Math.Round(ctsAmount, decimalPlaces);

                        // Uses the JN_11 prefix, with its own journal per group and calculation
                        // item.
                        code = CalculationLogic.CreateDTCJournalCode("JN_11", calcGroup.GroupCode, calcItem.CalculationItemID);
                        JN_Group = cJournals.FilterItem(code);

                        if (JN_Group.CreatedByUserID == 0)
                        {
                            JN_Group = db.CompanyJournal.Create();
                            db.CompanyJournal.Add(JN_Group);
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, _ =>
                            {
                                _.Code = code;
                                _.GroupCode = calcGroup.GroupCode;
                                _.CompanyID = trYear.CompanyID;
                                _.CalculationItemID = calcItem.CalculationItemID;
                                _.Description = String.Format("Deferred Income Unrealized Currency Translation"); // DT Deferred Tax Resolution Accruals - Currency Translation
                            });
                            await db.SaveChangesAsync(); // the new journal gets its ID, read below
                            cJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, trYear.CompanyID);
                        }
                        else
                        {
                            InitHelper.ProxyWithCopyBack(JN_Group, _ => db.TrackCompanyJournal(JN_Group.CompanyJournalID), _ =>
                            {
                                _.Description = String.Format("Deferred Income Unrealized Currency Translation"); // DT Deferred Tax Resolution Accruals - Currency Translation
                            });
                            await db.SaveChangesAsync();
                        }

                        trJournal = trJournals.FilterByCompanyJournal(JN_Group.CompanyJournalID).FirstOrDefault() ?? new TRJournalItem();
                        newItem = (trJournal.CreatedByUserID == 0);

                        trJournal = db.TrackTRJournalItem(trJournal.TRJournalItemID);
                        if (trJournal.CreatedByUserID == 0)
                            trJournal = db.TRJournalItem.Add(db.TRJournalItem.Create());

                        LogLogic.LogChange(db.TransactionID, trJournal.TRJournalItemID, lockInfo.UserID, trJournal, _ =>
                        {
                            _.CompanyJournalID = JN_Group.CompanyJournalID;
                            _.GroupCode = calcGroup.GroupCode;
                            _.CalculationItemID = calcItem.CalculationItemID;
                            _.TRYearID = trDTItem.TRYearID;

                            _.OpeningAmount = historyItem.FromTD ?? 0;
                            _.CurrentAmount = ctsAmount;
                            _.ClosingAmount = historyItem.ToTD ?? 0;

                            _.OpeningRate = historyItem.FromRate ?? 0;
                            _.CurrentRate = historyItem.ToRate ?? 0;
                            _.ClosingRate = historyItem.ToRate ?? 0;

                            // Debit on the first CTS row of the item and credit on later ones, as
                            // in the branches above.
                            if (firstItem[historyItem.Operation])
                            {
                                _.YearToDateDRValue = ctsAmount > 0 ? ctsAmount : 0;
                                _.DRValue = ctsAmount > 0 ? ctsAmount : 0;
                                _.YTDDRBaseValue = 0;
                                _.DRBaseValue = 0;
                                firstItem[historyItem.Operation] = false;
                            }
                            else
                            {
                                _.YearToDateCRValue = ctsAmount < 0 ? ctsAmount * -1 : 0;
                                _.CRValue = ctsAmount < 0 ? ctsAmount * -1 : 0;
                                _.YTDCRBaseValue = 0;
                                _.CRBaseValue = 0;
                            }
                        });
                        await db.SaveChangesAsync();
                    }

                    // Clears the flag after every row, including rows where the lambda passed to
                    // LogChange has already cleared it. An Operation value outside the seven keys
                    // makes this indexer throw KeyNotFoundException, which ends the run.
                    if (firstItem[historyItem.Operation])
                        firstItem[historyItem.Operation] = false;
                }
            }
            // Final save for anything still pending; each branch has already saved its own
            // changes.
            await db.SaveChangesAsync();
            // Closes the level-1 trace. It is not reached when an exception escapes from the code
            // above.
            TraceLeave(new { traceLevel = "1" });
        }
    }
}
