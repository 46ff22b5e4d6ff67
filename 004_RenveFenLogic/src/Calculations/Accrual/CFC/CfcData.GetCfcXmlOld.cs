/*
 * Builds one XML string that a client uses to display a controlled foreign company calculation for
 * a given calculation header. The method loads the header, its CFC record, company, tax period and
 * year, its groups and items, the calculations for the previous and next tax periods, comments,
 * documents, the latest review request and message, the lock state and the tax period's workbook
 * mappings. From these it derives edit and preview flags, a high-tax result and threshold, and the
 * window title. It then writes them as client data under "d", plus two grids (a working grid "gl"
 * and a review grid "gr") under "g", all wrapped in a root "u".
 */
namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.Grid;
    using RenveFen.Data.Helpers;
    using RenveFen.Framework.Cache;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Calculations.Global;
    using RenveFen.Logic.Global;
    using RenveFen.Utilities;


    public static partial class CfcData
    {

        public static async Task<string> GetCfcXml_Old(IRenveFenDbContext db, int calcHeaderId, RenveFen.Data.LockInfo lockInfo, params string[] roles)
        {
            var percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // The calculation type, CFC record and related entities are all keyed off this header,
            // so it is loaded first; the CFC lookup uses Single and throws unless exactly one CFC
            // calculation points at calcHeaderId.
            var thisCalculation = await DatabaseSelector.SelectCalcHeader(db, calcHeaderId);
            var calculationType = db.CalculationType.Single(x => x.CalculationTypeID == thisCalculation.CalculationTypeId);
            var calculationCfc = db.ControlledForeignCompanyCalculation.Include(x => x.ControlledForeignCompany.LinkedForeignCompany)
                                                                       .Include(x => x.Currency)
                                                                       .Include(x => x.CalculationCalcHeader)
                                                                       .Include(x => x.TRYear)
                                                                       .Include(x => x.CalculationCalcHeader.TaxPeriod)
                                                                       .Include(x => x.CtcCalcHeader)
                                                                       .Single(x => x.CalculationCalcHeaderId == calcHeaderId);
            var controlledForeignCompany = calculationCfc.ControlledForeignCompany;
            var company = await DatabaseSelector.SelectCompany(db, thisCalculation.CompanyId);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, thisCalculation.TaxPeriodId);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            var cfcGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderId);
            var cfcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderId);
            var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeaderId);
            var comments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(db, taxPeriod.TaxPeriodID, thisCalculation.CalculationTypeId, calcHeaderId);
            var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
            var calcState = calcStates.FilterItem(thisCalculation.CalculationStateId);
            var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, taxPeriod);
            // Finds the calculation header of the same controlled foreign company in the next tax
            // period, or null if there is none; its state later decides whether edits are blocked.
            var calculationLinked = db.ControlledForeignCompanyCalculation.Join(db.CalcHeader, calculation => calculation.CalculationCalcHeaderId, header => header.Id, (calculation, header) => new { calculation, header })
                                                                          .Where(x =>
                                                                              x.calculation.ControlledForeignCompanyId == controlledForeignCompany.Id &&
                                                                              x.header.TaxPeriodId == nextTaxPeriod.TaxPeriodID).Select(x => x.header)
                                                                          .FirstOrDefault();
            var calcStateLinked = calculationLinked == null ? null : calcStates.FilterItem(calculationLinked.CalculationStateId);
            var cfcCurrency = calculationCfc.GetCurrency(db);
            var localCurrency = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            var functionalCurrency = DatabaseSelector.SelectCurrency(db, localCurrency.CurrencyID);
            var prevTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
            // Same lookup as for the next period, but for the previous tax period; its items feed
            // the prior-period figures in the grid rows.
            var calculationPrev = db.ControlledForeignCompanyCalculation.Join(db.CalcHeader, calculation => calculation.CalculationCalcHeaderId, header => header.Id, (calculation, header) => new { calculation, header })
                                                                        .Where(x =>
                                                                            x.calculation.ControlledForeignCompanyId == controlledForeignCompany.Id &&
                                                                            x.header.TaxPeriodId == prevTaxPeriod.TaxPeriodID).Select(x => x.header)
                                                                        .FirstOrDefault();
            // With no previous calculation, empty lists are passed instead of null, so the row
            // builder can always enumerate the prior-period collections.
            var prevCtcItems = calculationPrev == null ? new List<CTCItem>() : DatabaseSelector.SelectCTCItems(db, calculationPrev.Id);
            var prevItems = calculationPrev == null ? new List<CalculationItem>() : FetchHelper.SelectCalculationItemsCTCByHeader(db, calculationPrev.Id);
            var prevGroups = calculationPrev == null ? new List<CalculationGroup>() : FetchHelper.SelectCalculationGroupsCTCByHeader(db, calculationPrev.Id);
            // Comments are linked to calculation groups, not headers, so they are reached through
            // the CTC items of this header; Distinct removes repeats when several items share one
            // group.
            var generalComments = db.CalcComment.Join(db.CTCItem, comment => comment.CalculationGroupID, item => item.CalculationGroupID, (comment, item) => new { comment, item })
                                                .Where(x => x.item.CalcHeaderID == calcHeaderId)
                                                .Select(x => x.comment)
                                                .Distinct()
                                                .ToList();
            // Documents are reached through the CTC items' calculation groups in the same way as
            // the general comments, and deduplicated for the same reason.
            var documents = db.CalcDocumentItem.Join(db.CTCItem, comment => comment.CalculationGroupID, item => item.CalculationGroupID, (comment, item) => new { comment, item })
                                                .Where(x => x.item.CalcHeaderID == calcHeaderId)
                                                .Select(x => x.comment)
                                                .Distinct()
                                                .ToList();
            var lastReviews = DatabaseSelector.SelectTaskHeadersSubmittedForReviewByCalculation(db, calcHeaderId);

            // Keeps only the review requests created on the most recent calendar day, newest
            // first.
            var reviews = lastReviews.Where(th => th.DateCreated.Date == lastReviews.Select(x => x.DateCreated.Date).OrderByDescending(x => x).First()).OrderByDescending(th => th.DateCreated).ToList();

            if (reviews.Count == 0)
            {
                reviews = lastReviews.Where(th => th.DateCreated == lastReviews.Select(x => x.DateCreated).OrderByDescending(x => x).First()).OrderByDescending(th => th.DateCreated).ToList();
            }

            // When no review request exists, a new empty TaskHeader is used so the message, sender
            // and recipient lookups below still have an object to read.
            var lastReviewRequest = reviews.FirstOrDefault() ?? new TaskHeader();
            var messages = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, lastReviewRequest.TaskHeaderID);
            // Picks the newest entry of Message type; if there is none it falls back to the newest
            // Note, and then to an empty TaskMessage.
            var lastMessage = messages.Where(tm => tm.LinkType == (int)TaskMessageEnum.Message).OrderByDescending(tm => tm.DateCreated).FirstOrDefault();
            if (lastMessage == null)
            {
                lastMessage = messages.Where(tm => tm.LinkType == (int)TaskMessageEnum.Note).OrderByDescending(tm => tm.DateCreated).FirstOrDefault() ?? new TaskMessage();
            }

            // The workbook, worksheet mappings and Excel metadata are keyed by the "TP"
            // calculation type and the tax period ID, not by this calculation header.
            var renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);
            var worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID);
            var excelMetas = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", thisCalculation.TaxPeriodId);
            // Only rows actually used on the hidden mapping sheet are read; they are filtered into
            // cell mappings further down and also passed to the row builders.
            var mappingWorksheet = renderedWorkbook.RenderedWorkbook.GetHiddenMappingWorksheet();
            var usedRows = mappingWorksheet.GetUsedRows();
            // TryGetLock reports whether the caller holds the lock and returns the current lock
            // either way; the lock owner's name is shown in the lock XML.
            var (hasLock, currentLock) = await AccessLogic.TryGetLock(db, lockInfo);
            var lockUser = await DatabaseSelector.SelectUser(db, currentLock.CreatedByUserID);

            var allowChanges = false;
            var previewMode = false;
            // Edits are blocked once the next tax period's calculation for this company is in the
            // state named "Locked".
            var editLocked = calcStateLinked != null && calcStateLinked.StateName == "Locked";

            // Editing and preview flags are only evaluated for a caller holding the lock; without
            // it both stay false.
            if (hasLock)
            {
                allowChanges = CTCLogic.IsCalculationEditable(db, calcHeaderId, roles);

                // Preview mode applies only when the caller's single role is "Preparer (Capture
                // Only)"; adding any other role turns it off.
                if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
                {
                    previewMode = true;
                }
            }


            var percentageFormat = await GlobalLogic.CreatePercentageFormat(db);

            var calculationTypeData = new RenveFen.Data.CalcType
            {
                Value = calculationType.Code,
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = percentageFormat,
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            var calculationTypeXml = calculationTypeData.ToXML();
            calculationTypeData = null;

            var lockData = new RenveFen.Data.Lock
            {
                UserName = lockUser.FirstName + " " + lockUser.LastName,
                LockInfo = hasLock ? String.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, currentLock),
                LockExpiry = LockLogic.GetLockExpiry(currentLock)
            };

            var lockXml = lockData.CopyFrom(currentLock).ToXML();
            lockData = null;

            var cfcGroupHteA = cfcGroups.Single(x => x.GroupCode == "CFC_HTE_A");
            // Each group code must match exactly one group, that group exactly one calculation
            // item, and that item exactly one CTC item; Single throws if any of these is missing
            // or repeated.
            var cfcItemHteA = ctcItems.Single(x => x.CalculationItemID == cfcItems.Single(item => item.CalculationGroupID == cfcGroupHteA.CalculationGroupID).CalculationItemID);

            var cfcGroupHteC = cfcGroups.Single(x => x.GroupCode == "CFC_HTE_C");
            var cfcItemHteC = ctcItems.Single(x => x.CalculationItemID == cfcItems.Single(item => item.CalculationGroupID == cfcGroupHteC.CalculationGroupID).CalculationItemID);

            var cfcGroupHteF = cfcGroups.Single(x => x.GroupCode == "CFC_HTE_F");
            var cfcItemHteF = ctcItems.Single(x => x.CalculationItemID == cfcItems.Single(item => item.CalculationGroupID == cfcGroupHteF.CalculationGroupID).CalculationItemID);

            var cfcGroupGrossProfit = cfcGroups.Single(x => x.GroupCode == "CFC_V");
            var cfcItemGrossProfit = ctcItems.Single(x => x.CalculationItemID == cfcItems.Single(item => item.CalculationGroupID == cfcGroupGrossProfit.CalculationGroupID).CalculationItemID);

            decimal cfcResult;


            // A zero in either the HTE_A or the HTE_C value yields -1 instead of the HTE_F value;
            // for example A = 0 and F = 12.5 gives -1, while A = 3, C = 4 and F = 12.5 gives 12.5.
            if (cfcItemHteA.CalculationValue == 0 || cfcItemHteC.CalculationValue == 0)
            {
                cfcResult = -1;
            }
            else
            {
                cfcResult = cfcItemHteF.CalculationValue;
            }


            // Stays 0 when the CFC has no linked foreign company or that company has no
            // calculation header matching this period's end date.
            var linkedForeignCompanyCalcHeaderId = 0;

            if (controlledForeignCompany.LinkedForeignCompanyId != null)
            {
                var linkedCalcHeader = GetForeignCompanyCalcHeaderForImport(db, controlledForeignCompany.LinkedForeignCompanyId.Value, calculationCfc.CalculationCalcHeader.TaxPeriod.EndDate);
                if (linkedCalcHeader != null) linkedForeignCompanyCalcHeaderId = linkedCalcHeader.Id;
            }

            // The decimal constructor takes low, mid and high 32-bit words, a sign and a scale, so
            // this is 75 with scale 0.
            var defaultThreshold = new decimal(75, 0, 0, false, 0);

            // For tax years ending on or after the cutoff date, the threshold becomes 675 with
            // scale 1, which is 67.5.
            if (taxYear.EndDate >= new DateTime(2020, 1, 1))
            {
                defaultThreshold = new decimal(675, 0, 0, false, 1);
            }

            // A "CFC" calculation type gets a title with the CFC, company and period names,
            // prefixed with "TR - " when a TR year is set; any other type gets a CTC title with
            // only company and period.
            var calculationOptions = new CfcCalcOptions
            {
                Editable = allowChanges,
                Title = calculationType.Code == "CFC" ? $"{(calculationCfc.TRYear != null ? "TR - " : "")} CFC [{controlledForeignCompany.GetName()}] - [{company.CompanyName} - {taxPeriod.Description}]" : $"CTC - [{company.CompanyName} - {taxPeriod.Description}]",
                State = calcState.StateName,
                HTEResult = cfcResult,
                HTEThreshold = defaultThreshold,
                CFCResult = cfcItemGrossProfit.CalculationValue,
                LinkedForeignCompanyCalcHeaderId = linkedForeignCompanyCalcHeaderId,
                IncludeReviewStage = company.IncludeReviewStage
            };

            var calculationOptionsXml = calculationOptions.ToXML();
            var thisCalculationXml = new RenveFen.Data.CurrentCalculation().CopyFrom(thisCalculation).ToXML();
            var taxPeriodXml = new RenveFen.Data.TaxPeriod().CopyFrom(taxPeriod).ToXML();
            XElement tryearXml = null;

            if (calculationCfc.TRYear != null)
            {
                tryearXml = new RenveFen.Data.TRYear().CopyFrom(calculationCfc.TRYear).ToXML();
            }

            var taxYearXml = new RenveFen.Data.TaxYear().CopyFrom(taxYear).ToXML();
            var companyXml = new RenveFen.Data.Company().CopyFrom(company).ToXML();
            // The element named local currency is filled from the CFC calculation's own currency,
            // while the functional currency comes from the company's local currency at the period
            // end date.
            var localCurrencyXml = new RenveFen.Data.LocalCurrency().CopyFrom(cfcCurrency).ToXML();
            var functionalCurrencyXml = new RenveFen.Data.FunctionalCurrency().CopyFrom(functionalCurrency).ToXML();

            // Lock Flags	
            var calculationFlagsXml = new XElement("cicl");

            var workbookXml = new RenveFen.Data.Workbook { ID = renderedWorkbook.WorkbookId }.ToXML();

            var mappings = new List<DevExpress.Spreadsheet.CellRange>();

            // A used row becomes a mapping only if its first cell has a value and a formula and
            // its second cell has a value; any other row is skipped.
            foreach (DevExpress.Spreadsheet.CellRange item in usedRows)
            {
                if (((DevExpress.Spreadsheet.CellRange)item[0, 0]).Value.IsEmpty == false && ((DevExpress.Spreadsheet.CellRange)item[0, 0]).Formula.Length != 0 && ((DevExpress.Spreadsheet.CellRange)item[0, 1]).Value.IsEmpty == false)
                {
                    mappings.Add(item);
                }
            }

            var worksheetMappingXml = new XElement("wcl", from item in mappings
                                                          select new RenveFen.Data.WorksheetCell
                                                          {
                                                              // The row index serves as the mapping ID, the
                                                              // formula with its first character removed as the
                                                              // sheet location, and the second cell's text as the
                                                              // location name.
                                                              ID = item.TopRowIndex,
                                                              SheetLocation = ((DevExpress.Spreadsheet.CellRange)item[0, 0]).Formula.Remove(0, 1),
                                                              LocationName = ((DevExpress.Spreadsheet.CellRange)item[0, 1]).Value.ToString()
                                                          }.ToXML());

            var worksheetMappingListXml = new XElement("wml", from x in worksheetMappings
                                                              select new RenveFen.Data.WorksheetMapping().CopyFrom(x).ToXML());

            var lastReviewRequestXml = new RenveFen.Data.TaskHeader();
            lastReviewRequestXml.CopyFrom(lastReviewRequest);

            // A review request without a sender is shown with a fixed system name instead of a
            // user lookup.
            if (lastReviewRequest.SenderID == null)
            {
                lastReviewRequestXml.SenderName = "RenveFen";
            }
            else
            {
                var lastReviewSender = await DatabaseSelector.SelectUser(db, lastReviewRequest.SenderID.Value);
                lastReviewRequestXml.SenderName = lastReviewSender.FirstName + " " + lastReviewSender.LastName;
            }

            var lastReviewRecipient = await DatabaseSelector.SelectUser(db, lastReviewRequest.RecipientID);
            lastReviewRequestXml.RecipientName = lastReviewRecipient.FirstName + " " + lastReviewRecipient.LastName;
            lastReviewRequestXml.AssociatedCompanyID = thisCalculation.CompanyId;

            var lastReviewRequestXmlResult = lastReviewRequestXml.ToXML();

            var lastMessageXml = new RenveFen.Data.TaskMessage().CopyFrom(lastMessage);
            var lastMessageReviewer = await DatabaseSelector.SelectUser(db, lastMessage.RecipientID);
            lastMessageXml.RecipientName = lastMessageReviewer.FirstName + " " + lastMessageReviewer.LastName;
            var lastMessageXmlResult = lastMessageXml.ToXML();

            // When there is no TR year, tryearXml is null, and LINQ to XML ignores null content,
            // so the element is simply left out.
            var clientXml = new XElement("d",
                calculationTypeXml,
                lockXml,
                calculationOptionsXml,
                thisCalculationXml,
                taxPeriodXml,
                taxYearXml,
                companyXml,
                localCurrencyXml,
                functionalCurrencyXml,
                calculationFlagsXml,
                workbookXml,
                worksheetMappingXml,
                worksheetMappingListXml,
                lastReviewRequestXmlResult,
                lastMessageXmlResult,
                tryearXml);

            // The col++ calls number the columns 0 to 4 in the order they are added, so reordering
            // these lines changes each column's index.
            var col = 0;
            var columns = new ColumnList();

            columns.AddColumn<string>(col++, "Item", 300, Column.ColumnTypes.Text, 50, 10, null, null, null, null, true, true);
            columns.AddColumn<string>(col++, "SpacerGeneralComment", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank");
            columns.AddColumn<string>(col++, "SpacerDocuments", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank");
            columns.AddColumn<string>(col++, "SpacerReviewComment", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank");
            columns.AddColumn<decimal>(col++, "Total", 75, Column.ColumnTypes.Text, 50, 10);

            // Both grids are built from identical inputs; the last argument is false for the
            // working grid and true for the review grid.
            var rows = BuildCfcGridRows(company, taxPeriod, taxYear, controlledForeignCompany,
                columns, calculationCfc, cfcGroups, cfcItems, ctcItems,
                cfcCurrency, functionalCurrency, percentageDecimalPlaces, percentageFormat, allowChanges, roles, columns.Count, editLocked, previewMode, generalComments, documents, comments, prevTaxPeriod, prevCtcItems, prevItems, prevGroups, excelMetas, worksheetMappings, usedRows, false);

            var reviewRows = BuildCfcGridRows(company, taxPeriod, taxYear, controlledForeignCompany,
                columns, calculationCfc, cfcGroups, cfcItems, ctcItems,
                cfcCurrency, functionalCurrency, percentageDecimalPlaces, percentageFormat, allowChanges, roles, columns.Count, editLocked, previewMode, generalComments, documents, comments, prevTaxPeriod, prevCtcItems, prevItems, prevGroups, excelMetas, worksheetMappings, usedRows, true);

            // printDataXml is placed in both grid roots; LINQ to XML copies an element that
            // already has a parent, so each root gets its own copy.
            var printDataXml = new XElement("PrintData",
                 new XAttribute("HeadingColumns", 1),
                 new XAttribute("HeadingRows", 2));

            var globalStyleList = await GlobalLogic.GetGlobalStyleList(db);
            var globalCfc = InitHelper.CopyFrom(new RenveFen.Data.ControlledForeignCompany(), controlledForeignCompany);
            var globalCfcCalc = InitHelper.CopyFrom(new RenveFen.Data.ControlledForeignCompanyCalculation(), calculationCfc);
            clientXml.Add(globalCfc.ToXML());
            clientXml.Add(globalCfcCalc.ToXML());

            var cfcRoot = new XElement("gl", printDataXml, globalStyleList.ToXML(), columns.ToXML(), rows.ToXML());
            var reviewRoot = new XElement("gr", printDataXml, globalStyleList.ToXML(), columns.ToXML(), reviewRows.ToXML());
            var groups = new XElement("g", cfcRoot, reviewRoot);
            // DisableFormatting writes the XML without indentation or line breaks, which keeps the
            // returned string compact.
            var doc = new XElement("u", clientXml, groups).ToString(SaveOptions.DisableFormatting);
            return doc;
        }
    }
}
