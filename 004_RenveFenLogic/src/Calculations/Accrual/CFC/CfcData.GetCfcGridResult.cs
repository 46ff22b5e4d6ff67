/*
 * Builds the data behind the CFC calculation grid screen: it loads the calculation header, its
 * controlled foreign company record, groups, items, comments and documents, the calculations for
 * the same company in the previous and next tax periods, the latest review request and message,
 * the tax period's mapping workbook, and an edit lock. Header data (formats, lock, options,
 * period, company, currencies, worksheet cells and mappings, review request, message) is packed
 * into one XmlList. Grid rows come from two BuildCfcGridRows calls that differ only in their last
 * argument. The includeLeft and includeRight flags decide which of those row sets go into the
 * returned grid.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using ControlledForeignCompany = RenveFen.Framework.Model.Entities.ControlledForeignCompany;
using ControlledForeignCompanyCalculation = RenveFen.Framework.Model.Entities.ControlledForeignCompanyCalculation;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using User = RenveFen.Framework.Model.Entities.User;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcData
    {
        /// <summary>
        /// Returns the header XmlList paired with the grid. Every Single lookup below throws when
        /// its row is missing or duplicated, so a header with no CFC calculation or without exactly
        /// one group and item for each required group code cannot be shown. When both include flags
        /// are false, the grid comes back with no columns, rows, styles or print data.
        /// </summary>
        public static async Task<GridResult> GetCfcGridResult(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo, string[] roles, bool includeLeft = true, bool includeRight = true)
        {
            int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            CalcHeader thisCalculation = await DatabaseSelector.SelectCalcHeader(db, calcHeaderId);
            CalculationType calculationType = db.CalculationType.Single(x => x.CalculationTypeID == thisCalculation.CalculationTypeId);

            // The Include calls load the navigation data used later: the linked foreign company
            // id, the currency, and the calculation header's tax period, whose end date is used to
            // find the linked company's calculation.
            ControlledForeignCompanyCalculation targetCalculation = db.ControlledForeignCompanyCalculation
                .Include(x => x.ControlledForeignCompany.LinkedForeignCompany)
                .Include(x => x.Currency)
                .Include(x => x.CalculationCalcHeader)
                .Include(x => x.CalculationCalcHeader.TaxPeriod)
                .Include(x => x.CtcCalcHeader)
                .Single(x => x.CalculationCalcHeaderId == calcHeaderId);
            ControlledForeignCompany controlledForeignCompany = targetCalculation.ControlledForeignCompany;
            // Client details from CFC Calculation
            Company company = await DatabaseSelector.SelectCompany(db, thisCalculation.CompanyId);
            TaxPeriod targetTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, thisCalculation.TaxPeriodId);
            // The tax year comes from the period's TaxYearID. Its end date picks the HTE threshold
            // further down.
            TaxYear targetTaxYear = DatabaseSelector.SelectTaxYear(db, targetTaxPeriod.TaxYearID);

            List<CalculationGroup> calculationGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderId);

            List<CalculationItem> calculationItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderId);

            List<CTCItem> ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeaderId);

            // Review comments are filtered by tax period, calculation type and this header
            // together.
            List<CalcReviewComment> reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(db, targetTaxPeriod.TaxPeriodID, thisCalculation.CalculationTypeId, calcHeaderId);
            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState thisCalculationState = states.FilterItem(thisCalculation.CalculationStateId);
            // The next period's calculation is looked up only to read its state, which sets
            // isLocked.
            TaxPeriod nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, targetTaxPeriod);
            // Matches the same controlled foreign company in the next tax period. FirstOrDefault
            // gives null when there is none; nextCalculationState then stays null and isLocked is
            // false.
            CalcHeader nextCalculation = (
                from calculation in db.ControlledForeignCompanyCalculation
                join header in db.CalcHeader on calculation.CalculationCalcHeaderId equals header.Id
                where
                    calculation.ControlledForeignCompanyId == controlledForeignCompany.Id
                    && header.TaxPeriodId == nextTaxPeriod.TaxPeriodID
                select header).FirstOrDefault();
            CalculationState nextCalculationState = nextCalculation == null ? null : states.FilterItem(nextCalculation.CalculationStateId);
            // lc comes from the CFC calculation itself, while fc comes from SelectLC keyed on the
            // company and the period end date. They are later copied into LocalCurrency and
            // FunctionalCurrency respectively.
            Currency lc = targetCalculation.GetCurrency(db);
            var calc = FetchHelper.SelectLC(db, company.CompanyID, targetTaxPeriod.EndDate);
            Currency fc = DatabaseSelector.SelectCurrency(db, calc.CurrencyID);
            TaxPeriod prevTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, targetTaxPeriod);
            CalcHeader prevCalculation = (
                from calculation in db.ControlledForeignCompanyCalculation
                join header in db.CalcHeader on calculation.CalculationCalcHeaderId equals header.Id
                where
                    calculation.ControlledForeignCompanyId == controlledForeignCompany.Id
                    && header.TaxPeriodId == prevTaxPeriod.TaxPeriodID
                select header).FirstOrDefault();
            // Without a previous-period calculation these become empty lists, so BuildCfcGridRows
            // always receives non-null collections for prior-period figures.
            List<CTCItem> prevCtcItems = prevCalculation == null ? new List<CTCItem>() : DatabaseSelector.SelectCTCItems(db, prevCalculation.Id);
            List<CalculationItem> prevCalculationItems = prevCalculation == null ? new List<CalculationItem>() : FetchHelper.SelectCalculationItemsCTCByHeader(db, prevCalculation.Id);
            List<CalculationGroup> prevCalculationGroups = prevCalculation == null ? new List<CalculationGroup>() : FetchHelper.SelectCalculationGroupsCTCByHeader(db, prevCalculation.Id);
            // The join yields one row per matching CTC item, so a comment on a group with several
            // items would repeat. Distinct collapses those repeats to one comment each.
            List<CalcComment> ctcGeneralComments = (
                from comment in db.CalcComment
                join item in db.CTCItem on comment.CalculationGroupID equals item.CalculationGroupID
                where item.CalcHeaderID == calcHeaderId
                select new { comment, item }).Select(x => x.comment).Distinct().ToList();

            // Documents are gathered the same way as the general comments, by group id through
            // this header's CTC items, with duplicates removed.
            List<CalcDocumentItem> ctcDocuments = (
                from comment in db.CalcDocumentItem
                join item in db.CTCItem on comment.CalculationGroupID equals item.CalculationGroupID
                where item.CalcHeaderID == calcHeaderId
                select new { comment, item }).Select(x => x.comment).Distinct().ToList();

            // Get the review request.
            List<TaskHeader> reviewRequests = DatabaseSelector.SelectTaskHeadersSubmittedForReviewByCalculation(db, calcHeaderId);
            // Requests whose title contains "_Capture_v1" are preferred, newest first. Only when
            // none exist are the remaining requests used, also newest first.
            List<TaskHeader> selectedRequests = reviewRequests.Where(th => th.Title.Contains("_Capture_v1"))
                .OrderByDescending(th => th.DateCreated)
                .ToList();
            if (selectedRequests.Count == 0)
            {
                selectedRequests = reviewRequests.Where(th => !th.Title.Contains("_Capture_v1"))
                    .OrderByDescending(th => th.DateCreated)
                    .ToList();
            }
            // With no review requests at all, an empty TaskHeader is used instead. Its default
            // TaskHeaderID drives the message query, and its fields feed the sender and recipient
            // lookups below.
            TaskHeader reviewRequest = selectedRequests.FirstOrDefault() ?? new TaskHeader();

            // Get the chain of task messages for the associated task header.
            List<TaskMessage> taskMessages = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, reviewRequest.TaskHeaderID);

            // Get the most recent task message.
            TaskMessage taskMessage = taskMessages.Where(tm => tm.Text.Contains("_Capture_v1"))
                .OrderByDescending(tm => tm.DateCreated)
                .FirstOrDefault();
            if (taskMessage == null)
            {
                taskMessage = taskMessages.Where(tm => !tm.Text.Contains("_Capture_v1"))
                    .OrderByDescending(tm => tm.DateCreated)
                    .FirstOrDefault() ?? new TaskMessage();
            }
            // Get the rendered workbook and associated data.
            RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", targetTaxPeriod.TaxPeriodID, lockInfo.UserID);
            List<WorksheetMapping> wsms = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", targetTaxPeriod.TaxPeriodID);

            List<ExcelMeta> eMtas = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", thisCalculation.TaxPeriodId);

            // The hidden mapping sheet's used rows serve two purposes: they build the worksheet
            // cell list and they are passed to BuildCfcGridRows.
            DevExpress.Spreadsheet.Worksheet ws = WorkbookUtils.GetHiddenMappingWorksheet(container.RenderedWorkbook);
            var usedRows = WorkbookUtils.GetUsedRows(ws);

            // Item1 tells whether this user obtained the lock. Item2 is the lock record either
            // way, and its creator is read for the displayed user name even when someone else
            // holds it.
            Tuple<bool, RenveFen.Framework.Model.Entities.Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);

            bool lockAcquired = lockResult.Item1;
            RenveFen.Framework.Model.Entities.Lock lck = lockResult.Item2;
            User lockUser = await DatabaseSelector.SelectUser(db, lck.CreatedByUserID);
            // editable and isPreparer only change when the lock was acquired, so a user who failed
            // to get the lock always gets a read-only grid.
            bool editable = false;
            bool isPreparer = false;
            // The lock flag reflects the next period's calculation state, not this calculation's
            // own state.
            bool isLocked = nextCalculationState != null && nextCalculationState.StateName == "Locked";
            if (lockAcquired)
            {
                editable = CTCLogic.IsCalculationEditable(db, calcHeaderId, roles);
                // isPreparer needs exactly one role. For example, ["Preparer (Capture Only)"]
                // gives true, while ["Preparer (Capture Only)", "Reviewer"] leaves it false.
                if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
                    isPreparer = true;
            }

            string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);

            CalcType newCt = new CalcType()
            {
                Value = "CFC",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = percentageFormat,
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // LockInfo is an empty string when this user holds the lock. Otherwise it carries
            // LockLogic's description of the existing lock.
            Data.Lock lk = new Data.Lock()
            {
                UserName = $"{lockUser.FirstName} {lockUser.LastName}",
                LockInfo = lockAcquired ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lck),
                LockExpiry = LockLogic.GetLockExpiry(lck)
            };
            // CopyFrom fills lk with values from the lock entity. The returned object is what goes
            // into the XmlList.
            Data.Lock l = InitHelper.CopyFrom(lk, lck);

            // Each of the four group codes must match exactly one group, and that group exactly
            // one CTC item, or Single throws.
            CalculationGroup cfcGroupHteA = calculationGroups.Single(x => x.GroupCode == "CFC_HTE_A");
            CTCItem hteItemA = ctcItems.Single(x => x.CalculationGroupID == cfcGroupHteA.CalculationGroupID);

            CalculationGroup cfcGroupHteC = calculationGroups.Single(x => x.GroupCode == "CFC_HTE_C");
            CTCItem hteItemC = ctcItems.Single(x => x.CalculationGroupID == cfcGroupHteC.CalculationGroupID);

            CalculationGroup cfcGroupHteF = calculationGroups.Single(x => x.GroupCode == "CFC_HTE_F");
            CTCItem hteItemF = ctcItems.Single(x => x.CalculationGroupID == cfcGroupHteF.CalculationGroupID);

            CalculationGroup cfcGroupV = calculationGroups.Single(x => x.GroupCode == "CFC_V");
            CTCItem cfcItemV = ctcItems.Single(x => x.CalculationGroupID == cfcGroupV.CalculationGroupID);

            // When A or C is zero, the result is -1 whatever F holds. For example, A=0 and F=80
            // gives -1, while A=10, C=5 and F=80 gives 80.
            decimal hteResult;
            if (hteItemA.CalculationValue == decimal.Zero || hteItemC.CalculationValue == decimal.Zero)
                hteResult = -1M;
            else
                hteResult = hteItemF.CalculationValue;

            // Stays 0 when the company has no linked foreign company or no calculation is found
            // for the target period's end date.
            int linkedForeignCompanyHeaderId = 0;
            if (controlledForeignCompany.LinkedForeignCompanyId != null)
            {
                var linkedCalculation = CfcData.GetForeignCompanyCalcHeaderForImport(db, (int)controlledForeignCompany.LinkedForeignCompanyId, targetCalculation.CalculationCalcHeader.TaxPeriod.EndDate);
                if (linkedCalculation != null)
                    linkedForeignCompanyHeaderId = linkedCalculation.Id;
            }

            // The threshold is 75 for tax years ending before the cutoff date in the code and 67.5
            // for years ending on or after it. It is compared against the year's end date, not the
            // period's.
            decimal hteThreshold = 75M;
            if (targetTaxYear.EndDate >= new DateTime(2020, 01, 01))
                hteThreshold = 67.5M;

            // Build the calcOptions.
            CfcCalcOptions calcOptions = new CfcCalcOptions
            {
                Editable = editable,
                Title = calculationType.Code == "CFC" ? $"CFC [{controlledForeignCompany.GetName()}] - [{company.CompanyName} - {targetTaxPeriod.Description}]" : $"CTC - [{company.CompanyName} - {targetTaxPeriod.Description}]",
                State = thisCalculationState.StateName,
                HTEResult = hteResult,
                HTEThreshold = hteThreshold,
                CFCResult = cfcItemV.CalculationValue,
                LinkedForeignCompanyCalcHeaderId = linkedForeignCompanyHeaderId,
                IncludeReviewStage = company.IncludeReviewStage
            };

            CurrentCalculation cc = InitHelper.CopyFrom(new CurrentCalculation(), thisCalculation);
            RenveFen.Data.TaxPeriod tp = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), targetTaxPeriod);
            RenveFen.Data.TaxYear ty = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), targetTaxYear);
            RenveFen.Data.Company c = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
            Data.Currency lCurr = InitHelper.CopyFrom(new LocalCurrency(), lc);
            Data.Currency fCurr = InitHelper.CopyFrom(new FunctionalCurrency(), fc);
            // cicl is added to the XmlList without any entries.
            XmlList cicl = new XmlList("cicl");
            Data.Workbook wb = new Data.Workbook() { ID = container.WorkbookId };
            XmlList wcl = new XmlList("wcl");
            // Each non-empty mapping row becomes a cell record holding the row index, the column-0
            // formula text with its first character removed, and the column-1 value as the
            // location name.
            foreach (DevExpress.Spreadsheet.CellRange row in usedRows)
            {
                if (!WorkbookUtils.IsSpecialRowEmpty(row))
                {
                    var rowIndex = row.TopRowIndex;
                    var sheetLocation = Convert.ToString(row[0, 0].Formula).Remove(0, 1);
                    var name = Convert.ToString(row[0, 1].Value);
                    var wc = new WorksheetCell() { ID = rowIndex, SheetLocation = sheetLocation, LocationName = name };
                    wcl.Add(wc);
                }
            }

            XmlList wml = new XmlList("wml");
            foreach (RenveFen.Framework.Model.Entities.WorksheetMapping wsm in wsms)
            {
                var x = InitHelper.CopyFrom(new Data.WorksheetMapping(), wsm);
                wml.Add(x);
            }

            // The request's sender and recipient names are filled in afterwards, because the
            // copied entity carries only their ids.
            Data.TaskHeader reviewRequestData = InitHelper.CopyFrom(new Data.TaskHeader(), reviewRequest);
            // A request with no sender is shown as coming from RenveFen, not from a user.
            if (reviewRequest.SenderID == null)
            {
                reviewRequestData.SenderName = "RenveFen";
            }
            else
            {
                // SenderID is nullable, so the user is looked up only when it has a value.
                User sender = await DatabaseSelector.SelectUser(db, reviewRequest.SenderID.Value);
                reviewRequestData.SenderName = $"{sender.FirstName} {sender.LastName}";
            }
            // The recipient is looked up even for the empty placeholder request, using its default
            // RecipientID.
            User requestRecipient = await DatabaseSelector.SelectUser(db, reviewRequest.RecipientID);
            reviewRequestData.RecipientName = $"{requestRecipient.FirstName} {requestRecipient.LastName}";
            reviewRequestData.AssociatedCompanyID = thisCalculation.CompanyId;

            // The message recipient is resolved the same way, including for a placeholder message.
            Data.TaskMessage taskMessageData = InitHelper.CopyFrom(new Data.TaskMessage(), taskMessage);
            User messageRecipient = await DatabaseSelector.SelectUser(db, taskMessage.RecipientID);
            taskMessageData.RecipientName = $"{messageRecipient.FirstName} {messageRecipient.LastName}";

            // The header payload goes together in a fixed order. The CFC and CFC calculation
            // copies are appended to it later.
            XmlList x1 = new XmlList("d") { newCt, l, calcOptions, cc, tp, ty, c, lCurr, fCurr, cicl, wb, wcl, wml, reviewRequestData, taskMessageData };

            // i increases after each column is added, giving the five columns indexes 0 to 4 in
            // the order listed.
            int i = 0;
            ColumnList columns = new ColumnList();
            columns
                .AddColumn<string>(i++, "Item", 300, Data.Grid.Column.ColumnTypes.Standard, 50, 10, null, null, null, null, true, true, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                .AddColumn<string>(i++, "SpacerGeneralComment", 25, Data.Grid.Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                .AddColumn<string>(i++, "SpacerDocuments", 25, Data.Grid.Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                .AddColumn<string>(i++, "SpacerReviewComment", 25, Data.Grid.Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                .AddColumn<decimal>(i++, "Total", 75, Data.Grid.Column.ColumnTypes.Standard, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            // The two row sets receive identical inputs. Only the final flag differs: false for
            // the left form, true for the right one.
            var tempFormLeft = CfcData.BuildCfcGridRows(company, targetTaxPeriod, targetTaxYear, controlledForeignCompany, columns, targetCalculation, calculationGroups, calculationItems, ctcItems, lc, fc, percentageDecimalPlaces, percentageFormat, editable, roles, columns.Count, isLocked, isPreparer, ctcGeneralComments, ctcDocuments, reviewComments, prevTaxPeriod, prevCtcItems, prevCalculationItems, prevCalculationGroups, eMtas, wsms, usedRows, false);
            var tempFormRight = CfcData.BuildCfcGridRows(company, targetTaxPeriod, targetTaxYear, controlledForeignCompany, columns, targetCalculation, calculationGroups, calculationItems, ctcItems, lc, fc, percentageDecimalPlaces, percentageFormat, editable, roles, columns.Count, isLocked, isPreparer, ctcGeneralComments, ctcDocuments, reviewComments, prevTaxPeriod, prevCtcItems, prevCalculationItems, prevCalculationGroups, eMtas, wsms, usedRows, true);
            // Print settings use one heading column and two heading rows, shared by whichever form
            // the grid carries.
            PrintData printData = new PrintData
            {
                HeadingColumns = 1,
                HeadingRows = 2
            };
            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);
            // Added after the rows are built, so these two entries come last in the header
            // payload.
            x1.Add(InitHelper.CopyFrom(new Data.ControlledForeignCompany(), controlledForeignCompany));
            x1.Add(InitHelper.CopyFrom(new Data.ControlledForeignCompanyCalculation(), targetCalculation));

            // Only the left-side rows are used when includeLeft is true. The right-side rows are
            // used alone only when includeLeft is false and includeRight is true.
            RenveFen.Data.Grid.Grid tempGrid = new RenveFen.Data.Grid.Grid();
            if (includeLeft == true)
            {
                tempGrid.PrintData = printData;
                tempGrid.Styles = styles;
                tempGrid.Columns = columns;
                tempGrid.Rows = tempFormLeft;
            }
            if (includeLeft == false && includeRight == true)
            {
                tempGrid.PrintData = printData;
                tempGrid.Styles = styles;
                tempGrid.Columns = columns;
                tempGrid.Rows = tempFormRight;
            }
            if (includeLeft == true && includeRight == true)
            {
                // With both flags true, the right rows are appended after the left rows in the
                // same Rows list, so the grid shows the left form followed by the right form.
                tempGrid.Rows.AddRange(tempFormRight);
            }
            return new GridResult(x1, tempGrid);
        }
    }
}
