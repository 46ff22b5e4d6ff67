using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using RenveFen.Data.DTO;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using System.Data.Entity;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        public static async Task<Dictionary<int, string>> GetAllWorkbooksForCompanyWithDatasheets(IRenveFenDbContext db, int CompanyID)
        {
            const string VALUE_SEPARATOR = ";";
            Dictionary<int, string> workbookList;

            workbookList = new Dictionary<int, string>();

            foreach (var workbookDetails in WorkbookCacheHelper.GetWorkbookIdsByCompanyId(db, CompanyID))
            {
                // Only workbooks that have at least one integration definition are listed.
                var hasData = await db.IntegrationDefinition.AnyAsync(x => x.WorkBookID == workbookDetails.Item1);
                if (hasData)
                {
                    String periodOrYear = "";

                    // The meaning of Item2 depends on the calculation type in Item3: a
                    // TaxPeriodID, a TRYearID or a ProvHeaderID. A row that is not found gives
                    // null, and reading Description then throws.
                    if (workbookDetails.Item3 == CALCULATION_TYPE_ACCRUAL)
                    {
                        var accrualPeriods = await db.TaxPeriod.FirstOrDefaultAsync(x => x.TaxPeriodID == workbookDetails.Item2);
                        periodOrYear = accrualPeriods.Description;
                    }

                    if (workbookDetails.Item3 == CALCULATION_TYPE_TAXRETURN)
                    {
                        var returnYears = await db.TRYear.FirstOrDefaultAsync(x => x.TRYearID == workbookDetails.Item2);
                        periodOrYear = returnYears.Description;
                    }

                    if (workbookDetails.Item3 == CALCULATION_TYPE_PROVISIONAL)
                    {
                        var calcinfoHeader = await db.ProvHeader.FirstOrDefaultAsync(x => x.ProvHeaderID == workbookDetails.Item2);
                        var calcinfoPeriods = await db.ProvTaxPeriod.FirstOrDefaultAsync(x => x.ProvTaxPeriodID == calcinfoHeader.ProvTaxPeriodID);
                        // For example, a label such as "2024 Q1" puts the start year before the
                        // description.
                        periodOrYear = calcinfoPeriods.StartDate.Year + " " + calcinfoPeriods.Description;
                    }

                    // Values are "<type name>;<period>". The period part stays empty for any other
                    // calculation type. A workbook ID that appears twice throws on Add.
                    workbookList.Add(workbookDetails.Item1, GetCalculationTypeNameFromCode(workbookDetails.Item3) + VALUE_SEPARATOR + periodOrYear);
                }
            }

            return workbookList;
        }

        public static async Task<String[]> GetAttachment(IRenveFenDbContext db, long worksheetAttachmentId)
        {
            var attachment = await DatabaseSelector.SelectWorksheetAttachment(db, worksheetAttachmentId);
            return (FileUtils.SplitFile(attachment.Attachment));
        }

        public static async Task<String[]> GetAttachment_New(IRenveFenDbContext db, String ID)
        {
            var workbookAttachment = await db.WorkbookAttachments.FirstOrDefaultAsync(x => x.ID == ID);
            if (workbookAttachment != null)
            {
                return (FileUtils.SplitFile(workbookAttachment.FileData));
            }
            else
            {
                // A missing attachment gives null, not an empty array.
                return null;
            }
        }

#if NOT_YET_COMPILING // GetSourceItemValue, DoExport, BuildZipName: another program (GLRItem.TaxCategoryID/TaxTypeID, db.RateCategories/CompanyTaxPeriod, TAXTYPES, MapSqlBuilder, EntityLogicFactory, dashboard constants, MeasuredWaitOperationTask.ReportProgress exist nowhere); no callers
        public static async Task<string> GetSourceItemValue(IRenveFenDbContext db, int ItemID, string SourceItemTable, string ItemFieldName)
        {
            string backupRetVal = "";

            if (SourceItemTable == "TaxCat")
            {
                var gLRItem = await db.GLRItem.FindAsync(ItemID);
                if (gLRItem != null)
                {
                    int categoryID = gLRItem.TaxCategoryID;

                    var rateDetails = db.RateCategories.Where(x => x.TaxCategoryID == categoryID)
                                                       .Select(x => new { x.TypeOfRevTaxID, x.RateCategoryID })
                                                       .FirstOrDefault();

                    if (ItemFieldName == "TaxCategoryCod")
                    {
                        // These branches need a rate category for the item's tax category, or
                        // rateDetails is null and throws.
                        switch (rateDetails.TypeOfRevTaxID)
                        {
                            case (int)TAXTYPES.CORPTAX: return CORPTAX_MNEMONIC;

                            case (int)TAXTYPES.VAT: return VAT_MNEMONIC;

                            case (int)TAXTYPES.EXCISE:
                                return EXCISE_MNEMONIC;

                            default: return "";
                        }
                    }

                    if (ItemFieldName == "ItemDescription")
                    {
                        switch (rateDetails.TypeOfRevTaxID)
                        {
                            case (int)TAXTYPES.CORPTAX: return CORPTAX_DESCRIPTION;

                            case (int)TAXTYPES.VAT: return VAT_DESCRIPTION;

                            case (int)TAXTYPES.EXCISE: return EXCISE_DESCRIPTION;

                            default: return "";
                        }
                    }

                    // For any other field name, the rate category ID is returned as text.
                    return rateDetails.RateCategoryID.ToString();
                }
            }

            if (SourceItemTable == "TaxTypeID")
            {
                var gLRItem = await db.GLRItem.FindAsync(ItemID);
                // Unlike the TaxCat branch, this one has no null check, so an unknown ItemID
                // throws.
                return TaxTypes.getTaxTypeMnemonic(gLRItem.TaxTypeID);
            }

            string sqlPattern = MapSqlBuilder.getTextPatternForItem(SourceItemTable, ItemFieldName);

            if (sqlPattern != null)
            {
                // The item ID is put into the pattern's {0} placeholder.
                string sqlQuery = String.Format(sqlPattern, ItemID);
                var sqlResult = await db.Database.SqlQuery<string>(sqlQuery).FirstOrDefaultAsync();

                if (sqlResult == null)
                {
                    // A query that returns no row or a null gives an empty string.
                    return backupRetVal;
                }
                else
                {
                    return sqlResult;
                }
            }

            return backupRetVal;
        }

        public static async Task<ExportedWorkbookData> DoExport(List<CommentStoreItems> newCommentsForPeriod, IWorkbook workbook, IRenveFenDbContext db, List<GridResult> calculations, DateTime indexDate, Dictionary<int, string> usersList)
        {
            WaitOperationUpdateChannel channel = null;
            var measuredWaitOperationTask = new MeasuredWaitOperationTask(channel, isSpeedMonitored: true);

            List<ExportProtectionIssue> issues = new List<ExportProtectionIssue>();

            var existingWorksheets = workbook.Worksheets.ToList();
            existingWorksheets.ForEach(x => x.Visible = true);

            var protectedWorksheets = workbook.Worksheets
                                            .Where(x => x.ProtectedRanges.Any(y => y.Name.StartsWith(UNSHEET_PROTECTED_RANGE_NAME) && y.IsProtected) && x.Visible)
                                            .ToList();

            foreach (var worksheet in protectedWorksheets)
            {
                measuredWaitOperationTask.ReportProgress($"Metadata setup");

                worksheet.Unprotect(DASHBOARD_DEFAULT_PASSWORD);

                // Protected ranges are visited from the highest numeric suffix down, so a name of
                // "<prefix>12" is handled before "<prefix>3". Only ranges that pass the prefix
                // filter are parsed, so each of those needs a numeric suffix after the prefix.
                var unprotectedRanges = worksheet.ProtectedRanges
                .Where(x => x.Name.StartsWith(UNSHEET_PROTECTED_RANGE_NAME) && x.IsProtected)
                .OrderByDescending(range => Int32.Parse(range.Name.Substring(UNSHEET_PROTECTED_RANGE_NAME.Length)));

                var worksheetID = Int32.Parse(worksheet.Name);
                var taxPeriodTitle = await db.CompanyTaxPeriod.Include(x => x.TaxPeriod)
                                                        .SelectMany(x => x.Worksheets)
                                                        .Where(x => x.CompanyWorksheetID == worksheetID)
                                                        .Select(x => x.Description)
                                                        .FirstOrDefaultAsync();

                worksheet.Cells[DASHBOARD_TITLE_CELL_REF].Text = DASHBOARD_TITLE_PREFIX + taxPeriodTitle + DASHBOARD_TITLE_SUFFIX;

                foreach (var unprotectedRange in unprotectedRanges.ToList())
                {
                    // The range-name suffix is the ProvHeaderID used to match this range to its
                    // entry in calculations.
                    var cellId = Int32.Parse(unprotectedRange.Name.Substring(17));

                    var missingGLRACodes = new List<string>();

                    var checkCalculation = calculations.Where(x => x.ProvHeaderID == cellId).FirstOrDefault();

                    bool processedSuccessfully;

                    unprotectedRange.UnProtect();

                    var entityLogicFactory = new EntityLogicFactory();
                    var tempDTO = await entityLogicFactory.SelectDataTransportRangeForExport(worksheet.Range[unprotectedRange.Name], db, indexDate, RevenueTypes.TaxTypesForExport);

                    if (checkCalculation != null)
                    {
                        var gridResultForCurrentRange = calculations.Where(x => x.ProvHeaderID == cellId).FirstOrDefault();

                        var shownPeriodDescription = db.CompanyTaxPeriod.Include(x => x.TaxPeriod)
                            .SelectMany(x => x.ProvHeader)
                            .Where(x => x.ProvHeaderID == cellId)
                            .Select(x => x.ProvTaxPeriodDescription)
                            .FirstOrDefault();

                        if (gridResultForCurrentRange != null) { measuredWaitOperationTask.ReportProgress($"Exporting: {shownPeriodDescription}"); }

                        if (checkCalculation.IsDirty)
                        {
                            // A dirty calculation is taken out of the list before it is evaluated
                            // again. It is put back only if the new evaluation has a data range,
                            // so a failed period is no longer among the calculations passed to the
                            // report.
                            calculations.Remove(checkCalculation);

                            var reEvaluatedCalculation = await GridLogic.getGrid(Int32.Parse(worksheet.Name), cellId, indexDate, db, usersList, false, null, null, true);

                            if (reEvaluatedCalculation.DataTransportRange != null)
                            {
                                // The new result takes the header ID of the range it replaces, so
                                // later lookups by ProvHeaderID still find it.
                                reEvaluatedCalculation.ProvHeaderID = gridResultForCurrentRange.ProvHeaderID;
                                calculations.Add(reEvaluatedCalculation);
                                processedSuccessfully = true;
                            }
                            else
                            {
                                var missingSources = await GridLogic.GetRedableEvaluationErrors(db, reEvaluatedCalculation.MissingExternalSourceItems);
                                issues.Add(new ExportProtectionIssue()
                                {
                                    Description = shownPeriodDescription,
                                    MissingSources = missingSources,
                                    MissingIntegrations = reEvaluatedCalculation.MissingIntegrations
                                });
                                measuredWaitOperationTask.ReportProgress($"Exporting: {shownPeriodDescription}", null, reEvaluatedCalculation.MissingIntegrations);
                                processedSuccessfully = false;
                            }
                        }

                        else
                        {
                            // This grid is exposed for as long as processResult runs and is
                            // cleared right after, so later ranges never evaluate against it.
                            CaldarelExcelFunctionProvider.currentGrid = gridResultForCurrentRange;

                            if (gridResultForCurrentRange.DataTransportRange != null)
                            {
                                processedSuccessfully = ExcelEvaluationCellTools.processResult(tempDTO, gridResultForCurrentRange.DataTransportRange, null, null);
                            }
                            else
                            {
                                processedSuccessfully = false;
                            }
                            //Discard cached caclulations
                            CaldarelExcelFunctionProvider.currentGrid = null;
                        }
                    }
                    else
                    {
                        processedSuccessfully = false;
                    }

                    if (!processedSuccessfully)
                    {
                        // A range that failed is blanked out so the export does not carry stale
                        // values. This is skipped when the wait operation has recorded a
                        // DailyQuotaReachedException.
                        if (!Equals(measuredWaitOperationTask.ExceptionWith?.GetType(), typeof(DailyQuotaReachedException)))
                        {
                            // The blank transport range takes its size from the evaluated matrix,
                            // given as rows by columns of its first row. This needs at least one
                            // row in CellDTOMatrix.
                            var emptyDTO = new DataTransportRange(tempDTO.WorksheetID, FIRST_ROW, FIRST_COL, tempDTO.CellDTOMatrix.Length, tempDTO.CellDTOMatrix[0].Length);

                            var clearRange = worksheet.Range[unprotectedRange.Name];

                            RenveFen.Utilities.Utils.FillRangeWith(emptyDTO, clearRange);
                        }
                    }
                }
            }

            if (newCommentsForPeriod != null)
            {
                //chunk new comment creation if quantity is too high
                int chunkSize = 100;
                // Comments are committed in chunks of 100. For example, 250 comments give
                // ceil(2.5) = 3 loops, taking 100, 100 and then 50. A count of zero runs no loop.
                int loopIterations = (int)Math.Ceiling(((decimal)((decimal)newCommentsForPeriod.Count / (decimal)chunkSize)));

                for (int i = 0; i < loopIterations; i++)
                {
                    var skipAmount = (i * chunkSize);
                    var addNumber = skipAmount + chunkSize;
                    // The last chunk takes only the remainder, so GetRange never reads past the
                    // end of the list.
                    int takeAmount = (int)(addNumber < newCommentsForPeriod.Count ? chunkSize : newCommentsForPeriod.Count - skipAmount);

                    var chunk = newCommentsForPeriod.GetRange(skipAmount, takeAmount);

                    measuredWaitOperationTask.ReportProgress($"Metadata commits {i}/{loopIterations}");

                    CommentStoreLogic.CreateCommentStoreItems(db, chunk, true);
                }

            }

            //Done in the IWorkbookProvider before, doing it again as a sanity check
            existingWorksheets = workbook.Worksheets.ToList();
            existingWorksheets.ForEach(x => x.Visible = true);

            // Every sheet was made visible just above, so this selects all sheet names. Each one
            // must parse as an integer CompanyWorksheetID.
            var visibleWorksheetIDs = workbook.Worksheets.Where(x => x.Visible == true).Select(x => Int32.Parse(x.Name));

            // The IDs come from the workbook's sheet names and are made distinct, so a period
            // that owns several sheets is exported once. TotalPeriodCount counts distinct periods.
            var taxpeiodIDs = db.CompanyWorksheets.Where(x => (visibleWorksheetIDs.Contains(x.CompanyWorksheetID))).Select(x => x.CompanyTaxPeriodID).Distinct().ToList();

            // The active tab index is read before any sheets are added, so the report and the zip
            // name refer to the tab the user had open.
            var tabOrigIndex = workbook.ActiveWorksheet.Index;

            var backupWorkbook = DevExpressWorkbookFactory.CreateWorkbook();
            
           
            string errorMessage = "";

            // The zip name is built before the export runs, so it exists even when the export
            // fails.
            var zipName = BuildZipName(tabOrigIndex, db, indexDate, usersList, calculations);
            int zipSizeForReport = 0;

            try
            {
                measuredWaitOperationTask.Run(() =>
                {
                    //We need to add worksheets in a specific order when exporting a certain type of document
                    var takenSheetNames = new List<String>();

                    var outputReportFactory = new OutputReportFactory();
                    var outputReportService = outputReportFactory.CreateOutputReportService();
                    var outputReportProvider = outputReportFactory.CreateOutputReportProvider();
                    
                    var taxPeriodNames = new List<string>();
                    // Periods are put in dashboard sort order, but the export loop below follows
                    // the order of taxpeiodIDs. The sort only serves lookups by ID.
                    var orderedCompanyTaxPeriods = db.CompanyTaxPeriod.Cast<RenveFen.Framework.ReportingServices.Model.ICompanyTaxPeriod>().OrderBy(x => x.ReportingInfo.DashboardSheetsSortOrderNumber).ToList();

                    // Zero and negative period IDs are skipped. First throws if a period ID is
                    // missing from CompanyTaxPeriod.
                    foreach (var companyTaxperiodID in taxpeiodIDs.Where(x => x > 0))
                    {
                        var companyTaxperiod = orderedCompanyTaxPeriods.First(x => x.CompanyTaxPeriodID == companyTaxperiodID);
                        var sheetsToDuplicate = new Dictionary<Worksheet, String>();

                        // Only worksheets whose names parse as integers can be matched to the
                        // period's worksheets below.
                        var existingWorksheetIDs = existingWorksheets.Select(x => Int32.Parse(x.Name));

                        foreach (var workSheet in companyTaxperiod.Worksheets.Where(x => existingWorksheetIDs.Contains(x.CompanyWorksheetID)))
                        {
                            var existingWorksheet = existingWorksheets.Where(x => x.Name == workSheet.CompanyWorksheetID.ToString()).First();
                            //Check if sheet has exports
                            if (checkSheetHasExport(existingWorksheet))
                            {
                                sheetsToDuplicate.Add(existingWorksheet, workSheet.Description);
                                measuredWaitOperationTask.ReportProgress($"Setup for {workSheet.Description}");
                                // A hidden clone of every sheet with exports goes into the backup
                                // workbook, which is saved and passed to the report service
                                // further down.
                                backupWorkbook.Worksheets.Add(workbook.Worksheets[workbook.Worksheets.IndexOfSheet(existingWorksheet)].Clone()).Visible = false;
                                measuredWaitOperationTask.ReportProgress($"Copy done for {workSheet.Description}");
                            }
                        }
                        // The period's first worksheet is hidden while copies are made and its
                        // visibility is restored afterwards. It must exist in the workbook, or the
                        // next line throws on null.
                        var firstWorksheet = existingWorksheets.FirstOrDefault(x => x.Name == companyTaxperiod.Worksheets.First().CompanyWorksheetID.ToString());

                        var firstSheetIsVisible = firstWorksheet.Visible;

                        firstWorksheet.Visible = false;

                        var firstSheetIndex = existingWorksheets.IndexOf(firstWorksheet);

                        ////Formula evaluation for Summary Sheet

                        var firstSheetHasSummaryCell = checkSheetHasSummarycell(firstWorksheet);

                        if (firstSheetHasSummaryCell)
                        {
                            // The period name is turned into a quoted text formula, so the copied
                            // sheet keeps the value as literal text.
                            firstWorksheet.Cells[PERIOD_NAME_CELL_REF].Formula = ("\'" + firstWorksheet.Cells[PERIOD_NAME_CELL_REF].Text + "\'");
                        }

                        var newTaxPeriodTitle = companyTaxperiod.Description;

                        measuredWaitOperationTask.ReportProgress($"Title setup to \"{newTaxPeriodTitle}\"");

                        var shouldAddNumberInTitle = false;

                        foreach (var worksheet in sheetsToDuplicate.Keys)
                        {
                            //Remove any invalid character from the pattern.
                            var refinedSheetName = sheetsToDuplicate[worksheet];

                            refinedSheetName = refinedSheetName.SanitizeFileName();

                            // Names are cut to 24 characters, which leaves room within the
                            // 31-character limit on sheet names for a suffix such as " (12)".
                            if (refinedSheetName.Length > 24)
                            {
                                refinedSheetName = refinedSheetName.Substring(0, 24);
                            }

                         
                            // shouldAddNumberInTitle is always false here, so this branch never
                            // adds a count.
                            refinedSheetName = shouldAddNumberInTitle 
                                ? string.Concat(refinedSheetName, " (", taxPeriodNames.Count(), ")") 
                                : refinedSheetName;

                            // When a name is taken, the lowest free " (n)" suffix is found,
                            // starting at 2. The base name is then shortened if base plus suffix
                            // would pass 31 characters.
                            if (takenSheetNames.Contains(refinedSheetName))
                            {
                                refinedSheetName += " (";
                                int sheetNameExtraChars = 4;

                                var alreadyTakenNameCounter = 2;

                                while (takenSheetNames.Contains(refinedSheetName + alreadyTakenNameCounter + ")"))
                                {
                                    // The suffix needs one more character once the counter reaches
                                    // two digits. This is checked only while the counter is
                                    // between 10 and 19.
                                    if ((alreadyTakenNameCounter / 10) == 1) sheetNameExtraChars++;

                                    alreadyTakenNameCounter++;
                                }

                                // For example, with a base of "ABC (", a free counter of 2 and 4
                                // extra characters, the base is cut only if it is longer than 27
                                // characters. It is then cut to 26, which leaves space for "2)".
                                if (refinedSheetName.Length > (31 - sheetNameExtraChars))
                                {
                                    refinedSheetName = refinedSheetName.Substring(0, (30 - sheetNameExtraChars));
                                }

                                refinedSheetName += alreadyTakenNameCounter + ")";
                            }

                            takenSheetNames.Add(refinedSheetName);

                            //Copy the source sheet and paste it in a new sheet.
                            //Ensure that the new sheet names are unique 
                            measuredWaitOperationTask.ReportProgress($"Export process: {worksheet.Name}");

                            var pastWorksheet = workbook.Worksheets.Add(refinedSheetName);
                            // A failed copy or cleanup is logged and the loop goes on to the next
                            // sheet, so one bad sheet does not stop the export. The new sheet
                            // added above stays in the workbook.
                            try
                            {
                                measuredWaitOperationTask.ReportProgress($"Export: {worksheet.Name}");
                                pastWorksheet.CopyFrom(worksheet);

                                //Hide all comments in the past sheets
                                pastWorksheet.ShowAllComments = false;
                                //Hide all gridlines in the past sheets
                                pastWorksheet.ActiveView.ShowGridlines = false;
                                //Clear hidden information
                                pastWorksheet.PrepareObjectModelForExport();
                            }
                            catch (Exception e)
                            {
                                logger.Error("Fail to clear hidden data on: " + worksheet.Name, e);
                            }
                        }

                        measuredWaitOperationTask.ReportProgress($"Calc info setup");

                        // This reads by the index the first sheet had in the snapshot list taken
                        // before any sheets were added.
                        var pastFirstWorksheet = workbook.Worksheets[firstSheetIndex];

                        if (firstSheetHasSummaryCell)
                        {
                            firstWorksheet.Cells[PERIOD_NAME_CELL_REF].ClearValue();
                            // The period name cell of the sheet at that index is pointed at the
                            // ARCHIVO sheet's period name cell.
                            pastFirstWorksheet.Cells[PERIOD_NAME_CELL_REF].Formula = $"'ARCHIVO'!{PERIOD_NAME_CELL_REF}";
                        }

                        firstWorksheet.Visible = firstSheetIsVisible;
                    }

                    var backupWorkbookWorksheetCount = backupWorkbook.Worksheets.Count;

                    measuredWaitOperationTask.ReportProgress($"Setup {backupWorkbookWorksheetCount} sheets");

                    var exportFileName = String.Format(DASHBOARD_TITLE_PATTERN, DateTime.Now.ToString(DASHBOARD_DATE_PATTERN), exportChecksHelper.getWorkbookType(calculations.FirstOrDefault()));

                    byte[] resultStorableFile;

                    measuredWaitOperationTask.ReportWaitOperationProgress(1,"Encoding...");

                    // The main workbook is saved with macros. The backup is then saved into the
                    // same byte array variable, but it is the backupWorkbook object itself that is
                    // passed to Export.
                    resultStorableFile = workbook.SaveDocument(DocumentFormat.OpenXmlWithMacros);
                    backupWorkbook.SaveDocument(resultStorableFile, DocumentFormat.Xlsx);

                    // When calculations is empty, no workbook is matched and the name stays empty.
                    // This can happen if every dirty recalculation failed and removed its entry.
                    var workbookID = calculations.FirstOrDefault()?.WorkbookID;
                    var workbookName = db.Workbooks.FirstOrDefault(x => x.WorkbookID == workbookID)?.Workbook_Name;

                    var zipResult = outputReportService.Export(
                        reportFile: resultStorableFile
                        , fileName: exportFileName
                        , reportFormat: OpenXmlFormats.Macro
                        , reportName: RenveFen.Framework.Reporting.ReportNames.DashboardReports
                        , dataOptions: null
                        , calcIndex: false
                        , calculations: calculations
                        , tabOrigIndex: tabOrigIndex
                        , indexDate: indexDate
                        , reportAuthor: db.Owners.FirstOrDefault().Name
                        , usersListAV: usersList
                        , db: db
                        , companyName: db.Owners.FirstOrDefault().Coname
                        , workbookName: workbookName??""
                        , backupWorkbook: backupWorkbook);

                    // Sheets are disposed from the last to the first, so the indexes still to be
                    // visited are not changed.
                    for (int i = (backupWorkbookWorksheetCount - 1); i > -1; i--)
                    {
                        measuredWaitOperationTask.ReportWaitOperationProgress(((double)(backupWorkbookWorksheetCount - i) / (double)backupWorkbookWorksheetCount), $"Deletng {backupWorkbook.Worksheets[i].Name}");
                        backupWorkbook.Worksheets[i].Dispose();
                    }

                    measuredWaitOperationTask.ReportWaitOperationProgress(1,"Encoding done!");

                    // A null export result sets errorMessage, which makes the method return null.
                    if (zipResult != null)
                    {
                        var zippedWorkbookStorage = Utils.EasyZipExport(zipName, zipResult);
                        zipSizeForReport = zippedWorkbookStorage.Length;
                    }
                    else
                    {
                        errorMessage = "Error creating exported workbook!";
                    }
                });
            }
            catch (Exception e)
            {
                //report/Log the error
                logger.Error(errorMessage, e);
            }

            // A non-empty errorMessage means null is returned. An exception thrown while
            // errorMessage is still empty is logged only, and a result is still returned.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return null;
            }

            var dtoResult = new ExportedWorkbookData {
                ExportFileName = zipName,
                ProtectionIssues = issues,
                TotalSize_MB = zipSizeForReport / 1048576.00,
                TotalDurationSeconds = measuredWaitOperationTask.Timer.TotalSeconds,
                TotalPeriodCount = taxpeiodIDs.Count,
                SuccessfulPeriodCount = taxpeiodIDs.Count - (issues?.Count ?? 0)
            };

            return dtoResult;
        }

        private static string BuildZipName(int tabOrigIndex, IRenveFenDbContext db, DateTime indexDate, Dictionary<int, string> usersListAV, List<GridResult> calculations)
        {
            string exportFileName = String.Format(DASHBOARD_TITLE_PATTERN, DateTime.Now.ToString(DASHBOARD_DATE_PATTERN), exportChecksHelper.getWorkbookType(calculations.FirstOrDefault()));
            // Slashes are replaced because the formatted date may contain them, and a slash is not
            // valid in a file name.
            exportFileName = exportFileName.Replace('/', '_');

            var extension = Path.GetExtension(exportFileName);
            // The text from the last occurrence of the extension onward is replaced with ".zip".
            // This requires a non-empty extension, because LastIndexOf on an empty string never
            // returns -1.
            return exportFileName.Substring(0, exportFileName.LastIndexOf(extension)) + ".zip";
        }
#endif
    }
}
