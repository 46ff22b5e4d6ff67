using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using static RenveFen.Framework.Model.DatabaseSelector;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        public static async Task DoAdjustment(IRenveFenDbContext db, int calcHeaderID, long itemID, bool isFC, decimal openingCA,
            decimal openingTB, string adjJournalName, string adjDRJournal, string adjCRJournal, string dtJournalName, string dtDRJournal,
            string dtCRJournal, DTCOBAdjustType adjustmentType, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so a failed lock never reaches the finally
            // block and never removes a lock it does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                var header = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
                var item = DatabaseSelector.TrackDTCItem(db, itemID);

                var calcGroup = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                var compJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, header.CompanyId);
                // The journal method depends on when the calculation header was created, so older
                // calculations keep the older method of booking journals.
                var isNewJnlMethod = await ManagerLogic.IsNewJnlMethodValid(db, header.DateCreated);
                // isFC selects the foreign currency path. That path never applies openingTB to the
                // item.
                if (isFC)
                {
                    if (isNewJnlMethod)
                    {
                        var jnlCode = "FPYA";

                        // The new history entry is numbered after the existing ones. With 3
                        // entries on record, this one becomes number 4.
                        var historyNumber = DatabaseSelector.SelectDTCHistoryByDTCItem(db, item.DTCItemID).Count + 1;
                        // The "before" figure uses the item's current foreign currency opening
                        // values. The "after" figure uses the new carrying amount with the item's
                        // existing foreign currency tax base, not openingTB.
                        var calculatedDTA = GetTD(item.FCOpeningCA, item.FCOpeningTB);
                        var calculatedDTL = GetTD(openingCA, item.FCOpeningTB);

                        AddOperation(db, item.DTCItemID, historyNumber, jnlCode, null, calculatedDTA, calculatedDTL, null, item.OpeningRate, lockInfo);

                        // Under the new journal method, this branch only clears the foreign
                        // currency results. The balances are rebuilt when the item's journals are
                        // recalculated after saving.
#if NOT_YET_COMPILING // DTCItem.DTAValueFC/DTAOpeningBalFC/DTAIncomeFC/DTACloseBalFC/DTAOtherComprehensiveIncomeFC/DTALiabilityValueFC/DTLOpeningBalFC/DTLIncomeFC/DTLOtherComprehensiveIncomeFC/DTLCloseBalFC/DeferredIncomeTaxExpenseIncomeStatementFC/DeferredIncomeTaxExpenseOtherComprehensiveFC (stored FC results) exist nowhere in this model, whose DTCItem keeps no FC results to clear
                        LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, i =>
                        {
                            i.DTAValueFC = 0;
                            i.DTAOpeningBalFC = 0;
                            i.DTAIncomeFC = 0;
                            i.DTACloseBalFC = 0;
                            i.DTAOtherComprehensiveIncomeFC = 0;
                            i.DTALiabilityValueFC = 0;
                            i.DTLOpeningBalFC = 0;
                            i.DTLIncomeFC = 0;
                            i.DTLOtherComprehensiveIncomeFC = 0;
                            i.DTLCloseBalFC = 0;
                            i.DeferredIncomeTaxExpenseIncomeStatementFC = 0;
                            i.DeferredIncomeTaxExpenseOtherComprehensiveFC = 0;
                        });
#endif
                    }
                    else
                    {
#if NOT_YET_COMPILING // the old-method FC path clears stored FC results and posts a JN_16 journal of another model: DTCItem.DTAValueFC/DTAOpeningBalFC/DTAIncomeFC/DTACloseBalFC/DTAOtherComprehensiveIncomeFC/DTALiabilityValueFC/DTLOpeningBalFC/DTLIncomeFC/DTLOtherComprehensiveIncomeFC/DTLCloseBalFC/DeferredIncomeTaxExpenseIncomeStatementFC/DeferredIncomeTaxExpenseOtherComprehensiveFC (stored FC results) exist nowhere in this model, whose DTCItem keeps no FC results to clear; CompanyJournal.CompanyJournalCategoryID/TransactionDate/CreditAccountCode/DebitAccountCode/CreditAmount/DebitAmount/...FC/JournalHeaderId/IsOrigin, TaxJournalItem.JournalCode/Label/Taxation/Counterparty/RecordNumber/RecordDescription/LineNo/NatureCode/.../DTCItemID, DatabaseSelector.SelectCompanyJournalCategoryIDByCode exist nowhere; the 005 CompanyJournal is a journal definition and no built code of this model posts a per-edit DTC journal (as in UpdateItemPassthrough, DTCLogic.ItemOperations.cs). Until then such calculations are only recalculated
                        // The foreign currency deferred tax is captured before the opening carrying
                        // amount changes and the result fields are cleared, and is compared with the
                        // value computed afterwards.
                        var beforeDT = GetDT(item.FCOpeningCA, item.FCOpeningTB, item.OpeningRate);
                        LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, i =>
                        {
                            i.FCOpeningCA = openingCA;
                            i.DTAValueFC = 0;
                            i.DTAOpeningBalFC = 0;
                            i.DTAIncomeFC = 0;
                            i.DTACloseBalFC = 0;
                            i.DTALiabilityValueFC = 0;
                            i.DTLOpeningBalFC = 0;
                            i.DTLIncomeFC = 0;
                            i.DTLCloseBalFC = 0;
                            i.DeferredIncomeTaxExpenseIncomeStatementFC = 0;

                        });
                        var newDT = (GetDT(item.FCOpeningCA, item.FCOpeningTB, item.OpeningRate) - beforeDT);
                        bool hasFCothervalues = true;
                        decimal newFCDRValue = 0;
                        decimal newFCCRValue = 0;
                        decimal newFCYTDDRValue = 0;
                        decimal newFCYTDCRValue = 0;
                        // All four amounts take the same difference, so the check below comes down
                        // to newDT being zero. When it is zero, no journal is created.
                        newFCDRValue = newDT;
                        newFCCRValue = newDT;
                        newFCYTDDRValue = newDT;
                        newFCYTDCRValue = newDT;
                        if (newFCDRValue == 0 && newFCCRValue == 0 && newFCYTDDRValue == 0 && newFCYTDCRValue == 0)
                        {
                            hasFCothervalues = false;
                        }

                        if (hasFCothervalues)
                        {
                            var dtcJournal = compJournals.FilterItem("JN_16");
                            string journalCode = "JN_16";
                            // The per-item journal code is built from "JN_16", the group code and
                            // the calculation item. This throws if the item has no
                            // CalculationItemID.
                            journalCode = CalculationLogic.CreateDTCJournalCode(journalCode, calcGroup.GroupCode,
                                item.CalculationItemID.Value);
                            var JN_Group = db.CompanyJournal.Create();
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, g =>
                            {
                                g.CompanyJournalCategoryID = SelectCompanyJournalCategoryIDByCode(db, header.CompanyId, "Permanent/DTD");
                                g.Code = journalCode;
                                // The company's JN_16 name is used when it exists and is not
                                // blank. Otherwise a fixed name is used.
                                g.JournalName = (dtcJournal != null && string.IsNullOrWhiteSpace(dtcJournal.JournalName) == false) ? dtcJournal.JournalName : "Deferred tax income statement";
                                g.TransactionDate = header.DateFinish;
                                g.CreditAccountCode = dtCRJournal;
                                g.DebitAccountCode = dtDRJournal;
                                // This journal is booked in foreign currency only, so the local
                                // amounts stay null.
                                g.CreditAmount = null;
                                g.DebitAmount = null;
                                g.CreditAmountFC = newFCCRValue;
                                g.DebitAmountFC = newFCDRValue;
                                g.CreditAmountFCYTD = newFCYTDCRValue;
                                g.DebitAmountFCYTD = newFCYTDDRValue;
                                g.TaxPeriodId = journalHeader.TaxPeriodID;
                                g.JournalHeaderId = journalHeader.ID;
                                g.IsOrigin = false;
                            });
                            var JN_16 = db.TaxJournalItem.Create();
                            LogLogic.LogChange(db.TransactionID, JN_16.TaxJournalItemID, lockInfo.UserID, JN_16, j =>
                            {
                                j.TaxJournalHeaderID = journalHeader.ID;
                                // When the company has no JN_16 journal, the code, nature and OCI
                                // flag fall back to fixed values.
                                j.JournalCode = (dtcJournal != null) ? dtcJournal.Code : "JN_16";
                                j.Label = "journal_JN_16_Label1";
                                j.Taxation = "Adjustments";
                                j.Counterparty = "OCI a/c with deferred tax col";
                                j.RecordNumber = null;
                                j.RecordDescription = "Deferred tax income statement";
                                j.LineNo = 1;
                                j.NatureCode = (dtcJournal != null) ? dtcJournal.Nature1Code : "Deferred tax income statement";
                                j.NatureValue = (dtcJournal != null) ? dtcJournal.Nature1 : "YES";
                                j.CompanyJournalID = JN_Group.CompanyJournalID;
                                j.WithinRegional = null;
                                j.OutsideRegional = null;
                                j.TaxOnChange = null;
                                j.CalculationItemID = item.CalculationItemID;
                                j.DTCItemID = item.DTCItemID;
                                j.YTDCalculated = true;
                                j.MonthlyCalculated = false;
                                j.OCI = (dtcJournal != null) ? dtcJournal.OCI : false;
                                j.IncludeBalance = false;
                                j.ExcludeBalance = true;
                                j.ExcludeOpeningBalance = false;
                            });
                        }
#endif
                    }
                }
                else
                {
                    if (isNewJnlMethod)
                    {
                        string jnlCode = string.Empty;
                        // An adjustment type other than these three leaves the history code empty.
                        if (adjustmentType == DTCOBAdjustType.Revaluation)
                            jnlCode = "REV";
                        else if (adjustmentType == DTCOBAdjustType.Adjustment)
                            jnlCode = "PYA";
                        else if (adjustmentType == DTCOBAdjustType.Intercompany)
                            jnlCode = "ICO";

                        var historyNumber = DatabaseSelector.SelectDTCHistoryByDTCItem(db, item.DTCItemID).Count + 1;
                        // The history compares the item's current local opening values with the
                        // new ones passed in, and is recorded before the item itself changes.
                        var calculatedDTA = GetTD(item.OpeningCA, item.OpeningTB);
                        var calculatedDTL = GetTD(openingCA, openingTB);

                        AddOperation(db, item.DTCItemID, historyNumber, jnlCode, adjCRJournal, calculatedDTA, calculatedDTL, null, item.OpeningRate, lockInfo);

                        var defaultJournalIfMissing = "Deferred tax income statement";
                        if (adjustmentType == DTCOBAdjustType.Intercompany)
                            defaultJournalIfMissing = "Intercompany";

                        // This write is logged through LogChange so the change to the opening
                        // values is kept in the item's change log.
                        LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, i =>
                        {
                            i.OpeningCA = openingCA;
                            i.OpeningTB = openingTB;
                        });
                    }
                    else
                    {
                        // The deferred tax is captured before the opening values change, so the
                        // journal books only the movement.
                        var beforeDT = GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate);
                        LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, i =>
                        {
                            i.OpeningCA = openingCA;
                            i.OpeningTB = openingTB;
                        });
#if NOT_YET_COMPILING // the old-method journal posting (taken for calculations created before the "New Journalling Method Valid From" date) is written for another model: CompanyJournal.CompanyJournalCategoryID/TransactionDate/CreditAccountCode/DebitAccountCode/CreditAmount/DebitAmount/...FC/JournalHeaderId/IsOrigin, TaxJournalItem.JournalCode/Label/Taxation/Counterparty/RecordNumber/RecordDescription/LineNo/NatureCode/.../DTCItemID, DatabaseSelector.SelectCompanyJournalCategoryIDByCode exist nowhere; the 005 CompanyJournal is a journal definition and no built code of this model posts a per-edit DTC journal (as in UpdateItemPassthrough, DTCLogic.ItemOperations.cs). Until then such calculations take only the new opening figures
                        // The item is read again here, after LogChange has applied the new opening
                        // values. If this line moved above the change, the difference would always
                        // be zero.
                        var afterDT = GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate);
                        // journalValue is the change in deferred tax. For example, if it was 1,000
                        // before and 1,150 after, the adjustment journal is 150.
                        var journalValue = afterDT - beforeDT;
                        if (journalValue != 0)
                        {
                            string journalCode = string.Empty;
                            // Only Revaluation and Adjustment get a journal code. For any other
                            // type the code stays empty.
                            if (adjustmentType == DTCOBAdjustType.Revaluation)
                                journalCode = CalculationLogic.CreateDTCJournalCode("Reval", calcGroup.GroupCode, item.CalculationItemID.Value);
                            else if (adjustmentType == DTCOBAdjustType.Adjustment)
                                journalCode = CalculationLogic.CreateDTCJournalCode("Adj", calcGroup.GroupCode, item.CalculationItemID.Value);

                            var JN_Group = db.CompanyJournal.Create();
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, g =>
                            {
                                g.Code = journalCode;
                                g.JournalName = adjJournalName;
                                g.TransactionDate = header.DateFinish;
                                g.CreditAccountCode = adjCRJournal;
                                g.DebitAccountCode = adjDRJournal;
                                // The debit and the credit carry the same amount, so the journal
                                // balances.
                                g.CreditAmount = journalValue;
                                g.DebitAmount = journalValue;
                                g.TaxPeriodId = journalHeader.TaxPeriodID;
                                g.JournalHeaderId = journalHeader.ID;
                                g.IsOrigin = false;
                            });
                            var adjJournalItem = db.TaxJournalItem.Create();
                            LogLogic.LogChange(db.TransactionID, adjJournalItem.TaxJournalItemID, lockInfo.UserID, adjJournalItem, j =>
                            {
                                j.TaxJournalHeaderID = journalHeader.ID;
                                j.JournalCode = journalCode;
                                j.RecordDescription = adjJournalName;
                                j.LineNo = 1;
                                j.CompanyJournalID = JN_Group.CompanyJournalID;
                                j.CalculationItemID = item.CalculationItemID;
                                j.DTCItemID = item.DTCItemID;
                                j.YTDCalculated = true;
                                j.MonthlyCalculated = false;
                            });
                        }

                        // The deferred tax journal books the opposite of the adjustment journal,
                        // so a movement of 150 gives -150 here. When nothing moved, both journals
                        // are skipped.
                        var balanceShift = -1 * journalValue;
                        if (balanceShift != 0)
                        {
                            string journalCode = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, item.CalculationItemID.Value);
                            var JN_Group = db.CompanyJournal.Create();
                            LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, g =>
                            {
                                g.Code = journalCode;
                                g.JournalName = dtJournalName;
                                g.TransactionDate = header.DateFinish;
                                g.CreditAccountCode = dtCRJournal;
                                g.DebitAccountCode = dtDRJournal;
                                g.CreditAmount = balanceShift;
                                g.DebitAmount = balanceShift;
                                g.TaxPeriodId = journalHeader.TaxPeriodID;
                                g.JournalHeaderId = journalHeader.ID;
                                g.IsOrigin = false;
                            });
                            var JN_02 = db.TaxJournalItem.Create();
                            LogLogic.LogChange(db.TransactionID, JN_02.TaxJournalItemID, lockInfo.UserID, JN_02, j =>
                            {
                                j.TaxJournalHeaderID = journalHeader.ID;
                                j.JournalCode = journalCode;
                                j.RecordDescription = dtJournalName;
                                j.LineNo = 1;
                                j.CompanyJournalID = JN_Group.CompanyJournalID;
                                j.CalculationItemID = item.CalculationItemID;
                                j.DTCItemID = item.DTCItemID;
                                j.YTDCalculated = true;
                                j.MonthlyCalculated = false;
                            });
                        }
#endif
                    }
                }


                // The item, history and journal rows are saved before the three recalculations.
                // The recalculations run in a fixed order: the item's journals, then the whole
                // deferred tax calculation, then the period's journal totals.
                await db.SaveChangesAsync();

                await CalculationLogic.CalculateDTCJournal(db, itemID, lockInfo);

                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);

                await CalculationLogic.CalculateJournal(db, header.TaxPeriodId, lockInfo);
            }
            finally
            {
                // Only once-off locks are released here. Any other lock stays with the caller
                // after this method returns or throws.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
