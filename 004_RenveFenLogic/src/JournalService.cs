/*
 * Holds the fixed journal codes used to classify tax journal items, and the helpers that select
 * items by code prefix and build deferred tax calculation (DTC) journal codes. Each code is a
 * short string, and membership checks compare the start of a journal's code against these values
 * using ordinal comparison. The current and non-current movement selectors share the same three
 * base codes and differ only in the DTC journal type attached to each. DTC codes are assembled as
 * prefix, underscore and the journal type's description text, plus a bracketed calculation item id
 * when a swap group code is supplied.
 */
using System;
using TraceAttribute = RenveFen.Tracer.Serilog.Attributes.TraceAttribute;
using System.Collections.Generic;
using System.Linq;
using EnumsNET;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Exceptions;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    /// <summary>
    /// Every member of the class is static, so callers use the codes and helpers without creating
    /// an instance.
    /// </summary>
    [Trace]
    public class JournalService
    {
        /// <summary>
        /// Royalty liability codes, covering the same range as the Royalty* properties JN_20 to
        /// JN_27 below.
        /// </summary>
        public static readonly string[] RoyaltyTaxLiabilityJournalCodes = { "JN_20", "JN_21", "JN_22", "JN_23", "JN_24", "JN_25", "JN_26", "JN_27" };
        /// <summary>
        /// Current tax liability codes JN_05 to JN_14, skipping JN_11 (change in tax status), which
        /// has its own property.
        /// </summary>
        public static readonly string[] CurrentTaxLiabilityJournalCodes = { "JN_05", "JN_06", "JN_07", "JN_08", "JN_09", "JN_10", "JN_12", "JN_13", "JN_14" };

        /// <summary>
        /// Expression-bodied properties, so each read returns the literal; several of these values
        /// also appear in the two arrays above.
        /// </summary>
        public static string CurrentTaxJournalCode => "JN_01";
        public static string DeferredTaxStandingJournalCode => "JN_02";
        public static string PriorYearAdjustmentDeferredTaxJournalCode => "JN_03";
        public static string ChangeInTaxRateJournalCode => "JN_04";
        public static string PriorYearAdjustmentCurrentTaxJournalCode => "JN_05";
        public static string PenaltyAdditionalTaxPayableToTheRevenueAuthorityJournalCode => "JN_06";
        public static string InterestPayableToTheRevenueAuthorityOnLatePaymentsJournalCode => "JN_07";
        public static string InterestOwingByRevenueAuthorityJournalCode => "JN_08";
        public static string RefundByRevenueAuthorityJournalCode => "JN_09";
        public static string ProvisionalTaxPaymentsMadeDuringTaxYearJournalCode => "JN_10";
        public static string ChangeInTaxStatusJournalCode => "JN_11";
        public static string ForeignCurrencyTranslationReserveCurrentTaxJournalCode => "JN_12";
        public static string OtherPaidJournalCode => "JN_13";
        public static string OtherPayableJournalCode => "JN_14";
        /// <summary>
        /// The four JN_15 variants share the "JN_15" stem and differ only by their last letter.
        /// </summary>
        public static string CurrentYearDeferredTaxProvisionEquityJournalCode => "JN_15_E";
        public static string CurrentYearDeferredTaxProvisionForeignCurrencyTranslationReserveJournalCode => "JN_15_F";
        public static string CurrentYearDeferredTaxProvisionGoodwillJournalCode => "JN_15_G";
        public static string CurrentYearDeferredTaxProvisionJournalCode => "JN_15_I";
        public static string PriorYearAdjustmentInFunctionalCurrencyJournalCode => "JN_16";
        public static string ForeignCurrencyGainOrLossTaxLiabilityJournalCode => "JN_17";
        public static string ForeignCurrencyGainOrLossDeferredTaxJournalCode => "JN_18";
        public static string CurrentYearDeferredTaxCurrencyTranslationOfTaxBase => "JN_19";
        public static string RoyaltyRefinedAccrualJournalCode => "JN_20";
        public static string RoyaltyUnrefinedAccrualJournalCode => "JN_21";
        public static string RoyaltyPriorYearAdjustmentJournalCode => "JN_22";
        public static string RoyaltyPenaltyAdditionalTaxPayableToTheRevenueAuthorityJournalCode => "JN_23";
        public static string RoyaltyInterestPayableToTheRevenueAuthorityOnLatePaymentsJournalCode => "JN_24";
        public static string RoyaltyInterestOwingByRevenueAuthorityJournalCode => "JN_25";
        public static string RoyaltyRefundByRevenueAuthorityJournalCode => "JN_26";
        public static string RoyaltyProvisionalTaxPaymentsMadeDuringTaxYearJournalCode => "JN_27";
        public static string IntercompanyTransferOfDeferredTaxJournalCode => "JN_28";

        /// <summary>
        /// Appended to a journal code to mark an after-current-year journal.
        /// </summary>
        public static string AfterCurrentYearJournalCodeSuffix => "-ACY";
        /// <summary>
        /// Unlike the JN_ codes, this code has no numeric form.
        /// </summary>
        public static string RevaluationJournalCode => "Reval";
        
        /**
         * Check if a journal code is a deferred tax standing journal
         * All deferred tax standing journals begin with the deferred tax standing journal code
         */
        public static bool IsDeferredTaxStandingJournal(CompanyJournal companyJournal)
        {
            // Prefix match, so derived codes such as "JN_02_..." built by CreateDTCJournalCode
            // also count as standing journals; ordinal comparison keeps the match independent of
            // culture.
            return companyJournal.Code.StartsWith(DeferredTaxStandingJournalCode, StringComparison.Ordinal);
        }

        public static List<TaxJournalItem> FilterJournalsByCode(IEnumerable<TaxJournalItem> taxJournalItems, JournalCodeSpecifier journalCode)
        {
            // A null input gives an empty list rather than an exception; a matching item has a
            // code that starts with the specifier's ToString() text.
            return taxJournalItems?.Where(x => x.CompanyJournal.Code.StartsWith(journalCode.ToString(), StringComparison.Ordinal)).ToList() ?? new List<TaxJournalItem>();
        }

        /**
         * Return the current tax calculation journals filtered from the taxJournalItems list provided
         */
        public static List<TaxJournalItem> GetCurrentTaxCalculationMovementJournals(List<TaxJournalItem> taxJournalItems)
        {
            // Same three base codes as the non-current selector below, each paired with
            // DTCJournalType.CTC.
            return taxJournalItems.FilterByJournalCodes(
                new JournalCodeSpecifier(DeferredTaxStandingJournalCode, DTCJournalType.CTC),
                new JournalCodeSpecifier(ChangeInTaxStatusJournalCode, DTCJournalType.CTC),
                new JournalCodeSpecifier(RevaluationJournalCode, DTCJournalType.CTC));
        }

        /**
         * Return the non-current tax calculation journals filtered from the taxJournalItems list provided
         */
        public static List<TaxJournalItem> GetNonCurrentTaxCalculationMovementJournals(List<TaxJournalItem> taxJournalItems)
        {
            // Mirrors the current selector, with each base code paired with DTCJournalType.NonCTC
            // instead.
            return taxJournalItems.FilterByJournalCodes(
                new JournalCodeSpecifier(DeferredTaxStandingJournalCode, DTCJournalType.NonCTC),
                new JournalCodeSpecifier(ChangeInTaxStatusJournalCode, DTCJournalType.NonCTC),
                new JournalCodeSpecifier(RevaluationJournalCode, DTCJournalType.NonCTC));
        }

        /**
         * Get a DTC Journal Code from a CTC or non-CTC journal type
         */
        public static string CreateDTCJournalCode(string prefix, DTCJournalType journalType)
        {
            // The suffix is the enum member's Description attribute text, read through EnumsNET,
            // so changing that description changes every generated code.
            return $"{prefix}_{journalType.AsString(EnumFormat.Description)}";
        }

        /**
         * Get a DTC Journal Code from a swap group code and a calculationItemId
         */
        public static string CreateDTCJournalCode(string prefix, string groupCode, long calculationItemId)
        {
            // Maps the swap group to a journal type: groups A and B are current (CTC), and groups
            // C and D are non-current.
            DTCJournalType journalType;
            switch (groupCode)
            {
                case "DTC_A":
                case "DTC_B":
                    journalType = DTCJournalType.CTC;
                    break;
                case "DTC_C":
                case "DTC_D":
                    journalType = DTCJournalType.NonCTC;
                    break;
                default:
                    // Any other group code, including null, fails here before any code is built.
                    throw new ValidationException($"Invalid swap group type ({groupCode})");
            }
            // For example, prefix "JN_02", group "DTC_C" and id 42 produce "JN_02_", then the
            // NonCTC description, then "-(42)".
            return $"{CreateDTCJournalCode(prefix, journalType)}-({calculationItemId})";
        }
    }
}
