/*
 * Adds a user-named item to the RTL_H calculation group and maps a spreadsheet value onto an
 * existing RTL item for one tax period. Each method takes a lock before it starts and releases it
 * in a finally block when the lock is once-off. AddItem works against the RTL header when the
 * company's RTLOB header is accepted, and otherwise against the RTLOB header and a template group.
 * It creates one zero-valued row per tax year. AddMapping reads and rounds a value from the
 * rendered workbook's hidden mapping worksheet, records the mapping and passes the value on. When
 * changes are made, both methods save and then run CalculateRTL followed by CalculateJournal.
 */
using AutoMapper.Internal;
using DevExpress.Spreadsheet;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using UnitsNet;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        /// <summary>
        /// Throws ValidationException when an item in the group already has the same display text.
        /// It returns without saving or recalculating when there are no tax years, or when the
        /// RTLOB branch's first RTL header has a non-zero creator.
        /// </summary>
        public static async Task AddItem(IRenveFenDbContext db, int taxPeriodID, string name,
            LockInfo lockInfo)
        {
            // The lock is taken outside the try, so a failed lock attempt never reaches the
            // finally block that removes once-off locks.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                RTLOBHeader rtlobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);

                // An accepted RTLOB header means the new item goes onto the RTL header's rows;
                // otherwise it goes onto the RTLOB header's rows.
                if (rtlobHeader.IsAccepted)
                {

                    RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);

                    List<TaxYear> taxYears = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rtlHeader.RTLHeaderID);

                    //Get the groups
                    CalculationGroup taxableIncomeGroup = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeader.RTLHeaderID).FilterByCode("RTL_H");

                    // The duplicate check compares DisplayText with an exact, case-sensitive
                    // string equality, so "Fees" and "fees" are both allowed.
                    foreach (var taxableIncomeItem in FetchHelper.SelectCalculationItemsRTLByRTLHeaderAndGroup(db, rtlHeader.RTLHeaderID, taxableIncomeGroup.CalculationGroupID))
                    {
                        if (taxableIncomeItem.DisplayText == name)
                        {
                            throw new ValidationException("There is already an existing item in this group with the same description.");
                        }
                    }


                    // This is a non-empty check on the tax-year list; with no years there is
                    // nothing to create a row for.
                    if (taxYears.LastOrDefault() != null)
                    {
                        // One calculation item is created and shared by every per-year RTL row
                        // added below.
                        CalculationItem ci = CreateHelper.CreateCalculationItem(db, taxableIncomeGroup.CalculationGroupID, null, name, 999999, true, null, lockInfo, true);

                        // The group is re-sequenced after the new item exists, so the item created
                        // above is included in the ordering.
                        ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, taxableIncomeGroup.CalculationGroupID);

                        foreach (var taxYear in taxYears)
                        {
                            // Each tax year gets its own row for the new item, starting at zero.
                            // Three tax years give three rows.
                            CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, taxableIncomeGroup.CalculationGroupID, ci.CalculationItemID, taxYear.TaxYearID, decimal.Zero, lockInfo, false);
                        }

                        // Saving comes before the recalculations, which therefore see the new
                        // rows.
                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // The RTLOB path runs only when the company's first RTL header has
                    // CreatedByUserID equal to zero; any other value returns without changes.
                    if (DatabaseSelector.SelectFirstRTLHeaderByCompany(db, calcHeader.CompanyId).CreatedByUserID == 0)
                    {
                        List<TaxYear> taxYears = FetchHelper.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(db, rtlobHeader.RTLOBHeaderID);

                        // The template is found by its exact name, and the RTL_H group is taken
                        // from that template rather than from an RTL header.
                        CalculationTemplate ct = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Royalty Tax Liability");

                        CalculationGroup taxableIncomeGroup = DatabaseSelector.SelectCalculationGroupsByTemplate(db, ct.CalculationTemplateID).FilterByCode("RTL_H");

                        // This is the same exact-text duplicate check, run against the RTLOB items
                        // of the template group.
                        foreach (var taxableIncomeItem in FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeaderAndGroup(db, rtlobHeader.RTLOBHeaderID, taxableIncomeGroup.CalculationGroupID))
                        {
                            if (taxableIncomeItem.DisplayText == name)
                            {
                                throw new ValidationException("There is already an existing item in this group with the same description.");
                            }
                        }


                        if (taxYears.LastOrDefault() != null)
                        {
                            CalculationItem ci = CreateHelper.CreateCalculationItem(db, taxableIncomeGroup.CalculationGroupID, null, name, 999999, true, null, lockInfo, true);

                            ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, taxableIncomeGroup.CalculationGroupID);

                            foreach (var taxYear in taxYears)
                            {
                                CreateHelper.CreateRTLOBItem(db, rtlobHeader.RTLOBHeaderID, taxableIncomeGroup.CalculationGroupID, ci.CalculationItemID, taxYear.TaxYearID, decimal.Zero, lockInfo, false);
                            }

                            await db.SaveChangesAsync();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // This point is reached only after an item was created and saved, because every
                // other branch returns early.
                await CalculationLogic.CalculateRTL(db, taxPeriodID, lockInfo);

                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                // This runs on every exit, including the duplicate-name ValidationException and
                // the early returns.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// itemID identifies the RTLItem that receives the value, and row is the mapping-worksheet
        /// row the value is read from.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                List<TaxJournalItem> taxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, taxJournalHeader.TaxJournalHeaderID);
                List<CompanyJournal> companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, calcHeader.CompanyId);
                RTLItem rtlItem = DatabaseSelector.TrackRTLItem(db, itemID);
                RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeader(db, rtlItem.RTLHeaderID);
                RTLOBHeader rtlobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
                List<CalculationGroup> rtlGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeader.RTLHeaderID);
                CalculationGroup group = rtlGroups.FilterItem(rtlItem.CalculationGroupID);
                CalculationItem item = DatabaseSelector.SelectCalculationItem(db, rtlItem.CalculationItemID);
                List<RTLItem> rtlItems = DatabaseSelector.TrackRTLItems(db, rtlHeader.RTLHeaderID);
                List<TaxYear> taxYears = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rtlHeader.RTLHeaderID);
                // At least one tax year is required, because lastFinYear is dereferenced when
                // fetching the RTL_A taxable-income row for the latest year.
                TaxYear lastFinYear = taxYears.LastOrDefault();
                CalculationGroup rtlTaxableIncomeGroup = rtlGroups.FilterByCode("RTL_A");
                RTLItem taxableIncome = rtlItems.FilterByGroupAndTaxYear(rtlTaxableIncomeGroup.CalculationGroupID, lastFinYear.TaxYearID);
                TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, rtlItem.TaxYearID);
                // acceptedTaxYear stays an empty TaxYear unless the RTLOB header is accepted. When
                // it is accepted, LastAcceptedTaxYearID must hold a value for the int cast.
                TaxYear acceptedTaxYear = new TaxYear();
                if (rtlobHeader.IsAccepted)
                    acceptedTaxYear = DatabaseSelector.SelectTaxYear(db, (int)rtlobHeader.LastAcceptedTaxYearID);
                TaxYear firstFinTaxYear = taxYears.FirstOrDefault();

                //Get the rendered workbook for the tax period
                var renderedWorkbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodID, lockInfo.UserID);
                // The workbook comes from the cache helper for calculation type "TP" and this tax
                // period, keyed with the calling user's ID.
                IWorkbook renderedWorkbook = renderedWorkbookContainer.RenderedWorkbook;
                //Get the hidden mapping worksheet
                Worksheet hiddenMappingWorksheet = renderedWorkbook.GetHiddenMappingWorksheet();
                // Item3 of the row's mapping info is converted to decimal and rounded with
                // Math.Round's default banker's rounding. For example, 12.345 at 2 places becomes
                // 12.34. The mapping is then recorded and the rounded value is passed to
                // UpdateMappedItemValuePassthrough.
                var ssRef = hiddenMappingWorksheet.GetUsedRows()
                    .GetMappingInfo(row)
                    .Item3;
                //Get the value from the spreadsheet
                decimal value = Convert.ToDecimal(ssRef);
                //Round the value off to decimal places
                value = Math.Round(value, decimalPlaces);

                //Add the mapping
                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodID, itemType, itemID, row, lockInfo);
                //Update the selected item's value
                UpdateMappedItemValuePassthrough(db, taxPeriodID, rtlobHeader, rtlItem, taxableIncome, group, item, firstFinTaxYear, taxYear, acceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, value, lockInfo);

                // One save covers both the mapping and the item update before the RTL and journal
                // recalculations run.
                await db.SaveChangesAsync();

                await CalculationLogic.CalculateRTL(db, taxPeriodID, lockInfo);

                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                // The once-off lock is removed here even if reading the workbook or converting the
                // value throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
