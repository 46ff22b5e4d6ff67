using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        /// <summary>
        /// Changes the status of a deferred tax item. Under the new journal method it rewrites the
        /// item's history. Otherwise it overwrites the closing figures and posts adjustment
        /// journals for the differences. The item and any item linked to it are both handled.
        /// </summary>
        public static async Task DoStatusChange(IRenveFenDbContext db, int calcHeaderID, long itemID, decimal openingCA, decimal openingTB, decimal rate, string dtCRJournal, string scCRJournal, string scJournalName, string scDRJournal, LockInfo lockInfo)
        {
            // The lock is taken before the try block. If taking it fails, the finally block never
            // runs, so a lock this call does not hold is never removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                var header = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
                var item = DatabaseSelector.TrackDTCItem(db, itemID);

                var allItemsInCalculation = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                var calculationGroup = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);

                // The journal method is chosen from the calculation header's creation date.
                // Headers on the new method get their history rewritten. Older headers get
                // adjustment journals instead.
                if (await ManagerLogic.IsNewJnlMethodValid(db, header.DateCreated))
                {
                    DTCItem fcItem = null;
                    foreach (var otherItem in allItemsInCalculation)
                    {
                        if (otherItem.LinkedDTCItemID != null && otherItem.LinkedDTCItemID == item.DTCItemID)
                        {
                            fcItem = otherItem;
                            break;
                        }
                    }

                    // delete CTA operations
                    var ctaOperations = new List<DTCHistory>();
                    var ops = DatabaseSelector.SelectDTCHistoryByDTCItem(db, item.DTCItemID);
                    foreach (var op in ops)
                    {
                        // Only CTA operations are removed. Every other operation is kept and
                        // renumbered.
                        if (op.Operation == "CTA")
                            ctaOperations.Add(op);
                    }
                    foreach (var op in ctaOperations)
                    {
                        var trackedOp = DatabaseSelector.TrackDTCHistory(db, op.DTCHistoryID);
                        db.DTCHistory.Remove(trackedOp);
                        LogLogic.LogDelete(db.TransactionID, trackedOp, lockInfo.UserID);
                    }

                    // re-sequence operations.
                    await db.SaveChangesAsync();
                    var nOps = DatabaseSelector.TrackDTCHistoryByDTCItem(db, item.DTCItemID);
                    // After the CTA rows are removed, the remaining operations are renumbered 1..n
                    // with no gaps. A row is only logged as changed when its sequence actually
                    // differs.
                    for (int i = 0; i < nOps.Count; i++)
                    {
                        var opp = nOps[i];
                        if (opp.Sequence != i + 1)
                        {
                            LogLogic.LogChange(db.TransactionID, opp.DTCHistoryID, lockInfo.UserID, opp, (c) => { c.Sequence = i + 1; });
                        }
                    }

                    // The deletions and renumbering are saved first. The new CTS operation below
                    // then takes the next number, nOps.Count + 1.
                    await db.SaveChangesAsync();
                    
                    // add CTS
                    int seqNo = nOps.Count + 1;
                    // dt comes from the item's stored opening figures. ocd comes from the opening
                    // figures passed in. The CTS operation records the move from one to the other.
                    decimal dt = GetTD(item.OpeningCA, item.OpeningTB);
                    decimal ocd = GetTD(openingCA, openingTB);
                    DTCLogic.AddOperation(db, item.DTCItemID, seqNo, "CTS", scCRJournal, dt, ocd, item.OpeningRate, rate, lockInfo);
                    if (fcItem != null)
                    {
                        nOps = DatabaseSelector.SelectDTCHistoryByDTCItem(db, fcItem.DTCItemID);
                        seqNo = nOps.Count + 1;
                        dt = GetTD(fcItem.OpeningCA, fcItem.OpeningTB);
                        // The linked item is passed dt as both the before and after value. Its
                        // amount stays the same and only the rate moves to the new rate.
                        DTCLogic.AddOperation(db, fcItem.DTCItemID, seqNo, "CTS", scCRJournal, dt, dt, fcItem.OpeningRate, rate, lockInfo);
                    }

                    // Under the new method the item's closing rate becomes the passed rate. The
                    // exchange-rate conversion is marked as not done, so it has to run again.
                    LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, (c) =>
                    {
#if NOT_YET_COMPILING // DTCItem.ExchangeRateConverted/ExchangeRateConversionDate (the "conversion to be run again" mark) exist nowhere in this model
                        c.ExchangeRateConverted = false;
                        c.ExchangeRateConversionDate = null;
#endif
                        c.ClosingRate = rate;
                    });
#if NOT_YET_COMPILING // DTCItem.ExchangeRateConverted/ExchangeRateConversionDate (the "conversion to be run again" mark) exist nowhere in this model
                    if (fcItem != null)
                        InitHelper.ProxyWithCopyBack(fcItem, (p) => p, (c) =>
                        {
                            c.ExchangeRateConverted = false;
                            c.ExchangeRateConversionDate = null;
                        });
#endif

                    fcItem = null;
                    nOps = null;
                }
                else
                {
                    // This must be read before the LogChange below overwrites the closing values.
                    // Otherwise the journal value would always be zero.
                    var initialDT = GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate);
                    LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, (c) =>
                    {
                        c.ClosingCA = openingCA;
                        c.ClosingTB = openingTB;
                        c.ClosingRate = rate;
                    });
                    var calcDT = GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate);
                    var linkedClosingDT = 0m;
                    var newLinkedClosingDT = 0m;

                    DTCItem savedLinkedItem = null;
                    // There is no break here. Every item linked to this one has its closing values
                    // reset to its opening values. savedLinkedItem and the two linked DT values
                    // keep only the last match.
                    foreach (var otherItem in allItemsInCalculation)
                    {
                        if (otherItem.LinkedDTCItemID != null && otherItem.LinkedDTCItemID == item.DTCItemID)
                        {
                            savedLinkedItem = otherItem;
                            linkedClosingDT = GetDT(otherItem.ClosingCA, otherItem.ClosingTB, otherItem.ClosingRate);

                            InitHelper.ProxyWithCopyBack(otherItem, (p) => DatabaseSelector.TrackDTCItem(db, p.DTCItemID), (c) =>
                            {
                                // Resetting closing to opening removes the linked item's period
                                // movement. The journal further down posts that removed movement.
                                c.ClosingCA = c.OpeningCA;
                                c.ClosingTB = c.OpeningTB;
                                c.ClosingRate = c.OpeningRate;
                            });

                            newLinkedClosingDT = GetDT(otherItem.ClosingCA, otherItem.ClosingTB, otherItem.ClosingRate);
                        }
                    }

#if NOT_YET_COMPILING // the old-method journal posting (taken for calculations created before the "New Journalling Method Valid From" date) is written for another model: CompanyJournal.JournalCode/JournalDate/JournalDescription/CalculationEffectiveDate/CalculationTypeID/RelatedCalcHeaderID/CalculationHeader/TaxPeriodID, TaxJournalItem.DR_Acc/CR_Acc/DR_FC/CR_FC/PeriodValue/JournalIndicator/CalculationMethod/LinkId/NewLinkId, TaxJournalHeader.CalculationEffectiveDate/CalculationGroupID/CalculationTypeID/TaxPeriodID, DTCItem.DTCItemCode/Description/FunctionalCurrency, CalendarRules, SettingsLogic, InitHelper.CreateDescriptionJournal exist nowhere; the 005 CompanyJournal is a journal definition and no built code of this model posts a per-edit DTC journal (as in UpdateItemPassthrough, DTCLogic.ItemOperations.cs). Until then such calculations take only the new closing figures
                    // The journal posts the change in deferred tax. For example, if the closing DT
                    // was 100 before and 80 after, the value is -20. A zero change posts no
                    // journal.
                    var journalValue = calcDT - initialDT;
                    var linkedJournalValue = newLinkedClosingDT - linkedClosingDT;

                    // Create journal if main journal value is non-zero
                    if (journalValue != 0)
                    {
                        var journalCode = CalculationLogic.CreateDTCJournalCode("JN_11", calculationGroup.GroupCode, item.CalculationItemID.Value);
                        // A timestamp suffix, to the second, keeps repeated status changes from
                        // reusing the same journal code. Two calls within the same second would
                        // still produce the same code.
                        journalCode = $"{journalCode}-{DateTime.Now.ToString("yyMMddHHmmss")}";
                        var JN_Group = db.CompanyJournal.Create();
                        LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (c) =>
                        {
                            c.CalculationItemID = item.CalculationItemID;
                            c.JournalCode = journalCode;
                            // The journal date comes from the configured journal-date rule applied
                            // to the current time.
                            c.JournalDate = CalendarRules.CalcDate(SettingsLogic.JournalDate, DateTime.Now);

                            c.JournalDescription = InitHelper.CreateDescriptionJournal(db, calculationGroup, c.JournalCode, item.DTCItemCode + " - " + item.Description);

                            c.JournalName = "Deferred Tax Liabilities";

                            c.CalculationEffectiveDate = journalHeader.CalculationEffectiveDate;
                            c.CalculationGroupID = journalHeader.CalculationGroupID;
                            c.CalculationTypeID = journalHeader.CalculationTypeID;
                            c.RelatedCalcHeaderID = calcHeaderID;
                            c.CalculationHeader = journalHeader;
                            c.CalculationItemID = item.CalculationItemID;
                            c.TaxPeriodID = journalHeader.TaxPeriodID;
                        });

                        var newItem = db.TaxJournalItem.Create();
                        LogLogic.LogChange(db.TransactionID, newItem.TaxJournalItemID, lockInfo.UserID, newItem, (c) =>
                        {
                            c.DR_Acc = scDRJournal;
                            c.CR_Acc = scCRJournal;
                            // Debit and credit carry the same value, so the journal balances. The
                            // value is signed, so a decrease posts negative amounts.
                            c.DR_Value = journalValue;
                            c.CR_Value = journalValue;
                            c.CR_FC = item.FunctionalCurrency;
                            c.DR_FC = item.FunctionalCurrency;
                            c.PeriodValue = journalValue;
                            c.JournalIndicator = scJournalName;
                            c.CalculationMethod = journalCode;
                            // LinkId ties the journal line to the calculation item. NewLinkId ties
                            // it to the DTC item code.
                            c.LinkId = $"JN_DTL_{item.CalculationItemID}";
                            c.NewLinkId = $"DTL_{item.DTCItemCode}";
                        });
                    }

                    // Create journal for linked item if applicable and non-zero
                    if (savedLinkedItem != null && linkedJournalValue != 0)
                    {
                        var journalCode = CalculationLogic.CreateDTCJournalCode("JN_11", calculationGroup.GroupCode, savedLinkedItem.CalculationItemID.Value);
                        journalCode = $"{journalCode}-{DateTime.Now.ToString("yyMMddHHmmss")}";
                        var JN_Group = db.CompanyJournal.Create();
                        LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, (c) =>
                        {
                            c.CalculationItemID = savedLinkedItem.CalculationItemID;
                            c.JournalCode = journalCode;
                            c.JournalDate = CalendarRules.CalcDate(SettingsLogic.JournalDate, DateTime.Now);

                            c.JournalDescription = InitHelper.CreateDescriptionJournal(db, calculationGroup, c.JournalCode, savedLinkedItem.DTCItemCode + " - " + savedLinkedItem.Description);

                            c.JournalName = "Deferred Tax Liabilities";

                            c.CalculationEffectiveDate = journalHeader.CalculationEffectiveDate;
                            c.CalculationGroupID = journalHeader.CalculationGroupID;
                            c.CalculationTypeID = journalHeader.CalculationTypeID;
                            c.RelatedCalcHeaderID = calcHeaderID;
                            c.CalculationHeader = journalHeader;
                            c.CalculationItemID = savedLinkedItem.CalculationItemID;
                            c.TaxPeriodID = journalHeader.TaxPeriodID;
                        });

                        var newItem = db.TaxJournalItem.Create();
                        LogLogic.LogChange(db.TransactionID, newItem.TaxJournalItemID, lockInfo.UserID, newItem, (c) =>
                        {
                            c.DR_Acc = scDRJournal;
                            c.CR_Acc = scCRJournal;
                            c.DR_Value = linkedJournalValue;
                            c.CR_Value = linkedJournalValue;
                            c.CR_FC = savedLinkedItem.FunctionalCurrency;
                            c.DR_FC = savedLinkedItem.FunctionalCurrency;
                            c.PeriodValue = linkedJournalValue;
                            c.JournalIndicator = scJournalName;
                            c.CalculationMethod = journalCode;
                            c.LinkId = $"JN_DTL_{savedLinkedItem.CalculationItemID}";
                            c.NewLinkId = $"DTL_{savedLinkedItem.DTCItemCode}";
                        });
                    }
#endif
                }
                // This saves both branches. Under the new method that means the CTS operations and
                // flag changes. Otherwise it means the closing values and journals.
                await db.SaveChangesAsync();

                // Recalculation order: this item's DTC journal first, then the whole calculation,
                // then the journals for the tax period. Each step works from the figures the one
                // before it has just saved.
                await CalculationLogic.CalculateDTCJournal(db, itemID, lockInfo);
                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);
                await CalculationLogic.CalculateJournal(db, header.TaxPeriodId, lockInfo);

            }
            finally
            {
                // This runs on success and on failure, so a once-off lock never outlives the call.
                // Locks that are not once-off are left for the caller.
                if (lockInfo.OnceOff)       // clear lock if onceoff
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
