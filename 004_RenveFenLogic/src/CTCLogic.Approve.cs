/*
 * Approves a calculation header. When the next tax period already has its own header, it also
 * rolls the approved period's data into that header: CTC, RTC and DTC tree values, CTL and RTL
 * values per tax year, DISBS values, open review comments, tax journals, CBC options, the
 * workbook, worksheet mappings, fixed rebates and merged reports. The sections run in one long
 * fixed order, and the early ones fill calcGroupMapping and calcItemMapping, which translate this
 * period's group and item IDs into the next period's. The review comment section reads those
 * dictionaries, so it must stay after every section that writes them. Many sections pair rows
 * across periods by group code together with DisplayText or Sequence, and a newTaxYear flag
 * switches many copies to empty values when the next period opens another tax year. Once the data
 * is saved, the submitters' tasks are answered and closed, CFC calculations are handled, and the
 * next period's ID is returned.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using DataEntities = RenveFen.Data;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        #region Approval

        /// <summary>
        /// Set a CTC calc as approved. The values, mappings, review comments,
        /// journals, workbook and reports of the approved calculation are
        /// rolled forward into the calculation of the next tax period.
        /// </summary>
        /// <returns>The ID of the next tax period.</returns>
        public static async Task<int> Approve(
            IRenveFenDbContext db,
            int calcHeaderID,
            Guid taskHeaderID,
            DataEntities.TaskMessage msg,
            List<DataEntities.TaskMessageAttachment> attachments,
            LockInfo lockInfo)
        {
            // Assigned as soon as the next tax period is found. The value returned at the end is
            // therefore that period's ID even when its calculation header has not been created and
            // the whole roll forward is skipped.
            var nextTaxPeriodID = 0;

            // ensure client is the lock owner
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // The lock check sits before this try. When it fails, the finally block below does not
            // run and no screen lock is removed. From here on, any exception still passes through
            // the finally block before it propagates to the caller.
            try
            {
                // Get the approved calc header
                var thisCTC = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                // Get the relevant calculation states
                var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);
                // Both approvedState and, later, rejectedState are picked from the same list by
                // their display name, so these literal names must match the stored calculation
                // states.
                var approvedState = EnumerableFilter.FilterByName(calculationStates, "Approved");
                // The next tax period is derived from this one by FetchHelper. Its TaxYearID and
                // CreatedByUserID later decide whether a new tax year is being opened, which
                // changes most copy rules below.
                var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, thisCTC.TaxPeriodId);
                var nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, thisTaxPeriod);

                // nextTaxPeriod is dereferenced with no null check, so FetchHelper must return a
                // period object here, created or not.
                nextTaxPeriodID = nextTaxPeriod.TaxPeriodID;

                // Read even when nothing exists yet for the next period. A CreatedByUserID of zero
                // on the returned header is treated as "no next calculation", and in that case the
                // whole roll forward block is skipped.
                var nextCTC = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);

                // Looked up once and reused in every CTC_I branch below. For a company division in
                // a new tax year, this flag picks between rolling the CTC_AssessableLossRecognised
                // total with its sign flipped (designated) and rolling nothing (not designated).
                var isDesignatedEntity =
                    CompanyLogic.IsADesignatedEntity(db, thisCTC.CompanyId);

                // Declared outside the roll forward block because it is read after the block to
                // decide whether the next CTC is recalculated. It stays false when the next
                // calculation does not exist.
                var nextContainsLimitationRow = false;

                // The header is marked approved, given the approved state and stamped with the
                // current time before any roll forward. It therefore carries the approved state
                // whether or not a next calculation exists.
                LogLogic.LogChange(db.TransactionID, thisCTC.Id, lockInfo.UserID, thisCTC, header =>
                {
                    header.Approved = true;
                    header.CalculationStateId = approvedState.CalculationStateID;
                    header.CalculationDate = DateTime.Now;
                });

                // check if a new CTC year calc has been created
                if (nextCTC.CreatedByUserID != 0)
                {
                    //  get decimal places to round down to
                    await GlobalLogic.GetDecimalPlaces(db);
                    await GlobalLogic.GetPercentageDecimalPlaces(db);

                    //  get the company of the approved calculation
                    var company = await DatabaseSelector.SelectCompany(db, thisCTC.CompanyId);
                    // The Normal Income category of this company under "CTC". Its
                    // CompanyIncomeCategoryID is the one bucket that takes a whole group value
                    // when income categories appear in, or disappear from, the next period.
                    var normalIncomeCategory = DatabaseSelector.SelectCompanyIncomeCategoryByCompanyCodeDescription(
                        db, thisCTC.CompanyId, "CTC", "Normal Income");

                    // This period's journal header and items. The items are compared later against
                    // the kept DTC calculation items, and they are copied into the next period
                    // only when both periods share a tax year.
                    var thisCompanyJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
                    var thisTaxJournalItems = DatabaseSelector.SelectTaxJournalItems(db,
                        thisCompanyJournalHeader.TaxJournalHeaderID);
                    // All journals of the company, used to resolve the CompanyJournalID of each
                    // journal item that gets copied to the next period.
                    var companyJournals = DatabaseSelector
                        .SelectCompanyJournalsByCompany(db, thisCTC.CompanyId);

                    #region Calculation Trees

                    // The next period's journal header. Its items are loaded through a Track call
                    // and are later passed to db.TaxJournalItem.Remove when their calculation item
                    // is not kept.
                    var nextJH = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, nextCTC.Id);
                    var nextTaxJournalItems = DatabaseSelector.TrackTaxJournalItems(db, nextJH.TaxJournalHeaderID);

                    // Opening balances of the next tax year. They are updated per DTC row only
                    // when a new tax year is being opened.
                    var nextDTCOpeningBalances = DatabaseSelector.TrackDTCOpeningBalancesByTaxYear(db,
                        nextTaxPeriod.TaxYearID);

                    // instantiate mapping dictionaries
                    Dictionary<int, int> calcGroupMapping = new Dictionary<int, int>();
                    // Both dictionaries translate this period's IDs to the next period's. The CTC,
                    // RTC, DTC, CTL, RTL, DISBS and DDT sections add entries, and the review
                    // comment section skips any comment whose IDs are missing. A later section
                    // writing the same key replaces the earlier value, because all trees share one
                    // dictionary each.
                    Dictionary<long, long> calcItemMapping = new Dictionary<long, long>();

                    // fetch all income categories for the current financial year
                    var currentIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, thisCTC.Id);
                    // fetch CIC Rates for current financial year
                    var thisTaxPeriodCICRates = DatabaseSelector.SelectCICRatesByTaxPeriod(db, thisCTC.TaxPeriodId);
                    // get CTC values per calc group per income category
                    var thisCTCItems = DatabaseSelector.SelectCTCItems(db, thisCTC.Id);
                    // get calc group structure
                    var thisCTCCalcGroups = FetchHelper
                        .SelectCalculationGroupsCTCByHeader(db, thisCTC.Id);
                    // get calc items
                    var thisCTCCalcItems = FetchHelper
                        .SelectCalculationItemsCTCByHeader(db, thisCTC.Id);

                    #endregion

                    #region RTC

                    // This period's RTC header, items and tree. The header must be found, because
                    // its RTCHeaderID is read straight away.
                    var thisRTC = DatabaseSelector
                        .SelectRTCHeaderByCalcHeader(db, thisCTC.Id);
                    var thisRTCItems = DatabaseSelector.SelectRTCItems(db, thisRTC.RTCHeaderID);
                    var thisRTCCalcGroups = FetchHelper
                        .SelectCalculationGroupsRTCByHeader(db, thisRTC.RTCHeaderID);
                    var thisRTCCalcItems = FetchHelper
                        .SelectCalculationItemsRTCByHeader(db, thisRTC.RTCHeaderID);

                    #endregion

                    #region DTC

                    // This period's DTC items. Each one is copied forward only if
                    // DTCLogic.CanEditItem allows it. The rest are kept out of the copy, and their
                    // journals are kept instead.
                    var thisDTCItems =
                        await DatabaseSelector.SelectDTCItems(db, thisCTC.Id);

                    // This period's DTFCA record. It is copied into the next period only when both
                    // periods share a tax year.
                    var thisDTFCA = DatabaseSelector
                        .SelectDTFCAByCalculation(db, thisCTC.Id);
                    var thisDTCCalcGroups = FetchHelper
                        .SelectCalculationGroupsDTCByHeader(db, thisCTC.Id);
                    var thisDTCCalcItems = FetchHelper
                        .SelectCalculationItemsDTCByHeader(db, thisCTC.Id);

                    #endregion

                    #region CTL

                    // Unlike RTC, the CTL header is found by tax period rather than by calculation
                    // header. Its items carry a TaxYearID and are copied per tax year in the CTL
                    // section.
                    var thisCTL = DatabaseSelector
                        .SelectCTLHeaderByTaxPeriod(db, thisTaxPeriod.TaxPeriodID);
                    var thisCTLItems = DatabaseSelector.SelectCTLItems(db, thisCTL.CTLHeaderID);
                    var thisCTLCalcGroups = FetchHelper
                        .SelectCalculationGroupsCTLByHeader(db, thisCTL.CTLHeaderID);
                    var thisCTLCalcItems = FetchHelper
                        .SelectCalculationItemsCTLByCTLHeader(db, thisCTL.CTLHeaderID);

                    #endregion

                    #region RTL

                    // RTL mirrors CTL: the header is found by tax period, and the items are copied
                    // per tax year.
                    var thisRTL = DatabaseSelector
                        .SelectRTLHeaderByTaxPeriod(db, thisTaxPeriod.TaxPeriodID);
                    var thisRTLItems = DatabaseSelector.SelectRTLItems(db, thisRTL.RTLHeaderID);
                    var thisRTLCalcGroups = FetchHelper
                        .SelectCalculationGroupsRTLByHeader(db, thisRTL.RTLHeaderID);
                    var thisRTLCalcItems = FetchHelper
                        .SelectCalculationItemsRTLByRTLHeader(db, thisRTL.RTLHeaderID);

                    // The DISBS view rows are loaded with each item's CalculationGroup and
                    // CalculationItem included. The DISBS section and the DISBS worksheet mappings
                    // read GroupCode, DisplayText and Sequence through those navigation
                    // properties.
                    var thisDISBS = DatabaseSelector
                        .SelectDISBSHeaderByCompanyTaxPeriod(
                               db, thisCTC.CompanyId, thisTaxPeriod.TaxPeriodID);
                    var thisDISBSView = db.DISBSView
                        .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                        .Where(x => x.DISBSHeaderID == thisDISBS.DISBSHeaderID).ToList();

                    // Loaded the same way as DISBS. Only group and item mappings are taken from
                    // the DDT rows; no DDT value is copied.
                    var thisDDT = DatabaseSelector
                        .SelectDDTHeaderByCompanyTaxPeriod(
                               db, thisCTC.CompanyId, thisTaxPeriod.TaxPeriodID);
                    var thisDDTView = db.DDTView
                        .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                        .Where(x => x.DDTHeaderID == thisDDT.DDTHeaderID).ToList();

                    #endregion

                    #region GLR

                    // GLR items are used only to build the item map for worksheet mappings tagged
                    // "GLR".
                    var thisGLR = DatabaseSelector
                        .SelectGLRHeaderByCompanyTaxPeriod(db, thisCTC.CompanyId, thisTaxPeriod.TaxPeriodID);
                    var thisGLRItems = DatabaseSelector.SelectGLRItems(db, thisGLR.GLRHeaderID);

                    #endregion

                    #region Calc Review Comments

                    // Closed comments are dropped here. Only open review comments can be rolled
                    // forward, so every copy is created with IsClosed false.
                    var thisCalcReviewComments =
                        DatabaseSelector.SelectCalcReviewComments(db, thisTaxPeriod.TaxPeriodID)
                        .Where(rc => !rc.IsClosed)
                        .ToList();
                    // All comment items of the tax period. They are filtered per comment when
                    // copied onto the new comments.
                    var thisCalcReviewCommentItems =
                        FetchHelper.SelectCalcReviewCommentItemsByTaxPeriod(db, thisTaxPeriod.TaxPeriodID);

                    // The CBC record is per tax period and the CBC note per tax year. The note is
                    // copied only when a new tax year is opened.
                    var thisCBC = DatabaseSelector.SelectCBCByTaxPeriod(
                        db, thisTaxPeriod.TaxPeriodID);
                    var thisCBCNote = DatabaseSelector.SelectCBCNoteByTaxYear(db, thisTaxPeriod.TaxYearID);

                    #endregion

                    #region Workbook & Worksheets & Trial Balances

                    // This period's rendered workbook for the "TP" calculation type, taken through
                    // the workbook cache. A null result skips the workbook copy further down.
                    var thisWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", thisTaxPeriod.TaxPeriodID, lockInfo.UserID);
                    // This period's merged reports. Appending the latest trial balance makes it
                    // part of the same list, so it is copied to the next period along with the
                    // reports at the end.
                    var thisEntireWorkbook = await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, "TP", thisTaxPeriod.TaxPeriodID);
                    thisEntireWorkbook.Add(await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", thisTaxPeriod.TaxPeriodID));
                    // This period's worksheet mappings. They are grouped by tag prefix and
                    // recreated against the next period's item IDs.
                    var thisWsMapping = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(
                        db, "TP", thisTaxPeriod.TaxPeriodID);

                    // This period's fixed rebates. They supply the type, override flag and note
                    // for the matching rebates of the next period.
                    var thisFixedRebates = DatabaseSelector
                        .SelectFixedRebatesByCalculation(db, thisCTC.Id);

                    #endregion

                    #region Shortcut References

                    // Group whose total feeds CTC_I of a designated company division in a new tax
                    // year. Its ID is also passed to ProcessAssessableLossRollForward.
                    var capAllowableLoss =
                        EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_AssessableLossRecognised");
                    // Comparing the count of these categories with currentIncomeCategories detects
                    // whether income categories were introduced (now zero, next some) or removed
                    // (now some, next zero) between the periods.
                    var nextIncomeCategories = FetchHelper
                        .SelectIncomeCategoriesByCalculation(db, nextCTC.Id);
                    // The next period's CIC rates, loaded through a Track call. Each existing rate
                    // receives this period's TaxRate for the same income category.
                    var nextCICRates =
                        DatabaseSelector.TrackCICRatesByTaxPeriod(db, nextCTC.TaxPeriodId);
                    // next year's Cost to Company items
                    var nextCTCItems = DatabaseSelector.TrackCTCItems(
                        db, nextCTC.Id);
                    // The next period's CTC tree. The CTC section walks its groups and pairs each
                    // with this period's group of the same GroupCode.
                    var nextCTCCalcGroups = FetchHelper
                        .SelectCalculationGroupsCTCByHeader(db, nextCTC.Id);
                    var nextCTCCalcItems = FetchHelper
                        .SelectCalculationItemsCTCByHeader(db, nextCTC.Id);

                    // The next RTC header, loaded through a Track call. The whole RTC section runs
                    // only when this header exists.
                    var nextRTC = DatabaseSelector
                        .TrackRTCHeaderByCalcHeader(db, nextCTC.Id);
                    var nextRTCItems = DatabaseSelector
                        .TrackRTCItems(db, nextRTC.RTCHeaderID);
                    var nextRTCCalcGroups = FetchHelper
                        .SelectCalculationGroupsRTCByHeader(db, nextRTC.RTCHeaderID);
                    var nextRTCCalcItems = FetchHelper
                        .SelectCalculationItemsRTCByHeader(db, nextRTC.RTCHeaderID);

                    // next year's Decreasing Taxable Cost items
                    var nextDTCItems = DatabaseSelector
                        .TrackDTCItems(db, nextCTC.Id);

                    // The next period's DTFCA, overwritten from this period only within the same
                    // tax year.
                    var nextDTFCA =
                        DatabaseSelector.TrackDTFCAByCalculation(db, nextCTC.Id);
                    var nextDTCCalcGroups = FetchHelper
                        .SelectCalculationGroupsDTCByHeader(db, nextCTC.Id);
                    var nextDTCCalcItems = FetchHelper
                        .SelectCalculationItemsDTCByHeader(db, nextCTC.Id);

                    // next year's Tax Losses header & items
                    var nextCTL = DatabaseSelector
                        .SelectCTLHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
                    // The next period's CTL items, loaded through a Track call. In a new tax year
                    // the items of the next tax year are zeroed, and the per tax year copy then
                    // overwrites values.
                    var nextCTLItems = DatabaseSelector
                        .TrackCTLItems(db, nextCTL.CTLHeaderID);
                    var nextCTLCalcGroups = FetchHelper
                        .SelectCalculationGroupsCTLByHeader(db, nextCTL.CTLHeaderID);
                    var nextCTLCalcItems = FetchHelper
                        .SelectCalculationItemsCTLByCTLHeader(db, nextCTL.CTLHeaderID);

                    // next year's Recoupment of Tax Loss header & items
                    var nextRTL = DatabaseSelector
                        .SelectRTLHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
                    // The next period's RTL items. They are handled exactly as the CTL items are.
                    var nextRTLItems = DatabaseSelector
                        .TrackRTLItems(db, nextRTL.RTLHeaderID);
                    var nextRTLCalcGroups = FetchHelper
                        .SelectCalculationGroupsRTLByHeader(db, nextRTL.RTLHeaderID);
                    var nextRTLCalcItems = FetchHelper
                        .SelectCalculationItemsRTLByRTLHeader(db, nextRTL.RTLHeaderID);

                    // The next period's DISBS header. Its view rows are looked up by Name with
                    // Single, so every row name of this period must appear exactly once there.
                    var nextDISBS = DatabaseSelector
                        .SelectDISBSHeaderByCompanyTaxPeriod(
                               db, nextCTC.CompanyId, nextTaxPeriod.TaxPeriodID);
                    var nextDISBSView = db.DISBSView
                        .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                        .Where(x => x.DISBSHeaderID == nextDISBS.DISBSHeaderID).ToList();

                    var nextDDT = DatabaseSelector
                        .SelectDDTHeaderByCompanyTaxPeriod(
                               db, nextCTC.CompanyId, nextTaxPeriod.TaxPeriodID);
                    // The next period's DDT view rows, with the same includes as this period's.
                    // They are also looked up by Name with Single.
                    var nextDDTView = db.DDTView
                        .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                        .Where(x => x.DDTHeaderID == nextDDT.DDTHeaderID).ToList();

                    // The next period's GLR items, paired with this period's items when GLR
                    // worksheet mappings are recreated.
                    var nextGLR = DatabaseSelector
                        .SelectGLRHeaderByCompanyTaxPeriod(db, nextCTC.CompanyId, nextTaxPeriod.TaxPeriodID);
                    var nextGLRItems = DatabaseSelector.TrackGLRItems(db, nextGLR.GLRHeaderID);

                    // next year's calc review comments
                    var nextCalcReviewComments =
                        DatabaseSelector.SelectCalcReviewComments(db, nextTaxPeriod.TaxPeriodID);
                    // The next period's CBC record, updated through InitHelper.ProxyWithCopyBack
                    // when this period's CBC exists.
                    var nextCBC = DatabaseSelector.SelectCBCByTaxPeriod(
                        db, nextTaxPeriod.TaxPeriodID);
                    var nextCBCNote = DatabaseSelector.SelectCBCNoteByTaxYear(db, nextTaxPeriod.TaxYearID);
                    // The next period's rendered workbook. It is deleted later, before this
                    // period's workbook is cloned into the next period.
                    var nextWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", nextTaxPeriod.TaxPeriodID, lockInfo.UserID);
                    // Every merged report and trial balance of the next period. All of them are
                    // removed later, before this period's reports are copied.
                    var nextEntireWorkbook = DatabaseSelector.TrackWorksheetReportsByCalculationTypeAndID(db, "TP", nextTaxPeriod.TaxPeriodID);
                    nextEntireWorkbook.AddRange(DatabaseSelector.TrackTrialBalancesByCalculationTypeAndID(db, "TP", nextTaxPeriod.TaxPeriodID));

                    // The next period's worksheet mappings, loaded through a Track call. They are
                    // all removed before this period's mappings are recreated.
                    var nextWsMapping = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(
                        db, "TP", nextTaxPeriod.TaxPeriodID);

                    // The next period's fixed rebates. Each takes its override fields from the
                    // first matching rebate of this period.
                    var nextFixedRebates = DatabaseSelector.SelectFixedRebatesByCalculation(db, nextCTC.Id);

                    // previous year's groups
                    var previousCTC_I_Group = EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_I");
                    // The CTC_I, CTC_J and CTC_S groups of this period supply the group IDs that
                    // ProcessAssessableLossRollForward receives.
                    var previousCTC_J_Group = EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_J");
                    var previousCTC_S_Group = EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_S");

                    var nextCTC_I_Group = EnumerableFilter.FilterByCode(nextCTCCalcGroups, "CTC_I");

                    // Whether each period's tree contains a limitation row. The four combinations
                    // of these two flags decide how CTC_I rows and details roll forward below.
                    var thisContainsLimitationRow = AssessableLossGeneralUtils.ContainsLimitationRow(thisCTCCalcGroups, thisCTCCalcItems);
                    nextContainsLimitationRow =
                        AssessableLossGeneralUtils.ContainsLimitationRow(nextCTCCalcGroups, nextCTCCalcItems);

                    // Rows of this period picked by Code(). previousCTCValue_S is passed on with
                    // ?. so that a missing row arrives as a null item ID.
                    var previousCTCValue_S =
                        thisCTCCalcItems.FirstOrDefault(ci => ci.Code() == "CTC_S.1");
                    var capAllowableLoss_S =
                        thisCTCCalcItems.FirstOrDefault(ci => ci.Code() == "CTC_AssessableLossRecognised.1");
                    // the row immediately after the last CTC_I row
                    var next_CTC_I_LossBroughtForwardRowItem =
                        nextCTCCalcItems.FirstOrDefault(ci => ci.Code() == "CTC_I.22");

                    #endregion

                    // Written onto the next header below, so the next calculation carries this
                    // state after the roll forward.
                    var rejectedState = EnumerableFilter.FilterByName(calculationStates, "Needs Adjustments");

                    #region Update values in memory

                    // Changes to the next calculation header
                    LogLogic.LogChange(
                        db.TransactionID, nextCTC.Id, lockInfo.UserID,
                        nextCTC, header =>
                        {
                            // The next header loses its Calculated flag, gets Approved set true
                            // and takes the "Needs Adjustments" state, together with a fresh
                            // calculation date.
                            header.Calculated = false;
                            header.Approved = true;
                            header.CalculationStateId =
                                rejectedState.CalculationStateID;
                            header.CalculationDate = DateTime.Now;
                        });

                    // True only when the next period has been created and belongs to another tax
                    // year. Many branches below then write empty items instead of copying this
                    // period's values.
                    bool newTaxYear = false;

                    // if a new TaxYear is being opened, transfer over
                    // any existing balances
                    if (nextTaxPeriod.CreatedByUserID != 0 &&
                        thisTaxPeriod.TaxYearID != nextTaxPeriod.TaxYearID)
                    {
                        newTaxYear = true;
                    }

                    #region CTC Items

                    // the total item of the CTC_J group, used for the capped allowable loss checks
                    var thisCTC_J_Total =
                        EnumerableFilter.FilterGroupLevelTotalItem(thisCTCItems,
                            EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_J").CalculationGroupID);

                    // Walks the next period's CTC groups. Each group is paired with this period's
                    // group of the same GroupCode, and that pair's group mapping is recorded
                    // first.
                    foreach (var nextCalcGroup in nextCTCCalcGroups)
                    {
                        // get the corresponding calc group in the previous year
                        var thisCalcGroup =
                            EnumerableFilter.FilterByCode(thisCTCCalcGroups,
                                nextCalcGroup.GroupCode);

                        // add the mapping for the calc group
                        calcGroupMapping[thisCalcGroup.CalculationGroupID] =
                            nextCalcGroup.CalculationGroupID;

                        // get the TOTAL item for the group
                        CTCItem thisCTCItem = null;
                        // Reset per group. Once the designated division path sets it, it also
                        // applies to every income category of that group further down, because the
                        // category loop never resets it.
                        bool swapSign = false;

                        // If rolling forward to a new Tax Year, then populate the
                        //  amount as a timing difference
                        if (nextCalcGroup.GroupCode == "CTC_I")
                        {
                            // Example in a new tax year: a company that is not a division with a
                            // CTC_J total of -500 rolls -500 into the next CTC_I total, while a
                            // CTC_J total of 300 rolls nothing. A designated division with a
                            // CTC_AssessableLossRecognised total of 200 rolls -200 through
                            // swapSign, and other divisions roll nothing.
                            if (newTaxYear)
                            {
                                if (company.IsCompanyDivision(thisTaxPeriod))
                                {
                                    if (isDesignatedEntity)
                                    {
                                        thisCTCItem = EnumerableFilter.FilterGroupLevelTotalItem(
                                            thisCTCItems,
                                            capAllowableLoss.CalculationGroupID);
                                        // set swapSign to true which will flip its sign when it's added
                                        swapSign = true;
                                    }
                                    else
                                    {
                                        // An empty CTCItem stands in where nothing rolls forward.
                                        // Its CalculationValue and FCCalculationValue are what get
                                        // written into the next total below.
                                        thisCTCItem = new CTCItem();
                                    }
                                }
                                else
                                {
                                    thisCTCItem = EnumerableFilter.FilterGroupLevelTotalItem(
                                        thisCTCItems,
                                        EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_J").CalculationGroupID);

                                    // if it rolls forward as a positive, then just ignore entirely
                                    if (thisCTCItem.CalculationValue >= 0)
                                        thisCTCItem = new CTCItem();
                                }
                            }
                            else
                            {
                                // Within one tax year, CTC_I copies its own group total unchanged.
                                thisCTCItem = EnumerableFilter.FilterGroupLevelTotalItem(
                                    thisCTCItems,
                                    EnumerableFilter.FilterByCode(thisCTCCalcGroups,
                                        "CTC_I").CalculationGroupID);
                            }
                        }
                        else if (!newTaxYear)
                        {
                            // Every other group copies its own total within the same tax year, and
                            // rolls only an empty item forward in a new tax year.
                            thisCTCItem =
                                EnumerableFilter.FilterGroupLevelTotalItem(
                                    thisCTCItems,
                                    thisCalcGroup.CalculationGroupID);
                        }
                        else
                        {
                            thisCTCItem = new CTCItem();
                        }

                        // Income categories exist in this period but not in the next one. The
                        // Normal Income category value of this period replaces the group total
                        // chosen above.
                        if (nextCalcGroup.AllowSpecialIncome
                            && currentIncomeCategories.Count > 0
                            && nextIncomeCategories.Count == 0)
                        {
                            if (nextCalcGroup.GroupCode == "CTC_I")
                            {
                                // In a new tax year, only the division case is chosen again. A
                                // company that is not a division keeps the CTC_J total chosen in
                                // the block above.
                                if (newTaxYear)
                                {
                                    if (company.IsCompanyDivision(thisTaxPeriod))
                                    {
                                        if (isDesignatedEntity)
                                        {
                                            thisCTCItem = EnumerableFilter.FilterGroupLevelTotalItem(
                                                thisCTCItems,
                                                capAllowableLoss.CalculationGroupID);
                                            swapSign = true;
                                        }
                                        else
                                        {
                                            thisCTCItem = new CTCItem();
                                        }
                                    }
                                }
                                else
                                {
                                    // Same tax year: the CTC_I value of the Normal Income category
                                    // replaces the CTC_I group total.
                                    thisCTCItem =
                                        EnumerableFilter.FilterGroupLevelIncomeCategoryItem(thisCTCItems,
                                            EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_I").CalculationGroupID,
                                            normalIncomeCategory.CompanyIncomeCategoryID);
                                }

                                // if it rolls forward as a positive, then just ignore entirely
                                if (!swapSign && thisCTCItem.CalculationValue >= 0)
                                    thisCTCItem = new CTCItem();
                            }
                            else if (!newTaxYear)
                            {
                                thisCTCItem =
                                    EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                        thisCTCItems,
                                        thisCalcGroup.CalculationGroupID,
                                        normalIncomeCategory.CompanyIncomeCategoryID);
                            }
                            else
                            {
                                thisCTCItem = new CTCItem();
                            }
                        }

                        // get the existing nextCTC item for the calc group
                        var nextCTCItemCalcGroup = EnumerableFilter
                            .FilterGroupLevelTotalItem(nextCTCItems,
                                nextCalcGroup.CalculationGroupID);

                        // Writes the chosen value into the next period's group total, negated when
                        // swapSign is set. With swapSign set and a source of 200, the next total
                        // becomes -200 in both currencies.
                        LogLogic.LogChange(
                            db.TransactionID, nextCTCItemCalcGroup.CTCItemID, lockInfo.UserID,
                            nextCTCItemCalcGroup, item =>
                            {
                                item.CalculationValue = swapSign
                                    ? -thisCTCItem.CalculationValue
                                    : thisCTCItem.CalculationValue;
                                item.FCCalculationValue = swapSign
                                    ? -thisCTCItem.FCCalculationValue
                                    : thisCTCItem.FCCalculationValue;
                            });

                        // Set from the CTC_I total just written to the next period, and only when
                        // this period's CTC_J total is negative. It is the amount apportioned over
                        // the income categories below. Example: a CTC_J total of -500 for a
                        // company that is not a division in a new tax year gives a next CTC_I
                        // total of -500, so cappedLoss is -500.
                        decimal cappedLoss = 0;
                        if (nextCalcGroup.GroupCode == "CTC_I"
                            && thisCTC_J_Total.CalculationValue < decimal.Zero)
                        {
                            cappedLoss = nextCTCItemCalcGroup.CalculationValue;
                        }

                        // Per income category pass, run only for groups that allow special income.
                        // It writes the next period's category totals and copies CIC rates.
                        if (nextCalcGroup.AllowSpecialIncome)
                        {
                            // For CTC_I, sourceTotal sums this period's negative CTC_J category
                            // values over the next period's categories, and only while the CTC_J
                            // total is negative. noSourceItemsExist stays true when none of those
                            // category items is stored.
                            var noSourceItemsExist = true;
                            decimal sourceTotal = 0;
                            if (nextCalcGroup.GroupCode == "CTC_I")
                            {
                                foreach (var incomeCategory in nextIncomeCategories)
                                {
                                    var sourceItem =
                                        EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                            thisCTCItems,
                                            EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_J").CalculationGroupID,
                                            incomeCategory.CompanyIncomeCategoryID);

                                    // A nonzero CreatedByUserID is how the code tells a stored
                                    // item from the empty placeholder the filter returns.
                                    if (sourceItem.CreatedByUserID != 0)
                                    {
                                        noSourceItemsExist = false;
                                    }

                                    if (thisCTC_J_Total.CalculationValue < decimal.Zero
                                        && sourceItem.CalculationValue < decimal.Zero)
                                    {
                                        sourceTotal += sourceItem.CalculationValue;
                                    }
                                }

                                // With no CTC_J category items at all, sourceTotal falls back to
                                // cappedLoss, and further down the Normal Income category receives
                                // the whole cappedLoss.
                                if (noSourceItemsExist)
                                {
                                    sourceTotal = cappedLoss;
                                }
                            }

                            foreach (var incomeCategory in nextIncomeCategories)
                            {
                                var companyIncomeCategoryID =
                                    incomeCategory.CompanyIncomeCategoryID;

                                // This period's and the next period's rate for the same income
                                // category. The next rate takes this period's TaxRate only when it
                                // exists.
                                var thisCICRate = EnumerableFilter
                                    .FilterByCompanyIncomeCategory(thisTaxPeriodCICRates,
                                        companyIncomeCategoryID);
                                var nextCICRate = EnumerableFilter
                                    .FilterByCompanyIncomeCategory(nextCICRates,
                                        companyIncomeCategoryID);

                                if (nextCICRate.CreatedByUserID != 0)
                                {
                                    LogLogic.LogChange(
                                        db.TransactionID, nextCICRate.CICRateID,
                                        lockInfo.UserID, nextCICRate, rate =>
                                        {
                                            rate.TaxRate = thisCICRate.TaxRate;
                                        });
                                }

                                // thisCTCItem is reset for each category, so the item picked for
                                // the group total above does not leak into the categories.
                                // swapSign is not reset.
                                decimal calcValue = 0;
                                thisCTCItem = new CTCItem();

                                if (nextCalcGroup.GroupCode == "CTC_I")
                                {
                                    if (newTaxYear)
                                    {
                                        if (company.IsCompanyDivision(thisTaxPeriod))
                                        {
                                            if (isDesignatedEntity)
                                            {
                                                thisCTCItem =
                                                    EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                                        thisCTCItems,
                                                        capAllowableLoss.CalculationGroupID,
                                                        companyIncomeCategoryID);
                                                swapSign = true;
                                            }
                                            else
                                            {
                                                thisCTCItem = new CTCItem();
                                            }
                                        }
                                        else
                                        {
                                            // Company that is not a division, in a new tax year:
                                            // each category takes its own CTC_J value. The value
                                            // is dropped when it is zero or more, and otherwise
                                            // replaced by its share of the capped loss.
                                            thisCTCItem =
                                                EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                                    thisCTCItems,
                                                    EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_J").CalculationGroupID,
                                                    companyIncomeCategoryID);

                                            // if it rolls forward as a positive, then just ignore entirely
                                            if (thisCTCItem.CalculationValue >= 0)
                                                thisCTCItem = new CTCItem();
                                            else if (cappedLoss <= decimal.Zero
                                                     && thisCTCItem.CalculationValue < decimal.Zero)
                                            {
                                                // When the CTC_J total is zero or more, cappedLoss
                                                // stayed zero and sourceTotal was never summed, so
                                                // the category is set to zero without dividing.
                                                if (thisCTC_J_Total.CalculationValue >= decimal.Zero)
                                                {
                                                    thisCTCItem.CalculationValue = 0;
                                                }
                                                else
                                                {
                                                    // Scales the category by its part of the negative
                                                    // CTC_J values. Example: categories at -300 and -200
                                                    // give a sourceTotal of -500. With a cappedLoss of
                                                    // -400 they become -300 / -500 * -400 = -240 and
                                                    // -200 / -500 * -400 = -160, which total -400.
                                                    thisCTCItem.CalculationValue =
                                                        thisCTCItem.CalculationValue / sourceTotal * cappedLoss;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Same tax year: each category copies its own CTC_I
                                        // category value.
                                        thisCTCItem =
                                            EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                                thisCTCItems,
                                                EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_I").CalculationGroupID,
                                                companyIncomeCategoryID);
                                    }
                                }
                                else if (!newTaxYear)
                                {
                                    // Other groups copy their category value within a tax year. In
                                    // a new tax year the empty item from the reset above stays.
                                    thisCTCItem =
                                        EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                            thisCTCItems,
                                            thisCalcGroup.CalculationGroupID,
                                            companyIncomeCategoryID);
                                }

                                // Categories are introduced in the next period: the Normal Income
                                // category takes over this period's group total, chosen by the
                                // same rules as the group total above. Other categories keep the
                                // item chosen before.
                                if (currentIncomeCategories.Count == 0
                                    && nextIncomeCategories.Count > 0
                                    && companyIncomeCategoryID == normalIncomeCategory.CompanyIncomeCategoryID)
                                {
                                    if (nextCalcGroup.GroupCode == "CTC_I")
                                    {
                                        if (newTaxYear)
                                        {
                                            if (company.IsCompanyDivision(thisTaxPeriod))
                                            {
                                                if (isDesignatedEntity)
                                                {
                                                    thisCTCItem =
                                                        EnumerableFilter.FilterGroupLevelTotalItem(
                                                            thisCTCItems,
                                                            capAllowableLoss.CalculationGroupID);
                                                    swapSign = true;
                                                }
                                                else
                                                {
                                                    thisCTCItem = new CTCItem();
                                                }
                                            }
                                            else
                                            {
                                                thisCTCItem =
                                                    EnumerableFilter.FilterGroupLevelTotalItem(
                                                        thisCTCItems,
                                                        EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_J").CalculationGroupID);

                                                // if it rolls forward as a positive, then just ignore entirely
                                                if (thisCTCItem.CalculationValue >= decimal.Zero)
                                                    thisCTCItem = new CTCItem();
                                            }
                                        }
                                        else
                                        {
                                            thisCTCItem =
                                                EnumerableFilter.FilterGroupLevelTotalItem(
                                                    thisCTCItems,
                                                    EnumerableFilter.FilterByCode(thisCTCCalcGroups, "CTC_I").CalculationGroupID);
                                        }
                                    }
                                    else if (!newTaxYear)
                                    {
                                        thisCTCItem =
                                            EnumerableFilter.FilterGroupLevelTotalItem(
                                                thisCTCItems,
                                                thisCalcGroup.CalculationGroupID);
                                    }
                                    else
                                    {
                                        thisCTCItem = new CTCItem();
                                    }
                                }

                                // Negated on the designated division path. With swapSign set and a
                                // source of 150, calcValue is -150.
                                calcValue =
                                    swapSign
                                        ? -thisCTCItem.CalculationValue
                                        : thisCTCItem.CalculationValue;

                                // we will pull in the capped loss as our calculation value
                                if (noSourceItemsExist
                                    && nextCalcGroup.GroupCode == "CTC_I"
                                    && companyIncomeCategoryID == normalIncomeCategory.CompanyIncomeCategoryID)
                                {
                                    // Reached only when the CTC_I source had no category items, so
                                    // the whole capped loss lands on the Normal Income category.
                                    calcValue = cappedLoss;
                                }

                                // get the next CTC Item for the calc group and income category
                                var nextCTCItemIncome =
                                    EnumerableFilter.FilterGroupLevelIncomeCategoryItem(nextCTCItems,
                                        nextCalcGroup.CalculationGroupID,
                                        companyIncomeCategoryID);

                                // Only an existing next category item is written. Missing ones are
                                // not created here.
                                if (nextCTCItemIncome.CreatedByUserID != 0)
                                {
                                    LogLogic.LogChange(
                                        db.TransactionID, nextCTCItemIncome.CTCItemID,
                                        lockInfo.UserID, nextCTCItemIncome, item =>
                                        {
                                            item.CalculationValue = calcValue;
                                        });
                                }
                            }

                            // Saved once per special income group, after all of its categories are
                            // written.
                            await db.SaveChangesAsync();
                        }

                        // Rows of both groups in Sequence order. Rows are paired by DisplayText,
                        // and a next row with no match is paired with an empty CalculationItem.
                        var nextGroupCalcItems = EnumerableFilter
                            .FilterByGroup(nextCTCCalcItems, nextCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);
                        var thisGroupCalcItems = EnumerableFilter
                            .FilterByGroup(thisCTCCalcItems, thisCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);

                        // for each of next year's CTC items
                        foreach (var nextCTCGroupCalcItem in nextGroupCalcItems)
                        {
                            // get the corresponding item of this year
                            var thisGroupCalcItem = thisGroupCalcItems
                                .Where(ci => ci.DisplayText == nextCTCGroupCalcItem.DisplayText)
                                .FirstOrDefault() ?? new CalculationItem();

                            // The mapping is recorded even for an unmatched row, keyed by the
                            // empty CalculationItem's ID. Later unmatched rows write over that
                            // same key.
                            calcItemMapping[thisGroupCalcItem.CalculationItemID] =
                                nextCTCGroupCalcItem.CalculationItemID;

                            // This period's row total. It is replaced by the Normal Income detail
                            // when categories disappear in the next period, and by an empty item
                            // in a new tax year.
                            thisCTCItem =
                                EnumerableFilter.FilterItemLevelTotalItem(
                                    thisCTCItems,
                                    thisCalcGroup.CalculationGroupID,
                                    thisGroupCalcItem.CalculationItemID);

                            if (nextCalcGroup.AllowSpecialIncome
                                && currentIncomeCategories.Count > 0
                                && nextIncomeCategories.Count == 0)
                            {
                                thisCTCItem =
                                    EnumerableFilter.FilterDetailItem(
                                        thisCTCItems,
                                        thisCalcGroup.CalculationGroupID,
                                        thisGroupCalcItem.CalculationItemID,
                                        normalIncomeCategory.CompanyIncomeCategoryID);
                            }

                            // then remove all the references
                            if (newTaxYear)
                                thisCTCItem = new CTCItem();

                            // get the next total value item
                            var nextItem =
                                EnumerableFilter.FilterItemLevelTotalItem(
                                    nextCTCItems,
                                    nextCalcGroup.CalculationGroupID,
                                    nextCTCGroupCalcItem.CalculationItemID);

                            // CTC_I rows follow the two limitation row flags. Every other group
                            // copies the row value as chosen above.
                            if (thisCalcGroup.GroupCode == "CTC_I")
                            {
                                if (newTaxYear)
                                {
                                    // In a new tax year, with no limitation row in either period,
                                    // every row rolls. When this period has one, only the row
                                    // whose ID equals that of CTC_AssessableLossRecognised.1
                                    // rolls. When only the next period has one, every row rolls.
                                    var rollForward = false;
                                    if (!thisContainsLimitationRow && !nextContainsLimitationRow)
                                    {
                                        rollForward = true;
                                    }
                                    else if (thisContainsLimitationRow)
                                    {
                                        if (capAllowableLoss_S.CalculationItemID == thisGroupCalcItem.CalculationItemID)
                                            rollForward = true;
                                    }
                                    else
                                    {
                                        rollForward = true;
                                    }

                                    if (rollForward)
                                    {
                                        // When only the next period has a limitation row, the
                                        // target is switched to the group-level CTC_I.22 item with
                                        // no income category. Every rolled row of the group then
                                        // lands on that single item.
                                        if (!thisContainsLimitationRow && nextContainsLimitationRow)
                                        {
                                            nextItem = nextCTCItems.FirstOrDefault(x =>
                                                x.CalculationGroupID == nextCalcGroup.CalculationGroupID &&
                                                x.CalculationItemID == next_CTC_I_LossBroughtForwardRowItem.CalculationItemID &&
                                                x.CompanyIncomeCategoryID == null);
                                        }

                                        if (nextContainsLimitationRow)
                                        {
                                            // With a limitation row in the next period,
                                            // ProcessAssessableLossRollForward works out the
                                            // target's value from this period's items and the
                                            // group IDs passed in, instead of copying thisCTCItem.
                                            // The null argument takes the place of the category ID
                                            // passed in the per-category calls below.
                                            AssessableLossGeneralUtils.ProcessAssessableLossRollForward(
                                                thisCTCItems,
                                                nextItem,
                                                isDesignatedEntity,
                                                thisContainsLimitationRow,
                                                null,
                                                previousCTC_I_Group.CalculationGroupID,
                                                previousCTC_J_Group.CalculationGroupID,
                                                capAllowableLoss.CalculationGroupID,
                                                previousCTCValue_S?.CalculationItemID,
                                                previousCTC_S_Group.CalculationGroupID);
                                            // This write does not go through LogLogic.LogChange;
                                            // only ModifiedByUserID is stamped here.
                                            nextItem.ModifiedByUserID = lockInfo.UserID;
                                        }
                                        else
                                        {
                                            // Without a limitation row in the next period, the row
                                            // receives the empty item chosen for a new tax year.
                                            LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID, lockInfo.UserID, nextItem, item =>
                                            {
                                                item.CalculationValue = thisCTCItem.CalculationValue;
                                                item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                            });
                                        }
                                    }
                                }
                                else if (!thisContainsLimitationRow && !nextContainsLimitationRow)
                                {
                                    // Same tax year, no limitation row in either period: the row
                                    // copies its value in both currencies.
                                    LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID, lockInfo.UserID, nextItem, item =>
                                    {
                                        item.CalculationValue = thisCTCItem.CalculationValue;
                                        item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                    });
                                }
                                else if (!thisContainsLimitationRow && nextContainsLimitationRow)
                                {
                                    // Same tax year, limitation row only in the next period. For
                                    // the CTC_I.22 row, the source becomes this group's item with
                                    // no income category. Every row then writes straight into
                                    // CTC_I.22, and because rows run in Sequence order, the last
                                    // row written decides its value.
                                    if (nextItem.CalculationItemID ==
                                        next_CTC_I_LossBroughtForwardRowItem.CalculationItemID)
                                    {
                                        thisCTCItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                            thisCTCItems, thisCalcGroup.CalculationGroupID, null);
                                    }

                                    nextItem = nextCTCItems.FirstOrDefault(x =>
                                        x.CalculationGroupID == nextCalcGroup.CalculationGroupID &&
                                        x.CalculationItemID == next_CTC_I_LossBroughtForwardRowItem.CalculationItemID &&
                                        x.CompanyIncomeCategoryID == null);
                                    // Written straight onto the entity, outside
                                    // LogLogic.LogChange.
                                    nextItem.CalculationValue = thisCTCItem.CalculationValue;
                                    nextItem.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                }
                                else
                                {
                                    // This period has a limitation row, so each row copies its
                                    // value whether or not the next period has one.
                                    LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID, lockInfo.UserID, nextItem, item =>
                                    {
                                        item.CalculationValue = thisCTCItem.CalculationValue;
                                        item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                    });
                                }
                            }
                            else
                            {
                                // Rows of groups other than CTC_I are written without first
                                // checking that the next item exists. The per-category writes
                                // below do check.
                                LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID, lockInfo.UserID, nextItem, item =>
                                {
                                    item.CalculationValue = thisCTCItem.CalculationValue;
                                    item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                });
                            }

                            // loop through next year's special income
                            if (nextCalcGroup.AllowSpecialIncome)
                            {
                                // Per-category detail rows. Each one first takes this period's
                                // detail for the same row and category.
                                foreach (var incomeCategory in nextIncomeCategories)
                                {
                                    var companyIncomeCategoryID = incomeCategory.CompanyIncomeCategoryID;

                                    thisCTCItem =
                                        EnumerableFilter.FilterDetailItem(
                                            thisCTCItems,
                                            thisCalcGroup.CalculationGroupID,
                                            thisGroupCalcItem.CalculationItemID,
                                            companyIncomeCategoryID);

                                    // When categories appear only in the next period, the Normal
                                    // Income detail takes this period's row total.
                                    if (currentIncomeCategories.Count == 0
                                        && nextIncomeCategories.Count > 0
                                        && companyIncomeCategoryID == normalIncomeCategory.CompanyIncomeCategoryID)
                                    {
                                        thisCTCItem =
                                            EnumerableFilter.FilterItemLevelTotalItem(
                                                thisCTCItems,
                                                thisCalcGroup.CalculationGroupID,
                                                thisGroupCalcItem.CalculationItemID);
                                    }

                                    // In a new tax year the detail source becomes empty, as it
                                    // does for the row totals.
                                    if (newTaxYear)
                                        thisCTCItem = new CTCItem();

                                    nextItem =
                                        EnumerableFilter.FilterDetailItem(
                                            nextCTCItems,
                                            nextCalcGroup.CalculationGroupID,
                                            nextCTCGroupCalcItem.CalculationItemID,
                                            companyIncomeCategoryID);

                                    // CTC_I details in a new tax year: without limitation rows
                                    // they receive the empty source. Otherwise, companies that are
                                    // not divisions and designated entities go through
                                    // ProcessAssessableLossRollForward with the category ID, and
                                    // other divisions are zeroed.
                                    if (thisCalcGroup.GroupCode == "CTC_I")
                                    {
                                        if (newTaxYear)
                                        {
                                            if (!thisContainsLimitationRow && !nextContainsLimitationRow)
                                            {
                                                LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID,
                                                    lockInfo.UserID, nextItem, item =>
                                                    {
                                                        item.CalculationValue = thisCTCItem.CalculationValue;
                                                        item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                                    });
                                            }
                                            else if (!company.IsCompanyDivision(thisTaxPeriod) || isDesignatedEntity)
                                            {
                                                // The call runs when both periods have a limitation
                                                // row or when only the next period has one. When
                                                // only this period has one, the detail is left
                                                // unchanged.
                                                if (thisContainsLimitationRow && nextContainsLimitationRow)
                                                {
                                                    AssessableLossGeneralUtils.ProcessAssessableLossRollForward(
                                                        thisCTCItems,
                                                        nextItem,
                                                        isDesignatedEntity,
                                                        thisContainsLimitationRow,
                                                        companyIncomeCategoryID,
                                                        previousCTC_I_Group.CalculationGroupID,
                                                        previousCTC_J_Group.CalculationGroupID,
                                                        capAllowableLoss.CalculationGroupID,
                                                        previousCTCValue_S?.CalculationItemID,
                                                        previousCTC_S_Group.CalculationGroupID);
                                                    nextItem.ModifiedByUserID = lockInfo.UserID;
                                                }

                                                if (!thisContainsLimitationRow && nextContainsLimitationRow)
                                                {
                                                    AssessableLossGeneralUtils.ProcessAssessableLossRollForward(
                                                        thisCTCItems,
                                                        nextItem,
                                                        isDesignatedEntity,
                                                        thisContainsLimitationRow,
                                                        companyIncomeCategoryID,
                                                        previousCTC_I_Group.CalculationGroupID,
                                                        previousCTC_J_Group.CalculationGroupID,
                                                        capAllowableLoss.CalculationGroupID,
                                                        previousCTCValue_S?.CalculationItemID,
                                                        previousCTC_S_Group.CalculationGroupID);
                                                    nextItem.ModifiedByUserID = lockInfo.UserID;
                                                }
                                            }
                                            else
                                            {
                                                // Divisions that are not designated entities get
                                                // zero in both currencies, written straight onto the
                                                // entity.
                                                nextItem.CalculationValue = decimal.Zero;
                                                nextItem.FCCalculationValue = decimal.Zero;
                                            }
                                        }
                                        else if (!thisContainsLimitationRow && !nextContainsLimitationRow)
                                        {
                                            // Same tax year, no limitation row in either period:
                                            // the detail copies its value.
                                            LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID,
                                                lockInfo.UserID, nextItem, item =>
                                                {
                                                    item.CalculationValue = thisCTCItem.CalculationValue;
                                                    item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                                });
                                        }
                                        else if (!thisContainsLimitationRow && nextContainsLimitationRow)
                                        {
                                            // Only the CTC_I.22 detail of each category takes this
                                            // group's value for that category. Other detail rows
                                            // are left unchanged in this case.
                                            if (nextItem.CalculationItemID ==
                                                next_CTC_I_LossBroughtForwardRowItem.CalculationItemID)
                                            {
                                                thisCTCItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                                    thisCTCItems, thisCalcGroup.CalculationGroupID, companyIncomeCategoryID);
                                                nextItem.CalculationValue = thisCTCItem.CalculationValue;
                                                nextItem.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                            }
                                        }
                                        else
                                        {
                                            // This period has a limitation row, so the detail is
                                            // copied as is.
                                            LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID,
                                                lockInfo.UserID, nextItem, item =>
                                                {
                                                    item.CalculationValue = thisCTCItem.CalculationValue;
                                                    item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                                });
                                        }
                                    }
                                    else if (nextItem.CreatedByUserID != 0)
                                    {
                                        // Details of other groups are written only when the next
                                        // item exists.
                                        LogLogic.LogChange(db.TransactionID, nextItem.CTCItemID,
                                            lockInfo.UserID, nextItem, item =>
                                            {
                                                item.CalculationValue = thisCTCItem.CalculationValue;
                                                item.FCCalculationValue = thisCTCItem.FCCalculationValue;
                                            });
                                    }
                                }
                            }
                        }

                        // Saved once per CTC group, after its total, categories, rows and details
                        // are all written.
                        await db.SaveChangesAsync();
                    }

                    #endregion

                    #region RTC Items

                    // Runs only when the next RTC header exists. It follows the CTC pattern
                    // without sign flips, capped loss or limitation rows: values are copied within
                    // a tax year and replaced by empty items in a new one.
                    if (nextRTC.CreatedByUserID != 0)
                    {
                        // Called with an action that sets no field of the header.
                        LogLogic.LogChange(db.TransactionID, nextRTC.RTCHeaderID, lockInfo.UserID, nextRTC, header =>
                        {
                        });

                        // for each calc group in RTC tree
                        foreach (var nextCalcGroup in nextRTCCalcGroups)
                        {
                            // get the corresponding calc group in the previous year
                            var thisCalcGroup =
                                EnumerableFilter.FilterByCode(thisRTCCalcGroups,
                                    nextCalcGroup.GroupCode);

                            // add the mapping for the calc group
                            calcGroupMapping[thisCalcGroup.CalculationGroupID] = nextCalcGroup.CalculationGroupID;

                            // get the TOTAL item for the group
                            RTCItem thisRTCItem = null;
                            // The group total is copied within the tax year and is empty in a new
                            // one.
                            if (!newTaxYear)
                            {
                                thisRTCItem =
                                    EnumerableFilter.FilterGroupLevelTotalItem(
                                        thisRTCItems,
                                        thisCalcGroup.CalculationGroupID);
                            }
                            else
                            {
                                thisRTCItem = new RTCItem();
                            }

                            // When income categories disappear next period, the Normal Income
                            // value replaces the group total, unless a new tax year empties it.
                            if (nextCalcGroup.AllowSpecialIncome
                                && currentIncomeCategories.Count > 0
                                && nextIncomeCategories.Count == 0)
                            {
                                if (!newTaxYear)
                                {
                                    thisRTCItem =
                                        EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                            thisRTCItems,
                                            thisCalcGroup.CalculationGroupID,
                                            normalIncomeCategory.CompanyIncomeCategoryID);
                                }
                                else
                                {
                                    thisRTCItem = new RTCItem();
                                }
                            }

                            // get the existing next RTC item for the calc group
                            var nextRTCItemCalcGroup =
                                EnumerableFilter.FilterGroupLevelTotalItem(
                                    nextRTCItems,
                                    nextCalcGroup.CalculationGroupID);

                            // Written onto the next group total without an existence check.
                            LogLogic.LogChange(db.TransactionID, nextRTCItemCalcGroup.RTCItemID,
                                lockInfo.UserID, nextRTCItemCalcGroup, item =>
                                {
                                    item.CalculationValue = thisRTCItem.CalculationValue;
                                    item.FCCalculationValue = thisRTCItem.FCCalculationValue;
                                });

                            // check if its allow special income
                            if (nextCalcGroup.AllowSpecialIncome)
                            {
                                // One pass per next-period income category. Each category starts
                                // from an empty item, then takes this period's category value
                                // within the tax year.
                                foreach (var incomeCategory in nextIncomeCategories)
                                {
                                    var companyIncomeCategoryID = incomeCategory.CompanyIncomeCategoryID;

                                    decimal calcValue = 0;
                                    thisRTCItem = new RTCItem();

                                    if (!newTaxYear)
                                    {
                                        thisRTCItem =
                                            EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                                thisRTCItems,
                                                thisCalcGroup.CalculationGroupID,
                                                companyIncomeCategoryID);
                                    }

                                    // When categories are introduced next period, Normal Income
                                    // takes this period's group total, or an empty item in a new
                                    // tax year.
                                    if (currentIncomeCategories.Count == 0
                                        && nextIncomeCategories.Count > 0
                                        && companyIncomeCategoryID == normalIncomeCategory.CompanyIncomeCategoryID)
                                    {
                                        if (!newTaxYear)
                                        {
                                            thisRTCItem =
                                                EnumerableFilter.FilterGroupLevelTotalItem(
                                                    thisRTCItems,
                                                    thisCalcGroup.CalculationGroupID);
                                        }
                                        else
                                        {
                                            thisRTCItem = new RTCItem();
                                        }
                                    }

                                    // Kept in calcValue because only CalculationValue is written
                                    // to the category total; its FC value is left unchanged.
                                    calcValue = thisRTCItem.CalculationValue;

                                    var nextRTCItemIncome =
                                        EnumerableFilter.FilterGroupLevelIncomeCategoryItem(
                                            nextRTCItems,
                                            nextCalcGroup.CalculationGroupID,
                                            companyIncomeCategoryID);

                                    // Only existing next category items are written.
                                    if (nextRTCItemIncome.CreatedByUserID != 0)
                                    {
                                        LogLogic.LogChange(db.TransactionID, nextRTCItemIncome.RTCItemID,
                                            lockInfo.UserID, nextRTCItemIncome, item =>
                                            {
                                                item.CalculationValue = calcValue;
                                            });
                                    }
                                }

                                // Saved once per special income group, after its categories.
                                await db.SaveChangesAsync();
                            }

                            // Rows of both groups in Sequence order, paired by DisplayText. An
                            // empty CalculationItem stands in for an unmatched row.
                            var nextGroupCalcItems = EnumerableFilter
                                .FilterByGroup(nextRTCCalcItems, nextCalcGroup.CalculationGroupID)
                                .OrderBy(ci => ci.Sequence);
                            var thisGroupCalcItems = EnumerableFilter
                                .FilterByGroup(thisRTCCalcItems, thisCalcGroup.CalculationGroupID)
                                .OrderBy(ci => ci.Sequence);

                            // for each of next year's RTC items
                            foreach (var nextRTCGroupCalcItem in nextGroupCalcItems)
                            {
                                // get the mappings for the items
                                var thisGroupCalcItem = thisGroupCalcItems
                                    .Where(ci => ci.DisplayText == nextRTCGroupCalcItem.DisplayText)
                                    .FirstOrDefault() ?? new CalculationItem();

                                // As in CTC, unmatched rows record a mapping keyed by the empty
                                // CalculationItem's ID.
                                calcItemMapping[thisGroupCalcItem.CalculationItemID] =
                                    nextRTCGroupCalcItem.CalculationItemID;

                                // Row total, replaced by the Normal Income detail when categories
                                // disappear next period, and by an empty item in a new tax year.
                                thisRTCItem =
                                    EnumerableFilter.FilterItemLevelTotalItem(
                                        thisRTCItems,
                                        thisCalcGroup.CalculationGroupID,
                                        thisGroupCalcItem.CalculationItemID);

                                if (nextCalcGroup.AllowSpecialIncome
                                    && currentIncomeCategories.Count > 0
                                    && nextIncomeCategories.Count == 0)
                                {
                                    thisRTCItem =
                                        EnumerableFilter.FilterDetailItem(
                                            thisRTCItems,
                                            thisCalcGroup.CalculationGroupID,
                                            thisGroupCalcItem.CalculationItemID,
                                            normalIncomeCategory.CompanyIncomeCategoryID);
                                }

                                if (newTaxYear)
                                    thisRTCItem = new RTCItem();

                                // get the next total value item
                                var nextItem =
                                    EnumerableFilter.FilterItemLevelTotalItem(
                                        nextRTCItems,
                                        nextCalcGroup.CalculationGroupID,
                                        nextRTCGroupCalcItem.CalculationItemID);

                                // Row totals are written without an existence check. Details below
                                // are written only when the next item exists.
                                LogLogic.LogChange(db.TransactionID, nextItem.RTCItemID,
                                    lockInfo.UserID, nextItem, item =>
                                    {
                                        item.CalculationValue = thisRTCItem.CalculationValue;
                                        item.FCCalculationValue = thisRTCItem.FCCalculationValue;
                                    });

                                // check if its allow special income
                                if (nextCalcGroup.AllowSpecialIncome)
                                {
                                    foreach (var incomeCategory in nextIncomeCategories)
                                    {
                                        var companyIncomeCategoryID = incomeCategory.CompanyIncomeCategoryID;

                                        // Detail for the same row and category. Normal Income
                                        // takes the row total instead when categories are
                                        // introduced, and a new tax year empties it.
                                        thisRTCItem =
                                            EnumerableFilter.FilterDetailItem(
                                                thisRTCItems,
                                                thisCalcGroup.CalculationGroupID,
                                                thisGroupCalcItem.CalculationItemID,
                                                companyIncomeCategoryID);

                                        if (currentIncomeCategories.Count == 0
                                            && nextIncomeCategories.Count > 0
                                            && companyIncomeCategoryID == normalIncomeCategory.CompanyIncomeCategoryID)
                                        {
                                            thisRTCItem =
                                                EnumerableFilter.FilterItemLevelTotalItem(
                                                    thisRTCItems,
                                                    thisCalcGroup.CalculationGroupID,
                                                    thisGroupCalcItem.CalculationItemID);
                                        }

                                        if (newTaxYear)
                                            thisRTCItem = new RTCItem();

                                        nextItem =
                                            EnumerableFilter.FilterDetailItem(
                                                nextRTCItems,
                                                nextCalcGroup.CalculationGroupID,
                                                nextRTCGroupCalcItem.CalculationItemID,
                                                companyIncomeCategoryID);

                                        if (nextItem.CreatedByUserID != 0)
                                        {
                                            LogLogic.LogChange(db.TransactionID, nextItem.RTCItemID,
                                                lockInfo.UserID, nextItem, item =>
                                                {
                                                    item.CalculationValue = thisRTCItem.CalculationValue;
                                                    item.FCCalculationValue = thisRTCItem.FCCalculationValue;
                                                });
                                        }
                                    }
                                }
                            }

                            // Saved once per RTC group, outside the special income check, so every
                            // group's rows are persisted.
                            await db.SaveChangesAsync();
                        }
                    }

                    #endregion

                    #region DTC

                    // Holds the DTCItemIDs of next-period items already written. Two rows of this
                    // period that resolve to the same next item then write it only once, and the
                    // first in group and Sequence order wins.
                    List<long> calculationItemsMentioned = new List<long>();
                    // Collects the calculation items whose next-period journals are kept: this
                    // period's rows that CanEditItem rejects, and next-period rows whose
                    // counterpart in this period has no DTC item.
                    List<CalculationItem> calculationItemsMentioned_DTC =
                        new List<CalculationItem>();
                    // First pass, over this period's DTC groups and their rows in Sequence order.
                    foreach (var thisDTCCalcGroup in thisDTCCalcGroups)
                    {
                        var items = EnumerableFilter
                            .FilterByGroup(thisDTCCalcItems, thisDTCCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);
                        // for each of this year's DTC items
                        foreach (var thisDTCGroupCalcItem in items)
                        {
                            // get the DTC item
                            var thisDTCItem = thisDTCItems
                                .Where(x => x.CalculationGroupID == thisDTCCalcGroup.CalculationGroupID &&
                                            x.CalculationItemID == thisDTCGroupCalcItem.CalculationItemID)
                                .FirstOrDefault() ?? new DTCItem();

                            // A row that CanEditItem rejects is not copied. It goes to the kept
                            // list instead, which spares its next-period journals from removal. A
                            // row with no stored DTC item is checked through an empty DTCItem's
                            // ID.
                            if (await DTCLogic.CanEditItem(db, thisDTCItem.DTCItemID))
                            {
                                // get the same calc group and item for the next year
                                var nextDTCCalcGroup =
                                    EnumerableFilter.FilterByCode(
                                        nextDTCCalcGroups,
                                        thisDTCCalcGroup.GroupCode);
                                // The next row is found by DisplayText inside the next group with
                                // the same GroupCode. An empty CalculationItem stands in when none
                                // matches.
                                var nextDTCCalcItem = EnumerableFilter
                                    .FilterByGroup(nextDTCCalcItems, nextDTCCalcGroup.CalculationGroupID)
                                    .OrderBy(ci => ci.Sequence)
                                    .FirstOrDefault(ci => ci.DisplayText == thisDTCGroupCalcItem.DisplayText)
                                    ?? new CalculationItem();

                                // null when the next period has no DTC item for that group and
                                // row. Only the opening balance step below can then apply.
                                var existing = nextDTCItems
                                    .Where(x => x.CalculationGroupID == nextDTCCalcGroup.CalculationGroupID &&
                                                x.CalculationItemID == nextDTCCalcItem.CalculationItemID)
                                    .FirstOrDefault();

                                // Mapping and values are written once per next item. The ID is
                                // added to calculationItemsMentioned after the copy.
                                if (existing != null &&
                                    !calculationItemsMentioned.Contains(existing.DTCItemID))
                                {
                                    // add the mapping
                                    calcGroupMapping[thisDTCItem.CalculationGroupID] =
                                        existing.CalculationGroupID;
                                    // An item mapping is added only when both items have a
                                    // calculation item. Group-level items contribute just the
                                    // group mapping.
                                    if (thisDTCItem.CalculationItemID != null &&
                                        existing.CalculationItemID != null)
                                        calcItemMapping[thisDTCItem.CalculationItemID.Value] =
                                            existing.CalculationItemID.Value;

                                    LogLogic.LogChange(db.TransactionID,
                                        existing.DTCItemID, lockInfo.UserID,
                                        existing, item =>
                                        {
                                            item.CalculationValue = thisDTCItem.CalculationValue;
                                            item.FCCalculationValue = thisDTCItem.FCCalculationValue;
                                        });

                                    calculationItemsMentioned.Add(existing.DTCItemID);
                                }

                                // In a new tax year, the next tax year's opening balance for this
                                // row takes this period's value in both currencies, when such a
                                // balance exists.
                                if (newTaxYear)
                                {
                                    var refToChange =
                                        EnumerableFilter.FilterByCalculationGroupAndItem(nextDTCOpeningBalances,
                                            nextDTCCalcGroup.CalculationGroupID,
                                            nextDTCCalcItem.CalculationItemID);
                                    if (refToChange.CreatedByUserID != 0)
                                    {
                                        LogLogic.LogChange(db.TransactionID, refToChange.DTCOpeningBalanceID,
                                            lockInfo.UserID, refToChange, balance =>
                                            {
                                                balance.Balance = thisDTCItem.CalculationValue;
                                                balance.FCBalance = thisDTCItem.FCCalculationValue;
                                            });
                                    }
                                }

                                // start the history over
                                if (existing != null)
                                foreach (var dtcHistoryToRemove in DatabaseSelector
                                             .TrackDTCHistoryByDTCItem(db, existing.DTCItemID))
                                {
                                    // Each history entry of the found next item is removed and
                                    // logged as deleted.
                                    db.DTCHistory.Remove(dtcHistoryToRemove);
                                    LogLogic.LogDelete(db.TransactionID,
                                        dtcHistoryToRemove, lockInfo.UserID);
                                }
                            }
                            else
                            {
                                // Rows that cannot be edited join the kept list by their
                                // calculation item.
                                calculationItemsMentioned_DTC.Add(thisDTCGroupCalcItem);
                            }
                        }
                    }

                    // Second pass, over the next period's rows. A row whose matching row in this
                    // period has no DTC item joins the kept list.
                    foreach (var nextDTCCalcGroup in nextDTCCalcGroups)
                    {
                        var items = EnumerableFilter
                            .FilterByGroup(nextDTCCalcItems, nextDTCCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);
                        // for each next year's calc item for the DTC tree
                        foreach (var nextDTCGroupCalcItem in items)
                        {
                            var thisDTCCalcGroup =
                                EnumerableFilter.FilterByCode(thisDTCCalcGroups, nextDTCCalcGroup.GroupCode);
                            var thisDTCCalcItem = EnumerableFilter
                                .FilterByGroup(thisDTCCalcItems, thisDTCCalcGroup.CalculationGroupID)
                                .OrderBy(ci => ci.Sequence)
                                .Where(ci => ci.DisplayText == nextDTCGroupCalcItem.DisplayText)
                                .FirstOrDefault() ?? new CalculationItem();

                            // items without a counterpart in this year are kept
                            if (thisDTCItems
                                    .Where(x => x.CalculationGroupID == thisDTCCalcGroup.CalculationGroupID &&
                                                x.CalculationItemID == thisDTCCalcItem.CalculationItemID)
                                    .FirstOrDefault() == null)
                            {
                                calculationItemsMentioned_DTC.Add(nextDTCGroupCalcItem);
                            }
                        }
                    }

                    // bring over the DTFCA within the same tax year
                    if (!newTaxYear)
                    {
                        // DTFCA is copied only within the same tax year. In a new tax year the
                        // next period keeps its own value.
                        LogLogic.LogChange(db.TransactionID, nextDTFCA.DTFCAID,
                            lockInfo.UserID, nextDTFCA, dtfca =>
                            {
                                dtfca.CalculationValue = thisDTFCA.CalculationValue;
                                dtfca.FCCalculationValue = thisDTFCA.FCCalculationValue;
                            });
                    }

                    #endregion

                    #region CTL

                    // for new tax years, refresh the booked tax loss
                    if (newTaxYear)
                    {
                        // In a new tax year, every next CTL item of the next tax year is zeroed
                        // first. The per tax year copy further down then overwrites any tax year
                        // it covers.
                        foreach (var ctl in nextCTLItems.Where(x => x.TaxYearID == nextTaxPeriod.TaxYearID))
                        {
                            LogLogic.LogChange(db.TransactionID, ctl.CTLItemID,
                                lockInfo.UserID, ctl, item =>
                                {
                                    item.Value = 0;
                                    item.ModifiedByUserID = lockInfo.UserID;
                                });
                        }

                        // only get the CTL_C calc group
                        var itlcGroup =
                            EnumerableFilter.FilterByCode(nextCTLCalcGroups, "CTL_C");
                        // Rows of the next period's CTL_C group in Sequence order.
                        var itlcItems = EnumerableFilter
                            .FilterByGroup(nextCTLCalcItems, itlcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);
                        // The first CTL_C row of the next tax year by Sequence. When none exists,
                        // the loop below matches nothing.
                        var nextYearCTLCItem = EnumerableFilter
                            .FilterByTaxYear(itlcItems, nextTaxPeriod.TaxYearID)
                            .OrderBy(ci => ci.Sequence)
                            .FirstOrDefault();

                        // for the next year's first total item
                        foreach (var totalItem in nextCTLItems.Where(x =>
                                     nextYearCTLCItem != null &&
                                     x.CalculationGroupID == itlcGroup.CalculationGroupID &&
                                     x.CalculationItemID == nextYearCTLCItem.CalculationItemID))
                        {
                            // Only ModifiedByUserID is set by this action; no value changes.
                            LogLogic.LogChange(db.TransactionID, totalItem.CTLItemID,
                                lockInfo.UserID, totalItem, item =>
                                {
                                    item.ModifiedByUserID = lockInfo.UserID;
                                });
                        }
                    }

                    // Each CTL group of this period is paired with the next group by code. Values
                    // are copied for every tax year that FilterHistoryRange yields from this
                    // period's items, and that list is the same for every group.
                    foreach (var thisCTLCalcGroup in thisCTLCalcGroups)
                    {
                        // get the next year's corresponding calculation group
                        var nextCTLCalcGroup =
                            EnumerableFilter.FilterByCode(nextCTLCalcGroups,
                                thisCTLCalcGroup.GroupCode);

                        // for the respective insert breaks
                        var taxYears =
                            EnumerableFilter.FilterHistoryRange(thisCTLItems);

                        // This period's rows of the group in Sequence order. A group with no rows
                        // is copied at group level per tax year.
                        var thisGroupCalcItems = EnumerableFilter
                            .FilterByGroup(thisCTLCalcItems, thisCTLCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);

                        // groups without items are copied per tax year
                        if (!thisGroupCalcItems.Any())
                        {
                            // Group-level copy: one item per tax year on each side.
                            foreach (var taxYear in taxYears)
                            {
                                var thisCTLItem =
                                    EnumerableFilter.FilterByGroupAndTaxYear(
                                        thisCTLItems,
                                        thisCTLCalcGroup.CalculationGroupID, taxYear);
                                var nextCTLItem = EnumerableFilter
                                    .FilterByGroupAndTaxYear(nextCTLItems,
                                        nextCTLCalcGroup.CalculationGroupID,
                                        taxYear);

                                // Only an existing next item is written, and the group mapping is
                                // recorded at the same time.
                                if (nextCTLItem.CreatedByUserID != 0)
                                {
                                    // add the mapping
                                    calcGroupMapping[thisCTLItem.CalculationGroupID] =
                                        nextCTLItem.CalculationGroupID;

                                    LogLogic.LogChange(db.TransactionID, nextCTLItem.CTLItemID,
                                        lockInfo.UserID, nextCTLItem, item =>
                                        {
                                            item.Value = thisCTLItem.Value;
                                        });
                                }
                            }
                        }

                        // The next group's rows, searched by DisplayText for each row of this
                        // period.
                        var nextGroupCalcItems = EnumerableFilter
                            .FilterByGroup(nextCTLCalcItems, nextCTLCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);

                        foreach (var thisCTLGroupCalcItem in thisGroupCalcItems)
                        {
                            // A row with no DisplayText match in the next period is skipped, so it
                            // gets no mapping and no value.
                            var nextCTLGroupCalcItem = nextGroupCalcItems
                                .Where(ci => ci.DisplayText == thisCTLGroupCalcItem.DisplayText)
                                .FirstOrDefault();

                            if (nextCTLGroupCalcItem != null)
                            {
                                foreach (var taxYear in taxYears)
                                {
                                    var thisCTLItem = EnumerableFilter
                                        .FilterByGroupTaxYearAndCalculationItem(
                                            thisCTLItems,
                                            thisCTLCalcGroup.CalculationGroupID,
                                            taxYear,
                                            thisCTLGroupCalcItem.CalculationItemID);
                                    var nextCTLItem = EnumerableFilter
                                        .FilterByGroupTaxYearAndCalculationItem(
                                            nextCTLItems,
                                            nextCTLCalcGroup.CalculationGroupID,
                                            taxYear,
                                            nextCTLGroupCalcItem.CalculationItemID);

                                    // An item mapping is recorded only when both items carry a
                                    // calculation item.
                                    if (thisCTLItem.CalculationItemID != null &&
                                        nextCTLItem.CalculationItemID != null)
                                    {
                                        calcItemMapping[thisCTLItem.CalculationItemID.Value] =
                                            nextCTLItem.CalculationItemID.Value;
                                    }

                                    // Row values are written for every tax year without an
                                    // existence check on the next item.
                                    LogLogic.LogChange(db.TransactionID, nextCTLItem.CTLItemID,
                                        lockInfo.UserID, nextCTLItem, item =>
                                        {
                                            item.Value = thisCTLItem.Value;
                                        });
                                }
                            }
                        }
                    }

                    #endregion

                    #region RTL

                    // for new tax years, refresh the recouped tax loss
                    if (newTaxYear)
                    {
                        // In a new tax year, every next RTL item of the next tax year is zeroed
                        // first, as for CTL.
                        foreach (var rtl in nextRTLItems.Where(x => x.TaxYearID == nextTaxPeriod.TaxYearID))
                        {
                            LogLogic.LogChange(db.TransactionID, rtl.RTLItemID,
                                lockInfo.UserID, rtl, item =>
                                {
                                    item.Value = 0;
                                    item.ModifiedByUserID = lockInfo.UserID;
                                });
                        }

                        // only get the RTL_C calc group
                        var rtlcGroup =
                            EnumerableFilter.FilterByCode(nextRTLCalcGroups, "RTL_C");
                        // Rows of the next period's RTL_C group, from which the first row of the
                        // next tax year is taken.
                        var rtlcItems = EnumerableFilter
                            .FilterByGroup(nextRTLCalcItems, rtlcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);
                        var nextYearRTLCItem = EnumerableFilter
                            .FilterByTaxYear(rtlcItems, nextTaxPeriod.TaxYearID)
                            .OrderBy(ci => ci.Sequence)
                            .FirstOrDefault();

                        // for the next year's first total item
                        foreach (var totalItem in nextRTLItems.Where(x =>
                                     nextYearRTLCItem != null &&
                                     x.CalculationGroupID == rtlcGroup.CalculationGroupID &&
                                     x.CalculationItemID == nextYearRTLCItem.CalculationItemID))
                        {
                            // Only ModifiedByUserID is set by this action.
                            LogLogic.LogChange(db.TransactionID, totalItem.RTLItemID,
                                lockInfo.UserID, totalItem, item =>
                                {
                                    item.ModifiedByUserID = lockInfo.UserID;
                                });
                        }
                    }

                    // RTL groups are copied the same way as CTL groups: paired by code, per tax
                    // year from FilterHistoryRange.
                    foreach (var thisRTLCalcGroup in thisRTLCalcGroups)
                    {
                        // get the next year's corresponding calculation group
                        var nextRTLCalcGroup =
                            EnumerableFilter.FilterByCode(nextRTLCalcGroups,
                                thisRTLCalcGroup.GroupCode);

                        // for the respective insert breaks
                        List<int> taxYears =
                            EnumerableFilter.FilterHistoryRange(thisRTLItems);

                        var thisGroupCalcItems = EnumerableFilter
                            .FilterByGroup(thisRTLCalcItems, thisRTLCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);

                        // groups without items are copied per tax year
                        if (!thisGroupCalcItems.Any())
                        {
                            foreach (int taxYear in taxYears)
                            {
                                var thisRTLItem =
                                    EnumerableFilter.FilterByGroupAndTaxYear(
                                        thisRTLItems,
                                        thisRTLCalcGroup.CalculationGroupID, taxYear);
                                var nextRTLItem = EnumerableFilter
                                    .FilterByGroupAndTaxYear(nextRTLItems,
                                        nextRTLCalcGroup.CalculationGroupID,
                                        taxYear);

                                if (nextRTLItem.CreatedByUserID != 0)
                                {
                                    // add the mapping
                                    calcGroupMapping[thisRTLItem.CalculationGroupID] =
                                        nextRTLItem.CalculationGroupID;
                                    LogLogic.LogChange(db.TransactionID, nextRTLItem.RTLItemID,
                                        lockInfo.UserID, nextRTLItem, item =>
                                        {
                                            item.Value = thisRTLItem.Value;
                                        });
                                }
                            }
                        }

                        var nextGroupCalcItems = EnumerableFilter
                            .FilterByGroup(nextRTLCalcItems, nextRTLCalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);

                        foreach (var thisRTLGroupCalcItem in thisGroupCalcItems)
                        {
                            // Rows are paired by DisplayText. Unmatched rows are skipped.
                            var nextRTLGroupCalcItem = nextGroupCalcItems
                                .Where(ci => ci.DisplayText == thisRTLGroupCalcItem.DisplayText)
                                .FirstOrDefault();

                            if (nextRTLGroupCalcItem != null)
                            {
                                foreach (var taxYear in taxYears)
                                {
                                    var thisRTLItem = EnumerableFilter
                                        .FilterByGroupTaxYearAndCalculationItem(
                                            thisRTLItems,
                                            thisRTLCalcGroup.CalculationGroupID,
                                            taxYear,
                                            thisRTLGroupCalcItem.CalculationItemID);
                                    var nextRTLItem = EnumerableFilter
                                        .FilterByGroupTaxYearAndCalculationItem(
                                            nextRTLItems,
                                            nextRTLCalcGroup.CalculationGroupID,
                                            taxYear,
                                            nextRTLGroupCalcItem.CalculationItemID);

                                    if (thisRTLItem.CalculationItemID != null &&
                                        nextRTLItem.CalculationItemID != null)
                                    {
                                        calcItemMapping[thisRTLItem.CalculationItemID.Value] =
                                            nextRTLItem.CalculationItemID.Value;
                                    }

                                    // Row values are written for every tax year without an
                                    // existence check on the next item.
                                    LogLogic.LogChange(db.TransactionID, nextRTLItem.RTLItemID,
                                        lockInfo.UserID, nextRTLItem, item =>
                                        {
                                            item.Value = thisRTLItem.Value;
                                        });
                                }
                            }
                        }
                    }

                    #endregion

                    #region DISBS

                    // Each DISBS view row of this period is paired with the next row of the same
                    // Name. Only the DISBS_C group of the row has its values copied.
                    foreach (var disbsView in thisDISBSView)
                    {
                        // The view name pairs each DISBS working row with its next-period twin.
                        // Single throws if a name is missing or repeated in the next
                        // period.
                        var nextView = nextDISBSView.Single(x => x.Name == disbsView.Name);

                        // get distinct calc groups and items present in that specific DISBS WC row.
                        var disbsCalcGroups = disbsView.DISBSItem
                            .Select(x => x.CalculationGroup)
                            .Distinct()
                            .ToList();
                        var disbsCalcItems = disbsView.DISBSItem
                            .Select(x => x.CalculationItem)
                            .Distinct()
                            .ToList();

                        // Looked up again by Name with Single, which finds the same row as
                        // nextView.
                        var nextDisbsCalcGroups = nextDISBSView
                            .Single(x => x.Name == disbsView.Name).DISBSItem
                            .Select(x => x.CalculationGroup)
                            .Distinct()
                            .ToList();
                        var nextDisbsCalcItems = nextDISBSView
                            .Single(x => x.Name == disbsView.Name).DISBSItem
                            .Select(x => x.CalculationItem)
                            .Distinct()
                            .ToList();

                        // get calc group "Section C - Deductions for accruals"
                        var disbsC_CalcGroup =
                            EnumerableFilter.FilterByCode(disbsCalcGroups, "DISBS_C");
                        // DISBS_C group of this row in both periods, found by code among the
                        // groups the row's items reference.
                        var nextDisbsC_CalcGroup =
                            EnumerableFilter.FilterByCode(nextDisbsCalcGroups, "DISBS_C");

                        var disbsC_Items = EnumerableFilter
                            .FilterByGroup(disbsCalcItems, disbsC_CalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);
                        var nextDisbsC_Items = EnumerableFilter
                            .FilterByGroup(nextDisbsCalcItems, nextDisbsC_CalcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence);

                        // for each calc item in DISBS_C group of disbs view
                        foreach (var thisDISBS_C_Item in disbsC_Items)
                        {
                            // Rows are paired by DisplayText. Unmatched rows are skipped, and no
                            // mapping is recorded for them.
                            var nextDisbsC_Item = nextDisbsC_Items
                                .Where(ci => ci.DisplayText == thisDISBS_C_Item.DisplayText)
                                .FirstOrDefault();

                            if (nextDisbsC_Item != null)
                            {
                                calcGroupMapping[disbsC_CalcGroup.CalculationGroupID] =
                                    nextDisbsC_CalcGroup.CalculationGroupID;
                                calcItemMapping[thisDISBS_C_Item.CalculationItemID] =
                                    nextDisbsC_Item.CalculationItemID;

                                // The DISBS items for the paired group and calculation item in
                                // each period's row.
                                var thisDISBSItem = EnumerableFilter.FilterByCalculationGroupAndItem(
                                    disbsView.DISBSItem, disbsC_CalcGroup.CalculationGroupID,
                                    thisDISBS_C_Item.CalculationItemID);

                                var nextDISBSItem =
                                    EnumerableFilter.FilterByCalculationGroupAndItem(
                                        nextView.DISBSItem,
                                        nextDisbsC_CalcGroup.CalculationGroupID,
                                        nextDisbsC_Item.CalculationItemID);

                                // Only TransactionValue and FCTransactionValue are copied. Other
                                // fields of the next DISBS item are left as they are.
                                LogLogic.LogChange(db.TransactionID,
                                    nextDISBSItem.DISBSItemID, lockInfo.UserID,
                                    nextDISBSItem, item =>
                                    {
                                        item.TransactionValue = thisDISBSItem.TransactionValue;
                                        item.FCTransactionValue = thisDISBSItem.FCTransactionValue;
                                    });
                            }
                        }
                    }

                    #endregion

                    #region DDT

                    // DDT rows only feed the mapping dictionaries. No DDT value is copied.
                    foreach (var ddtView in thisDDTView)
                    {
                        // get distinct calc groups and items present in that specific DDT WC row.
                        var ddtCalcGroups = ddtView.DDTItem.Select(x => x.CalculationGroup).Distinct().ToList();
                        var ddtCalcItems = ddtView.DDTItem.Select(x => x.CalculationItem).Distinct().ToList();

                        // Single on the Name throws if the next period lacks this row or has it
                        // more than once.
                        var nextDdtCalcGroups = nextDDTView
                            .Single(x => x.Name == ddtView.Name).DDTItem
                            .Select(x => x.CalculationGroup).Distinct().ToList();
                        var nextDdtCalcItems = nextDDTView
                            .Single(x => x.Name == ddtView.Name).DDTItem
                            .Select(x => x.CalculationItem).Distinct().ToList();

                        foreach (var ddtCalcGroup in ddtCalcGroups)
                        {
                            var nextDDTCalcGroup =
                                EnumerableFilter.FilterByCode(nextDdtCalcGroups, ddtCalcGroup.GroupCode);

                            // The item list is that of the whole row, not of ddtCalcGroup. The
                            // next item must belong to nextDDTCalcGroup and is found by
                            // DisplayText for DDT_A and by Sequence for the other groups.
                            foreach (var thisDDTCalcItem in ddtCalcItems)
                            {
                                CalculationItem nextDDTCalcItem = null;
                                if (ddtCalcGroup.GroupCode == "DDT_A")
                                {
                                    nextDDTCalcItem = nextDdtCalcItems
                                        .Where(ci => ci.CalculationGroupID == nextDDTCalcGroup.CalculationGroupID &&
                                                     ci.DisplayText == thisDDTCalcItem.DisplayText)
                                        .FirstOrDefault();
                                }
                                else
                                {
                                    nextDDTCalcItem = nextDdtCalcItems
                                        .Where(ci => ci.CalculationGroupID == nextDDTCalcGroup.CalculationGroupID &&
                                                     ci.Sequence == thisDDTCalcItem.Sequence)
                                        .FirstOrDefault();
                                }

                                // A mapping is recorded only when a next item was found.
                                if (nextDDTCalcItem != null)
                                {
                                    calcGroupMapping[ddtCalcGroup.CalculationGroupID] =
                                        nextDDTCalcGroup.CalculationGroupID;
                                    calcItemMapping[thisDDTCalcItem.CalculationItemID] =
                                        nextDDTCalcItem.CalculationItemID;
                                }
                            }
                        }
                    }

                    #endregion

                    #region Calc Review Comments

                    // skip if it's a new tax year as they are not carried over
                    if (!newTaxYear)
                    {
                        // for each calculation type
                        foreach (var calculationType in DatabaseSelector.SelectAllCalculationTypes(db))
                        {
                            // check that there are review comments for this year
                            var rcForCalcType = EnumerableFilter
                                .FilterByCalculationType(
                                    thisCalcReviewComments,
                                    calculationType.CalculationTypeID);

                            // Calculation types with no open comment in this period are skipped.
                            if (rcForCalcType.Count == 0) continue;

                            // The next period's comments, loaded before any deletion below. An
                            // existing comment found here is deleted through a freshly tracked
                            // copy.
                            var nextRCForCalcType = EnumerableFilter
                                .FilterByCalculationType(
                                    nextCalcReviewComments,
                                    calculationType.CalculationTypeID);

                            foreach (var reviewComment in rcForCalcType)
                            {
                                // comments without a calculation item need a group mapping,
                                // comments with one need both a group and an item mapping
                                CalcReviewComment newReviewComment = null;

                                // A group-level comment is skipped unless its group has a mapping.
                                if (reviewComment.CalculationItemID == null)
                                {
                                    if (!calcGroupMapping.ContainsKey(reviewComment.CalculationGroupID))
                                        continue;

                                    // check if there's an existing review comment for that calculation group
                                    var existingReviewComment = EnumerableFilter.FilterByGroup(
                                        nextRCForCalcType,
                                        calcGroupMapping[reviewComment.CalculationGroupID]);

                                    // if there's an existing review comment, delete it
                                    if (existingReviewComment.CreatedByUserID != 0)
                                    {
                                        // The existing next comment and its items are deleted, and
                                        // the deletion is saved before the replacement is created.
                                        var trackedReviewComment = DatabaseSelector.TrackCalcReviewComment(db, existingReviewComment.Id);
                                        foreach (var cri in DatabaseSelector
                                                     .TrackCalcReviewCommentItems(db, existingReviewComment.Id))
                                        {
                                            db.CalcReviewCommentItem.Remove(cri);
                                            LogLogic.LogDelete(db.TransactionID, cri, lockInfo.UserID);
                                        }

                                        db.CalcReviewComment.Remove(trackedReviewComment);
                                        LogLogic.LogDelete(db.TransactionID,
                                            trackedReviewComment, lockInfo.UserID);

                                        await db.SaveChangesAsync();
                                    }

                                    // The replacement takes the mapped group, the calculation
                                    // type, title, text and flags of this period's comment, and
                                    // the current time.
                                    newReviewComment = db.CalcReviewComment.Create();

                                    LogLogic.LogChange(
                                        db.TransactionID, newReviewComment.Id,
                                        lockInfo.UserID, newReviewComment,
                                        comment =>
                                        {
                                            comment.CalculationGroupID = calcGroupMapping[reviewComment.CalculationGroupID];
                                            comment.CalculationTypeId = reviewComment.CalculationTypeId;
                                            comment.Title = reviewComment.Title;
                                            comment.Text = reviewComment.Text;
                                            comment.IsClosed = reviewComment.IsClosed;
                                            comment.IsAutoGenerated = reviewComment.IsAutoGenerated;
                                            comment.DateModified = DateTime.Now;
                                        });
                                }
                                else
                                {
                                    // An item-level comment needs both a group and an item
                                    // mapping, and is skipped otherwise.
                                    if (!calcGroupMapping.ContainsKey(reviewComment.CalculationGroupID) ||
                                        !calcItemMapping.ContainsKey(reviewComment.CalculationItemID.Value))
                                        continue;

                                    // check if there's an existing review comment for that calculation item
                                    var existingReviewComment = EnumerableFilter.FilterByItem(
                                        nextRCForCalcType,
                                        calcGroupMapping[reviewComment.CalculationGroupID],
                                        calcItemMapping[reviewComment.CalculationItemID.Value]);

                                    // if there's an existing review comment, delete it
                                    if (existingReviewComment.CreatedByUserID != 0)
                                    {
                                        // Same delete and save sequence as for group-level
                                        // comments, keyed by the mapped group and item.
                                        var trackedReviewComment = DatabaseSelector.TrackCalcReviewComment(db, existingReviewComment.Id);
                                        foreach (var cri in DatabaseSelector
                                                     .TrackCalcReviewCommentItems(db, existingReviewComment.Id))
                                        {
                                            db.CalcReviewCommentItem.Remove(cri);
                                            LogLogic.LogDelete(db.TransactionID, cri, lockInfo.UserID);
                                        }

                                        db.CalcReviewComment.Remove(trackedReviewComment);
                                        LogLogic.LogDelete(db.TransactionID,
                                            trackedReviewComment, lockInfo.UserID);

                                        await db.SaveChangesAsync();
                                    }

                                    // The replacement also takes the mapped calculation item.
                                    newReviewComment = db.CalcReviewComment.Create();

                                    LogLogic.LogChange(
                                        db.TransactionID, newReviewComment.Id,
                                        lockInfo.UserID, newReviewComment,
                                        comment =>
                                        {
                                            comment.CalculationGroupID = calcGroupMapping[reviewComment.CalculationGroupID];
                                            comment.CalculationItemID = calcItemMapping[reviewComment.CalculationItemID.Value];
                                            comment.CalculationTypeId = reviewComment.CalculationTypeId;
                                            comment.Title = reviewComment.Title;
                                            comment.Text = reviewComment.Text;
                                            comment.IsClosed = reviewComment.IsClosed;
                                            comment.IsAutoGenerated = reviewComment.IsAutoGenerated;
                                            comment.DateModified = DateTime.Now;
                                        });
                                }

                                // Comment items are copied onto the new comment, each taking the
                                // Id that newReviewComment holds at this point.
                                foreach (var reviewCommentItem in
                                         EnumerableFilter.FilterByCalcReviewComment(
                                             thisCalcReviewCommentItems,
                                             reviewComment.Id))
                                {
                                    var newReviewCommentItem =
                                        db.CalcReviewCommentItem.Create();
                                    LogLogic.LogChange(
                                        db.TransactionID, newReviewCommentItem.Id,
                                        lockInfo.UserID, newReviewCommentItem, item =>
                                        {
                                            item.CalcReviewCommentId = newReviewComment.Id;
                                            item.Text = reviewCommentItem.Text;
                                        });
                                }

                                // Saved once per copied comment, after its items.
                                await db.SaveChangesAsync();
                            }
                        }
                    }

                    #endregion

                    #region Tax Journals

                    // IDs of the kept DTC calculation items. The list mixes this period's and the
                    // next period's calculation item IDs.
                    var keptCalculationItemIDs = calculationItemsMentioned_DTC
                        .Select(ui => ui.CalculationItemID)
                        .Distinct()
                        .ToList();

                    // remove next year's journal items which are not kept
                    var journalItemsToRemove = new List<TaxJournalItem>();
                    // A next journal item is removed when it has no calculation item or when its
                    // item is not kept. Afterwards only the next period's journals of kept DTC
                    // items remain.
                    foreach (var nextJournalItem in nextTaxJournalItems)
                    {
                        if (nextJournalItem.CalculationItemID == null)
                        {
                            journalItemsToRemove.Add(nextJournalItem);
                        }
                        else if (!keptCalculationItemIDs.Contains(nextJournalItem.CalculationItemID.Value))
                        {
                            journalItemsToRemove.Add(nextJournalItem);
                        }
                    }

                    foreach (var journalItemToRemove in journalItemsToRemove)
                    {
                        db.TaxJournalItem.Remove(journalItemToRemove);
                        LogLogic.LogDelete(db.TransactionID, journalItemToRemove, lockInfo.UserID);
                    }

                    // within the same tax year, copy this year's journal items
                    if (thisTaxPeriod.TaxYearID == nextTaxPeriod.TaxYearID)
                    {
                        foreach (var journalItem in thisTaxJournalItems)
                        {
                            // Journals of kept items are skipped, because the next period's own
                            // journal for that item was not removed above.
                            if (journalItem.CalculationItemID != null &&
                                keptCalculationItemIDs.Contains(journalItem.CalculationItemID.Value))
                                continue;

                            // Journals that EnumerableFilter.IsZero judges zero are not copied.
                            if (!EnumerableFilter.IsZero(journalItem))
                            {
                                var companyJournal = EnumerableFilter.FilterItem(companyJournals, journalItem.CompanyJournalID);
                                // The new item gets the next journal header, the company journal
                                // and the calculation item; the action sets no other field.
                                var newJournalItem = db.TaxJournalItem.Create();
                                LogLogic.LogChange(db.TransactionID, newJournalItem.TaxJournalItemID,
                                    lockInfo.UserID, newJournalItem, item =>
                                    {
                                        item.TaxJournalHeaderID = nextJH.TaxJournalHeaderID;
                                        item.CompanyJournalID = companyJournal.CompanyJournalID;
                                        item.CalculationItemID = journalItem.CalculationItemID;
                                    });
                            }
                        }
                    }

                    #endregion

                    // check if the tax period has options for CBC
                    if (thisCBC.CreatedByUserID != 0)
                    {
                        // CBC options are copied only when this period's CBC exists: the note and
                        // principal activity go to the next CBC through
                        // InitHelper.ProxyWithCopyBack.
                        InitHelper.ProxyWithCopyBack(nextCBC,
                            x => db.CBC.Find(x.CBCID), cbc =>
                            {
                                cbc.Note = thisCBC.Note;
                                cbc.PrincipalActivityID = thisCBC.PrincipalActivityID;
                            });
                        // The CBC note footnotes are copied only in a new tax year, and only when
                        // this period's note exists.
                        if (thisCBCNote.CreatedByUserID != 0 && newTaxYear)
                            InitHelper.ProxyWithCopyBack(nextCBCNote,
                                x => db.CBCNote.Find(x.CBCNoteID), note =>
                                {
                                    note.FootnoteAboutBasis = thisCBCNote.FootnoteAboutBasis;
                                    note.FootnoteAboutGrossRevenue = thisCBCNote.FootnoteAboutGrossRevenue;
                                    note.FootnoteToColumn3 = thisCBCNote.FootnoteToColumn3;
                                    note.FootnoteToColumn4 = thisCBCNote.FootnoteToColumn4;
                                    note.FootnoteToColumn5 = thisCBCNote.FootnoteToColumn5;
                                    note.FootnoteToColumn6 = thisCBCNote.FootnoteToColumn6;
                                    note.FootnoteToColumn7 = thisCBCNote.FootnoteToColumn7;
                                });

                        await db.SaveChangesAsync();
                    }

                    // remove the existing workbook of the next tax period
                    if (nextWorkbook != null)
                    {
                        // The next workbook's integration definitions are removed before the
                        // workbook itself, and the deletion is saved before this period's workbook
                        // is cloned.
                        db.IntegrationDefinition
                            .Where(x => x.WorkBookID == nextWorkbook.WorkbookId)
                            .ToList()
                            .ForEach(definition => db.IntegrationDefinition.Remove(definition));

                        await WorkbookCacheHelper.DeleteWorkbookAsync(db, nextWorkbook);

                        await db.SaveChangesAsync();
                    }

                    // copy the current workbook to the next tax period
                    if (thisWorkbook != null)
                    {
                        // Balances are rolled forward only across tax years, compared directly on
                        // TaxYearID.
                        if (thisTaxPeriod.TaxYearID !=
                            nextTaxPeriod.TaxYearID)
                        {
                            WorkbookHelper.RollBalancesForward(thisWorkbook.RenderedWorkbook);
                        }

                        // The index sheet, built for the next period's end date, and a full
                        // recalculation are applied to this period's rendered workbook object just
                        // before it is cloned.
                        WorkbookUtils.CreateIndexSheet(
                            thisWorkbook.RenderedWorkbook,
                            nextTaxPeriod.EndDate,
                            false);

                        thisWorkbook.RenderedWorkbook.CalculateFull();

                        // Clones the prepared workbook into the next tax period under the "TP"
                        // calculation type.
                        await db.WorkbookCache.CloneWorkbookToNewPeriod(
                            "TP",
                            nextTaxPeriod.TaxPeriodID,
                            lockInfo.UserID,
                            thisWorkbook);
                    }

                    // remove the existing worksheet mapping
                    if (nextWsMapping.Count > 0)
                    {
                        // Every next-period mapping is removed and logged. The new ones are
                        // created below from this period's mappings.
                        for (var ctr = 0; ctr < nextWsMapping.Count; ctr++)
                        {
                            db.WorksheetMapping.Remove(nextWsMapping[ctr]);
                            LogLogic.LogDelete(db.TransactionID,
                                nextWsMapping[ctr], lockInfo.UserID);
                        }
                    }

                    // copy over the worksheet mapping for next year
                    if (thisWsMapping.Count > 0)
                    {
                        // create sets of ws mappings each which points to a certain WC
                        var row =
                            new Dictionary<string, List<WorksheetMapping>>
                            {
                                ["CTC"] = new List<WorksheetMapping>(),
                                ["RTC"] = new List<WorksheetMapping>(),
                                ["RTL"] = new List<WorksheetMapping>(),
                                ["DTC"] = new List<WorksheetMapping>(),
                                ["CTL"] = new List<WorksheetMapping>(),
                                ["DISBS"] = new List<WorksheetMapping>(),
                                ["GLR"] = new List<WorksheetMapping>(),
                                ["CBC"] = new List<WorksheetMapping>(),
                                ["CFC"] = new List<WorksheetMapping>()
                            };

                        // for each ws mapping, add it to its respective dictionary row
                        foreach (var mapping in thisWsMapping)
                        {
                            // Mappings are grouped by the first part of their decoded ItemType. A
                            // mapping whose prefix is none of the nine keys is not carried over.
                            switch (SelectHelper.DecodeTag(mapping.ItemType).Item1)
                            {
                                case "CTC":
                                    row["CTC"].Add(mapping);
                                    break;
                                case "RTC":
                                    row["RTC"].Add(mapping);
                                    break;
                                case "RTL":
                                    row["RTL"].Add(mapping);
                                    break;
                                case "DTC":
                                    row["DTC"].Add(mapping);
                                    break;
                                case "CTL":
                                    row["CTL"].Add(mapping);
                                    break;
                                case "DISBS":
                                    row["DISBS"].Add(mapping);
                                    break;
                                case "GLR":
                                    row["GLR"].Add(mapping);
                                    break;
                                case "CBC":
                                    row["CBC"].Add(mapping);
                                    break;
                                case "CFC":
                                    row["CFC"].Add(mapping);
                                    break;
                            }
                        }

                        // for each ws mapping grouping
                        foreach (var run in row)
                        {
                            switch (run.Key)
                            {
                                case "CTC":
                                    if (run.Value.Count > 0)
                                    {
                                        //  a map table to map old and new items
                                        var ctcItemMap = new Dictionary<long, long>();

                                        // Maps this period's CTC item IDs to next-period CTC item
                                        // IDs by GroupCode and calculation item Sequence. When
                                        // several next items share both, such as per-category
                                        // rows, FirstOrDefault takes the first in nextCTCItems.
                                        foreach (var thisCTCItem in thisCTCItems)
                                        {
                                            // get the respective Calc group and item for the CTC item
                                            var thisCalcGroup =
                                                EnumerableFilter.FilterItem(thisCTCCalcGroups,
                                                    thisCTCItem.CalculationGroupID);
                                            var thisCalcItem =
                                                EnumerableFilter.FilterItem(thisCTCCalcItems,
                                                    thisCTCItem.CalculationItemID);

                                            // Associate the old and new items
                                            var match = nextCTCItems
                                                .Select(item => new
                                                {
                                                    Item = item,
                                                    CalculationGroup = EnumerableFilter.FilterItem(nextCTCCalcGroups, item.CalculationGroupID),
                                                    CalculationItem = EnumerableFilter.FilterItem(nextCTCCalcItems, item.CalculationItemID)
                                                })
                                                .Where(pair =>
                                                    pair.CalculationGroup.GroupCode == thisCalcGroup.GroupCode &&
                                                    pair.CalculationItem.Sequence == thisCalcItem.Sequence &&
                                                    pair.CalculationItem.CalculationGroupID ==
                                                    pair.CalculationGroup.CalculationGroupID)
                                                .FirstOrDefault();

                                            if (match != null)
                                            {
                                                ctcItemMap[thisCTCItem.CTCItemID] = match.Item.CTCItemID;
                                            }
                                        }

                                        foreach (var mapping in run.Value)
                                        {
                                            // A mapping whose item has no counterpart in the next
                                            // period is dropped.
                                            if (ctcItemMap.ContainsKey(mapping.ItemID))
                                            {
                                                var flag = true;

                                                // When income categories appear only in the next
                                                // period, mappings on group-level items of this
                                                // period are dropped.
                                                if (nextIncomeCategories.Count > 0 && currentIncomeCategories.Count == 0)
                                                {
                                                    var mappedItem = EnumerableFilter.FilterItem(thisCTCItems,
                                                        mapping.ItemID);

                                                    // mappings on group level items are not carried
                                                    // over once income categories are introduced
                                                    if (mappedItem.CreatedByUserID != 0
                                                        && mappedItem.CalculationItemID == null)
                                                    {
                                                        flag = false;
                                                    }
                                                }

                                                if (flag)
                                                {
                                                    // The new mapping keeps the definition, label and
                                                    // ItemType of the old one and points at the next
                                                    // item in the next tax period.
                                                    WorksheetMapping newMapping =
                                                        db.WorksheetMapping.Create();
                                                    LogLogic.LogChange(
                                                        db.TransactionID,
                                                        newMapping.WorksheetMappingID,
                                                        lockInfo.UserID,
                                                        newMapping, wsMapping =>
                                                        {
                                                            wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                            wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                            wsMapping.ItemType = mapping.ItemType;
                                                            wsMapping.ItemID = ctcItemMap[mapping.ItemID];
                                                            wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                        });
                                                }
                                            }
                                        }
                                    }

                                    break;
                                case "RTC":
                                    if (run.Value.Count > 0)
                                    {
                                        //  a map table to map old and new items
                                        var rtcItemMap = new Dictionary<long, long>();

                                        // RTC pairing also requires equal DisplayText, in addition
                                        // to group code and Sequence.
                                        foreach (var thisRTCItem in thisRTCItems)
                                        {
                                            var thisCalcGroup =
                                                EnumerableFilter.FilterItem(thisRTCCalcGroups,
                                                    thisRTCItem.CalculationGroupID);
                                            var thisCalcItem =
                                                EnumerableFilter.FilterItem(thisRTCCalcItems,
                                                    thisRTCItem.CalculationItemID);

                                            // Associate the old and new items
                                            var match = nextRTCItems
                                                .Select(item => new
                                                {
                                                    Item = item,
                                                    CalculationGroup = EnumerableFilter.FilterItem(nextRTCCalcGroups, item.CalculationGroupID),
                                                    CalculationItem = EnumerableFilter.FilterItem(nextRTCCalcItems, item.CalculationItemID)
                                                })
                                                .Where(pair =>
                                                    pair.CalculationGroup.GroupCode == thisCalcGroup.GroupCode &&
                                                    pair.CalculationItem.Sequence == thisCalcItem.Sequence &&
                                                    pair.CalculationItem.DisplayText == thisCalcItem.DisplayText &&
                                                    pair.CalculationItem.CalculationGroupID ==
                                                    pair.CalculationGroup.CalculationGroupID)
                                                .FirstOrDefault();

                                            if (match != null)
                                                rtcItemMap[thisRTCItem.RTCItemID] = match.Item.RTCItemID;
                                        }

                                        foreach (var mapping in run.Value)
                                        {
                                            if (rtcItemMap.ContainsKey(mapping.ItemID))
                                            {
                                                WorksheetMapping newMapping =
                                                    db.WorksheetMapping.Create();
                                                LogLogic.LogChange(
                                                    db.TransactionID,
                                                    newMapping.WorksheetMappingID,
                                                    lockInfo.UserID, newMapping,
                                                    wsMapping =>
                                                    {
                                                        wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                        wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                        wsMapping.ItemType = mapping.ItemType;
                                                        wsMapping.ItemID = rtcItemMap[mapping.ItemID];
                                                        wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                    });
                                            }
                                        }
                                    }

                                    break;
                                case "RTCH":
                                    if (run.Value.Count > 0)
                                    {
                                        foreach (var mapping in run.Value)
                                        {
                                            WorksheetMapping newMapping =
                                                db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID,
                                                newMapping.WorksheetMappingID,
                                                lockInfo.UserID,
                                                newMapping, wsMapping =>
                                                {
                                                    wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                    wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                    wsMapping.ItemType = mapping.ItemType;
                                                    wsMapping.ItemID = mapping.ItemID;
                                                    wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                });
                                        }
                                    }

                                    break;
                                case "DTC":
                                    if (run.Value.Count > 0)
                                    {
                                        //  a map table to map old and new items
                                        var dtcItemMap = new Dictionary<long, long>();

                                        // DTC items are paired by equal CalculationGroupID and
                                        // CalculationItemID values, not by code or text.
                                        foreach (var thisDTCItem in thisDTCItems)
                                        {
                                            // Associate the old and new items
                                            var match = nextDTCItems
                                                .Where(x =>
                                                    x.CalculationGroupID == thisDTCItem.CalculationGroupID &&
                                                    x.CalculationItemID == thisDTCItem.CalculationItemID)
                                                .FirstOrDefault();

                                            if (match != null)
                                                dtcItemMap[thisDTCItem.DTCItemID] = match.DTCItemID;
                                        }

                                        foreach (var mapping in run.Value)
                                        {
                                            if (dtcItemMap.ContainsKey(mapping.ItemID))
                                            {
                                                WorksheetMapping newMapping =
                                                    db.WorksheetMapping.Create();
                                                LogLogic.LogChange(
                                                    db.TransactionID,
                                                    newMapping.WorksheetMappingID,
                                                    lockInfo.UserID, newMapping,
                                                    wsMapping =>
                                                    {
                                                        wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                        wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                        wsMapping.ItemType = mapping.ItemType;
                                                        wsMapping.ItemID = dtcItemMap[mapping.ItemID];
                                                        wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                    });
                                            }
                                        }
                                    }

                                    break;
                                case "CTL":
                                    if (run.Value.Count > 0)
                                    {
                                        //  a map table to map old and new items
                                        var itlItemMap = new Dictionary<long, long>();

                                        // CTL items are paired by equal TaxYearID,
                                        // CalculationGroupID and CalculationItemID values.
                                        foreach (var thisCTLItem in thisCTLItems)
                                        {
                                            // Associate the old and new items
                                            var match = nextCTLItems
                                                .Where(x =>
                                                    x.TaxYearID == thisCTLItem.TaxYearID &&
                                                    x.CalculationGroupID == thisCTLItem.CalculationGroupID &&
                                                    x.CalculationItemID == thisCTLItem.CalculationItemID)
                                                .FirstOrDefault();

                                            if (match != null)
                                                itlItemMap[thisCTLItem.CTLItemID] = match.CTLItemID;
                                        }

                                        foreach (var mapping in run.Value)
                                        {
                                            // In a new tax year, mappings whose ItemType contains
                                            // CTL_C are not carried over.
                                            if (!newTaxYear || !mapping.ItemType.Contains("CTL_C"))
                                            {
                                                if (itlItemMap.ContainsKey(mapping.ItemID))
                                                {
                                                    WorksheetMapping newMapping =
                                                        db.WorksheetMapping.Create();
                                                    LogLogic.LogChange(
                                                        db.TransactionID,
                                                        newMapping.WorksheetMappingID,
                                                        lockInfo.UserID, newMapping,
                                                        wsMapping =>
                                                        {
                                                            wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                            wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                            wsMapping.ItemType = mapping.ItemType;
                                                            wsMapping.ItemID = itlItemMap[mapping.ItemID];
                                                            wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                        });
                                                }
                                            }
                                        }
                                    }

                                    break;
                                case "DISBS":
                                    if (run.Value.Count > 0)
                                    {
                                        foreach (var mapping in run.Value)
                                        {
                                            // The mapped DISBS item is found among this period's
                                            // view rows by ID. The next row is the one holding an
                                            // item with the same GroupCode and DisplayText, and
                                            // Single throws if no row or more than one row holds
                                            // it.
                                            var thisDISBSItem = thisDISBSView.SelectMany(x => x.DISBSItem)
                                                .SingleOrDefault(x => x.DISBSItemID == mapping.ItemID);
                                            if (thisDISBSItem != null)
                                            {
                                                var nextDisbsWc = nextDISBSView.Single(x => x.DISBSItem.Any(y =>
                                                    y.CalculationGroup.GroupCode == thisDISBSItem.CalculationGroup.GroupCode &&
                                                    y.CalculationItem.DisplayText == thisDISBSItem.CalculationItem.DisplayText));
                                                var nextItem = nextDisbsWc.DISBSItem
                                                    .Where(x =>
                                                        x.CalculationGroup.GroupCode == thisDISBSItem.CalculationGroup.GroupCode &&
                                                        x.CalculationItem.DisplayText == thisDISBSItem.CalculationItem.DisplayText)
                                                    .FirstOrDefault();
                                                if (nextItem != null)
                                                {
                                                    WorksheetMapping newMapping = db.WorksheetMapping.Create();
                                                    LogLogic.LogChange(db.TransactionID,
                                                        newMapping.WorksheetMappingID,
                                                        lockInfo.UserID,
                                                        newMapping,
                                                        wsMapping =>
                                                        {
                                                            wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                            wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                            wsMapping.ItemType = mapping.ItemType;
                                                            wsMapping.ItemID = nextItem.DISBSItemID;
                                                            wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                        });
                                                }
                                            }
                                        }
                                    }

                                    break;
                                case "GLR":
                                    if (run.Value.Count > 0)
                                    {
                                        //  a map table to map old and new items
                                        var glrItemMap = new Dictionary<long, long>();

                                        // GLR items are paired by equal CalculationGroupID and
                                        // CalculationItemID values.
                                        foreach (var thisGLRItem in thisGLRItems)
                                        {
                                            // Associate the old and new items
                                            var match = nextGLRItems
                                                .Where(x =>
                                                    x.CalculationGroupID == thisGLRItem.CalculationGroupID &&
                                                    x.CalculationItemID == thisGLRItem.CalculationItemID)
                                                .FirstOrDefault();

                                            if (match != null)
                                                glrItemMap[thisGLRItem.GLRItemID] = match.GLRItemID;
                                        }

                                        foreach (var mapping in run.Value)
                                        {
                                            if (glrItemMap.ContainsKey(mapping.ItemID))
                                            {
                                                WorksheetMapping newMapping =
                                                    db.WorksheetMapping.Create();
                                                LogLogic.LogChange(
                                                    db.TransactionID,
                                                    newMapping.WorksheetMappingID,
                                                    lockInfo.UserID, newMapping,
                                                    wsMapping =>
                                                    {
                                                        wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                        wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                        wsMapping.ItemType = mapping.ItemType;
                                                        wsMapping.ItemID = glrItemMap[mapping.ItemID];
                                                        wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                    });
                                            }
                                        }
                                    }

                                    break;
                                case "CBC":
                                    if (run.Value.Count > 0)
                                    {
                                        // CBC mappings are recreated with the same ItemID and only
                                        // moved to the next tax period.
                                        foreach (var mapping in run.Value)
                                        {
                                            WorksheetMapping newMapping = db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID,
                                                newMapping.WorksheetMappingID, lockInfo.UserID, newMapping,
                                                wsMapping =>
                                                {
                                                    wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                    wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                    wsMapping.ItemType = mapping.ItemType;
                                                    wsMapping.ItemID = mapping.ItemID;
                                                    wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                });
                                        }
                                    }

                                    break;
                                case "CFC":
                                    if (run.Value.Count > 0)
                                    {
                                        //  a map table to map old and new items
                                        var ctcItemMap = new Dictionary<long, long>();

                                        // CFC mappings pair CTC items the same way as the CTC
                                        // case, without its filter on group-level items.
                                        foreach (var thisCTCItem in thisCTCItems)
                                        {
                                            var thisCalcGroup =
                                                EnumerableFilter.FilterItem(thisCTCCalcGroups,
                                                    thisCTCItem.CalculationGroupID);
                                            var thisCalcItem =
                                                EnumerableFilter.FilterItem(thisCTCCalcItems,
                                                    thisCTCItem.CalculationItemID);

                                            // Associate the old and new items
                                            var match = nextCTCItems
                                                .Select(item => new
                                                {
                                                    Item = item,
                                                    CalculationGroup = EnumerableFilter.FilterItem(nextCTCCalcGroups, item.CalculationGroupID),
                                                    CalculationItem = EnumerableFilter.FilterItem(nextCTCCalcItems, item.CalculationItemID)
                                                })
                                                .Where(pair =>
                                                    pair.CalculationGroup.GroupCode == thisCalcGroup.GroupCode &&
                                                    pair.CalculationItem.Sequence == thisCalcItem.Sequence &&
                                                    pair.CalculationItem.CalculationGroupID ==
                                                    pair.CalculationGroup.CalculationGroupID)
                                                .FirstOrDefault();

                                            if (match != null)
                                            {
                                                ctcItemMap[thisCTCItem.CTCItemID] = match.Item.CTCItemID;
                                            }
                                        }

                                        foreach (var mapping in run.Value)
                                        {
                                            if (ctcItemMap.ContainsKey(mapping.ItemID))
                                            {
                                                WorksheetMapping newMapping =
                                                    db.WorksheetMapping.Create();
                                                LogLogic.LogChange(
                                                    db.TransactionID,
                                                    newMapping.WorksheetMappingID,
                                                    lockInfo.UserID, newMapping,
                                                    wsMapping =>
                                                    {
                                                        wsMapping.WorksheetDefinitionID = mapping.WorksheetDefinitionID;
                                                        wsMapping.IntegrationLabel = mapping.IntegrationLabel;
                                                        wsMapping.ItemType = mapping.ItemType;
                                                        wsMapping.ItemID = ctcItemMap[mapping.ItemID];
                                                        wsMapping.TaxPeriodID = nextTaxPeriod.TaxPeriodID;
                                                    });
                                            }
                                        }
                                    }

                                    break;
                            }
                        }
                    }

                    // copy the override & note fields of the fixed rebates
                    if (nextFixedRebates.Count > 0)
                    {
                        // For each next rebate, the first rebate of this period with the same
                        // calculation item ID or the same DisplayText supplies the type, override
                        // flag and note. The break stops at that first match.
                        foreach (var nextFixedRebate in nextFixedRebates)
                        {
                            // get the calculation item of the next year's rebate
                            var nextCalcItem = EnumerableFilter.FilterItem(nextCTCCalcItems, nextFixedRebate.CalculationItemID);

                            foreach (var thisFixedRebate in thisFixedRebates)
                            {
                                var thisCalcItem = EnumerableFilter
                                    .FilterItem(thisCTCCalcItems, thisFixedRebate.CalculationItemID);

                                if (thisCalcItem.CalculationItemID == nextCalcItem.CalculationItemID ||
                                    thisCalcItem.DisplayText == nextCalcItem.DisplayText)
                                {
                                    InitHelper.ProxyWithCopyBack(nextFixedRebate, x => db.FixedRebate.Find(x.FixedRebateID), rebate =>
                                    {
                                        rebate.FixedRebateTypeID = thisFixedRebate.FixedRebateTypeID;
                                        rebate.IsOverride = thisFixedRebate.IsOverride;
                                        rebate.Note = thisFixedRebate.Note;
                                    });
                                    break;
                                }
                            }
                        }
                    }

                    // remove the merged reports of the next tax period
                    if (nextEntireWorkbook.Count > 0)
                    {
                        // Existing merged reports and trial balances of the next period are
                        // removed together with their classifiers.
                        foreach (var mr in nextEntireWorkbook)
                        {
                            if (mr.CreatedByUserID != 0)
                            {
                                foreach (var classifier in DatabaseSelector
                                             .TrackMergedReportClassifiersByMergedReport(db, mr.MergedReportID))
                                {
                                    db.MergedReportClassifier.Remove(classifier);
                                    LogLogic.LogDelete(db.TransactionID, classifier, lockInfo.UserID);
                                }

                                db.MergedReport.Remove(mr);
                                LogLogic.LogDelete(db.TransactionID, mr, lockInfo.UserID);
                            }
                        }
                    }

                    // copy the merged reports of this tax period
                    if (thisEntireWorkbook.Count > 0)
                    {
                        // Each stored report of this period, including the trial balance added
                        // when loading, is copied to the next period with its classifiers.
                        foreach (var mr in thisEntireWorkbook)
                        {
                            if (mr.CreatedByUserID != 0)
                            {
                                MergedReport newReport =
                                    db.MergedReport.Create();
                                LogLogic.LogChange(
                                    db.TransactionID,
                                    newReport.MergedReportID, lockInfo.UserID,
                                    newReport, report =>
                                    {
                                        report.XMLContent = mr.XMLContent;
                                        report.PDFContent = mr.PDFContent;
                                        report.MergedDocumentType = mr.MergedDocumentType;
                                        report.CalculationID = nextTaxPeriod.TaxPeriodID;
                                        report.CalculationTypeID = mr.CalculationTypeID;
                                        report.MPath = mr.MPath;
                                    });

                                // Saved before the classifiers read newReport.MergedReportID.
                                await db.SaveChangesAsync();

                                foreach (var mrc in DatabaseSelector
                                             .SelectMergedReportClassifiersByMergedReport(db, mr.MergedReportID))
                                {
                                    var newClassifier =
                                        db.MergedReportClassifier.Create();
                                    // The ID argument here is the hash code of
                                    // MergedReportClassifierID.
                                    LogLogic.LogChange(
                                        db.TransactionID,
                                        newClassifier.MergedReportClassifierID.GetHashCode(),
                                        lockInfo.UserID, newClassifier,
                                        classifier =>
                                        {
                                            classifier.MergedReportID = newReport.MergedReportID;
                                            classifier.AssociatedCalculation = mrc.AssociatedCalculation;
                                            classifier.CalculationTypeID = mrc.CalculationTypeID;
                                        });
                                }
                            }
                        }

                        // The classifiers are saved after all reports.
                        await db.SaveChangesAsync();
                    }

                    #endregion
                }

                // When no next calculation exists, this save persists the approval of this header.
                await db.SaveChangesAsync();

                // Inform the users who submitted the calculation that it has been approved
                var thisUser = EnumerableFilter.FilterItem(
                    db.User,
                    lockInfo.UserID);
                // Every task header submitted for review or approval of this calculation is
                // answered and marked done. Headers with no sender are skipped entirely.
                var allMsgs = DatabaseSelector
                    .SelectTaskHeadersSubmittedForReviewOrApprovalByCalculation(
                        db, calcHeaderID);

                var recipients = new List<DataEntities.User>();
                var recipient = new DataEntities.User();
                foreach (var taskHeader in allMsgs)
                {
                    if (taskHeader.SenderID == null)
                        continue;

                    // The incoming message, when one was passed, is flagged read.
                    if (msg != null)
                    {
                        msg.IsRead = true;
                    }

                    recipient = await MessageLogic.GetUserWithNoOrFaultyEmailAddress(
                        db,
                        taskHeader.RecipientID);
                    if (recipient != null)
                    {
                        recipients.Add(recipient);
                    }

                    if (taskHeader.TaskHeaderID != taskHeaderID || msg == null)
                    {
                        // answer the first message of the task
                        var firstMessage = DatabaseSelector
                            .SelectTaskMessagesByTaskHeader(db, taskHeader.TaskHeaderID)
                            .Where(m => !m.ResponseTo.HasValue)
                            .FirstOrDefault();

                        // The subject is the task's AssociatedCalculation followed by " -
                        // Approved", and the text names the approving user.
                        var newMessage = new DataEntities.TaskMessage
                        {
                            RecipientID = taskHeader.SenderID.Value,
                            ResponseTo = firstMessage.TaskMessageID,
                            IsRead = true,
                            IsAutoGenerated = true,
                            Subject = taskHeader.AssociatedCalculation + " - Approved",
                            Text = "Approved by " + thisUser.FirstName + " " + thisUser.LastName
                        };

                        await MessageLogic.SendMessage(
                            db, taskHeader.TaskHeaderID, newMessage, null, lockInfo);
                    }
                    else
                    {
                        await MessageLogic.SendMessage(
                            db, taskHeader.TaskHeaderID, msg, attachments, lockInfo);
                    }

                    // Each answered task is marked done under the same lock.
                    await MessageLogic.MarkTaskAsDone(db, taskHeader.TaskHeaderID,
                        lockInfo);
                }

                // Runs after all saves and messages, with the next tax period ID, even when the
                // next calculation does not exist.
                await WorkbookLogic.UpdateAllCalcMappings(db, nextTaxPeriod.TaxPeriodID, lockInfo, null);

                // approve the related CFC calculations
                await CfcOperations.ApproveRelatedCfcCalculations(
                    db,
                    thisCTC.Id, lockInfo);

                // The same existence test on CreatedByUserID as above, written as > 0.
                if (nextCTC.CreatedByUserID > 0)
                {
                    await CfcOperations.CreateCfcCalculationsForCtcCalcHeaderIfNeeded(
                        db,
                        nextCTC.Id,
                        lockInfo);
                }

                // The next CTC is recalculated only when its tree has a limitation row.
                if (nextContainsLimitationRow)
                {
                    await CalculationLogic.CalculateCTC(db, nextCTC.Id, lockInfo);
                }
            }
            finally
            {
                // Unlock, unless told not to
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            return nextTaxPeriodID;
        }

        #endregion
    }
}
