/*
 * Recomputes a tax return year's journal debit values and their foreign-currency equivalents. The
 * year-to-date CTC_N group total goes into journal JN_01. The movement of the RTC_J group's
 * sequence-3 royalty items goes into JN_20 and JN_21, split between refined and unrefined income
 * categories. Each journal item is logged through LogLogic.LogChange only when TRJournalItemChange
 * reports a difference, and each journal is saved in turn. Every non-foreign-currency item of the
 * year then gets FC values at the average rate of the closest approved accrual calculation's tax
 * period, and zero items are deleted last.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Units;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        #region Journal

        /// <summary>Codes of the company journals this calculation writes (CompanyJournal.Code).</summary>
        private static class JournalCode
        {
            public const string JN_01 = "JN_01";
            public const string JN_20 = "JN_20";
            public const string JN_21 = "JN_21";
        }

        /// <summary>Code of the royalty tax calculation group read for the RTC journals.</summary>
        private static class RTCGroupCode
        {
            public const string RTC_J = "RTC_J";
        }

        /// <summary>
        /// The three journal writes are each saved before the FC pass selects the year's journal
        /// items, and zero-item deletion follows the final save.
        /// </summary>
        public static async Task CalculateTRJournal(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            var trYear = db.SelectTRYear(trYearID);
            var companyCurrencyLC = db.SelectLC(trYear.CompanyID, trYear.EndDate);
            var companyCurrencyFC = db.SelectFC(trYear.CompanyID, trYear.EndDate);

            // With no approved accrual calculation an empty CalcHeader is used, and its default
            // TaxPeriodId feeds both the rate lookup and the tax period lookup.
            var calcHeader = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, trYear.CompanyID, trYear.EndDate) ?? new CalcHeader();

            // The reversing flag from this lookup goes unchanged into every AtAverageRate call in
            // the FC pass, together with the hyperinflation flag.
            var avgExchangeRate = FetchHelper.FetchExchangeRate(
                db,
                calcHeader.TaxPeriodId, 
                companyCurrencyLC.CurrencyID, 
                companyCurrencyFC.CurrencyID,
                out bool reversing);

            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);

            //check if functional currency is hyperinflationary - this changes FC conversion
            var isFunctionalCurrencyHyperInflationary = await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, trYear.CompanyID, taxPeriod.StartDate);

            // JN_01 receives the year's CTC_N group total as its year-to-date debit, and its item
            // is fetched through the context's tracking call.
            var ctcItem = db.SelectTRCTCItemGroupTotal(trYearID, "CTC_N");
            var cj_JN_01 = db.SelectCompanyJournalByCompanyAndCode(trYear.CompanyID, JournalCode.JN_01);
            var CTCJournalItem = db.TrackTRJournalItemByYearAndCompanyJournal(trYearID, cj_JN_01.CompanyJournalID);

            var cj_JN_20 = db.SelectCompanyJournalByCompanyAndCode(trYear.CompanyID, JournalCode.JN_20);
            var RTCRefinedJournalItem = db.TrackTRJournalItemByYearAndCompanyJournal(trYearID, cj_JN_20.CompanyJournalID);

            var cj_JN_21 = db.SelectCompanyJournalByCompanyAndCode(trYear.CompanyID, JournalCode.JN_21);
            var RTCUnrefinedJournalItem = db.TrackTRJournalItemByYearAndCompanyJournal(trYearID, cj_JN_21.CompanyJournalID);

            // Rounding happens before any comparison, so a total below half a unit of the last
            // decimal place counts as zero.
            decimal Current_DR = Math.Round(ctcItem.NewCalculationValue, decimalPlaces);
            bool newItem;

            bool checkZeroRecord = true;
            // The write is skipped only when the rounded total is zero and the existing item is
            // zero too; a zero total against a non-zero item still goes through, so the old value
            // is set to zero rather than left standing.
            if (Current_DR == 0 && EnumerableFilter.IsZero(CTCJournalItem))
            {
                checkZeroRecord = false;
            }

            if(checkZeroRecord)
            {
                if (TRJournalItemChange(CTCJournalItem,
                    ytdDRValue: Current_DR /* the model holds no WPE/LC copies of the value (TRJournalItem.YearToDateDRValue is the local one),
                    yearToDateDRValueWPE: Current_DR,
                    yearToDateDRValueLC: Current_DR,
                    yearToDateDRValueWPELC: Current_DR */))
                {
                    // An item whose CreatedByUserID is 0 is replaced by a fresh entity from
                    // db.TRJournalItem.Create() before the change is logged.
                    if (newItem = CTCJournalItem.CreatedByUserID == 0)
                    {
                        CTCJournalItem = db.TRJournalItem.Create();
                    }
                    LogLogic.LogChange(db.TransactionID, CTCJournalItem.TRJournalItemID, lockInfo.UserID, CTCJournalItem, i => i.YearToDateDRValue = Current_DR);
                }
                // The save sits inside the checkZeroRecord block, so a skipped journal issues no
                // save.
                await db.SaveChangesAsync();
            }

            var trRTCHeader = db.SelectTRRTCHeaderByTRYear(trYearID);
            // Only this year's RTC_J items at sequence 3 take part in the two royalty journals.
            var rtcItems = db.SelectTRRTCItemsByHeaderGroupAndSequence(trRTCHeader.TRRTCHeaderID, RTCGroupCode.RTC_J, 3);

            var companyIncomeCategory = db.SelectIncomeCategoriesByTaxReturn(trYearID);

            var cicSplitIDs = RTCLogic.GetRoyaltyCICIDSplit(companyIncomeCategory);

            // An item with a null CompanyIncomeCategoryID is matched as ID 0, and an item whose
            // category is in neither list of the split reaches neither journal.
            var refinedRTCItems = rtcItems.Where(a => cicSplitIDs[RTCLogic.RTCIncomeType.Refined].Contains(a.CompanyIncomeCategoryID.GetValueOrDefault())).ToList();
            var unrefinedRTCItems = rtcItems.Where(a => cicSplitIDs[RTCLogic.RTCIncomeType.Unrefined].Contains(a.CompanyIncomeCategoryID.GetValueOrDefault())).ToList();

            // The debit is a movement, not a balance: the sum of new values minus the sum of
            // previous ones, with a missing previous value counted as 0. Example: new values 120
            // and 30 against previous 100 and null give 150 - 100 = 50.
            decimal Refined_DR = refinedRTCItems.Sum(i => i.NewCalculationValue) - refinedRTCItems.Sum(i => i.CalculationValue.GetValueOrDefault());
            decimal Unrefined_DR = unrefinedRTCItems.Sum(i => i.NewCalculationValue) - unrefinedRTCItems.Sum(i => i.CalculationValue.GetValueOrDefault());

            decimal Current_Refined_DR = Refined_DR;
            decimal Current_Unrefined_DR = Unrefined_DR;

            Current_Refined_DR = Math.Round(Current_Refined_DR, decimalPlaces);
            Current_Unrefined_DR = Math.Round(Current_Unrefined_DR, decimalPlaces);

            checkZeroRecord = true;
            // Unlike JN_01, both the raw and the rounded movement must be zero to skip. With
            // decimalPlaces 2, a raw movement of 0.004 rounds to 0.00 but is not zero, so the item
            // is still written with 0.00.
            if (Refined_DR == 0 && Current_Refined_DR == 0 && EnumerableFilter.IsZero(RTCRefinedJournalItem))
            {
                checkZeroRecord = false;
            }

            if(checkZeroRecord)
            {
                if (TRJournalItemChange(RTCRefinedJournalItem,
                    ytdDRValue: Current_Refined_DR /* the model holds no WPE/LC copies of the value (TRJournalItem.YearToDateDRValue is the local one),
                    yearToDateDRValueWPE: Current_Refined_DR,
                    yearToDateDRValueLC: Refined_DR,
                    yearToDateDRValueWPELC: Refined_DR */))
                {
                    if (newItem = RTCRefinedJournalItem.CreatedByUserID == 0)
                    {
                        RTCRefinedJournalItem = db.TRJournalItem.Create();
                    }
                    LogLogic.LogChange(db.TransactionID, RTCRefinedJournalItem.TRJournalItemID, lockInfo.UserID, RTCRefinedJournalItem, i => i.YearToDateDRValue = Current_Refined_DR);
                }
                await db.SaveChangesAsync();
            }

            checkZeroRecord = true;
            // Same skip rule as the refined journal, applied to JN_21.
            if (Unrefined_DR == 0 && Current_Unrefined_DR == 0 && EnumerableFilter.IsZero(RTCUnrefinedJournalItem))
            {
                checkZeroRecord = false;
            }

            if(checkZeroRecord)
            {
                if (TRJournalItemChange(RTCUnrefinedJournalItem,
                    ytdDRValue: Current_Unrefined_DR /* the model holds no WPE/LC copies of the value (TRJournalItem.YearToDateDRValue is the local one),
                    yearToDateDRValueWPE: Current_Unrefined_DR,
                    yearToDateDRValueLC: Unrefined_DR,
                    yearToDateDRValueWPELC: Unrefined_DR */))
                {
                    if (newItem = RTCUnrefinedJournalItem.CreatedByUserID == 0)
                    {
                        RTCUnrefinedJournalItem = db.TRJournalItem.Create();
                    }
                    LogLogic.LogChange(db.TransactionID, RTCUnrefinedJournalItem.TRJournalItemID, lockInfo.UserID, RTCUnrefinedJournalItem, i => i.YearToDateDRValue = Current_Unrefined_DR);
                }
                await db.SaveChangesAsync();
            }

            //update trial balance till exchange rate
            foreach (var tbItem in db.SelectTRJournalItems(trYearID))
            {
                // Foreign-currency items are left as they are; only local items get FC values
                // derived.
                if (!tbItem.IsForeignCurrency)
                {
                    // The year-to-date and the period debit are converted at the same average
                    // rate, then rounded to the same decimal places as the local values.
                    decimal fcYTDValue = avgExchangeRate.AtAverageRate(tbItem.YearToDateDRValue, reversing, isFunctionalCurrencyHyperInflationary),
                            fcValue = avgExchangeRate.AtAverageRate(tbItem.DRValue, reversing, isFunctionalCurrencyHyperInflationary);

                    fcYTDValue = Math.Round(fcYTDValue, decimalPlaces);
                    fcValue = Math.Round(fcValue, decimalPlaces);

                    if (TRJournalItemChange(tbItem,
                        fcYTDDRValue: fcYTDValue, /* no WPE copy in the model
                        yearToDateDRValueWPEFC: fcYTDValue, */
                        fcDRValue: fcValue /*,
                        DRValueWPEFC: fcValue */))
                    {
                        // The change goes to a freshly tracked copy of the item. Only items with a
                        // non-zero CreatedByUserID are logged, and only FCYearToDateDRValue is set
                        // on them.
                        var existingTbItem = db.TrackTRJournalItem(tbItem.TRJournalItemID);
                        if (existingTbItem.CreatedByUserID != 0)
                        {
                            LogLogic.LogChange(db.TransactionID, existingTbItem.TRJournalItemID, lockInfo.UserID, existingTbItem, i => i.FCYearToDateDRValue = fcYTDValue);
                        }
                    }
                }
            }

            // A single save commits every FC update made in the loop.
            await db.SaveChangesAsync();

            // Runs last, after every save, so items are judged zero on the values written above.
            db.DeleteTRJournalItemsWhichAreZero();
        }

        #endregion Journal
    }
}
