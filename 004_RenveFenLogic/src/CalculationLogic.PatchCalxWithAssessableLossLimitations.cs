/*
 * Adds assessable loss limitation rows to the current tax calculation of one tax period, and does
 * so only where they are absent. It loads the period, the calc header and the company, then
 * narrows the company's calculation groups and items to those used by this calculation's CTC
 * items. If no limitation row exists, it adds two rows to CTC_I and a new breakdown group with
 * three items. It then adds one limitation item to each of two optional breakdown groups. Each
 * step appends a line to a status message, which is returned instead of any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework;
using RenveFen.Logic.Helpers;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Patches a specific calculation (by taxPeriodId) to include the assessable loss limitation rows
        /// into CIT.CTC with minimal updates.
        /// Returns a string containing patch information.
        /// </summary>
        public static async Task<string> PatchCalxWithAssessableLossLimitations(
            IRenveFenDbContext db,
            int taxPeriodID,
            LockInfo lockInfo)
        {
            // The message starts with the period ID, and each later step appends a line prefixed
            // ":>" saying what was patched or already present.
            var statusMessage = "Attemp to patch period " + taxPeriodID;
            // Check the extra section of the base template before the rows are patched in.
            CheckBaseTemplateExtraSection(db, lockInfo);
            // Any of the three insert branches sets this flag, and it alone decides whether the
            // final line says Success or Skipped.
            bool PatchPerformed = false;
            try
            {
                // First throws when the period is missing; the catch at the end turns that into a
                // FAILED message rather than letting the exception escape.
                var period = db.TaxPeriod.First(x => x.TaxPeriodID == taxPeriodID);
                var taxYearID = period.TaxYearID;

                // The header's Id selects this calculation's CTC items and in-use income
                // categories, and its CompanyId selects the company.
                var currentCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var taxYear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == taxYearID);
                var calcHeaderID = currentCalcHeader.Id;
                var companyID = currentCalcHeader.CompanyId;
                var company = db.Company.First(x => x.CompanyID == companyID);
                statusMessage += Environment.NewLine + $":>Company: {company.CompanyName}, calc: {period.EndDate}";

                // 1) Load existing structure for this calculation
                var calculationGroups = FetchHelper.SelectCalculationGroupsByCompany(db, companyID);
                // Groups and items are loaded for the whole company, then filtered below to only
                // those referenced by this calculation's CTC items.
                var calculationItems = FetchHelper.SelectCalculationItemsByCompany(db, companyID);

                // Only the template's ID is used, as the owner of the new breakdown group created
                // further down.
                var template = db.SelectCalculationTemplatesByCompany(companyID).FilterItem("Current Tax Calculation");
                var ctcItems = db.SelectCTCItems(calcHeaderID);
                var groups = calculationGroups.FilterCalculationGroupsCTCByCTCItems(ctcItems);
                // The groups are ordered by Sequence, and every later group lookup and the
                // sequence shift work on this list.
                var listGroups = groups.OrderBy(cg => cg.Sequence).ToList();
                var listItems = calculationItems.FilterCalculationItemsCTCByCTCItems(ctcItems);

                var inUseIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, currentCalcHeader.Id);
                // These income category IDs go to every cell-building call below, so new rows are
                // built against the categories this calculation already uses.
                var inUseIncomeCategoriesID = inUseIncomeCategories.Select(cic => cic.CompanyIncomeCategoryID).ToList();

                // 2) Locate the groups and check whether the limitation rows already exist
                var CTC_I_Group = listGroups.FilterByCode( "CTC_I");
                var CTC_J_Group = listGroups.FilterByCode( "CTC_J");
                var CTC_S_Group = listGroups.FilterByCode( "CTC_S");
                var existingGroup = listGroups.FilterByCode( "CTC_AssessableLossRecognised");

                // One check guards both the CTC_I rows and the new breakdown group, so they are
                // added together or not at all.
                if (!AssessableLossGeneralUtils.ContainsLimitationRow(listGroups, listItems))
                {
                    // 3) Add two rows in CTC_I (exact shape like in the template)
                    // AssessLoss For Calc From TaxPeriod
                    List<CalculationItem> calculationItemsForGroup = new List<CalculationItem>();

                    // This is sequence 1 in CTC_I, and its cells are added to the context before
                    // MoveOldLossesToGhostLosses receives them.
                    var _ghostCIT_O = InitGhostItem(db, lockInfo, taxYearID, CTC_I_Group.CalculationGroupID, 1, "Assessable loss brought forward");
                    var cCells = AddGhostItemIncomeCategoryCells(currentCalcHeader, _ghostCIT_O, inUseIncomeCategoriesID, lockInfo);
                    AddGhostCellsToDatabase(db, cCells, lockInfo);

                    // Only items whose group code starts with "CTC_" are handed over together with
                    // the new brought-forward cells.
                    var _cGroupItems = ctcItems.Where(CJ => CJ.CalculationGroup.GroupCode.StartsWith("CTC_")).ToList();
                    MoveOldLossesToGhostLosses(cCells, _cGroupItems);

                    // The second CTC_I row takes sequence 2, directly after the brought-forward
                    // row.
                    var _ghostCIT_N = InitGhostItem(db, lockInfo, taxYearID, CTC_I_Group.CalculationGroupID, 2, "Assessable loss limited");
                    var cCellsn = AddGhostItemIncomeCategoryCells(currentCalcHeader, _ghostCIT_N, inUseIncomeCategoriesID, lockInfo);
                    AddGhostCellsToDatabase(db, cCellsn, lockInfo);

                    statusMessage += Environment.NewLine + ":>Patched In> Assessable Loss Limitation Rows";

                    // Shift sequence numbers to make room for the new group
                    ShiftGroupSequenceNumbers(listGroups, 28, 1);
                    // Sequence 28 matches the position passed to ShiftGroupSequenceNumbers with
                    // step 1 just above, so the two values must change together.
                    var _newGCITN = InitGhostGroup(db, lockInfo, template.CalculationTemplateID, 28, "CTC_Company_Assessable_Loss_Breakdown", "Company Assessable Loss Breakdown");
                    calculationItemsForGroup.Add(InitGhostItem(db, lockInfo, taxYearID, _newGCITN.CalculationGroupID, 1, "Assessable loss allowed"));
                    calculationItemsForGroup.Add(InitGhostItem(db, lockInfo, taxYearID, _newGCITN.CalculationGroupID, 2, "Divisonal assessable loss brought forward"));
                    calculationItemsForGroup.Add(InitGhostItem(db, lockInfo, taxYearID, _newGCITN.CalculationGroupID, 3, "Assessable loss limitation"));

                    // One set of group header cells is built from the first item only, separately
                    // from the per-item cells of all three items.
                    var _groupHeader = AddGhostItemIncomeCategoryCellsGroupHeader(currentCalcHeader, calculationItemsForGroup[0], inUseIncomeCategoriesID, lockInfo);
                    var _item1 = AddGhostItemIncomeCategoryCells(currentCalcHeader, calculationItemsForGroup[0], inUseIncomeCategoriesID, lockInfo);
                    var _item2 = AddGhostItemIncomeCategoryCells(currentCalcHeader, calculationItemsForGroup[1], inUseIncomeCategoriesID, lockInfo);
                    var _item3 = AddGhostItemIncomeCategoryCells(currentCalcHeader, calculationItemsForGroup[2], inUseIncomeCategoriesID, lockInfo);

                    AddGhostCellsToDatabase(db, _groupHeader, lockInfo);
                    AddGhostCellsToDatabase(db, _item1, lockInfo);
                    AddGhostCellsToDatabase(db, _item2, lockInfo);
                    AddGhostCellsToDatabase(db, _item3, lockInfo);
                    // A single save commits both CTC_I rows, the new group, its three items and
                    // all their cells.
                    await db.SaveChangesAsync();

                    PatchPerformed = true;
                    statusMessage += Environment.NewLine + ":>Patched In> CTC_Company_Assessable_Loss_Breakdown group";
                }
                else
                {
                    statusMessage += Environment.NewLine + ":>Calc Already Has> Limitation Items and CTC_Company_Assessable_Loss_Breakdown";
                }

                var calculationCells = new List<CalculationItem>();

                // If the calculation lacks this group, the step is skipped without adding anything
                // to the message.
                var _old_Assessable_Loss_Breakdown = listGroups.FirstOrDefault(x => x.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown");
                if (_old_Assessable_Loss_Breakdown != null)
                {
                    // Presence is tested by item code across all of this calculation's items, not
                    // only within this group.
                    var _object = listItems.FirstOrDefault(ag => ag.CalcItemCode == "CTC_AssessPrevious_Assessable_Loss_Limited");
                    if (_object == null)
                    {
                        var x_itemsToShift = listItems.Where(ag => ag.CalculationGroup.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown").ToList();
                        // The group's existing items are shifted and saved first, so that sequence
                        // 2 is free for the new item created next.
                        CalculationLogic.ShiftItemSequenceNumbers(db, x_itemsToShift, 2, 1);
                        await db.SaveChangesAsync();

                        // The new item is placed at sequence 2 of the old breakdown group, and its
                        // cells are saved in a separate save.
                        var newItem = InitGhostItem(db, lockInfo, taxYearID, _old_Assessable_Loss_Breakdown.CalculationGroupID, 2,
                            "Company assessable loss limitation");
                        calculationCells.Add(newItem);
                        var cc = AddGhostItemIncomeCategoryCells(currentCalcHeader, newItem, inUseIncomeCategoriesID, lockInfo);
                        AddGhostCellsToDatabase(db, cc, lockInfo);
                        await db.SaveChangesAsync();

                        statusMessage += Environment.NewLine + ":>Patched In> 'Company assessable loss limitation' to CTC_Assessable_Loss_Adjustment_Breakdown";
                        PatchPerformed = true;
                    }
                    else
                    {
                        statusMessage += Environment.NewLine + ":>Calc Already Has> 'Company assessable loss limitation' in CTC_Assessable_Loss_Adjustment_Breakdown";
                    }
                }

                // This follows the same pattern as the old breakdown step: the group is optional,
                // presence is checked by item code, existing items are shifted, and the new item
                // goes in at sequence 2.
                var _Gold_Mining_Tax_Rates_Breakdown = listGroups.FirstOrDefault(x => x.GroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown");
                if (_Gold_Mining_Tax_Rates_Breakdown != null)
                {
                    var _object = listItems.FirstOrDefault(ag => ag.CalcItemCode == "CTC_AQ_Gold_Mining_Assessable_Loss_Limited");

                    if (_object == null)
                    {
                        // Only items of the gold mining group are shifted, and they are saved
                        // before the insert, as in the step above.
                        var x_itemsToShift = listItems.Where(ag => ag.CalculationGroup.GroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown").ToList();
                        CalculationLogic.ShiftItemSequenceNumbers(db, x_itemsToShift, 2, 1);
                        await db.SaveChangesAsync();

                        var newItem = InitGhostItem(db, lockInfo, taxYearID, _Gold_Mining_Tax_Rates_Breakdown.CalculationGroupID, 2,
                            "Gold mine assessable loss limitation");
                        calculationCells.Add(newItem);
                        var cc = AddGhostItemIncomeCategoryCells(currentCalcHeader, newItem, inUseIncomeCategoriesID, lockInfo);
                        AddGhostCellsToDatabase(db, cc, lockInfo);
                        await db.SaveChangesAsync();

                        statusMessage += Environment.NewLine + ":>Patched In> 'Gold mine assessable loss limitation' to CTC_Gold_Mining_Tax_Rates_Breakdown";
                        // Setting the flag here means an earlier "already has" result can still
                        // end as Success.
                        PatchPerformed = true;
                    }
                    else
                    {
                        statusMessage += Environment.NewLine + ":>Calc Already Has> 'Gold mine assessable loss limitation' in CTC_Gold_Mining_Tax_Rates_Breakdown";
                    }
                }

                // The outcome line reflects whether any of the three steps inserted something
                // during this run.
                if (PatchPerformed)
                    statusMessage += Environment.NewLine + "Success: Calc was patched OK";
                else
                    statusMessage += Environment.NewLine + "Skipped: Calc was already fully patched";
            } // try
            catch
            {
                // The bare catch keeps no exception detail, so the caller sees only this line
                // after whatever steps had already been reported.
                statusMessage += Environment.NewLine + "FAILED: Error in process";
            }
            // The message is returned on every path, whether the calculation was patched, skipped
            // or failed.
            return statusMessage;
        }

        /// <summary>
        /// Runs the RTC and CTC designated-entity calculations alternately twice, in this fixed
        /// order, and awaits each before the next one starts.
        /// </summary>
        private static async Task RecalculateDesignatedEntity(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            await CalculateRtcDesignatedEntity(db, taxPeriodId, lockInfo);
            await CalculateCtcDesignatedEntity(db, taxPeriodId, lockInfo);
            await CalculateRtcDesignatedEntity(db, taxPeriodId, lockInfo);
            await CalculateCtcDesignatedEntity(db, taxPeriodId, lockInfo);
        }
    }
}
