/*
 * Builds the current tax calculation grid for one calculation header and returns it with a list of
 * metadata entries as a GridResult. CreateNormalXML and CreateSpecialXML both call
 * CreateCTCGridXML; the special variant also passes the calculation's income categories, which
 * adds per-category columns and cells. The builder first loads the calculation, company,
 * neighbouring periods, lock, review and workbook-mapping data. It then sets the column layout and
 * walks the calculation groups in order, writing one header row per group followed by that group's
 * items sorted by sequence. Each cell's editability comes from the screen lock, the user's roles,
 * the group and item flags and any workbook mapping, and values that differ from the previous
 * period get the changed style.
 */
using DevExpress.Spreadsheet;
using EnumsNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Data.Objects;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Logic.Services;
using Lock = RenveFen.Data.Lock;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        #region XML

        /// <summary>
        /// Null is passed for the income categories, so CreateCTCGridXML works with an empty list.
        /// No IC columns or "cicl" entries are produced, and groups are filtered with
        /// CanSkipGroupForNoIncomeCategories.
        /// </summary>
        public static async Task<GridResult> CreateNormalXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int calcHeaderID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            return await CreateCTCGridXML(db, serverVersionInfoService, calcHeaderID, showFC, lockInfo, roles, null);
        }

        /// <summary>
        /// Builds the current-tax grid for a calculation with income categories: the grid of
        /// CreateNormalXML plus one column per income category after the Total column, filled from
        /// the stored per-category rows the calculation keeps (AddGhostItemIncomeCategoryCells and
        /// ...GroupHeader write a row without category and one per category for each group and
        /// item): the group row shows the group's row of that category, an item row the item's row
        /// of that category. The income category groups (CTC_O to CTC_W) are shown as
        /// CanSkipGroupForIncomeCategories allows, with the flags CalculateSpecialCTC derives, and
        /// "cicl" lists the calculation's income categories. A total whose row has category cells
        /// is taken as their sum, as the other-version CalculateSpecialCTC (CalculationLogic.CalculateSpecialCTC.cs,
        /// not built; the built CalculateCTC runs the BaseTaxCalc procedure) writes it, so it is
        /// locked and the category cells take its edit rule. Without income categories it gives
        /// exactly the grid of CreateNormalXML.
        /// </summary>
        public static async Task<GridResult> CreateSpecialXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int calcHeaderID, bool showFC, LockInfo lockInfo, string[] roles, bool returnCapexBreakdown)
        {
            // returnCapexBreakdown is not served: the one per-calculation capex breakdown (CalculationLogic.CalculationCreationOtherVersion.cs CalculateCapexDataForCTC, not built) looks categories up with FilterGroupLevelIncomeCategoryItem, which without the placeholder category matches every row of the group and throws on a calculation with categories.
            var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);
            // The list is passed as FetchHelper returns it. If the calculation has no categories,
            // every category loop runs zero times and cics.Count is 0, so the result is the same
            // as from CreateNormalXML.
            return await CreateCTCGridXML(db, serverVersionInfoService, calcHeaderID, showFC, lockInfo, roles, incomeCategories);
        }

        /// <summary>
        /// The grid of CreateNormalXML; given the calculation's income categories (as
        /// CreateSpecialXML passes them), it adds the per-category columns and cells described at
        /// CreateSpecialXML. Without categories (null or none) it builds the normal grid unchanged.
        /// </summary>
        private static async Task<GridResult> CreateCTCGridXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int calcHeaderID, bool showFC, LockInfo lockInfo, string[] roles, List<Framework.Model.Entities.CompanyIncomeCategory> incomeCategories)
        {
            var decimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            var exchangeRateDecimalPlaces = await GlobalLogic.GetExchangeRateDecimalPlaces(db);

            // The "CTC" calculation type is looked up once. Its CalculationTypeID limits the
            // comment, review comment and document lookups below to this calculation type within
            // the tax period.
            var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");
            var thisCalcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            // firstCalculation is sent as FirstCalculation and is one half of AllowClone, so
            // cloning is offered only on a first calculation whose data is also editable.
            var firstCalculation = await FetchHelper.IsFirstCalculation(db, thisCalcHeader);
            var thisCompany = await DatabaseSelector.SelectCompany(db, thisCalcHeader.CompanyId);
            var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, thisCalcHeader.TaxPeriodId);
            var thisTaxYear = DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);

            // These headers go into the result list as CTL and journal entries. The CTL entry is
            // built from both the company-level and the period-level header in one CopyFrom call.
            var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, thisCalcHeader.CompanyId);
            var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, thisCalcHeader.TaxPeriodId);
            var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);

            // The DDT, DISBS and GLR headers are selected by company and tax period. GLRAvailable
            // later tests GLRHeaderID != 0, so a header with ID 0 counts as no GLR.
            var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);
            var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);
            var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCompany.CompanyID, thisTaxPeriod.TaxPeriodID);

            var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
            // thisState supplies the state name shown in the options. The full calcStates list is
            // kept for the next period's state and for the review-comment rule.
            var thisState = calcStates.FilterItem(thisCalcHeader.CalculationStateId);

            var groups = await FetchHelper.SelectGroupsByCompany(db, thisCalcHeader.CompanyId);
            // A company may belong to at most one tax-payer group. With two or more, the error
            // from CreateMultiGroupTaxPayerError is thrown; with one, that group is taken; with
            // none, calcGroupsForCompany is null. The count runs first, so SingleOrDefault never
            // meets more than one row.
            var calcGroupsForCompany = db.CompanyGroup.Count(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer) > 1 ? throw CreateMultiGroupTaxPayerError(db, thisCompany.CompanyID) : db.CompanyGroup.Where(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer).Select(x => x.Group).SingleOrDefault();
            // isGroup is true only when this company is its group's designated entity. With no
            // tax-payer group the null-conditional gives null, which never equals the company ID,
            // so isGroup is false. Groups that CanSkipGroupForNonDesignatedEntity allows are then
            // left out.
            var isGroup = calcGroupsForCompany?.DesignatedEntityCompanyID == thisCompany.CompanyID;

            var calcGroupsForHeader = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderID);
            var calcItemsForHeader = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);
            // thisCTCItems holds every stored CTC row of the calculation: group totals, item rows
            // and their per-category rows. All group, item and category lookups below filter this
            // one list.
            var thisCTCItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
            // A null category list becomes an empty one, so cics.Count and every loop over cics
            // work without null checks.
            var cics = incomeCategories ?? new List<Framework.Model.Entities.CompanyIncomeCategory>();
            // Excel metadata and the worksheet mappings below are scoped to the tax period ("TP")
            // and to CTC items. A cell's CTCItemID picks its entries, and GetMappingDisplayInfo
            // uses them to decide whether the cell is shown as mapped.
            var excelMetas = DatabaseSelector.SelectExcelMetasByCalculationTypeAndID(db, "TP", thisTaxPeriod.TaxPeriodID).FilterByItemType("CTC");
            var calcComments = DatabaseSelector.SelectCalcCommentsByTaxPeriodAndCalcType(db, thisTaxPeriod.TaxPeriodID, calcType.CalculationTypeID);
            var calcReviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, thisTaxPeriod.TaxPeriodID, calcType.CalculationTypeID);
            var calcDocumentItems = DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalcType(db, thisTaxPeriod.TaxPeriodID, calcType.CalculationTypeID);
            // The previous period's items, groups and calculation items feed the changed-value
            // styling. An editable value with no match in the previous period, or with a different
            // value there, is drawn with the changed style.
            var prevTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
            var prevCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, prevTaxPeriod.TaxPeriodID);
            var prevCTCItems = DatabaseSelector.SelectCTCItems(db, prevCalcHeader.Id);
            var prevCalcGroupsForHeader = FetchHelper.SelectCalculationGroupsCTCByHeader(db, prevCalcHeader.Id);
            var prevCalcItemsForHeader = FetchHelper.SelectCalculationItemsCTCByHeader(db, prevCalcHeader.Id);
            // Only the next period's calculation state is used here. When its name is "Locked",
            // stateIsLocked becomes true, which blocks add and delete, locks item labels and is
            // sent as RolledBack.
            var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);
            var nextCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
            var nextCalculationState = calcStates.FilterItem(nextCalcHeader.CalculationStateId);

            // These two flags decide how the CTC_I group and its first two items are labelled,
            // hidden or locked further down.
            var isSouthAfricanJurisdictionCompany = AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);
            var calcGroupsForHeaderContainsLimitation = AssessableLossGeneralUtils.ContainsLimitationRow(calcGroupsForHeader, calcItemsForHeader);
            // When IsOCIEquityChangeApplicableToAccrualCalculation is true for this period, the
            // CTC_N row of a division uses the "Current tax" label. CTC_B items also show a short
            // income-statement destination.
            var allowIncomeStatementDestination = serverVersionInfoService.IsOCIEquityChangeApplicableToAccrualCalculation(thisTaxPeriod);

            // The local and functional currencies are those in force at the period's end date.
            // When both have the same currency ID, AllowFC is false even if a new rate exists.
            var companyLC = FetchHelper.SelectLC(db, thisCompany.CompanyID, thisTaxPeriod.EndDate);
            var localCurrency = DatabaseSelector.SelectCurrency(db, companyLC.CurrencyID);
            var companyFC = FetchHelper.SelectFC(db, thisCompany.CompanyID, thisTaxPeriod.EndDate);
            var functionalCurrency = DatabaseSelector.SelectCurrency(db, companyFC.CurrencyID);
            bool ratesSwapped = false;
            // FetchExchangeRate reports through ratesSwapped whether the stored rate is quoted the
            // other way round. The two description texts below are built to match.
            var exchangeRate = FetchHelper.FetchExchangeRate(db, thisTaxPeriod.TaxPeriodID, companyLC.CurrencyID, companyFC.CurrencyID, out ratesSwapped);

            string rateDescription;
            string swappedRateDescription;
            // With local ZAR and functional USD, an unswapped rate is described as "ZAR / USD" and
            // its swapped form as "USD / ZAR". When ratesSwapped is true the two texts trade
            // places. Each rate row later chooses one text by its own SwapOpening, SwapAverage or
            // SwapClosing flag.
            if (!ratesSwapped)
            {
                rateDescription = localCurrency.CurrencyCode + " / " + functionalCurrency.CurrencyCode;
                swappedRateDescription = functionalCurrency.CurrencyCode + " / " + localCurrency.CurrencyCode;
            }
            else
            {
                rateDescription = functionalCurrency.CurrencyCode + " / " + localCurrency.CurrencyCode;
                swappedRateDescription = localCurrency.CurrencyCode + " / " + functionalCurrency.CurrencyCode;
            }

            // The new-rate check uses the period's start date. Its result sets NewFCValid for the
            // toolbar and is one half of AllowFC.
            var isNewExchangeRateAvailable = await ManagerLogic.IsFCValid(db, thisTaxPeriod.StartDate);

            // The rendered workbook is fetched per tax period and user. Its hidden mapping sheet
            // supplies usedRows, which feeds both the "wcl" list and every GetMappingDisplayInfo
            // call below.
            var gridFileResult = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", thisTaxPeriod.TaxPeriodID, lockInfo.UserID);
            List<CellRange> usedRows = new List<CellRange>();
            var hiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(gridFileResult.RenderedWorkbook);
            usedRows = WorkbookUtils.GetUsedRows(hiddenMappingWorksheet);
            var worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", thisTaxPeriod.TaxPeriodID);
            // When the calculation has no fixed rebate, a new FixedRebate object is used. This
            // gives the later item comparison and the CopyFrom into the result list an object to
            // read.
            var fixedRebate = DatabaseSelector.SelectFixedRebatesByCalculation(db, calcHeaderID).FirstOrDefault() ?? new Framework.Model.Entities.FixedRebate();

            //NOTE: allow for retention of reviewers mode in gridView, based on the last rejected review request out of this taxPeriod.
            var reviewRequests = DatabaseSelector.SelectTaskHeadersSubmittedForReviewByCalculation(db, calcHeaderID);
            // Review requests with state type 8 are preferred, and those with state type 7 are
            // used only when there are none. The newest by DateCreated wins, and with no request
            // at all an empty TaskHeader is used.
            var filteredRequests = reviewRequests.Where(th => th.StateTypeID == 8).ToList();
            if (filteredRequests.Count == 0) filteredRequests = reviewRequests.Where(th => th.StateTypeID == 7).ToList();
            var lastReviewRequest = filteredRequests.OrderByDescending(th => th.DateCreated).ToList().FirstOrDefault() ?? new Framework.Model.Entities.TaskHeader();
            // The newest message with LinkType 1 is taken, failing that the newest active message,
            // and failing both an empty TaskMessage. The recipient lookup further down therefore
            // always has an object to read.
            var taskMessages = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, lastReviewRequest.TaskHeaderID);
            var lastTaskMessage = taskMessages.Where(tm => tm.LinkType == 1).OrderByDescending(tm => tm.DateCreated).ToList().FirstOrDefault();
            if (null == lastTaskMessage) lastTaskMessage = taskMessages.Where(tm => tm.Active == true).OrderByDescending(tm => tm.DateCreated).ToList().FirstOrDefault() ?? new Framework.Model.Entities.TaskMessage();

            // Both operands of & are evaluated. CBCAvailable is true only when CBC is valid at the
            // calculation's creation date and the company uses CBC.
            var cbcIsCurrentAndCompanyUsesCBC = ((await ManagerLogic.IsCBCValid(db, thisCalcHeader.DateCreated)) & thisCompany.UseCBC);
            var cbc = DatabaseSelector.SelectCBCByTaxPeriod(db, thisCalcHeader.TaxPeriodId);
            var groupForCBC = DatabaseSelector.SelectGroupForCBC(db);

            var newCICRate = await ManagerLogic.IsCICRateValid(db, thisCalcHeader.DateCreated);
            // Royalty is allowed only when it is valid at the creation date and the company uses
            // it. The same flag is passed to CanSkipGroupForIncomeCategories, so it also decides
            // which category groups appear.
            var newRoyaltyIsCurrentAndCompanyUsesRoyalty = await ManagerLogic.IsRoyaltyValid(db, thisCalcHeader.DateCreated) & thisCompany.UseRoyalty;

            // TBAvailable tests CreatedByUserID != 0 on the latest trial balance, so a record with
            // no creator counts as no trial balance.
            var trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", thisCalcHeader.TaxPeriodId);
            var royaltyAvailable = false;

            var stateIsLocked = nextCalculationState.StateName == "Locked";
            var lockedByMe = false;
            Framework.Model.Entities.Lock lockInformation = null;
            Framework.Model.Entities.User user = null;

            // editableState says whether the calculation data is locked and whether the user acts
            // as reviewer. The first decides whether GetLockInformation is asked for a lock; the
            // second sets isReviwer on the lock entry.
            var editableState = await GetCalculationEditableState(db, thisCalcHeader.Id, roles);

            bool calcDataEditable = false;
            // Without lock details, everything stays read-only: calcDataEditable, lockedByMe, the
            // lock record and the user keep their initial values. With details, editability starts
            // as lockedByMe.
            AccessLogic.LockInfoDetails lockInfoDetails = await AccessLogic.GetLockInformation(db, !editableState.CalculationDataLocked, lockInfo);
            if (lockInfoDetails != null)
            {
                lockedByMe = lockInfoDetails.LockedByMe;
                lockInformation = lockInfoDetails.LockInformation;
                user = lockInfoDetails.User;

                calcDataEditable = lockedByMe;
            }

            bool isOnlyCaptureOnlyPreparer = false;
            bool allowReviewComments = false;
            if (lockedByMe)
            {
                // Holding the lock is required but not enough. IsCalculationEditable then decides
                // editability from the calculation and the roles, and review comments are
                // considered only while this user holds the lock.
                calcDataEditable = IsCalculationEditable(db, calcHeaderID, roles);

                // Only a user whose single role is "Preparer (Capture Only)" gets this flag, which
                // locks group and item labels for them. Any second role leaves it false.
                if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)")) { isOnlyCaptureOnlyPreparer = true; }
                allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, thisCalcHeader.CalculationStateId, calcStates, calcReviewComments.Count);
            }

            string pctFormat = await GlobalLogic.CreatePercentageFormat(db);
            var xmlCalcType = new Data.CalcType { Value = "CTC", NumberFormat = await GlobalLogic.CreateNumberFormat(db) };
            xmlCalcType.PercentageFormat = pctFormat;
            xmlCalcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);
            var xmlLock = new Data.Lock();
            if (user != null) xmlLock.UserName = user.FirstName + " " + user.LastName;
            // The lock text is empty when the lock is the user's own. Otherwise LockLogic
            // describes the holder's lock, and the holder's name is first and last name joined by
            // a space.
            xmlLock.LockInfo = lockedByMe == true ? String.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation);
            xmlLock.LockExpiry = LockLogic.GetLockExpiry(lockInformation);
            xmlLock.isReviwer = editableState.Reviewer;
            xmlLock.LockedByMe = lockedByMe;

            xmlLock = InitHelper.CopyFrom(xmlLock, lockInformation);
            var xmlCalcOptions = new CTCCalcOptions();
            xmlCalcOptions.Editable = calcDataEditable;
            // The title combines company name and period description, for example "CTC - [A Ltd -
            // 2024]". Editable mirrors calcDataEditable, and RolledBack mirrors the next period's
            // Locked state.
            xmlCalcOptions.Title = "CTC - [" + thisCompany.CompanyName + " - " + thisTaxPeriod.Description + "]";
            xmlCalcOptions.State = thisState.StateName;
            xmlCalcOptions.RolledBack = stateIsLocked;
            //NOTE: This status updates the toolbar of the UI when changing the Exchange Rate
            xmlCalcOptions.NewFCValid = isNewExchangeRateAvailable;
            // AllowFC needs two different currencies and a valid new rate, since a
            // foreign-currency view is meaningless when local and functional currency are the
            // same.
            xmlCalcOptions.AllowFC = localCurrency.CurrencyID != functionalCurrency.CurrencyID & isNewExchangeRateAvailable;
            xmlCalcOptions.AllowReviewComments = allowReviewComments;
            // The availability flags test record IDs or creator IDs against zero, where zero means
            // the record is absent: GLR by header ID, TB by creator, CBC group by group ID.
            xmlCalcOptions.GLRAvailable = glrHeader.GLRHeaderID != 0;
            xmlCalcOptions.CBCAvailable = cbcIsCurrentAndCompanyUsesCBC;
            xmlCalcOptions.TBAvailable = trialBalance.CreatedByUserID != 0;
            xmlCalcOptions.AllowRoyalty = newRoyaltyIsCurrentAndCompanyUsesRoyalty;
            xmlCalcOptions.RoyaltyAvailable = royaltyAvailable;
            xmlCalcOptions.GroupsAvailable = groups.Count > 0;
            xmlCalcOptions.GroupCBCAvailable = groupForCBC.GroupID != 0;
            xmlCalcOptions.FirstCalculation = firstCalculation;
            xmlCalcOptions.AllowCICRate = newCICRate;
            // Cloning is offered only when the data is editable for this user and this is the
            // company's first calculation.
            xmlCalcOptions.AllowClone = calcDataEditable & firstCalculation;
            xmlCalcOptions.IncludeReviewStage = thisCompany.IncludeReviewStage;
            xmlCalcOptions.AllowIncomeStatementDestination = allowIncomeStatementDestination;
            var xmlCurrentCalculation = InitHelper.CopyFrom(new CurrentCalculation(), thisCalcHeader);
            var xmlTaxPeriod = InitHelper.CopyFrom(new Data.TaxPeriod(), thisTaxPeriod);
            var xmlTaxYear = InitHelper.CopyFrom(new Data.TaxYear(), thisTaxYear);
            var xmlCompany = InitHelper.CopyFrom(new Data.Company(), thisCompany);
            var xmlJournalHeader = InitHelper.CopyFrom(new Data.Journal(), journalHeader);

            // Every group of the company is listed under "gl", regardless of which calculation
            // groups are shown in the grid.
            var xmlGroupList = new XmlList("gl");
            foreach (var row in groups)
            {
                var group = InitHelper.CopyFrom(new Data.Group(), row);
                xmlGroupList.Add(group);
            }

            var xmlCTL = InitHelper.CopyFrom(new Data.CTL(), ctlHeader, ctlobHeader);
            var xmlDDT = InitHelper.CopyFrom(new Data.DDT(), ddtHeader);
            var xmlDISBS = InitHelper.CopyFrom(new Data.DISBS(), disbsHeader);
            var xmlGLR = InitHelper.CopyFrom(new Data.GLR(), glrHeader);
            var xmlLocalCurrency = InitHelper.CopyFrom((Data.Currency)new LocalCurrency(), localCurrency);
            var xmlFunctionalCurrency = InitHelper.CopyFrom((Data.Currency)new FunctionalCurrency(), functionalCurrency);

            // "cicl" holds one entry per income category, in the same order as the IC columns. For
            // a normal grid it is empty but still added to the results.
            var xmlCICListMetaData = new XmlList("cicl");
            foreach (var cic in cics)
            {
                xmlCICListMetaData.Add(InitHelper.CopyFrom(new Data.CompanyIncomeCategory(), cic));
            }

            var xmlWorksheet = new Data.Workbook { ID = gridFileResult.WorkbookId };
            var xmlCellList = new XmlList("wcl");
            // Only rows of the hidden mapping sheet that IsSpecialRowEmpty rejects are listed.
            // Each entry takes the row index as ID, the first cell's formula without its first
            // character as location (a formula "=Sheet1!B4" gives "Sheet1!B4"), and the second
            // cell's value as name.
            foreach (var row in usedRows)
            {
                if (!WorkbookUtils.IsSpecialRowEmpty(row))
                {
                    int rowIndex = row.TopRowIndex;
                    string sheetLocation = Convert.ToString(row[0, 0].Formula).Remove(0, 1);
                    string text = Convert.ToString(row[0, 1].Value);
                    var xmlCell = new WorksheetCell { ID = rowIndex, SheetLocation = sheetLocation, LocationName = text };
                    xmlCellList.Add(xmlCell);
                }
            }

            var xmlMappingList = new XmlList("wml");
            foreach (var row in worksheetMappings)
            {
                var worksheetMapping = InitHelper.CopyFrom(new Data.WorksheetMapping(), row);
                xmlMappingList.Add(worksheetMapping);
            }

            var xmlFixedRebate = InitHelper.CopyFrom(new Data.FixedRebate(), fixedRebate);

            // When the review request has no sender, the sender name is "RenveFen". Otherwise it
            // is the sender's first and last name from the user record.
            var xmlTaskHeader = InitHelper.CopyFrom(new Data.TaskHeader(), lastReviewRequest);
            if (lastReviewRequest.SenderID != null)
            {
                var sender = await DatabaseSelector.SelectUser(db, lastReviewRequest.SenderID.Value);
                xmlTaskHeader.SenderName = sender.FirstName + " " + sender.LastName;
            }
            else { xmlTaskHeader.SenderName = "RenveFen"; }
            // The recipient is looked up even for an empty header created when no review request
            // exists, and the message recipient likewise for an empty message.
            var recipient = await DatabaseSelector.SelectUser(db, lastReviewRequest.RecipientID);
            xmlTaskHeader.RecipientName = recipient.FirstName + " " + recipient.LastName;
            xmlTaskHeader.AssociatedCompanyID = thisCalcHeader.CompanyId;
            var xmlTaskMessage = InitHelper.CopyFrom(new Data.TaskMessage(), lastTaskMessage);
            var messageRecipient = await DatabaseSelector.SelectUser(db, lastTaskMessage.RecipientID);
            xmlTaskMessage.RecipientName = messageRecipient.FirstName + " " + messageRecipient.LastName;

            // The CBC entry carries the CBC group as a child, so the client receives both in one
            // element.
            var xmlCBC = InitHelper.CopyFrom(new Data.CBC(), cbc);
            var xmlGroupforCBC = InitHelper.CopyFrom(new Data.Group(), groupForCBC);
            xmlCBC.Children.Add(xmlGroupforCBC);

            #region Columns

            // Column indexes follow the order of adding: Item is 0, the three spacers are 1 to 3,
            // Total is 4, then one IC column per category, then six FC columns when showFC. With
            // two categories and FC shown, the IC columns are 5 and 6, FCTotal is 8 and FCRate is
            // 12.
            var xmlColumnList = new ColumnList();

            int columnIndex = 0;
            xmlColumnList.AddColumn<string>(columnIndex++, "Item", 300, Data.Grid.Column.ColumnTypes.String, 50, 10, null, null, null, null, true, true);
            xmlColumnList.AddColumn<string>(columnIndex++, "SpacerGeneralComment", 25, Data.Grid.Column.ColumnTypes.Image, 25, 25, null, "blank");
            xmlColumnList.AddColumn<string>(columnIndex++, "SpacerDocuments", 25, Data.Grid.Column.ColumnTypes.Image, 25, 25, null, "blank");
            xmlColumnList.AddColumn<string>(columnIndex++, "SpacerReviewComment", 25, Data.Grid.Column.ColumnTypes.Image, 25, 25, null, "blank");
            xmlColumnList.AddColumn<decimal>(columnIndex++, "Total", 75, Data.Grid.Column.ColumnTypes.String, 50, 10);
            // One column per income category, named by its ID (the client reads the cells by tag, not by column name).
            foreach (var cic in cics)
            {
                xmlColumnList.AddColumn<decimal>(columnIndex++, "IC" + cic.CompanyIncomeCategoryID, 75, Data.Grid.Column.ColumnTypes.String, 50, 10);
            }
            if (showFC)
            {
                xmlColumnList.AddColumn<string>(columnIndex++, "FCSpacer", 50, Data.Grid.Column.ColumnTypes.String, 50, 50);
                xmlColumnList.AddColumn<decimal>(columnIndex++, "FCTotal", 75, Data.Grid.Column.ColumnTypes.String, 50, 10);
                xmlColumnList.AddColumn<string>(columnIndex++, "FCSpacerRates", 40, Data.Grid.Column.ColumnTypes.String, 40, 40);
                xmlColumnList.AddColumn<string>(columnIndex++, "FCRateLabel", 50, Data.Grid.Column.ColumnTypes.String, 50, 50);
                xmlColumnList.AddColumn<string>(columnIndex++, "FCCurLabel", 70, Data.Grid.Column.ColumnTypes.String, 70, 70);
                xmlColumnList.AddColumn<decimal>(columnIndex++, "FCRate", 80, Data.Grid.Column.ColumnTypes.String, 80, 80);
            }

            #endregion Columns

            #region Rows

            // Row indexes come from rowIndex1, which advances only when a row is added. A skipped
            // group row never takes an index, so the indexes stay consecutive.
            var xmlRowList = new RowList();
            CellList xmlCellList1 = new CellList();

            int rowIndex1 = 0;
            xmlCellList1 = new CellList();
            var spreadsheetTitle = "Current Tax Calculation - [" + thisCompany.CompanyName + " - " + thisTaxPeriod.Description + "]";

            // The title cell receives xmlColumnList.Count, read after every column is added, so
            // the count includes the IC and FC columns. The title is row 0.
            xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("Item"), spreadsheetTitle, StyleName.Title, xmlColumnList.Count);
            xmlRowList.AddRow(rowIndex1++, null, true, true, true, null, null, null, null, null, xmlCellList1);

            xmlCellList1 = new CellList();
            // Row 1 is the header row. It has "Total - " plus the tax year description over Total,
            // each category's description over its IC column, and the same total text over FCTotal
            // when FC is shown.
            xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("Total"), @"Total - " + thisTaxYear.Description, StyleName.HeaderText, null, null, CellType.Header, -333);
            foreach (var cic in cics)
            {
                xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("IC" + cic.CompanyIncomeCategoryID), cic.CategoryDescription, StyleName.HeaderText, null, null, CellType.Header);
            }
            if (showFC)
            {
                xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("FCTotal"), @"Total - " + thisTaxYear.Description, StyleName.HeaderText, null, null, CellType.Header, -233);
            }
            xmlRowList.AddRow(rowIndex1++, null, true, true, true, null, null, null, null, null, xmlCellList1);

            int rateRowIndex = 0;
            var rateRows = new List<CellList>();
            // With FC shown, three rate rows are prepared: opening, average and closing, each with
            // a label, a direction text and the rate. They are not written as rows here. Their
            // cells are merged into the first rows the group loop writes, one per row.
            if (showFC)
            {
                var rateRow = new CellList();
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCRateLabel"), "OER", StyleName.HeaderText);
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCCurLabel"), exchangeRate.SwapOpening ? swappedRateDescription : rateDescription, null);
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCRate"), exchangeRate.OpeningRate, StyleName.ExchangeRate);
                rateRows.Add(rateRow);

                rateRow = new CellList();
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCRateLabel"), "AER", StyleName.HeaderText);
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCCurLabel"), exchangeRate.SwapAverage ? swappedRateDescription : rateDescription, null);
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCRate"), exchangeRate.AverageRate, StyleName.ExchangeRate);
                rateRows.Add(rateRow);

                rateRow = new CellList();
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCRateLabel"), "CER", StyleName.HeaderText);
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCCurLabel"), exchangeRate.SwapClosing ? swappedRateDescription : rateDescription, null);
                rateRow.AddCell(xmlColumnList.ColumnIndex("FCRate"), exchangeRate.ClosingRate, StyleName.ExchangeRate);
                rateRows.Add(rateRow);
            }

            // currentTaxRate starts at 0 and takes the CTC_V group's value when that group is
            // written. Only groups written after CTC_V show the real rate in their "[Tax Rate]"
            // text.
            decimal currentTaxRate = 0;
            // calcGroupHasItem stays false until the first shown group. That group gets the
            // currency row before it; every later group gets a spacer row instead.
            bool calcGroupHasItem = false;
            // The flags CalculateSpecialCTC derives for the income category groups (CTC_O to CTC_W);
            // royalty is newRoyaltyIsCurrentAndCompanyUsesRoyalty, the division the company's division check.
            var miningIncomeCategories = cics.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0);
            var anyIsolatedIncomeCategories = newCICRate && cics.Any(ic => ic.IsIsolated);
            var anyGoldMineIncomeCategories = cics.Any(ic => ic.MineTypeID == MineTypeEnum.Gold);
            // The stored row of one income category for a group (itemID null) or an item, matched on the
            // stored fields as FilterDetailItem matches them; an empty CTCItem when none is stored, the newest one of duplicates.
            Framework.Model.Entities.CTCItem IncomeCategoryRow(Framework.Model.Entities.CTCItem totalItem, int cicID)
            {
                // Among duplicates, the highest CTCItemID wins. A new CTCItem has CTCItemID 0,
                // which callers read as no stored category row, and then no cell is written.
                return thisCTCItems.Where(x => x.CalculationGroupID == totalItem.CalculationGroupID && x.CalculationItemID == totalItem.CalculationItemID && x.CompanyIncomeCategoryID == cicID).OrderByDescending(x => x.CTCItemID).FirstOrDefault() ?? new Framework.Model.Entities.CTCItem();
            }
            // A category value cell: editable under the rule the row's total has in the normal grid
            // (tagged Amount by its own CTC item, mapped cells shown as mapped), otherwise locked.
            void AddIncomeCategoryCell(CellList cells, Framework.Model.Entities.CompanyIncomeCategory cic, Framework.Model.Entities.CTCItem cicItem, bool editable, StyleName lockedStyle, CellType lockedType)
            {
                // The IC column is found by the same "IC" plus category ID name used when the
                // columns were added.
                int cicColumn = xmlColumnList.ColumnIndex("IC" + cic.CompanyIncomeCategoryID);
                if (editable)
                {
                    // In the editable case the mapping info decides how the cell is drawn. When
                    // Item1 is true, the cell takes the style, lock state and values the info
                    // returns; otherwise it is a plain editable amount tagged with its own CTC
                    // item ID.
                    var cicDisplayValues = GlobalLogic.GetMappingDisplayInfo(true, StyleName.CellTabStopEditable, excelMetas.FilterByItemTypeSubtypeAndID("CTC", string.Empty, cicItem.CTCItemID), worksheetMappings.FilterDetail("CTC", string.Empty, cicItem.CTCItemID), usedRows, pctFormat);
                    if (cicDisplayValues.Item1)
                        cells.AddCell(cicColumn, cicItem.CalculationValue, cicDisplayValues.Item3, null, null, CellType.Amount, cicItem.CTCItemID, cicDisplayValues.Item2, cicDisplayValues.Item5, null, cicDisplayValues.Item4);
                    else
                        cells.AddCell(cicColumn, cicItem.CalculationValue, StyleName.CellTabStopEditable, null, null, CellType.Amount, cicItem.CTCItemID, false);
                }
                else
                {
                    // Locked cells use the style and cell type the caller passes, so a group's
                    // category cell can be a FormulaSum while item category cells stay Amounts.
                    cells.AddCell(cicColumn, cicItem.CalculationValue, lockedStyle, null, null, lockedType, cicItem.CTCItemID, true);
                }
            }
            // Groups are written in the order FetchHelper returns them. That order fixes the row
            // order and which group texts see the CTC_V rate.
            foreach (var calcGroup in calcGroupsForHeader)
            {
                bool skipGroup = false;
                // With categories, the skip rule also weighs the mining, division, isolated,
                // royalty and gold flags; without them a separate rule applies. A group is shown
                // when its rule says it cannot be skipped and it is not dropped by the
                // non-designated-entity check.
                if (cics.Count > 0 ? !CanSkipGroupForIncomeCategories(calcGroup, miningIncomeCategories, thisCompany.IsCompanyDivision(thisTaxPeriod), anyIsolatedIncomeCategories, newRoyaltyIsCurrentAndCompanyUsesRoyalty, anyGoldMineIncomeCategories) : !CanSkipGroupForNoIncomeCategories(calcGroup))
                {
                    if ((isGroup || !CanSkipGroupForNonDesignatedEntity(calcGroup)))
                    {
                        // ctcItem is the group's total row, without item or category. Its ID tags
                        // the group's label, icons and total, and its group and item IDs key the
                        // category lookup.
                        var ctcItem = thisCTCItems.FilterGroupLevelTotalItem(calcGroup.CalculationGroupID);
                        // The group's stored per-category rows; where there are any, the group total is their sum, so it is shown locked.
                        var groupCICItems = cics.Select(cic => IncomeCategoryRow(ctcItem, cic.CompanyIncomeCategoryID)).ToList();
                        // A group has category cells when at least one category row is stored,
                        // detected by a non-zero ID. Its total then takes the locked FormulaSum
                        // branch below, even when the group allows edits.
                        bool groupHasCICCells = groupCICItems.Any(x => x.CTCItemID != 0);

                        // Before each group after the first, a spacer row is written. With FC
                        // shown and rate rows left, the spacer carries the next rate. For example,
                        // the first group row takes the opening rate, the spacer before the second
                        // group the average rate, and the second group row the closing rate.
                        if (calcGroupHasItem)
                        {
                            if (showFC)
                            {
                                if (rateRowIndex < rateRows.Count)
                                {
                                    xmlCellList1 = new CellList();
                                    xmlCellList1.AddRange(rateRows[rateRowIndex++]);
                                    xmlRowList.AddRow(rowIndex1++, null, true, null, true, null, null, null, null, null, xmlCellList1);
                                }
                                else
                                    xmlRowList.AddRow(rowIndex1++, null, true, null, null, null, null, null, null, null, null);
                            }
                            else
                                xmlRowList.AddRow(rowIndex1++, null, true, null, null, null, null, null, null, null, null);
                        }
                        else
                        {
                            xmlCellList1 = new CellList();
                            // The currency row shows the local currency code over Total and over
                            // every IC column, and the functional code over FCTotal when FC is
                            // shown.
                            xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("Total"), localCurrency.CurrencyCode, StyleName.CurrencyHeader);
                            foreach (var cic in cics)
                            {
                                xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("IC" + cic.CompanyIncomeCategoryID), localCurrency.CurrencyCode, StyleName.CurrencyHeader);
                            }
                            if (showFC)
                                xmlCellList1.AddCell<string>(xmlColumnList.ColumnIndex("FCTotal"), functionalCurrency.CurrencyCode, StyleName.CurrencyHeader);
                            xmlRowList.AddRow(rowIndex1++, null, true, true, true, null, null, null, null, null, xmlCellList1);
                            calcGroupHasItem = true;
                        }

                        xmlCellList1 = new CellList();

                        // For a division company, CTC_N gets a fixed, always-locked label chosen
                        // by allowIncomeStatementDestination. The CTC_I skip rules below never
                        // apply to it.
                        if (string.Equals(calcGroup.GroupCode, "CTC_N", StringComparison.Ordinal) && thisCompany.IsCompanyDivision(thisTaxPeriod))
                        {
                            xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Item"), allowIncomeStatementDestination ? "Current tax / (divisional loss)" : "Income tax payable / (divisional loss)", StyleName.CellBold, null, null, CellType.String, ctcItem.CTCItemID, true);
                        }
                        else
                        {
                            // "[Tax Rate]" is replaced by currentTaxRate in the percentage format
                            // plus "%". With a rate of 27 and a two-decimal format, the text reads
                            // "27.00%".
                            var displayText = calcGroup.DisplayText.Replace("[Tax Rate]", currentTaxRate.ToString(pctFormat) + "%");
                            // Under the South African check plus a limitation row, CTC_I is
                            // labelled as an allowed adjustment for the designated entity and as
                            // allowed otherwise. A division that is not the designated entity
                            // hides the row. Without the South African check, a limitation row
                            // alone hides the group row.
                            if (calcGroup.GroupCode == "CTC_I")
                            {
                                if (isSouthAfricanJurisdictionCompany && calcGroupsForHeaderContainsLimitation)
                                {
                                    displayText = isGroup ? "Assessable loss allowed adjustment" : "Assessable loss allowed";
                                    if (thisCompany.IsCompanyDivision(thisTaxPeriod) && !isGroup)
                                    {
                                        skipGroup = true;
                                    }
                                }
                                else
                                {
                                    if (calcGroupsForHeaderContainsLimitation)
                                    {
                                        skipGroup = true;
                                    }
                                    displayText = "Assessable loss brought forward";
                                }
                            }

                            // A skipped group still runs the rest of this block. Only its label,
                            // total and row are left out, and its item rows below are still
                            // written.
                            if (!skipGroup)
                            {
                                xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Item"), displayText, StyleName.CellBold, null, null, CellType.Genericlable, ctcItem.CTCItemID, !calcDataEditable | stateIsLocked | isOnlyCaptureOnlyPreparer);
                            }
                        }

                        //Check general comments
                        bool hasGeneral = false;
                        // A general comment counts as present when the matched comment has a
                        // non-zero CreatedByUserID. Its icon goes in the spacer column, tagged
                        // with the group's CTC item ID, and the flag feeds the annotation.
                        if (calcComments.FilterByCalculationGroup(calcGroup.CalculationGroupID).CreatedByUserID != 0)
                        {
                            hasGeneral = true;
                            xmlCellList1.AddCell(xmlColumnList.ColumnIndex("SpacerGeneralComment"), "comment", null, null, null, CellType.Comments, ctcItem.CTCItemID);
                        }

                        //Check attachments
                        bool hasAttachments = false;
                        if (calcDocumentItems.FilterByCalculationGroup(calcGroup.CalculationGroupID).Count > 0)
                        {
                            hasAttachments = true;
                            xmlCellList1.AddCell(xmlColumnList.ColumnIndex("SpacerDocuments"), "attachment", null, null, null, CellType.Attachments, ctcItem.CTCItemID);
                        }

                        //Check review comments
                        bool hasReview = false;
                        // The review icon reads "comments_closed" once the group's review comment
                        // is closed, so the client can show open and closed threads differently.
                        var thisReviewComments = calcReviewComments.FilterByGroup(ctcItem.CalculationGroupID);
                        if (thisReviewComments.CreatedByUserID != 0)
                        {
                            hasReview = true;
                            string reviewText = "comments";
                            if (thisReviewComments.IsClosed)
                            {
                                reviewText = "comments_closed";
                            }
                            xmlCellList1.AddCell(xmlColumnList.ColumnIndex("SpacerReviewComment"), reviewText, null, null, null, CellType.ReviewComments, ctcItem.CTCItemID);
                        }

                        //Value
                        if (calcGroup.AllowEdit && !groupHasCICCells)
                        {
                            StyleName styleValue = calcDataEditable ? StyleName.CellTabStopEditable : StyleName.Cell1RightReadOnly;
                            if (calcDataEditable)
                            {
                                // A different tax year in the previous period, or a previous
                                // period without items, marks any non-zero value as changed.
                                // Otherwise the value is compared with the previous item matched
                                // by group, item and category, falling back to the previous group
                                // with the same code. For example, 100 before and 120 now is
                                // changed; 100 and 100 is not.
                                if (prevTaxPeriod.TaxYearID != thisTaxPeriod.TaxYearID)
                                {
                                    if (ctcItem.CalculationValue != 0)
                                    {
                                        styleValue = StyleName.CellTabStopEditableChanged;
                                    }
                                }
                                else if (prevCTCItems.Count == 0)
                                {
                                    if (ctcItem.CalculationValue != 0)
                                    {
                                        styleValue = StyleName.CellTabStopEditableChanged;
                                    }
                                }
                                else
                                {
                                    var prevCTCItem = prevCTCItems.FilterDetailItem(ctcItem.CalculationGroupID, ctcItem.CalculationItemID, ctcItem.CompanyIncomeCategoryID);
                                    if (prevCTCItem.CreatedByUserID == 0)
                                    {
                                        var prevCalcGroup = prevCalcGroupsForHeader.FilterByCode(calcGroup.GroupCode);
                                        prevCTCItem = prevCTCItems.FilterDetailItem(prevCalcGroup.CalculationGroupID, ctcItem.CalculationItemID, ctcItem.CompanyIncomeCategoryID);
                                    }

                                    if (prevCTCItem.CreatedByUserID == 0 || prevCTCItem.CalculationValue != ctcItem.CalculationValue)
                                    {
                                        styleValue = StyleName.CellTabStopEditableChanged;
                                    }
                                }
                            }

                            // The mapping info is computed from calcDataEditable and the style
                            // chosen above. When Item1 is true, its own style and lock state
                            // replace those set by the CTC_I check below.
                            var excelMetaWithValue = excelMetas.FilterByItemTypeSubtypeAndID("CTC", string.Empty, ctcItem.CTCItemID);
                            var mapping = worksheetMappings.FilterDetail("CTC", string.Empty, ctcItem.CTCItemID);
                            var displayValues = GlobalLogic.GetMappingDisplayInfo(calcDataEditable, styleValue, excelMetaWithValue, mapping, usedRows, pctFormat);

                            var editable = calcDataEditable;
                            // Under the South African check with a limitation row, the CTC_I total
                            // is locked in Cell1Right. This affects only a total not shown as
                            // mapped, because displayValues was taken before.
                            if (calcGroup.GroupCode == "CTC_I" & isSouthAfricanJurisdictionCompany & calcGroupsForHeaderContainsLimitation)
                            {
                                editable = false;
                                styleValue = StyleName.Cell1Right;
                            }

                            if (!skipGroup)
                            {
                                if (displayValues.Item1)
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Total"), ctcItem.CalculationValue, displayValues.Item3, null, null, CellType.Amount, ctcItem.CTCItemID, displayValues.Item2, displayValues.Item5, null, displayValues.Item4);
                                else
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Total"), ctcItem.CalculationValue, styleValue, null, null, CellType.Amount, ctcItem.CTCItemID, !editable);
                            }
                        }
                        else
                        {
                            // Locked totals are FormulaSum cells. CTC_V is drawn light red, and
                            // its value becomes currentTaxRate for the groups that follow.
                            var styleValue = StyleName.Cell1Right;
                            if (calcGroup.GroupCode == "CTC_V")
                            {
                                styleValue = StyleName.Cell1RightLIGHTRED;
                            }

                            xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Total"), ctcItem.CalculationValue, styleValue, null, null, CellType.FormulaSum, ctcItem.CTCItemID, true);

                            if (calcGroup.GroupCode == "CTC_V")
                            {
                                currentTaxRate = ctcItem.CalculationValue;
                            }
                        }

                        // A category cell takes the edit rule the group total has in the normal grid.
                        for (int ci = 0; ci < cics.Count; ci++)
                        {
                            // groupCICItems and cics share indexes, and only stored rows get a
                            // cell. cicEditable repeats the total's rule from the normal grid. The
                            // locked style is light red for CTC_V, read-only for editable groups
                            // and Cell1Right otherwise, and the cell type is Amount only for
                            // editable groups.
                            if (groupCICItems[ci].CTCItemID != 0)
                            {
                                bool cicEditable = calcGroup.AllowEdit && calcDataEditable && !(calcGroup.GroupCode == "CTC_I" & isSouthAfricanJurisdictionCompany & calcGroupsForHeaderContainsLimitation);
                                var cicLockedStyle = calcGroup.GroupCode == "CTC_V" ? StyleName.Cell1RightLIGHTRED : calcGroup.AllowEdit ? StyleName.Cell1RightReadOnly : StyleName.Cell1Right;
                                AddIncomeCategoryCell(xmlCellList1, cics[ci], groupCICItems[ci], cicEditable, cicLockedStyle, calcGroup.AllowEdit ? CellType.Amount : CellType.FormulaSum);
                            }
                        }

                        if (showFC)
                        {
                            // The FC total is always a locked FormulaSum. It is read-only for
                            // editable groups, Cell1Right for others and light red for CTC_V, and
                            // it also carries the next rate row if one is left.
                            var fcStyleValue = calcGroup.AllowEdit ? StyleName.Cell1RightReadOnly : StyleName.Cell1Right;
                            if (calcGroup.GroupCode == "CTC_V")
                            {
                                fcStyleValue = StyleName.Cell1RightLIGHTRED;
                            }

                            xmlCellList1.AddCell(xmlColumnList.ColumnIndex("FCTotal"), ctcItem.FCCalculationValue, fcStyleValue, null, null, CellType.FormulaSum, ctcItem.CTCItemID, true);

                            if (rateRowIndex < rateRows.Count)
                            {
                                xmlCellList1.AddRange(rateRows[rateRowIndex++]);
                            }
                        }

                        //Annotation
                        bool addComments = false;
                        bool addDocuments = false;

                        // Any of the four preparer, reviewer and approver roles may add comments
                        // and documents. Reviewers, approvers and external reviewers may add
                        // review comments; preparers may do so only where a review comment already
                        // exists.
                        if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            addComments = true;
                            addDocuments = true;
                        }

                        bool addreviewComments = false;

                        if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
                        {
                            addreviewComments = true;
                        }
                        else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                        {
                            if (hasReview)
                            {
                                addreviewComments = true;
                            }
                        }

                        var annotation = new Data.Annotation { Comments = hasGeneral, AddComments = addComments, Documents = hasAttachments, AddDocuments = addDocuments, ReviewComments = hasReview, AddReviewComments = addreviewComments };
                        AddDelete addDeleteItem = null;
                        // A group row gets an Add action only when the group allows children, the
                        // user is a preparer, reviewer or approver, and the next period is not
                        // locked. Otherwise the add-delete entry is null.
                        if (calcGroup.AllowChildren)
                        {
                            bool allowAddDelete = false;
                            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                            {
                                allowAddDelete = true;
                            }
                            addDeleteItem = new AddDelete { Add = !stateIsLocked & allowAddDelete == true };
                        }
                        bool skipCTCItem = false;
                        // CTC_A and CTC_B are flagged to skip validation. For CTC_M, EnforceSign
                        // is set on the group object itself, so its item rows below also read it
                        // as true.
                        if (calcGroup.GroupCode == "CTC_A" || calcGroup.GroupCode == "CTC_B")
                        {
                            skipCTCItem = true;
                        }
                        if (calcGroup.GroupCode == "CTC_M")
                        {
                            calcGroup.EnforceSign = true;
                        }
                        var validate = new Data.Validate { Skip = skipCTCItem, EnforceSign = calcGroup.EnforceSign, NegativeNumbers = calcGroup.NegativeNumbers };

                        var dValues = new XmlList("d");
                        dValues.Add(annotation);
                        dValues.Add(addDeleteItem);
                        dValues.Add(validate);

                        // The group row carries the group ID and code, with the annotation,
                        // add-delete and validation entries as its children.
                        if (!skipGroup)
                        {
                            xmlRowList.AddRow(rowIndex1++, null, true, null, true, ctcItem.CalculationGroupID, calcGroup.GroupCode, null, null, null, xmlCellList1, null, children: dValues);
                        }

                        //Values
                        if (calcGroup.GroupCode != "CTC_V")
                        {
                            var ctcItemsForGroup = thisCTCItems.FilterTotalColumnItems(ctcItem.CalculationGroupID);
                            // Items are ordered by their calculation item's Sequence through a
                            // SortedList. Two items of one group with the same sequence would make
                            // Add throw, so sequences must be unique within a group.
                            var ctcFilteredItemsForGroup = new SortedList<int, Framework.Model.Entities.CTCItem>();

                            foreach (var item in ctcItemsForGroup)
                            {
                                var thisCalcItem = calcItemsForHeader.FilterItem(item.CalculationItemID);
                                ctcFilteredItemsForGroup.Add(thisCalcItem.Sequence, item);
                            }

                            foreach (var sortedItem in ctcFilteredItemsForGroup)
                            {
                                var thisCTCItem = sortedItem.Value;
                                var calcItem = calcItemsForHeader.FilterItem(thisCTCItem.CalculationItemID);
                                // itemCICItems is aligned with cics by index, like groupCICItems,
                                // and holds each category's stored row for this item.
                                var itemCICItems = cics.Select(cic => IncomeCategoryRow(thisCTCItem, cic.CompanyIncomeCategoryID)).ToList();
                                xmlCellList1 = new CellList();
                                // The fixed-rebate item gets a suffix with the rebate percentage,
                                // and its value is locked below.
                                bool ctcActiveItem = fixedRebate.CalculationItemID == calcItem.CalculationItemID;
                                string displayTextCTCItem = calcItem.DisplayText;
                                CellType ctcItemCellType = CellType.Description;
                                // This value decides only whether the label is locked. The value
                                // cell's editability is worked out again further down.
                                bool isEditable = calcDataEditable & !stateIsLocked & !isOnlyCaptureOnlyPreparer;

                                StyleName? ctcItemStyleName = null;
                                // When CTC_I has a limitation row and the company fails the South
                                // African check, or is a non-designated division, item 1 becomes
                                // the bold, locked "Assessable loss brought forward" label and
                                // item 2 is dropped entirely. Otherwise item 2 is labelled
                                // "Assessable loss limitation".
                                if (calcGroup.GroupCode == "CTC_I" && calcGroupsForHeaderContainsLimitation)
                                {
                                    if (calcItem.Sequence == 1)
                                    {
                                        if (!isSouthAfricanJurisdictionCompany || (!isGroup && thisCompany.IsCompanyDivision(thisTaxPeriod)))
                                        {
                                            isEditable = false;
                                            ctcItemStyleName = StyleName.CellBold;
                                            displayTextCTCItem = "Assessable loss brought forward";
                                            ctcItemCellType = CellType.String;
                                        }
                                    }

                                    if (calcItem.Sequence == 2)
                                    {
                                        if (!isSouthAfricanJurisdictionCompany || (!isGroup && thisCompany.IsCompanyDivision(thisTaxPeriod)))
                                        {
                                            continue;
                                        }

                                        displayTextCTCItem = "Assessable loss limitation";
                                    }
                                }

                                string destinationText = null;
                                // Only CTC_B items, and only when the income-statement destination
                                // applies, show their destination, shortened from the enum
                                // description.
                                if (calcGroup.GroupCode == "CTC_B" && allowIncomeStatementDestination)
                                {
                                    destinationText = CTCLogic.ShortIncomeStatementText(thisCTCItem.Destination.AsString(EnumFormat.Description));
                                }

                                if (ctcActiveItem)
                                {
                                    // With a rebate percentage of 10 and a two-decimal format, the
                                    // label gains " (Fixed: 10.00%)".
                                    displayTextCTCItem += " (Fixed: " + fixedRebate.Percentage.ToString(pctFormat) + "%)";
                                }

                                xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Item"), displayTextCTCItem, ctcItemStyleName, null, null, ctcItemCellType, thisCTCItem.CTCItemID, !isEditable, null, null, destinationText);

                                //Check comments
                                bool hasGeneralDetail = false;
                                // Item-level comments, attachments and review comments are matched
                                // by group and item, unlike the group row, which matches by group
                                // only.
                                if (calcComments.FilterByCalculationGroupAndItem(thisCTCItem.CalculationGroupID, thisCTCItem.CalculationItemID).CreatedByUserID != 0)
                                {
                                    hasGeneralDetail = true;
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("SpacerGeneralComment"), "comment", null, null, null, CellType.Comments, thisCTCItem.CTCItemID);
                                }

                                //Check attachments
                                bool hasAttachmentsDetail = false;
                                if (calcDocumentItems.FilterByCalculationItem(thisCTCItem.CalculationGroupID, thisCTCItem.CalculationItemID).Count > 0)
                                {
                                    hasAttachmentsDetail = true;
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("SpacerDocuments"), "attachment", null, null, null, CellType.Attachments, thisCTCItem.CTCItemID);
                                }

                                //Check review comments
                                bool hasReviewDetail = false;
                                var thisReviewDetailComments = calcReviewComments.FilterByItem(thisCTCItem.CalculationGroupID, thisCTCItem.CalculationItemID);
                                if (thisReviewDetailComments.CreatedByUserID != 0)
                                {
                                    hasReviewDetail = true;
                                    string reviewText = "comments";
                                    if (thisReviewDetailComments.IsClosed)
                                    {
                                        reviewText = "comments_closed";
                                    }
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("SpacerReviewComment"), reviewText, null, null, null, CellType.ReviewComments, thisCTCItem.CTCItemID);
                                }

                                // The value is editable when the data is editable, except for the
                                // fixed-rebate item and items whose AllowEdit is false.
                                isEditable = calcDataEditable;
                                if (ctcActiveItem)
                                {
                                    isEditable = false;
                                }
                                else if (!calcItem.AllowEdit)
                                {
                                    isEditable = false;
                                }

                                var ctcItemStyleValue = isEditable ? StyleName.CellTabStopEditable : StyleName.Cell1RightReadOnly;

                                if (isEditable)
                                {
                                    // The same changed-value rules as for groups apply. The
                                    // previous item is searched in four steps: same group and
                                    // item; same group and the prior item with the same template
                                    // code and no footnote; the previous group with the same code
                                    // and the same item; then that group with the prior item.
                                    if (prevTaxPeriod.TaxYearID != thisTaxPeriod.TaxYearID)
                                    {
                                        if (thisCTCItem.CalculationValue != 0)
                                        {
                                            ctcItemStyleValue = StyleName.CellTabStopEditableChanged;
                                        }
                                    }
                                    else if (prevCTCItems.Count == 0)
                                    {
                                        if (thisCTCItem.CalculationValue != 0)
                                        {
                                            ctcItemStyleValue = StyleName.CellTabStopEditableChanged;
                                        }
                                    }
                                    else
                                    {
                                        var priorCalcItem = prevCalcItemsForHeader.Where(a => (a.TemplateItemCode == calcItem.TemplateItemCode) & a.FootNote == null).FirstOrDefault() ?? new Framework.Model.Entities.CalculationItem();
                                        var prevCalcGroup = prevCalcGroupsForHeader.FilterByCode(calcGroup.GroupCode);

                                        var prevCTCItem = prevCTCItems.FilterDetailItem(thisCTCItem.CalculationGroupID, thisCTCItem.CalculationItemID, thisCTCItem.CompanyIncomeCategoryID);
                                        if (prevCTCItem.CreatedByUserID == 0)
                                            prevCTCItem = prevCTCItems.FilterDetailItem(thisCTCItem.CalculationGroupID, priorCalcItem.CalculationItemID, thisCTCItem.CompanyIncomeCategoryID);
                                        if (prevCTCItem.CreatedByUserID == 0)
                                            prevCTCItem = prevCTCItems.FilterDetailItem(prevCalcGroup.CalculationGroupID, thisCTCItem.CalculationItemID, thisCTCItem.CompanyIncomeCategoryID);
                                        if (prevCTCItem.CreatedByUserID == 0)
                                            prevCTCItem = prevCTCItems.FilterDetailItem(prevCalcGroup.CalculationGroupID, priorCalcItem.CalculationItemID, thisCTCItem.CompanyIncomeCategoryID);

                                        if (prevCTCItem.CreatedByUserID == 0 || prevCTCItem.CalculationValue != thisCTCItem.CalculationValue)
                                        {
                                            ctcItemStyleValue = StyleName.CellTabStopEditableChanged;
                                        }
                                    }
                                }
                                var excelMetaWithValue2 = excelMetas.FilterByItemTypeSubtypeAndID("CTC", string.Empty, thisCTCItem.CTCItemID);
                                var mapping2 = worksheetMappings.FilterDetail("CTC", string.Empty, thisCTCItem.CTCItemID);
                                var displayValues2 = GlobalLogic.GetMappingDisplayInfo(isEditable, ctcItemStyleValue, excelMetaWithValue2, mapping2, usedRows, pctFormat);

                                // These CTC_I overrides come after the mapping info, so they
                                // change only an unmapped total. Item 1 follows calcDataEditable;
                                // item 2 is always read-only.
                                if (calcGroup.GroupCode == "CTC_I" && calcGroupsForHeaderContainsLimitation)
                                {
                                    if (calcItem.Sequence == 1)
                                    {
                                        isEditable = calcDataEditable;
                                        if (isEditable == true)
                                        {
                                            ctcItemStyleValue = StyleName.CellTabStopEditable;
                                        }
                                        else
                                        {
                                            ctcItemStyleValue = StyleName.Cell1RightReadOnly;
                                        }
                                    }

                                    if (calcItem.Sequence == 2)
                                    {
                                        isEditable = false;
                                        ctcItemStyleValue = StyleName.Cell1RightReadOnly;
                                    }
                                }
                                // With category cells the item total is their sum: it is locked and its edit rule goes to the category cells.
                                bool itemCICEditable = isEditable;
                                if (itemCICItems.Any(x => x.CTCItemID != 0))
                                {
                                    isEditable = false;
                                    ctcItemStyleValue = StyleName.Cell1RightReadOnly;
                                    displayValues2 = GlobalLogic.GetMappingDisplayInfo(false, ctcItemStyleValue, excelMetaWithValue2, mapping2, usedRows, pctFormat);
                                }
                                // The total cell takes the style and lock state from the mapping
                                // info when it is shown as mapped, and otherwise from the style
                                // and editability worked out above.
                                if (displayValues2.Item1)
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Total"), thisCTCItem.CalculationValue, displayValues2.Item3, null, null, CellType.Amount, thisCTCItem.CTCItemID, displayValues2.Item2, displayValues2.Item5, null, displayValues2.Item4);
                                else
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("Total"), thisCTCItem.CalculationValue, ctcItemStyleValue, null, null, CellType.Amount, thisCTCItem.CTCItemID, !isEditable);

                                for (int ci = 0; ci < cics.Count; ci++)
                                {
                                    if (itemCICItems[ci].CTCItemID != 0)
                                    {
                                        AddIncomeCategoryCell(xmlCellList1, cics[ci], itemCICItems[ci], itemCICEditable, StyleName.Cell1RightReadOnly, CellType.Amount);
                                    }
                                }

                                // The item's FC value is always a locked, read-only FormulaSum
                                // cell.
                                if (showFC)
                                {
                                    xmlCellList1.AddCell(xmlColumnList.ColumnIndex("FCTotal"), thisCTCItem.FCCalculationValue, StyleName.Cell1RightReadOnly, null, null, CellType.FormulaSum, thisCTCItem.CTCItemID, true);
                                }

                                //Annotation
                                bool addCommentsDetail = false;
                                bool addDocumentsDetail = false;

                                if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                                {
                                    addCommentsDetail = true;
                                    addDocumentsDetail = true;
                                }

                                bool addreviewCommentsDetail = false;
                                if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
                                {
                                    addreviewCommentsDetail = true;
                                }
                                else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                                {
                                    if (hasReviewDetail)
                                    {
                                        addreviewCommentsDetail = true;
                                    }
                                }

                                annotation = new Data.Annotation { Comments = hasGeneralDetail, AddComments = addCommentsDetail, Documents = hasAttachmentsDetail, AddDocuments = addDocumentsDetail, ReviewComments = hasReviewDetail, AddReviewComments = addreviewCommentsDetail };

                                // Unlike group rows, item rows offer both Add and Delete, under
                                // the same role and next-period lock conditions.
                                addDeleteItem = null;
                                if (calcGroup.AllowChildren)
                                {
                                    bool allowAddDelete = false;
                                    if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                                    {
                                        allowAddDelete = true;
                                    }
                                    addDeleteItem = new AddDelete { Add = !stateIsLocked & allowAddDelete == true, Delete = !stateIsLocked & allowAddDelete == true };
                                }

                                bool moveUp = false;
                                bool moveDown = false;

                                // Move up is offered unless the item is first by sequence in its
                                // group. Move down is offered when Sequence is above 0 and below
                                // the item count. With sequences 1, 2 and 3, the first can move
                                // down only, the second both ways and the third up only.
                                if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                                {
                                    var calcItems = calcItemsForHeader.FilterByGroup(thisCTCItem.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                                    if (calcItems.Count > 0)
                                    {
                                        moveUp = calcItem.CalculationItemID != calcItems[0].CalculationItemID;
                                    }

                                    if ((calcItem.Sequence > 0 && calcItem.Sequence < calcItems.Count))
                                    {
                                        moveDown = true;
                                    }
                                }

                                var move = new Data.Move { Up = moveUp, Down = moveDown };

                                // Validation is set exactly as for the group row: CTC_A and CTC_B
                                // skip it, and CTC_M enforces the sign.
                                skipCTCItem = false;
                                if (calcGroup.GroupCode == "CTC_A" || calcGroup.GroupCode == "CTC_B")
                                {
                                    skipCTCItem = true;
                                }

                                if (calcGroup.GroupCode == "CTC_M")
                                {
                                    calcGroup.EnforceSign = true;
                                }

                                validate = new Data.Validate { Skip = skipCTCItem, EnforceSign = calcGroup.EnforceSign, NegativeNumbers = calcGroup.NegativeNumbers };

                                dValues = new XmlList("d");
                                dValues.Add(annotation);
                                dValues.Add(addDeleteItem);
                                dValues.Add(move);
                                dValues.Add(validate);

                                // The item row carries group ID, code, item ID and sequence, with
                                // annotation, add-delete, move and validation as children.
                                // CalculationItemID.Value needs a non-null item ID.
                                xmlRowList.AddRow(rowIndex1++, null, true, null, true, thisCTCItem.CalculationGroupID, calcGroup.GroupCode, thisCTCItem.CalculationItemID.Value, calcItem.Sequence, null, xmlCellList1, null, children: dValues);
                            }
                        }
                    }
                }
            }

            // Both lists are sorted by index before the grid is assembled.
            xmlColumnList.Sort();
            xmlRowList.Sort();

            #endregion Rows

            // One heading column is the Item column, and the two heading rows are the title row
            // and the total header row written first.
            var xmlPrintData = new PrintData();
            xmlPrintData.HeadingColumns = 1;
            xmlPrintData.HeadingRows = 2;

            var xmlStyles = await GlobalLogic.GetGlobalStyleList(db);

            // All metadata entries go under one "d" list in a fixed order, including the empty
            // "cicl" list for a normal grid.
            var xmlResults = new XmlList("d");
            xmlResults.Add(xmlCalcType);
            xmlResults.Add(xmlLock);
            xmlResults.Add(xmlCalcOptions);
            xmlResults.Add(xmlCurrentCalculation);
            xmlResults.Add(xmlTaxPeriod);
            xmlResults.Add(xmlTaxYear);
            xmlResults.Add(xmlCompany);
            xmlResults.Add(xmlJournalHeader);
            xmlResults.Add(xmlGroupList);
            xmlResults.Add(xmlCTL);
            xmlResults.Add(xmlDDT);
            xmlResults.Add(xmlDISBS);
            xmlResults.Add(xmlGLR);
            xmlResults.Add(xmlLocalCurrency);
            xmlResults.Add(xmlFunctionalCurrency);
            xmlResults.Add(xmlCICListMetaData);
            xmlResults.Add(xmlWorksheet);
            xmlResults.Add(xmlCellList);
            xmlResults.Add(xmlMappingList);
            xmlResults.Add(xmlFixedRebate);
            xmlResults.Add(xmlTaskHeader);
            xmlResults.Add(xmlTaskMessage);
            xmlResults.Add(xmlCBC);

            // The grid, holding columns, rows, styles and print data, is returned together with
            // the metadata list.
            var grid = new Grid { PrintData = xmlPrintData, Styles = xmlStyles, Columns = xmlColumnList, Rows = xmlRowList };
            return new GridResult(xmlResults, grid);
        }

        #endregion XML
    }
}
