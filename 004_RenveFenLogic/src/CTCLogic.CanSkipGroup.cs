/*
 * Decides whether a calculation group or template group can be left out of a CTC calculation,
 * based on its group code, its hidden flag and flags describing the company, such as mining,
 * isolated items, royalty and gold mines. There is one predicate for the no-income-categories
 * view, one for the income-categories view and one for the combined view, and each returns true at
 * once for hidden groups. The designated-entity checks chain, so the non-designated rule defers to
 * the gold-mining rule for a fixed set of codes. An exception for companies with more than one
 * tax-payer group and a lookup of mining-adjustment display texts sit alongside.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        public class MultiplePayersInGroupException : Exception
        {
            /// <summary>
            /// The group names are copied into a list here, so the passed sequence is enumerated
            /// only once and later changes to it don't affect the message.
            /// </summary>
            public MultiplePayersInGroupException(IEnumerable<Group> groups)
            {
                MultipleTaxPayerGroups = groups.Select(x => x.GroupName).ToList();
            }
            public IReadOnlyCollection<string> MultipleTaxPayerGroups { get; }
            /// <summary>
            /// Joins the names with " and ", so ["A","B","C"] gives "A and B and C". An empty list
            /// gives an empty string.
            /// </summary>
            string GroupsAsString => MultipleTaxPayerGroups
                .Aggregate(string.Empty, (acc, name)
                    => acc.Length == 0
                    ? name
                    : acc + " and " + name);

            /// <summary>
            /// Message is overridden rather than passed to the base constructor, so it is built
            /// from the stored names each time it is read.
            /// </summary>
            public override string Message =>
                "There are multiple tax payer groups for this company:\n\n" +
                GroupsAsString + " are marked as tax payers." +
                "\n\n" +
                "There can be only one group marked as a tax payer. Please rectify the group makeup before you can open this calculation.";
        }
        /// <summary>
        /// Exact, case-sensitive match against a fixed set of display texts. A new list is built on
        /// every call, and a null argument returns false.
        /// </summary>
        public static bool IsMiningAdjustmentsItem(string displayText)
        {
            return new List<string>()
                {
                    "Mine total income",
                    "Divisions profitable (ring-fenced)",
                    "Divisions loss making (ring-fenced)",
                    "Allocation of loss making divisions to profitable divisions (ring-fenced)",
                    "Allocation of profitable divisions to loss making divisions (ring-fenced)",
                    "Mines profitable",
                    "Mines loss making",
                    "Allocation of loss making mines to profitable mines",
                    "Allocation of profitable mines to loss making mines",
                    "Mine profit / loss after allocation",
                    "Company capex adjustment",
                    "Company royalty adjustment"
                }.Contains(displayText);
        }

        /// <summary>
        /// Codes O to U and W are always skipped here, while V is not listed and falls to the
        /// designated-entity rule like any other code.
        /// </summary>
        public static bool CanSkipGroupForNoIncomeCategories(CalculationGroup calcGroup)
        {
            if (calcGroup.Hidden) return true;
            switch (calcGroup.GroupCode)
            {
                case "CTC_O":
                case "CTC_P":
                case "CTC_Q":
                case "CTC_R":
                case "CTC_S":
                case "CTC_T":
                case "CTC_U":
                case "CTC_W":
                    return true;
                default:
                    return CanSkipGroupForNonDesignatedEntity(calcGroup);
            }
        }

        /// <summary>
        /// Returns true only for these four gold-mining codes.
        /// </summary>
        public static bool CanSkipGroupForNonGoldMiningDesignatedEntity(string groupCode)
        {
            return new List<string>
                    {
                        "CTC_Income_Tax_Adjustment_Per_Gold_Mine_Breakdown", "CTC_Gold_Mining_Tax_Rates_Breakdown",
                        "CTC_IncomeTaxPreAdjustment", "CTC_IncomeTaxAdjustment"

                    }.Contains(groupCode);
        }

        public static bool CanSkipGroupForNonGoldMiningDesignatedEntity(CalculationGroup calcGroup)
        {
            return CanSkipGroupForNonGoldMiningDesignatedEntity(calcGroup.GroupCode);
        }

        /// <summary>
        /// A listed code is passed on to the gold-mining check, which shares no code with this list
        /// and so returns false, keeping the group. Any unlisted code is skipped. For example,
        /// "CTC_GroupCapexAdjustment" gives false, while "CTC_A" gives true.
        /// </summary>
        public static bool CanSkipGroupForNonDesignatedEntity(string groupCode)
        {
            return !new List<string>
                    {
                        "CTC_Group_Capex_Adjustment_Breakdown",
                        "CTC_Assessable_Loss_Adjustment_Breakdown",
                        "CTC_AssessableLossReallocated",
                        "CTC_AssessableLossRecognised",
                        "CTC_GroupCapexAdjustment",
                        "RTC_Group_Royalty_Adjustment_Breakdown",
                        "RTC_Group_Capex_Adjustment_Breakdown",
                        "CTC_Company_Assessable_Loss_Breakdown",
                    }.Contains(groupCode) ? CanSkipGroupForNonGoldMiningDesignatedEntity(groupCode) : true;
        }

        public static bool CanSkipGroupForNonDesignatedEntity(CalculationGroup calcGroup)
        {
            return CanSkipGroupForNonDesignatedEntity(calcGroup.GroupCode);
        }

        /// <summary>
        /// A group is kept (false) unless a rule below matches. The mining check runs before the
        /// switch, so a mining code is skipped whenever showMiningCTC is false, whatever the other
        /// flags are.
        /// </summary>
        public static bool CanSkipGroupForIncomeCategories(CalculationGroup calcGroup, bool showMiningCTC, bool isDivision, bool anyIsolated, bool royaltyAvailable, bool anyGoldMines)
        {
            if (calcGroup.Hidden) return true;
            if (IsMiningGroup(calcGroup.GroupCode) && !showMiningCTC) return true;
            switch (calcGroup.GroupCode)
            {
                case "CTC_Q":
                case "CTC_R":
                    // For example, CTC_Q is skipped only when showMiningCTC and isDivision are
                    // both true, and is kept otherwise.
                    if (showMiningCTC && isDivision) return true;
                    break;
                case "CTC_S":
                    if (!anyIsolated) return true;
                    break;
                case "CTC_T":
                case "CTC_U":
                    if (!royaltyAvailable) return true;
                    break;
                case "CTC_W":
                    if (!anyGoldMines) return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Both CanSkipGroupForCombined overloads share this body, so calculation groups and
        /// template groups follow the same rules. Unlike the income-categories view, CTC_Q and
        /// CTC_R get no special case here.
        /// </summary>
        private static bool _InternalCanSkipGroupForCombined(string groupCode, bool isHidden, bool isMiningCTC, bool multipleFCs, bool anyIsolated, bool royaltyAvailable, bool anyGoldMines, bool showCapexForMultipleFCs)
        {
            if (isHidden) return true;
            if (isMiningCTC)
            {
                // With more than one FC, a capex group returns before the switch, so it is kept
                // only when showCapexForMultipleFCs is true.
                if (multipleFCs && IsCapexGroup(groupCode)) return showCapexForMultipleFCs ? false : true;
            }
            else if (IsMiningGroup(groupCode)) return true;
            switch (groupCode)
            {
                case "CTC_S":
                    if (!anyIsolated) return true;
                    break;
                case "CTC_T":
                case "CTC_U":
                    if (!royaltyAvailable) return true;
                    break;
                case "CTC_W":
                    if (!anyGoldMines) return true;
                    break;
            }
            return false;
        }


        public static bool CanSkipGroupForCombined(CalculationGroup calcGroup, bool isMiningCTC, bool multipleFCs, bool anyIsolated, bool royaltyAvailable, bool anyGoldMines, bool showCapexForMultipleFCs)
        {
            return _InternalCanSkipGroupForCombined(calcGroup.GroupCode, calcGroup.Hidden, isMiningCTC, multipleFCs, anyIsolated, royaltyAvailable, anyGoldMines, showCapexForMultipleFCs);
        }

        public static bool CanSkipGroupForCombined(TemplateGroup templateGroup, bool isMiningCTC, bool multipleFCs, bool anyIsolated, bool royaltyAvailable, bool anyGoldMines, bool showCapexForMultipleFCs)
        {
            return _InternalCanSkipGroupForCombined(templateGroup.GroupCode, templateGroup.Hidden, isMiningCTC, multipleFCs, anyIsolated, royaltyAvailable, anyGoldMines, showCapexForMultipleFCs);
        }

        /// <summary>
        /// Created once, when CTCLogic is first initialized.
        /// </summary>
        static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CTCLogic));



    }
}
