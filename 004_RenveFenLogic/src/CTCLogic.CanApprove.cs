/*
 * Builds the approval checklist for a CTC calculation, but only when the state check on the target
 * state returns a positive value; otherwise it returns null. It recalculates the CTC and loads the
 * header, company, tax period, the GLR, DDT and DISBS headers and the rendered TP workbook. It
 * then runs a chain of independent checks, each OR-ing one flag into a single combined status on a
 * main DTO. DDT mapping and DISBS double-entry problems go into their own DTOs, which are added
 * before the main DTO.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Logic.Calculations.Accrual.GLR;
using Company = RenveFen.Framework.Model.Entities.Company;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    /// <summary>
    /// Class for CTC logic
    /// </summary>
    public static partial class CTCLogic
    {
        /// <summary>
        /// Check if CTC is approve
        /// </summary>
        /// <param name="db">the database context</param>
        /// <param name="calcHeaderID">id from calcheader table</param>
        /// <param name="targetStateName">the target state name</param>
        /// <param name="lockInfo">the lock info</param>
        /// <returns>the approval status</returns>
        public static async Task<List<CalculationApprovalDto>> CanApprove(IRenveFenDbContext db, int calcHeaderID, string targetStateName, LockInfo lockInfo)
        {
            // The current state name comes from a header loaded with Single, so an unknown
            // calcHeaderID throws before any check runs. A result of zero or less skips everything
            // and falls through to the null return.
            if (LogLogic.CheckState(targetStateName, db.CalcHeader.Include(x => x.Company).Include(x => x.CalculationState).Single(ch => ch.Id == calcHeaderID).CalculationState.StateName, true) > 0)
            {
                // Recalculation happens before any check, and the header is then selected again
                // rather than reusing the one loaded in the condition above.
                await CalculationLogic.CalculateCTC(db, calcHeaderID, lockInfo);
                CalcHeader header = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                EnumerableFilter.FilterItem(DatabaseSelector.SelectAllCalculationStates(db), header.CalculationStateId);
                bool isDesinatedEntity = CompanyLogic.IsADesignatedEntity(db, header.CompanyId);
                var output = new List<CalculationApprovalDto>();
                // Dto is Data Transfer Object and is a design pattern for effciency and scalability when the db returns a massive amount of records to the app
                var mainApprovalDto = new CalculationApprovalDto();
                // Unlike the combined status, this holds one flag at a time. It is assigned, not
                // OR-ed, just before being copied onto a DDT or DISBS side DTO.
                CalculationApproval quickApprovalInfoStatus = CalculationApproval.None;

                Company thisCompany = await DatabaseSelector.SelectCompany(db, header.CompanyId);
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, header.TaxPeriodId);
                var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriod.TaxPeriodID);
                var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriod.TaxPeriodID);
                var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, taxPeriod.TaxPeriodID);

                // The workbook is fetched for calculation type "TP" and this tax period for the
                // current user. Its hidden mapping sheet's used rows become the lookup that the
                // worksheet-mapping loop at the end checks each mapping against.
                RenderedWorkbookContainer rwc = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);

                DevExpress.Spreadsheet.Worksheet sheet = rwc.RenderedWorkbook.GetHiddenMappingWorksheet();
                var xmldoc = WorkbookUtils.GetUsedRows(sheet);

                List<WorksheetMapping> wsms = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID);
                // Each CFC calculation that points at this CTC header is checked on its own. A
                // problem in any one of them sets the same single flag.
                foreach (ControlledForeignCompanyCalculation controlledForeignCompanyCalculation in db.ControlledForeignCompanyCalculation.Where(x => x.CtcCalcHeaderId == calcHeaderID).ToList())
                {
                    // Links each item to its group, its calc header and the CFC calculation owning
                    // that header. It keeps only this CFC row's items in groups CFC_U and CFC_V,
                    // and loads CalculationGroup so the group codes can be read below.
                    List<CTCItem> cfcItems = db.CTCItem
                                    .Join(db.CalculationGroup, item => item.CalculationGroupID, group => group.CalculationGroupID, (item, group) => new { item, group })
                                    .Join(db.CalcHeader, items => items.item.CalcHeaderID, calcHeader => calcHeader.Id, (itemGroup, calcHeader) => new { itemGroup.item, itemGroup.group, calcHeader })
                                    .Join(db.ControlledForeignCompanyCalculation, itemAndHeader => itemAndHeader.calcHeader.Id, cfcCalc => cfcCalc.CalculationCalcHeaderId, (itemAndHeader, cfcCalc) => new { itemAndHeader.item, itemAndHeader.group, itemAndHeader.calcHeader, cfcCalc })
                                    .Where(x => x.cfcCalc.CtcCalcHeaderId == calcHeaderID && controlledForeignCompanyCalculation.Id == x.cfcCalc.Id &&
                                    new string[] { "CFC_U", "CFC_V" }
                                    .Contains(x.group.GroupCode))
                                    .Select(x => x.item)
                                    .Include(x => x.CalculationGroup)
                                    .ToList();
                    // Single requires exactly one CFC_U item and one CFC_V item per CFC
                    // calculation; zero or duplicates throw.
                    CTCItem cfcU = cfcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_U");
                    // Example: CFC_V = 500 and CFC_U = 0 sets MissingCFCU291Values. With CFC_V = 0
                    // or negative, CFC_U is not examined.
                    if (cfcItems.Single(x => x.CalculationGroup.GroupCode == "CFC_V").CalculationValue > decimal.Zero)
                    {
                        if (cfcU.CalculationValue == decimal.Zero)
                        {
                            mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.MissingCFCU291Values;
                        }
                    }
                }
                // For a designated entity, the divisions are the companies marked IsDivision in
                // the one group flagged IsTaxPayer. Single throws if the entity has no such group
                // or more than one.
                if (isDesinatedEntity)
                {
                    Company entityCompany = db.Company.Include(x => x.CompanyGroup.Select(y => y.Group)).Single(x => x.CompanyID == header.CompanyId);
                    var groupId = entityCompany.CompanyGroup.Single(x => x.Group.IsTaxPayer).GroupID;
                    List<Company> divisionCompaniesOfSelectedEntity = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company)).Single(x => x.GroupID == groupId).CompanyGroup.Select(x => x.Company).Where(x => x.IsDivision == true).ToList();
                    List<string> divisionsWithNoTaxPeriod = new List<string>();
                    List<CalcHeader> headerOfDivisions = new List<CalcHeader>();
                    foreach (Company division in divisionCompaniesOfSelectedEntity)
                    {
                        // get the tax period of each division with TaxYear.CompanyID match to the division id and tax period EndDate pertaining to CTC of the entity
                        TaxPeriod divisionTaxPeriod = db.TaxPeriod
                            .SingleOrDefault(x => x.TaxYear.CompanyID == division.CompanyID
                            && x.EndDate == taxPeriod.EndDate);
                        // SingleOrDefault gives null when no period of the division ends on the
                        // entity's end date, and throws if several do. After the break, the
                        // remaining divisions are never examined.
                        if (divisionTaxPeriod == null)
                        {
                            divisionsWithNoTaxPeriod.Add(division.CompanyName);
                            break; // exit loop as it automatically becomes false that is why we are doing this beforehand
                        }

                        // Expects exactly one header with type id 1 for the division's period;
                        // SingleAsync throws when there is none.
                        CalcHeader calcHeader = await db.CalcHeader.Include(x => x.CalculationState).Where(x => x.TaxPeriodId == divisionTaxPeriod.TaxPeriodID
                        && x.CalculationTypeId == 1).SingleAsync();
                        headerOfDivisions.Add(calcHeader);
                    }

                    // Both branches set the same flag. The missing-period case is tested first
                    // because headerOfDivisions may be incomplete after the break.
                    if (divisionsWithNoTaxPeriod.Any())
                    {
                        mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.EntityCTCStatus;
                    }
                    else if (headerOfDivisions.Any(CalcHeader.IsMissingDivisionCTC))
                    {
                        mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.EntityCTCStatus;
                    }
                }
                if (await CTCLogic.HasMismatch(db, taxPeriod.TaxPeriodID))
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.GLRCBCMismatch;
                }
                if (await RTCLogic.HasMismatch(db, taxPeriod.TaxPeriodID))
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.EntityRTCStatusMismatch;
                }

                // When opening balances are not entered, only DeferredOpeningMissing is set. The
                // deferred mapping and mismatch checks below are skipped entirely.
                if (!header.OpeningBalancesEntered)
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.DeferredOpeningMissing;
                }
                else
                {
                    // The second argument is true for companies that are either for consolidation
                    // or divisions.
                    if (!DTCLogic.AllMapped(db, calcHeaderID,
                        thisCompany.IsForConsolidation || thisCompany.IsDivision))
                        mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.DeferredMappingRequired;

                    if (await DTCLogic.IsMismatch(db, calcHeaderID))
                        mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.DeferredMismatch;
                }

                if (!CTLLogic.IsAccepted(db, thisCompany.CompanyID))
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.CurrentTaxAdjustmentRequired;
                }

                if (!await RTLLogic.IsAccepted(db, header.TaxPeriodId))
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.RTLRequired;
                }

                // The DTO returned by the DDT check is itself added to the output with its own
                // status, instead of being merged into the combined flags.
                var ddtHDto = await DDTLogic.AllMapped(db, ddtHeader.TaxPeriodID);
                if (ddtHDto.IsDDTmappingRequired)
                {
                    quickApprovalInfoStatus = CalculationApproval.DDTMappingRequired;
                    ddtHDto.ApprovalDDTStatus = quickApprovalInfoStatus;
                    output.Add(ddtHDto);
                }

                // DISBS mapping is checked once with the flag false and once with it true. Failing
                // either one sets DISBSNotAllMapped.
                if (!DISBSLogic.AllMapped(db, disbsHeader.TaxPeriodID, disbsHeader.DISBSHeaderID, false)
                    || !DISBSLogic.AllMapped(db, disbsHeader.TaxPeriodID, disbsHeader.DISBSHeaderID, true))
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.DISBSNotAllMapped;
                }

                // As with DDT, the mismatch result object becomes a separate output entry carrying
                // DISBSDoubleEntry.
                var disbsHdto = await DISBSLogic.IsMismatch(db, taxPeriod.TaxPeriodID, lockInfo);
                if (disbsHdto.IsMismatch)
                {
                    quickApprovalInfoStatus = CalculationApproval.DISBSDoubleEntry;
                    disbsHdto.ApprovalDISBSStatus = quickApprovalInfoStatus;
                    output.Add(disbsHdto);
                }

                if (!await GeneralLedgerReconLogic.AllMapped(db, calcHeaderID, glrHeader.GLRHeaderID))
                {
                    mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.GLRMappingRequired;
                }

                // A mapping needs export when its row is missing from the used rows (null) or its
                // info reports Item2 as true. The flag is chosen by the item type text before the
                // first colon.
                foreach (WorksheetMapping wsm in wsms)
                {
                    // sometime we mapped to a blank row that is why we need to add a condition to check if the mapping row is validated
                    Tuple<int, bool, double, string, string> mappingInfo = xmldoc.GetMappingInfo(wsm.WorksheetRow);
                    if (mappingInfo == null || mappingInfo.Item2)
                    {
                        // Example: "RTCH:Opening" splits to "RTCH" and sets RTCExportRequired,
                        // just as "RTC" does. Prefixes not listed add no flag.
                        switch (wsm.ItemType.Split(':')[0])
                        {
                            case "CBC":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.CBCExportRequired; break;
                            case "CTC":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.CTCExportRequired; break;
                            case "RTC":
                            case "RTCH":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.RTCExportRequired; break;
                            case "DTC":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.DTCExportRequired; break;
                            case "CTL":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.CTLExportRequired; break;
                            case "RTL":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.RTLExportRequired; break;
                            case "DISBS":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.DISBSExportRequired; break;
                            case "GLR":
                                mainApprovalDto.ApprovalCombinedStatus |= CalculationApproval.GLRExportRequired; break;
                        }
                    }
                }

                // The main DTO is always added last, so the output holds one to three entries with
                // any DDT and DISBS entries first.
                output.Add(mainApprovalDto);
                return output;
            }
            // Null, not an empty list, signals that the state check did not pass.
            return null;
        }
    }
}
