/*
 * Fills the disclosure balance-sheet groups for one calculation from the current tax calculation
 * value. It first reads the income-recognised OCI and equity figures from group CTC_B_I. It then
 * hands each of eleven DISBS group codes in turn to SetGroupValues. Finally it passes DISBS_BPL to
 * SetGroupJournalValues with a predicate that accepts a display text equal to any one of thirteen
 * calculation item codes. The group codes run in list order, with all the B groups handled before
 * the E groups.
 */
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
        /// currentTaxCalculationValue is dereferenced directly by the lookups and by every group
        /// call, so it must not be null.
        /// </summary>
        private static void ProcessDisBSE(TaxPeriod prevTaxPeriod, TaxPeriod taxPeriod, DISBSView? disbsView, DISBSView? prevLastYearDisbsView, DISBSView? lastYearDisbsView, DISBSView resultView, CTCItem currentTaxCalculationValue, IRenveFenDbContext db, TaxHeader taxHeader,
            CompanyJournal? journalA_II, TaxJournalItem journal_8, TaxJournalItem journal_1, TaxJournalItem journal_X, CompanyJournal FCAII, TaxJournalItem JN_19, bool useNewFCCalc, ExchangeRate exchangeRate,
            string groupCode, decimal totalIncomeStatement, LockInfo lockInfo, ExchangeRate prevExchangeRate, TemplateItem? tyBTemplateItem, bool hasPreviousYearView, bool hasPreviousLastYearDisbsView, List<DDTItem>? resultDDTitems, List<CompanyJournal> allCompanyJournals, bool isForeign,
            int CalculationGroupIDforDISBS_E_PriorAdjustment, int CalculationItemIDforDISBS_E_PriorAdjustment,
            List<TaxJournalItem> dtcMovements, List<TaxJournalItem> dtFCA_I, List<TaxJournalItem> dtProvision, List<TaxJournalItem> functionalCurrencyDeferredTaxProvision, List<TaxJournalItem> dtRate)
        {
            var ctcIncomeRecognisedGroup = db.CalculationGroups.FilterByCode("CTC_B_I");
            // Single requires exactly one item with Sequence 11 in the group, and the next line
            // needs exactly one with Sequence 12. None or duplicates throw
            // InvalidOperationException.
            var ctcIncomeRecognisedOciLine = ctcIncomeRecognisedGroup.CalcItems.Single(x => x.Sequence == 11);
            var ctcIncomeRecognisedEquityLine = ctcIncomeRecognisedGroup.CalcItems.Single(x => x.Sequence == 12);

            var ctcIncomeRecognisedOciValue = currentTaxCalculationValue.EFCCTCGroupItem.Any(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedOciLine.Id)
                ? currentTaxCalculationValue.EFCCTCGroupItem.Single(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedOciLine.Id).FunctionalCalculationValue
                : 0.ToNormalCCE();
            // Same lookup for the equity line. The two values are found independently, so a
            // missing OCI entry leaves this one unaffected.
            var ctcIncomeRecognisedEquityValue = currentTaxCalculationValue.EFCCTCGroupItem.Any(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedEquityLine.Id)
                ? currentTaxCalculationValue.EFCCTCGroupItem.Single(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.Id && x.CompanyIncomeCategoryID == null && x.CalculationItemID == ctcIncomeRecognisedEquityLine.Id).FunctionalCalculationValue
                : 0.ToNormalCCE();

            DISBSItem? dtcPriorAdjustment = null;
            DISBSItem? dtcTaxRate = null;
            int count = 0;

            // Its local functions SetGroupValues, SumMatchingJournals, ApplyDisbsItemChange and SetGroupJournalValues are
            // moved into CalculateDisbs (CalculationLogic.CalculateDisbs.cs), on that method's lists.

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
                // Each of the eleven codes is passed once, in the order of groupCodes, and every
                // call gets the same CTC value.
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
