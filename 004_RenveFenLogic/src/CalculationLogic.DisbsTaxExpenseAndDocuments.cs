using AutoMapper;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region DISBS
        /// <summary>
        /// Returns the total tax expense from the Schedule D group in the CalcDocument
        /// Schedule D: Disclosure on Income Statement and Balance Sheet
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodId"></param>
        /// <param name="currentYear">True: Total Tax Expense for the Current Year, False: Total Tax Expense for the Previous Year</param>
        /// <returns></returns>
        public static async Task<decimal> GetDisbsTaxExpense(IRenveFenDbContext db, int taxPeriodId, bool currentYear)
        {
            decimal total = 0;
            //Get Schedule D total
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);

            // The template is looked up by its exact display name for the period's company, so
            // renaming the template breaks this lookup.
            var disbsTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Disclosure on Income Statement and Balance Sheet");

            // Only groups A, B and C contribute. For example, A = 100, B = 50 and C = -20 give
            // 130. If none of these codes exist, the result is 0.
            var lstDisbsGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(
                db, disbsTemplate.CalculationTemplateID)
                .Where(x =>
                    x.GroupCode == "DISBS_A" ||
                    x.GroupCode == "DISBS_B" ||
                    x.GroupCode == "DISBS_C")
                .ToList();

            foreach (var grp in lstDisbsGroups)
            {
                // The flag picks one column for every group, so the result never mixes
                // current-year and previous-year values.
                if (currentYear)
                {
                    total += GetDisbsGroupTotalCurrentYear(db, grp.CalculationGroupID);
                }
                else
                {
                    total += GetDisbsGroupTotalPreviousYear(db, grp.CalculationGroupID);
                }
            }

            return total;
        }

        /// <summary>
        /// Returns the total tax expense from the Schedule D groups and items in the CalcDocument
        /// Schedule D: Disclosure on Income Statement and Balance Sheet
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodId"></param>
        /// <param name="currentYear">True: Total Tax Expense for the Current Year, False: Total Tax Expense for the Previous Year</param>
        /// <returns></returns>
        public static async Task<decimal> GetDisbsTotalTaxExpense(IRenveFenDbContext db, int taxPeriodId, bool currentYear)
        {
            decimal total = 0;
            //Get Schedule D total
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);

            var disbsTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Disclosure on Income Statement and Balance Sheet");

            // This total uses only groups F and C, then adds the DISBS_E items below. Group C is
            // the only group shared with GetDisbsTaxExpense.
            var lstDisbsGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(
                db, disbsTemplate.CalculationTemplateID)
                .Where(x =>
                    x.GroupCode == "DISBS_F" ||
                    x.GroupCode == "DISBS_C")
                .ToList();

            foreach (var grp in lstDisbsGroups)
            {
                if (currentYear)
                {
                    total += GetDisbsGroupTotalCurrentYear(db, grp.CalculationGroupID);
                }
                else
                {
                    total += GetDisbsGroupTotalPreviousYear(db, grp.CalculationGroupID);
                }
            }

            var disbsEGroup = DatabaseSelector.SelectCalculationGroupsByTemplate(
                db, disbsTemplate.CalculationTemplateID)
                .Where(x => x.GroupCode == "DISBS_E").First();

            var disbsItems = db.DISBSItem.Where(x => x.CalculationGroupID == disbsEGroup.CalculationGroupID)
                .ToList();

            // All calculation items of the group are loaded once, so the per-item lookup below
            // runs in memory instead of querying once per DISBS item.
            var firstItems = db.CalculationItem.Where(x => x.CalculationGroupID == disbsEGroup.CalculationGroupID)
                .ToList();

            //Will only get Sum CI for those with first CI
            foreach (var item in disbsItems)
            {
                var firstItem = firstItems.FirstOrDefault(x => x.CalculationItemID == item.CalculationItemID);

                // Only DISBS_E items whose calculation item exists and has a Sequence other than 1
                // are added. Items with no matching calculation item are skipped, so the
                // first-sequence row never counts toward the total.
                if (firstItem != null && firstItem.Sequence != 1)
                {
                    if (currentYear)
                    {
                        total += item.CurrentYearValue;
                    }
                    else
                    {
                        // A missing previous-year value counts as zero, so an item without
                        // prior-year data still leaves the sum defined.
                        total += item.PreviousYearValue.GetValueOrDefault();
                    }
                }
            }

            return total;
        }
        #endregion

        /// <summary>
        /// Returns the saved supporting document split into parts
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calcDocumentID"></param>
        /// <returns></returns>
        public static async Task<string[]> GetDocument(IRenveFenDbContext db, long calcDocumentID)
        {
            return FileUtils.SplitFile((await DatabaseSelector.SelectCalcDocument(db, calcDocumentID)).SupportingDocument);
        }

        public static async Task<string> GetDocumentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType, LockInfo lockInfo, string[] roles)
        {
            var (Wrapper, GridResultWrapper) = await CreateDocumentXML(
                db,
                taxPeriodID,
                calculationType,
                lockInfo,
                roles);

            // The root element "u" holds the document wrapper first and the grid result second,
            // and readers of this XML rely on that order.
            XmlList xWrapper = new XmlList("u");
            xWrapper.Add(Wrapper);
            xWrapper.Add(GridResultWrapper);

            // DisableFormatting returns the XML without indentation or extra whitespace.
            return xWrapper.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    }
}
