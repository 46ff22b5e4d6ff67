/*
 * Provides helpers for assessable loss handling: finding limitation rows in the CTC_I calculation
 * group, deciding whether a company is under the South African jurisdiction, and carrying an
 * assessable loss balance into the next year's CTC item. The two database-backed limitation checks
 * only load groups and items, by calculation header or by tax return year, and then hand them to
 * one shared in-memory test. The roll-forward reads amounts from the current year's CTC items and
 * writes the combined local and foreign-currency totals onto the next year's item.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic.Helpers
{
    public static class AssessableLossGeneralUtils
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(AssessableLossGeneralUtils));
        #region Assessable loss utilities

        /// <summary>
        /// Reports a limitation row only when a CTC_I group exists and one of its items has
        /// Sequence exactly 2. With no CTC_I group, or an empty item list, the result is false.
        /// Only the first group with that code is considered.
        /// </summary>
        public static bool ContainsLimitationRow(List<CalculationGroup> groups, List<CalculationItem> items)
        {
            var group = groups.FirstOrDefault(x => x.GroupCode == "CTC_I");
            var hasLimitationRow = false;
            if (group != null)
                hasLimitationRow = items.Any(x =>
                    x.CalculationGroupID == group.CalculationGroupID && x.Sequence == 2);

            return hasLimitationRow;
        }

        /// <summary>
        /// Collects every CTC_I item with Sequence above 1, so an item with Sequence 3 is returned
        /// here even though the check above would not count it. With no CTC_I group the result is
        /// an empty list, never null.
        /// </summary>
        public static List<CalculationItem> GetLimitationRows(List<CalculationGroup> groups, List<CalculationItem> items)
        {
            var group = groups.FirstOrDefault(x => x.GroupCode == "CTC_I");
            var limitationRows = new List<CalculationItem>();
            if (group != null)
                limitationRows.AddRange(items.Where(x =>
                    x.CalculationGroupID == group.CalculationGroupID && x.Sequence > 1));

            return limitationRows;
        }

        /// <summary>
        /// Loads the CTC groups and items for one calculation header and applies the shared
        /// in-memory test.
        /// </summary>
        public static bool ContainsLimitationRowCtc(IRenveFenDbContext db, int calcHeaderId)
        {
            var groups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderId);
            var items = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderId);

            return ContainsLimitationRow(groups, items);
        }

        /// <summary>
        /// Applies the same test, with groups and items loaded by tax return year instead of
        /// calculation header.
        /// </summary>
        public static bool ContainsLimitationRowTrCtc(IRenveFenDbContext db, int trYearId)
        {
            var groups = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearId);
            var items = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearId);

            return ContainsLimitationRow(groups, items);
        }

        public static bool IsSouthAfricanJurisdictionCompany(IRenveFenDbContext db, Company company)
        {
            // A loaded jurisdiction is checked by its two-letter code directly, so no query is
            // needed. Otherwise the ID overload looks the code up in the database.
            if (company.TaxJurisdiction != null)
                return company.TaxJurisdiction.TwoLetterCode == "ZA";

            return IsSouthAfricanJurisdictionCompany(db, company.TaxJurisdictionID);
        }

        public static bool IsSouthAfricanJurisdictionCompany(IRenveFenDbContext db, int? taxJurisdictionId)
        {
            if (!taxJurisdictionId.HasValue)
                return false;
            // A null ID yields false. An ID with no matching CountryCode row makes First throw
            // rather than return false. The code is compared against a shared constant here, not
            // against the literal used above.
            return db.CountryCode.First(x => x.CountryCodeID == taxJurisdictionId).TwoLetterCode == (Constants._JurisdictionSouthAfrica);
        }

        /// <summary>
        /// Builds the loss carried into the next year from three parts: the recognised amount, this
        /// year's limited loss row and the prior-year CTC_S balance. Each part is summed in both
        /// local and foreign-currency values. Every item looked up must exist, because each result
        /// is read without a null check.
        /// </summary>
        public static void ProcessAssessableLossRollForward(List<CTCItem> thisCTCItems, CTCItem nextCTCItem, bool isDesignatedEntity,
           bool thisCalcHasAssessableLoss, int? IncomeCategoryID,
           int previousCTC_I_GroupID, int previousCTC_J_GroupID,
           int thisCTC_AssessableLossRecognised_GroupID, long? previous_CTC_I_LossLimitedRowItemID, int? previousCTC_S_GroupID)
        {
            decimal value = 0;
            decimal FCvalue = 0;
            // Non-designated entities take the CTC_J recognised amount as stored. Designated
            // entities take the recognised-group amount with its sign flipped.
            if (!isDesignatedEntity)
            {
                var assessableLossRecognisedCTCItem = thisCTCItems.FirstOrDefault(x => x.CalculationGroupID == previousCTC_J_GroupID && x.CompanyIncomeCategoryID == IncomeCategoryID && x.CalculationItemID == null); //CTC_J Loss/Capital amount recognised from prior yr(s)
                value = assessableLossRecognisedCTCItem.CalculationValue;
                FCvalue = assessableLossRecognisedCTCItem.FCCalculationValue;
            }
            else
            {
                var assessableLossRecognisedCTCItem = thisCTCItems.FirstOrDefault(x => x.CalculationGroupID == thisCTC_AssessableLossRecognised_GroupID && x.CompanyIncomeCategoryID == IncomeCategoryID && x.CalculationItemID == null);

                value = assessableLossRecognisedCTCItem.CalculationValue * (-1);
                FCvalue = assessableLossRecognisedCTCItem.FCCalculationValue * (-1);
            }

            // Only a negative (loss) starting balance survives this clamp, and it is not reapplied
            // after the additions below. Example: a CTC_J value of -500 stays -500; a CTC_I row of
            // 200 is negated to give -700; a CTC_S value of -100 then gives -800.
            if (value > 0) value = 0;
            if (FCvalue > 0) FCvalue = 0;


            if (thisCalcHasAssessableLoss)
            {
                var thisCTCAssessableLossItem = thisCTCItems.FirstOrDefault(x => x.CalculationGroupID == previousCTC_I_GroupID && x.CompanyIncomeCategoryID == IncomeCategoryID &&
                    x.CalculationItemID == previous_CTC_I_LossLimitedRowItemID); //Companies map Value - assessable loss CTC_I Row
                value += thisCTCAssessableLossItem.CalculationValue * (-1);
                FCvalue += thisCTCAssessableLossItem.FCCalculationValue * (-1);
            }
            if (previousCTC_S_GroupID != null)
            {
                //(I+J+K) CTC_S Capital/loss Incurred Previous Year
                var carryThrough_CTC_S_Item = thisCTCItems.FirstOrDefault(x => x.CalculationGroupID == previousCTC_S_GroupID
                                                                                && x.CompanyIncomeCategoryID == IncomeCategoryID
                                                                                && x.CalculationItemID == null); //CTC_S Capital/loss Incurred Previous Year
                value += carryThrough_CTC_S_Item.CalculationValue;
                FCvalue += carryThrough_CTC_S_Item.FCCalculationValue;
            }

            nextCTCItem.CalculationValue = value;
            nextCTCItem.FCCalculationValue = FCvalue;
            // Stamped with local time, not UTC.
            nextCTCItem.DateModified = DateTime.Now;

            Log.Verbose("Roll Assessable Loss: " + nextCTCItem.CalculationItemID + " , " + nextCTCItem.CalculationValue);
        }
        #endregion
    }

    //At the instance of a limitation row (with calc row item), there will be a record of available Loss Brought Forward (to use) in subsequent years to the year in which the assessable loss arose. If a previous year was insufficient to use all its current years assessable losses, then a subsequent year will have a recollection of the available balance to use
    public class AssessableLossGroupRecord
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(AssessableLossGroupRecord));
        public int MineGroup; //Mining reason 1-5
        public decimal AvailableLossBroughtForwardToUtilise; //as of the current year

        public AssessableLossGroupRecord()
        {
        }
    }

}
