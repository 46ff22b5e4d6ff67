/*
 * Builds the data payload and grid shell for the trial balance screen of an accrual, provisional
 * or tax-return calculation. It first works out which tax period and calculation header to read.
 * It then loads the related headers, currencies, feature checks, lock state, hidden-sheet mapping
 * rows and merged trial balance versions, and copies each into a data object held in one "d"
 * XmlList. It returns a GridResult that pairs that list with a Grid holding the global styles and
 * newly created column, row and print objects.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using static RenveFen.Logic.InitHelper;
using Company = RenveFen.Framework.Model.Entities.Company;
using Currency = RenveFen.Data.Currency;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using User = RenveFen.Framework.Model.Entities.User;
using Lock = RenveFen.Data.Lock;
using Workbook = RenveFen.Data.Workbook;
#pragma warning disable 1591

namespace RenveFen.Logic
{
    //These methods are for working with the worksheet element as a whole
    public static partial class WorkbookLogic
    {

        #region XML Creation Methods

        /// <summary>
        /// provID is the tax period key for most lookups below. The only early exit is a null
        /// return when a tax return has no approved accrual calculation near its end date.
        /// </summary>
        public static async Task<GridResult> CreateTrialBalanceXML(IRenveFenDbContext db, string calculationType, int calculationID, int version, int compareVersion, LockInfo lockInfo)
        {
            // Used only as the name of the groups XmlList.
            const string BaseName = "gl";
            // A default ProvHeader lets non-provisional types still run the prov-area lookups and
            // copies further down.
            var provHeader = new ProvHeader();
            var provID = 0;
            if (calculationType == CALCULATION_TYPE_ACCRUAL)
            {
                // For accruals, calculationID is used directly as the tax period ID, since provID
                // feeds SelectTaxPeriod and SelectCalcHeaderByTaxPeriod.
                provID = calculationID;
            }
            //Select ProvHeader if the calculation is provisional

            if (calculationType == CALCULATION_TYPE_PROVISIONAL)
            {
                // This is the only branch that loads a real ProvHeader; every later prov-area
                // value derives from it.
                provHeader = await db.SelectProvHeader(calculationID);

                //For prov header, get data from the prov ID's group tax period and get calc from there.
                //Else use prov ID
                var prevCalc = FetchHelper.SelectCalcHeaderEarliestPreviousApprovedByProvHeader(db, calculationID);
                // The provisional trial balance reads the tax period of the earliest previous
                // approved calculation, not one tied to the ProvHeader itself.
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, prevCalc.TaxPeriodId);
                provID = taxPeriod.TaxPeriodID;
            }

            // For a tax return, provID is still 0 at this point, and the calculation found here is
            // replaced inside the branch below.
            var taxPeriodCurrent = await DatabaseSelector.SelectTaxPeriod(db, provID);
            var calculation = await db.SelectCalcHeaderByTaxPeriod(provID);
            var taxReturnYear = new TRYear();
            if (calculationType == CALCULATION_TYPE_TAXRETURN)
            {
                // For tax returns, calculationID is a TRYear ID.
                taxReturnYear = db.SelectTRYear(calculationID);
                //Get calculation for comparison
                calculation = await CalculationLogic.GetClosestApprovedAccrualCalculation(db,
                    taxReturnYear.CompanyID, taxReturnYear.EndDate);

                // A tax return with no approved accrual calculation returns null instead of a
                // GridResult.
                if(calculation==null)
                    return null;//No calculation to display TB.
            }

            // From here on, calculation is the accrual calculation chosen above, so company and
            // groups follow its CompanyId.
            var company = await db.SelectCompany(calculation.CompanyId);
            var groups = await FetchHelper.SelectGroupsByCompany(db, calculation.CompanyId);


            //Rules are only created at CalculationID
            var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calculation.Id);
            // For tax returns, the categories from the tax return replace those read from the
            // calculation.
            if (calculationType == CALCULATION_TYPE_TAXRETURN)
            {
                incomeCategories = FetchHelper.SelectIncomeCategoriesByTaxReturn(db, taxReturnYear.TRYearID);
            }
            var taxYear = db.SelectTaxYear(taxPeriodCurrent.TaxYearID);
            // These headers are keyed by provID, while the GLR header below uses the resolved tax
            // period's own ID.
            var ctl = db.SelectCTLHeaderByTaxPeriod(provID);
            var ctlOB = db.SelectCTLOBHeaderByCompany(calculation.CompanyId);
            var journal = db.SelectTaxJournalHeaderByCalculation(calculation.Id);
            var ddt = db.SelectDDTHeaderByCompanyTaxPeriod(calculation.CompanyId, provID);
            var disbs = db.SelectDISBSHeaderByCompanyTaxPeriod(calculation.CompanyId, provID);
            var glr = db.SelectGLRHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodCurrent.TaxPeriodID);
            var calcStates = db.SelectAllCalculationStates();
            // FilterItem picks the state by ID from the full state list loaded once.
            var currentState = calcStates.FilterItem(calculation.CalculationStateId);
            var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, taxPeriodCurrent);
            var nextCalc = await db.SelectCalcHeaderByTaxPeriod(nextTaxPeriod.TaxPeriodID);
            // The next period's state feeds RolledBack below, which is true when that state is
            // named "Locked".
            var nextState = calcStates.FilterItem(nextCalc.CalculationStateId);

            // Local and functional currencies are both resolved as at the period end date.
            var lc = FetchHelper.SelectLC(db, calculation.CompanyId, taxPeriodCurrent.EndDate);
            var lcCurr = db.SelectCurrency(lc.CurrencyID);

            var fc = FetchHelper.SelectFC(db, calculation.CompanyId, taxPeriodCurrent.EndDate);
            var fcCurr = db.SelectCurrency(fc.CurrencyID);

            // The functional currency check is dated by the period start, while the CBC and
            // royalty checks below use the calculation's creation date.
            var newFCValid = await ManagerLogic.IsFCValid(db, taxPeriodCurrent.StartDate);
            await ManagerLogic.IsNewJnlMethodValid(db, calculation.DateCreated);

            //Bind spread sheet
            var wCache = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);

            // Used rows of the hidden mapping sheet become the "wcl" cell list below.
            var hiddenMappingWorksheet = wCache.RenderedWorkbook.GetHiddenMappingWorksheet();
            var wUsedRows = hiddenMappingWorksheet.GetUsedRows();
            var worksheetMappings = db.SelectWorksheetMappingsByCalculationTypeAndID(calculationType, calculationID);

            // Item1 is the rule state, whose TBVersions holds every version, and Item2 is the
            // trial balance being shown, whose Version is compared with the highest.
            var rulesState = await GetMergedTrialBalanceInfo(db, calculationType, calculationID, version,
                compareVersion);

            //provArea
            var provTaxPeriod = db.SelectProvTaxPeriod(provHeader.ProvTaxPeriodID);
            // For non-provisional types these lookups run with the default ProvHeader's IDs.
            var provTaxYear = db.SelectProvTaxYear(provTaxPeriod.ProvTaxYearID);
            var provState = db.SelectCalculationState(provHeader.CalculationStateID);
            // CBC needs both the manager date check and the company's UseCBC flag.
            var cbcChecked = await ManagerLogic.IsCBCValid(db, calculation.DateCreated) && company.UseCBC;

            var cbcGroup = db.SelectGroupForCBC();

            // cbcRulesExist is true when any income category has IsRefined set; royalty is enabled
            // only when royalty is available and such categories exist.
            var cbcRulesExist = incomeCategories.Any(cic => cic.IsRefined != null);
            var royaltyAvail = await ManagerLogic.IsRoyaltyValid(db, calculation.DateCreated) && company.UseRoyalty;
            var royaltyEnabled = royaltyAvail && cbcRulesExist;

            //Workbook lock section
            var lockedByMe = false;
            // editable starts false and becomes true only when the current user holds the lock,
            // after which a type-specific check decides it.
            var userRoles = await AccessLogic.GetRolesForUser(db, lockInfo.UserID);
            var editable = false;
            RenveFen.Framework.Model.Entities.Lock lockInfomation = null;
            User user = null;
            var cfsEditable = await CTCLogic.GetCalculationEditableState(db, calculation.Id, userRoles);
            // The lock lookup receives the inverse of CalculationDataLocked.
            var locked = await AccessLogic.GetLockInformation(db, !cfsEditable.CalculationDataLocked, lockInfo);
            if (locked != null)
            {
                lockedByMe = locked.LockedByMe;
                lockInfomation = locked.LockInformation;
                user = locked.User;
                editable = lockedByMe;
            }

            // For any other calculation type, editable stays equal to lockedByMe.
            if (lockedByMe)
            {
                if (calculationType == CALCULATION_TYPE_ACCRUAL)
                {
                    editable = CTCLogic.IsCalculationEditable(db, calculation.Id, userRoles);
                }
                else if (calculationType == CALCULATION_TYPE_PROVISIONAL)
                {
                    editable = ProvHeaderLogic.IsProvisionalEditable(db, calculationID, userRoles);
                }
                else if (calculationType == CALCULATION_TYPE_TAXRETURN)
                {
                    editable = TRCTCLogic.IsTaxReturnEditable(db, calculationID, userRoles);
                }

            }

            //Edit check styling
            var calcType = new CalcType { Value = "Trial_Balance" };
            var numberFormat = await GlobalLogic.CreateNumberFormat(db);
            var percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            var exchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);
            calcType.NumberFormat = numberFormat;
            calcType.PercentageFormat = percentageFormat;
            calcType.ExchangeRateFormat = exchangeRateFormat;
            var currCalc = calcType;
            // The lock object reads FirstName and LastName from the user returned by the lock
            // lookup.
            var lockObj = new Lock
            {
                UserName = user.FirstName + " " + user.LastName
            };
            var lockInfoString = string.Empty;
            // Lock details are fetched only when another user holds the lock.
            if (!lockedByMe)
            {
                lockInfoString = await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInfomation);
            }
            lockObj.LockInfo = lockInfoString;
            lockObj.LockExpiry = LockLogic.GetLockExpiry(lockInfomation);
            var xLock = InitHelper.CopyFrom(lockObj, lockInfomation);
            string verString=string.Empty;
            // If TBVersions parses to 1,2,3 and the shown Version is 2, verString becomes "(2 of
            // 3)"; when the latest version is shown it stays empty.
            var maxvers = rulesState.Item1.TBVersions.ParseIntSequenceString().Max();
            if(rulesState.Item2.Version!=maxvers)
                verString=$"({rulesState.Item2.Version} of {maxvers})";
            var extraData = string.Empty;

            // The title depends on type: accruals give "TB(2 of 3) - [company - period]", and tax
            // returns use the "TR - TB" prefix with the TRYear description.
            if (calculationType == CALCULATION_TYPE_ACCRUAL)
            {
                extraData =
                    $"TB{verString} - [{company.CompanyName} - {taxPeriodCurrent.Description}]";
            }

            else if (calculationType == CALCULATION_TYPE_PROVISIONAL)
            {
                // A provisional Sequence of 1 adds nothing, and Sequence 2 adds " (v2)", giving
                // "Prov - TB (v2)" before verString.
                extraData =
                    $"Prov - TB{(provHeader.Sequence == 1 ? string.Empty : string.Format(" (v{0})", provHeader.Sequence))}{verString} - [{company.CompanyName} - {provTaxPeriod.Description}]";
            }
            else if (calculationType == CALCULATION_TYPE_TAXRETURN)
            {
                extraData =
                    $"TR - TB{verString} - [{company.CompanyName} - {taxReturnYear.Description}]";
            }

            // GLRAvailable and GroupCBCAvailable test for a nonzero header or group ID, while
            // AllowFC and AllowReviewComments are always false here.
            var generalCalcOptions = new GeneralCalcOptions
            {
                Editable = editable,
                Title = extraData,
                State = currentState.StateName,
                RolledBack = nextState.StateName == "Locked",
                NewFCValid = newFCValid,
                AllowFC = false,
                AllowReviewComments = false,
                GLRAvailable = glr.GLRHeaderID != 0,
                CBCAvailable = cbcChecked,
                AllowRoyalty = royaltyAvail,
                RoyaltyAvailable = royaltyEnabled,
                GroupsAvailable = groups.Count > 0,
                GroupCBCAvailable = cbcGroup.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage
            };

            var currentCalculation = new CurrentCalculation
            {
                StateName = currentState.StateName,
                Editable = editable,
                NewFCValid = newFCValid,
                CBCAvailable = cbcChecked
            };

            // Each CopyFrom call fills the given data object from its entity, and the result is
            // what gets added to the payload.
            var xCurrentCalculation = InitHelper.CopyFrom(currentCalculation, calculation);
            var xTaxPeriod = InitHelper.CopyFrom(new Data.TaxPeriod(), taxPeriodCurrent);
            var xTaxYear = InitHelper.CopyFrom(new Data.TaxYear(), taxYear);
            var xTRYear = InitHelper.CopyFrom(new Data.TRYear(), taxReturnYear);
            var xCompany = InitHelper.CopyFrom(new Data.Company(), company);
            var xJournal = InitHelper.CopyFrom(new Journal(), journal);

            // Each company group is copied into its own entry under the BaseName list.
            var xGroups = new XmlList(BaseName);
            foreach (var group in groups)
            {
                var xGroup = InitHelper.CopyFrom(new Data.Group(), group);
                xGroups.Add(xGroup);
            }

            // The CTL data combines the period's CTL header with the company's opening-balance CTL
            // header.
            var xCTL = InitHelper.CopyFrom(new CTL(), ctl, ctlOB);
            var xDDT = InitHelper.CopyFrom(new DDT(), ddt);
            var xDisbs = InitHelper.CopyFrom(new DISBS(), disbs);
            var xGLR = InitHelper.CopyFrom(new GLR(), glr);
            var xLc = InitHelper.CopyFrom(new LocalCurrency(), lcCurr);
            var xFc = InitHelper.CopyFrom(new FunctionalCurrency(), fcCurr);
            // Only the workbook's ID is sent, not its contents.
            var xwb = new Workbook { ID = wCache.WorkbookId };

            var wCells = new XmlList("wcl");
            foreach (var r in wUsedRows)
            {

                // Special rows that count as empty produce no cell.
                if (WorkbookUtils.IsSpecialRowEmpty(r))
                {
                    continue;
                }

                //Get Row
                var tID = r.TopRowIndex;
                // Column 0's formula, minus its first character, is the sheet location; for
                // example "=Sheet1!A1" becomes "Sheet1!A1". Column 1's value is the location name,
                // and the row's top index is the ID.
                var tSheet = Convert.ToString(r[0, 0].Formula).Remove(0, 1);
                var tName = Convert.ToString(r[0, 1].Value);

                var cell = new WorksheetCell
                {
                    ID = tID,
                    SheetLocation = tSheet,
                    LocationName = tName
                };

                wCells.Add(cell);
            }

            //Worksheet Mappings
            var wmList = new XmlList("wml");
            // Each stored worksheet mapping for this calculation type and ID is copied into the
            // "wml" list.
            foreach (var wm in worksheetMappings)
            {
                var wmData = InitHelper.CopyFrom(new Data.WorksheetMapping(), wm);
                wmList.Add(wmData);
            }

            // Both parts of the merged trial balance tuple go into the payload.
            var xRuleState = rulesState.Item1;
            var xTB = rulesState.Item2;

            //#ProvisionalArea
            var xProvHeader = InitHelper.CopyFrom(new Data.ProvHeader(), provHeader);
            // StateName and Editable are set after the copy, so they hold the provisional state
            // and the lock-based edit flag.
            xProvHeader.StateName = provState.StateName;
            xProvHeader.Editable = editable;
            var xProvTaxPeriod = InitHelper.CopyFrom(new Data.ProvTaxPeriod(), provTaxPeriod);
            var xProvTaxYear = InitHelper.CopyFrom(new Data.ProvTaxYear(), provTaxYear);
            // The column, row and print objects are created here and passed to the grid without
            // being filled in this method.
            var reshapedList = new ColumnList();
            var newRowData = new RowList();
            //Gather formatting data
            var printData = new PrintData();
            
            // Styles are the only grid content loaded from the database.
            var styles = await GlobalLogic.GetGlobalStyleList(db);

            // Every item goes into the "d" list in a fixed order, starting with the calc type,
            // lock and options, and ending with the prov area.
            var xd = new XmlList("d");
            xd.Add(currCalc);
            xd.Add(xLock);
            xd.Add(generalCalcOptions);
            xd.Add(xCurrentCalculation);
            xd.Add(xTaxPeriod);
            xd.Add(xTaxYear);
            xd.Add(xTRYear);
            xd.Add(xCompany);
            xd.Add(xJournal);
            xd.Add(xGroups);
            xd.Add(xCTL);
            xd.Add(xDDT);
            xd.Add(xDisbs);
            xd.Add(xGLR);
            xd.Add(xLc);
            xd.Add(xFc);
            xd.Add(xwb);
            xd.Add(wCells);
            xd.Add(wmList);
            xd.Add(xRuleState);
            xd.Add(xTB);
            //ProvArea
            xd.Add(xProvHeader);
            xd.Add(xProvTaxPeriod);
            xd.Add(xProvTaxYear);

            // The grid carries only layout and formatting, and all calculation data is in the "d"
            // list.
            var g = new Grid
            {
                PrintData = printData,
                Styles = styles,
                Columns = reshapedList,
                Rows = newRowData
            };

            // The result pairs the data list with the grid.
            return new GridResult(xd, g);
        }

        #endregion
    }
}
