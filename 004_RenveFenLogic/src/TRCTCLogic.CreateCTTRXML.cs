/*
 * Builds the current tax review grid for one tax return year: a metadata list describing the
 * return, its company, currencies, lock, review task and workbook mappings, plus a grid comparing
 * the return's stored values with those of the closest approved accrual calculation. Both public
 * entry points feed one private builder. The special entry point first loads the return's income
 * categories, and that list alone decides whether per-category columns, cells and group skip rules
 * appear. The builder reads all of its data up front, then emits the columns, the fixed header
 * rows, and for each calculation group a group row followed by its item rows in item sequence
 * order. One running counter numbers the rows, so the order in which rows are emitted is the order
 * in which they appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Data.Objects;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using Company = RenveFen.Framework.Model.Entities.Company;
using FixedRebate = RenveFen.Framework.Model.Entities.FixedRebate;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        /// <summary>
        /// Passes null for the income categories. The builder turns that into an empty list, so the
        /// grid gets no category columns, an empty "cicl" list and the no-income-category group
        /// skip rule.
        /// </summary>
        public static async Task<GridResult> CreateNormalCTTRXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            return await CreateCTTRXML(db, trYearID, showFC, lockInfo, null, roles);
        }

        /// <summary>
        /// The grid of CreateNormalCTTRXML; given the return's income categories (as
        /// CreateSpecialCTTRXML passes them), it adds the per-category columns and cells described
        /// at CreateSpecialCTTRXML. Without categories (null) it builds the normal grid unchanged.
        /// </summary>
        private static async Task<GridResult> CreateCTTRXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, List<CompanyIncomeCategory> incomeCategories, string[] roles)
        {
            // Both decimal-place settings are read first. percentageDecPlaces rounds the tax rate
            // and exchangeRateDecPlaces rounds the three exchange rate values in the FC block.
            int percentageDecPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            int exchangeRateDecPlaces = await GlobalLogic.GetExchangeRateDecimalPlaces(db);

            var currentCalctype = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");
            var thisTRYear = DatabaseSelector.SelectTRYear(db, trYearID);
            var thisCompany = await DatabaseSelector.SelectCompany(db, thisTRYear.CompanyID);
            var lstCalculatinStates = DatabaseSelector.SelectAllCalculationStates(db);
            var thisCalculationState = EnumerableFilter.FilterItem(lstCalculatinStates, thisTRYear.CalculationStateID);

            // The CTC groups and items are the configuration for this return. The groups drive the
            // outer loop below, and the items give each stored row its sequence, display text and
            // edit rule.
            List<Group> lstGroup = await FetchHelper.SelectGroupsByCompany(db, thisTRYear.CompanyID);
            List<CalculationGroup> lstCTCCG = FetchHelper.SelectCalculationGroupsCTCByTaxReturn(db, trYearID);
            List<CalculationItem> lstCTCCI = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, trYearID);

            // Holds every stored value row of the return: group totals, item rows and, with
            // categories, the per-category rows. Each cell below picks its row out of this list by
            // group, item and category.
            List<TRCTCItem> lstTRCTCItem = DatabaseSelector.SelectTRCTCItems(db, trYearID);
            List<TRComment> lstTRCTCComment = DatabaseSelector.SelectTRComments(db, trYearID);
            List<TRReviewComment> lstTRReviewComment = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, currentCalctype.CalculationTypeID);
            List<TRDocumentItem> lstTRCTCDocument = DatabaseSelector.SelectTRDocumentItems(db, trYearID);
            // Null becomes an empty list, so every later Count, Any and foreach over the
            // categories works without a null check, and an empty list behaves exactly like null.
            List<CompanyIncomeCategory> lstIncomeCategories = incomeCategories ?? new List<CompanyIncomeCategory>();

            // The local and functional currencies are each resolved for the company as of the
            // return's end date. When both resolve to the same currency, AllowFC in the table
            // settings is false.
            var thisLC = FetchHelper.SelectLC(db, thisCompany.CompanyID, thisTRYear.EndDate);
            var thisLCCurrency = DatabaseSelector.SelectCurrency(db, thisLC.CurrencyID);

            var thisFC = FetchHelper.SelectFC(db, thisCompany.CompanyID, thisTRYear.EndDate);
            var thisFCCurrency = DatabaseSelector.SelectCurrency(db, thisFC.CurrencyID);

            // The approved accrual closest to the return's end date supplies the tax period for
            // the exchange rates and the creation date used by the FC and CIC rate checks.
            CalcHeader aCalcHeader = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, thisCompany.CompanyID, thisTRYear.EndDate);

            // Without an approved accrual the build stops here, before the workbook is loaded or
            // the lock is requested.
            if (aCalcHeader == null)
            {
                throw new NoDataException("There is no approved calculation for this tax return.");
            }

            bool isreciprocal = false;
            // FetchExchangeRate reports through isreciprocal whether the rate pair is held the
            // other way round, and the two labels below are built in swapped order to match.
            var exchangeRate = FetchHelper.FetchExchangeRate(db, aCalcHeader.TaxPeriodId, thisLC.CurrencyID, thisFC.CurrencyID, out isreciprocal);
            string currencyLabel = string.Empty;
            string exchangeRateLabel = string.Empty;
            // Example: with local code A and functional code B and isreciprocal false,
            // currencyLabel is "A / B" and exchangeRateLabel is "B / A". When isreciprocal is true
            // the two are reversed. Each rate row later picks one of the two labels by its own
            // Swap flag.
            if (!isreciprocal)
            {
                currencyLabel = thisLCCurrency.CurrencyCode + " / " + thisFCCurrency.CurrencyCode;
                exchangeRateLabel = thisFCCurrency.CurrencyCode + " / " + thisLCCurrency.CurrencyCode;
            }
            else
            {
                currencyLabel = thisFCCurrency.CurrencyCode + " / " + thisLCCurrency.CurrencyCode;
                exchangeRateLabel = thisLCCurrency.CurrencyCode + " / " + thisFCCurrency.CurrencyCode;
            }

            // Dated by the accrual's creation, this flag feeds both NewFCValid and the AllowFC
            // condition in the table settings.
            bool newFCValid = await ManagerLogic.IsFCValid(db, aCalcHeader.DateCreated);

            // The rendered workbook is fetched for this user. The used rows of its hidden mapping
            // worksheet become workbookCellMapping, which the "wcl" list and every
            // GetMappingDisplayInfo call below read.
            RenderedWorkbookContainer RWC = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);
            List<DevExpress.Spreadsheet.CellRange> workbookCellMapping = new List<DevExpress.Spreadsheet.CellRange>();

            var hiddenWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(RWC.RenderedWorkbook);

            workbookCellMapping = WorkbookUtils.GetUsedRows(hiddenWorksheet);

            var lstWorksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID);
            // Only the first fixed rebate of the return is used. When there is none, an empty
            // FixedRebate takes its place, so the later rebate checks on items need no null test.
            FixedRebate thisFixedRebate = DatabaseSelector.SelectFixedRebatesByCalculation(db, trYearID).FirstOrDefault();

            if (thisFixedRebate == null)
            {
                thisFixedRebate = new FixedRebate();
            }

            // TBAvailable in the table settings treats the trial balance as present when its
            // CreatedByUserID is non-zero.
            MergedReport aTrialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TR", trYearID);
            bool isRoyaltyValid = await ManagerLogic.IsRoyaltyValid(db, thisTRYear.DateCreated);
            // Royalty needs both the date check and the company's own UseRoyalty flag.
            bool allowRoyalty = isRoyaltyValid && thisCompany.UseRoyalty;
            // The flags CalculateSpecialTRCTC derives for the income category groups (CTC_O to CTC_W).
            // Royalty availability is allowRoyalty above, dated by the return year's creation where
            // the calculation dates IsRoyaltyValid by the accrual's creation.
            bool miningIncomeCategories = lstIncomeCategories.Any(ic => (ic.HasMiningIncome) && ic.MineNumber > 0);
            bool anyIsolatedIncomeCategories = lstIncomeCategories.Any(ic => ic.IsIsolated) && await ManagerLogic.IsCICRateValid(db, aCalcHeader.DateCreated);
            bool anyGoldMineIncomeCategories = lstIncomeCategories.Any(cic => cic.MineTypeID == MineTypeEnum.Gold);
            List<TaskHeader> submittedForReviewTaskHeaders = DatabaseSelector.SelectTaskHeadersTRSubmittedForReviewByCalculation(db, trYearID);
            // Prefers the newest review task this user sent. The fallback to tasks addressed to
            // the user applies only when the user sent none.
            List<TaskHeader> reviewTaskHeaders = submittedForReviewTaskHeaders.Where(th => th.SenderID == lockInfo.UserID).OrderByDescending(th => th.DateCreated).ToList();
            if (reviewTaskHeaders.Count == 0)
            {
                //recall party
                reviewTaskHeaders = submittedForReviewTaskHeaders.Where(th => th.RecipientID == lockInfo.UserID).OrderByDescending(th => th.DateCreated).ToList();
            }

            // With no matching task an empty TaskHeader takes its place, so the message lookup,
            // the recipient lookup and the XML copy below all run on a default object.
            var lastReviewRequest = reviewTaskHeaders.FirstOrDefault() ?? new TaskHeader();

            var lstTaskMessage = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, lastReviewRequest.TaskHeaderID);
            var lstTaskMessageFiltered = lstTaskMessage.Where(tm => tm.TaskHeaderID == lastReviewRequest.TaskHeaderID);

            // Takes the newest message of the chosen task header. When there is none, an empty
            // TaskMessage is used, so the message recipient lookup below still has an object to
            // read.
            TaskMessage lastReviewMessage = lstTaskMessageFiltered.OrderByDescending(tm => tm.DateCreated).FirstOrDefault();
            if(lastReviewMessage == null)
            {
                lastReviewMessage = lstTaskMessage.Where(tm => tm.TaskHeaderID == lastReviewRequest.TaskHeaderID).OrderByDescending(tm => tm.DateCreated).FirstOrDefault() ?? new TaskMessage();
            }

            // isSA and hasLimitationRow together decide the CTC_I group label and which of its
            // limitation items appear.
            bool isSA = AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);
            bool hasLimitationRow = AssessableLossGeneralUtils.ContainsLimitationRow(lstCTCCG, lstCTCCI);
            // This is the company's tax-paying group. SingleOrDefault throws if the company
            // belongs to more than one such group.
            Group thisGroup = db.CompanyGroup.Where(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer).Select(x => x.Group).SingleOrDefault();
            // True only when that group's designated entity is this company; with no group the
            // null comparison yields false. This differs from the IsCompanyDivision extension used
            // below, which is checked on the company and the return year.
            bool isCompanyDivision = thisGroup?.DesignatedEntityCompanyID == thisCompany.CompanyID;

            bool isEditable = false;
            bool isInProgress = false;
            // Item1 of the lock result says whether this user holds the lock. Item2 is the lock
            // record itself, whose creator is named in the lock XML.
            var lockResult = await AccessLogic.TryGetLock(db, lockInfo);
            bool lockedByMe = lockResult.Item1;
            Lock taxReturnLock = lockResult.Item2;
            var lockOwner = await DatabaseSelector.SelectUser(db, taxReturnLock.CreatedByUserID);
            bool readOnlyUser = false;

            // Editing rights come only from holding the lock. When another user holds it,
            // isEditable, isInProgress and readOnlyUser all stay false.
            if (lockedByMe)
            {
                isEditable = IsTaxReturnEditable(db, trYearID, roles);
                // A user is read-only only when "Preparer (Capture Only)" is their sole role. A
                // user who also has another role is not read-only.
                if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
                {
                    readOnlyUser = true;
                }
                // The review comment permission depends on the roles, the return's calculation
                // state and how many review comments already exist. It feeds AllowReviewComments
                // in both settings objects.
                isInProgress = CalculationLogic.AreReviewCommentsAllowed(roles, thisTRYear.CalculationStateID, lstCalculatinStates, lstTRReviewComment.Count);
            }

            MetaMessage mm = new MetaMessage()
            {
                Message = MetaMessage.Messages.None,
            };

            string percentageFormatStr = await GlobalLogic.CreatePercentageFormat(db);

            // Tags the grid "TR_CTC" and carries the number, percentage and exchange rate formats
            // used to display the values.
            var calcType = new CalcType
            {
                Value = "TR_CTC",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = percentageFormatStr,
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // The lock information text is fetched only when someone else holds the lock. For the
            // holder it stays empty, while the user name always names the lock's creator.
            var lockXml = InitHelper.CopyFrom(new RenveFen.Data.Lock
            {
                UserName = lockOwner.FirstName + " " + lockOwner.LastName,
                LockInfo = lockedByMe ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, taxReturnLock),
                LockExpiry = LockLogic.GetLockExpiry(taxReturnLock),
                LockedByMe = lockedByMe
            }, taxReturnLock);

            // AllowFC needs different local and functional currencies and a valid FC date.
            // RoyaltyAvailable and AllowCICRate are fixed to false here, while AllowRoyalty
            // carries allowRoyalty.
            var tableSettings = new CTCCalcOptions
            {
                Editable = isEditable,
                Title = "TR - CTC - [" + thisCompany.CompanyName + " - " + thisTRYear.Description + "]",
                State = thisCalculationState.StateName,
                TBAvailable = aTrialBalance.CreatedByUserID != 0,
                NewFCValid = newFCValid,
                AllowFC = !(thisLCCurrency.CurrencyID == thisFCCurrency.CurrencyID) && newFCValid,
                AllowReviewComments = isInProgress,
                AllowRoyalty = allowRoyalty,
                RoyaltyAvailable = false,
                AllowCICRate = false,
                IncludeReviewStage = thisCompany.IncludeReviewStage
            };

            // Copied from the accrual header rather than from the return. NewFCValid is set to
            // true here whatever newFCValid is; only the table settings carry the computed flag.
            var currentCalculation = InitHelper.CopyFrom(new CurrentCalculation
            {
                StateName = thisCalculationState.StateName,
                Editable = isEditable,
                AllowReviewComments = isInProgress,
                NewFCValid = true
            }, aCalcHeader);

            var cXml = InitHelper.CopyFrom(new RenveFen.Data.Company(), thisCompany);

            // Lists every group of the company, not only the tax-paying group found above.
            XmlList gl = new XmlList("gl");
            foreach (var node in lstGroup)
            {
                var _gl = InitHelper.CopyFrom(new RenveFen.Data.Group(), node);
                gl.Add(_gl);
            }

            var trYearXml = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), thisTRYear);
            var lc = InitHelper.CopyFrom((RenveFen.Data.Currency)new LocalCurrency(), thisLCCurrency);
            var fc = InitHelper.CopyFrom((RenveFen.Data.Currency)new FunctionalCurrency(), thisFCCurrency);
            XmlList cicl = new XmlList("cicl");
            // Stays empty without categories, so "cicl" is present in the metadata either way.
            foreach (var cic in lstIncomeCategories)
            {
                cicl.Add(InitHelper.CopyFrom(new RenveFen.Data.CompanyIncomeCategory(), cic));
            }

            var xmlWorkbook = new RenveFen.Data.Workbook
            {
                ID = RWC.WorkbookId,
            };

            XmlList wcl = new XmlList("wcl");
            // Each non-empty used row of the hidden sheet becomes a worksheet cell. Its ID is the
            // row's top index, its location is the first column's formula with the first character
            // removed (for a formula string, the leading equals sign), and its name is the second
            // column's value.
            foreach (var row in workbookCellMapping)
            {
                if (!WorkbookUtils.IsSpecialRowEmpty(row))
                {
                    var worksheetCell = new WorksheetCell()
                    {
                        ID = row.TopRowIndex,
                        SheetLocation = Convert.ToString(row[0, 0].Formula).Remove(0, 1),
                        LocationName = Convert.ToString(row[0, 1].Value)
                    };
                    wcl.Add(worksheetCell);
                }
            }

            XmlList wmlXml = new XmlList("wml");
            foreach (var node in lstWorksheetMappings)
            {
                var wmx = InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), node);
                wmlXml.Add(wmx);
            }

            var fr = InitHelper.CopyFrom(new RenveFen.Data.FixedRebate(), thisFixedRebate);

            var reviewRecipient = await DatabaseSelector.SelectUser(db, lastReviewRequest.RecipientID);
            // The recipient's full name is built from the looked-up user, and AssociatedCompanyID
            // ties the task to this return's company.
            var taskHeaderXml = InitHelper.CopyFrom(new RenveFen.Data.TaskHeader
            {
                RecipientName = reviewRecipient.FirstName + " " + reviewRecipient.LastName,
                AssociatedCompanyID = thisTRYear.CompanyID
            }, lastReviewRequest);

            // A task with no sender is shown as sent by the system name. Otherwise the sender's
            // first and last name are looked up.
            if (lastReviewRequest.SenderID == null)
            {
                taskHeaderXml.SenderName = "RenveFen";
            }
            else
            {
                var reviewSender = await DatabaseSelector.SelectUser(db, lastReviewRequest.SenderID.Value);
                taskHeaderXml.SenderName = reviewSender.FirstName + " " + reviewSender.LastName;
            }

            var messageRecipient = await DatabaseSelector.SelectUser(db, lastReviewMessage.RecipientID);
            var taskMessageXml = InitHelper.CopyFrom(new RenveFen.Data.TaskMessage
            {
                RecipientName = messageRecipient.FirstName + " " + messageRecipient.LastName
            }, lastReviewMessage);

            // Column indices come from iRect in the order added. FC columns are appended only when
            // showFC is set, so the base columns keep the same indices either way.
            // With income categories, each block's total column is followed by one column per
            // category, keyed by the category ID (the TR RTC grid keys them by description; the ID
            // keeps two equal descriptions apart). The FC block keeps totals only, as no grid
            // sibling gives category FC columns.
            ColumnList columns = new ColumnList();
            // Example with two categories whose IDs are 7 and 9: Item is 0, the spacers are 1 to
            // 3, TRTotal is 4, TR7 is 5, TR9 is 6, SpacerAccrual is 7, AccTotal is 8, Acc7 and
            // Acc9 are 9 and 10, SpacerDiff is 11, DiffTotal is 12, and Diff7 and Diff9 are 13 and
            // 14. Any FC columns start at 15. Without categories DiffTotal is 8.
            int iRect = 0;

            //COLUMNS
            //GENERAL COMMENT
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "Item", 300, Column.ColumnTypes.Decimal, 50, 10, readOnly: false, sortMode: DataGridViewColumnSortMode.NotSortable);
            // These three narrow spacers sit after Item and hold each row's comment, attachment
            // and review status markers, keyed by the row's item ID.
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "SpacerGeneralComment", 25, Column.ColumnTypes.Spacer, 25, 25, headerText: "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "SpacerDocuments", 25, Column.ColumnTypes.Spacer, 25, 25, headerText: "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "SpacerReviewComment", 25, Column.ColumnTypes.Spacer, 25, 25, headerText: "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "TRTotal", 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            // Category columns are named by the block prefix plus the category ID, so ColumnIndex
            // can look them up later from the same key.
            foreach (var cic in lstIncomeCategories)
            {
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "TR" + cic.CompanyIncomeCategoryID, 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            }
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "SpacerAccrual", 25, Column.ColumnTypes.Spacer, 25, 25, headerText: "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "AccTotal", 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            foreach (var cic in lstIncomeCategories)
            {
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "Acc" + cic.CompanyIncomeCategoryID, 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            }
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "SpacerDiff", 25, Column.ColumnTypes.Spacer, 25, 25, headerText: "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "DiffTotal", 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            foreach (var cic in lstIncomeCategories)
            {
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "Diff" + cic.CompanyIncomeCategoryID, 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            }
            // The FC block holds totals only. It is followed by the three columns that carry the
            // rate rows built below.
            if (showFC)
            {
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "FCTRSpacer", 50, Column.ColumnTypes.Decimal, 50, 50, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "FCTRTotal", 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "FCAccSpacer", 50, Column.ColumnTypes.Decimal, 50, 50, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "FCAccTotal", 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "FCDiffSpacer", 50, Column.ColumnTypes.Decimal, 50, 50, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "FCDiffTotal", 75, Column.ColumnTypes.Decimal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
                // The last three FC columns hold the rate name, the currency pair label and the
                // rounded rate value of the OER, AER and CER rows.
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "FCSpacerRates", 40, Column.ColumnTypes.Decimal, 40, 40, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "FCRateLabel", 50, Column.ColumnTypes.Decimal, 50, 50, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, iRect++, "FCCurLabel", 70, Column.ColumnTypes.Decimal, 70, 70, sortMode: DataGridViewColumnSortMode.NotSortable);
                columns = RenveFen.Data.Helpers.CreateHelper.AddColumn<decimal>(columns, iRect++, "FCRate", 80, Column.ColumnTypes.Decimal, 80, 80, sortMode: DataGridViewColumnSortMode.NotSortable);
            }

            //ROWS
            RowList rows = new RowList();
            CellList cells = new CellList();
            // Every AddRow uses iRow++ as the index. The title is row 0, the block headings row 1
            // and the total labels row 2, and the first group's currency code row follows as row
            // 3.
            int iRow = 0;
            //HEADER
            cells = new CellList();
            string strTaxReturnHeader = "Tax Return - Current Tax Calculation - [" + thisCompany.CompanyName + " - " + thisTRYear.Description + "]";
            // The title cell spans columns.Count, which is the full width, so it can only be added
            // after every column exists.
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), strTaxReturnHeader, StyleName.NOTData_Header_Bold_Left_Text_Locked_Cell, columns.Count);
            rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, frozen: true, autoResize: true, cells: cells);

            //TR Heading
            cells = new CellList();
            // The negative IDs mark the fixed header and total cells. They cannot clash with real
            // item IDs, which the data cells use as their IDs.
            // With income categories each block heading spans its total column and the block's
            // category columns.
            int? headingSpan = lstIncomeCategories.Count > 0 ? lstIncomeCategories.Count + 1 : (int?)null;
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TRTotal"), "Tax Return", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, headingSpan, null, CellType.ColumnHeader, -100);
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("AccTotal"), "Tax Accrual", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, headingSpan, null, CellType.ColumnHeader, -101);
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("DiffTotal"), "Difference", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, headingSpan, null, CellType.ColumnHeader, -102);
            if (showFC)
            {
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCTRTotal"), "Tax Return", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnHeader);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCAccTotal"), "Tax Accrual", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnHeader);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCDiffTotal"), "Difference", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnHeader);
            }
            rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, frozen: true, autoResize: true, cells: cells);

            //TOTAL
            cells = new CellList();
            // This total-label row, like the rows above it, is frozen, so the headings stay
            // visible while the data rows scroll.
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TRTotal"), "Total - " + thisTRYear.Description, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnTotal, -200);
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("AccTotal"), "Total - " + thisTRYear.Description, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnTotal, -201);
            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("DiffTotal"), "Total - " + thisTRYear.Description, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnTotal, -202);
            if (showFC)
            {
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCTRTotal"), "Total - " + thisTRYear.Description, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnTotal, -900);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCAccTotal"), "Total - " + thisTRYear.Description, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnTotal, -901);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCDiffTotal"), "Total - " + thisTRYear.Description, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell, null, null, CellType.ColumnTotal, -902);
            }
            // Each category's description labels its columns in all three blocks. These labels sit
            // in the total-label row under the spanning block heading and carry no cell ID.
            foreach (var cic in lstIncomeCategories)
            {
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TR" + cic.CompanyIncomeCategoryID), cic.CategoryDescription, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Acc" + cic.CompanyIncomeCategoryID), cic.CategoryDescription, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Diff" + cic.CompanyIncomeCategoryID), cic.CategoryDescription, StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell);
            }
            rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, frozen: true, autoResize: true, cells: cells);
            //FC Rates
            int fxidx = 0;
            List<CellList> lstFCXRates = new List<CellList>();
            // The three rate rows are not added as rows of their own; they are merged into the
            // rows that follow the first shown group. Example trace: the first group row receives
            // OER, the separator row before the second group receives AER, and the second group
            // row receives CER. Every later separator is blank.
            if (showFC)
            {
                cells = new CellList();
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCRateLabel"), "OER", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCCurLabel"), exchangeRate.SwapOpening ? exchangeRateLabel : currencyLabel);
                // The rate is rounded to the configured exchange rate decimal places. The label
                // uses exchangeRateLabel when the rate's swap flag is set and currencyLabel
                // otherwise.
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCRate"), Math.Round(exchangeRate.OpeningRate, exchangeRateDecPlaces), StyleName.Title_NOTData_Header_Bold_Right_Text_Locked_Grey);
                lstFCXRates.Add(cells);

                cells = new CellList();
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCRateLabel"), "AER", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCCurLabel"), exchangeRate.SwapAverage ? exchangeRateLabel : currencyLabel);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCRate"), Math.Round(exchangeRate.AverageRate, exchangeRateDecPlaces), StyleName.Title_NOTData_Header_Bold_Right_Text_Locked_Grey);
                lstFCXRates.Add(cells);

                cells = new CellList();
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCRateLabel"), "CER", StyleName.NOTData_Header_Bold_Center_Text_Locked_Cell);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCCurLabel"), exchangeRate.SwapClosing ? exchangeRateLabel : currencyLabel);
                cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCRate"), Math.Round(exchangeRate.ClosingRate, exchangeRateDecPlaces), StyleName.Title_NOTData_Header_Bold_Right_Text_Locked_Grey);
                lstFCXRates.Add(cells);

            }

            // Adds one category's Tax Return, Tax Accrual and Difference cells for a stored
            // per-category row, with the row's own ID so an edit posts back to that row. The return
            // cell is a mapping-aware EditableOnline input when editable (styled as the item inputs
            // are), otherwise locked in the given style and lockedTRType (the type the row's locked
            // total takes: Total on a group row, locked EditableOnline on an item row).
            void AddIncomeCategoryCells(CellList cl, CompanyIncomeCategory cic, TRCTCItem cicItem, bool editable, StyleName lockedStyle, CellType lockedTRType, CellType lockedType)
            {
                // The return cell is mapping-aware only when editable. The call passes true for
                // editing because that is the only case that reaches it.
                if (editable)
                {
                    StyleName? snc = StyleName.NOTData_Grey_LeftBorder_Unlocked_Cell;
                    // The input turns green when the category row has no accrual value, or when
                    // its accrual value differs from the return value.
                    if (cicItem.CalculationValue == null || cicItem.CalculationValue != cicItem.NewCalculationValue)
                    {
                        snc = StyleName.Data_GreenFill_RightBorder_Text_Cell;
                    }
                    // The worksheet mapping is looked up by the category row's own item ID, so a
                    // category cell can be mapped separately from the total of its row.
                    WorksheetMapping cicWM = EnumerableFilter.FilterDetail(lstWorksheetMappings, "TRCTC", string.Empty, cicItem.TRCTCItemID);
                    var cicMappingInfo = GlobalLogic.GetMappingDisplayInfo(true, snc.Value, null, cicWM, workbookCellMapping, percentageFormatStr);
                    if (cicMappingInfo.Item1)
                    {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cl, columns.ColumnIndex("TR" + cic.CompanyIncomeCategoryID), cicItem.NewCalculationValue, cicMappingInfo.Item3, null, null, CellType.EditableOnline, cicItem.TRCTCItemID, cicMappingInfo.Item2, cicMappingInfo.Item5, null, cicMappingInfo.Item4);
                    }
                    else
                    {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cl, columns.ColumnIndex("TR" + cic.CompanyIncomeCategoryID), cicItem.NewCalculationValue, snc, null, null, CellType.EditableOnline, cicItem.TRCTCItemID, false);
                    }
                }
                else
                {
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cl, columns.ColumnIndex("TR" + cic.CompanyIncomeCategoryID), cicItem.NewCalculationValue, lockedStyle, null, null, lockedTRType, cicItem.TRCTCItemID);
                }

                // When the accrual value is missing, an empty text cell with the locked style
                // keeps the column filled in.
                if (cicItem.CalculationValue != null)
                {
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cl, columns.ColumnIndex("Acc" + cic.CompanyIncomeCategoryID), cicItem.CalculationValue, lockedStyle, null, null, lockedType, cicItem.TRCTCItemID);
                }
                else
                {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cl, columns.ColumnIndex("Acc" + cic.CompanyIncomeCategoryID), string.Empty, lockedStyle);
                }

                // The difference is the return value minus the accrual value, with a missing
                // accrual counted as zero. Example: a return of 500 against a missing accrual
                // gives 500, and a return of 400 against an accrual of 450 gives -50.
                RenveFen.Data.Helpers.CreateHelper.AddCell(cl, columns.ColumnIndex("Diff" + cic.CompanyIncomeCategoryID), cicItem.NewCalculationValue - (cicItem.CalculationValue ?? 0), lockedStyle, null, null, lockedType, cicItem.TRCTCItemID);
            }

            //GROUPS
            bool firstRow = false;
            foreach (var tcr in lstCTCCG)
            {
                // Set only for CTC_I, by the assessable loss label rules below. When it is set,
                // the group row is left out but its item rows are still listed.
                bool hide = false;

                // With income categories the income category groups (CTC_O to CTC_W) are shown by
                // the CanSkipGroupForIncomeCategories rule, with the flags CalculateSpecialTRCTC uses; designated-entity groups skip as without them.
                if (lstIncomeCategories.Count > 0 ? CTCLogic.CanSkipGroupForIncomeCategories(tcr, miningIncomeCategories, RenveFenServerSettingsExtensions.IsCompanyDivision(thisCompany, thisTRYear), anyIsolatedIncomeCategories, allowRoyalty, anyGoldMineIncomeCategories) || CTCLogic.CanSkipGroupForNonDesignatedEntity(tcr) : CTCLogic.CanSkipGroupForNoIncomeCategories(tcr))
                {
                    continue;
                }

                // The CTC_Income_Recognised group never gets a row, with or without categories,
                // and its items are never listed either, because the continue skips the item loop.
                if (tcr.GroupCode == "CTC_Income_Recognised")
                {
                    continue;
                }

                // This is the group's total row. Its TRCTCItemID is the ID of every cell on the
                // group row, and its CalculationGroupID keys the item lookups further down.
                var rectcr = EnumerableFilter.FilterGroupLevelTotalItem(lstTRCTCItem, tcr.CalculationGroupID);
                // After the first shown group, each group is preceded by a separator row. That row
                // carries the next rate cells while any remain and is otherwise empty.
                if (firstRow)
                {
                    if (showFC)
                    {
                        if (fxidx < lstFCXRates.Count)
                        {
                            cells = new CellList();
                            cells.AddRange(lstFCXRates[fxidx]);
                            fxidx++;
                            rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, autoResize: true, cells: cells);
                        }
                        else
                        {
                            rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, cells: null);
                        }
                    }
                    else
                    {
                        rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, cells: null);
                    }
                }
                else
                {
                    // Only the first shown group gets this frozen row. It puts the local currency
                    // code over every local total and category column, and the functional code
                    // over the FC totals.
                    cells = new CellList();
                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TRTotal"), thisLCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("AccTotal"), thisLCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("DiffTotal"), thisLCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                    if (showFC)
                    {
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCTRTotal"), thisFCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCAccTotal"), thisFCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCDiffTotal"), thisFCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                    }
                    foreach (var cic in lstIncomeCategories)
                    {
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("TR" + cic.CompanyIncomeCategoryID), thisLCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Acc" + cic.CompanyIncomeCategoryID), thisLCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Diff" + cic.CompanyIncomeCategoryID), thisLCCurrency.CurrencyCode, StyleName.NOTData_Header_Bold_Center_Text_Locked_Grey);
                    }
                    rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, frozen: true, autoResize: true, cells: cells);
                    firstRow = true;
                }

                cells = new CellList();
                // On a company division return, the CTC_N label is chosen from its display text.
                // This path never sets hide and passes no read-only flag to the label cell.
                if (tcr.GroupCode == "CTC_N" && RenveFenServerSettingsExtensions.IsCompanyDivision(thisCompany, thisTRYear))
                {
                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), tcr.DisplayText == "Current tax" ? "Current tax / (divisional loss)" : "Income tax payable / (divisional loss)", StyleName.Title_Bold_Left_Text_Locked_Cell, null, null, CellType.Group, rectcr.TRCTCItemID);
                }
                else
                {
                    decimal taxRate = Math.Round(thisTRYear.TaxRate, percentageDecPlaces);
                    // Replaces a "[Tax Rate]" placeholder in the display text with the return's
                    // tax rate, rounded to the percentage decimal places, formatted and followed
                    // by "%".
                    string dname = tcr.DisplayText.Replace("[Tax Rate]", taxRate.ToString(percentageFormatStr) + "%");
                    // For CTC_I: in a South African company with a limitation row, the group is
                    // labelled "allowed" ("allowed adjustment" for the designated entity), and it
                    // is hidden on a division return when this company is not the designated
                    // entity. Otherwise it is labelled "brought forward" and hidden whenever a
                    // limitation row exists.
                    if (tcr.GroupCode == "CTC_I")
                    {
                        if (isSA && hasLimitationRow)
                        {
                            dname = isCompanyDivision ? "Assessable loss allowed adjustment" : "Assessable loss allowed";
                            if (RenveFenServerSettingsExtensions.IsCompanyDivision(thisCompany, thisTRYear) && isCompanyDivision == false)
                            {
                                hide = true;
                            }

                        }
                        else
                        {
                            if (hasLimitationRow)
                            {
                                hide = true;
                            }
                            dname = "Assessable loss brought forward";
                        }
                    }
                    if (!hide)
                    {
                        // The last argument is true when the grid is not editable or the user is
                        // read-only. The same value is passed to every item description cell
                        // below.
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), dname, StyleName.Title_Bold_Left_Text_Locked_Cell, null, null, CellType.Group, rectcr.TRCTCItemID, !isEditable || readOnlyUser);
                    }
                }
                StyleName? sn = null;
                bool hasComment_Reviewer = false;
                bool hasDocuments = false;
                bool hasReviewComments = false;
                bool canAddComment = false;
                bool canAddDocuments = false;
                bool canAddReviewComments = false;
                if (hide == false)
                {
                    // Each marker cell appears only when its lookup returns a record with a
                    // non-zero CreatedByUserID. The matching has-flag then feeds the annotation.
                    if (EnumerableFilter.FilterByCalculationGroup(lstTRCTCComment, tcr.CalculationGroupID).CreatedByUserID != 0)
                    {
                        hasComment_Reviewer = true;
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerGeneralComment"), "comment", null, null, null, CellType.Comments, rectcr.TRCTCItemID);
                    }

                    if (EnumerableFilter.FilterByCalculationGroup(lstTRCTCDocument, tcr.CalculationGroupID).Count > 0)
                    {
                        hasDocuments = true;
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerDocuments"), "attachment", null, null, null, CellType.Attachment, rectcr.TRCTCItemID);
                    }

                    var lstRGTRCTC = EnumerableFilter.FilterByGroup(lstTRReviewComment, rectcr.CalculationGroupID);
                    if (lstRGTRCTC.CreatedByUserID != 0)
                    {
                        hasReviewComments = true;
                        string sHeaderComment = "comments";
                        // A closed review comment thread shows the closed marker instead of the
                        // open one.
                        if (lstRGTRCTC.IsClosed == true)
                        {
                            sHeaderComment = "comments_closed";
                        }
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerReviewComment"), sHeaderComment, null, null, null, CellType.ReviewStatus, rectcr.TRCTCItemID);
                    }

                    // The group's stored per-category rows; where there are any, the group total
                    // is their sum written by CalculateSpecialTRCTC, so it is shown locked.
                    var groupCICItems = lstIncomeCategories.Select(cic => EnumerableFilter.FilterGroupLevelIncomeCategoryItem(lstTRCTCItem, tcr.CalculationGroupID, cic.CompanyIncomeCategoryID)).ToList();
                    bool groupHasCICCells = groupCICItems.Any(gci => gci.CreatedByUserID != 0);

                    // The group total is an input only when the group allows editing and has no
                    // category cells. Otherwise it falls through to the locked Total cell below.
                    if (tcr.AllowEdit && !groupHasCICCells)
                    {
                        // Editable totals start grey and unlocked. They turn green when there is
                        // no accrual value to compare with, or when the return value differs from
                        // the accrual value.
                        sn = isEditable ? StyleName.NOTData_Grey_LeftBorder_Unlocked_Cell : StyleName.NOTData_Grey_LeftBorder_Locked_Cell;
                        if (isEditable)
                        {
                            if (rectcr.CalculationValue == null)
                            {
                                sn = StyleName.Data_GreenFill_RightBorder_Text_Cell;
                            }
                            else if (rectcr.CalculationValue != rectcr.NewCalculationValue)
                            {
                                sn = StyleName.Data_GreenFill_RightBorder_Text_Cell;
                            }
                        }

                        // A total that has a worksheet mapping takes its style, read-only state
                        // and extra cell data from GetMappingDisplayInfo instead of from the style
                        // chosen above.
                        WorksheetMapping wml = EnumerableFilter.FilterDetail(lstWorksheetMappings, "TRCTC", string.Empty, rectcr.TRCTCItemID);
                        var mappingInfoTrue = GlobalLogic.GetMappingDisplayInfo(isEditable, sn.Value, null, wml, workbookCellMapping, percentageFormatStr);
                        if (mappingInfoTrue.Item1)
                        {
                            cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("TRTotal"), rectcr.NewCalculationValue, mappingInfoTrue.Item3, null, null, CellType.EditableOnline, rectcr.TRCTCItemID, mappingInfoTrue.Item2, mappingInfoTrue.Item5, null, mappingInfoTrue.Item4);
                        }
                        else
                        {
                            // The flag passed at the end is true when the grid is not editable, in
                            // the same sense as the read-only argument of the label cells.
                            bool editingAllowed = (isEditable == false);
                            //Special case: for assessable loss - to calculate total use formuala otherwise.. tax rate returns 
                            //organisational rate....

                            if (tcr.GroupCode == "CTC_I")
                            {
                                if (rectcr.CalculationItemID == null)
                                {
                                    sn = StyleName.Sub_Totals_Data_GreenFill_Text_Locked;
                                    editingAllowed = true;
                                }
                            }
                            cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("TRTotal"), rectcr.NewCalculationValue, sn, null, null, CellType.EditableOnline, rectcr.TRCTCItemID, editingAllowed);

                        }
                    }
                    else
                    {
                        // This locked total covers both groups that do not allow editing and
                        // groups whose total is built from category rows. CTC_V takes the title
                        // style.
                        var stn = StyleName.Sub_Totals_Data_GreenFill_Text_Locked;
                        if (tcr.GroupCode == "CTC_V")
                        {
                            stn = StyleName.Title_Data_GreenFill_Text_Locked;
                        }
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("TRTotal"), rectcr.NewCalculationValue, stn, null, null, CellType.Total, rectcr.TRCTCItemID);
                    }

                    // The accrual total is locked. When the group row has no accrual value, an
                    // empty styled cell takes its place.
                    if (rectcr.CalculationValue != null)
                    {
                        var val = StyleName.Sub_Totals_Data_GreenFill_Text_Locked;
                        if (tcr.GroupCode == "CTC_V")
                        {
                            val = StyleName.Title_Data_GreenFill_Text_Locked;
                        }
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("AccTotal"), rectcr.CalculationValue, val, null, null, CellType.Total, rectcr.TRCTCItemID);
                    }
                    else
                    {
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("AccTotal"), string.Empty, StyleName.Sub_Totals_Data_GreenFill_Text_Locked);
                    }

                    var valn = StyleName.Sub_Totals_Data_GreenFill_Text_Locked;
                    if (tcr.GroupCode == "CTC_V")
                    {
                        valn = StyleName.Title_Data_GreenFill_Text_Locked;
                    }
                    // Example: with a return total of 1,200 and an accrual of 1,000 the difference
                    // is 200. With no accrual the difference is the full 1,200.
                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("DiffTotal"), rectcr.NewCalculationValue - (rectcr.CalculationValue ?? 0), valn, null, null, CellType.Total, rectcr.TRCTCItemID);

                    // A category cell takes the edit rule the group total has in the normal grid.
                    for (int ci = 0; ci < lstIncomeCategories.Count; ci++)
                    {
                        // Only categories that have a stored group-level row get cells. Other
                        // category columns on this row are left empty.
                        if (groupCICItems[ci].CreatedByUserID != 0)
                        {
                            AddIncomeCategoryCells(cells, lstIncomeCategories[ci], groupCICItems[ci], tcr.AllowEdit && isEditable, valn, CellType.Total, CellType.Total);
                        }
                    }

                    if (showFC)
                    {
                        // FC totals are always locked. Groups that allow editing use the grey
                        // style and the others the green subtotal style, with title variants for
                        // CTC_V.
                        var valf = tcr.AllowEdit ? StyleName.NOTData_Grey_LeftBorder_Locked_Cell : StyleName.Sub_Totals_Data_GreenFill_Text_Locked;
                        if (tcr.GroupCode == "CTC_V")
                        {
                            valf = tcr.AllowEdit ? StyleName.Title_NOTData_Grey_LeftBorder_Locked_Cell : StyleName.Title_Data_GreenFill_Text_Locked;
                        }
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCTRTotal"), rectcr.NewFCCalculationValue, valf, null, null, CellType.Total, rectcr.TRCTCItemID);

                        if (rectcr.FCCalculationValue != null)
                        {
                            cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCAccTotal"), rectcr.FCCalculationValue, valf, null, null, CellType.Total, rectcr.TRCTCItemID);
                        }
                        else
                        {
                            // A missing FC accrual falls back to the grey locked style even on
                            // groups that do not allow editing.
                            valf = StyleName.NOTData_Grey_LeftBorder_Locked_Cell;
                            if (tcr.GroupCode == "CTC_V")
                            {
                                valf = StyleName.Title_NOTData_Grey_LeftBorder_Locked_Cell;
                            }
                            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCAccTotal"), string.Empty, valf);
                        }

                        var valfd = tcr.AllowEdit ? StyleName.NOTData_Grey_LeftBorder_Locked_Cell : StyleName.Sub_Totals_Data_GreenFill_Text_Locked;
                        if (tcr.GroupCode == "CTC_V")
                        {
                            valfd = tcr.AllowEdit ? StyleName.Title_NOTData_Grey_LeftBorder_Locked_Cell : StyleName.Title_Data_GreenFill_Text_Locked;
                        }
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCDiffTotal"), rectcr.NewFCCalculationValue - (rectcr.FCCalculationValue ?? 0), valfd, null, null, CellType.Total, rectcr.TRCTCItemID);

                        // Merges the next rate row into this group row, so the rate appears at the
                        // right of the FC totals.
                        if (fxidx < lstFCXRates.Count)
                        {
                            cells.AddRange(lstFCXRates[fxidx]);
                            fxidx++;
                        }
                    }

                    // Comments and documents may be added by either preparer role, a reviewer or
                    // an approver. Roles are matched as whole strings, so "Preparer" does not
                    // match the capture-only role.
                    if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                    {
                        canAddComment = true;
                        canAddDocuments = true;
                    }

                    // Reviewers, approvers and external reviewers may always add review comments.
                    // Preparers may add them only to a row that already has some.
                    if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
                    {
                        canAddReviewComments = true;
                    }
                    else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                    {
                        if (hasReviewComments)
                        {
                            canAddReviewComments = true;
                        }
                    }

                    Annotation a = new Annotation
                    {
                        Comments = hasComment_Reviewer,
                        AddComments = canAddComment,
                        Documents = hasDocuments,
                        AddDocuments = canAddDocuments,
                        ReviewComments = hasReviewComments,
                        AddReviewComments = canAddReviewComments
                    };

                    AddDelete ad = null;
                    // Add and delete controls exist only on groups that allow children. On the
                    // group row only Add is set: it is given to "Preparer", reviewers and
                    // approvers, but not to the capture-only preparer, because the loop compares
                    // exact strings.
                    if (tcr.AllowChildren)
                    {
                        bool add = false;
                        bool del = false;

                        foreach (string role in roles)
                        {
                            if (object.Equals(role, "Preparer"))
                            {
                                del = true;
                                break;
                            }
                        }

                        if (del || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            add = true;
                        }

                        ad = new AddDelete()
                        {
                            Add = add,
                        };
                    }

                    bool skip = false;

                    // CTC_A, CTC_B and CTC_M rows are flagged to skip validation. Every other row
                    // keeps the group's sign and negative-number rules.
                    if (tcr.GroupCode == "CTC_A" || tcr.GroupCode == "CTC_B" || tcr.GroupCode == "CTC_M")
                    {
                        skip = true;
                    }
                    Validate v = new Validate()
                    {
                        Skip = skip,
                        EnforceSign = tcr.EnforceSign,
                        NegativeNumbers = tcr.NegativeNumbers
                    };

                    // The row's child list carries its annotation, its add and delete controls
                    // (which may be null) and its validation rules. Item rows also carry a Move.
                    XmlList d = new XmlList("d")
                {
                    a,ad,v
                };

                    rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, autoResize: true, calculationGroupID: rectcr.CalculationGroupID, calculationGroupCode: tcr.GroupCode, cells: cells, children: d);

                    // CTC_V shows only its total row. Because hide is never set for CTC_V, its
                    // items are never listed.
                    if (tcr.GroupCode == "CTC_V") //SKIP TOTAL TAX
                    {
                        continue;
                    }
                }
                // Orders the group's item rows by their configured item sequence. SortedList.Add
                // throws if two rows of the group map to items with the same sequence.
                SortedList<int, TRCTCItem> sl = new SortedList<int, TRCTCItem>();
                var lstRCCI = EnumerableFilter.FilterTotalColumnItems(lstTRCTCItem, rectcr.CalculationGroupID);
                foreach (var trctci in lstRCCI)
                {
                    var cci = EnumerableFilter.FilterItem(lstCTCCI, trctci.CalculationItemID);
                    sl.Add(cci.Sequence, trctci);
                }

                foreach (var trReturnCalcItem in sl)
                {
                    StyleName? snt = null;

                    var ri = trReturnCalcItem.Value;
                    var cci = EnumerableFilter.FilterItem(lstCTCCI, ri.CalculationItemID);

                    // Each item row starts from the grid's editability and is then narrowed by the
                    // fixed rebate, item and limitation rules below.
                    bool isEditable2 = isEditable;
                    cells = new CellList();

                    // An item is the fixed rebate when its calculation item is the one the
                    // return's fixed rebate points to. Such an item gets the percentage in its
                    // label and a locked value.
                    bool isFixedRebate = thisFixedRebate.CalculationItemID == cci.CalculationItemID;

                    string ddname = cci.DisplayText;


                    //ensure if the items within the group a flagged as hidden we skip them

                    if (tcr.GroupCode == "CTC_I" && hasLimitationRow)
                    {
                        // The condition reads as isSA false, or (this company is not the
                        // designated entity and the return is a company division), because &&
                        // binds tighter than ||. When it holds, sequence 1 becomes a locked
                        // "brought forward" title row and sequence 2 is dropped.
                        if (cci.Sequence == 1)
                        {
                            if(isSA == false || isCompanyDivision == false && RenveFenServerSettingsExtensions.IsCompanyDivision(thisCompany, thisTRYear))
                            {
                                isEditable2 = false;
                                snt = StyleName.Title_Bold_Left_Text_Locked_Cell;


                                ddname = "Assessable loss brought forward";
                            }
                        }
                        if (cci.Sequence == 2)
                        {
                            if (isSA == false || isCompanyDivision == false && RenveFenServerSettingsExtensions.IsCompanyDivision(thisCompany, thisTRYear))
                            {
                                continue;
                            }
                            ddname = "Assessable loss limitation";
                        }
                    }

                    if (isFixedRebate)
                    {
                        // Example: a fixed rebate percentage shows after the label as " (Fixed: "
                        // followed by the percentage formatted with the percentage format, then
                        // "%)".
                        ddname += " (Fixed: " + thisFixedRebate.Percentage.ToString(percentageFormatStr) + "%)";
                    }


                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), ddname, snt, null, null, CellType.DescriptionArea, ri.TRCTCItemID, !isEditable || readOnlyUser);

                    // The marker flags left over from the previous row or group are reset, so each
                    // item reports only its own comments, documents and review comments.
                    hasComment_Reviewer = false;
                    if (EnumerableFilter.FilterByCalculationGroupAndItem(lstTRCTCComment, ri.CalculationGroupID, ri.CalculationItemID).CreatedByUserID != 0)
                    {
                        hasComment_Reviewer = true;
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerGeneralComment"), "comment", null, null, null, CellType.Comments, ri.TRCTCItemID);
                    }

                    hasDocuments = false;
                    if (EnumerableFilter.FilterByCalculationItem(lstTRCTCDocument, ri.CalculationGroupID, ri.CalculationItemID).Count > 0)
                    {
                        hasDocuments = true;
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerDocuments"), "attachment", null, null, null, CellType.Attachment, ri.TRCTCItemID);
                    }

                    hasReviewComments = false;
                    var lstRGICTCRC = EnumerableFilter.FilterByItem(lstTRReviewComment, ri.CalculationGroupID, ri.CalculationItemID);
                    if (lstRGICTCRC.CreatedByUserID != 0)
                    {
                        hasReviewComments = true;
                        string sHeaderComment = "comments";
                        if (lstRGICTCRC.IsClosed == true)
                        {
                            sHeaderComment = "comments_closed";
                        }
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerReviewComment"), sHeaderComment, null, null, null, CellType.ReviewStatus, ri.TRCTCItemID);
                    }

                    // Fixed rebate items and items whose configuration forbids editing are locked
                    // whatever the grid's editability.
                    if (isFixedRebate)
                    {
                        isEditable2 = false;
                    }

                    if ((cci.AllowEdit == false))
                    {
                        isEditable2 = false;
                    }

                    // The style follows the same rule as the group total: grey and unlocked or
                    // locked, and green when an editable value has no accrual value or differs
                    // from it.
                    snt = isEditable2 ? StyleName.NOTData_Grey_LeftBorder_Unlocked_Cell : StyleName.NOTData_Grey_LeftBorder_Locked_Cell;
                    if (isEditable2)
                    {
                        if (ri.CalculationValue == null)
                        {
                            snt = StyleName.Data_GreenFill_RightBorder_Text_Cell;
                        }
                        else if (ri.CalculationValue != ri.NewCalculationValue)
                        {
                            snt = StyleName.Data_GreenFill_RightBorder_Text_Cell;
                        }
                    }

                    WorksheetMapping aWM = EnumerableFilter.FilterDetail(lstWorksheetMappings, "TRCTC", string.Empty, ri.TRCTCItemID);
                    // The mapping information is worked out here, before the limitation override
                    // below, so a mapped limitation item keeps the flags computed here. The
                    // override only affects the unmapped path.
                    var mappingInfoFalse = GlobalLogic.GetMappingDisplayInfo(isEditable2, snt.Value, null, aWM, workbookCellMapping, percentageFormatStr);

                    // On CTC_I with a limitation row, sequence 1 takes the grid's editability back
                    // and sequence 2 is always locked. This holds only for rows that survived the
                    // skip above.
                    if (tcr.GroupCode == "CTC_I" && hasLimitationRow)
                    {
                        if (cci.Sequence == 1)
                        {
                            isEditable2 = isEditable;

                            snt = isEditable2 ? StyleName.NOTData_Grey_LeftBorder_Unlocked_Cell : StyleName.NOTData_Grey_LeftBorder_Locked_Cell;
                        }
                        if (cci.Sequence == 2)
                        {
                            isEditable2 = false;
                            snt = StyleName.NOTData_Grey_LeftBorder_Locked_Cell;
                        }
                    }

                    // The item's stored per-category detail rows; where there are any, the item
                    // total is written by CalculateSpecialTRCTC from them, so it is locked and the
                    // category cells take its edit rule (after the limitation rows' one, as in the CTC grid).
                    var itemCICItems = lstIncomeCategories.Select(cic => EnumerableFilter.FilterDetailItem(lstTRCTCItem, ri.CalculationGroupID, ri.CalculationItemID, cic.CompanyIncomeCategoryID)).ToList();
                    // cicEditable keeps the item's editability after the limitation rule. The item
                    // total may still be locked below because of its category rows, but the
                    // category cells keep the editable state it had before that.
                    bool cicEditable = isEditable2;
                    if (itemCICItems.Any(ici => ici.CreatedByUserID != 0))
                    {
                        isEditable2 = false;
                        snt = StyleName.NOTData_Grey_LeftBorder_Locked_Cell;
                        // The mapping is looked up again with editing off, so a mapped item total
                        // with category rows is locked as well.
                        mappingInfoFalse = GlobalLogic.GetMappingDisplayInfo(false, snt.Value, null, aWM, workbookCellMapping, percentageFormatStr);
                    }

                    if (mappingInfoFalse.Item1)
                    {
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("TRTotal"), ri.NewCalculationValue, mappingInfoFalse.Item3, null, null, CellType.EditableOnline, ri.TRCTCItemID, mappingInfoFalse.Item2, mappingInfoFalse.Item5, null, mappingInfoFalse.Item4);
                    }
                    else
                    {
                        bool editingAllowed = !isEditable2;
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("TRTotal"), ri.NewCalculationValue, snt, null, null, CellType.EditableOnline, ri.TRCTCItemID, editingAllowed);
                    }

                    // Accrual and difference cells on item rows are locked Input cells. A missing
                    // accrual gives an empty cell, and in the difference it counts as zero.
                    if (ri.CalculationValue != null)
                    {
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("AccTotal"), ri.CalculationValue, StyleName.NOTData_Grey_LeftBorder_Locked_Cell, null, null, CellType.Input, ri.TRCTCItemID);
                    }
                    else
                    {
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("AccTotal"), string.Empty, StyleName.NOTData_Grey_LeftBorder_Locked_Cell);
                    }

                    cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("DiffTotal"), ri.NewCalculationValue - (ri.CalculationValue ?? 0), StyleName.NOTData_Grey_LeftBorder_Locked_Cell, null, null, CellType.Input, ri.TRCTCItemID);

                    for (int ci = 0; ci < lstIncomeCategories.Count; ci++)
                    {
                        if (itemCICItems[ci].CreatedByUserID != 0)
                        {
                            // On an item row, a locked category return cell takes the
                            // EditableOnline type, and the accrual and difference cells take
                            // Input, to match the item's own cells.
                            AddIncomeCategoryCells(cells, lstIncomeCategories[ci], itemCICItems[ci], cicEditable, StyleName.NOTData_Grey_LeftBorder_Locked_Cell, CellType.EditableOnline, CellType.Input);
                        }
                    }

                    if (showFC)
                    {
                        // FC values on item rows are always locked Total cells. A missing FC
                        // accrual gives an empty cell and counts as zero in the difference.
                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCTRTotal"), ri.NewFCCalculationValue, StyleName.NOTData_Grey_LeftBorder_Locked_Cell, null, null, CellType.Total, ri.TRCTCItemID);

                        if (ri.FCCalculationValue != null)
                        {
                            cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCAccTotal"), ri.FCCalculationValue, StyleName.NOTData_Grey_LeftBorder_Locked_Cell, null, null, CellType.Total, ri.TRCTCItemID);
                        }
                        else
                        {
                            cells = RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("FCAccTotal"), string.Empty, StyleName.NOTData_Grey_LeftBorder_Locked_Cell);
                        }

                        cells = RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("FCDiffTotal"), ri.NewFCCalculationValue - (ri.FCCalculationValue ?? 0), StyleName.NOTData_Grey_LeftBorder_Locked_Cell, null, null, CellType.Total, ri.TRCTCItemID);
                    }

                    // The permissions are worked out again for every item. The review comment
                    // permission depends on this row's own hasReviewComments.
                    canAddComment = false;
                    canAddDocuments = false;
                    if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                    {
                        canAddComment = true;
                        canAddDocuments = true;
                    }

                    canAddReviewComments = false;
                    if (roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("Approver") || roles.Contains("External Reviewer"))
                    {
                        canAddReviewComments = true;
                    }
                    else if (roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer"))
                    {
                        if (hasReviewComments)
                        {
                            canAddReviewComments = true;
                        }
                    }

                    Annotation a = new Annotation
                    {
                        Comments = hasComment_Reviewer,
                        AddComments = canAddComment,
                        Documents = hasDocuments,
                        AddDocuments = canAddDocuments,
                        ReviewComments = hasReviewComments,
                        AddReviewComments = canAddReviewComments
                    };

                    AddDelete ad = null;
                    // On items, Add goes to "Preparer", reviewers and approvers. Delete is offered
                    // only to a user who may add, and only for an item that has no accrual value.
                    if (tcr.AllowChildren)
                    {
                        bool add = false;
                        if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                        {
                            add = true;
                        }
                        ad = new AddDelete()
                        {
                            Add = add,
                            Delete = (ri.CalculationValue == null && add)
                        };
                    }

                    bool up = false;
                    bool down = false;
                    // Example: when the group's configured items have sequences 1, 2 and 3, item 1
                    // gets Down only, item 2 gets both Up and Down, and item 3 gets Up only,
                    // because Down needs the sequence to be below the count of 3. Only the
                    // preparer, reviewer and approver roles get these moves.
                    if (roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver"))
                    {
                        var lstCalculationItemSequenced = EnumerableFilter.FilterByGroup(lstCTCCI, ri.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();

                        if (lstCalculationItemSequenced.Count > 0)
                        {
                            up = (cci.CalculationItemID != lstCalculationItemSequenced[0].CalculationItemID);
                        }
                        if (cci.Sequence > 0)
                        {
                            if (cci.Sequence < (lstCalculationItemSequenced.Count))
                            {
                                down = true;
                            }

                        }
                    }

                    Move m = new Move()
                    {
                        Up = up,
                        Down = down
                    };

                    bool skip = false;
                    if (tcr.GroupCode == "CTC_A" || tcr.GroupCode == "CTC_B" || tcr.GroupCode == "CTC_M")
                    {
                        skip = true;
                    }

                    Validate v = new Validate()
                    {
                        Skip = skip,
                        EnforceSign = tcr.EnforceSign,
                        NegativeNumbers = tcr.NegativeNumbers
                    };

                    XmlList d = new XmlList("d")
                    {
                        a, ad, m, v
                    };

                    // CalculationItemID.Value throws InvalidOperationException if an item row has
                    // no calculation item. The row also records its group code and item sequence.
                    rows = RenveFen.Data.Helpers.CreateHelper.AddRow(rows, iRow++, autoResize: true, calculationGroupID: ri.CalculationGroupID, calculationGroupCode: tcr.GroupCode, calculationItemID: ri.CalculationItemID.Value, calculationItemSequence: cci.Sequence, cells: cells, children: d);
                }
            }

            // The columns and rows are sorted after all of them have been added, so the order in
            // which they were added above does not need to match their final order.
            columns.Sort();
            rows.Sort();

            // Printing repeats the first column and the first two rows as headings.
            PrintData pd = new PrintData
            {
                HeadingColumns = 1,
                HeadingRows = 2
            };

            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            // The metadata list gathers the settings, lock, company, groups, return year,
            // currencies, categories, workbook, cell mappings, worksheet mappings, fixed rebate,
            // review task, message and the meta message.
            XmlList root = new XmlList("d")
            {
                calcType, lockXml, tableSettings, currentCalculation, cXml, gl, trYearXml, lc, fc, cicl, xmlWorkbook, wcl, wmlXml, fr, taskHeaderXml, taskMessageXml, mm
            };

            Grid grid = new Grid
            {
                PrintData = pd,
                Styles = styles,
                Columns = columns,
                Rows = rows,
            };

            // The caller gets the metadata list and the grid together.
            return new GridResult(root, grid);
        }

        /// <summary>
        /// Builds the current-tax review grid for a tax return year with income categories: the
        /// grid of CreateNormalCTTRXML plus, in each of the Tax Return, Tax Accrual and Difference
        /// blocks, one column per income category (laid out as the TR RTC grid lays them out),
        /// filled from the stored per-category rows that CalculateSpecialTRCTC keeps: the group
        /// level income category row on a group row, the detail row of the item and category on an
        /// item row. The income category groups (CTC_O to CTC_W) are shown as
        /// CanSkipGroupForIncomeCategories allows, and "cicl" lists the return's income categories. A total whose row has category cells is the sum the
        /// calculation writes, so it is locked and the category cells take its edit rule.
        /// </summary>
        public static async Task<GridResult> CreateSpecialCTTRXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            // An empty category list gives the same grid as the normal entry point, with an empty
            // "cicl" list.
            List<CompanyIncomeCategory> lstIncomeCategories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, trYearID);
            return await CreateCTTRXML(db, trYearID, showFC, lockInfo, lstIncomeCategories, roles);
        }
    }
}
