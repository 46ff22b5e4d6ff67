/*
 * Builds the data a client needs to show one workbook for an accrual, provisional or tax-return
 * calculation, and returns it as a GridResult. It first settles a tax-period id (provCalcId) for
 * the calculation type, then loads headers, currencies, feature flags and lock state from the
 * database. It also fetches the rendered workbook from the cache and removes orphaned report rows
 * before reading the workbook's hidden mapping and grouping sheets. Each loaded entity is copied
 * into a data element, and all of them go into one XmlList named "d". That list is paired with an
 * otherwise empty Grid that carries only the global styles.
 */
using Entity = RenveFen.Framework.Model.Entities;
using Universal = RenveFen.Framework.Model.Entities;
using Grids = RenveFen.Logic;
using DB = RenveFen.Framework.Model;
using LockUtils = RenveFen.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Framework.Cache;
using Z.EntityFramework.Plus;
using System.Linq;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using System;
using System.ServiceModel;

namespace RenveFen.Logic {
	public static partial class WorkbookLogic {
		/// <summary>
		/// Returns null when a tax-return workbook has no approved accrual calculation to draw on;
		/// otherwise returns the "d" data list with a Grid that has empty columns, rows and print
		/// data.
		/// </summary>
		public static async Task<Grids.GridResult> CreateWorkbookXML(
			DB.IRenveFenDbContext db,
			string calculationType,
			int calculationId,
			LockUtils.LockInfo lockInfo
		) {
			// Tax-period id used for most lookups below. For accruals it equals calculationId, for
			// provisionals it is set from an earlier approved calculation, and for tax returns it
			// keeps the value 0.
			var provCalcId = 0;

			if (calculationType == CALCULATION_TYPE_ACCRUAL) {
				provCalcId = calculationId;
			}

			// If viewing a provisional workbook
			var myProvHeader = new Entity.ProvHeader();
			// Starts empty so non-provisional workbooks still add an empty "phvl" list under the
			// ProvHeader element.
			var provHeaderValues = new List<global::RenveFen.Framework.Model.Entities.ProvHeaderValue>();

			// Example: for provisional header 12, provCalcId becomes the TaxPeriodID of the
			// earliest previous approved CalcHeader found for header 12, not 12 itself.
			if (calculationType == CALCULATION_TYPE_PROVISIONAL) {
				// Get the ProvHeader for provisional
				myProvHeader = await DatabaseSelector.SelectProvHeader(db, calculationId);

				// Get the earliest approved CalcHeader for the same company as the RTAP is for.
				var myPreviousCalcHeader = FetchHelper.SelectCalcHeaderEarliestPreviousApprovedByProvHeader(db, calculationId);

				// Get the relevant TaxPeriod
				var tp1 = await DatabaseSelector.SelectTaxPeriod(db, myPreviousCalcHeader.TaxPeriodId);
				// Set the ProvCalcID as the calculation that is being selected.
				provCalcId = tp1.TaxPeriodID;

				// Don't save to database, just used for applying in stylesheets.
				provHeaderValues = DatabaseSelector.SelectProvHeaderValuesForProvHeader(db, calculationId);
			}
			var tp2 = await DatabaseSelector.SelectTaxPeriod(db, provCalcId);

			// Get the selected tax period
			Entity.TaxPeriod myTaxPeriod = tp2;

			// Get the CalcHeader for the tax period chosen.
			var myCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, provCalcId);

			// Get the TaxReturn for the tax period chosen.
			var myTRYear = new Entity.TRYear();

			// Tax returns replace both the CalcHeader and the TaxPeriod chosen above with ones
			// derived from the TRYear.
			if (calculationType == CALCULATION_TYPE_TAXRETURN) {
				myTRYear = DatabaseSelector.SelectTRYear(db, calculationId);

				// Use the accruals for this TaxReturn
				myCalcHeader = await CalculationLogic.GetClosestApprovedAccrualCalculation(
					db,
					myTRYear.CompanyID,
					myTRYear.EndDate
				);

				// Without an approved accrual calculation near the TRYear end date, no company or
				// currency can be resolved, so the method stops here.
				if (myCalcHeader is null)
					return null;

				// Set TaxPeriod for this TaxReturn
				myTaxPeriod = new Entity.TaxPeriod()
				{
					Description = myTRYear.Description,
					StartDate = myTRYear.StartDate,
					EndDate = myTRYear.EndDate,
				};
			}

			// Get just the company for this CalcHeader.
			var myThisCompany = await DatabaseSelector.SelectCompany(db, myCalcHeader.CompanyId);

			// Get the groups for this company.
			var myThisCompanyGroups = await FetchHelper.SelectGroupsByCompany(db, myCalcHeader.CompanyId);

			// Build the xml workbook_income_categories
			var myResultIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, myCalcHeader.Id);
			// The income categories by CalcHeader are kept only for accruals; the other two types
			// reload them by ProvHeader or TRYear.
			if (calculationType == CALCULATION_TYPE_PROVISIONAL) {
				myResultIncomeCategories = FetchHelper.SelectIncomeCategoriesByProvHeader(db, myProvHeader.ProvHeaderID);
			}
			if (calculationType == CALCULATION_TYPE_TAXRETURN) {
				myResultIncomeCategories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, myTRYear.TRYearID);
			}

			// Get the TaxYear
			var myTaxYear = DatabaseSelector.SelectTaxYear(db, myTaxPeriod.TaxYearID);

			// Get the CTLHeader
			var myCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, provCalcId);

			// Get the CTLOBHeader
			var myCTLOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, myCalcHeader.CompanyId);

			// Get the TaxJournalHeader
			var myTaxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, myCalcHeader.Id);

			// Get the DDTHeader
			var myDDTHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, myCalcHeader.CompanyId, provCalcId);

			// Get the DISBSHeader:
			var myDISBSHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, myCalcHeader.CompanyId, provCalcId);

			// Get the GLRHeader:
			var myGLRHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, myThisCompany.CompanyID, myTaxPeriod.TaxPeriodID);

			// Select the CalculationState
			var myCalculationStatesList = DatabaseSelector.SelectAllCalculationStates(db);
			// The full state list is kept so the next period's state can be picked from it at 135
			// without another query.
			var myCalculationState = myCalculationStatesList.FilterItem(myCalcHeader.CalculationStateId);

			// Get the tax period that happens after the one currently selected.
			Entity.TaxPeriod myTaxPeriodNext = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, myTaxPeriod);

			// Get the relevant CalcHeader
			var myCalcHeaderNext = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, myTaxPeriodNext.TaxPeriodID);

			// Read at 293 to set RolledBack, which is true only when this next period's state name
			// is "Locked".
			var myCalculationStateNext = myCalculationStatesList.FilterItem(myCalcHeaderNext.CalculationStateId);

			// Get the LocalCurrency and FunctionalCurrency
			Entity.CompanyCurrency lc = FetchHelper.SelectLC(db, myCalcHeader.CompanyId, myTaxPeriod.EndDate);
			// Local and functional currency are the company's currencies in force at the period
			// end date, and are compared at 287.
			var myLocalCurrency = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);

			Entity.CompanyCurrency fc = FetchHelper.SelectFC(db, myCalcHeader.CompanyId, myTaxPeriod.EndDate);
			var myFunctionalCurrency = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);

			// Does a FC exist for this TaxPeriod.
			var newFCValid = await ManagerLogic.IsFCValid(db, myTaxPeriod.StartDate) == true;

			await ManagerLogic.IsNewJnlMethodValid(db, myCalcHeader.DateCreated);

			// Get workbook
			var workbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
				db,
				calculationType,
				calculationId,
				lockInfo.UserID
			);

			// Remove orphaned report rows
			await CleanupOrphanedReportRowsAsync(db, calculationType, calculationId, workbookContainer, lockInfo.UserID);

			// Get hidden mapping sheet
			var myAliasSheet = WorkbookUtils.GetHiddenMappingWorksheet(workbookContainer.RenderedWorkbook);

			// Rows of the hidden mapping and grouping sheets are sent to the client as the "wcl"
			// and "wgl" lists, the stored mappings as the "wml" list.
			var myAliasRows = WorkbookUtils.GetUsedRows(myAliasSheet);

			var myWorksheetMappingList = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(
				db,
				calculationType,
				calculationId
			);

			// Grouping rows feed the "wgl" list, and mapping sheet rows feed "wcl"; both skip rows
			// that WorkbookUtils reports as empty.
			var myGroupingSheet = WorkbookUtils.GetHiddenGroupingWorksheet(workbookContainer.RenderedWorkbook);

			var myGroupingRows = WorkbookUtils.GetUsedRows(myGroupingSheet);

			// Get the ProvTaxPeriod
			var myProvTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, myProvHeader.ProvTaxPeriodID);

			// For non-provisional types myProvHeader is the default entity created at 38, so these
			// lookups run with its default ids.
			var myProvTaxYear = DatabaseSelector.SelectProvTaxYear(db, myProvTaxPeriod.ProvTaxYearID);

			var myProvCalcState = DatabaseSelector.SelectCalculationState(db, myProvHeader.CalculationStateID);

			// Get the group and whether we must show as a CBC
			var cbcValid = await ManagerLogic.IsCBCValid(db, myCalcHeader.DateCreated) && myThisCompany.UseCBC;
			var incomeGroupCBC = DatabaseSelector.SelectGroupForCBC(db);
			// True when at least one income category has IsRefined set, whatever its value; this
			// also gates royaltyAvailable.
			var incomeGroupCBCExists = myResultIncomeCategories.Any(cic => cic.IsRefined.HasValue);

			// Royalty must be valid for the calculation's creation date and enabled on the
			// company.
			var royaltyValidAndUse = await ManagerLogic.IsRoyaltyValid(db, myCalcHeader.DateCreated) && myThisCompany.UseRoyalty;

			var royaltyAvailable = royaltyValidAndUse && incomeGroupCBCExists;

			// Same lookup as myCalcHeader at 62; for tax returns it still reflects provCalcId,
			// because myCalcHeader was replaced at 71.
			var tempCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, provCalcId);

			var userRoles = await AccessLogic.GetRolesForUser(db, lockInfo.UserID);

			// Data
			var calculationEditable = false;

			var lockedByMe = false;

			Entity.Lock lockInformation = null;
			// Filled only by the switch below; any calculation type not listed leaves the workbook
			// uneditable with no lock user.
			var user = default(Universal.User);

			// Set default for editable
			switch (calculationType) {
				case CALCULATION_TYPE_ACCRUAL:

					calculationEditable = CTCLogic.IsCalculationEditable(db, myCalcHeader.Id, userRoles);

					// The accrual's editable flag comes from the data-lock state of
					// tempCalcHeader.
					var cacState = await CTCLogic.GetCalculationEditableState(db, tempCalcHeader.Id, userRoles);

					calculationEditable = !cacState.CalculationDataLocked;

					// Lock details are requested with the flag saying whether the data is
					// unlocked; a null result leaves user and lockInformation null and lockedByMe
					// false.
					var calcLockInfo = await AccessLogic.GetLockInformation(db, !cacState.CalculationDataLocked, lockInfo);

					user = calcLockInfo?.User;
					lockedByMe = calcLockInfo?.LockedByMe ?? false;
					lockInformation = calcLockInfo?.LockInformation;

					break;

				case CALCULATION_TYPE_PROVISIONAL:

					// Provisional and tax-return types pass their own editable flag straight to
					// the lock lookup.
					calculationEditable = ProvHeaderLogic.IsProvisionalEditable(db, calculationId, userRoles);

					var provLockInfo = await AccessLogic.GetLockInformation(db, calculationEditable, lockInfo);

					user = provLockInfo?.User;
					lockedByMe = provLockInfo?.LockedByMe ?? false;
					lockInformation = provLockInfo?.LockInformation;

					break;

				case CALCULATION_TYPE_TAXRETURN:

					calculationEditable = TRCTCLogic.IsTaxReturnEditable(db, calculationId, userRoles);

					var taxRetLockInfo = await AccessLogic.GetLockInformation(db, calculationEditable, lockInfo);

					user = taxRetLockInfo?.User;
					lockedByMe = taxRetLockInfo?.LockedByMe ?? false;
					lockInformation = taxRetLockInfo?.LockInformation;

					break;
			}

			// Wrapping

			var myCalcType = new RenveFen.Data.CalcType() {
				Value = calculationType == CALCULATION_TYPE_ACCRUAL
					? "Workbook"
					: calculationType == CALCULATION_TYPE_PROVISIONAL
						? "Prov_Workbook" : "TR_Workbook",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
			};

			// UserName is "First Last" of the lock user, or empty when the switch found none.
			var myLockUser = new RenveFen.Data.Lock() {
				UserName = user == null ? string.Empty : user.FirstName + " " + user.LastName
			};

			// A lock held by the current user needs no lock message, so the lookup is skipped and
			// an empty string is sent.
			var myLockInfo = lockedByMe
				? string.Empty
				: await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation);

			myLockUser.LockInfo = myLockInfo;
			myLockUser.LockExpiry = LockLogic.GetLockExpiry(lockInformation);

			// The lock element sent as part of the data is this Lock with lockInformation copied
			// onto it.
			var myExistingLock = myLockUser.CopyFrom(lockInformation);

			// Workbook options
			var myWorkbookTitle = string.Empty;

			if (calculationType == CALCULATION_TYPE_ACCRUAL) {
				myWorkbookTitle = "Workbook - [" + myThisCompany.CompanyName + " - " + myTaxPeriod.Description + "]";
			} else if (calculationType == CALCULATION_TYPE_PROVISIONAL) {
				// Example: Sequence 1 gives "Prov - Workbook - [Company - Period]", and Sequence 3
				// gives "Prov - Workbook (v3) - [Company - Period]".
				myWorkbookTitle =
					"Prov - Workbook"
						+ (myProvHeader.Sequence == 1 ? string.Empty : string.Format(" (v{0})", myProvHeader.Sequence))
						+ " - [" + myThisCompany.CompanyName + " - " + myProvTaxPeriod.Description + "]";
			} else if (calculationType == CALCULATION_TYPE_TAXRETURN) {
				myWorkbookTitle = "TR - Workbook - [" + myThisCompany.CompanyName + " - " + myTRYear.Description + "]";
			}

			// Example: local CurrencyID 1 and functional CurrencyID 2 with newFCValid true give
			// AllowFC true; equal ids give false.
			var ableFC = myLocalCurrency.CurrencyID != myFunctionalCurrency.CurrencyID && newFCValid == true;

			// Provisional workbooks never allow functional currency, whatever the currencies are.
			if (calculationType == CALCULATION_TYPE_PROVISIONAL) {
				ableFC = false;
			}

			// A GLRHeaderID or GroupID of 0 is taken to mean the header or group is absent, so the
			// matching option is off.
			var myWorkbookCalcOptions = new RenveFen.Data.CalcOptions.GeneralCalcOptions() {
				Editable = calculationEditable,
				Title = myWorkbookTitle,
				State = myCalculationState.StateName,
				RolledBack = myCalculationStateNext.StateName == "Locked",
				NewFCValid = newFCValid,
				AllowFC = ableFC,
				AllowReviewComments = false,
				GLRAvailable = myGLRHeader.GLRHeaderID != 0,
				CBCAvailable = cbcValid,
				AllowRoyalty = royaltyValidAndUse,
				RoyaltyAvailable = royaltyAvailable,
				GroupsAvailable = myThisCompanyGroups.Count > 0,
				GroupCBCAvailable = incomeGroupCBC.GroupID != 0,
				IncludeReviewStage = myThisCompany.IncludeReviewStage
			};

			// for calcID, would be the TaxPeriodID for provisionals.
			var myXmlCurrentCalcList = new RenveFen.Data.CurrentCalculation() {
				StateName = myCalculationState.StateName,
				Editable = calculationEditable,
				NewFCValid = newFCValid,
				CBCAvailable = cbcValid
			};

			// The fields set above are kept, and the CalcHeader's fields are copied onto the same
			// element.
			var myCurrentCalculation = myXmlCurrentCalcList.CopyFrom(myCalcHeader);

			var myTaxPeriodXml = new RenveFen.Data.TaxPeriod().CopyFrom(myTaxPeriod);

			var myTaxYearXml = new RenveFen.Data.TaxYear().CopyFrom(myTaxYear);

			var myTRYearXml = new RenveFen.Data.TRYear().CopyFrom(myTRYear);

			var myThisCompanyList = new RenveFen.Data.Company().CopyFrom(myThisCompany);

			var myTaxJournalHeaderXml = new RenveFen.Data.Journal().CopyFrom(myTaxJournalHeader);

			// One CompanyIncomeCategory entry per income category selected at 96–102, in the same
			// order.
			var myIncomeCategoryList = F.Let(() => new XmlList("cicl"), x => myResultIncomeCategories.ForEach(cic => x.Add(new RenveFen.Data.CompanyIncomeCategory().CopyFrom(cic))));

			var myJnlMethod = new RenveFen.Data.CTL().CopyFrom(myCTLHeader, myCTLOBHeader);

			var myDDTHeaderXml = new RenveFen.Data.DDT().CopyFrom(myDDTHeader);

			var myDISBSHeaderXml = new RenveFen.Data.DISBS().CopyFrom(myDISBSHeader);

			var myGLRHeaderXml = new RenveFen.Data.GLR().CopyFrom(myGLRHeader);

			var myLocalCurrencyXml = new RenveFen.Data.LocalCurrency().CopyFrom(myLocalCurrency);

			var myFunctionalCurrencyXml = new RenveFen.Data.FunctionalCurrency().CopyFrom(myFunctionalCurrency);

			var myWorkbookXml = await new RenveFen.Data.Workbook().CopyFrom(workbookContainer);

			// Only grouping rows that WorkbookUtils does not report as empty become
			// WorksheetGrouping entries.
			var myWorkbookCBCGroupingList
				= F.Let(() => new XmlList("wgl"), x => myGroupingRows.Where(r => !WorkbookUtils.IsSpecialRowEmpty(r)).ToList().ForEach(wscbc => x.Add(new RenveFen.Data.WorksheetGrouping().CopyFrom(wscbc))));

			var myAliasRowsList
				= F.Let(() => new XmlList("wcl"), x => myAliasRows.Where(r => !WorkbookUtils.IsSpecialRowEmpty(r)).ToList().ForEach(al => x.Add(new RenveFen.Data.WorksheetCell().CopyFrom(al))));

			var myGroupsList
				= F.Let(() => new XmlList("gl"), x => myThisCompanyGroups.ForEach(cg => x.Add(new RenveFen.Data.Group().CopyFrom(cg))));

			// Mappings come from the database by calculation type and id, not from the workbook
			// sheets.
			var myWorksheetMappingsList
				= F.Let(() => new XmlList("wml"), x => myWorksheetMappingList.ForEach(wm => x.Add(new RenveFen.Data.WorksheetMapping().CopyFrom(wm))));

			// StateName comes from the ProvHeader's own calculation state, but Editable is the
			// flag computed for the current calculation type.
			var myProvHeaderXml = new RenveFen.Data.ProvHeader() {
				StateName = myProvCalcState.StateName,
				Editable = calculationEditable,
			}.CopyFrom(myProvHeader);

			// Header values are nested under the ProvHeader element rather than added to "d"
			// directly.
			myProvHeaderXml.Children.Add(F.Let(() => new XmlList("phvl"), phvl => provHeaderValues.ForEach(phv => phvl.Add(new RenveFen.Data.ProvHeaderValue().CopyFrom(phv)))));
			var myProvTaxPeriodXml = new RenveFen.Data.ProvTaxPeriod().CopyFrom(myProvTaxPeriod);
			var myProvTaxYearXml = new RenveFen.Data.ProvTaxYear().CopyFrom(myProvTaxYear);

			// Columns, rows and print data stay empty; the workbook content travels in the "d"
			// data list.
			var myColumns = new ColumnList();
			var myRows = new RowList();
			var myPrintData = new PrintData();

			var globalStyles = await GlobalLogic.GetGlobalStyleList(db);

			// Children are added in the order written, from the calc type through the provisional
			// tax year.
			var gridData = new XmlList("d") {
				myCalcType,
				myExistingLock,
				myWorkbookCalcOptions,
				myCurrentCalculation,
				myTaxPeriodXml,
				myTaxYearXml,
				myTRYearXml,
				myThisCompanyList,
				myTaxJournalHeaderXml,
				myIncomeCategoryList,
				myJnlMethod,
				myDDTHeaderXml,
				myDISBSHeaderXml,
				myGLRHeaderXml,
				myLocalCurrencyXml,
				myFunctionalCurrencyXml,
				myWorkbookXml,
				myWorkbookCBCGroupingList,
				myAliasRowsList,
				myWorksheetMappingsList,
				myGroupsList,
				myProvHeaderXml,
				myProvTaxPeriodXml,
				myProvTaxYearXml,
			};

			var myGrid = new Grid() {
				PrintData = myPrintData,
				Styles = globalStyles,
				Columns = myColumns,
				Rows = myRows
			};

			// The grid data and the grid travel together as one result for the caller.
			var result = new Grids.GridResult(gridData, myGrid);

			return result;
		}
	}
}
