/*
 * Copies figures from a linked foreign company's calculation into a controlled foreign company
 * calculation, then recalculates that calculation. The method loads the calculation, finds the
 * linked company's header for the tax period end date, and reads four CTC items and a DISBS total
 * from it. It writes those figures and the foreign period's tax rate into six CFC items of the
 * calculation's own header. It then marks the calculation as using linked values, saves, and calls
 * CfcCalculation.CalculateCfc with the same context and lock info.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Framework;
using LockInfo = RenveFen.Data.LockInfo;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        public static async Task UpdateForeignCompanyValues(IRenveFenDbContext db, int controlledForeignCompanyCalculationId, LockInfo? lockInfo)
        {
            // Single throws when no calculation has this id. The includes load the company and tax
            // period that the next steps read.
            ControlledForeignCompanyCalculation controlledForeignCompanyCalculation
                = db.ControlledForeignCompanyCalculation
                    .Include(x => x.ControlledForeignCompany)
                    .Include(x => x.CalculationCalcHeader.TaxPeriod)
                    .Single(x => x.Id == controlledForeignCompanyCalculationId);

            // Without a linked company nothing is changed, saved or recalculated.
            if (controlledForeignCompanyCalculation.ControlledForeignCompany.LinkedForeignCompanyId != null)
            {
                // The header is found by the linked company id and by the end date of this
                // calculation's own tax period. If none is found, the method ends without any
                // change.
                CalcHeader foreignCompanyCalcHeader
                    = CfcData.GetForeignCompanyCalcHeaderForImport(db,
                                                                    (int)controlledForeignCompanyCalculation.ControlledForeignCompany.LinkedForeignCompanyId,
                                                                    controlledForeignCompanyCalculation.CalculationCalcHeader.TaxPeriod.EndDate);
                if (foreignCompanyCalcHeader != null)
                {
                    decimal foreignCompanyCalcHeaderTaxRate = foreignCompanyCalcHeader.TaxPeriod.TaxRate;

                    // This query is not run here. It only pairs each item with its group so the
                    // next filter can test group codes.
                    var cHeaderItems = db.CTCItem.Join(db.CalculationGroup,
                                                       ctcItem => ctcItem.CalculationGroupID,
                                                       group => group.CalculationGroupID,
                                                       (item, group) => new { item, group });

                    // Only items of the foreign header that have no income category are kept, so
                    // category-level rows cannot make the Single lookups below ambiguous.
                    var ctcItems =     cHeaderItems
                                       .Where(x => new[] { "CTC_A", "CTC_I", "CTC_J", "CTC_N" }.Contains(x.group.GroupCode) &&
                                                   x.item.CalcHeaderID == foreignCompanyCalcHeader.Id &&
                                                   x.item.CompanyIncomeCategoryID == null)
                                       .Select(x => x.item)
                                       .Include(x => x.CalculationGroup)
                                       .Include(x => x.CalculationItem)
                                       .ToList();

                    // Single throws when the header has zero or several unassigned CTC_A items.
                    // The same holds for J and N below.
                    CTCItem foreignCompanyCTCItemA       = ctcItems.Single(x => x.CalculationGroup.GroupCode == "CTC_A");
                    // When there are several CTC_I rows, the one whose CalculationItem has
                    // Sequence 2 is chosen. For example, with rows of sequence 1, 2 and 3, the
                    // second is taken. With no CTC_I row the count is 0, so the second branch runs
                    // and Single throws.
                    CTCItem foreignCompanyCTCItemI = ctcItems.Count(x => x.CalculationGroup.GroupCode == "CTC_I") == 1 ?
                                                ctcItems.Single(x => x.CalculationGroup.GroupCode == "CTC_I") :
                                                ctcItems.Single(x => x.CalculationGroup.GroupCode == "CTC_I" && x.CalculationItem != null && x.CalculationItem.Sequence == 2);
                    CTCItem foreignCompanyCTCItemJ       = ctcItems.Single(x => x.CalculationGroup.GroupCode == "CTC_J");
                    CTCItem foreignCompanyCTCItemN       = ctcItems.Single(x => x.CalculationGroup.GroupCode == "CTC_N");

                    // Takes the first DISBS view for the foreign header's tax period and sums
                    // CurrentYearValue over its DISBS_C items after loading them into memory.
                    // First throws if no view matches. No DISBS_C items gives 0.
                    decimal foreignCompanyDISBSCalculationValue
                        = db.DISBSView.Include(x => x.DISBSItem.Select(y => y.CalculationGroup)).First(x => x.DISBSHeader.TaxPeriodID == foreignCompanyCalcHeader.TaxPeriodId).
                                                            DISBSItem.Where(x => x.CalculationGroup.GroupCode == "DISBS_C").ToList().
                                                        Sum(x => x.CurrentYearValue);

                    var cfcCtcItemsQuery = db.CTCItem.Join(db.CalculationGroup,
                                                           ctcItem => ctcItem.CalculationGroupID,
                                                           group => group.CalculationGroupID,
                                                           (item, group) => new { item, group });
                    // Loads the six target items of this calculation's own header. Each lookup
                    // below requires exactly one item per code and throws otherwise.
                    List<CTCItem> cfcCtcItems = cfcCtcItemsQuery.Where(x => new[] { "CFC_A", "CFC_HTE_A", "CFC_HTE_B", "CFC_HTE_D", "CFC_HTE_H", "CFC_HTE_OTHERTAXES" }.Contains(x.group.GroupCode) &&
                                                                            x.item.CalcHeaderID == controlledForeignCompanyCalculation.CalculationCalcHeader.Id)
                                                                .Select(x => x.item)
                                                                .Include(x => x.CalculationGroup)
                                                                .ToList();

                    CTCItem controlledForeignCompanyAHeaderItem
                        = cfcCtcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_A");
                    CTCItem controlledForeignCompanyHTEAHeaderItem
                        = cfcCtcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_A");
                    CTCItem controlledForeignCompanyHTEBHeaderItem
                        = cfcCtcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_B");
                    CTCItem controlledForeignCompanyHTEOTDItemHeaderItem
                        = cfcCtcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_OTHERTAXES");
                    CTCItem controlledForeignCompanyHTEDHeaderItem
                        = cfcCtcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_D");
                    CTCItem controlledForeignCompanyHTEHHeaderItem
                        = cfcCtcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_HTE_H");

                    // The mapping is not one-to-one by letter. HTE_A takes J, HTE_B takes N, HTE_H
                    // takes I, other taxes take the DISBS sum, and HTE_D takes the tax rate.
                    controlledForeignCompanyAHeaderItem.CalculationValue            = foreignCompanyCTCItemA.CalculationValue;
                    controlledForeignCompanyHTEAHeaderItem.CalculationValue         = foreignCompanyCTCItemJ.CalculationValue;
                    controlledForeignCompanyHTEBHeaderItem.CalculationValue         = foreignCompanyCTCItemN.CalculationValue;
                    controlledForeignCompanyHTEOTDItemHeaderItem.CalculationValue   = foreignCompanyDISBSCalculationValue;
                    controlledForeignCompanyHTEHHeaderItem.CalculationValue         = foreignCompanyCTCItemI.CalculationValue;
                    controlledForeignCompanyHTEDHeaderItem.CalculationValue         = foreignCompanyCalcHeaderTaxRate;

                    // Clearing the rollback unlink date along with setting the flag marks the
                    // calculation as linked again.
                    controlledForeignCompanyCalculation.UseLinkedCompanyValues = true;
                    controlledForeignCompanyCalculation.DateUnlinkedDueToRollback = null;

                    // Saving before the recalculation keeps the copied values and flags stored
                    // even if CalculateCfc throws.
                    await db.SaveChangesAsync();
                    await CfcCalculation.CalculateCfc(db, controlledForeignCompanyCalculationId, lockInfo);
                }
            }
        }
    }
}
