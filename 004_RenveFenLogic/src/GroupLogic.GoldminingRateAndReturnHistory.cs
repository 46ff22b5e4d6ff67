/*
 * Sets one gold-mining rate across a group's companies, and builds return-history spreadsheets for
 * companies whose PrintDate falls in a date range. The rate update loads the group with its
 * companies and income categories and takes each company's latest calc header. It rejects the
 * whole request with a ValidationException if any header is missing or not open, and only then
 * calls CTCLogic.SetCICRate for each income category whose gold-mining rate differs. Both report
 * methods run the same per-company status checks, collect CompanyGroupDDTData, turn it into
 * DataTables through DataTableGenerator, write those into a DevExpress workbook and save it to a
 * download URI or a local export path. Progress goes through a MeasuredWaitOperationTask that is
 * disposed in each report's finally block.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Data.CalcOptions;
using Z.EntityFramework.Plus;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Xml;
using RenveFen.Data;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Changes rates only after every company in the group passes the open-status check, so a
        /// request that fails validation leaves all rates untouched. An unknown groupID leaves
        /// targetGroup null, and the first read of CompanyGroup then throws.
        /// </summary>
        public static async Task CreateStandardGoldminingIntrestRate(IRenveFenDbContext db, decimal GoldminingRate, int groupID, LockInfo lockInfo)
        {
            // Include eagerly loads CompanyGroup, Company and CompanyIncomeCategory in one query;
            // SingleOrDefault throws if more than one group matches the id.
            var targetGroup = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company).Select(z => z.CompanyIncomeCategory)).SingleOrDefault(x => x.GroupID == groupID);

            // Status ids that count as open for editing. A latest calc header with any other
            // status, or no header at all, blocks the whole update.
            List<int> calculationOpenStatuses = new()
            {
                (int)CalcStatusType.None,
                (int)CalcStatusType.Clear,
                (int)CalcStatusType.Reopened,
                (int)CalcStatusType.ClosedWithWarnings,
                (int)CalcStatusType.ClosedClear
            };

            // SelectAwait awaits each company's headers one after another and keeps the last, or
            // null when there are none. Order is preserved, so calculations[i] belongs to
            // CompanyGroup[i], which the Zip below depends on.
            var calculations = (await targetGroup.CompanyGroup.ToAsyncEnumerable().SelectAwait(async cg =>
                (await db.GetCalcHeaderByCompanyId(cg.Company.CompanyID)).LastOrDefault()).ToListAsync());

            // Zip pairs companies and headers by position. For three companies whose latest
            // statuses are Clear, none and ClosedClear, only the second company is collected here.
            var notOpenCalculations = targetGroup.CompanyGroup.Zip(calculations, (cg, x) => (Calc: x, Company: cg.Company))
                .Where(x => x.Calc == null || !calculationOpenStatuses.Contains(x.Calc.CalcStatusTypeID)).ToList();

            if (notOpenCalculations.Any())
            {
                // Thrown before any SetCICRate call, with the failing company names joined by
                // newlines.
                throw new ValidationException($"Not all calculations are open for editing.  Calculations for the following companies are problematic: " +
                    $"{string.Join(Environment.NewLine, notOpenCalculations.Select(x => x.Company.Name))}");
            }

            // Every entry is non-null here, because a null header would have been caught by the
            // check above.
            foreach(var calculation in calculations)
            {
                // Loads the income-category rates for this calculation's tax period, so each
                // company is updated against its own period.
                var companyIncomeCategories = DatabaseSelector.SelectCICRatesByTaxPeriod(db, calculation.TaxPeriodId);

                foreach(var companyIncomeCategory in companyIncomeCategories)
                {
                    // Writes only when the stored gold-mining rate differs; for example, a stored
                    // 0.30 against a requested 0.30 makes no call. The existing TaxRate is passed
                    // through with the new gold-mining rate, and the awaited calls run one after
                    // another on the same context.
                    if (GoldminingRate != companyIncomeCategory.GoldMiningTaxRate)
                        await CTCLogic.SetCICRate(
                            db, 
                            calculation.Id, 
                            companyIncomeCategory.CompanyIncomeCategoryID, 
                            companyIncomeCategory.TaxRate, 
                            GoldminingRate, 
                            lockInfo);
                }
            }
        }

        /// <summary>
        /// Passes its arguments straight through, so it applies the same open-status check and rate
        /// comparison as CreateStandardGoldminingIntrestRate.
        /// </summary>
        public static async Task CreateStandardGoldminingIntrestRateForAllCompanies(IRenveFenDbContext db, decimal GoldminingRate, int groupID, LockInfo lockInfo)
        {
            await CreateStandardGoldminingIntrestRate(
                db,
                GoldminingRate,
                groupID,
                lockInfo
            );
        }

        /// <summary>
        /// Builds the report for companies in one group whose PrintDate lies between startDate and
        /// endDate, both ends inclusive, and returns a GridResult with IsFile set and Uri pointing
        /// at the saved workbook. A company in range with no calc header aborts the report before
        /// anything is saved.
        /// </summary>
        public static async Task<GridResult> GetGroupReturnHistory(
            IRenveFenDbContext db,
            int groupID,
            int currentUserID,
            DateTime startDate,
            DateTime endDate,
            DDTType ddtType)
        {
            // First throws InvalidOperationException when the group or its currency is missing;
            // the currency is later mapped to Data.Currency for the table generator.
            var targetGroup = db.Group.First(x => x.GroupID == groupID);
            var currency = db.Currency.First(x => x.CurrencyID == targetGroup.CurrencyID);   
            var companyGroupDDTDatas = new List<CompanyGroupDDTData>();

            // Accumulators shared by all companies in the loop. Entries are appended only in the
            // branches that reach them, so their lengths need not equal the number of companies.
            var d101 = new List<bool>();
            var d29 = new List<bool>();
            var d28 = new List<bool>();
            var q4Percentages = new List<decimal>();
            var datesDDT = new List<DateTime?>();
            var dates79 = new List<DateTime?>();
            var dates70 = new List<DateTime?>();
            var performedRedactions = false;
            var performedDeductions = false;
            var calculationIDs = new Dictionary<int, bool>();
            var statuses = new List<bool>();
            var targetCalculations = new List<CalcHeader>();
            var targetDDTs = new List<DDTHeader>();
            // Progress messages go to a channel keyed by the current user; the task is disposed in
            // the finally block whether the report completes or throws.
            var waitOperationUpdateChannel = new WaitOperationUpdateChannel(currentUserID);
            var wot = new MeasuredWaitOperationTask(waitOperationUpdateChannel);
            wot.Update("Getting calculation status...", 0, 4);

            // These tables stay empty unless at least one company is selected, in which case
            // GetCompanyGroupDatas replaces all four.
            var headers = new DataTable();
            var companies = new DataTable();
            var rows = new DataTable();
            var columns = new DataTable();

            // True when at least one company's PrintDate is in range; it gates table generation
            // and all worksheet writing.
            bool printed = false;

            try
            {

                wot.StartStopWatch();

                // Takes each CompanyGroup's Company and keeps those printed within the inclusive
                // range, in the group's order.
                var targetCompanies = (await targetGroup.CompanyGroup.ToAsyncEnumerable().SelectAwait(async x => x.Company).Where(x => x.PrintDate >= startDate && x.PrintDate <= endDate)
                    .ToListAsync());

                printed = targetCompanies.Any();

                foreach (var company in targetCompanies)
                {
                    wot.Update(100);

                    // set close status
                    var calculation = (await db.GetCalcHeaderByCompanyId(company.CompanyID)).LastOrDefault();

                    // One company without a calc header ends the whole report with a plain
                    // Exception; nothing is written or saved.
                    if (calculation == null)
                    {
                        throw new Exception("There is not calculation for this company........");
                    }

                    // Headers are collected in the same order as targetCompanies.
                    targetCalculations.Add(calculation);

                    // close deduction info
                    var closeDeductionStatus = true;

                    // The projected booleans are not filtered, so this block runs whenever
                    // CalcDeduction1 has any entry, including entries typed NoCloseRequired.
                    if (calculation.CalcDeduction1.Select(x => x.DataDictionaryTypeID != (int)DDTType.NoCloseRequired).Any())
                    {
                        foreach (var calcDeduction in calculation.CalcDeduction1)
                        {
                            // For deductions that require closing, performedDeductions is set when
                            // none of their data dictionaries has a template of type Deduction.
                            if (calcDeduction.DataDictionaryTypeID != (int)DDTType.NoCloseRequired)
                            {
                                if (!calcDeduction.DataDictionaryHeader.DataDictionaries.Any(x => x.DataDictionaryTemplateType.Any(y => y.TemplateType == (int)AttachmentType.Deduction)))
                                {
                                    performedDeductions = true;
                                }
                            }
                        }

                        // Latest deduction by LogDate; the block above only runs for a non-empty
                        // list, so this is not null.
                        var calcDeduction1 = calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault();

                        // Without a Q2Q3940 record the deduction cannot close, and both the
                        // redaction flag (d29) and the sign-off flag (d28) are recorded as false.
                        if (calcDeduction1.CalcQ2Q3940 == null)
                        {
                            closeDeductionStatus = false;
                            d29.Add(false);
                            d28.Add(false);
                        }
                        else
                        {

                            if (calcDeduction1.CalcQ2Q3940 != null)
                            {
                                // A missing D77 redaction date keeps the deduction open and
                                // records false in d29.
                                if (calcDeduction1.CalcQ2Q3940.D77_DDTRedactionDate == null)
                                {
                                    closeDeductionStatus = false;
                                    d29.Add(false);
                                }
                                else
                                {
                                    d29.Add(true);
                                    // With Q3940 at 0.00m the date comparison is skipped.
                                    // Otherwise, a redaction date that differs from the D78
                                    // validation date records the validation date in dates79, and
                                    // marks performedRedactions only for calc types other than
                                    // FullPlusQ.
                                    if (calcDeduction1.CalcQ2Q3940.Q3940 != 0.00m)
                                    {
                                        if (calcDeduction1.CalcQ2Q3940.D77_DDTRedactionDate != calcDeduction1.CalcQ2Q3940.D78_DDTValidationDate)
                                        {

                                            dates79.Add(calcDeduction1.CalcQ2Q3940.D78_DDTValidationDate);
                                            if (calculation.CalcType != CalcType.FullPlusQ)
                                            {
                                                performedRedactions = true;
                                            }
                                        }
                                    }
                                }

                                // A missing D70 sign-off date keeps the deduction open and records
                                // false in d28.
                                if (calcDeduction1.CalcQ2Q3940.D70_OryxDDTSignOffDate == null)
                                {
                                    closeDeductionStatus = false;
                                    d28.Add(false);
                                }
                                else
                                {
                                    d28.Add(true);
                                    if (calcDeduction1.CalcQ2Q3940.Q3940 != 0.00m)
                                    {
                                        // For a non-zero Q3940 whose D70 sign-off differs from the
                                        // client's D71 sign-off, the client date goes into
                                        // dates70, and FullPlusQ calculations also set
                                        // performedDeductions.
                                        if (calcDeduction1.CalcQ2Q3940.D70_OryxDDTSignOffDate != calcDeduction1.CalcQ2Q3940.D71_ClientDDTSignOffDate)
                                        {
                                            if (calculation.CalcType == CalcType.FullPlusQ)
                                            {
                                                performedDeductions = true;
                                            }

                                            dates70.Add(calcDeduction1.CalcQ2Q3940.D71_ClientDDTSignOffDate);
                                        }
                                    }
                                }
                            }

                            if ((calcDeduction1.CalcQ2Q3940 != null &&
                                calcDeduction1.CalcQ2Q3940.D77_DDTRedactionDate == null &&
                                calcDeduction1.CalcQ2Q3940.D70_OryxDDTSignOffDate == null))
                            {
                                closeDeductionStatus = false;
                            }
                        }
                    }

                    // closeDDTStatuses gets one flag for each area checked below (tax adjustments,
                    // RED, deductions, PPE, NCAN, CTC). ddtsNeedingNoRedaction holds detail ids of
                    // RED items that need no validation; matching deductions are exempt in the
                    // CalcDeductions19 loop.
                    var closeDDTStatuses = new List<bool>();
                    var ddtsNeedingNoRedaction = new HashSet<int>();

                    // close taxadj

                    if (calculation.CalcTaxAdjustments.Any())
                    {
                        // Only the first tax adjustment is checked; its D100 status counts as
                        // closed when it is ClosedClear or ClosedWithWarnings.
                        closeDDTStatuses.Add(calculation.CalcTaxAdjustments[0].D100_CalcStatusTypeID == (int)CalcStatusType.ClosedClear ||
                            calculation.CalcTaxAdjustments[0].D100_CalcStatusTypeID == (int)CalcStatusType.ClosedWithWarnings);
                    }

                    // q4
                    if (calculation.Q4.ActiveQ4 == true)
                    {
                        // With Q4 active and no Q4 RED item flagged, the RED outcome comes from
                        // AllRedsCompletedOrNAed.
                        if (!calculation.Q4.Q4_Red1s_List.Any(x => x.NeedsValidation == true))
                        {
                            var status = calculation.AllRedsCompletedOrNAed();

                            wot.Update("Checking RED status...", 4);
                            closeDDTStatuses.Add(status);

                        }
                        else
                        {
                            // Items before the first flagged one add their detail id to
                            // ddtsNeedingNoRedaction and false to d101; the first flagged item
                            // adds a false status and stops the loop. For items flagged no, no,
                            // yes, no, two ids are recorded and the fourth item is never visited.
                            foreach (var q4Red1 in calculation.Q4.Q4_Red1s_List)
                            {
                                if (q4Red1.NeedsValidation == true)
                                {
                                    if (calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedClear &&
                                    calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedWithWarnings)
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                    else
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                }
                                else
                                {
                                    ddtsNeedingNoRedaction.Add(q4Red1.DataDictionaryDetailID);
                                    d101.Add(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without Q4 the same check runs over Red1s instead of the Q4 list.
                        if (!calculation.Red1s.Any(x => x.NeedsValidation == true))
                        {
                            wot.Update("Checking 201 RED status...", 1);

                            closeDDTStatuses.Add(calculation.AllRedsCompletedOrNAed()
                            );

                        }
                        else
                        {
                            // Same walk as the Q4 loop: unflagged items before the first flagged
                            // one are recorded as exempt, and the first flagged one adds false and
                            // ends the loop.
                            foreach (var red1 in calculation.Red1s)
                            {
                                if (red1.RedDataDictionary.NeedsValidation == true)
                                {
                                    if (calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedClear &&
                                    calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedWithWarnings)
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                    else
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                }
                                else
                                {
                                    ddtsNeedingNoRedaction.Add(red1.DataDictionaryDetailID);
                                    d101.Add(false);
                                }
                            }
                        }
                    }

                    // When no CalcDeductions19 item needs validation, the deduction area closes
                    // only if all REDs are done and AllDeductionsFinished agrees for the chosen
                    // adjustment type.
                    if (!calculation.CalcDeductions19.Any(x => x.NeedsValidation == true))
                    {
                        AdjustmentType adjustmentType = AdjustmentType.AllDeductions;

                        // Takes the latest deduction by LogDate. An empty CalcDeduction1 makes
                        // FirstOrDefault return null, which leaves the check at AllDeductions.
                        if (calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault()
                            ?.DataDictionaryTypeID ==
                            (int)DDTType.NoCloseRequired)
                        {
                            // A latest deduction typed NoCloseRequired narrows the finish check to
                            // QOnly.
                            adjustmentType = AdjustmentType.QOnly;
                        }
                        else if (calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault()?.CalcQ2Q3940 == null
                        )
                        {

                            adjustmentType = AdjustmentType.AllDeductions;
                        }

                        // The && short-circuits, so AllDeductionsFinished is not awaited when REDs
                        // are still incomplete.
                        var status = calculation.AllRedsCompletedOrNAed()
                            && await TaxCalculationEngine.AllDeductionsFinished(db, calculation, adjustmentType);

                        wot.Update("Checking RED/deduction status...", 2);
                        closeDDTStatuses.Add(status);
                    }
                    else
                    {
                        // A flagged deduction whose detail id was not exempted by a RED item adds
                        // false and stops the loop; every deduction visited before it adds false
                        // to d101. For example, a flagged deduction whose id was recorded in
                        // ddtsNeedingNoRedaction passes through like an unflagged one.
                        foreach (var calcDeduction in calculation.CalcDeductions19)
                        {
                            if (calcDeduction.NeedsValidation == true && !ddtsNeedingNoRedaction.Contains(calcDeduction.DataDictionaryDetailID))
                            {
                                if (calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedClear &&
                                    calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedWithWarnings)
                                {
                                    closeDDTStatuses.Add(false);
                                    break;
                                }
                                else
                                {
                                    closeDDTStatuses.Add(false);
                                    break;
                                }
                            }
                            else
                            {
                                d101.Add(false);
                            }
                        }
                    }

                    // PPE and NCAN are checked only for Full and FullPlusQ calculations.
                    if (calculation.CalcType == CalcType.Full || calculation.CalcType == CalcType.FullPlusQ)
                    {
                        if (calculation.CalcPPEAllowances.Any())
                        {
                            // Single throws if a calculation has more than one PPE allowance; with
                            // none, the PPE area counts as not closed.
                            closeDDTStatuses.Add(calculation.CalcPPEAllowances.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedClear ||
                                calculation.CalcPPEAllowances.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedWithWarnings);
                        }
                        else
                        {
                            closeDDTStatuses.Add(false);
                        }

                        // The NCAN status counts only when ContainsSignificantNCANData reports
                        // significant data; otherwise NCAN adds no flag.
                        if (calculation.NCANs.Any() &&
                            calculation.NCANs.Single().ContainsSignificantNCANData())
                        {
                            closeDDTStatuses.Add(calculation.NCANs.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedClear ||
                                calculation.NCANs.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedWithWarnings);
                        }
                    }

                    // goldmining
                    if (calculation.CalcCTC00 != null)
                    {
                        // The gold-mining status is read from the header reached through
                        // CalcCTC00's CICRate, and counts as closed only for ClosedClear or
                        // ClosedWithWarnings.
                        var calcStatusTypeId =
                            calculation.CalcCTC00.CICRate.CalculationHeader.CalcStatusTypeID;
                        if (calcStatusTypeId == (int)CalcStatusType.ClosedClear ||
                            calcStatusTypeId == (int)CalcStatusType.ClosedWithWarnings)
                        {
                            closeDDTStatuses.Add(true);
                        }
                        else
                        {
                            closeDDTStatuses.Add(false);
                        }
                    }

                    wot.Update("Finished RED/deduction/PPE/CTC check....", 3, 100);

                    // Equals the share of RED items that need validation. For example, 8 items
                    // with 2 flagged gives 100 * (1 - (8 - 2) / 8) = 25. A count of zero leaves
                    // the share at 0.
                    var q4Percentage = 0m;

                    if (calculation.Q4.ActiveQ4)
                    {
                        var q4Red1sCount = calculation.Q4.Q4_Red1s_List.Count();
                        var q4ReviewedRed1sCount = calculation.Q4.Q4_Red1s_List.Count(x => x.NeedsValidation == true);

                        // When all 5 of 5 items are flagged the share is 100 * (1 - 0 / 5) = 100.
                        q4Percentage = q4Red1sCount == 0 ? 0m : (100 * (1 - (1.0m * q4Red1sCount - 1.0m * q4ReviewedRed1sCount) / q4Red1sCount));
                    }
                    else
                    {
                        var red1sCount = calculation.Red1s_List.Count();
                        var reviewedRed1sCount = calculation.Red1s_List.Count(x => x.NeedsValidation == true);

                        // Same formula over Red1s_List for calculations without Q4.
                        q4Percentage = red1sCount == 0 ? 0m : (100 * (1 - (1.0m * red1sCount - 1.0m * reviewedRed1sCount) / red1sCount));
                    }

                    q4Percentages.Add(q4Percentage);

                    // statuses stores this value before the adjustments below. After that, any
                    // false area flag clears closeStatus, the deduction state may set or clear it,
                    // and an empty d101 sets it to true.
                    var closeStatus = calculation.AllReadyForClose() && calculation.AllCalcDetailsCompletedOrNAed();

                    statuses.Add(closeStatus);

                    foreach (var closeDDTStatus in closeDDTStatuses)
                    {
                        if (!closeDDTStatus)
                        {
                            closeStatus = false;
                            break;
                        }
                    }

                    // As at the block above, Any on the unfiltered projection is true whenever
                    // CalcDeduction1 is non-empty.
                    bool closeDeductionTemp = calculation.CalcDeduction1.Select(x => x.DataDictionaryTypeID != (int)DDTType.NoCloseRequired).Any();

                    if (closeDeductionStatus && closeDeductionTemp)
                    {
                        closeStatus = true;
                    }
                    else if (!closeDeductionStatus)
                    {
                        closeStatus = false;
                    }

                    // d101 is declared outside the loop, so once any earlier company has added to
                    // it, close101 stays true for every later company.
                    bool close101 = d101.Any();

                    if (!close101)
                    {
                        closeStatus = true;
                    }

                    wot.Update(50);

                    // Gathers the per-company data that becomes a row of the report; the list
                    // keeps the order of targetCompanies.
                    CompanyGroupDDTData companyGroupDDTData = await GetCompanyGroupDDTData(db, company, calculation, currentUserID);

                    companyGroupDDTDatas.Add(companyGroupDDTData);

                    wot.Update(80);

                    // Records the latest deduction's DDT submission date, or null when there are
                    // no deductions, so datesDDT gets exactly one entry per company.
                    if (calculation.CalcDeduction1.Count > 0)
                    {
                        datesDDT.Add(calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault().
                            DDTHeader.DDTSubmissionDate);
                    }
                    else
                    {
                        datesDDT.Add(null);
                    }

                    // One null per company is appended after any dates recorded above.
                    dates79.Add(null);
                    dates70.Add(null);
                }

                // A single generator serves the whole report.
                var dataTableGenerator = DataTableGenerator.GetLightiningFastDataTableGenerator(10000);

                // Skipped when no company is in range, leaving the four tables empty.
                if (printed)
                {
                    (headers, companies, rows, columns) = await dataTableGenerator.GetCompanyGroupDatas(
                        companyGroupDDTDatas, Mapper.Map<Data.Currency>(currency), ddtType, wot, true);
                }

                // Starts a new workbook and clears a large block of rows and columns on its first
                // sheet, so writing begins on empty cells.
                DevExpress.Spreadsheet.Workbook workbook = new DevExpress.Spreadsheet.Workbook();
                var currentWorksheet = workbook.Worksheets.FirstOrDefault(x => true);
                currentWorksheet.Rows.Remove(0, 200000);
                currentWorksheet.Columns.Remove(0, 10000);

                if (printed)
                {
                    wot.Update("Getting company list...", 0);

                    wot.Update("Creating complete data CSVs...", 0, companyGroupDDTDatas.Count);

                    // columnCount is 20 * 3 = 60, so includeColumn starts as 60 false entries.
                    var columnCount = 20 * 3;
                    var rowOffset = 0;
                    var columnStart = 0;
                    List<bool> includeColumn = Enumerable.Repeat(false, columnCount).ToList();

                    // Row 0 holds the companies table's column names from column 2 onward; columns
                    // 0 and 1 are left for the counts written next.
                    for (int j = 0; j < companies.Columns.Count; j++)
                    {
                        var columnName = companies.Columns[j].ColumnName;
                        DataTableGenerator.SetCellThin(currentWorksheet, rowOffset, j + columnStart + 2, columnName);
                    }

                    // Row 1 gets 1 in column 0 and the company row count in column 1; rowOffset
                    // then moves to 3, leaving row 2 blank. With 4 companies, row 1 reads 1 and 4,
                    // and data fills rows 3 to 6.
                    currentWorksheet.SetInt(rowOffset + 1, columnStart + 0, 1);
                    currentWorksheet.SetInt(rowOffset + 1, columnStart + 1, companies.Rows.Count);
                    rowOffset += 3;

                    wot.Update("Finished complete data CSVs...", 0);

                    // Writes one worksheet row per DataTable row, values from column 2 onward,
                    // advancing rowOffset by one each time.
                    for (int j = 0; j < companies.Rows.Count; j++)
                    {
                        wot.Update(1);

                        var row = companies.Rows[j];
                        for (int k = 0; k < companies.Columns.Count; k++)
                        {
                            currentWorksheet.SetInt(rowOffset, columnStart + k + 2, j + 1);
                            DataTableGenerator.SetCell(currentWorksheet, rowOffset, k + columnStart + 2, row[k]);
                        }
                        rowOffset++;

                        // headers needs a first row with at least as many columns as companies has
                        // rows; otherwise this indexing throws.
                        var upperBound = headers.Rows[0][j];
                        var lowerBound = j == 0 ? 3 : headers.Rows[0][j - 1];

                    }

                    rowOffset += 2;
                }

                var uploadUri = "";

                // Outside development mode, the target is a download URI from the RenveFenUpload
                // configuration for the Files area, valid five days from the local time now.
                if (!Defaults.DevelopmentMode)
                {
                    var l3Configuration = Extensions.GetL3Configuration("RenveFenUpload");
                    uploadUri = await l3Configuration.GenerateDownloadUri("Files",
                            "ggf_return_history_report.xlsx",
                        DateTime.Now.AddDays(5));
                }
                else
                {
                    // In development mode the file goes under the temporary directory's export
                    // folder; CreateDirectory does nothing if the folder exists. Every call uses
                    // the same file name.
                    var exportDirPath = Path.Combine(ApplicationSettings.Current.TemporaryFileDirPath, "export");
                    Directory.CreateDirectory(exportDirPath);
                    uploadUri = Path.Combine(exportDirPath, "ggf_return_history_report.xlsx");
                }

                wot.Update("Uploading report...", 0);

                // Saving happens only after all rows are written, so a failure earlier leaves
                // nothing at the target.
                workbook.SaveDocument(uploadUri);

                wot.Update("Completed load...", 0);

                // Content is empty because the report is delivered through Uri.
                return new GridResult()
                {
                    Content = "",
                    Uri = uploadUri,
                    IsFile = true
                };
            }
            catch (Exception e)
            {
                // The bare throw rethrows with the original stack trace, and the finally block
                // still disposes the progress task.
                throw;
            }
            finally
            {
                wot.Dispose();
            }
        }

        /// <summary>
        /// Same status checks and workbook layout as GetGroupReturnHistory, but companies are taken
        /// from every company with CoupaChargeOut set and PrintDate in the inclusive range, not
        /// only from the group. groupID is used only to find the currency.
        /// </summary>
        public static async Task<GridResult> GetGroupReturnHistoryGroupCoupaChargeOut(
            IRenveFenDbContext db,
            int groupID,
            int currentUserID,
            DateTime startDate,
            DateTime endDate,
            DDTType ddtType)
        {
            // Both lookups throw InvalidOperationException when nothing matches.
            var targetGroup = db.Group.First(x => x.GroupID == groupID);
            var currency = db.Currency.First(x => x.CurrencyID == targetGroup.CurrencyID);
            var companyGroupDDTDatas = new List<CompanyGroupDDTData>();

            var d101 = new List<bool>();
            var d29 = new List<bool>();
            var d28 = new List<bool>();
            var q4Percentages = new List<decimal>();
            var datesDDT = new List<DateTime?>();
            var dates79 = new List<DateTime?>();
            var dates70 = new List<DateTime?>();
            var performedRedactions = false;
            var performedDeductions = false;
            var calculationIDs = new Dictionary<int, bool>();
            var statuses = new List<bool>();
            var targetCalculations = new List<CalcHeader>();
            var targetDDTs = new List<DDTHeader>();
            var waitOperationUpdateChannel = new WaitOperationUpdateChannel(currentUserID);
            var wot = new MeasuredWaitOperationTask(waitOperationUpdateChannel);
            wot.Update("Getting calculation status...", 0, 4);
            bool printed = false;

            var headers = new DataTable();
            var companies = new DataTable();
            var rows = new DataTable();
            var columns = new DataTable();

            try
            {
                // Runs synchronously against the whole Company set, without a group filter.
                var targetCompanies = db.Company
                    .Where(x => x.CoupaChargeOut != null && x.PrintDate >= startDate && x.PrintDate <= endDate)
                    .ToList();

                printed = targetCompanies.Any();

                // With no company in range the stopwatch is not started and the tables come from
                // GetEmptyDataTables, so the saved workbook has no data rows.
                if (printed)
                {
                    wot.StartStopWatch();
                }
                else
                {
                    (headers, companies, rows, columns) = DataTableGenerator.GetEmptyDataTables();
                }

                foreach (var company in targetCompanies)
                {
                    wot.Update(100);

                    // set close status
                    var calculation = company.CalcHeader.LastOrDefault();

                    if (calculation == null)
                    {
                        // As in the group report, a company without a header stops the whole
                        // report before anything is saved.
                        throw new Exception("There is not calculation for this company........");
                    }

                    targetCalculations.Add(calculation);

                    // close deduction info
                    var closeDeductionStatus = true;

                    // Runs whenever CalcDeduction1 is non-empty, since the projection is not
                    // filtered.
                    if (calculation.CalcDeduction1.Select(x => x.DataDictionaryTypeID != (int)DDTType.NoCloseRequired).Any())
                    {
                        foreach (var calcDeduction in calculation.CalcDeduction1)
                        {
                            if (calcDeduction.DataDictionaryTypeID != (int)DDTType.NoCloseRequired)
                            {
                                if (!calcDeduction.DataDictionaryHeader.DataDictionaries.Any(x => x.DataDictionaryTemplateType.Any(y => y.TemplateType == (int)AttachmentType.Deduction)))
                                {
                                    performedDeductions = true;
                                }
                            }
                        }

                        // Latest deduction by LogDate; not null because the list is non-empty
                        // here.
                        var calcDeduction1 = calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault();

                        // No Q2Q3940 record: the deduction stays open and false goes into both d29
                        // and d28.
                        if (calcDeduction1.CalcQ2Q3940 == null)
                        {
                            closeDeductionStatus = false;
                            d29.Add(false);
                            d28.Add(false);
                        }
                        else
                        {

                            if (calcDeduction1.CalcQ2Q3940 != null)
                            {
                                // A missing redaction date adds false to d29. When it is present,
                                // a non-zero Q3940 with differing redaction and validation dates
                                // records the validation date in dates79.
                                if (calcDeduction1.CalcQ2Q3940.D77_DDTRedactionDate == null)
                                {
                                    closeDeductionStatus = false;
                                    d29.Add(false);
                                }
                                else
                                {
                                    d29.Add(true);
                                    if (calcDeduction1.CalcQ2Q3940.Q3940 != 0.00m)
                                    {
                                        if (calcDeduction1.CalcQ2Q3940.D77_DDTRedactionDate != calcDeduction1.CalcQ2Q3940.D78_DDTValidationDate)
                                        {

                                            dates79.Add(calcDeduction1.CalcQ2Q3940.D78_DDTValidationDate);
                                            if (calculation.CalcType != CalcType.FullPlusQ)
                                            {
                                                performedRedactions = true;
                                            }
                                        }
                                    }
                                }

                                // A missing D70 sign-off adds false to d28. When it is present and
                                // differs from D71 with a non-zero Q3940, the client date goes
                                // into dates70.
                                if (calcDeduction1.CalcQ2Q3940.D70_OryxDDTSignOffDate == null)
                                {
                                    closeDeductionStatus = false;
                                    d28.Add(false);
                                }
                                else
                                {
                                    d28.Add(true);
                                    if (calcDeduction1.CalcQ2Q3940.Q3940 != 0.00m)
                                    {
                                        if (calcDeduction1.CalcQ2Q3940.D70_OryxDDTSignOffDate != calcDeduction1.CalcQ2Q3940.D71_ClientDDTSignOffDate)
                                        {
                                            if (calculation.CalcType == CalcType.FullPlusQ)
                                            {
                                                performedDeductions = true;
                                            }

                                            dates70.Add(calcDeduction1.CalcQ2Q3940.D71_ClientDDTSignOffDate);
                                        }
                                    }
                                }
                            }

                            if ((calcDeduction1.CalcQ2Q3940 != null &&
                                calcDeduction1.CalcQ2Q3940.D77_DDTRedactionDate == null &&
                                calcDeduction1.CalcQ2Q3940.D70_OryxDDTSignOffDate == null))
                            {
                                closeDeductionStatus = false;
                            }
                        }
                    }

                    // One flag per checked area; exempt RED detail ids are reused by the deduction
                    // loop below.
                    var closeDDTStatuses = new List<bool>();
                    var ddtsNeedingNoRedaction = new HashSet<int>();

                    // close taxadj

                    if (calculation.CalcTaxAdjustments.Any())
                    {
                        // Only the first tax adjustment's D100 status is considered.
                        closeDDTStatuses.Add(calculation.CalcTaxAdjustments[0].D100_CalcStatusTypeID == (int)CalcStatusType.ClosedClear ||
                            calculation.CalcTaxAdjustments[0].D100_CalcStatusTypeID == (int)CalcStatusType.ClosedWithWarnings);
                    }

                    // q4
                    if (calculation.Q4.ActiveQ4 == true)
                    {
                        if (!calculation.Q4.Q4_Red1s_List.Any(x => x.NeedsValidation == true))
                        {
                            var status = calculation.AllRedsCompletedOrNAed();

                            wot.Update("Checking RED status...", 4);
                            closeDDTStatuses.Add(status);

                        }
                        else
                        {
                            // Stops at the first flagged Q4 item after recording the ids of the
                            // unflagged items before it.
                            foreach (var q4Red1 in calculation.Q4.Q4_Red1s_List)
                            {
                                if (q4Red1.NeedsValidation == true)
                                {
                                    if (calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedClear &&
                                    calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedWithWarnings)
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                    else
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                }
                                else
                                {
                                    ddtsNeedingNoRedaction.Add(q4Red1.DataDictionaryDetailID);
                                    d101.Add(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!calculation.Red1s.Any(x => x.NeedsValidation == true))
                        {
                            wot.Update("Checking 201 RED status...", 1);

                            closeDDTStatuses.Add(calculation.AllRedsCompletedOrNAed()
                            );

                        }
                        else
                        {
                            // Non-Q4 counterpart of the loop above, walking Red1s.
                            foreach (var red1 in calculation.Red1s)
                            {
                                if (red1.RedDataDictionary.NeedsValidation == true)
                                {
                                    if (calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedClear &&
                                    calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedWithWarnings)
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                    else
                                    {
                                        closeDDTStatuses.Add(false);
                                        break;
                                    }
                                }
                                else
                                {
                                    ddtsNeedingNoRedaction.Add(red1.DataDictionaryDetailID);
                                    d101.Add(false);
                                }
                            }
                        }
                    }

                    if (!calculation.CalcDeductions19.Any(x => x.NeedsValidation == true))
                    {
                        AdjustmentType adjustmentType = AdjustmentType.AllDeductions;

                        // An empty CalcDeduction1 makes FirstOrDefault return null, which
                        // leaves the check at AllDeductions.
                        if (calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault()
                            ?.DataDictionaryTypeID ==
                            (int)DDTType.NoCloseRequired)
                        {
                            // QOnly applies when the latest deduction is typed NoCloseRequired.
                            adjustmentType = AdjustmentType.QOnly;
                        }
                        else if (calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault()?.CalcQ2Q3940 == null
                        )
                        {

                            adjustmentType = AdjustmentType.AllDeductions;
                        }

                        // AllDeductionsFinished is awaited only when AllRedsCompletedOrNAed is
                        // true.
                        var status = calculation.AllRedsCompletedOrNAed()
                            && await TaxCalculationEngine.AllDeductionsFinished(db, calculation, adjustmentType);

                        wot.Update("Checking RED/deduction status...", 2);
                        closeDDTStatuses.Add(status);
                    }
                    else
                    {
                        // Deductions already exempted through a RED detail id don't stop the loop;
                        // the first flagged, non-exempt one does.
                        foreach (var calcDeduction in calculation.CalcDeductions19)
                        {
                            if (calcDeduction.NeedsValidation == true && !ddtsNeedingNoRedaction.Contains(calcDeduction.DataDictionaryDetailID))
                            {
                                if (calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedClear &&
                                    calculation.CalcStatusTypeID != (int)CalcStatusType.ClosedWithWarnings)
                                {
                                    closeDDTStatuses.Add(false);
                                    break;
                                }
                                else
                                {
                                    closeDDTStatuses.Add(false);
                                    break;
                                }
                            }
                            else
                            {
                                d101.Add(false);
                            }
                        }
                    }

                    if (calculation.CalcType == CalcType.Full || calculation.CalcType == CalcType.FullPlusQ)
                    {
                        if (calculation.CalcPPEAllowances.Any())
                        {
                            // Single requires at most one PPE allowance; a calculation with none
                            // gets a false PPE flag.
                            closeDDTStatuses.Add(calculation.CalcPPEAllowances.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedClear ||
                                calculation.CalcPPEAllowances.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedWithWarnings);
                        }
                        else
                        {
                            closeDDTStatuses.Add(false);
                        }

                        if (calculation.NCANs.Any() &&
                            calculation.NCANs.Single().ContainsSignificantNCANData())
                        {
                            // Counted only when the NCAN holds significant data.
                            closeDDTStatuses.Add(calculation.NCANs.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedClear ||
                                calculation.NCANs.Single().CalcStatusTypeId == (int)CalcStatusType.ClosedWithWarnings);
                        }
                    }

                    // goldmining
                    if (calculation.CalcCTC00 != null)
                    {
                        // Gold-mining closure comes from the status of the header linked through
                        // the CIC rate.
                        var calcStatusTypeId =
                            calculation.CalcCTC00.CICRate.CalculationHeader.CalcStatusTypeID;
                        if (calcStatusTypeId == (int)CalcStatusType.ClosedClear ||
                            calcStatusTypeId == (int)CalcStatusType.ClosedWithWarnings)
                        {
                            closeDDTStatuses.Add(true);
                        }
                        else
                        {
                            closeDDTStatuses.Add(false);
                        }
                    }

                    wot.Update("Finished RED/deduction/PPE/CTC check....", 3, 100);

                    // For example, 4 items with 1 flagged gives 100 * (1 - (4 - 1) / 4) = 25. A
                    // count of zero leaves the share at 0.
                    var q4Percentage = 0m;

                    if (calculation.Q4.ActiveQ4)
                    {
                        var q4Red1sCount = calculation.Q4.Q4_Red1s_List.Count();
                        var q4ReviewedRed1sCount = calculation.Q4.Q4_Red1s_List.Count(x => x.NeedsValidation == true);

                        q4Percentage = q4Red1sCount == 0 ? 0m : (100 * (1 - (1.0m * q4Red1sCount - 1.0m * q4ReviewedRed1sCount) / q4Red1sCount));
                    }
                    else
                    {
                        var red1sCount = calculation.Red1s_List.Count();
                        var reviewedRed1sCount = calculation.Red1s_List.Count(x => x.NeedsValidation == true);

                        // With 10 items and 3 flagged the share is 100 * (1 - 7 / 10) = 30.
                        q4Percentage = red1sCount == 0 ? 0m : (100 * (1 - (1.0m * red1sCount - 1.0m * reviewedRed1sCount) / red1sCount));
                    }

                    q4Percentages.Add(q4Percentage);

                    // Recorded in statuses before the area flags, deduction state and d101 adjust
                    // closeStatus below.
                    var closeStatus = calculation.AllReadyForClose() && calculation.AllCalcDetailsCompletedOrNAed();

                    statuses.Add(closeStatus);

                    foreach (var closeDDTStatus in closeDDTStatuses)
                    {
                        if (!closeDDTStatus)
                        {
                            closeStatus = false;
                            break;
                        }
                    }

                    bool closeDeductionTemp = calculation.CalcDeduction1.Select(x => x.DataDictionaryTypeID != (int)DDTType.NoCloseRequired).Any();

                    if (closeDeductionStatus && closeDeductionTemp)
                    {
                        closeStatus = true;
                    }
                    else if (!closeDeductionStatus)
                    {
                        closeStatus = false;
                    }

                    // d101 keeps entries from earlier companies, so it stays non-empty once any
                    // company has added to it.
                    bool close101 = d101.Any();

                    if (!close101)
                    {
                        closeStatus = true;
                    }

                    wot.Update(50);

                    // Results are appended in the order companies came back from the query.
                    CompanyGroupDDTData companyGroupDDTData = await GetCompanyGroupDDTData(db, company, calculation, currentUserID);

                    companyGroupDDTDatas.Add(companyGroupDDTData);

                    wot.Update(80);

                    // Keeps datesDDT at one entry per company, null when there are no deductions.
                    if (calculation.CalcDeduction1.Count > 0)
                    {
                        datesDDT.Add(calculation.CalcDeduction1.OrderByDescending(x => x.LogDate).FirstOrDefault().
                            DDTHeader.DDTSubmissionDate);
                    }
                    else
                    {
                        datesDDT.Add(null);
                    }

                    dates79.Add(null);
                    dates70.Add(null);
                }

                // Tables are generated only when at least one company was selected; otherwise the
                // empty tables set above remain.
                var dataTableGenerator = DataTableGenerator.GetLightiningFastDataTableGenerator(10000);

                if (printed)
                {
                    (headers, companies, rows, columns) = await dataTableGenerator.GetCompanyGroupDatas(
                        companyGroupDDTDatas, Mapper.Map<Data.Currency>(currency), ddtType, wot, true);
                }

                // Fresh workbook; the leading block of the first sheet is cleared before any
                // writing.
                DevExpress.Spreadsheet.Workbook workbook = new DevExpress.Spreadsheet.Workbook();
                var currentWorksheet = workbook.Worksheets.FirstOrDefault(x => true);
                currentWorksheet.Rows.Remove(0, 200000);
                currentWorksheet.Columns.Remove(0, 10000);

                if (printed)
                {
                    wot.Update("Getting company list...", 0);

                    wot.Update("Creating complete data CSVs...", 0, companyGroupDDTDatas.Count);

                    var columnCount = 20 * 3;
                    var rowOffset = 0;
                    var columnStart = 0;
                    List<bool> includeColumn = Enumerable.Repeat(false, columnCount).ToList();

                    // Column names go in row 0 starting at column 2.
                    for (int j = 0; j < companies.Columns.Count; j++)
                    {
                        var columnName = companies.Columns[j].ColumnName;
                        DataTableGenerator.SetCellThin(currentWorksheet, rowOffset, j + columnStart + 2, columnName);
                    }

                    // Row 1 holds 1 and the company row count; data starts at row 3.
                    currentWorksheet.SetInt(rowOffset + 1, columnStart + 0, 1);
                    currentWorksheet.SetInt(rowOffset + 1, columnStart + 1, companies.Rows.Count);
                    rowOffset += 3;

                    wot.Update("Finished complete data CSVs...", 0);

                    // One sheet row per company row, starting at column 2.
                    for (int j = 0; j < companies.Rows.Count; j++)
                    {
                        wot.Update(1);

                        var row = companies.Rows[j];
                        for (int k = 0; k < companies.Columns.Count; k++)
                        {
                            currentWorksheet.SetInt(rowOffset, columnStart + k + 2, j + 1);
                            DataTableGenerator.SetCell(currentWorksheet, rowOffset, k + columnStart + 2, row[k]);
                        }
                        rowOffset++;

                        // Requires headers to have a first row with at least as many columns as
                        // companies has rows.
                        var upperBound = headers.Rows[0][j];
                        var lowerBound = j == 0 ? 3 : headers.Rows[0][j - 1];

                    }

                    rowOffset += 2;
                }

                var uploadUri = "";

                // Remote download URI valid for five days outside development mode; a fixed file
                // under the temporary export folder otherwise.
                if (!Defaults.DevelopmentMode)
                {
                    var l3Configuration = Extensions.GetL3Configuration("RenveFenUpload");
                    uploadUri = await l3Configuration.GenerateDownloadUri("Files",
                            "ggf_return_history_report.xlsx",
                        DateTime.Now.AddDays(5));
                }
                else
                {
                    var exportDirPath = Path.Combine(ApplicationSettings.Current.TemporaryFileDirPath, "export");
                    Directory.CreateDirectory(exportDirPath);
                    uploadUri = Path.Combine(exportDirPath, "ggf_return_history_report.xlsx");
                }

                wot.Update("Uploading report...", 0);

                // The workbook is saved only after every row is written.
                workbook.SaveDocument(uploadUri);

                wot.Update("Completed load...", 0);

                // The file is reached through Uri; Content stays empty.
                return new GridResult()
                {
                    Content = "",
                    Uri = uploadUri,
                    IsFile = true
                };
            }
            catch (Exception e)
            {
                // Rethrows unchanged after the finally block disposes the progress task.
                throw;
            }
            finally
            {
                wot.Dispose();
            }
        }
    }
}
