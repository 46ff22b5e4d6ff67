/*
 * Builds the royalty tax comparison grid for one tax return year and returns it as a GridResult,
 * together with the context records the client needs. It first loads the header, year, company,
 * the categories split by royalty income type, the calculation groups and items with their stored
 * values, the comments, review comments and documents, the rendered workbook's mapping rows, and
 * the latest review request and message. Only when an approved accrual exists does it build the
 * columns, then four heading rows, then for each visible group an optional section heading, an
 * optional group row and its item rows. Columns must exist before any cell is added, because every
 * cell finds its column through ColumnIndex using a name rebuilt from the same block, income type
 * and category strings. The shared counters columnIndex and rowIndex number columns and rows in
 * creation order, and cellList is replaced before each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnumsNET;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using static RenveFen.Logic.RTCLogic;
using CellRange = DevExpress.Spreadsheet.CellRange;
using Worksheet = DevExpress.Spreadsheet.Worksheet;
using DataGridViewColumnSortMode = System.Windows.Forms.DataGridViewColumnSortMode;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Group = RenveFen.Framework.Model.Entities.Group;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using User = RenveFen.Framework.Model.Entities.User;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
        #region Public Methods

        /// <summary>
        /// Builds the TR royalty tax comparison grid with three blocks of columns: tax return (TR),
        /// accrual (Acc) and their difference (Diff). Each block has one total column per royalty
        /// income type followed by one column per income category of that type. It throws
        /// NoDataException when no category is refined or unrefined, and returns null when no
        /// approved accrual calculation exists for the company at the tax return end date.
        /// </summary>
        public static async Task<GridResult> CreateRTCXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, params string[] roles)
        {
            int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlacesForRoyalities(db);

            // The "RTC" calculation type's ID limits the comment, review comment and document
            // lookups below to this calculation.
            CalculationType calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "RTC");
            // The header's ID loads the groups, items and stored values below. Its royalty
            // percentage and transitional credit fields feed the RTC_J percentage and credit rows
            // directly.
            TRRTCHeader trRTCHeader = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);
            // The tax return year supplies the company ID, the calculation state, the end date
            // used for the accrual and local currency lookups, and the description used in both
            // titles.
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            // The company record supplies the name for the titles, the review stage flag for the
            // options and the ring-fencing method named in the capex heading.
            Company thisCompany = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
            // The company counts as designated entity only when its tax-payer group names it as
            // the designated entity. With no tax-payer group this is false, and SingleOrDefault
            // throws if the company sits in more than one tax-payer group.
            bool isThisCompanyDesignatedEntity = db.CompanyGroup.Where(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer).Select(x => x.Group).SingleOrDefault()?.DesignatedEntityCompanyID == thisCompany.CompanyID;
            // All states are loaded once because they serve two purposes: picking this year's
            // state name for the options, and deciding whether review comments are allowed.
            List<CalculationState> allCalculationStates = DatabaseSelector.SelectAllCalculationStates(db);
            // The state found here gives only its name, which goes into the options as State.
            CalculationState calculationState = allCalculationStates.FilterItem(trYear.CalculationStateID);
            // Every group the company belongs to is later copied into the "gl" list for the
            // client. This list plays no part in building rows or columns.
            List<Group> allCompanyGroups = await FetchHelper.SelectGroupsByCompany(db, trYear.CompanyID);
            // The complete category list is also sent to the client unchanged as "cicl", while
            // only the categories that GetRoyaltyCICSplit places under an income type produce
            // columns.
            List<CompanyIncomeCategory> completeCompanyIncomeCategories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);
            // Every RTCIncomeType value is read from this split with the indexer below, so the
            // split must hold a key (possibly an empty list) for each enum value, or a
            // KeyNotFoundException follows.
            Dictionary<RTCIncomeType, List<CompanyIncomeCategory>> royaltyCICSplit = RTCLogic.GetRoyaltyCICSplit(completeCompanyIncomeCategories);
            // Starts with every RTCIncomeType value. The loop below narrows it to the types that
            // will get columns, headings and cells.
            List<RTCIncomeType> royaltyIncomeTypes = MiscUtils.GetEnumEnumerable<RTCIncomeType>().ToList();

            // Iterates over a copy because the loop removes from royaltyIncomeTypes, and removing
            // from the list being enumerated would throw.
            foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes.ToList())
            {
                // Income types with no categories are dropped, so every later loop over
                // royaltyIncomeTypes builds columns and cells only for types that have at least
                // one category.
                if (royaltyCICSplit[royaltyIncomeType].Count == 0)
                    royaltyIncomeTypes.Remove(royaltyIncomeType);
            }

            // This check runs after the empty types are removed, so it throws only when no type
            // has a category. It also runs before any group, item, workbook or task data is
            // loaded.
            if (royaltyIncomeTypes.Count == 0)
                throw new NoDataException("There are no income categories marked as refined or unrefined");

            // Drives whether mine details appear in column headings and whether the H-family
            // groups are shown at all.
            bool hasMiningIncome = false;

            // Mining income is looked for across every kept type, so a single mining category
            // anywhere turns on mine details in headings and the H-family groups for the whole
            // grid.
            foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
            {
                foreach (CompanyIncomeCategory cic in royaltyCICSplit[royaltyIncomeType])
                {
                    // Once any category sets the flag it stays set; the loops go on but cannot
                    // clear it.
                    if (cic.HasMiningIncome)
                        hasMiningIncome = true;
                }
            }

            // Groups and items come from the header, so the grid shows the structure stored for
            // this tax return. The order of this list becomes the order of sections in the grid.
            List<CalculationGroup> trRTCCalcGroups = FetchHelper.SelectCalculationGroupsTRRTCByHeader(db, trRTCHeader.TRRTCHeaderID);
            // These items give the labels and sequences of the item rows, and they also hold the
            // capex-utilised item used in the RTC_H checks.
            List<CalculationItem> trRTCCalcItems = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, trRTCHeader.TRRTCHeaderID);
            // Stored values for every group, item and category of the header. They are regrouped
            // per income type below and then filtered by group, item and category while cells are
            // built.
            List<TRRTCItem> allTRRTCItems = DatabaseSelector.SelectTRRTCItems(db, trRTCHeader.TRRTCHeaderID);

            // The comments, review comments and documents are loaded once for the year and
            // calculation type, and then filtered per group and per item as rows are built,
            // instead of being queried for each row.
            List<TRComment> allTRComments = DatabaseSelector.SelectTRCommentsByTRYearAndCalcType(db, trYearID, calculationType.CalculationTypeID);
            // The number of review comments in this list also feeds the decision whether review
            // comments are allowed.
            List<TRReviewComment> allTRReviewComments = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, calculationType.CalculationTypeID);
            List<TRDocumentItem> allTRDocumentItems = DatabaseSelector.SelectTRDocumentItemsByTRYearAndCalcType(db, trYearID, calculationType.CalculationTypeID);

            // The rendered workbook is fetched through the cache for this tax return year and
            // user. Its hidden mapping sheet lists the worksheet locations that mapped cells can
            // refer to.
            RenderedWorkbookContainer rwc = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);

            // The empty list is replaced straight away by the used rows read from the hidden
            // mapping sheet.
            List<CellRange> usedRows = new List<CellRange>();
            Worksheet hiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(rwc.RenderedWorkbook);
            // usedRows has two uses. It becomes the worksheet cell list sent to the client, and it
            // is passed to every GetMappingDisplayInfo call that styles a cell.
            usedRows = WorkbookUtils.GetUsedRows(hiddenMappingWorksheet);

            // Mappings are loaded once for the year and filtered later by key: "TRRTC" with an
            // item ID for value cells, and "TRRTCH" with a cell type name and the header ID for
            // transitional credit cells.
            List<WorksheetMapping> worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID);

            // Only task headers submitted for review on this calculation are loaded. The queries
            // below then narrow them by associated header ID, calculation prefix, task type and
            // state.
            List<TaskHeader> allTaskHeaders = DatabaseSelector.SelectTaskHeadersTRSubmittedForReviewByCalculation(db, trYearID);

            // Prefers review requests in state 6 and falls back to state 7 only when none exist;
            // the newest by DateCreated is taken first.
            List<TaskHeader> lastReviewRequests = allTaskHeaders
                    .Where(th => th.AssociatedHeaderID == trYearID && th.AssociatedCalculation.StartsWith("Tax Return: ") && th.TaskType == "SFR" && th.StateTypeID == 6)
                    .OrderByDescending(th => th.DateCreated)
                    .ToList();

            // The state-7 query runs only when no state-6 request exists, so a single state-6
            // request is chosen over any number of newer state-7 requests.
            if (lastReviewRequests.Count == 0)
            {
                lastReviewRequests = allTaskHeaders
                    .Where(th => th.AssociatedHeaderID == trYearID && th.AssociatedCalculation.StartsWith("Tax Return: ") && th.TaskType == "SFR" && th.StateTypeID == 7)
                    .OrderByDescending(th => th.DateCreated)
                    .ToList();
            }

            // An empty TaskHeader stands in when no review request matched, so the copy and name
            // lookups below still run.
            TaskHeader lastReviewRequest = lastReviewRequests.FirstOrDefault() ?? new TaskHeader();
            // Messages are loaded for whichever request was chosen, including the placeholder, so
            // this call runs even when no review request exists.
            List<TaskMessage> lastTaskMessages = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, lastReviewRequest.TaskHeaderID);

            // The preferred message is the newest one that is not posted, not outdated and not
            // automatic. Failing that, the newest posted and outdated message is used, and failing
            // both an empty TaskMessage.
            var nonAutomatedTaskMassages = lastTaskMessages.Where(tm => tm.IsPosted == false && tm.IsOutdated == false && tm.IsAutoGenerated == false);

            // Ordering newest first and taking the first element picks the most recent message
            // that qualifies; FirstOrDefault gives null when none does.
            TaskMessage lastTaskMessage = nonAutomatedTaskMassages
                    .OrderByDescending(tm => tm.DateCreated)
                    .FirstOrDefault();

            // Only when no unposted, current, manual message exists is the second rule tried.
            if (lastTaskMessage == null)
            {
                lastTaskMessage = lastTaskMessages
                    .Where(tm => tm.IsPosted == true && tm.IsOutdated == true)
                    .OrderByDescending(tm => tm.DateCreated)
                    .FirstOrDefault();

                // When neither rule finds a message, an empty TaskMessage keeps the copy and
                // recipient lookup below running.
                if (lastTaskMessage == null)
                {
                    lastTaskMessage = new TaskMessage();
                }
            }

            // All grid building happens only when an approved accrual exists; otherwise the method
            // falls through to return null.
            CalcHeader accrual = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, thisCompany.CompanyID, trYear.EndDate);

            if (accrual != null)
            {
                // The local currency in force at the tax return end date supplies the currency
                // code shown above every value column.
                CompanyCurrency localCurrency = FetchHelper.SelectLC(db, thisCompany.CompanyID, trYear.EndDate);
                var currency = DatabaseSelector.SelectCurrency(db, localCurrency.CurrencyID);
                // Only the trial balance's CreatedByUserID is used, to set TBAvailable in the
                // options.
                MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TR", trYearID);

                List<TRCTCItem> allTRCTCItems = DatabaseSelector.SelectTRCTCItems(db, trYearID);
                List<CalculationGroup> ctcCalcGroups = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);
                List<CalculationItem> ctcCalcItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);
                CalculationGroup ctcTGroup = ctcCalcGroups.FilterByCode("CTC_T");
                ctcCalcItems.FilterByGroup(ctcTGroup.CalculationGroupID).FilterBySequence(2);

                // Per-type buckets of stored values. Each is filled only from the categories of
                // its own type, so a type's cells never read values that belong to another type's
                // categories.
                Dictionary<RTCIncomeType, List<TRRTCItem>> trRTCRows = new Dictionary<RTCIncomeType, List<TRRTCItem>>();
                Dictionary<RTCIncomeType, List<TRCTCItem>> ctcRows = new Dictionary<RTCIncomeType, List<TRCTCItem>>();

                // Totals are kept per type and then per group code, so a group row can show a
                // separate total for each income type.
                Dictionary<RTCIncomeType, Dictionary<String, decimal>> rtcHTotals = new Dictionary<RTCIncomeType, Dictionary<string, decimal>>();
                Dictionary<RTCIncomeType, Dictionary<String, decimal>> accHTotals = new Dictionary<RTCIncomeType, Dictionary<string, decimal>>();

                // Every kept type gets its empty containers before anything is added, so the
                // indexers used while filling and reading never miss a key.
                foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes.ToList())
                {
                    trRTCRows[royaltyIncomeType] = new List<TRRTCItem>();
                    ctcRows[royaltyIncomeType] = new List<TRCTCItem>();
                    rtcHTotals[royaltyIncomeType] = new Dictionary<string, decimal>();
                    accHTotals[royaltyIncomeType] = new Dictionary<string, decimal>();
                }

                foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
                {
                    foreach (CompanyIncomeCategory cic in royaltyCICSplit[royaltyIncomeType])
                    {
                        // Rows are grouped per income type by matching each category of that type,
                        // so an item whose category is in neither split never reaches the grid.
                        trRTCRows[royaltyIncomeType].AddRange(allTRRTCItems.Where(x => x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID));
                        // These items are grouped in the same way as the return items above, using
                        // the same category matching.
                        ctcRows[royaltyIncomeType].AddRange(allTRCTCItems.Where(x => x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID));
                    }
                }

                // Totals are computed for every group, hidden ones included, so each group code
                // met in the row loop below has an entry for every kept type.
                foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
                {
                    foreach (CalculationGroup calcGroup in trRTCCalcGroups)
                    {
                        // Only the group-level values of this group within this type feed its
                        // totals. Item-level values are summed separately for each item row
                        // further down.
                        List<TRRTCItem> groupItems = trRTCRows[royaltyIncomeType].FilterGroupLevelIncomeCategoryRowItems(calcGroup.CalculationGroupID);
                        // Group totals are keyed by GroupCode, so two groups sharing a code would
                        // overwrite each other's totals. CalculationValue (accrual) counts null as
                        // 0, while NewCalculationValue (return) is summed as is.
                        rtcHTotals[royaltyIncomeType][calcGroup.GroupCode] = groupItems.Sum(i => i.CalculationValue ?? 0);
                        accHTotals[royaltyIncomeType][calcGroup.GroupCode] = groupItems.Sum(i => i.NewCalculationValue);
                    }
                }

                // isEditable is computed three times. It is first used for the lock lookup, then
                // replaced by lock ownership, then recomputed only for the lock owner. The net
                // result is that the grid is editable only when this user holds the lock and the
                // tax return itself is editable.
                bool isEditable = false;
                // Review comments stay off unless the current user holds the lock.
                bool allowReviewComments = false;
                // This first value only tells GetLockInformation whether the return is editable;
                // it is replaced once the lock details are known.
                isEditable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);

                // The result carries the lock record, the lock owner and whether this user holds
                // the lock; it is used for editability and for the lock entry sent to the client.
                AccessLogic.LockInfoDetails lockInfoDetails = await AccessLogic.GetLockInformation(db, isEditable, lockInfo);

                bool lockedByMe = false;
                // The null-conditional reads leave both values null when no lock details are
                // returned.
                var lockInformation = lockInfoDetails?.LockInformation;
                var lockUser = lockInfoDetails?.User;

                // Without lock details, lockedByMe stays false, so capture-only and review-comment
                // permissions stay off.
                if (lockInfoDetails != null)
                {
                    lockedByMe = lockInfoDetails.LockedByMe;
                    // Holding the lock is required for editing; the return's own editability is
                    // checked again only for the lock owner.
                    isEditable = lockedByMe;
                }

                // Capture-only is decided only for the lock owner, so other users are never marked
                // capture-only here.
                bool isCaptureOnly = false;

                if (lockedByMe)
                {
                    // Recomputed so that a lock owner still gets a read-only grid when
                    // IsTaxReturnEditable returns false for this year and these roles.
                    isEditable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);

                    // Capture-only applies only when it is the user's sole role; any additional
                    // role lifts it.
                    if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
                        isCaptureOnly = true;

                    // Whether review comments are allowed depends on the roles, the year's
                    // calculation state, the list of states and how many review comments already
                    // exist.
                    allowReviewComments = CalculationLogic.AreReviewCommentsAllowed(roles, trYear.CalculationStateID, allCalculationStates, allTRReviewComments.Count);
                }

                // The percentage format has its own variable because it is used twice: inside
                // calcType and in every GetMappingDisplayInfo call.
                string percentageFormat = await GlobalLogic.CreatePercentageFormatForRoyalties(db);
                // calcType carries the royalty number, percentage and exchange-rate formats to the
                // client and is the first entry in the data list.
                CalcType calcType = new CalcType { Value = "TR_RTC", NumberFormat = await GlobalLogic.CreateNumberFormatForRoyalties(db), PercentageFormat = percentageFormat, ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormatForRoyalities(db) };

                // The lock owner's full name is shown. Lock info text is left empty when the
                // current user is the owner.
                RenveFen.Data.Lock currentLock = InitHelper.CopyFrom(new RenveFen.Data.Lock
                {
                    UserName = $"{lockUser.FirstName} {lockUser.LastName}",
                    LockInfo = lockedByMe ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation),
                    LockExpiry = LockLogic.GetLockExpiry(lockInformation)
                }, lockInformation);

                // The options tell the client about edit rights, the title, the state name, trial
                // balance availability, review comments, designated-entity status and the
                // company's review stage flag.
                GeneralCalcOptions calcOptions = new GeneralCalcOptions
                {
                    Editable = isEditable,
                    Title = $"TR - RTC - [{thisCompany.CompanyName} - {trYear.Description}]",
                    State = calculationState.StateName,
                    TBAvailable = trialBalance.CreatedByUserID != 0,
                    AllowReviewComments = allowReviewComments,
                    IsDesignatedEntity = isThisCompanyDesignatedEntity,
                    IncludeReviewStage = thisCompany.IncludeReviewStage
                };

                // The CurrentCalculation sent to the client is built from the approved accrual
                // header, not from the tax return; the tax return is sent separately as
                // currentTaxReturn.
                RenveFen.Data.CurrentCalculation currentCalculation = InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation(), accrual);
                RenveFen.Data.Company currentCompany = InitHelper.CopyFrom(new RenveFen.Data.Company(), thisCompany);

                // Each company group is copied from its entity into the client-side type and
                // gathered under the "gl" tag.
                XmlList<RenveFen.Data.Group> currentCompanyListCompanyGroup = new XmlList<RenveFen.Data.Group>("gl");

                foreach (Group g in allCompanyGroups)
                {
                    RenveFen.Data.Group group = InitHelper.CopyFrom(new RenveFen.Data.Group(), g);
                    currentCompanyListCompanyGroup.Add(group);
                }

                // The tax return year is copied into its client-side type for the data list.
                RenveFen.Data.TRYear currentTaxReturn = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYear);

                XmlList<RenveFen.Data.CompanyIncomeCategory> currentCompanyIncomeCategoryList = new XmlList<RenveFen.Data.CompanyIncomeCategory>("cicl");

                // Every category is copied, including those outside the royalty split, so the
                // client receives the full list.
                foreach (CompanyIncomeCategory cic in completeCompanyIncomeCategories)
                {
                    RenveFen.Data.CompanyIncomeCategory companyIncomeCategory = InitHelper.CopyFrom(new RenveFen.Data.CompanyIncomeCategory(), cic);
                    currentCompanyIncomeCategoryList.Add(companyIncomeCategory);
                }

                // Only the rendered workbook's ID is passed on, not the workbook itself.
                RenveFen.Data.Workbook currentWorkbook = new RenveFen.Data.Workbook { ID = rwc.WorkbookId };

                // Worksheet cells are built from the used rows of the hidden mapping sheet, one
                // entry for each non-empty row.
                XmlList<RenveFen.Data.WorksheetCell> currentWorksheetCellList = new XmlList<RenveFen.Data.WorksheetCell>("wcl");

                foreach (CellRange usedRow in usedRows)
                {
                    // Blank rows in the hidden mapping sheet are skipped, so only populated
                    // mapping rows are sent to the client.
                    if (WorkbookUtils.IsSpecialRowEmpty(usedRow))
                        continue;

                    // The worksheet cell ID is the row's top index in the hidden mapping sheet,
                    // which ties mappings back to that row.
                    int topRowIndex = usedRow.TopRowIndex;
                    // Drops the first character of the formula, the leading '=', so that
                    // "=Sheet1!B4" is sent as "Sheet1!B4".
                    string locationRef = Convert.ToString(usedRow[0, 0].Formula).Remove(0, 1);
                    // The second cell of the row holds the location's display name; the first
                    // holds the formula read above.
                    string locationName = Convert.ToString((usedRow[0, 1] as CellRange).Value);

                    // Each entry joins the row index, the sheet location without its '=' and the
                    // display name.
                    RenveFen.Data.WorksheetCell worksheetCell = new RenveFen.Data.WorksheetCell { ID = topRowIndex, SheetLocation = locationRef, LocationName = locationName };
                    currentWorksheetCellList.Add(worksheetCell);
                }

                // Mappings are copied into client-side types under the "wml" tag, in the order
                // they were loaded.
                XmlList<RenveFen.Data.WorksheetMapping> currentWorkSheetMappingList = new XmlList<RenveFen.Data.WorksheetMapping>("wml");

                foreach (WorksheetMapping wm in worksheetMappings)
                {
                    RenveFen.Data.WorksheetMapping worksheetMapping = InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), wm);
                    currentWorkSheetMappingList.Add(worksheetMapping);
                }

                // The request is copied first, and its sender, recipient and company fields are
                // then set on the copy, so the loaded entity is left unchanged.
                RenveFen.Data.TaskHeader currentLastReviewRequest = InitHelper.CopyFrom(new RenveFen.Data.TaskHeader(), lastReviewRequest);
                // A review request without a sender, including the empty placeholder, is shown as
                // sent by "RenveFen".
                if (lastReviewRequest.SenderID == null)
                {
                    currentLastReviewRequest.SenderName = "RenveFen";
                }
                else
                {
                    // The cast is reached only after the null check above, so a missing sender
                    // never gets here.
                    User sender = await DatabaseSelector.SelectUser(db, (int)lastReviewRequest.SenderID);
                    currentLastReviewRequest.SenderName = $"{sender.FirstName} {sender.LastName}";
                }
                // The recipient's full name is built from first and last name in the same way as
                // the sender's.
                User recipient = await DatabaseSelector.SelectUser(db, lastReviewRequest.RecipientID);
                currentLastReviewRequest.RecipientName = $"{recipient.FirstName} {recipient.LastName}";
                // The company ID on the copy is set from the tax return year rather than taken
                // from the request.
                currentLastReviewRequest.AssociatedCompanyID = trYear.CompanyID;

                RenveFen.Data.TaskMessage currentTaskMessage = InitHelper.CopyFrom(new RenveFen.Data.TaskMessage(), lastTaskMessage);

                // The recipient name comes from the chosen message, which may be the empty
                // placeholder.
                User messageRecipient = await DatabaseSelector.SelectUser(db, lastTaskMessage.RecipientID);
                currentTaskMessage.RecipientName = $"{messageRecipient.FirstName} {messageRecipient.LastName}";

                // Columns are collected here in creation order and sorted by index before the grid
                // is returned.
                ColumnList columnList = new ColumnList();

                // The block order TR, Acc, Diff fixes the left-to-right column order. Column names
                // are built as block + "Total" + income type and block + category description, and
                // every cell lookup below rebuilds the same strings. Category descriptions
                // therefore act as column keys.
                string[] typeRows = { "TR", "Acc", "Diff" };
                // columnIndex is incremented on every AddColumn, so indexes are consecutive in
                // creation order. For example, Refined with 2 categories and Unrefined with 1
                // gives 4 fixed columns, 6 in the TR block (two totals, three categories, one type
                // spacer) and 7 each in Acc and Diff (the same plus a block spacer), 24 in all.
                int columnIndex = 0;

                // Fixed leading columns: item text, then one icon column each for general
                // comments, documents and review comments.
                columnList.AddColumn<string>(columnIndex++, "Item", 300, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable);
                columnList.AddColumn<string>(columnIndex++, "SpacerGeneralComment", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                columnList.AddColumn<string>(columnIndex++, "SpacerDocuments", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                columnList.AddColumn<string>(columnIndex++, "SpacerReviewComment", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                // isFirst does two jobs: before the block loop it marks the first block, and
                // inside each block it marks the first income type.
                bool isFirst = true;

                foreach (string typeRow in typeRows)
                {
                    // Adds a spacer column in front of every block after the first.
                    if (!isFirst)
                        columnList.AddColumn<string>(columnIndex++, $"{typeRow}Spacer", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                    // Reset so the first type in each block gets no type spacer. After that type
                    // it is false again, which gives the next block its leading spacer.
                    isFirst = true;

                    foreach (RTCIncomeType royaltyIncomeTypeColumn in royaltyIncomeTypes)
                    {
                        // Separates the income types within a block with a spacer; the first type
                        // in each block gets none.
                        if (!isFirst)
                            columnList.AddColumn<string>(columnIndex++, $"{typeRow}Spacer{royaltyIncomeTypeColumn}", 25, Column.ColumnTypes.Spacer, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                        // Interpolation prints the enum by its name, giving column names such as
                        // "TRTotalRefined"; every cell lookup below builds exactly the same names.
                        columnList.AddColumn<decimal>(columnIndex++, $"{typeRow}Total{royaltyIncomeTypeColumn}", 75, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                        foreach (CompanyIncomeCategory cic in royaltyCICSplit[royaltyIncomeTypeColumn])
                        {
                            // A category column is named by its block code followed by the
                            // category's description, in split order.
                            columnList.AddColumn<decimal>(columnIndex++, $"{typeRow}{cic.CategoryDescription}", 75, Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                        }

                        isFirst = false;
                    }
                }

                RowList rowList = new RowList();

                CellList cellList = new CellList();
                // rowIndex grows with every AddRow, whether for headings, blank rows, group rows,
                // item rows or extra rows, so rows are numbered in the order they are created.
                int rowIndex = 0;

                // The title cell spans every column.
                cellList.AddCell<string>(columnList.ColumnIndex("Item"), $"Tax Return - Royalty Tax Calculation - [{thisCompany.CompanyName} - {trYear.Description}]", StyleName.Bold, columnList.Count);
                // The title is the first row, index 0.
                rowList.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cellList);

                // A fresh cell list is started before each row; reusing the previous one would
                // carry the title cell into the next row.
                cellList = new CellList();

                // The block heading row places one heading over each income type's columns in
                // every block.
                foreach (string typeRow in typeRows)
                {
                    string typeHeading = string.Empty;
                    // Maps the block code to its heading text. Any other code would leave it
                    // empty, but typeRows holds only these three.
                    if (typeRow == "TR") typeHeading = "Tax Return";
                    else if (typeRow == "Acc") typeHeading = "Tax Accrual";
                    else if (typeRow == "Diff") typeHeading = "Difference";

                    foreach (RTCIncomeType royaltyIncomeTypeColumn in royaltyIncomeTypes)
                    {
                        // Each block heading spans the type's total column plus one column per
                        // category; with 3 refined categories it spans 4 columns.
                        cellList.AddCell<string>(columnList.ColumnIndex($"{typeRow}Total{royaltyIncomeTypeColumn}"), $"{typeHeading} ({royaltyIncomeTypeColumn})", StyleName.BoldRight, royaltyCICSplit[royaltyIncomeTypeColumn].Count + 1);
                    }
                }
                // The block headings form the second row, index 1.
                rowList.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cellList);

                // The column heading row labels each type's total column and each category column
                // in all three blocks.
                cellList = new CellList();
                foreach (string typeRow in typeRows)
                {
                    foreach (RTCIncomeType royaltyIncomeTypeColumn in royaltyIncomeTypes)
                    {
                        cellList.AddCell<string>(columnList.ColumnIndex($"{typeRow}Total{royaltyIncomeTypeColumn}"), $"Total - {royaltyIncomeTypeColumn}", StyleName.BoldRight);
                        foreach (CompanyIncomeCategory cic in royaltyCICSplit[royaltyIncomeTypeColumn])
                        {
                            string rowColumn = $"{typeRow}{cic.CategoryDescription}";
                            string columnHeading = cic.CategoryDescription;
                            // Mine number and new-mine flag are added only to categories with
                            // mining income, and only when at least one category has it.
                            if (hasMiningIncome && cic.HasMiningIncome)
                            {
                                // New mines are marked "(New)" after the mine number.
                                if (cic.IsNewMine)
                                    columnHeading = $"{cic.CategoryDescription}\nMine {cic.MineNumber} (New)";
                                else
                                    columnHeading = $"{cic.CategoryDescription}\nMine {cic.MineNumber}";
                            }

                            // For mining categories the heading can hold a line break between the
                            // description and the mine details.
                            cellList.AddCell<string>(columnList.ColumnIndex(rowColumn), $"{columnHeading}", StyleName.BoldRight);
                        }
                    }
                }

                // The column headings form the third row, index 2.
                rowList.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cellList);

                // The currency row puts the same local currency code over every total and category
                // column.
                cellList = new CellList();
                foreach (string typeRow in typeRows)
                {
                    foreach (RTCIncomeType royaltyIncomeTypeColumn in royaltyIncomeTypes)
                    {
                        // The third heading row labels every value column with the local currency
                        // code.
                        cellList.AddCell<string>(columnList.ColumnIndex($"{typeRow}Total{royaltyIncomeTypeColumn}"), currency.CurrencyCode, StyleName.Subtotal);
                        foreach (CompanyIncomeCategory cic in royaltyCICSplit[royaltyIncomeTypeColumn])
                        {
                            string rowColumn = $"{typeRow}{cic.CategoryDescription}";

                            cellList.AddCell<string>(columnList.ColumnIndex(rowColumn), currency.CurrencyCode, StyleName.Subtotal);
                        }
                    }
                }
                // The currency row is the fourth and last heading row, index 3.
                rowList.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cellList);

                // Groups are visited in the order of the list loaded from the header, which
                // becomes the section order in the grid.
                foreach (CalculationGroup cg in trRTCCalcGroups)
                {
                    // A hidden group adds no rows at all, not even the blank separator.
                    if (cg.Hidden)
                        continue;

                    // The H family (RTC_H, RTC_K, RTC_L, RTC_M) is mining specific and is skipped
                    // entirely when no category has mining income.
                    bool isHGroup = cg.GroupCode == "RTC_H" || cg.GroupCode == "RTC_K" || cg.GroupCode == "RTC_L" || cg.GroupCode == "RTC_M";

                    // Adjustment groups are shown only to the designated entity.
                    if (!isThisCompanyDesignatedEntity && (cg.GroupCode == "RTC_Group_Capex_Adjustment_Breakdown" || cg.GroupCode == "RTC_Group_Royalty_Adjustment_Breakdown" || cg.GroupCode == "RTC_Group_Royalty_Adjustment"))
                        continue;

                    // Either this test or the designated entity test above is enough to drop the
                    // group.
                    if (!hasMiningIncome && isHGroup)
                        continue;

                    // Section headings are inserted in front of selected groups. Every one except
                    // the first (RTC_A) is preceded by a blank row.
                    switch (cg.GroupCode)
                    {
                        // RTC_A opens the first section, so it gets a heading but no blank row
                        // before it.
                        case "RTC_A":
                            cellList = new CellList();
                            // Section headings start in column 0 and span all columns.
                            cellList.AddCell<string>(0, "Gross Sales Calculation", StyleName.BoldGreen, columnList.Count, null, CellType.Heading);
                            rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList);
                            break;

                        case "RTC_D":
                            // A blank row separates the previous group's rows from the new section
                            // heading.
                            rowList.AddRow(rowIndex++, null, true);
                            cellList = new CellList();
                            cellList.AddCell<string>(0, "EBIT Calculation", StyleName.BoldGreen, columnList.Count, null, CellType.Heading);
                            rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList);
                            break;

                        case "RTC_J":

                            rowList.AddRow(rowIndex++, null, true);
                            cellList = new CellList();
                            cellList.AddCell<string>(0, "Royalty Expense", StyleName.BoldGreen, columnList.Count, null, CellType.Heading);
                            rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList);

                            break;

                        // RTC_K is also in the H family, so its capex heading appears only when
                        // some category has mining income.
                        case "RTC_K":
                            rowList.AddRow(rowIndex++, null, true);
                            cellList = new CellList();
                            // The capex heading names the company's ring-fencing method using its
                            // enum description.
                            cellList.AddCell<string>(0, $"Royalty Capex Calculation - {thisCompany.RoyaltyCapexRingFencingMethod.AsString(EnumFormat.Description)}", StyleName.BoldGreen, columnList.Count, null, CellType.Heading);
                            rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList);

                            break;

                        // The two breakdown groups use their own display text as the section
                        // heading. They reach here only for the designated entity because of the
                        // check above.
                        case "RTC_Group_Capex_Adjustment_Breakdown":
                            rowList.AddRow(rowIndex++, null, true);
                            cellList = new CellList();
                            cellList.AddCell<string>(0, cg.DisplayText, StyleName.BoldGreen, columnList.Count, null, CellType.Heading);
                            rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList);

                            break;

                        // Same as the capex breakdown heading, here for the royalty adjustment
                        // breakdown group.
                        case "RTC_Group_Royalty_Adjustment_Breakdown":
                            rowList.AddRow(rowIndex++, null, true);
                            cellList = new CellList();
                            cellList.AddCell<string>(0, cg.DisplayText, StyleName.BoldGreen, columnList.Count, null, CellType.Heading);
                            rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList);

                            break;
                    }

                    // Every visible group is preceded by a blank row, in addition to any section
                    // heading above.
                    rowList.AddRow(rowIndex++, null, true);

                    // Starts the group row's cells; when the group gets no header row, this list
                    // is left unused and replaced for the first item row.
                    cellList = new CellList();

                    // These groups get no header row of their own: no group-level values,
                    // annotations or add buttons, only their item rows.
                    if (cg.GroupCode != "RTC_E" && cg.GroupCode != "RTC_J" && cg.GroupCode != "RTC_K" && cg.GroupCode != "RTC_Group_Capex_Adjustment_Breakdown" && cg.GroupCode != "RTC_Group_Royalty_Adjustment_Breakdown")
                    {
                        // The group label is read-only unless the grid is editable and the user is
                        // not capture-only.
                        cellList.AddCell(columnList.ColumnIndex("Item"), cg.DisplayText, StyleName.BoldLeft, null, null, CellType.Heading, cg.CalculationGroupID, !isEditable || isCaptureOnly);

                        // These flags record what already exists on the group and feed its
                        // annotation entry.
                        bool add = false, documents = false, haveCommentReview = false;

                        // A CreatedByUserID of 0 is treated as "no record found", both here and
                        // for review comments and items below.
                        if (allTRComments.FilterByCalculationGroup(cg.CalculationGroupID).CreatedByUserID != 0)
                        {
                            // A comment icon goes into the general comment spacer column when a
                            // group comment exists.
                            add = true;
                            cellList.AddCell(columnList.ColumnIndex("SpacerGeneralComment"), "comment", null, null, null, CellType.Comment);
                        }

                        // Documents are detected by count rather than by CreatedByUserID.
                        if (allTRDocumentItems.FilterByCalculationGroup(cg.CalculationGroupID).Count > 0)
                        {
                            documents = true;
                            cellList.AddCell(columnList.ColumnIndex("SpacerDocuments"), "attachment", null, null, null, CellType.Attachment);
                        }

                        // FilterByGroup returns one review comment here, tested by its
                        // CreatedByUserID.
                        TRReviewComment trReviewComment = allTRReviewComments.FilterByGroup(cg.CalculationGroupID);

                        if (trReviewComment.CreatedByUserID != 0)
                        {
                            haveCommentReview = true;
                            string comment = "comments";
                            // A closed review thread gets its own icon name, "comments_closed",
                            // instead of "comments".
                            if (trReviewComment.IsClosed)
                                comment = "comments_closed";

                            cellList.AddCell(columnList.ColumnIndex("SpacerReviewComment"), comment, null, null, null, CellType.ReviewComment);
                        }

                        // Group totals and category cells are written separately for each income
                        // type into that type's own columns.
                        foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
                        {
                            // Going by the sums built earlier, calculationValue holds the summed
                            // CalculationValue (accrual, null counted as 0) and
                            // newCalculationValue the summed NewCalculationValue (return).
                            decimal calculationValue = rtcHTotals[royaltyIncomeType][cg.GroupCode];
                            decimal newCalculationValue = accHTotals[royaltyIncomeType][cg.GroupCode];

                            // RTC_K shows no group totals; its values appear only on its item
                            // rows.
                            if (cg.GroupCode != "RTC_K")
                            {
                                // Single throws unless exactly one item has code
                                // RTC_K_CapexUtilisedRow, even when the current group is not
                                // RTC_H.
                                CalculationItem capexUtiltisedItem = trRTCCalcItems.Single(i => i.TemplateItemCode == "RTC_K_CapexUtilisedRow");

                                // Border is the default style for the TR total; only the RTC_H
                                // check below can change it to Badge.
                                StyleName styleNameTotalHGroup = StyleName.Border;

                                // In edit mode, the RTC_H return total is flagged with a badge
                                // when it differs from the capex-utilised group's return sum after
                                // rounding to 2 places. For example, 100.004 and 100.001 both
                                // round to 100.00, so no badge is shown.
                                if ((cg.GroupCode == "RTC_H") && isEditable)
                                {
                                    if (Math.Round(trRTCRows[royaltyIncomeType].Where(x => x.CalculationGroupID == capexUtiltisedItem.CalculationGroupID).Sum(x => x.NewCalculationValue), 2) != Math.Round(newCalculationValue, 2))
                                    {
                                        styleNameTotalHGroup = StyleName.Badge;
                                    }
                                }

                                // The TR column shows the return value and Acc shows the accrual
                                // value, so Diff = return minus accrual; 1,200 against 1,000 shows
                                // 200.
                                cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), newCalculationValue, styleNameTotalHGroup);
                                // The Acc total always uses border style, whatever style the TR
                                // total gets.
                                cellList.AddCell(columnList.ColumnIndex($"AccTotal{royaltyIncomeType}"), calculationValue, StyleName.Border);
                                cellList.AddCell(columnList.ColumnIndex($"DiffTotal{royaltyIncomeType}"), newCalculationValue - calculationValue, StyleName.Border);

                                // Categories are walked in split order, the same order in which
                                // their columns were added.
                                for (int i = 0; i < royaltyCICSplit[royaltyIncomeType].Count; i++)
                                {
                                    CompanyIncomeCategory cic = royaltyCICSplit[royaltyIncomeType][i];
                                    // Used only for the H-family test below.
                                    bool incculcateMiningIncome = cic.HasMiningIncome;
                                    string columnSuffix = cic.CategoryDescription;

                                    // A category with no stored group-level item gets no cells in
                                    // this group row, so its three columns stay blank.
                                    TRRTCItem trRTCItem = trRTCRows[royaltyIncomeType].FilterGroupLevelIncomeCategoryItem(cg.CalculationGroupID, cic.CompanyIncomeCategoryID);

                                    // Group-level cells are written only for categories that have
                                    // a stored group-level item. Within the H family, a category
                                    // also needs mining income.
                                    if (trRTCItem.CreatedByUserID != 0)
                                    {
                                        // Outside the H family every category with a stored item
                                        // gets cells; inside it, only mining categories.
                                        if ((isHGroup && incculcateMiningIncome) || !isHGroup)
                                        {
                                            // Groups that allow editing get editable,
                                            // mapping-aware return cells. Other groups show all
                                            // three values disabled with border style.
                                            if (cg.AllowEdit)
                                            {
                                                // Outside edit mode these cells are blue; in edit
                                                // mode they start red and may change below.
                                                StyleName styleName = isEditable ? StyleName.RegularRed : StyleName.RegularBlue;

                                                if (isEditable)
                                                {
                                                    // Taken together, these tests mark the cell as
                                                    // changed unless the accrual is exactly 0 and equals
                                                    // the return: accrual 0 with return 0 stays red,
                                                    // accrual 0 with return 5 is marked changed, and a
                                                    // null or nonzero accrual is marked changed.
                                                    if (trRTCItem.CalculationValue == null)
                                                        styleName = StyleName.CalcValueChanged;
                                                    else if (trRTCItem.CalculationValue != 0)
                                                        styleName = StyleName.CalcValueChanged;
                                                    else if (trRTCItem.CalculationValue.Value != trRTCItem.NewCalculationValue)
                                                        styleName = StyleName.CalcValueChanged;
                                                }

                                                // In edit mode, an RTC_H cell is marked Modified
                                                // when its return value differs from the same
                                                // category's stored capex-utilised value.
                                                if (cg.GroupCode == "RTC_H" && isEditable)
                                                {
                                                    // Single throws unless exactly one capex-utilised
                                                    // value exists for this category in this type's
                                                    // rows. Its return value is then compared with this
                                                    // cell's.
                                                    TRRTCItem trRTCItemCapexUtilised = trRTCRows[royaltyIncomeType].Single(a => a.CalculationItemID == capexUtiltisedItem.CalculationItemID && a.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID);
                                                    if (!(trRTCItemCapexUtilised.CreatedByUserID == 0) && trRTCItemCapexUtilised.NewCalculationValue != trRTCItem.NewCalculationValue)
                                                    {
                                                        styleName = StyleName.Modified;
                                                    }
                                                }

                                                // Value cells are matched to mappings by the "TRRTC"
                                                // key, an empty cell type and the item ID.
                                                WorksheetMapping mapping = worksheetMappings.FilterDetail("TRRTC", string.Empty, trRTCItem.TRRTCItemID);
                                                // Item1 tells whether the cell is bound to a
                                                // worksheet mapping. In that case the style,
                                                // read-only flag and extra display values come from
                                                // the mapping result instead of the local choices.
                                                var mappingDilplayInfo = GlobalLogic.GetMappingDisplayInfo(isEditable, styleName, null, mapping, usedRows, percentageFormat);
                                                if (mappingDilplayInfo.Item1)
                                                {
                                                    cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), trRTCItem.NewCalculationValue, mappingDilplayInfo.Item3, null, null, CellType.RegularCell, trRTCItem.TRRTCItemID, mappingDilplayInfo.Item2, mappingDilplayInfo.Item5, null, mappingDilplayInfo.Item4);
                                                }
                                                else
                                                {
                                                    // Unmapped cells are read-only exactly when the grid
                                                    // is not editable.
                                                    cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), trRTCItem.NewCalculationValue, styleName, null, null, CellType.RegularCell, trRTCItem.TRRTCItemID, !isEditable);
                                                }

                                                // A missing accrual value shows as a blank cell, and
                                                // the difference treats it as 0. A return of 250
                                                // with no accrual gives a difference of 250.
                                                if (trRTCItem.CalculationValue != null)
                                                    cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), trRTCItem.CalculationValue, StyleName.RegularBlue, null, null, CellType.DisabledCell, trRTCItem.TRRTCItemID);
                                                else
                                                    cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.RegularBlue);

                                                cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), trRTCItem.NewCalculationValue - (trRTCItem.CalculationValue ?? 0), StyleName.RegularBlue, null, null, CellType.DisabledCell, trRTCItem.TRRTCItemID);
                                            }
                                            else
                                            {
                                                // Groups that do not allow editing show every value,
                                                // the return included, as disabled cells.
                                                cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), trRTCItem.NewCalculationValue, StyleName.Border, null, null, CellType.DisabledCell, trRTCItem.TRRTCItemID);

                                                if (trRTCItem.CalculationValue != null)
                                                    cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), trRTCItem.CalculationValue, StyleName.Border, null, null, CellType.DisabledCell, trRTCItem.TRRTCItemID);
                                                else
                                                    cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.Border);

                                                cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), trRTCItem.NewCalculationValue - (trRTCItem.CalculationValue ?? 0), StyleName.Border, null, null, CellType.DisabledCell, trRTCItem.TRRTCItemID);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The group row's extra data is gathered in a "d" list: the annotation,
                        // the add right and the validation entry.
                        XmlList kvpsRowList = new XmlList("d");

                        // These add rights depend only on the roles, not on the lock or
                        // editability.
                        bool gAddComments = false, gAddDocuments = false;

                        // Any preparer, reviewer or approver may add comments and documents on the
                        // group row.
                        if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            gAddComments = true;
                            gAddDocuments = true;
                        }

                        bool gAddReviewComments = false;
                        // Reviewer, approver or external reviewer roles grant review comments on
                        // the group row; the preparer roles are checked only when none of these is
                        // held.
                        if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
                        {
                            gAddReviewComments = true;
                        }
                        else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                        {
                            // Preparers may add review comments only where a review thread already
                            // exists on the group.
                            if (haveCommentReview)
                                gAddReviewComments = true;
                        }

                        // The annotation pairs what already exists (comments, documents, review
                        // comments) with what the user may add.
                        kvpsRowList.Add(new Annotation { Comments = add, AddComments = gAddComments, Documents = documents, AddDocuments = gAddDocuments, ReviewComments = haveCommentReview, AddReviewComments = gAddReviewComments });

                        bool gAdd = false;
                        // Adding a child on the group row also requires the group to allow
                        // children.
                        if (cg.AllowChildren)
                        {
                            // Capture-only preparers cannot add child items, even in groups that
                            // allow children.
                            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                            {
                                gAdd = true;
                            }
                        }

                        kvpsRowList.Add(new AddDelete { Add = gAdd });

                        // Group and item rows are marked to skip validation.
                        kvpsRowList.Add(new Validate { Skip = true });

                        // Unlike heading and blank rows, the group row carries the group ID and
                        // code, which tie it to its group.
                        rowList.AddRow(rowIndex++, null, true, null, true, cg.CalculationGroupID, cg.GroupCode, null, null, null, cellList, null, children: kvpsRowList);
                    }

                    // Items are shown in Sequence order; the move up and move down rules below
                    // depend on that order.
                    List<CalculationItem> itemsGroup = trRTCCalcItems.FilterByGroup(cg.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                    // Every visible group lists its items here, whether or not it got a group row.
                    foreach (CalculationItem item in itemsGroup)
                    {
                        // RTC_K displays only sequences 1 to 7; later items are never shown.
                        if (cg.GroupCode == "RTC_K" && item.Sequence > 7)
                            continue;

                        bool kLineSpacer = false;
                        // kLineSpacer rows are fixed, read-only rows: the first four RTC_E items
                        // and every item in the two adjustment breakdown groups. The && binds
                        // before ||, so the sequence test applies only to RTC_E.
                        if (cg.GroupCode == "RTC_E" && item.Sequence < 5 || cg.GroupCode == "RTC_Group_Royalty_Adjustment_Breakdown" || cg.GroupCode == "RTC_Group_Capex_Adjustment_Breakdown") kLineSpacer = true;

                        // Each item row gets its own cell list.
                        cellList = new CellList();

                        // styleName stays null except for the three bold RTC_J rows, so every
                        // other label is added with a null style.
                        StyleName? styleName = null;
                        if (cg.GroupCode == "RTC_J")
                        {
                            // The company royalty adjustment row appears only for the designated
                            // entity.
                            if ((item.DisplayText == "Add company royalty adjustment") && !isThisCompanyDesignatedEntity)
                            {
                                // continue skips this row and everything after it in this pass,
                                // including any extra row that would follow it.
                                continue;
                            }
                            else if (item.DisplayText == "Gross sales @ royalty percentage" || item.DisplayText == "Royalty expense" || item.DisplayText == "Royalty net expense")
                            {
                                styleName = StyleName.BoldLeft;
                            }
                        }

                        // The label cell carries the item ID. It is read-only when the grid is not
                        // editable, the user is capture-only, or the row is a fixed row.
                        cellList.AddCell(columnList.ColumnIndex("Item"), item.DisplayText, styleName, null, null, CellType.Regular, item.CalculationItemID, !isEditable || isCaptureOnly || kLineSpacer);

                        // As on the group row, these flags record existing comments, documents and
                        // review comments, here for this item.
                        bool commentsItem = false, documentsItem = false, possitionCommentReview = false;
                        if (allTRComments.FilterByCalculationGroupAndItem(cg.CalculationGroupID, item.CalculationItemID).CreatedByUserID != 0)
                        {
                            commentsItem = true;
                            cellList.AddCell(columnList.ColumnIndex("SpacerGeneralComment"), "comment", null, null, null, CellType.Comment, item.CalculationItemID);
                        }

                        // Item documents are filtered by both group and item ID.
                        if (allTRDocumentItems.FilterByCalculationItem(cg.CalculationGroupID, item.CalculationItemID).Count > 0)
                        {
                            documentsItem = true;
                            cellList.AddCell(columnList.ColumnIndex("SpacerDocuments"), "attachment", null, null, null, CellType.Attachment, item.CalculationItemID);
                        }

                        // The review comment for this item is tested by its CreatedByUserID, like
                        // the group's.
                        var trReviewCommentItem = allTRReviewComments.FilterByItem(cg.CalculationGroupID, item.CalculationItemID);
                        if (trReviewCommentItem.CreatedByUserID != 0)
                        {
                            possitionCommentReview = true;
                            string comment = "comments";
                            if (trReviewCommentItem.IsClosed)
                                comment = "comments_closed";

                            cellList.AddCell(columnList.ColumnIndex("SpacerReviewComment"), comment, null, null, null, CellType.ReviewComment, item.CalculationItemID);
                        }

                        // Starts true because it is only ever narrowed by the &= below.
                        bool allInvalidForTotals = true;
                        foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
                        {
                            // The item's stored values within this income type, which feed both
                            // its totals and its category cells.
                            List<TRRTCItem> itemGroup = trRTCRows[royaltyIncomeType].FilterItemLevelIncomeCategoryRowItems(cg.CalculationGroupID, item.CalculationItemID);

                            // allInvalidForTotals stays true only if no item of this row, across
                            // every income type, has an accrual value. Delete is offered only in
                            // that case.
                            allInvalidForTotals &= itemGroup.All(i => i.CalculationValue == null);

                            // In the totals the return is summed as stored, while a null accrual
                            // counts as 0; accruals of 100 and null sum to 100.
                            decimal totalNewCalculated = itemGroup.Sum(i => i.NewCalculationValue);
                            decimal totalCalculated = itemGroup.Sum(i => i.CalculationValue ?? 0);

                            // RTC_J rows take their totals from the header for sequences 1 and 2
                            // and from the item values otherwise.
                            if (cg.GroupCode == "RTC_J")
                            {
                                // RTC_J sequences 1 and 2 show the royalty percentages from the
                                // header in the total columns only, with no category cells.
                                if (item.Sequence == 1)
                                {
                                    decimal royaltyPctCurrentExclMin = 0;
                                    decimal royaltyPctTaxAccrualExclMin = 0;

                                    // Any type other than Refined takes the unrefined fields here.
                                    if (royaltyIncomeType == RTCIncomeType.Refined)
                                    {
                                        royaltyPctCurrentExclMin = trRTCHeader.NewRoyaltyPctExclMinRefined;
                                        royaltyPctTaxAccrualExclMin = trRTCHeader.RoyaltyPctExclMinRefined;
                                    }
                                    else
                                    {
                                        royaltyPctCurrentExclMin = trRTCHeader.NewRoyaltyPctExclMinUnrefined;
                                        royaltyPctTaxAccrualExclMin = trRTCHeader.RoyaltyPctExclMinUnrefined;
                                    }

                                    // The TR total shows the header's New percentage, Acc the
                                    // matching stored one, and Diff their difference, so 0.05
                                    // against 0.04 gives 0.01.
                                    cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), royaltyPctCurrentExclMin, StyleName.Percentage);
                                    cellList.AddCell(columnList.ColumnIndex($"AccTotal{royaltyIncomeType}"), royaltyPctTaxAccrualExclMin, StyleName.Percentage);
                                    cellList.AddCell(columnList.ColumnIndex($"DiffTotal{royaltyIncomeType}"), royaltyPctCurrentExclMin - royaltyPctTaxAccrualExclMin, StyleName.Percentage);
                                }
                                else if (item.Sequence == 2)
                                {
                                    decimal royaltyPctCurrent = 0;
                                    decimal royaltyPctTaxAccrual = 0;

                                    if (royaltyIncomeType == RTCIncomeType.Refined)
                                    {
                                        royaltyPctCurrent = trRTCHeader.NewRoyaltyPctRefined;
                                        royaltyPctTaxAccrual = trRTCHeader.RoyaltyPctRefined;
                                    }
                                    else
                                    {
                                        royaltyPctCurrent = trRTCHeader.NewRoyaltyPctUnrefined;
                                        royaltyPctTaxAccrual = trRTCHeader.RoyaltyPctUnrefined;
                                    }

                                    // Sequence 2 works like sequence 1 but reads the royalty
                                    // percentage fields without the ExclMin part.
                                    cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), royaltyPctCurrent, StyleName.Percentage);
                                    cellList.AddCell(columnList.ColumnIndex($"AccTotal{royaltyIncomeType}"), royaltyPctTaxAccrual, StyleName.Percentage);
                                    cellList.AddCell(columnList.ColumnIndex($"DiffTotal{royaltyIncomeType}"), royaltyPctCurrent - royaltyPctTaxAccrual, StyleName.Percentage);
                                }
                                else
                                {
                                    // The TR and Acc total styles are kept apart so that a badge
                                    // on one total does not mark the other.
                                    StyleName? styleNamePreScreenColumns = styleName;
                                    StyleName? styleNamePreComputColumns = styleName;

                                    if (item.DisplayText == "Gross sales @ royalty percentage" || item.DisplayText == "Royalty expense" || item.DisplayText == "Royalty net expense")
                                    {
                                        // The three summary rows show their totals in border
                                        // style.
                                        styleName = StyleName.Border;

                                        styleNamePreScreenColumns = styleName;
                                        styleNamePreComputColumns = styleName;

                                        if (item.DisplayText == "Royalty net expense")
                                        {
                                            // A negative royalty net expense gets a badge,
                                            // separately for the return and accrual totals, except
                                            // for the designated entity.
                                            if (totalNewCalculated < 0 && !isThisCompanyDesignatedEntity)
                                                styleNamePreScreenColumns = StyleName.Badge;

                                            if (totalCalculated < 0 && !isThisCompanyDesignatedEntity)
                                                styleNamePreComputColumns = StyleName.Badge;
                                        }
                                    }
                                    else
                                    {
                                        // Other RTC_J items are shown as bold red totals.
                                        styleName = StyleName.BoldRed;
                                        styleNamePreScreenColumns = styleName;
                                        styleNamePreComputColumns = styleName;
                                    }

                                    // Return and accrual totals each take their own style, which
                                    // may be a badge.
                                    cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), totalNewCalculated, styleNamePreScreenColumns);
                                    cellList.AddCell(columnList.ColumnIndex($"AccTotal{royaltyIncomeType}"), totalCalculated, styleNamePreComputColumns);
                                    // The Diff total uses styleName, so it never receives a badge.
                                    cellList.AddCell(columnList.ColumnIndex($"DiffTotal{royaltyIncomeType}"), totalNewCalculated - totalCalculated, styleName);

                                    for (int i = 0; i < royaltyCICSplit[royaltyIncomeType].Count; i++)
                                    {
                                        CompanyIncomeCategory cic = royaltyCICSplit[royaltyIncomeType][i];
                                        string columnSuffix = cic.CategoryDescription;

                                        // FilterDetailItem picks the stored value for one group,
                                        // item and category.
                                        TRRTCItem row = trRTCRows[royaltyIncomeType].FilterDetailItem(cg.CalculationGroupID, item.CalculationItemID, cic.CompanyIncomeCategoryID);

                                        // Within RTC_J, only "Less royalty expense recouped" gets
                                        // editable category cells. Every other item is shown
                                        // disabled in bold red.
                                        if (item.DisplayText != "Less royalty expense recouped")
                                        {
                                            // Every RTC_J item other than the recouped row shows
                                            // its category values disabled in bold red.
                                            cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, StyleName.BoldRed, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                            if (row.CalculationValue != null)
                                                cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, StyleName.BoldRed, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                            else
                                                cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.BoldRed);

                                            cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), StyleName.BoldRed, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                        }
                                        else
                                        {
                                            // Outside edit mode the recouped cells are blue; in
                                            // edit mode they start red.
                                            StyleName cellStyleName = isEditable ? StyleName.RegularRed : StyleName.RegularBlue;
                                            // In edit mode, a recouped value is marked as changed
                                            // whenever its accrual value is not 0, including when
                                            // it is null.
                                            if (isEditable && row.CalculationValue != 0)
                                                cellStyleName = StyleName.CalcValueChanged;

                                            WorksheetMapping mapping = worksheetMappings.FilterDetail("TRRTC", string.Empty, row.TRRTCItemID);
                                            // kLineSpacer is only ever true for RTC_E and the two
                                            // breakdown groups, so inside RTC_J this argument
                                            // equals isEditable.
                                            var mappingDilplayInfo = GlobalLogic.GetMappingDisplayInfo(isEditable && !kLineSpacer, cellStyleName, null, mapping, usedRows, percentageFormat);
                                            if (mappingDilplayInfo.Item1)
                                            {
                                                cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, mappingDilplayInfo.Item3, null, null, CellType.RegularCell, row.TRRTCItemID, mappingDilplayInfo.Item2, mappingDilplayInfo.Item5, null, mappingDilplayInfo.Item4);
                                            }
                                            else
                                            {
                                                if (kLineSpacer)
                                                    cellStyleName = StyleName.Border;

                                                cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, cellStyleName, null, null, CellType.RegularCell, row.TRRTCItemID, !isEditable || kLineSpacer);
                                            }

                                            if (row.CalculationValue != null)
                                                cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, kLineSpacer ? StyleName.Border : StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                            else
                                                cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, kLineSpacer ? StyleName.Border : StyleName.RegularBlue);

                                            cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), kLineSpacer ? StyleName.Border : StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Style shared by the three total columns of every item row
                                // outside RTC_J.
                                StyleName styleNameForTotalsColumn = StyleName.BoldRed;
                                // In RTC_K, sequences 5 and 7 use border style and the rest bold
                                // red; elsewhere, kLineSpacer rows use border style.
                                if (cg.GroupCode == "RTC_K")
                                {
                                    if (item.Sequence == 5 || item.Sequence == 7)
                                    {
                                        styleNameForTotalsColumn = StyleName.Border;
                                    }
                                    else
                                        styleNameForTotalsColumn = StyleName.BoldRed;
                                }
                                else
                                if (kLineSpacer)
                                {
                                    styleNameForTotalsColumn = StyleName.Border;
                                }

                                // In these rows all three total columns share one style, unlike
                                // RTC_J, where the TR and Acc totals can differ.
                                cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), totalNewCalculated, styleNameForTotalsColumn);
                                cellList.AddCell(columnList.ColumnIndex($"AccTotal{royaltyIncomeType}"), totalCalculated, styleNameForTotalsColumn);
                                cellList.AddCell(columnList.ColumnIndex($"DiffTotal{royaltyIncomeType}"), totalNewCalculated - totalCalculated, styleNameForTotalsColumn);

                                for (int i = 0; i < royaltyCICSplit[royaltyIncomeType].Count; i++)
                                {
                                    CompanyIncomeCategory cic = royaltyCICSplit[royaltyIncomeType][i];

                                    // Used only for the H-family test below.
                                    bool includeMiningColumn = cic.HasMiningIncome;
                                    string columnSuffix = cic.CategoryDescription;

                                    TRRTCItem row = trRTCRows[royaltyIncomeType].FilterDetailItem(cg.CalculationGroupID, item.CalculationItemID, cic.CompanyIncomeCategoryID);

                                    // H-family rows show category cells only for categories with
                                    // mining income, so other categories stay blank there.
                                    if ((isHGroup && includeMiningColumn) || !isHGroup)
                                    {
                                        // RTC_L and RTC_M values are always read-only.
                                        if (cg.GroupCode == "RTC_L" || cg.GroupCode == "RTC_M")
                                        {
                                            // RTC_L and RTC_M category cells are disabled and
                                            // blue, whether or not the grid is editable.
                                            cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);

                                            if (row.CalculationValue != null)
                                                cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                            else
                                                cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.RegularBlue);

                                            cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                        }
                                        else
                                        {
                                            // The mapping is looked up before branching because
                                            // only some of the branches below use it.
                                            WorksheetMapping mapping = worksheetMappings.FilterDetail("TRRTC", string.Empty, row.TRRTCItemID);
                                            StyleName styleNameColumn = isEditable ? StyleName.RegularRed : StyleName.RegularBlue;

                                            // The accrual is nullable, so a null value also
                                            // compares unequal to 0 and in edit mode marks the
                                            // cell as changed.
                                            if (isEditable && row.CalculationValue != 0)
                                                styleNameColumn = StyleName.CalcValueChanged;

                                            // In RTC_K, sequences 5, 6 and 7 are disabled display
                                            // rows. Only the remaining sequences 1 to 4 can be
                                            // edited.
                                            if (cg.GroupCode == "RTC_K")
                                            {
                                                // Sequences 5 and 7 show all three values disabled
                                                // in border style, matching their border-style
                                                // totals.
                                                if (item.Sequence == 5 || item.Sequence == 7)
                                                {
                                                    cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, StyleName.Border, null, null, CellType.DisabledCell, row.TRRTCItemID);

                                                    if (row.CalculationValue != null)
                                                        cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, StyleName.Border, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                    else
                                                        cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.Border);

                                                    cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), StyleName.Border, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                }
                                                else if (item.Sequence == 6)
                                                {
                                                    // Sequence 6 shows its values disabled in bold red,
                                                    // matching its bold red totals.
                                                    cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, StyleName.BoldRed, null, null, CellType.DisabledCell, row.TRRTCItemID);

                                                    if (row.CalculationValue != null)
                                                        cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, StyleName.BoldRed, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                    else
                                                        cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.BoldRed);

                                                    cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), StyleName.BoldRed, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                }
                                                else
                                                {
                                                    // Only RTC_K sequences 1 to 4 reach this editable
                                                    // path, since items above 7 were skipped earlier.
                                                    var mappingDilplayInfo = GlobalLogic.GetMappingDisplayInfo(isEditable && !kLineSpacer, styleNameColumn, null, mapping, usedRows, percentageFormat);
                                                    if (mappingDilplayInfo.Item1)
                                                    {
                                                        cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, mappingDilplayInfo.Item3, null, null, CellType.RegularCell, row.TRRTCItemID, mappingDilplayInfo.Item2, mappingDilplayInfo.Item5, null, mappingDilplayInfo.Item4);
                                                    }
                                                    else
                                                    {
                                                        cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, styleNameColumn, null, null, CellType.RegularCell, row.TRRTCItemID, !isEditable || kLineSpacer);
                                                    }

                                                    if (row.CalculationValue != null)
                                                        cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                    else
                                                        cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, StyleName.RegularBlue);

                                                    cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                }

                                            }
                                            else
                                            {
                                                // Every group other than RTC_J, RTC_K, RTC_L and
                                                // RTC_M comes here; fixed rows are passed to the
                                                // mapping as not editable.
                                                var mappingDilplayInfo = GlobalLogic.GetMappingDisplayInfo(isEditable && !kLineSpacer, styleNameColumn, null, mapping, usedRows, percentageFormat);

                                                if (mappingDilplayInfo.Item1)
                                                {
                                                    cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, mappingDilplayInfo.Item3, null, null, CellType.RegularCell, row.TRRTCItemID, mappingDilplayInfo.Item2, mappingDilplayInfo.Item5, null, mappingDilplayInfo.Item4);
                                                }
                                                else
                                                {
                                                    // An unmapped fixed row switches to border style to
                                                    // match its border-style totals.
                                                    if (kLineSpacer)
                                                    {
                                                        styleNameColumn = StyleName.Border;
                                                    }

                                                    cellList.AddCell(columnList.ColumnIndex($"TR{columnSuffix}"), row.NewCalculationValue, styleNameColumn, null, null, CellType.RegularCell, row.TRRTCItemID, !isEditable || kLineSpacer);
                                                }

                                                // On fixed rows the accrual and difference cells
                                                // also use border style.
                                                if (row.CalculationValue != null)
                                                    cellList.AddCell(columnList.ColumnIndex($"Acc{columnSuffix}"), row.CalculationValue, kLineSpacer ? StyleName.Border : StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                                else
                                                    cellList.AddCell<string>(columnList.ColumnIndex($"Acc{columnSuffix}"), string.Empty, kLineSpacer ? StyleName.Border : StyleName.RegularBlue);

                                                cellList.AddCell(columnList.ColumnIndex($"Diff{columnSuffix}"), row.NewCalculationValue - (row.CalculationValue ?? 0), kLineSpacer ? StyleName.Border : StyleName.RegularBlue, null, null, CellType.DisabledCell, row.TRRTCItemID);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Item rows gather their extra data in their own "d" list.
                        XmlList generatorsItemCells = new XmlList("d");
                        bool generatorsItemAddComments = false, gGeneratorsIDocuments = false;

                        // RTC_J items never offer comments, documents or review comments.
                        if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            if (cg.GroupCode != "RTC_J")
                            {
                                generatorsItemAddComments = true;
                                gGeneratorsIDocuments = true;
                            }
                        }

                        bool generatorsItemAddReviewComments = false;
                        // As on the group row, reviewer-type roles come first and the preparer
                        // roles are checked only when none of them is held.
                        if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
                        {
                            if (cg.GroupCode != "RTC_J")
                            {
                                generatorsItemAddReviewComments = true;
                            }
                        }
                        else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                        {
                            if (cg.GroupCode != "RTC_J")
                            {
                                // Preparers get review comments on an item only when a review
                                // thread already exists on it.
                                if (possitionCommentReview)
                                    generatorsItemAddReviewComments = true;
                            }
                        }

                        // The item annotation pairs what already exists on the item with what the
                        // user may add.
                        generatorsItemCells.Add(new Annotation { Comments = commentsItem, AddComments = generatorsItemAddComments, Documents = documentsItem, AddDocuments = gGeneratorsIDocuments, ReviewComments = possitionCommentReview, AddReviewComments = generatorsItemAddReviewComments });

                        bool generatorsItemAdd = false;
                        // New items can be added in groups that allow children, except RTC_J and
                        // RTC_K, and only by preparers, reviewers or approvers.
                        if (cg.AllowChildren && cg.GroupCode != "RTC_J" && cg.GroupCode != "RTC_K")
                        {
                            // Capture-only preparers are left out here, as for the group row's add
                            // right.
                            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                            {
                                generatorsItemAdd = true;
                            }
                        }

                        // Delete requires add rights, a non-fixed row and no accrual value in any
                        // of its cells.
                        generatorsItemCells.Add(new AddDelete { Add = generatorsItemAdd, Delete = !kLineSpacer && allInvalidForTotals && generatorsItemAdd });

                        bool generatorsItemMoveUp = false, generatorsItemMoveDown = false;

                        // preColcGenGap marks rows whose group allows reordering at all; the role
                        // and fixed-row checks follow.
                        bool preColcGenGap = false;

                        // Reordering is allowed only for RTC_E items after sequence 4 and for
                        // items in groups other than RTC_J and RTC_K.
                        if (cg.GroupCode == "RTC_E")
                        {
                            if (item.Sequence > 4)
                            {
                                preColcGenGap = true;
                            }
                        }
                        else if (cg.GroupCode != "RTC_J" && cg.GroupCode != "RTC_K")
                        {
                            preColcGenGap = true;
                        }


                        if (preColcGenGap)
                        {
                            if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                            {

                                // Fixed rows never get move rights, which covers RTC_E items 1 to
                                // 4 and every row of the breakdown groups.
                                if (!kLineSpacer)
                                {
                                    // The bounds are the lowest and highest sequence among the
                                    // group's items, so gaps in the numbering do not matter.
                                    int firstItemSequence = itemsGroup.Min(i => i.Sequence);

                                    // RTC_E items 1 to 4 are fixed, so the movable range starts at
                                    // 5. With sequences 5 to 9, item 5 can only move down and item
                                    // 9 can only move up.
                                    if (cg.GroupCode == "RTC_E")
                                        firstItemSequence = 5;

                                    // With sequences 1, 2 and 3, item 1 can only move down, item 3
                                    // only up, and item 2 both ways; a group with a single item
                                    // allows neither.
                                    int lastItemSequence = itemsGroup.Max(i => i.Sequence);

                                    if (item.Sequence > firstItemSequence)
                                        generatorsItemMoveUp = true;
                                    if (item.Sequence >= firstItemSequence && item.Sequence < lastItemSequence)
                                        generatorsItemMoveDown = true;
                                }
                            }
                        }

                        // The move entry is always added, with both flags false when reordering is
                        // not allowed.
                        generatorsItemCells.Add(new Move { Up = generatorsItemMoveUp, Down = generatorsItemMoveDown });

                        generatorsItemCells.Add(new Validate { Skip = true });

                        // The item row carries the group ID and code, the item ID and the
                        // sequence, so actions on the row refer back to this item.
                        rowList.AddRow(rowIndex++, null, true, null, true, cg.CalculationGroupID, cg.GroupCode, item.CalculationItemID, item.Sequence, null, cellList, null, children: generatorsItemCells);

                        // Extra rows follow RTC_J items 1 and 3. They carry no group or item IDs,
                        // so they take no annotations, add, delete or move actions.
                        if (cg.GroupCode == "RTC_J")
                        {
                            if (item.Sequence == 1)
                            {
                                cellList = new CellList();
                                // The label cell is added with just its column and text.
                                cellList.AddCell(columnList.ColumnIndex("Item"), "Minimum percentage");

                                foreach (string typeRow in typeRows)
                                {
                                    foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
                                    {
                                        // The minimum percentage is the fixed value 0.005, shown
                                        // as 0.5%, written into every block's total column,
                                        // including Diff.
                                        cellList.AddCell(columnList.ColumnIndex($"{typeRow}Total{royaltyIncomeType}"), 0.005m, StyleName.Percentage);
                                    }
                                }

                                generatorsItemCells = new XmlList("d");
                                generatorsItemCells.Add(new Validate { Skip = true });

                                rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList, null, children: generatorsItemCells);
                            }
                            else if (item.Sequence == 3)
                            {
                                cellList = new CellList();
                                cellList.AddCell(columnList.ColumnIndex("Item"), "Less transitional credit");

                                // Only the total columns are filled, one set for each kept income
                                // type.
                                foreach (RTCIncomeType royaltyIncomeType in royaltyIncomeTypes)
                                {
                                    decimal transitionalCreditCurrent = 0, transitionalCreditTaxAccrual = 0;
                                    // The cell type starts as the labelled type and changes only
                                    // for Unrefined.
                                    CellType cellType = CellType.RegularCellLabled;
                                    // Refined uses the labelled cell type and unrefined the
                                    // unlabelled one. The cell type's name is also the key used to
                                    // find the header worksheet mapping, so both types can map
                                    // separately against the same header ID.
                                    if (royaltyIncomeType == RTCIncomeType.Refined)
                                    {
                                        transitionalCreditCurrent = trRTCHeader.NewTransitionalCreditRefined;
                                        transitionalCreditTaxAccrual = trRTCHeader.TransitionalCreditRefined;
                                    }
                                    else if (royaltyIncomeType == RTCIncomeType.Unrefined)
                                    {
                                        transitionalCreditCurrent = trRTCHeader.NewTransitionalCreditUnrefined;
                                        transitionalCreditTaxAccrual = trRTCHeader.TransitionalCreditUnrefined;
                                        cellType = CellType.RegularCellUnLabled;
                                    }

                                    // The mapping key combines "TRRTCH", the cell type's name and
                                    // the header ID, so the refined and unrefined credits are
                                    // mapped separately.
                                    WorksheetMapping mapping = worksheetMappings.FilterDetail("TRRTCH", cellType.ToString(), trRTCHeader.TRRTCHeaderID);
                                    StyleName styleNameColumns = isEditable ? StyleName.RegularRed : StyleName.RegularBlue;

                                    // In edit mode, the transitional credit is marked as changed
                                    // when its accrual value is not 0.
                                    if (isEditable && transitionalCreditTaxAccrual != 0)
                                    {
                                        styleNameColumns = StyleName.CalcValueChanged;
                                    }

                                    // The credit row is never a fixed row, so isEditable is passed
                                    // as it is.
                                    var mappingDilplayInfo = GlobalLogic.GetMappingDisplayInfo(isEditable, styleNameColumns, null, mapping, usedRows, percentageFormat);
                                    if (mappingDilplayInfo.Item1)
                                    {
                                        // Mapped credit cells carry the header ID in place of an
                                        // item ID, and their cell type tells refined from
                                        // unrefined.
                                        cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), transitionalCreditCurrent, mappingDilplayInfo.Item3, null, null, cellType, trRTCHeader.TRRTCHeaderID, mappingDilplayInfo.Item2, mappingDilplayInfo.Item5, null, mappingDilplayInfo.Item4);
                                    }
                                    else
                                    {
                                        // Unmapped credit cells are read-only exactly when the
                                        // grid is not editable, and they also carry the header ID.
                                        cellList.AddCell(columnList.ColumnIndex($"TRTotal{royaltyIncomeType}"), transitionalCreditCurrent, styleNameColumns, null, null, cellType, trRTCHeader.TRRTCHeaderID, !isEditable);
                                    }
                                    // Accrual and difference totals are plain blue cells with no
                                    // mapping and no ID; a return credit of 500 against 300 shows
                                    // a difference of 200.
                                    cellList.AddCell(columnList.ColumnIndex($"AccTotal{royaltyIncomeType}"), transitionalCreditTaxAccrual, StyleName.RegularBlue);
                                    cellList.AddCell(columnList.ColumnIndex($"DiffTotal{royaltyIncomeType}"), transitionalCreditCurrent - transitionalCreditTaxAccrual, StyleName.RegularBlue);
                                }

                                generatorsItemCells = new XmlList("d");
                                generatorsItemCells.Add(new Validate { Skip = true });

                                rowList.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cellList, null, children: generatorsItemCells);
                            }
                        }
                    }
                }

                // Sorting by index puts columns and rows in their final order before
                // serialisation.
                columnList.Sort();
                // Rows are put into their final order by index, matching the order in which they
                // were created.
                rowList.Sort();

                int headingRows = 2;

                // Printing repeats the item column and the first two rows on each page.
                PrintData printData = new PrintData { HeadingColumns = 1, HeadingRows = headingRows };

                // Styles come from the global style list, not from this calculation.
                RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

                // The "d" list collects the context records sent alongside the grid.
                XmlList data = new XmlList("d");

                // These entries are added in a fixed order: type, lock, options, accrual, company,
                // groups, tax return, categories, workbook, cells, mappings, review request,
                // message.
                data.Add(calcType);
                data.Add(currentLock);
                data.Add(calcOptions);
                data.Add(currentCalculation);
                data.Add(currentCompany);
                data.Add(currentCompanyListCompanyGroup);
                data.Add(currentTaxReturn);
                data.Add(currentCompanyIncomeCategoryList);
                data.Add(currentWorkbook);
                data.Add(currentWorksheetCellList);
                data.Add(currentWorkSheetMappingList);
                data.Add(currentLastReviewRequest);
                data.Add(currentTaskMessage);

                // The grid combines the print settings, global styles and the sorted columns and
                // rows.
                Grid grid = new Grid { PrintData = printData, Styles = styles, Columns = columnList, Rows = rowList };

                // The data list and the grid are returned together in one GridResult.
                GridResult gridResult = new GridResult(data, grid);

                return gridResult;
            }
            else
            {
                // No approved accrual exists at the tax return end date, so no grid is built.
                return null;
            }
        }
        #endregion
    }
}
