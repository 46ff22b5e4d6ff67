/*
 * Builds the royalty tax calculation screen for one tax period and returns it as a grid together
 * with an XML list of supporting data. The method first loads the period, company, calculation
 * header, income categories, the RTC and CTC data, the previous and next periods, review tasks,
 * lock details and the cached rendered workbook. It then sums stored RTC items into totals for
 * each income type and group code, for both this period and the previous one. Finally it lays out
 * columns per income type and rows per calculation group and item. Each cell's style, editability
 * and mapping indicator come from the edit rights, the previous period's values and the worksheet
 * mappings.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using EnumsNET;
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
using RenveFen.Utilities.Exceptions;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Group = RenveFen.Framework.Model.Entities.Group;
using Journal = RenveFen.Framework.Model.Entities.TaxJournalHeader;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
	public static partial class RTCLogic
	{
		/// <summary>
		/// Builds the RTC worksheet for one tax period. It returns the editable grid, plus an XML
		/// list of header, lock, option, company, period, mapping and review data. Roles decide
		/// which annotations, add, delete and move actions each row offers. Throws NoDataException
		/// when no income category is refined or unrefined.
		/// </summary>
		public async static Task<GridResult> CreateRTCXML(
			IRenveFenDbContext db,
			int taxPeriodID,
			LockInfo lockInfo,
			params string[] roles)
		{
			int percentageDecimalPlaces =
				await GlobalLogic.GetPercentageDecimalPlacesForRoyalities(db);

			// The RTC calculation type's ID filters the comments, review comments and attached
			// documents loaded further down.
			CalculationType calcType =
				DatabaseSelector.SelectCalculationTypeByCode(db, "RTC");

			// The header's ID keys this period's calculation groups, calculation items and RTC
			// items. The header also supplies the royalty percentages and transitional credits
			// shown in the RTC_J rows.
			RTCHeader rtcHeader =
				DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodID);

			TaxPeriod thisTaxPeriod =
				await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);

			CalcHeader thisCalcHeader =
				await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

			// This is every income category of the calculation. The full list is sent in the
			// "cicl" XML list, while only the split below shapes the grid's columns.
			List<CompanyIncomeCategory> incomeCategories =
				FetchHelper.SelectIncomeCategoriesByCalculation(db, thisCalcHeader.Id);

			// The categories are grouped by RTC income type. Every later column, header cell and
			// value cell loop walks these per-type lists in the same order, so columns and cells
			// stay aligned.
			Dictionary<RTCIncomeType, List<CompanyIncomeCategory>> cicSplit =
				GetRoyaltyCICSplit(incomeCategories);

			// The list starts with every RTCIncomeType value and is pruned in the loop that
			// follows.
			List<RTCIncomeType> rtcIncomeTypes =
				MiscUtils.GetEnumEnumerable<RTCIncomeType>().ToList();

			// Remove any RTC income types without income categories
			foreach (RTCIncomeType type in rtcIncomeTypes.ToList())
			{
				// Indexing cicSplit by every enum value assumes GetRoyaltyCICSplit returns a key
				// for each RTCIncomeType, even when its list is empty. A missing key would throw
				// KeyNotFoundException here.
				if (cicSplit[type].Count == 0)
					rtcIncomeTypes.Remove(type);
			}

			// After pruning, every later loop over rtcIncomeTypes builds columns only for types
			// with categories. An empty list would give a grid with no value columns, so it stops
			// here instead.
			if (rtcIncomeTypes.Count == 0)
				throw new NoDataException(
					"There are no income categories marked as refined or unrefined");

			// Mine-number captions and the RTC_H/K/L/M groups appear only when at least one
			// included category has mining income.
			bool wereMiningCICsInCalc = false;
			// Only types that survived pruning are checked, so the flag reflects the categories
			// that actually get columns.
			foreach (RTCIncomeType incomeType in rtcIncomeTypes)
			{
				foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
				{
					if (cic.HasMiningIncome)
						wereMiningCICsInCalc = true;
				}
			}

			bool isFirstCalculation =
				await FetchHelper.IsFirstCalculation(db, thisCalcHeader);

			Company thisCompany =
				await DatabaseSelector.SelectCompany(db, thisCalcHeader.CompanyId);

			// The "false ||" has no effect, because == binds tighter than ||. If there is no
			// tax-payer group, the null-conditional yields a null ID, which never equals the
			// company ID, so the result is false. SingleOrDefault throws if the company belongs to
			// more than one tax-payer group.
			bool designatedEntity =
				false ||
				db
					.CompanyGroup
					.Where(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer)
					.Select(x => x.Group)
					.SingleOrDefault()
					?.DesignatedEntityCompanyID == thisCompany.CompanyID;

			// The tax year, CTL, journal, DDT, DISBS and GLR records below are not used to build
			// the grid. They are only copied into the XML list that travels with it.
			TaxYear thisTaxYear =
				DatabaseSelector.SelectTaxYear(db, thisTaxPeriod.TaxYearID);

			CTLHeader ctlHeader =
				DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, thisTaxPeriod.TaxPeriodID);

			CTLOBHeader ctlobHeader =
				DatabaseSelector.SelectCTLOBHeaderByCompany(db, thisCalcHeader.CompanyId);

			Journal journal =
				DatabaseSelector.SelectTaxJournalHeaderByCalculation(
					db,
					thisCalcHeader.Id);

			DDTHeader ddtHeader =
				DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(
					db,
					thisCompany.CompanyID,
					thisTaxPeriod.TaxPeriodID);

			DISBSHeader disbsHeader =
				DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(
					db,
					thisCompany.CompanyID,
					thisTaxPeriod.TaxPeriodID);

			GLRHeader glrHeader =
				DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(
					db,
					thisCompany.CompanyID,
					thisTaxPeriod.TaxPeriodID);

			// All calculation states are loaded once. The same list resolves this period's state,
			// the next period's state and the review comment permission check.
			List<CalculationState> allCalculationStates =
				DatabaseSelector.SelectAllCalculationStates(db);

			CalculationState calculationState =
				EnumerableFilter.FilterItem(
					allCalculationStates,
					thisCalcHeader.CalculationStateId);

			List<Group> groups =
				await FetchHelper.SelectGroupsByCompany(db, thisCalcHeader.CompanyId);

			// The groups and items fetched here are in the order the later loops use. Group order
			// sets the row order, and each group's items are re-sorted by sequence when its rows
			// are built.
			List<CalculationGroup> calcGroups =
				FetchHelper.SelectCalculationGroupsRTCByHeader(db, rtcHeader.RTCHeaderID);

			List<CalculationItem> calcItems =
				FetchHelper.SelectCalculationItemsRTCByHeader(db, rtcHeader.RTCHeaderID);

			// These are all RTC items under this header. Only those with the per-category totals
			// split detail are used, as filtered in the gather region.
			List<RTCItem> rtcItems =
				DatabaseSelector.SelectRTCItems(db, rtcHeader.RTCHeaderID);

			// Comments, review comments and attached documents are loaded once for the period and
			// calculation type. Each group row and item row then looks up its own entry in these
			// lists.
			List<CalcComment> calcComments =
				DatabaseSelector
					.SelectCalcCommentsByTaxPeriodAndCalcType(
						db,
						thisTaxPeriod.TaxPeriodID,
						calcType.CalculationTypeID);

			List<CalcReviewComment> calcReviewComments =
				DatabaseSelector
					.SelectCalcReviewCommentsByTaxPeriodAndCalcType(
						db,
						thisTaxPeriod.TaxPeriodID,
						calcType.CalculationTypeID);

			List<CalcDocumentItem> calcDocumentItems =
				DatabaseSelector
					.SelectCalcDocumentItemsByTaxPeriodAndCalcType(
						db,
						thisTaxPeriod.TaxPeriodID,
						calcType.CalculationTypeID);

			// The previous period is dereferenced straight away, so this lookup has to return a
			// period object.
			TaxPeriod previousTaxPeriod =
				FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);

			// This is true when the previous period falls in another tax year. Entry styling then
			// compares against zero instead of the prior period's values.
			bool isFirstTaxPeriodInTaxYear =
				(previousTaxPeriod.TaxYearID != thisTaxPeriod.TaxYearID);

			// The previous header, its items, groups and calculation items feed two things. They
			// drive the entry styling comparisons, and they give the fallback capex utilised item
			// in RTC_H.
			RTCHeader previousRTCHeader =
				DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);

			List<RTCItem> previousRTCItems =
				DatabaseSelector.SelectRTCItems(db, previousRTCHeader.RTCHeaderID);

			List<CalculationGroup> previousCalcGroups =
				FetchHelper
					.SelectCalculationGroupsRTCByHeader(db, previousRTCHeader.RTCHeaderID);

			List<CalculationItem> previousCalcItems =
				FetchHelper
					.SelectCalculationItemsRTCByHeader(db, previousRTCHeader.RTCHeaderID);

			// Only the next period's calculation state is used here. It decides whether this
			// period is treated as rolled back.
			TaxPeriod nextTaxPeriod =
				FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);

			CalcHeader nextCalcHeader =
				await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);

			CalculationState nextCalculationState =
				EnumerableFilter.FilterItem(
					allCalculationStates,
					nextCalcHeader.CalculationStateId);

			// The local currency is the one in force for the company at the period's end date. Its
			// code is printed above every value column in row 2.
			CompanyCurrency localCompanyCurrency =
				FetchHelper.SelectLC(
					db,
					thisCompany.CompanyID,
					thisTaxPeriod.EndDate);

			Currency localCurrency =
				DatabaseSelector.SelectCurrency(
					db,
					localCompanyCurrency.CurrencyID);

			CompanyCurrency functionalCompanyCurrency =
				FetchHelper.SelectFC(
					db,
					thisCompany.CompanyID,
					thisTaxPeriod.EndDate);

			Currency functionalCurrency =
				DatabaseSelector.SelectCurrency(
					db,
					functionalCompanyCurrency.CurrencyID);

			// The rendered workbook is fetched for the "TP" calculation type and this period, for
			// the lock's user. Its ID is sent in the XML, and its hidden mapping sheet feeds the
			// named cells and mapping display.
			RenderedWorkbookContainer renderedWorkbookContainer =
				await WorkbookCacheHelper
					.GetRenderedWorkbookByCalculationTypeAndIdAsync(
						db,
						"TP",
						thisTaxPeriod.TaxPeriodID,
						lockInfo.UserID);

			// Each used row of the hidden mapping sheet holds a formula reference in column 0 and
			// a name in column 1. These rows feed both the named-cell list and the mapping display
			// decisions below.
			List<DevExpress.Spreadsheet.CellRange> lastUsedMappingRows = new System.Collections.Generic.List<DevExpress.Spreadsheet.CellRange>();
			DevExpress.Spreadsheet.Worksheet taxInputHiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbookContainer.RenderedWorkbook);
			lastUsedMappingRows = WorkbookUtils.GetUsedRows(taxInputHiddenMappingWorksheet);

			// These mappings serve two purposes. Each value cell looks up its own mapping by RTC
			// item ID or header ID, and the whole list is also sent as "wml".
			List<WorksheetMapping> worksheetMappings =
				DatabaseSelector
					.SelectWorksheetMappingsByCalculationTypeAndID(
						db,
						"TP",
						thisTaxPeriod.TaxPeriodID);

			// Latest Review Request
			List<TaskHeader> taskHeaders = DatabaseSelector.SelectTaskHeadersSubmittedForReviewByCalculation(db, thisCalcHeader.Id);
			// The review request is chosen by calculation state. States 1 and 2 look for the
			// latest external review task. If none is found, states 3 and 4 look for the latest
			// approver task. Any other state matches nothing.
			List<TaskHeader> matchingTaskHeaders = taskHeaders.Where(delegate (TaskHeader th)
			{
				// The state check runs once per task, but it depends only on the calculation, so
				// for states outside 1 and 2 this pass matches no task.
				if (thisCalcHeader.CalculationStateId == 1 || thisCalcHeader.CalculationStateId == 2)
				{
					return th.ReviewingStage == ReviewingStage.ExternalReview;
				}

				return false;
			}).OrderByDescending(th => th.DateCreated).ToList();
			// The approver search runs only when the external review search came back empty.
			if (matchingTaskHeaders.Count == 0)
			{
				matchingTaskHeaders = taskHeaders.Where(delegate (TaskHeader th)
				{
					if (thisCalcHeader.CalculationStateId == 3 || thisCalcHeader.CalculationStateId == 4)
					{
						return th.ReviewingStage == ReviewingStage.Approver;
					}

					return false;
				}).OrderByDescending(th => th.DateCreated).ToList();
			}

			// The fallback is an empty TaskHeader, so lookups that use its IDs still run and find
			// nothing.
			TaskHeader lastReviewRequest = matchingTaskHeaders.FirstOrDefault() ?? new TaskHeader();

			// When no request matched, this uses the empty header's default ID, and the comment
			// lookup below works on whatever messages come back.
			List<TaskMessage> taskMessages = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, lastReviewRequest.TaskHeaderID);
			// A comment addressed to the reviewer takes priority over an external reviewer
			// comment. The newest comment of the chosen type wins. If neither exists, an empty
			// message is used.
			TaskMessage lastReviewRequestComment = (from tm in taskMessages
													where tm.CommentType == TaskMessage.TaskCommentType.ToReviewer
													orderby tm.DateCreated descending
													select tm).FirstOrDefault() ?? ((from tm in taskMessages
																					 where tm.CommentType == TaskMessage.TaskCommentType.ToReviewerExternal
																					 orderby tm.DateCreated descending
																					 select tm).FirstOrDefault() ?? new TaskMessage());

			// CBC counts as available only when it is valid for the calculation's creation date
			// and the company has opted into it.
			bool isCBCValid =
				await ManagerLogic.IsCBCValid(db, thisCalcHeader.DateCreated);
			bool isCBCAvailable = isCBCValid && thisCompany.UseCBC;

			CBC cbc =
				DatabaseSelector.SelectCBCByTaxPeriod(db, thisCalcHeader.TaxPeriodId);

			// The CBC group's ID being nonzero sets GroupCBCAvailable in the options. The group is
			// also nested under the CBC data in the XML.
			Group cbcGroup =
				DatabaseSelector.SelectGroupForCBC(db);

			// A trial balance with a zero creator ID is treated as absent. This sets TBAvailable
			// to false.
			MergedReport trialBalance =
				await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(
					db,
					"TP",
					taxPeriodID);

			// The CTC items and groups are fetched by the calculation header's ID, not by the RTC
			// header.
			List<CTCItem> ctcItems =
				DatabaseSelector.SelectCTCItems(db, thisCalcHeader.Id);

			List<CalculationGroup> ctcCalcGroups =
				FetchHelper.SelectCalculationGroupsCTCByHeader(db, thisCalcHeader.Id);
			List<CalculationItem> ctcCalcItems =
				FetchHelper.SelectCalculationItemsCTCByHeader(db, thisCalcHeader.Id);
			// The CTC_T group is picked by its code, and its ID narrows the CTC items in the
			// lookup below.
			CalculationGroup ctcParentCalcGroup =
				EnumerableFilter.FilterByCode(ctcCalcGroups, "CTC_T");

			// These are the CTC items with sequence 2 in the CTC_T group.
			CalculationItem curCIC_R =
				EnumerableFilter.FilterBySequence(
					EnumerableFilter.FilterByGroup(ctcCalcItems, ctcParentCalcGroup.CalculationGroupID),
					2);

			#region Gather data
			// The maps below are keyed by income type and filled only for types that have
			// categories. Current RTC items, previous RTC items and CTC items are restricted to
			// the per-category total rows.
			Dictionary<RTCIncomeType, List<RTCItem>> rtcCalcTotalItemsByCIC =
				new Dictionary<RTCIncomeType, List<RTCItem>>();
			// The CTC totals are gathered with their own split detail, "CummulativeCICTotals",
			// which differs from the RTC one.
			Dictionary<RTCIncomeType, List<CTCItem>> ctcCurrentYearTotalItemsByCIC =
				new Dictionary<RTCIncomeType, List<CTCItem>>();
			Dictionary<RTCIncomeType, List<RTCItem>> rtcPreviousYearTotalItemsByCIC =
				new Dictionary<RTCIncomeType, List<RTCItem>>();
			Dictionary<RTCIncomeType, Dictionary<string, decimal>> rtcTotalValuesByGroupCode =
				new Dictionary<RTCIncomeType, Dictionary<string, decimal>>();
			Dictionary<RTCIncomeType, Dictionary<string, decimal>> rtcPreviousTotalValuesByGroupCode =
				new Dictionary<RTCIncomeType, Dictionary<string, decimal>>();

			// Initialize totals
			foreach (RTCIncomeType incomeType in rtcIncomeTypes.ToList())
			{
				// The keys are created up front, so the gather loops can use AddRange and indexing
				// without checking whether a key exists.
				rtcCalcTotalItemsByCIC[incomeType] = new List<RTCItem>();
				ctcCurrentYearTotalItemsByCIC[incomeType] = new List<CTCItem>();
				rtcPreviousYearTotalItemsByCIC[incomeType] = new List<RTCItem>();
				rtcTotalValuesByGroupCode[incomeType] = new Dictionary<string, decimal>();
				rtcPreviousTotalValuesByGroupCode[incomeType] = new Dictionary<string, decimal>();
			}

			// Gather RTC CIC Totals
			foreach (RTCIncomeType RTCIncomeType in rtcIncomeTypes)
			{
				foreach (CompanyIncomeCategory cic in cicSplit[RTCIncomeType])
				{
					// Filtering category by category appends each category's total rows to its
					// type's list. A type's list therefore holds the rows of all its categories
					// together.
					IEnumerable<RTCItem> rtcCurrentYearCICTotals = (from x in rtcItems
																	where x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID &&
																		  x.SplitDetail == "RTCTotalsByCIC"
																	select x);
					rtcCalcTotalItemsByCIC[RTCIncomeType].AddRange(rtcCurrentYearCICTotals);

					// Previous-period rows are matched by the same category ID. This assumes
					// income category IDs stay the same across periods, while group and item IDs
					// do not.
					IEnumerable<RTCItem> rtcPreviousYearCICTotals = (from x in previousRTCItems
																	 where x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID &&
																		   x.SplitDetail == "RTCTotalsByCIC"
																	 select x);
					rtcPreviousYearTotalItemsByCIC[RTCIncomeType].AddRange(rtcPreviousYearCICTotals);

					IEnumerable<CTCItem> ctcCurrentYearCICTotals = (from x in ctcItems
																	where x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID &&
																		  x.SplitDetail == "CummulativeCICTotals"
																	select x);
					ctcCurrentYearTotalItemsByCIC[RTCIncomeType].AddRange(ctcCurrentYearCICTotals);
				}
			}

			// Group totals are computed for every group, including hidden or skipped ones. This
			// means any shown group code can be looked up later without a missing key.
			foreach (RTCIncomeType RTCIncomeType in rtcIncomeTypes)
			{
				foreach (CalculationGroup calculationGroup in calcGroups)
				{
					List<RTCItem> calcRows =
						EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(
							rtcCalcTotalItemsByCIC[RTCIncomeType],
							calculationGroup.CalculationGroupID);
					// Each group total is the sum of that group's category-level rows for one
					// income type. For example, rows of 100 and 250 give 350. Previous totals are
					// keyed by group code, so the two periods line up even though their group IDs
					// differ.
					rtcTotalValuesByGroupCode[RTCIncomeType][calculationGroup.GroupCode] = calcRows.Sum(i => i.CalculationValue);
				}

				// Previous totals are keyed the same way, by group code, so they can be compared
				// with the current totals by code.
				foreach (CalculationGroup calculationGroup in previousCalcGroups)
				{
					List<RTCItem> calcRows =
						EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(
							rtcPreviousYearTotalItemsByCIC[RTCIncomeType],
							calculationGroup.CalculationGroupID);
					rtcPreviousTotalValuesByGroupCode[RTCIncomeType][calculationGroup.GroupCode] = calcRows.Sum(i => i.CalculationValue);
				}
			}

			#endregion

			#region Layout building
			// Layout variables
			bool editable = false;
			// Review comment editing, like value editing, is switched on only inside the
			// lockedByMe branch below.
			bool editComments = false;
			// When the next period is Locked, this period counts as rolled back. Adding items and
			// editing item text are then blocked, whatever the edit rights.
			bool rollback =
				nextCalculationState.StateName == "Locked";
			bool lockedByMe = false;
			Lock lockInformation = null;
			User lockUser = null;
			// The editable state decides two things. Its CalculationDataLocked flag is negated and
			// passed into the lock lookup, and its Reviewer flag is copied into the lock data.
			CalculationEditableState calculationEditableState =
				await CTCLogic.GetCalculationEditableState(db, thisCalcHeader.Id, roles);

			AccessLogic.LockInfoDetails lockDetails =
				await AccessLogic.GetLockInformation(
					db,
					!calculationEditableState.CalculationDataLocked,
					lockInfo);

			// With no lock details, the lock stays null and lockedByMe stays false. Editable and
			// editComments then remain false.
			if (lockDetails != null)
			{
				lockedByMe = lockDetails.LockedByMe;
				lockInformation = lockDetails.LockInformation;
				lockUser = lockDetails.User;
			}

			// This flag is set when the user's only role is "Preparer (Capture Only)". It then
			// makes row and group titles read-only, which removes the add-only editing.
			bool hideAddOnly = false; // DEF-9467
			// Edit rights are checked only when the current user holds the lock. A user without
			// the lock always sees a read-only grid.
			if (lockedByMe)
			{
				editable =
					CTCLogic
						.IsCalculationEditable(
							db,
							thisCalcHeader.Id,
							roles);
				// A designated entity is always read-only, even when the lock belongs to this
				// user.
				if (designatedEntity)
					editable = false;

				if (roles.Length == 1 && roles.Contains("Preparer (Capture Only)"))
				{
					hideAddOnly = true; // DEF-9467
				}
				// The review comment permission takes into account the roles, the current state
				// and how many review comments already exist.
				editComments = CalculationLogic.AreReviewCommentsAllowed(roles, thisCalcHeader.CalculationStateId, allCalculationStates, calcReviewComments.Count);
			}
			// The percentage format is also passed to every mapping display call, so mapped
			// percentage cells use the same format.
			string percentageFormat = await GlobalLogic.CreatePercentageFormatForRoyalties(db);

			CalcType calcTypeData = new CalcType()
			{
				Value = "RTC",
				NumberFormat = await GlobalLogic.CreateNumberFormatForRoyalties(db),
				PercentageFormat = percentageFormat,
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormatForRoyalities(db)
			};

			// lockUser is dereferenced unconditionally. This relies on GetLockInformation
			// returning details that include a user.
			string userName = $"{lockUser.FirstName} {lockUser.LastName}";
			// A user who holds the lock gets an empty lock description, while anyone else sees who
			// has it. The remaining lock fields are copied from the lock record afterwards.
			RenveFen.Data.Lock lockData = new RenveFen.Data.Lock()
			{
				UserName = userName,
				LockInfo = (lockedByMe)
					? string.Empty
					: await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation),
				LockExpiry = LockLogic.GetLockExpiry(lockInformation),
				isReviwer = calculationEditableState.Reviewer
			}.CopyFrom(lockInformation);

			// Several flags are fixed here, and the rest come from the data above. Groups come
			// from the company's group count, TB from the trial balance creator, and CBC and group
			// CBC from the checks earlier.
			GeneralCalcOptions options = new GeneralCalcOptions()
			{
				Editable = editable,
				Title =
					$"RTC - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]",
				State = calculationState.StateName,
				RolledBack = rollback,
				NewFCValid = true,
				AllowFC = false,
				AllowReviewComments = editComments,
				GLRAvailable = true,
				CBCAvailable = isCBCAvailable,
				TBAvailable = trialBalance.CreatedByUserID != 0,
				AllowRoyalty = true,
				RoyaltyAvailable = true,
				GroupsAvailable = groups.Count > 0,
				GroupCBCAvailable = cbcGroup.GroupID != 0,
				IsDesignatedEntity = designatedEntity,
				IncludeReviewStage = thisCompany.IncludeReviewStage
			};

			// Each CopyFrom maps an entity onto its XML data type. These objects are added to the
			// result list in a fixed order at the end.
			CurrentCalculation currentCalc =
				new CurrentCalculation().CopyFrom(thisCalcHeader);

			RenveFen.Data.TaxPeriod thisTaxPeriodData =
				new RenveFen.Data.TaxPeriod().CopyFrom(thisTaxPeriod);

			RenveFen.Data.TaxYear thisTaxYearData =
				new RenveFen.Data.TaxYear().CopyFrom(thisTaxYear);

			RenveFen.Data.Company thisCompanyData =
				new RenveFen.Data.Company().CopyFrom(thisCompany);

			RenveFen.Data.Journal taxJournalData =
				new RenveFen.Data.Journal().CopyFrom(journal);

			// Each company group becomes one entry under the "gl" list.
			XmlList groupList = new XmlList("gl");
			foreach (Group group in groups)
			{
				RenveFen.Data.Group groupData = new RenveFen.Data.Group().CopyFrom(group);

				groupList.Add(groupData);
			}

			// The CTL data is built from two headers together: the period's CTL header and the
			// company's CTLOB header.
			CTL ctl = new CTL().CopyFrom(ctlHeader, ctlobHeader);

			DDT ddt = new DDT().CopyFrom(ddtHeader);

			DISBS disbs = new DISBS().CopyFrom(disbsHeader);

			GLR glr = new GLR().CopyFrom(glrHeader);

			XmlList incomeCategoryList =
				new XmlList("cicl");
			foreach (CompanyIncomeCategory cic in incomeCategories)
			{
				RenveFen.Data.CompanyIncomeCategory cicData =
					new RenveFen.Data.CompanyIncomeCategory().CopyFrom(cic);

				incomeCategoryList.Add(cicData);
			}


			// Only the workbook's ID goes into the XML. The workbook itself is not serialised.
			RenveFen.Data.Workbook workbookData = new RenveFen.Data.Workbook() { ID = renderedWorkbookContainer.WorkbookId };

			RenveFen.Data.CBC cbcData =
				new RenveFen.Data.CBC().CopyFrom(cbc);

			RenveFen.Data.Group cbcGroupData = new RenveFen.Data.Group().CopyFrom(cbcGroup);
			// The CBC group is nested as a child of the CBC data, not added to the top-level list.
			cbcData.Children.Add(cbcGroupData);

			RenveFen.Data.RTCHeader rtcData =
				new RenveFen.Data.RTCHeader().CopyFrom(rtcHeader);

			// Each non-empty used row becomes a named cell. Its ID is the row index, its location
			// is the column 0 formula without the leading "=", and its name is the column 1 value.
			// For example, "=Sheet1!B4" becomes "Sheet1!B4".
			XmlList namedCells = new XmlList("wcl");
			foreach (DevExpress.Spreadsheet.CellRange usedRow in lastUsedMappingRows)
			{
				if (WorkbookUtils.IsSpecialRowEmpty(usedRow)) { continue; }
				int rowIndex = usedRow.TopRowIndex;
				string sheetLocation = Convert.ToString(usedRow[0, 0].Formula).Remove(0, 1); // remove = at the front
				string locationName = Convert.ToString(usedRow[0, 1].Value);
				WorksheetCell wsc = new WorksheetCell() { ID = rowIndex, SheetLocation = sheetLocation, LocationName = locationName };
				namedCells.Add(wsc);
			}

			XmlList worksheetMappingsData = new XmlList("wml");
			foreach (WorksheetMapping mapping in worksheetMappings)
			{
				RenveFen.Data.WorksheetMapping worksheetMapping =
					new RenveFen.Data.WorksheetMapping().CopyFrom(mapping);

				worksheetMappingsData.Add(worksheetMapping);
			}

			RenveFen.Data.TaskHeader lastReviewRequestData =
				new RenveFen.Data.TaskHeader().CopyFrom(lastReviewRequest);
			// A request with no sender is shown as sent by "RenveFen". Otherwise the sender's
			// first and last names are joined with a space.
			if (lastReviewRequest.SenderID.HasValue)
			{
				User lastReviewRequestSender =
					await DatabaseSelector.SelectUser(
						db,
						lastReviewRequest.SenderID.Value);
				lastReviewRequestData.SenderName = lastReviewRequestSender.FirstName + " " + lastReviewRequestSender.LastName;
			}
			else
				lastReviewRequestData.SenderName = "RenveFen";

			// The recipient is looked up even for the empty fallback request, so this lookup must
			// cope with its default recipient ID.
			User lastReviewRequestRecipient =
				await DatabaseSelector.SelectUser(
					db,
					lastReviewRequest.RecipientID);
			lastReviewRequestData.RecipientName = lastReviewRequestRecipient.FirstName + " " + lastReviewRequestRecipient.LastName;

			// The associated company comes from the calculation header, not from the task.
			lastReviewRequestData.AssociatedCompanyID = thisCalcHeader.CompanyId;

			RenveFen.Data.TaskMessage reviewerComment =
				new RenveFen.Data.TaskMessage().CopyFrom(lastReviewRequestComment);
			// The comment's recipient is resolved the same way. For the empty fallback message,
			// the lookup runs with its default ID.
			var reviewCommentRecipient = await DatabaseSelector.SelectUser(db, lastReviewRequestComment.RecipientID);
			reviewerComment.RecipientName = reviewCommentRecipient.FirstName + " " + reviewCommentRecipient.LastName;

			#endregion

			#region Grid building

			// Current column/row index
			int c = 0, r = 0;

			// Columns
			ColumnList columns = new ColumnList();
			// Columns are numbered by c as they are added, and cells later find them by name
			// through ColumnIndex. The item column is the first and widest column.
			columns.AddColumn<string>(
				c++, "Item", 300, Column.ColumnTypes.Standard, 50, 10,
				null, null, null, null, true, true,
				System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<string>(
				c++, "SpacerGeneralComment", 25, Column.ColumnTypes.Advanced, 25, 25,
				null, "blank", null, null, true, null,
				System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			// The three fixed spacer columns hold the comment, document and review-comment icons
			// for each row.
			columns.AddColumn<string>(
				c++, "SpacerDocuments", 25, Column.ColumnTypes.Advanced, 25, 25,
				null, "blank", null, null, true, null,
				System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
			columns.AddColumn<string>(
				c++, "SpacerReviewComment", 25, Column.ColumnTypes.Advanced, 25, 25,
				null, "blank", null, null, true, null,
				System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

			// For example, take refined with two categories and unrefined with one. That gives
			// columns 0 to 3 for Item and the spacers, TotalRefined at 4, categories at 5 and 6,
			// SpacerUnrefined at 7, TotalUnrefined at 8 and the category at 9.
			bool isFirstIncomeTotalColumn = true;
			foreach (RTCIncomeType incomeType in rtcIncomeTypes)
			{
				// A spacer column separates each income type's block from the one before. The
				// first block has none.
				if (!isFirstIncomeTotalColumn)
					columns.AddColumn<string>(
						c++, $"Spacer{incomeType}", 25, Column.ColumnTypes.Advanced, 25, 25,
						null, "blank", null, null, true, null,
						System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

				columns.AddColumn<decimal>(
					c++, $"Total{incomeType}", 75, Column.ColumnTypes.Standard, 50, 10,
					null, null, null, null, true, null,
					System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
				// Each category column is named after the category's description. That name is how
				// every later cell in the column is placed.
				foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
					columns.AddColumn<decimal>(
						c++, cic.CategoryDescription, 75, Column.ColumnTypes.Standard, 50, 10,
						null, null, null, null, true, null,
						System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

				isFirstIncomeTotalColumn = false;
			}

			// Rows
			RowList rows = new RowList();
			// The row counter restarts at zero. Every AddRow below takes r++, so rows are numbered
			// in the order they are built.
			r = 0;

			CellList itemCells = new CellList();
			// The title cell spans columns.Count columns, so it covers every column added above.
			itemCells.AddCell<string>(
				columns.ColumnIndex("Item"),
				$"Royalty Tax Calculation - [{thisCompany.CompanyName} - {thisTaxPeriod.Description}]",
				StyleName.TitleBuilder, columns.Count);
			// Row 0 is the title, spanning all columns.
			rows.AddRow(r++, null, true, true, true, cells: itemCells);

			itemCells = new CellList();
			// Row 1 labels each income type's total column with the type's name, tagged with -200.
			// Each category column gets its description, tagged with its category ID.
			foreach (RTCIncomeType incomeType in rtcIncomeTypes)
			{
				string totalColumnName = $"Total{incomeType}";
				itemCells.AddCell<string>(
					columns.ColumnIndex(totalColumnName),
					incomeType.ToString(),
					StyleName.NonSummaryRowHeading,
					tagType: CellType.IncomeCategoryHeader,
					tagValue: -200L);
				foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
				{
					string cellDescription = cic.CategoryDescription;
					// Mine captions are added only for mining categories, and only when the
					// calculation has any. A new mine shows "(New)" after its number on a second
					// line.
					if (wereMiningCICsInCalc && cic.HasMiningIncome)
					{
						if (cic.IsNewMine)
							cellDescription =
								$"{cic.CategoryDescription}\nMine {cic.MineNumber} (New)";
						else
							cellDescription =
								$"{cic.CategoryDescription}\nMine {cic.MineNumber}";
					}


					itemCells.AddCell<string>(
						columns.ColumnIndex(cic.CategoryDescription),
						cellDescription,
						StyleName.NonSummaryRowHeading,
						tagType: CellType.IncomeCategoryHeader,
						tagValue: cic.CompanyIncomeCategoryID);
				}
			}
			rows.AddRow(r++, null, true, true, true, cells: itemCells);

			itemCells = new CellList();
			foreach (RTCIncomeType incomeType in rtcIncomeTypes)
			{
				string totalColumnName = $"Total{incomeType}";
				string currency = localCurrency.CurrencyCode;

				itemCells.AddCell<string>(
					columns.ColumnIndex(totalColumnName),
					currency,
					StyleName.UnboldedAmount);

				foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
				{
					itemCells.AddCell<string>(
						columns.ColumnIndex(cic.CategoryDescription),
						currency,
						StyleName.UnboldedAmount);
				}
			}
			// Row 2 shows the local currency code above every value column.
			rows.AddRow(r++, null, true, true, true, cells: itemCells);


			// Groups are rendered in the order the header's groups were fetched. Every visibility
			// check below uses continue, so a skipped group adds no rows at all.
			foreach (CalculationGroup calcGroup in calcGroups)
			{
				if (calcGroup.Hidden)
					continue;

				// These groups hold per-mine category rows. Without mining categories they are
				// skipped entirely. When they are shown, only mining categories receive cells.
				bool rtcGroupContainsCICRows =
					calcGroup.GroupCode == "RTC_H" ||
					calcGroup.GroupCode == "RTC_K" ||
					calcGroup.GroupCode == "RTC_L" ||
					calcGroup.GroupCode == "RTC_M";

				// The two adjustment breakdown groups are shown only for a designated entity.
				if (!designatedEntity
						&& calcGroup.GroupCode == "RTC_Group_Capex_Adjustment_Breakdown")
					continue;

				if (!designatedEntity
						&& calcGroup.GroupCode == "RTC_Group_Royalty_Adjustment_Breakdown")
					continue;

				// The capex adjustment group itself is never shown. Only its breakdown group can
				// appear, and only for a designated entity.
				if (calcGroup.GroupCode == "RTC_Group_Capex_Adjustment"
						|| (!wereMiningCICsInCalc && rtcGroupContainsCICRows))
					continue;

				// A company division hides RTC_L and RTC_M for this period.
				if (thisCompany.IsCompanyDivision(thisTaxPeriod)
						&& (calcGroup.GroupCode == "RTC_L" || calcGroup.GroupCode == "RTC_M"))
					continue;

				// Some groups are preceded by a section heading. All of them except RTC_A also get
				// a blank spacer row before the heading.
				switch (calcGroup.GroupCode)
				{
					// RTC_A has its heading added with no blank row first, since it is the first
					// section.
					case "RTC_A":
						{
							itemCells = new CellList();
							itemCells.AddCell<string>(0, "Gross Sales Calculation",
								StyleName.SummaryRowHeading,
								columns.Count, tagType: CellType.None);
							rows.AddRow(r++, null, true, null, true, cells: itemCells);
							break;
						}

					case "RTC_D":
						{
							rows.AddRow(r++, null, true);
							itemCells = new CellList();
							itemCells.AddCell<string>(0, "EBIT Calculation",
								StyleName.SummaryRowHeading,
								columns.Count, tagType: CellType.None);
							rows.AddRow(r++, null, true, null, true, cells: itemCells);
							break;
						}

					case "RTC_J":
						{
							rows.AddRow(r++, null, true);
							itemCells = new CellList();
							itemCells.AddCell<string>(0, "Royalty Expense",
								StyleName.SummaryRowHeading,
								columns.Count, tagType: CellType.None);
							rows.AddRow(r++, null, true, null, true, cells: itemCells);
							break;
						}

					case "RTC_K":
						{
							rows.AddRow(r++, null, true);
							itemCells = new CellList();
							// A consolidated ring-fencing method leaves the heading plain. Any
							// other method appends its enum description after a dash.
							itemCells.AddCell<string>(0, "Royalty Capex Calculation" +
								(thisCompany.RoyaltyCapexRingFencingMethod == RoyaltyCapexRingFencingMethod.Consolidated
									? String.Empty
									: $" - {thisCompany.RoyaltyCapexRingFencingMethod.AsString(EnumFormat.Description)}"),
								StyleName.SummaryRowHeading,
								columns.Count, tagType: CellType.None);
							rows.AddRow(r++, null, true, null, true, cells: itemCells);
							break;
						}

					case "RTC_Group_Capex_Adjustment_Breakdown":
						{
							rows.AddRow(r++, null, true);
							itemCells = new CellList();
							itemCells.AddCell<string>(
								0,
								calcGroup.DisplayText,
								StyleName.SummaryRowHeading,
								columns.Count, tagType: CellType.None);
							rows.AddRow(r++, null, true, null, true, cells: itemCells);
							break;
						}

					case "RTC_Group_Royalty_Adjustment_Breakdown":
						{
							rows.AddRow(r++, null, true);
							itemCells = new CellList();
							itemCells.AddCell<string>(
								0,
								calcGroup.DisplayText,
								StyleName.SummaryRowHeading,
								columns.Count, tagType: CellType.None);
							rows.AddRow(r++, null, true, null, true, cells: itemCells);
							break;
						}

					default:
						{
							break;
						}
				}

				// Every shown group gets a blank row here. For a group with a heading, this falls
				// between the heading and its group row. For other groups, it comes before the
				// group row.
				rows.AddRow(r++, null, true);

				// These groups show no group-level row. They have a section heading instead, or in
				// the case of RTC_E, just items.
				if (calcGroup.GroupCode != "RTC_E"
						&& calcGroup.GroupCode != "RTC_J"
						&& calcGroup.GroupCode != "RTC_K"
						&& calcGroup.GroupCode != "RTC_Group_Capex_Adjustment_Breakdown"
						&& calcGroup.GroupCode != "RTC_Group_Royalty_Adjustment_Breakdown")
				{
					// The group title is editable only with edit rights, outside rollback, and
					// when add-only editing is not hidden.
					itemCells = new CellList();
					itemCells.AddCell(
						columns.ColumnIndex("Item"),
						calcGroup.DisplayText,
						StyleName.GroupRowHeading,
						tagType: CellType.None,
						tagValue: calcGroup.CalculationGroupID,
						readOnly: !editable || rollback || hideAddOnly);

					// Annotations
					bool generalComments = false, documents = false, reviewComments = false;
					// A comment is treated as present only if it has a creator. Filters return an
					// empty object rather than null, so CreatedByUserID 0 means none.
					if (EnumerableFilter.FilterByCalculationGroup(calcComments, calcGroup.CalculationGroupID).CreatedByUserID != 0) // Bug 14153 - Sometimes the comment will be saved but all fields will be null
					{
						generalComments = true;
						itemCells.AddCell(
							columns.ColumnIndex("SpacerGeneralComment"),
							"comment",
							tagType: CellType.Comment);
					}
					if (EnumerableFilter.FilterByCalculationGroup(calcDocumentItems, calcGroup.CalculationGroupID).Count > 0)
					{
						documents = true;
						itemCells.AddCell(
							columns.ColumnIndex("SpacerDocuments"),
							"attachment",
							tagType: CellType.Attachment);
					}
					// A single review comment per group decides the icon. It shows
					// "comments_closed" when that comment is closed and "comments" otherwise.
					CalcReviewComment calcReviewComment =
						EnumerableFilter.FilterByGroup(calcReviewComments, calcGroup.CalculationGroupID);
					if (calcReviewComment.CreatedByUserID != 0)
					{
						reviewComments = true;
						string commentStatus = "comments";
						if (calcReviewComment.IsClosed)
							commentStatus = "comments_closed";
						itemCells.AddCell(
							columns.ColumnIndex("SpacerReviewComment"),
							commentStatus,
							tagType: CellType.ReviewComments);
					}

					foreach (RTCIncomeType incomeType in rtcIncomeTypes)
					{
						decimal groupTotalValue = rtcTotalValuesByGroupCode[incomeType][calcGroup.GroupCode];
						// RTC_K has no group-level values. The lookup above still runs first, so
						// every group code must exist in the totals map.
						if (calcGroup.GroupCode == "RTC_K")
							continue;

						// Single throws unless exactly one RTC_K item with sequence 6, capex
						// utilised, exists in this period. In the previous period, SingleOrDefault
						// tolerates its absence.
						CalculationItem capexUtilisedItem =
							calcItems.Single(
								ci => ci.CalculationGroupID == EnumerableFilter.FilterByCode(calcGroups, "RTC_K").CalculationGroupID
									&& ci.Sequence == 6);
						// Both capex utilised items are resolved on every pass of the income type
						// loop. They are still needed only for RTC_H cells when the grid is
						// editable.
						CalculationItem previousCapexUtilisedItem =
							previousCalcItems.SingleOrDefault(
								ci => ci.CalculationGroupID == EnumerableFilter.FilterByCode(previousCalcGroups, "RTC_K").CalculationGroupID
									&& ci.Sequence == 6);

						StyleName groupTotalStyleName = StyleName.TotalRowTopLine;
						if (calcGroup.GroupCode == "RTC_H" && editable)
						{
							decimal capexUtilisedTotal =
								rtcCalcTotalItemsByCIC[incomeType]
									.Where(x => x.CalculationItemID == capexUtilisedItem.CalculationItemID)
									.Sum(x => x.CalculationValue);

							// The RTC_H total is flagged with the calculated-value style when it
							// differs from the capex utilised total at 2 decimals. For example,
							// 100.004 and 100.001 match, while 100.01 and 100.00 do not.
							if (Math.Round(capexUtilisedTotal, 2) == Math.Round(groupTotalValue, 2))
								groupTotalStyleName = StyleName.TotalRowTopLine;
							else
								groupTotalStyleName = StyleName.RenveFenCalculatedValue;
						}

						// The metadata carries the income type and group ID, tagging the total as
						// a cross total for that type and group.
						itemCells.AddCell(
							columns.ColumnIndex($"Total{incomeType}"),
							groupTotalValue,
							groupTotalStyleName,
							tagType: CellType.CalculatedValue,
							systemMetaInfo: "CrossTotal|" + incomeType + "|" + calcGroup.CalculationGroupID);

						foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
						{
							bool hasMiningIncome = cic.HasMiningIncome;
							// The group-level stored item is looked up for this group and category
							// in the current totals list.
							RTCItem groupDetailItem =
								EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
									rtcCalcTotalItemsByCIC[incomeType],
									calcGroup.CalculationGroupID,
									cic.CompanyIncomeCategoryID);

							// A category with no stored item for this group gets no cell.
							if (groupDetailItem.CreatedByUserID == 0)
								continue;

							// In the RTC_H, RTC_K, RTC_L and RTC_M groups, only mining categories
							// get a cell. All other groups give every category a cell.
							if (!((rtcGroupContainsCICRows && hasMiningIncome) || !rtcGroupContainsCICRows))
								continue;

							// Groups that allow editing get numeric input cells, subject to
							// mapping and styling. Other groups get a calculated total cell,
							// tagged with the item ID.
							if (calcGroup.AllowEdit)
							{
								StyleName groupDetailStyleName =
									editable
										? StyleName.RenveFenIncomeEditableData
										: StyleName.RenveFenIncomeStatementData;

								// The entry style marks values that were entered this period. With
								// no prior comparison available, any nonzero value counts as
								// entered. Otherwise a value counts if it differs from the prior
								// period's linked item or has no link.
								if (editable)
								{
									if (isFirstTaxPeriodInTaxYear)
									{
										if (groupDetailItem.CalculationValue != 0)
											groupDetailStyleName = StyleName.RenveFenIncomeEntryData;
									}
									else if (rtcPreviousYearTotalItemsByCIC[incomeType].Count == 0)
									{
										if (groupDetailItem.CalculationValue != 0)
											groupDetailStyleName = StyleName.RenveFenIncomeEntryData;
									}
									else
									{
										// The first previous-link lookup uses the current group ID
										// against the previous period's rows.
										RTCItem groupPreviousLink =
											EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
												rtcPreviousYearTotalItemsByCIC[incomeType],
												calcGroup.CalculationGroupID,
												cic.CompanyIncomeCategoryID);

										// If nothing matches the current group ID, the previous
										// period's group with the same code is tried next.
										if (groupPreviousLink.CreatedByUserID == 0)
										{
											CalculationGroup calcGroupPrevious = EnumerableFilter.FilterByCode(previousCalcGroups, calcGroup.GroupCode);
											groupPreviousLink =
												EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
													rtcPreviousYearTotalItemsByCIC[incomeType],
													calcGroupPrevious.CalculationGroupID,
													cic.CompanyIncomeCategoryID);
										}

										if (groupPreviousLink.CreatedByUserID == 0 || groupPreviousLink.CalculationValue != groupDetailItem.CalculationValue)
											groupDetailStyleName = StyleName.RenveFenIncomeEntryData;
									}
								}

								// An RTC_H value that disagrees with this category's capex
								// utilised value is flagged as a mismatch. When the current capex
								// item is missing, the previous period's item is used. That Single
								// throws if no match exists.
								if (calcGroup.GroupCode == "RTC_H" && editable)
								{
									RTCItem capexUtilisedDetailItem =
										rtcCalcTotalItemsByCIC[incomeType].Single(
											x => x.CalculationItemID == capexUtilisedItem.CalculationItemID
												&& x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID);

									if (capexUtilisedDetailItem.CreatedByUserID == 0 && previousCapexUtilisedItem != null)
									{
										capexUtilisedDetailItem =
											rtcPreviousYearTotalItemsByCIC[incomeType].Single(
												x => x.CalculationItemID == previousCapexUtilisedItem.CalculationItemID
													&& x.CompanyIncomeCategoryID == cic.CompanyIncomeCategoryID);
									}

									if (capexUtilisedDetailItem.CreatedByUserID != 0 && capexUtilisedDetailItem.CalculationValue != groupDetailItem.CalculationValue)
										groupDetailStyleName = StyleName.RenveFenMismatchValue;
								}

								// The mapping for a group-level cell is found by the "RTC" type,
								// an empty detail and the RTC item's ID.
								WorksheetMapping groupMapping =
									EnumerableFilter.FilterDetail(
										worksheetMappings, "RTC", string.Empty,
										groupDetailItem.RTCItemID);
								// The tuple's Item1 says the cell is driven by a worksheet
								// mapping. In that case Items 2 to 5 supply the editability, style
								// and flags in place of the defaults.
								var groupMappingDisplayTuple = GlobalLogic.GetMappingDisplayInfo(editable, groupDetailStyleName, null, groupMapping, lastUsedMappingRows, percentageFormat);

								if (groupMappingDisplayTuple.Item1)
								{
									itemCells.AddCell(
										columns.ColumnIndex(cic.CategoryDescription),
										groupDetailItem.CalculationValue,
										groupMappingDisplayTuple.Item3,
										tagType: CellType.Numeric,
										tagValue: groupDetailItem.RTCItemID,
										readOnly: groupMappingDisplayTuple.Item2,
										toolTip: groupMappingDisplayTuple.Item5,
										indicatorText: groupMappingDisplayTuple.Item4);
								}
								else
								{
									itemCells.AddCell(
										columns.ColumnIndex(cic.CategoryDescription),
										groupDetailItem.CalculationValue,
										groupDetailStyleName,
										tagType: CellType.Numeric,
										tagValue: groupDetailItem.RTCItemID,
										readOnly: !editable);
								}
							}
							else
							{
								// A group that does not allow editing still tags its total cell
								// with the item ID, so the cell refers back to its stored item.
								itemCells.AddCell(
									columns.ColumnIndex(cic.CategoryDescription),
									groupDetailItem.CalculationValue,
									StyleName.TotalRowTopLine,
									tagType: CellType.CalculatedValue,
									tagValue: groupDetailItem.RTCItemID);
							}
						}
					}

					// The annotation list tells the client which icons are present and which
					// actions are offered. Each row carries its own list.
					XmlList annotations = new XmlList("d");
					bool annotationComments = false;
					bool annotationDocuments = false;
					// Adding comments and documents on group rows is open to preparer, reviewer
					// and approver roles.
					if (roles.Contains("Preparer (Capture Only)")
							|| roles.Contains("Preparer")
							|| roles.Contains("Reviewer")
							|| roles.Contains("Approver"))
					{
						annotationComments = true;
						annotationDocuments = true;
					}
					// Reviewer, approver and external reviewer roles can always add review
					// comments. Preparers can add them only when a review comment already exists
					// on the row.
					bool reviewerComments = false;
					if (roles.Contains("Reviewer")
							|| roles.Contains("Approver")
							|| roles.Contains("Approver")
							|| roles.Contains("External Reviewer"))
					{
						reviewerComments = true;
					}
					else if (roles.Contains("Preparer (Capture Only)")
							|| roles.Contains("Preparer"))
					{
						// show review comments if they exist for preparers
						if (reviewComments)
							reviewerComments = true;
					}
					Annotation annotation = new Annotation()
					{
						Comments = generalComments,
						AddComments = annotationComments,
						Documents = documents,
						AddDocuments = annotationDocuments,
						ReviewComments = reviewComments,
						AddReviewComments = reviewerComments
					};
					annotations.Add(annotation);

					// Add Delete Bool
					bool childRTA = false;
					if (calcGroup.AllowChildren)
					{
						// "Preparer (Capture Only)" is deliberately left out, so those users
						// cannot add child items.
						if (roles.Contains("Preparer")
							|| roles.Contains("Reviewer")
							|| roles.Contains("Approver"))
						{
							childRTA = true;
						}
					}
					// Group rows offer Add only. Delete is never set on them.
					AddDelete addDelete = new AddDelete()
					{
						Add = (!rollback && childRTA),
					};
					annotations.Add(addDelete);
					// Every row built here carries a validation marker with Skip set to true.
					annotations.Add(new Validate() { Skip = true });

					// The group row carries the group ID and code, so row-level actions can tell
					// which group they belong to.
					rows.AddRow(r++, null, true, null, true, calcGroup.CalculationGroupID,
						calcGroup.GroupCode, cells: itemCells, children: annotations);
				}

				// Items are sorted by sequence, so they render in that order. The same list sets
				// the move bounds further down.
				List<CalculationItem> groupCalcItems =
					EnumerableFilter
						.FilterByGroup(calcItems, calcGroup.CalculationGroupID)
						.OrderBy(ci => ci.Sequence)
						.ToList();
				foreach (CalculationItem rtcCalcItem in groupCalcItems)
				{
					// RTC_K shows only items up to sequence 7.
					if (calcGroup.GroupCode == "RTC_K" && rtcCalcItem.Sequence > 7) continue;

					// Mine rows are fixed. These are the first four RTC_E items and every
					// adjustment breakdown item. Their text and values are read-only, and they
					// cannot be moved or deleted.
					bool mineGroup = calcGroup.GroupCode == "RTC_E" && rtcCalcItem.Sequence < 5 ||
						calcGroup.GroupCode == "RTC_Group_Royalty_Adjustment_Breakdown" ||
						calcGroup.GroupCode == "RTC_Group_Capex_Adjustment_Breakdown";

					itemCells = new CellList();
					StyleName? itemStyleName = null;
					// RTC_J's company royalty adjustment item is hidden unless the company is the
					// designated entity. Its three summary items are styled as group headings.
					if (calcGroup.GroupCode == "RTC_J")
					{
						// Items are matched by their display text, so renaming an item in the data
						// changes which rule applies.
						if (rtcCalcItem.DisplayText == "Add company royalty adjustment" && !designatedEntity)
						{
							continue;
						}

						if ((rtcCalcItem.DisplayText == "Gross sales @ royalty percentage")
							|| (rtcCalcItem.DisplayText == "Royalty expense")
							|| ((rtcCalcItem.DisplayText == "Royalty net expense")))
						{
							itemStyleName = StyleName.GroupRowHeading;
						}
					}

					// The item text is read-only under the same rules as group titles, and also
					// for any mine row.
					itemCells.AddCell(
						columns.ColumnIndex("Item"),
						rtcCalcItem.DisplayText,
						itemStyleName,
						tagType: CellType.Text,
						tagValue: rtcCalcItem.CalculationItemID,
						readOnly: !editable
							|| rollback
							|| hideAddOnly
							|| mineGroup);

					// Annotations
					bool generalComments2 = false, documents2 = false, reviewComments2 = false;
					if (EnumerableFilter.FilterByCalculationGroupAndItem(calcComments, calcGroup.CalculationGroupID, rtcCalcItem.CalculationItemID).CreatedByUserID != 0) // Bug 14153 - Sometimes the comment will be saved but all fields will be null
					{
						generalComments2 = true;
						itemCells.AddCell(
							columns.ColumnIndex("SpacerGeneralComment"),
							"comment",
							tagType: CellType.Comment,
							tagValue: rtcCalcItem.CalculationItemID);
					}
					if (EnumerableFilter.FilterByCalculationItem(calcDocumentItems, calcGroup.CalculationGroupID, rtcCalcItem.CalculationItemID).Count > 0)
					{
						documents2 = true;
						itemCells.AddCell(
							columns.ColumnIndex("SpacerDocuments"),
							"attachment",
							tagType: CellType.Attachment,
							tagValue: rtcCalcItem.CalculationItemID);
					}
					// The item-level review comment is looked up by group and item, and its closed
					// flag picks the icon name.
					CalcReviewComment calcReviewCommentRow =
						EnumerableFilter.FilterByItem(calcReviewComments, calcGroup.CalculationGroupID, rtcCalcItem.CalculationItemID);
					if (calcReviewCommentRow.CreatedByUserID != 0)
					{
						reviewComments2 = true;
						string commentStatus = "comments";
						if (calcReviewCommentRow.IsClosed)
							commentStatus = "comments_closed";
						itemCells.AddCell(
							columns.ColumnIndex("SpacerReviewComment"),
							commentStatus,
							tagType: CellType.ReviewComments,
							tagValue: rtcCalcItem.CalculationItemID);
					}

					foreach (RTCIncomeType incomeType in rtcIncomeTypes)
					{
						// The item total for an income type is the sum of that item's rows across
						// all the type's categories. For example, category rows of 40 and 60 give
						// 100.
						decimal rtcItemTotalValue =
							EnumerableFilter
								.FilterItemLevelIncomeCategoryRowItems(
									rtcCalcTotalItemsByCIC[incomeType],
									calcGroup.CalculationGroupID,
									rtcCalcItem.CalculationItemID)
								.Sum(i => i.CalculationValue);

						if (calcGroup.GroupCode == "RTC_J")
						{
							// In RTC_J, the first two items show the royalty percentages from the
							// header for each income type. Unrefined is the else branch. The
							// CrossTotal> flag names the header field the value comes from.
							if (rtcCalcItem.Sequence == 1)
							{
								decimal rtcItemPercentCalcValue = 0;
								string rtcItemPercentCalcValueField = "";
								// Any type other than Refined takes the unrefined percentages.
								// Only two income types are handled this way.
								if (incomeType == RTCIncomeType.Refined)
								{
									rtcItemPercentCalcValue = rtcHeader.RoyaltyPctExclMinRefined;
									rtcItemPercentCalcValueField = "RoyaltyPctExclMinRefined";
								}
								else
								{
									rtcItemPercentCalcValue = rtcHeader.RoyaltyPctExclMinUnrefined;
									rtcItemPercentCalcValueField = "RoyaltyPctExclMinUnrefined";
								}

								itemCells.AddCell(
									columns.ColumnIndex($"Total{incomeType}"),
									rtcItemPercentCalcValue,
									StyleName.UnderlinedPercentage,
									tagType: CellType.CalculatedValue,
									systemMetaInfo: "CrossTotal>" + rtcItemPercentCalcValueField);
							}
							else if (rtcCalcItem.Sequence == 2)
							{
								decimal rtcItemPercentCalcValue = 0;
								string rtcItemPercentCalcValueField = "";
								if (incomeType == RTCIncomeType.Refined)
								{
									rtcItemPercentCalcValue = rtcHeader.RoyaltyPctRefined;
									rtcItemPercentCalcValueField = "RoyaltyPctRefined";
								}
								else
								{
									rtcItemPercentCalcValue = rtcHeader.RoyaltyPctUnrefined;
									rtcItemPercentCalcValueField = "RoyaltyPctUnrefined";
								}

								itemCells.AddCell(
									columns.ColumnIndex($"Total{incomeType}"),
									rtcItemPercentCalcValue,
									StyleName.UnderlinedPercentage,
									tagType: CellType.CalculatedValue,
									systemMetaInfo: "CrossTotal>" + rtcItemPercentCalcValueField);
							}
							else
							{
								// The three RTC_J summary lines use the total style. Royalty net
								// expense is flagged as a calculated value when it is negative for
								// a company that is not the designated entity. Other RTC_J totals
								// use the previous-year style.
								StyleName rtcItemStyleName;
								if (rtcCalcItem.DisplayText == "Gross sales @ royalty percentage" ||
									rtcCalcItem.DisplayText == "Royalty expense" ||
									rtcCalcItem.DisplayText == "Royalty net expense")
								{
									rtcItemStyleName = StyleName.TotalRowTopLine;

									if (rtcCalcItem.DisplayText == "Royalty net expense" &&
										rtcItemTotalValue < 0 &&
										!designatedEntity)
									{
										rtcItemStyleName = StyleName.RenveFenCalculatedValue;
									}
								}
								else
								{
									rtcItemStyleName = StyleName.PreviousYearValue;
								}

								itemCells.AddCell(
									columns.ColumnIndex($"Total{incomeType}"),
									rtcItemTotalValue,
									rtcItemStyleName,
									tagType: CellType.CalculatedValue,
									systemMetaInfo: "CrossTotal|" + incomeType);

								// Detail cells are built only for RTC_J items from sequence 3 on.
								// The two percentage items carry only a total cell per type.
								foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
								{
									bool hasMiningIncome = cic.HasMiningIncome;
									RTCItem itemDetailItem =
										EnumerableFilter
											.FilterDetailItem(
												rtcCalcTotalItemsByCIC[incomeType],
												calcGroup.CalculationGroupID,
												rtcCalcItem.CalculationItemID,
												cic.CompanyIncomeCategoryID);

									if ((rtcGroupContainsCICRows && hasMiningIncome) || !rtcGroupContainsCICRows)
									{
										// Only "Less royalty expense recouped" can be edited in
										// RTC_J. The other RTC_J detail cells are calculated.
										if (rtcCalcItem.DisplayText != "Less royalty expense recouped")
										{
											itemCells.AddCell(
												columns.ColumnIndex(cic.CategoryDescription),
												itemDetailItem.CalculationValue,
												StyleName.PreviousYearValue,
												tagType: CellType.CalculatedValue,
												tagValue: itemDetailItem.RTCItemID);
										}
										else
										{
											// Only the recouped line reaches this branch. It
											// follows the same entry-style rules as the other
											// editable detail cells.
											StyleName detailStyleName = editable
												? StyleName.RenveFenIncomeEditableData
												: StyleName.RenveFenIncomeStatementData;

											if (editable)
											{
												if (isFirstTaxPeriodInTaxYear)
												{
													if (itemDetailItem.CalculationValue != 0)
														detailStyleName = StyleName.RenveFenIncomeEntryData;
												}
												else if (previousRTCItems.Count == 0)
												{
													if (itemDetailItem.CalculationValue != 0)
														detailStyleName = StyleName.RenveFenIncomeEntryData;
												}
												else
												{
													// The previous link is tried four ways, with the
													// current or previous group ID paired with the
													// current or previous item ID. The previous item is
													// matched by display text because IDs differ between
													// periods. If none matches, the value counts as
													// newly entered.
													CalculationItem calcItemPrev =
														previousCalcItems
															.Where(
																x => x.DisplayText ==
																	rtcCalcItem.DisplayText)
															.FirstOrDefault() ??
														new CalculationItem();

													// The previous group with the same code supplies the
													// group ID for the third and fourth lookups.
													CalculationGroup calcGroupPrev =
														EnumerableFilter
															.FilterByCode(
																previousCalcGroups,
																calcGroup.GroupCode);

													RTCItem rtcItemPreviousLink =
														EnumerableFilter
															.FilterDetailItem(
																rtcPreviousYearTotalItemsByCIC[incomeType],
																calcGroup.CalculationGroupID,
																itemDetailItem.CalculationItemID,
																cic.CompanyIncomeCategoryID);

													if (rtcItemPreviousLink.CreatedByUserID == 0)
													{
														rtcItemPreviousLink =
															EnumerableFilter
																.FilterDetailItem(
																	rtcPreviousYearTotalItemsByCIC[incomeType],
																	calcGroup.CalculationGroupID,
																	calcItemPrev.CalculationItemID,
																	cic.CompanyIncomeCategoryID);
													}

													if (rtcItemPreviousLink.CreatedByUserID == 0)
													{
														rtcItemPreviousLink =
															EnumerableFilter
																.FilterDetailItem(
																	rtcPreviousYearTotalItemsByCIC[incomeType],
																	calcGroupPrev.CalculationGroupID,
																	itemDetailItem.CalculationItemID,
																	cic.CompanyIncomeCategoryID);
													}

													if (rtcItemPreviousLink.CreatedByUserID == 0)
													{
														rtcItemPreviousLink =
															EnumerableFilter
																.FilterDetailItem(
																	rtcPreviousYearTotalItemsByCIC[incomeType],
																	calcGroupPrev.CalculationGroupID,
																	calcItemPrev.CalculationItemID,
																	cic.CompanyIncomeCategoryID);
													}

													if (rtcItemPreviousLink.CreatedByUserID == 0 ||
														rtcItemPreviousLink.CalculationValue != itemDetailItem.CalculationValue)
														detailStyleName = StyleName.RenveFenIncomeEntryData;
												}
											}

											WorksheetMapping mapping =
												EnumerableFilter.FilterDetail(
													worksheetMappings, "RTC", string.Empty,
													itemDetailItem.RTCItemID);
											// Mine rows are passed in as not editable, so a
											// mapping cannot make them editable.
											var mappingDisplayTuple = GlobalLogic.GetMappingDisplayInfo(editable && !mineGroup, detailStyleName, null, mapping, lastUsedMappingRows, percentageFormat);

											if (mappingDisplayTuple.Item1)
											{
												itemCells
													.AddCell(
														columns.ColumnIndex(
															cic.CategoryDescription),
														itemDetailItem.CalculationValue,
														mappingDisplayTuple.Item3,
														tagType: CellType.Numeric,
														tagValue: itemDetailItem.RTCItemID,
														readOnly: mappingDisplayTuple.Item2,
														toolTip: mappingDisplayTuple.Item5,
														indicatorText: mappingDisplayTuple.Item4);
											}
											else
											{
												itemCells.AddCell(
													columns.ColumnIndex(
														cic.CategoryDescription),
													itemDetailItem.CalculationValue,
													detailStyleName,
													tagType: CellType.Numeric,
													tagValue: itemDetailItem.RTCItemID,
													readOnly: !editable || mineGroup);
											}
										}
									}
								}
							}
						}
						else
						{
							// In RTC_K, total rows 5 and 7 use the total style, and so do mine
							// rows in other groups. Everything else uses the previous-year style.
							StyleName totalStyleName = StyleName.PreviousYearValue;
							if (calcGroup.GroupCode == "RTC_K")
							{
								if (rtcCalcItem.Sequence == 5 || rtcCalcItem.Sequence == 7)
								{
									totalStyleName = StyleName.TotalRowTopLine;
								}
							}
							else if (mineGroup)
							{
								totalStyleName = StyleName.TotalRowTopLine;
							}
							itemCells.AddCell(
								columns.ColumnIndex($"Total{incomeType}"),
								rtcItemTotalValue,
								totalStyleName,
								tagType: CellType.CalculatedValue,
								systemMetaInfo: "CrossTotal|" + incomeType);

							foreach (CompanyIncomeCategory cic in cicSplit[incomeType])
							{
								bool hasMiningIncome = cic.HasMiningIncome;
								// Each detail cell looks up the stored item by group, item and
								// category. The cell shows that item's value, tagged with its RTC
								// item ID.
								RTCItem itemDetailItem =
									EnumerableFilter
										.FilterDetailItem(
											rtcCalcTotalItemsByCIC[incomeType],
											calcGroup.CalculationGroupID,
											rtcCalcItem.CalculationItemID,
											cic.CompanyIncomeCategoryID);

								if (((rtcGroupContainsCICRows && hasMiningIncome) || !rtcGroupContainsCICRows))
								{
									// RTC_L and RTC_M category values are always calculated and
									// never editable.
									if (calcGroup.GroupCode == "RTC_L" || calcGroup.GroupCode == "RTC_M")
									{
										itemCells.AddCell(
											columns.ColumnIndex(cic.CategoryDescription),
											itemDetailItem.CalculationValue,
											StyleName.RenveFenIncomeStatementData,
											tagType: CellType.CalculatedValue,
											tagValue: itemDetailItem.RTCItemID);
									}
									else
									{
										// Detail cells outside RTC_L and RTC_M start from the
										// editable or statement style. The entry-style checks may
										// then change that style.
										StyleName rtcItemStyleName =
											editable
												? StyleName.RenveFenIncomeEditableData
												: StyleName.RenveFenIncomeStatementData;

										if (editable)
										{
											if (isFirstTaxPeriodInTaxYear)
											{
												if (itemDetailItem.CalculationValue != 0)
													rtcItemStyleName = StyleName.RenveFenIncomeEntryData;
											}
											else if (previousRTCItems.Count == 0)
											{
												if (itemDetailItem.CalculationValue != 0)
													rtcItemStyleName = StyleName.RenveFenIncomeEntryData;
											}
											else
											{
												// This is the same four-way previous-link search
												// used for the RTC_J recouped line. The previous
												// item is matched by display text, and the previous
												// group by code.
												CalculationItem calcItemPrev =
													previousCalcItems
														.Where(
															x => x.DisplayText ==
																rtcCalcItem.DisplayText)
														.FirstOrDefault() ??
													new CalculationItem();

												CalculationGroup calcGroupPrev =
													EnumerableFilter
														.FilterByCode(
															previousCalcGroups,
															calcGroup.GroupCode);

												RTCItem rtcItemPreviousLink =
													EnumerableFilter
														.FilterDetailItem(
															rtcPreviousYearTotalItemsByCIC[incomeType],
															calcGroup.CalculationGroupID,
															itemDetailItem.CalculationItemID,
															cic.CompanyIncomeCategoryID);

												if (rtcItemPreviousLink.CreatedByUserID == 0)
												{
													rtcItemPreviousLink =
													EnumerableFilter
														.FilterDetailItem(
															rtcPreviousYearTotalItemsByCIC[incomeType],
															calcGroup.CalculationGroupID,
															calcItemPrev.CalculationItemID,
															cic.CompanyIncomeCategoryID);
												}

												if (rtcItemPreviousLink.CreatedByUserID == 0)
												{
													rtcItemPreviousLink =
												EnumerableFilter
													.FilterDetailItem(
														rtcPreviousYearTotalItemsByCIC[incomeType],
														calcGroupPrev.CalculationGroupID,
														itemDetailItem.CalculationItemID,
														cic.CompanyIncomeCategoryID);
												}

												if (rtcItemPreviousLink.CreatedByUserID == 0)
												{
													rtcItemPreviousLink =
												EnumerableFilter
													.FilterDetailItem(
														rtcPreviousYearTotalItemsByCIC[incomeType],
														calcGroupPrev.CalculationGroupID,
														calcItemPrev.CalculationItemID,
														cic.CompanyIncomeCategoryID);
												}

												if (rtcItemPreviousLink.CreatedByUserID == 0 ||
													rtcItemPreviousLink.CalculationValue != itemDetailItem.CalculationValue)
													rtcItemStyleName = StyleName.RenveFenIncomeEntryData;
											}
										}

										WorksheetMapping mapping =
											EnumerableFilter.FilterDetail(
												worksheetMappings, "RTC", string.Empty,
												itemDetailItem.RTCItemID);
										// The mapping display is computed before the RTC_K branch,
										// but RTC_K sequences 5, 6 and 7 ignore it.
										var mappingDisplayTuple = GlobalLogic.GetMappingDisplayInfo(editable && !mineGroup, rtcItemStyleName, null, mapping, lastUsedMappingRows, percentageFormat);

										if (calcGroup.GroupCode == "RTC_K")
										{
											// In RTC_K, sequences 5 and 7 are total rows and
											// sequence 6 is capex utilised. All three are
											// calculated. The other items follow the mapping or
											// entry rules.
											if (rtcCalcItem.Sequence == 5 || rtcCalcItem.Sequence == 7)
											{
												itemCells.AddCell(
													columns.ColumnIndex(cic.CategoryDescription),
													itemDetailItem.CalculationValue,
													StyleName.TotalRowTopLine,
													tagType: CellType.CalculatedValue,
													tagValue: itemDetailItem.RTCItemID);
											}
											else if (rtcCalcItem.Sequence == 6)
											{
												itemCells.AddCell(
													columns.ColumnIndex(cic.CategoryDescription),
													itemDetailItem.CalculationValue,
													StyleName.PreviousYearValue,
													tagType: CellType.CalculatedValue,
													tagValue: itemDetailItem.RTCItemID);
											}
											else if (mappingDisplayTuple.Item1)
											{
												itemCells
													.AddCell(
														columns.ColumnIndex(cic.CategoryDescription),
														itemDetailItem.CalculationValue,
														mappingDisplayTuple.Item3,
														tagType: CellType.Numeric,
														tagValue: itemDetailItem.RTCItemID,
														readOnly: mappingDisplayTuple.Item2,
														toolTip: mappingDisplayTuple.Item5,
														indicatorText: mappingDisplayTuple.Item4);
											}
											else
											{
												itemCells.AddCell(
													columns.ColumnIndex(cic.CategoryDescription),
													itemDetailItem.CalculationValue,
													rtcItemStyleName,
													tagType: CellType.Numeric,
													tagValue: itemDetailItem.RTCItemID,
													readOnly: !editable || mineGroup);
											}
										}
										else if (mappingDisplayTuple.Item1)
										{
											itemCells
												.AddCell(
													columns.ColumnIndex(
														cic.CategoryDescription),
													itemDetailItem.CalculationValue,
													mappingDisplayTuple.Item3,
													tagType: CellType.Numeric,
													tagValue: itemDetailItem.RTCItemID,
													readOnly: mappingDisplayTuple.Item2,
													toolTip: mappingDisplayTuple.Item5,
													indicatorText: mappingDisplayTuple.Item4);
										}
										else
										{
											// A mine row without a mapping is shown with the total
											// style and is always read-only.
											if (mineGroup)
											{
												rtcItemStyleName = StyleName.TotalRowTopLine;
											}

											itemCells.AddCell(
												columns.ColumnIndex(cic.CategoryDescription),
												itemDetailItem.CalculationValue,
												rtcItemStyleName,
												tagType: CellType.Numeric,
												tagValue: itemDetailItem.RTCItemID,
												readOnly: !editable || mineGroup);
										}
									}
								}
							}
						}
					}

					// Annotations
					XmlList itemAnnotations = new XmlList("d");
					// RTC_J items offer no comment or document actions, whatever the user's roles.
					bool itemAnnotationsComments = false;
					bool itemAnnotationsDocuments = false;
					if (roles.Contains("Preparer (Capture Only)")
						|| roles.Contains("Preparer")
						|| roles.Contains("Reviewer")
						|| roles.Contains("Approver"))
					{
						if (calcGroup.GroupCode != "RTC_J")
						{
							itemAnnotationsComments = true;
							itemAnnotationsDocuments = true;
						}
					}

					// Item-level review comment rights follow the group rules, except that RTC_J
					// items never get them.
					bool itemReviewerComments = false;
					if (roles.Contains("Reviewer")
						|| roles.Contains("Approver")
						|| roles.Contains("Approver")
						|| roles.Contains("External Reviewer"))
					{
						if (calcGroup.GroupCode != "RTC_J")
						{
							itemReviewerComments = true;
						}
					}
					else if (roles.Contains("Preparer (Capture Only)")
						|| roles.Contains("Preparer"))
					{
						// show review comments if they exist for preparers
						if (calcGroup.GroupCode != "RTC_J")
						{
							if (reviewComments2)
								itemReviewerComments = true;
						}
					}
					Annotation itemAnnotation = new Annotation()
					{
						Comments = generalComments2,
						AddComments = itemAnnotationsComments,
						Documents = documents2,
						AddDocuments = itemAnnotationsDocuments,
						ReviewComments = reviewComments2,
						AddReviewComments = itemReviewerComments
					};
					itemAnnotations.Add(itemAnnotation);

					// Add Delete Bool
					bool itemChildRTA = false;
					// RTC_J and RTC_K items have a fixed structure, so they get no add or delete
					// actions.
					if (calcGroup.AllowChildren && !(calcGroup.GroupCode == "RTC_J") && !(calcGroup.GroupCode == "RTC_K"))
					{
						if (roles.Contains("Preparer") ||
							roles.Contains("Reviewer") ||
							roles.Contains("Approver"))
						{
							itemChildRTA = true;
						}
					}
					// Delete follows Add, except that mine rows can never be deleted.
					AddDelete itemAddDelete = new AddDelete()
					{
						Add = (!rollback && itemChildRTA),
						Delete = (!rollback && itemChildRTA && !mineGroup) // For mine group, don't allow deletion
					};
					itemAnnotations.Add(itemAddDelete);

					// Move Bool
					bool moveUp = false, moveDown = false;
					// RTC_E items move only from sequence 5 on. RTC_J and RTC_K items never move,
					// and all other groups' items may.
					bool canMove = false;
					if (calcGroup.GroupCode == "RTC_E")
					{
						if (rtcCalcItem.Sequence > 4)
							canMove = true;
					}
					else if (calcGroup.GroupCode != "RTC_J" && calcGroup.GroupCode != "RTC_K")
					{
						canMove = true;
					}
					if (canMove)
					{
						if (roles.Contains("Preparer") ||
							roles.Contains("Reviewer") ||
							roles.Contains("Approver"))
						{
							if (!mineGroup)
							{
								// Movement is bounded by the group's lowest and highest sequence.
								// For RTC_E the floor is 5, so the four fixed mine rows above it
								// stay in place. For example, with sequences 5 to 9, item 5 can
								// move only down and item 9 only up.
								int topIndex = groupCalcItems.Min(i => i.Sequence);
								if (calcGroup.GroupCode == "RTC_E")
									topIndex = 5;

								int bottomIndex = groupCalcItems.Max(i => i.Sequence);

								if (rtcCalcItem.Sequence > topIndex)
									moveUp = true;

								// An item can move down only if it is not already at the group's
								// highest sequence.
								if (rtcCalcItem.Sequence >= topIndex && rtcCalcItem.Sequence < bottomIndex)
									moveDown = true;
							}
						}
					}
					itemAnnotations.Add(new Move() { Up = moveUp, Down = moveDown });
					itemAnnotations.Add(new Validate() { Skip = true });

					// The item row carries the group ID and code, the item ID and the sequence.
					// Actions on the row can use these to address the stored item.
					rows.AddRow(
						r++, null, true, null, true,
						calcGroup.CalculationGroupID, calcGroup.GroupCode,
						rtcCalcItem.CalculationItemID, rtcCalcItem.Sequence,
						cells: itemCells, children: itemAnnotations);

					// These extra rows follow RTC_J items 1 and 3. They are the fixed minimum
					// percentage row, and the transitional credit row, which is stored on the
					// header rather than as an item.
					if (calcGroup.GroupCode == "RTC_J")
					{
						if (rtcCalcItem.Sequence == 1)
						{
							// The minimum percentage row has no stored item behind it. It carries
							// the group code "RTC_J" but no group ID.
							itemCells = new CellList();
							itemCells.AddCell(
								columns.ColumnIndex("Item"), "Minimum percentage");
							foreach (RTCIncomeType incomeType in rtcIncomeTypes)
							{
								// The same 0.005 minimum is shown for every income type, despite
								// the variable name.
								decimal royaltyPctExclMinRefinedMin = 0.005m;

								itemCells.AddCell(
									columns.ColumnIndex($"Total{incomeType}"),
									royaltyPctExclMinRefinedMin,
									StyleName.UnderlinedPercentage,
									tagType: CellType.CalculatedValue);
							}

							// Annotations
							XmlList itemAnnotations2 = new XmlList("d");
							// The extra rows carry only the validation marker, so they show no
							// comment, document, add, delete or move actions.
							itemAnnotations2.Add(new Validate() { Skip = true });

							itemAnnotations = itemAnnotations2;

							rows.AddRow(
								r++, null, true, null, true, null, "RTC_J",
								cells: itemCells, children: itemAnnotations);
						}
						else if (rtcCalcItem.Sequence == 3)
						{
							itemCells = new CellList();
							itemCells.AddCell(
								columns.ColumnIndex("Item"), "Less transitional credit");
							foreach (RTCIncomeType incomeType in rtcIncomeTypes)
							{
								decimal rtcItemTotalValue = 0;
								decimal rtcItemTotalValuePrevious = 0;
								string specialFlag = "";
								// Refined's cell type is the default, and Unrefined switches to
								// its own. The cell tag and the mapping lookup use whichever type
								// is chosen.
								CellType traCellType = CellType.RenveFenUnformattedCalculatedValueTransitionalCreditRefined;
								if (incomeType == RTCIncomeType.Refined)
								{
									rtcItemTotalValue = rtcHeader.TransitionalCreditRefined;
									rtcItemTotalValuePrevious = previousRTCHeader.TransitionalCreditRefined;
									specialFlag = "TransitionalCreditRefined";
								}
								else if (incomeType == RTCIncomeType.Unrefined)
								{
									rtcItemTotalValue = rtcHeader.TransitionalCreditUnrefined;
									rtcItemTotalValuePrevious = previousRTCHeader.TransitionalCreditUnrefined;
									specialFlag = "TransitionalCreditUnrefined";
									traCellType = CellType.RenveFenUnformattedCalculatedValueTransitionalCreditUnrefined;
								}

								StyleName transCreditStyleName =
									editable
										? StyleName.RenveFenIncomeEditableData
										: StyleName.RenveFenIncomeStatementData;
								// The transitional credit is compared header to header. A previous
								// header with a zero creator ID counts as absent, so a nonzero
								// value is then treated as entered.
								if (editable)
								{
									if (isFirstTaxPeriodInTaxYear)
									{
										if (rtcItemTotalValue != 0)
											transCreditStyleName = StyleName.RenveFenIncomeEntryData;
									}
									else if (previousRTCHeader.CreatedByUserID == 0)
									{
										if (rtcItemTotalValue != 0)
											transCreditStyleName = StyleName.RenveFenIncomeEntryData;
									}
									else if (rtcItemTotalValue != rtcItemTotalValuePrevious)
									{
										transCreditStyleName = StyleName.RenveFenIncomeEntryData;
									}
								}

								// Transitional credit mappings are keyed by "RTCH", the cell
								// type's name and the header ID. Refined and unrefined credits
								// therefore map independently.
								WorksheetMapping mapping =
									EnumerableFilter.FilterDetail(
										worksheetMappings, "RTCH", traCellType.ToString(),
										rtcHeader.RTCHeaderID);
								var mappingDisplayTuple = GlobalLogic.GetMappingDisplayInfo(editable, transCreditStyleName, null, mapping, lastUsedMappingRows, percentageFormat);

								if (mappingDisplayTuple.Item1)
								{
									itemCells.AddCell(
										columns.ColumnIndex($"Total{incomeType}"),
										rtcItemTotalValue,
										mappingDisplayTuple.Item3,
										tagType: traCellType,
										tagValue: rtcHeader.RTCHeaderID,
										readOnly: mappingDisplayTuple.Item2,
										toolTip: mappingDisplayTuple.Item5,
										indicatorText: mappingDisplayTuple.Item4,
										systemMetaInfo: "CrossTotal>" + specialFlag);
								}
								else
								{
									itemCells.AddCell(
										columns.ColumnIndex($"Total{incomeType}"),
										rtcItemTotalValue,
										transCreditStyleName,
										tagType: traCellType,
										tagValue: rtcHeader.RTCHeaderID,
										readOnly: !editable,
										systemMetaInfo: "CrossTotal>" + specialFlag);
								}
							}

							// Annotations
							XmlList itemAnnotations2 = new XmlList("d");
							itemAnnotations2.Add(new Validate() { Skip = true });

							itemAnnotations = itemAnnotations2;

							// The transitional credit row carries the RTC_J item ID but no group
							// ID or code.
							rows.AddRow(
								r++, null, true, null, true, null, null,
								rtcCalcItem.CalculationItemID,
								cells: itemCells, children: itemAnnotations);
						}
					}
				}
			}

			// Sort
			columns.Sort();
			// Rows and columns were numbered as they were added. Sorting puts them in index order
			// before they are returned.
			rows.Sort();

			// One heading column is set here, which keeps the item column repeated on each printed
			// page.
			PrintData printData = new PrintData();
			printData.HeadingColumns = 1;
			// When printing, the item column and the first two header rows repeat on each page.
			printData.HeadingRows = 2;
			#endregion

			#region Return

			// The global style list is sent with the grid, so the style names used in the cells
			// can be resolved.
			RenveFenStyleList styleData =
				await GlobalLogic.GetGlobalStyleList(db);

			// The supporting data is added in a fixed order under the "d" root. This puts
			// calculation type, lock and options first and the CBC data last.
			XmlList gridXml = new XmlList("d");
			gridXml.Add(calcTypeData);
			gridXml.Add(lockData);
			gridXml.Add(options);
			gridXml.Add(currentCalc);
			gridXml.Add(thisTaxPeriodData);
			gridXml.Add(thisTaxYearData);
			gridXml.Add(thisCompanyData);
			gridXml.Add(taxJournalData);
			gridXml.Add(groupList);
			gridXml.Add(ctl);
			gridXml.Add(ddt);
			gridXml.Add(disbs);
			gridXml.Add(glr);
			gridXml.Add(incomeCategoryList);
			gridXml.Add(workbookData);
			gridXml.Add(rtcData);
			gridXml.Add(namedCells);
			gridXml.Add(worksheetMappingsData);
			gridXml.Add(lastReviewRequestData);
			gridXml.Add(reviewerComment);
			gridXml.Add(cbcData);

			Grid grid = new Grid()
			{
				PrintData = printData,
				Styles = styleData,
				Columns = columns,
				Rows = rows
			};

			// The result pairs the supporting XML list with the grid of columns, rows, styles and
			// print settings.
			GridResult gridResult = new GridResult(gridXml, grid);

			#endregion

			return gridResult;
		}
	}
}
