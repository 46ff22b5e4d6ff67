/*
 * Recalculates one deferred-tax FCA item and posts it to four tax journal items for the same
 * calculation, then recalculates the DTC and the period's journal. Once the lock is held, it looks
 * up the FCA value stored for the previous tax period in the same tax year. It sets the item's
 * value to the negated sum of the IS, equity and goodwill inputs and logs the old values first. It
 * then writes the FCA movement and the three balance items and recalculates. A once-off lock is
 * released in the finally block whether or not the work succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        public async static Task DoFCA(IRenveFenDbContext db, int calcHeaderID, int itemID, decimal total, decimal valueVA, decimal valueIS, decimal valueEquity, decimal valueGoodwill, LockInfo lockInfo)
        {
            // could be situation where its calc'ed before ids change so force lock to current valid way
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // The try starts only after the lock has been obtained, so the finally block releases
            // a lock only when one was actually taken.
            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                var header = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);

                var dtfca = DatabaseSelector.TrackDTFCA(db, itemID);

                var calcGroup = DatabaseSelector.SelectCalculationGroup(db, dtfca.CalculationGroupID);

                List<CompanyJournal> listCompanyJournal = DatabaseSelector.SelectCompanyJournalsByCompany(db, header.CompanyId);

                // Stays 0 unless the previous period, its calculation header and its FCA item are
                // all found.
                decimal previousFCA = 0;

                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, header.TaxPeriodId);

                var previous = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
                // Records are tested by CreatedByUserID rather than for null, so a record whose
                // creator id is 0 counts as absent.
                if (previous.CreatedByUserID != 0)
                {
                    // Only a previous period in the same tax year counts. For the first period of
                    // a year previousFCA stays 0, so the movement equals the full FCA total.
                    if (previous.TaxYearID == taxPeriod.TaxYearID)
                    {
                        var previousCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, previous.TaxPeriodID);

                        if (previousCalcHeader.CreatedByUserID != 0)
                        {
                            var previousDTFCA = DatabaseSelector.SelectDTFCAByCalculation(db, previousCalcHeader.Id);

                            if (previousDTFCA.CreatedByUserID != 0)
                            {
                                previousFCA = previousDTFCA.Value;
                            }
                        }
                    }
                }

                // log old values before updating
                LogLogic.LogChange(db.TransactionID, dtfca.DTFCAID, lockInfo.UserID, dtfca, dt =>
                {
                    dt.CalculationGroupID = dtfca.CalculationGroupID;
                    dt.Description = dtfca.Description;
                    dt.FCA = dtfca.FCA;
                    dt.Value = dtfca.Value;
                });

                // FCA is minus of sum of all values
                decimal fcaTotal = -1 * (valueIS + valueEquity + valueGoodwill);

                // Worked example: IS 100, equity 50 and goodwill -30 give -1 * 120 = -120.
                dtfca.Value = fcaTotal;

                // Picks the company journal with this code from the company's list. Its id selects
                // which tax journal item under the header is tracked.
                var JN_15_F_Group = listCompanyJournal.FilterItem("JN_15_F");

                TaxJournalItem journalTaxFCAMovement = DatabaseSelector.TrackTaxJournalItemByJournalAndCompanyJournal(db, journalHeader.TaxJournalHeaderID, JN_15_F_Group.CompanyJournalID);
                // A CreatedByUserID of 0 means no existing item was found, so a new entity is
                // created from the set instead.
                if (journalTaxFCAMovement.CreatedByUserID == 0)
                {
                    journalTaxFCAMovement = db.TaxJournalItem.Create();
                }

                bool change = true;
                decimal taxValueDR, taxValueCR;
                // The debit side is the change since the previous period, while the credit side is
                // the full current total. Example: a previous FCA of -100 and a current -120 give
                // DR -20 and CR -120.
                taxValueDR = fcaTotal - previousFCA;
                taxValueCR = fcaTotal;

                // The item is skipped only when both new values are zero and it already holds
                // zeros. A non-zero item still goes through, so it can be cleared to zero.
                if (taxValueDR == 0 && taxValueCR == 0 && journalTaxFCAMovement.IsZero())
                {
                    change = false;
                }

                if (change)
                {
                    // Each value is passed twice. A log entry is written only when the call
                    // returns true.
                    if (CalculationLogic.JournalItemChange(journalTaxFCAMovement, taxValueDR, taxValueDR, taxValueCR, taxValueCR))
                    {
                        LogLogic.LogChange(db.TransactionID, journalTaxFCAMovement.TaxJournalItemID, lockInfo.UserID, journalTaxFCAMovement);
                    }
                }

                // The IS balance item carries valueIS on both the debit and credit sides, with the
                // same skip-when-all-zero rule.
                var JN_15_I_Group = listCompanyJournal.FilterItem("JN_15_I");

                TaxJournalItem journalTaxISBalance = DatabaseSelector.TrackTaxJournalItemByJournalAndCompanyJournal(db, journalHeader.TaxJournalHeaderID, JN_15_I_Group.CompanyJournalID);
                if (journalTaxISBalance.CreatedByUserID == 0)
                {
                    journalTaxISBalance = db.TaxJournalItem.Create();
                }

                change = true;

                taxValueDR = valueIS;
                taxValueCR = valueIS;

                if (taxValueDR == 0 && taxValueCR == 0 && journalTaxISBalance.IsZero())
                {
                    change = false;
                }

                if (change)
                {
                    if (CalculationLogic.JournalItemChange(journalTaxISBalance, taxValueDR, taxValueDR, taxValueCR, taxValueCR))
                    {
                        LogLogic.LogChange(db.TransactionID, journalTaxISBalance.TaxJournalItemID, lockInfo.UserID, journalTaxISBalance);
                    }
                }

                // The equity balance item uses the same pattern with valueEquity on both sides.
                var JN_15_E_Group = listCompanyJournal.FilterItem("JN_15_E");

                TaxJournalItem journalTaxEquityBalance = DatabaseSelector.TrackTaxJournalItemByJournalAndCompanyJournal(db, journalHeader.TaxJournalHeaderID, JN_15_E_Group.CompanyJournalID);
                if (journalTaxEquityBalance.CreatedByUserID == 0)
                {
                    journalTaxEquityBalance = db.TaxJournalItem.Create();
                }

                change = true;

                taxValueDR = valueEquity;
                taxValueCR = valueEquity;

                if (taxValueDR == 0 && taxValueCR == 0 && journalTaxEquityBalance.IsZero())
                {
                    change = false;
                }

                if (change)
                {
                    if (CalculationLogic.JournalItemChange(journalTaxEquityBalance, taxValueDR, taxValueDR, taxValueCR, taxValueCR))
                    {
                        LogLogic.LogChange(db.TransactionID, journalTaxEquityBalance.TaxJournalItemID, lockInfo.UserID, journalTaxEquityBalance);
                    }
                }

                // The goodwill balance item uses the same pattern with valueGoodwill on both
                // sides.
                var JN_15_G_Group = listCompanyJournal.FilterItem("JN_15_G");

                TaxJournalItem journalTaxGoodwillBalance = DatabaseSelector.TrackTaxJournalItemByJournalAndCompanyJournal(db, journalHeader.TaxJournalHeaderID, JN_15_G_Group.CompanyJournalID);
                if (journalTaxGoodwillBalance.CreatedByUserID == 0)
                {
                    journalTaxGoodwillBalance = db.TaxJournalItem.Create();
                }

                change = true;

                taxValueDR = valueGoodwill;
                taxValueCR = valueGoodwill;

                if (taxValueDR == 0 && taxValueCR == 0 && journalTaxGoodwillBalance.IsZero())
                {
                    change = false;
                }

                if (change)
                {
                    if (CalculationLogic.JournalItemChange(journalTaxGoodwillBalance, taxValueDR, taxValueDR, taxValueCR, taxValueCR))
                    {
                        LogLogic.LogChange(db.TransactionID, journalTaxGoodwillBalance.TaxJournalItemID, lockInfo.UserID, journalTaxGoodwillBalance);
                    }
                }

                // Runs after the FCA value and all four journal items have been updated. The
                // journal for the whole tax period is then recalculated.
                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);

                await CalculationLogic.CalculateJournal(db, header.TaxPeriodId, lockInfo);

            }
            finally
            {
                // Only once-off locks are removed here. Because this is the finally block, the
                // removal also runs when an earlier step throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
