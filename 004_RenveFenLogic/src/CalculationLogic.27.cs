using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Sets the deferred-tax disclosure lines of the balance-sheet view from the current tax
        /// value and from matching tax journals. Local values are converted at this year's average
        /// rate, prior-year values at last year's average rate. A line is written, and stamped with
        /// the user and time, only when DisbsItemChange reports a difference.
        /// </summary>
        private static void ProcessDisBSE(TaxPeriod prevTaxPeriod, TaxPeriod taxPeriod, DISBSView? disbsView, DISBSView? prevLastYearDisbsView, DISBSView? lastYearDisbsView, DISBSView resultView, CTCItem currentTaxCalculationValue, IRenveFenDbContext db, TaxHeader taxHeader,
            CompanyJournal? journalA_II, TaxJournalItem journal_8, TaxJournalItem journal_1, TaxJournalItem journal_X, CompanyJournal FCAII, TaxJournalItem JN_19, bool useNewFCCalc, ExchangeRate exchangeRate,
            string groupCode, decimal totalIncomeStatement, LockInfo lockInfo, ExchangeRate prevExchangeRate, TemplateItem? tyBTemplateItem, bool hasPreviousYearView, bool hasPreviousLastYearDisbsView, List<DDTItem>? resultDDTitems, List<CompanyJournal> allCompanyJournals, bool isForeign,
            int CalculationGroupIDforDISBS_E_PriorAdjustment, int CalculationItemIDforDISBS_E_PriorAdjustment,
            List<TaxJournalItem> dtcMovements, List<TaxJournalItem> dtFCA_I, List<TaxJournalItem> dtProvision, List<TaxJournalItem> functionalCurrencyDeferredTaxProvision, List<TaxJournalItem> dtRate)
        {
            var ctcIncomeRecognisedGroup = db.CalculationGroups.FilterByCode("CTC_B_I");
            // Single throws unless exactly one item in the group has each sequence, so sequences
            // 11 and 12 must both exist once in CTC_B_I.
            var ctcIncomeRecognisedOciLine = ctcIncomeRecognisedGroup.CalcItems.Single(x => x.Sequence == 11);
            var ctcIncomeRecognisedEquityLine = ctcIncomeRecognisedGroup.CalcItems.Single(x => x.Sequence == 12);

            // Only rows with no income category count. Any is checked first so that a missing row
            // gives zero instead of an exception. Two matching rows would still throw in Single.
            var ctcIncomeRecognisedOciValue = currentTaxCalculationValue.EFCCTCGroupItem.Any(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedOciLine.Id)
                ? currentTaxCalculationValue.EFCCTCGroupItem.Single(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedOciLine.Id).FunctionalCalculationValue
                : 0.ToNormalCCE();
            var ctcIncomeRecognisedEquityValue = currentTaxCalculationValue.EFCCTCGroupItem.Any(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedEquityLine.Id)
                ? currentTaxCalculationValue.EFCCTCGroupItem.Single(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedEquityLine.Id).FunctionalCalculationValue
                : 0.ToNormalCCE();

            DISBSItem? dtcPriorAdjustment = null;
            DISBSItem? dtcTaxRate = null;
            int count = 0;

            // The caller's view must not be null here, because of the null-forgiving operator.
            // Only the sequence 1 line of a group takes the current tax value. Every other line in
            // the group is set to zero.
            void SetGroupValues(string groupCode, CTCItem currentTaxCalculationValue)
            {
                foreach (var disbsEItem in disbsView!.DISBSItem.Where(x => x.CalculationGroup.GroupCode == groupCode).OrderBy(x => x.CalculationItem.Sequence).ToList())
                {
                    decimal? newPrevValue = 0m;
                    decimal? fcNewPrevValue = 0m;
                    var prevYearDISBSEItem = prevLastYearDisbsView?.DISBSItem.FilterByCalculationGroupAndItem(disbsEItem.CalculationGroupID, disbsEItem.CalculationItemID);
                    // Without a view from two years back, the prior-year value stays zero rather
                    // than keeping what is stored. This differs from SetGroupJournalValues, which
                    // keeps the stored prior-year values.
                    if (prevYearDISBSEItem != null && hasPreviousLastYearDisbsView)
                    {
                        newPrevValue = prevYearDISBSEItem.CurrentYearValue;
                        // Prior-year amounts use the previous period's rate, so the same figure
                        // can convert differently in the two columns.
                        fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                    }
                    var newCurrentValue = disbsEItem.CalculationItem.Sequence == 1 ? currentTaxCalculationValue.CalculationValue : 0;
                    var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                    if (DisbsItemChange(disbsEItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                    {
                        disbsEItem.CurrentYearValue = newCurrentValue;
                        disbsEItem.PreviousYearValue = newPrevValue;
                        disbsEItem.FCCurrentYearValue = fcNewCurrentValue;
                        disbsEItem.FCPreviousYearValue = fcNewPrevValue;
                        disbsEItem.ModifiedByUserID = lockInfo.UserID;
                        disbsEItem.DateModified = DateTime.Now;
                    }
                }
            }

            // Adds up the journal items whose debit or credit display text passes the match.
            // Journals whose code matches REGEX_NEWJN add their period value. All others add their
            // year-to-date value. With no matching items the result is zero.
            decimal SumMatchingJournals(IEnumerable<TaxJournalItem> journalItems, Func<string, bool> journalAccountMatch, Func<TaxJournalItem, decimal> newJournalValue, Func<TaxJournalItem, decimal> otherJournalValue)
            {
                var total = 0m;
                foreach (var journalItem in journalItems)
                {
                    // Each item's journal is looked up in the company's full journal list. The
                    // match is tried on both sides, but an item counts once even when both sides
                    // match.
                    var journalMatch = allCompanyJournals.FilterItem(journalItem.CompanyJournalID);
                    if (journalAccountMatch(journalMatch.DRDisplayText) || journalAccountMatch(journalMatch.CRDisplayText))
                    {
                        if (REGEX_NEWJN.IsMatch(journalMatch.Code))
                        {
                            total += newJournalValue(journalItem);
                        }
                        else
                        {
                            total += otherJournalValue(journalItem);
                        }
                    }
                }
                return total;
            }

            // When updateFCPrevValue is false, the stored converted prior-year value is kept even
            // though the local prior-year value is written.
            void ApplyDisbsItemChange(DISBSItem disbsItem, decimal newCurrentValue, decimal? newPrevValue, decimal fcNewCurrentValue, decimal? fcNewPrevValue, bool updateFCPrevValue)
            {
                if (DisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                {
                    disbsItem.CurrentYearValue = newCurrentValue;
                    disbsItem.PreviousYearValue = newPrevValue;
                    disbsItem.FCCurrentYearValue = fcNewCurrentValue;
                    if (updateFCPrevValue)
                    {
                        disbsItem.FCPreviousYearValue = fcNewPrevValue;
                    }
                    disbsItem.ModifiedByUserID = lockInfo.UserID;
                    disbsItem.DateModified = DateTime.Now;
                }
            }

            // Sets every line of the group by its sequence. Sequences 1 to 3 sum different journal
            // lists and negate the total. Sequence 4 only refreshes the converted columns.
            void SetGroupJournalValues(string groupCode, Func<string, bool> journalAccountMatch, bool includeInTotal = false)
            {
                var calculationItems = disbsView!.DISBSItem.Select(x => x.CalculationItem).Where(x => x.CalculationGroup.GroupCode == groupCode).OrderBy(x => x.Sequence).ToList();
                // count is shared with the enclosing method and reset on every call, so after the
                // call it holds the number of lines in the last group processed.
                count = 0;
                foreach (var calculationGroupItem in calculationItems)
                {
                    count++;
                    var disbsItem = disbsView.DISBSItem.Single(x => x.CalculationGroupID == calculationGroupItem.CalculationGroupID && x.CalculationItemID == calculationGroupItem.CalculationItemID);
                    var newPrevValue = disbsItem.PreviousYearValue;
                    var fcNewPrevValue = disbsItem.FCPreviousYearValue;
                    // A blank item stands in when last year's line is missing, so its current
                    // value reads as null. The converted prior-year value of a null becomes the
                    // conversion of zero.
                    var prevYearItem = prevLastYearDisbsView?.DISBSItem.SingleOrDefault(x => x.CalculationGroupID == disbsItem.CalculationGroupID && x.CalculationItemID == disbsItem.CalculationItemID) ?? new DISBSItem();

                    switch (calculationGroupItem.Sequence)
                    {
                        case 1:
                            {
                                var total = SumMatchingJournals(dtcMovements, journalAccountMatch, x => x.DRValue, x => x.YearToDateDRValue);
                                // Under the old conversion for foreign companies, the deferred-tax
                                // currency movements are added in full without any account match.
                                // They are added before the negation. For example, a match total
                                // of 100 plus FCA debits of 20 gives -120.
                                if (!useNewFCCalc && isForeign)
                                {
                                    foreach (var journalItem in dtFCA_I)
                                    {
                                        total += journalItem.DRValue;
                                    }
                                }
                                // Journal debits are stored with the sign reversed, so a debit of
                                // 50 becomes -50 on the disclosure line.
                                var newCurrentValue = decimal.MinusOne * total;
                                var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevYearItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                                }
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, hasPreviousLastYearDisbsView);
                                if (includeInTotal)
                                {
                                    // totalIncomeStatement is a by-value parameter, so this
                                    // running total is seen only inside this method.
                                    totalIncomeStatement += newCurrentValue;
                                }
                                break;
                            }
                        case 2:
                            {
                                var total = SumMatchingJournals(dtProvision, journalAccountMatch, x => x.DRValue, x => x.YearToDateDRValue);
                                var newCurrentValue = decimal.MinusOne * total;
                                var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevYearItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                                }
                                // The converted value adds functional-currency provision journals
                                // on top of the rate conversion. These amounts are in converted
                                // currency and are not negated. For example, a converted value of
                                // -40 with FC debits of 5 gives -35.
                                fcNewCurrentValue += SumMatchingJournals(functionalCurrencyDeferredTaxProvision, journalAccountMatch, x => x.FCDRValue, x => x.FCYearToDateDRValue);
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, hasPreviousLastYearDisbsView);
                                if (includeInTotal)
                                {
                                    totalIncomeStatement += newCurrentValue;
                                }
                                if (groupCode == "DISBS_B")
                                {
                                    // The DISBS_B prior-adjustment and tax-rate lines are kept for
                                    // later use. With DISBS_BPL alone these stay null.
                                    dtcPriorAdjustment = disbsItem;
                                }
                                break;
                            }
                        case 3:
                            {
                                var total = SumMatchingJournals(dtRate, journalAccountMatch, x => x.DRValue, x => x.YearToDateDRValue);
                                var newCurrentValue = decimal.MinusOne * total;
                                var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevYearItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                                }
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, hasPreviousLastYearDisbsView);
                                if (includeInTotal)
                                {
                                    totalIncomeStatement += newCurrentValue;
                                }
                                if (groupCode == "DISBS_B")
                                {
                                    dtcTaxRate = disbsItem;
                                }
                                break;
                            }
                        case 4:
                            {
                                // The local values are left as stored. Only the converted current
                                // value, taken from JN_19's year-to-date FC debit, is recomputed.
                                var newCurrentValue = disbsItem.CurrentYearValue;
                                var fcNewCurrentValue = decimal.MinusOne * JN_19.FCYearToDateDRValue;
                                newPrevValue = disbsItem.PreviousYearValue;
                                if (hasPreviousLastYearDisbsView)
                                {
                                    // The converted prior-year value takes last year's unconverted
                                    // current value, with no rate applied.
                                    fcNewPrevValue = prevYearItem.CurrentYearValue;
                                }
                                // The converted prior-year value is always written here, even when
                                // there is no view from two years back.
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, true);
                                break;
                            }
                    }
                }
            }

            var groupCodes = new List<string>
            {
                { "DISBS_BPM" },
                { "DISBS_BDDT" },
                { "DISBS_ITR" },
                { "DISBS_BNC" },
                { "DISBS_BE" },
                { "DISBS_D" },

                { "DISBS_ECD" },
                { "DISBS_EDT" },
                { "DISBS_EITR" },
                { "DISBS_ENC" },
                { "DISBS_E" },
            };

            //Set DISBS EA Accounts
            foreach (var code in groupCodes)
            {
                // Each listed group gets the current tax value on its first line and zero on the
                // rest. A group code missing from the view simply updates nothing.
                SetGroupValues(code, currentTaxCalculationValue);
            }

            //Set DISBS EB Accounts
            SetGroupJournalValues("DISBS_BPL", displayText => displayText == CalculationItemCodes.AccPayableProvision
                || displayText == CalculationItemCodes.CurPaySec175ProvIncome
                || displayText == CalculationItemCodes.CurPaySec175ProvIncome175
                || displayText == CalculationItemCodes.AccrInc
                || displayText == CalculationItemCodes.Provlinc
                || displayText == CalculationItemCodes.OtherProvision
                || displayText == CalculationItemCodes.ProvisionsNonEmpBenefits
                || displayText == CalculationItemCodes.ProvInc1845
                || displayText == CalculationItemCodes.ProvInc1847
                || displayText == CalculationItemCodes.OtherProvisionsNonEmpBenefits
                || displayText == CalculationItemCodes.PIC
                || displayText == CalculationItemCodes.FCLossNotRealised
                || displayText == CalculationItemCodes.FCLossReversed, true);
        }
    }
}
