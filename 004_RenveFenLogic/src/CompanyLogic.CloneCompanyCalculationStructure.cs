/*
 * Copies one company's latest calculation setup into one or more new companies, with or without
 * its values, while holding a lock and reporting progress on a wait-operation channel. Every
 * source record is read once up front: the calculation header, the CTC, DTC, RTC, RTL, GLR, DDT,
 * DISBS and CBC data, the merged reports and the workbook. Then one pass per new company recreates
 * these rows. Each pass keeps dictionaries from old IDs to new IDs, so later records such as
 * mappings can point at the copies made earlier in the same pass. After each company's rows are
 * saved, its mappings and calculations are rerun. A once-off lock is released at the end, even
 * when the copy fails.
 */
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Exceptions;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Cache;
using RenveFen.Logic.Global;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic {
    public static partial class CompanyLogic {

        /// <summary>
        /// Takes the lock first, refuses names already in use, loads the source data, then builds
        /// each new company in list order. Each company ends with a mapping update and CTC/DTC
        /// recalculation on its new calculation header. The includeValues argument is not read by
        /// this method. Because the lock is taken before the outer try, a failed GetLockOrFail
        /// skips the finally, and a once-off lock is not removed.
        /// </summary>
        public static async Task CloneCompanyCalculationStructure(IRenveFenDbContext db, Company sourceCompany, List<CompanyInfo> newCompanyDataList, bool includeValues, LockInfo lockInfo) {
            // Every progress message below goes through this channel, using the single waitTask
            // created once the step total is known.
            var channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try {
                // Names are lower-cased with the invariant culture on both sides, so "Acme" and
                // "ACME" count as the same company.
                var existingNames = (await DatabaseSelector.SelectAllCompanies(db)).Select(co => co.CompanyName.ToLowerInvariant()).ToList();
                foreach (var companyData in newCompanyDataList) {
                    // This check runs before any row is created, so a clash aborts the whole
                    // request with nothing written for any of the requested companies.
                    if (existingNames.Contains(companyData.Name.ToLowerInvariant())) {
                        throw new ValidationException(string.Format("There is already a company named: {0}", companyData.Name));
                    }
                }

                // The source company is reloaded from the database rather than taken from the
                // argument. Its tax jurisdiction, incorporation and classifier template IDs are
                // read from this copy when each new company is created.
                var company = await DatabaseSelector.SelectCompany(db, sourceCompany.Id);
                var taxYears = DatabaseSelector.SelectTaxYearsByCompany(db, sourceCompany.Id);
                var companyCurrencies = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, sourceCompany.Id);
                var incomeCategories = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, sourceCompany.Id);
                // The state looked up by the name "New" is given to every cloned calculation
                // header.
                var newState = DatabaseSelector.SelectCalculationStateByName(db, "New");
                // The total is 11 fixed gathering steps, plus 17 per new company, plus one per
                // source tax year per company. Example: 2 new companies and 3 source tax years
                // give 11 + 34 + 6 = 51. The loop reports up to 10 + 17 × 2 = 44, and the final
                // update jumps to 51.
                int totalSteps = 11 + newCompanyDataList.Count * 17 + newCompanyDataList.Count * taxYears.Count;
                var waitTask = new MeasuredWaitOperationTask(string.Format("Cloning {0} to {1} companies...", company.CompanyName, newCompanyDataList.Count), string.Empty, totalSteps, 0);
                await channel.SendUpdateAsync(waitTask);

                // Templates, groups and items belong to the source company and are loaded once.
                // Every iteration translates them into the new company through templateMap,
                // groupMap and itemMap.
                var templates = DatabaseSelector.SelectCalculationTemplatesByCompany(db, sourceCompany.Id);
                var calculationGroups = FetchHelper.SelectCalculationGroupsByCompany(db, sourceCompany.Id);
                FetchHelper.SelectCalculationGroupsWithNoForTemplateByCompany(db, sourceCompany.Id);
                var calculationItems = FetchHelper.SelectCalculationItemsByCompany(db, sourceCompany.Id);

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering CTC data...", 1));
                // The most recent calculation header of the source company is the one copied. Its
                // Id and TaxPeriodId drive every query that follows. The rest of the code reads
                // this header's properties, so a source company with no calculation header will
                // stop the copy there.
                var calcHeader = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, sourceCompany.Id);
                var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeader.Id);
                var cicRates = DatabaseSelector.SelectCICRatesByTaxPeriod(db, calcHeader.TaxPeriodId);
                var fixedRebates = DatabaseSelector.SelectFixedRebatesByCalculation(db, calcHeader.Id);
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
                EnumerableFilter.FilterItem(taxYears, taxPeriod.TaxYearID);

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering DTC data...", 2));
                // The Deferred Tax Calculation template is found by name. Its ID later decides
                // which source groups form the new DTC.
                var dtcTemplate = EnumerableFilter.FilterItem(templates, "Deferred Tax Calculation");
                var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeader.Id);
                var dtcMappings = DatabaseSelector.SelectDTCMappings(db, calcHeader.Id);
                // Opening balances come from the tax year of the source period. They are recreated
                // against the single new tax year by way of taxYearMap.
                var dtcOpeningBalances = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID);
                // A single DTFCA record is read for the calculation, and one copy of it is created
                // per new company.
                var dtfca = DatabaseSelector.SelectDTFCAByCalculation(db, calcHeader.Id);

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering RTC data...", 3));
                var rtcHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calcHeader.Id);
                var rtcItems = DatabaseSelector.SelectRTCItems(db, rtcHeader.RTCHeaderID);

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering RTL data...", 5));
                var rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
                db.RTLItem.Where(x => x.RTLHeaderID == rtlHeader.RTLHeaderID).ToList();
                var rtlObHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, sourceCompany.Id);
                DatabaseSelector.SelectRTLOBItems(db, rtlObHeader.RTLOBHeaderID);

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering GLR data...", 6));
                var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, sourceCompany.Id, taxPeriod.TaxPeriodID);
                var glrItems = DatabaseSelector.SelectGLRItems(db, glrHeader.GLRHeaderID);
                var glrMappings = DatabaseSelector.SelectGLRMappings(db, glrHeader.GLRHeaderID);

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering DDT data...", 7));
                var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, sourceCompany.Id, taxPeriod.TaxPeriodID);
                // Items and mappings are loaded eagerly with each view, so the per-company loops
                // walk these in-memory collections instead of querying again.
                var ddtViews = db.DDTView
                    .Include(x => x.DDTItem)
                    .Include(x => x.DDTMapping)
                    .Where(x => x.DDTHeaderID == ddtHeader.DDTHeaderID)
                    .ToList();

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering DISBS data...", 8));
                var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, sourceCompany.Id, taxPeriod.TaxPeriodID);
                // Split mappings and split mapping items are included as well, because each new
                // DISBS view rebuilds them with a map of its own.
                var disbsViews = db.DISBSView
                    .Include(x => x.DISBSItem)
                    .Include(x => x.DISBSMapping)
                    .Include(x => x.DISBSSplitMapping)
                    .Include(x => x.DISBSSplitMappingItem)
                    .Where(x => x.DISBSHeaderID == disbsHeader.DISBSHeaderID)
                    .ToList();

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering CBC data...", 9));
                var sourceCbc = DatabaseSelector.SelectCBCByTaxPeriod(db, taxPeriod.TaxPeriodID);
                var sourceCbcNote = DatabaseSelector.SelectCBCNoteByTaxYear(db, taxPeriod.TaxYearID);
                var mergedReports = await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID);
                // A CreatedByUserID of 0 is taken to mean there is no stored trial balance. Only a
                // real one is added to the merged reports. The selector is called a second time to
                // fetch the record that gets added.
                if ((await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID)).CreatedByUserID != 0) {
                    mergedReports.Add(await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID));
                }
                // Classifiers for all merged reports are collected into one list. When each report
                // is copied, they are filtered back down by MergedReportID.
                var classifiers = new List<MergedReportClassifier>();
                foreach (var mergedReport in mergedReports) {
                    classifiers.AddRange(DatabaseSelector.SelectMergedReportClassifiersByMergedReport(db, mergedReport.MergedReportID));
                }

                await channel.SendUpdateAsync(waitTask.UpdateTask("Gathering Workbook data...", 10));
                // The rendered workbook is fetched once and cloned into each new company's tax
                // period.
                var renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);
                var worksheetAttachments = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID);
                var worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID);

                // Each iteration builds one complete company. The source data above is shared and
                // read-only. All ID maps are created inside the loop, so nothing carries over from
                // one new company to the next.
                for (int index = 0; index < newCompanyDataList.Count; index++) {
                    // Each company gets 17 progress slots after the 10 gathering steps. Index 0
                    // reports 11 to 27, and index 1 reports 28 to 44.
                    int stepOffset = 10 + 17 * index;
                    var newCompanyData = newCompanyDataList[index];
                    // This starts as an empty header so it is still in scope after the try block.
                    // The recalculation calls that follow use the Id and TaxPeriodId of the header
                    // assigned inside it.
                    var newCalcHeader = new CalcHeader();
                    try {
                        List<int> calcGroupIDs;
                        // Automatic change detection and validation are turned off during the bulk
                        // inserts. The finally block turns both back on before the mapping update
                        // and recalculation, whether or not the inserts succeed.
                        db.Configuration.AutoDetectChangesEnabled = false;
                        db.Configuration.ValidateOnSaveEnabled = false;

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating ", newCompanyData.Name, " entity..."), stepOffset + 1));
                        var newCompany = CreateHelper.CreateCompany(db, newCompanyData.Name, sourceCompany.IsForConsolidation, sourceCompany.IsForeign, sourceCompany.IsDivision, null, null, 100m, newCompanyData.CompanyReference, sourceCompany.UseCBC, company.TaxJurisdictionID, company.IncorporatedInID, company.ClassifierTemplateID, sourceCompany.UseRoyalty, lockInfo, true);
                        var taxYearMap = new Dictionary<int, int?>();
                        // The newest source tax year by StartDate supplies the description, tax
                        // rate and DisplayOnly flag. First throws if the source company has no tax
                        // years.
                        var lastTaxYear = taxYears.OrderByDescending(x => x.StartDate).First();
                        // The new year starts on the first day of the requested start month and
                        // ends the day before its anniversary. A start on the 15th of March gives
                        // 1 March to the last day of February of the following year.
                        var startDate = new DateTime(newCompanyData.TaxPeriodStart.Year, newCompanyData.TaxPeriodStart.Month, 1);
                        var endDate = startDate.AddYears(1).AddDays(-1);
                        var newTaxYear = CreateHelper.CreateTaxYear(db, newCompany.CompanyID, lastTaxYear.Description, startDate, endDate, lastTaxYear.TaxRate, lastTaxYear.DisplayOnly, lockInfo, true);
                        // Every source tax year maps to the one new tax year. Opening balances
                        // from any of them therefore land in that year.
                        for (int yearIndex = 0; yearIndex < taxYears.Count; yearIndex++) {
                            taxYearMap[taxYears[yearIndex].TaxYearID] = newTaxYear.TaxYearID;
                        }
                        // Key 0 maps to null, following the same convention as the other maps
                        // below, where a missing ID read with GetValueOrDefault becomes 0.
                        taxYearMap[0] = null;

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating currency records for ", newCompanyData.Name, "..."), stepOffset + 3));
                        // The local currency is the first source currency with ChangeLC set, and
                        // the foreign one below is the first with ChangeFC. If no such row exists,
                        // reading CurrencyID from the null result throws.
                        var localCurrency = companyCurrencies.FirstOrDefault(ch => ch.ChangeLC);
                        CreateHelper.CreateCompanyCurrency(db, newCompany.CompanyID, 1, true, false, false, localCurrency.CurrencyID, null, null, localCurrency.SpotRate, true, lockInfo, true);
                        var foreignCurrency = companyCurrencies.FirstOrDefault(ch => ch.ChangeFC);
                        // The foreign currency row is created without a spot rate, unlike the
                        // local one, which keeps the source rate.
                        CreateHelper.CreateCompanyCurrency(db, newCompany.CompanyID, 2, false, true, false, foreignCurrency.CurrencyID, null, null, null, true, lockInfo, true);

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating income categories for ", newCompanyData.Name, "..."), stepOffset + 4));
                        var incomeCategoryMap = new Dictionary<int, int?>();
                        // Each income category is recreated, and its old ID is recorded against
                        // the new one. CTC, RTC, CIC rate and DISBS split rows look up their
                        // category here.
                        foreach (var incomeCategory in incomeCategories) {
                            var newIncomeCategory = CreateHelper.CreateCompanyIncomeCategory(db, newCompany.CompanyID, incomeCategory.CategoryCode, incomeCategory.CategoryDescription, incomeCategory.Sequence, incomeCategory.MineTypeID, incomeCategory.MineNumber, incomeCategory.IsNewMine, incomeCategory.IsIsolated, incomeCategory.IsRefined, lockInfo, true);
                            incomeCategoryMap[incomeCategory.CompanyIncomeCategoryID] = newIncomeCategory.CompanyIncomeCategoryID;
                        }
                        // Rows with no income category read key 0 through GetValueOrDefault and
                        // get null. Lookups that add .Value throw on such a row instead.
                        incomeCategoryMap[0] = null;

                        var templateMap = new Dictionary<int, int>();
                        foreach (var template in templates) {
                            // The Current Tax Liability and Royalty Tax Liability templates are
                            // left out here and copied later through
                            // TemplateLogic.CopyCalculationTemplates. Templates tied to a
                            // controlled foreign company are not copied at all, so they have no
                            // entry in templateMap.
                            if (template.TemplateName != "Current Tax Liability" && template.TemplateName != "Royalty Tax Liability" && !template.ControlledForeignCompanyId.HasValue) {
                                var newTemplate = CreateHelper.CreateCalculationTemplate(db, newCompany.CompanyID, template.TemplateName, template.Hidden, lockInfo, true);
                                templateMap[template.CalculationTemplateID] = newTemplate.CalculationTemplateID;
                            }
                        }
                        await TemplateLogic.CopyJournalTemplates(db, newCompany.CompanyID, sourceCompany.Id, lockInfo);

                        // The new period starts on the same first-of-month date as the new tax
                        // year, but its end date and rate come from the request, not from the tax
                        // year.
                        var newTaxPeriod = CreateHelper.CreateTaxPeriod(db, newTaxYear.TaxYearID, newCompanyData.TaxPeriodDescription, startDate, newCompanyData.TaxPeriodEnd, newCompanyData.TaxPeriodRate, lockInfo, true);
                        foreach (var cicRate in cicRates) {
                            // CIC rates are copied onto the new period. Each rate's income
                            // category must map to a real new category, because .Value throws on
                            // the null kept for key 0.
                            CreateHelper.CreateCICRate(db, newTaxPeriod.TaxPeriodID, incomeCategoryMap[cicRate.CompanyIncomeCategoryID].Value, cicRate.TaxRate, cicRate.GoldMiningTaxRate, lockInfo, false);
                        }
                        // Everything queued so far for this company is written before the
                        // calculation header and the rows that reference it are built.
                        await db.SaveChangesAsync();

                        // groupMap and itemMap are shared by every section of this iteration. They
                        // are passed to each _InsertCalculationGroupsAndItems call and to the CTL
                        // and RTL creation, so later lookups read the new IDs recorded there.
                        var groupMap = new Dictionary<int, int>();
                        // Key 0 maps to null, so a row whose CalculationItemID is null reads
                        // itemMap[0] through GetValueOrDefault and gets no item.
                        var itemMap = new Dictionary<long, long?> { [0L] = null };

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating CTC for ", newCompanyData.Name, "..."), stepOffset + 5));
                        // The copy keeps the source header's calculation type, belongs to the new
                        // company and period, and starts in the "New" state.
                        newCalcHeader = CreateHelper.CreateCalcHeader(db, calcHeader.CalculationTypeId, newCompany.CompanyID, newTaxPeriod.TaxPeriodID, newState.CalculationStateID, false, lockInfo, true);
                        CreateHelper.CreateTaxJournalHeader(db, newCalcHeader.Id, lockInfo, true);

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating CTC items for ", newCompanyData.Name, "..."), stepOffset + 6));
                        // Only the groups and items that the CTC rows actually use are created at
                        // this point.
                        calcGroupIDs = ctcItems.Select(ctci => ctci.CalculationGroupID).Distinct().ToList();
                        var calcItemIDs = ctcItems.Where(ctci => ctci.CalculationItemID.HasValue).Select(ctci => ctci.CalculationItemID.Value).Distinct().ToList();
                        _InsertCalculationGroupsAndItems(db, templateMap, calcGroupIDs, groupMap, calculationGroups, calcItemIDs, itemMap, calculationItems, lockInfo);
                        var ctcItemMap = new Dictionary<long, long>();
                        // Each CTC item is recreated with its group, item and income category
                        // translated, and its values are copied. ctcItemMap is what the DTC
                        // mappings, DISBS mappings and CTC worksheet mappings later translate
                        // through.
                        foreach (var ctcItem in ctcItems) {
                            var newCtcItem = CreateHelper.CreateCTCItem(db, newCalcHeader.Id, groupMap[ctcItem.CalculationGroupID], itemMap[ctcItem.CalculationItemID.GetValueOrDefault()], incomeCategoryMap[ctcItem.CompanyIncomeCategoryID.GetValueOrDefault()], ctcItem.CalculationValue, ctcItem.FCCalculationValue, ctcItem.Destination, lockInfo, true);
                            ctcItemMap[ctcItem.CTCItemID] = newCtcItem.CTCItemID;
                        }
                        foreach (var fixedRebate in fixedRebates) {
                            // Fixed rebates need a real item. itemMap[...].Value throws if the
                            // rebate's item mapped to null.
                            CreateHelper.CreateFixedRebate(db, newCalcHeader.Id, itemMap[fixedRebate.CalculationItemID].Value, fixedRebate.Percentage, lockInfo, false);
                        }

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating DTC template for ", newCompanyData.Name, "..."), stepOffset + 7));
                        // The DTC groups are all source groups of the Deferred Tax Calculation
                        // template, not only those used by DTC rows. The items are the union of
                        // those named by opening balances and by DTC items.
                        calcGroupIDs = EnumerableFilter.FilterByTemplate(calculationGroups, dtcTemplate.CalculationTemplateID).Select(dtcob => dtcob.CalculationGroupID).Distinct().ToList();
                        calcItemIDs = dtcOpeningBalances.Where(dtcob => dtcob.CalculationItemID.HasValue).Select(dtcob => dtcob.CalculationItemID.Value).Distinct().ToList();
                        calcItemIDs.AddRange(dtcItems.Where(dtci => dtci.CalculationItemID.HasValue).Select(dtci => dtci.CalculationItemID.Value));
                        // Distinct runs again because the AddRange can repeat IDs already taken
                        // from the opening balances.
                        calcItemIDs = calcItemIDs.Distinct().ToList();
                        _InsertCalculationGroupsAndItems(db, templateMap, calcGroupIDs, groupMap, calculationGroups, calcItemIDs, itemMap, calculationItems, lockInfo);

                        var openingBalancesByKey = new Dictionary<string, DTCOpeningBalance>();
                        // Opening balances are recreated in the new tax year through taxYearMap.
                        // Any balance that has an item is also indexed by "GroupCode|DisplayText",
                        // for example "G1|Buildings", so DTC items can find their balance by text
                        // instead of by ID. If two balances share a key, the later one wins.
                        foreach (var openingBalance in dtcOpeningBalances) {
                            var newOpeningBalance = CreateHelper.CreateDTCOpeningBalance(db, taxYearMap[openingBalance.TaxYearID].Value, groupMap[openingBalance.CalculationGroupID], itemMap[openingBalance.CalculationItemID.GetValueOrDefault()], openingBalance.OpeningCA, openingBalance.FCOpeningCA, openingBalance.OpeningTB, openingBalance.FCOpeningTB, openingBalance.OpeningRate, openingBalance.IsNonMonetary, lockInfo, false);
                            if (openingBalance.CalculationItemID.HasValue) {
                                var calcGroup = EnumerableFilter.FilterItem(calculationGroups, openingBalance.CalculationGroupID);
                                var calcItem = EnumerableFilter.FilterItem(calculationItems, openingBalance.CalculationItemID);
                                openingBalancesByKey[string.Concat(calcGroup.GroupCode, "|", calcItem.DisplayText)] = newOpeningBalance;
                            }
                        }

                        var dtcItemMap = new Dictionary<long, long>();
                        // This first pass creates only unlinked DTC items. Their new IDs are then
                        // in dtcItemMap when the second pass creates linked items that point at
                        // them.
                        foreach (var dtcItem in dtcItems) {
                            if (!dtcItem.LinkedDTCItemID.HasValue) {
                                // When no opening balance matches, this empty balance supplies the
                                // opening figures, so they keep the defaults of a new
                                // DTCOpeningBalance.
                                var openingBalance = new DTCOpeningBalance();
                                if (dtcItem.CalculationItemID.HasValue) {
                                    var calcGroup = EnumerableFilter.FilterItem(calculationGroups, dtcItem.CalculationGroupID);
                                    var calcItem = EnumerableFilter.FilterItem(calculationItems, dtcItem.CalculationItemID);
                                    string key = string.Concat(calcGroup.GroupCode, "|", calcItem.DisplayText);
                                    if (openingBalancesByKey.ContainsKey(key)) {
                                        openingBalance = openingBalancesByKey[key];
                                    }
                                }
                                // Closing CA and TB come from the source item. The opening CA, TB
                                // and rate come from the matched balance, and that same opening
                                // rate fills every rate argument. IsNonMonetary is taken from the
                                // opening balance on this pass.
                                var newDtcItem = CreateHelper.CreateDTCItem(db, newCalcHeader.Id, groupMap[dtcItem.CalculationGroupID], itemMap[dtcItem.CalculationItemID.GetValueOrDefault()], null, dtcItem.ClosingCA, dtcItem.ClosingTB, openingBalance.OpeningRate, openingBalance.OpeningCA, openingBalance.OpeningTB, openingBalance.OpeningRate, dtcItem.ClosingCA, dtcItem.ClosingTB, openingBalance.OpeningRate, openingBalance.OpeningCA, openingBalance.OpeningTB, openingBalance.OpeningRate, dtcItem.DefaultJournal, openingBalance.IsNonMonetary, dtcItem.FCClosingCA, dtcItem.FCClosingTB, openingBalance.FCOpeningCA, openingBalance.FCOpeningTB, dtcItem.FCClosingCA, dtcItem.FCClosingTB, openingBalance.FCOpeningCA, openingBalance.FCOpeningTB, lockInfo, true);
                                // After creation, both the opening and the closing rate are set
                                // again to the balance's opening rate.
                                newDtcItem.OpeningRate = openingBalance.OpeningRate;
                                newDtcItem.ClosingRate = openingBalance.OpeningRate;
                                dtcItemMap[dtcItem.DTCItemID] = newDtcItem.DTCItemID;
                            }
                        }
                        // The second pass creates linked items. dtcItemMap must already hold the
                        // link target, so a target that is itself linked is found only if it was
                        // created earlier in this pass.
                        foreach (var dtcItem in dtcItems) {
                            if (dtcItem.LinkedDTCItemID.HasValue) {
                                var openingBalance = new DTCOpeningBalance();
                                if (dtcItem.CalculationItemID.HasValue) {
                                    var calcGroup = EnumerableFilter.FilterItem(calculationGroups, dtcItem.CalculationGroupID);
                                    var calcItem = EnumerableFilter.FilterItem(calculationItems, dtcItem.CalculationItemID);
                                    string key = string.Concat(calcGroup.GroupCode, "|", calcItem.DisplayText);
                                    if (openingBalancesByKey.ContainsKey(key)) {
                                        openingBalance = openingBalancesByKey[key];
                                    }
                                }
                                // Same argument pattern as the unlinked case, except that the
                                // translated link ID is passed and IsNonMonetary comes from the
                                // source DTC item rather than the opening balance.
                                var newDtcItem = CreateHelper.CreateDTCItem(db, newCalcHeader.Id, groupMap[dtcItem.CalculationGroupID], itemMap[dtcItem.CalculationItemID.GetValueOrDefault()], dtcItemMap[dtcItem.LinkedDTCItemID.Value], dtcItem.ClosingCA, dtcItem.ClosingTB, openingBalance.OpeningRate, openingBalance.OpeningCA, openingBalance.OpeningTB, openingBalance.OpeningRate, dtcItem.ClosingCA, dtcItem.ClosingTB, openingBalance.OpeningRate, openingBalance.OpeningCA, openingBalance.OpeningTB, openingBalance.OpeningRate, dtcItem.DefaultJournal, dtcItem.IsNonMonetary, dtcItem.FCClosingCA, dtcItem.FCClosingTB, openingBalance.FCOpeningCA, openingBalance.FCOpeningTB, dtcItem.FCClosingCA, dtcItem.FCClosingTB, openingBalance.FCOpeningCA, openingBalance.FCOpeningTB, lockInfo, true);
                                newDtcItem.OpeningRate = openingBalance.OpeningRate;
                                newDtcItem.ClosingRate = openingBalance.OpeningRate;
                                dtcItemMap[dtcItem.DTCItemID] = newDtcItem.DTCItemID;
                            }
                        }
                        // The DTFCA's group must already be in groupMap; if it is missing, the
                        // lookup throws.
                        CreateHelper.CreateDTFCA(db, newCalcHeader.Id, groupMap[dtfca.CalculationGroupID], dtfca.Value, dtfca.VAValue, lockInfo, true);
                        foreach (var dtcMapping in dtcMappings) {
                            // Each DTC mapping joins a new DTC item to a new CTC item. Both source
                            // IDs must have been copied in this iteration.
                            CreateHelper.CreateDTCMapping(db, newCalcHeader.Id, dtcItemMap[dtcMapping.DTCItemID], ctcItemMap[dtcMapping.CTCItemID], lockInfo, false);
                        }

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating CTL template for ", newCompanyData.Name, "..."), stepOffset + 8));
                        // The latest source tax period by EndDate acts as the previous period for
                        // the CTL and RTL creation. An empty TaxPeriod is used when the source has
                        // no periods.
                        var sourceTaxPeriods = FetchHelper.SelectTaxPeriodsByCompany(db, sourceCompany.Id);
                        var previousTaxPeriod = new TaxPeriod();
                        if (sourceTaxPeriods.Count > 0) {
                            previousTaxPeriod = sourceTaxPeriods.OrderByDescending(tp => tp.EndDate).First();
                        }
                        // One comment helper is shared by the CTL and RTL creation calls.
                        var commentHelper = new CommentItemRollforwardHelper();
                        // The Current Tax Liability template, left out of the first template copy,
                        // is copied here before the CTL calculation is built from it.
                        await TemplateLogic.CopyCalculationTemplates(db, newCompany.CompanyID, sourceCompany.Id, lockInfo, false, "Current Tax Liability", true);
                        // These are re-read after the Current Tax Liability template has been
                        // copied, and again after the Royalty Tax Liability template for the RTL call.
                        var newTemplates = DatabaseSelector.SelectCalculationTemplatesByCompany(db, newCompany.CompanyID);
                        var newGroups = FetchHelper.SelectCalculationGroupsByCompany(db, newCompany.CompanyID);
                        var newItems = FetchHelper.SelectCalculationItemsByCompany(db, newCompany.CompanyID);
                        await CalculationLogic.CreateCTLCalculation(db, 0, newCompany.CompanyID, newTaxYear, newTemplates, newGroups, newItems, previousTaxPeriod, newTaxPeriod, groupMap, itemMap, commentHelper, lockInfo);

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating RTC template for ", newCompanyData.Name, "..."), stepOffset + 9));
                        var newRtcHeader = new RTCHeader();
                        var rtcItemMap = new Dictionary<long, long>();
                        // RTC groups are picked by a GroupCode starting with "RTC", together with
                        // every source item in those groups.
                        calcGroupIDs = calculationGroups.Where(x => x.GroupCode.StartsWith("RTC")).Select(x => x.CalculationGroupID).ToList();
                        calcItemIDs = calculationItems.Where(x => calcGroupIDs.Contains(x.CalculationGroupID)).Select(x => x.CalculationItemID).ToList();
                        _InsertCalculationGroupsAndItems(db, templateMap, calcGroupIDs, groupMap, calculationGroups, calcItemIDs, itemMap, calculationItems, lockInfo);
                        // The Royalty Tax Liability template is copied, and the new company's
                        // templates, groups and items are re-read so the RTL calculation sees it.
                        await TemplateLogic.CopyCalculationTemplates(db, newCompany.CompanyID, sourceCompany.Id, lockInfo, false, "Royalty Tax Liability", true);
                        newTemplates = DatabaseSelector.SelectCalculationTemplatesByCompany(db, newCompany.CompanyID);
                        newGroups = FetchHelper.SelectCalculationGroupsByCompany(db, newCompany.CompanyID);
                        newItems = FetchHelper.SelectCalculationItemsByCompany(db, newCompany.CompanyID);
                        await CalculationLogic.CreateRtlCalculation(db, 0, newCompany, newCompany.CompanyID, newTaxPeriod, newTemplates, newGroups, newItems, groupMap, itemMap, previousTaxPeriod, commentHelper, lockInfo);
                        // The RTC header and items are copied only when the source has a stored
                        // RTC header, marked by a CreatedByUserID other than 0. Otherwise
                        // newRtcHeader stays empty, and the RTCH worksheet mappings below receive
                        // its default RTCHeaderID.
                        if (rtcHeader.CreatedByUserID != 0) {
                            newRtcHeader = CreateHelper.CreateRTCHeader(db, newCalcHeader.Id, rtcHeader.RoyaltyPctExclMinRefined, rtcHeader.RoyaltyPctExclMinUnrefined, rtcHeader.RoyaltyPctRefined, rtcHeader.RoyaltyPctUnrefined, rtcHeader.TransitionalCreditRefined, rtcHeader.TransitionalCreditUnrefined, rtcHeader.RoyaltyRefined, rtcHeader.RoyaltyUnrefined, lockInfo, true);
                            _InsertCalculationGroupsAndItems(db, templateMap, calcGroupIDs, groupMap, calculationGroups, calcItemIDs, itemMap, calculationItems, lockInfo);
                            foreach (var rtcItem in rtcItems) {
                                // RTC items translate their group, item and income category the
                                // same way CTC items do. rtcItemMap feeds the RTC worksheet
                                // mappings.
                                var newRtcItem = CreateHelper.CreateRTCItem(db, newRtcHeader.RTCHeaderID, groupMap[rtcItem.CalculationGroupID], itemMap[rtcItem.CalculationItemID.GetValueOrDefault()], incomeCategoryMap[rtcItem.CompanyIncomeCategoryID.GetValueOrDefault()], rtcItem.CalculationValue, lockInfo, true);
                                rtcItemMap[rtcItem.RTCItemID] = newRtcItem.RTCItemID;
                            }
                        }

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating DDT template for ", newCompanyData.Name, "..."), stepOffset + 9));
                        // DDT item IDs are mapped separately for each source view, keyed by the
                        // view objects in ddtViews. GLR mappings later find the right inner map by
                        // searching those same objects.
                        var ddtItemMaps = new Dictionary<DDTView, Dictionary<long, long>>();
                        var newDdtHeader = CreateHelper.CreateDDTHeader(db, newCompany.CompanyID, newTaxPeriod.TaxPeriodID, lockInfo, true);
                        foreach (var ddtView in ddtViews) {
                            ddtItemMaps[ddtView] = new Dictionary<long, long>();
                            calcGroupIDs = ddtView.DDTItem.Select(ddti => ddti.CalculationGroupID).Distinct().ToList();
                            calcItemIDs = ddtView.DDTItem.Select(ddti => ddti.CalculationItemID).Distinct().ToList();
                            _InsertCalculationGroupsAndItems(db, templateMap, calcGroupIDs, groupMap, calculationGroups, calcItemIDs, itemMap, calculationItems, lockInfo);
                            // The view is saved right away so that DDTViewID holds the stored key
                            // before its items are created against it.
                            var newDdtView = db.DDTView.Create();
                            newDdtView.DDTHeaderID = newDdtHeader.DDTHeaderID;
                            newDdtView.Name = ddtView.Name;
                            newDdtView.UseForJournals = ddtView.UseForJournals;
                            db.DDTView.Add(newDdtView);
                            await db.SaveChangesAsync();
                            foreach (var ddtItem in ddtView.DDTItem) {
                                // DDT items use their CalculationItemID directly, and the mapped
                                // item must not be null, or .Value throws.
                                var newDdtItem = CreateHelper.CreateDDTItem(db, newDdtView.DDTViewID, groupMap[ddtItem.CalculationGroupID], itemMap[ddtItem.CalculationItemID].Value, ddtItem.CurrentYearValue, ddtItem.PreviousYearValue, ddtItem.FCCurrentYearValue, ddtItem.FCPreviousYearValue, lockInfo, true);
                                ddtItemMaps[ddtView][ddtItem.DDTItemID] = newDdtItem.DDTItemID;
                            }
                            // Only mappings that reference a DTC item are copied. They pair the
                            // new DTC item with the new DDT item from this view's map.
                            foreach (var ddtMapping in ddtView.DDTMapping.Where(x => x.DTCItemID.HasValue)) {
                                CreateHelper.CreateDDTMapping(db, newDdtView.DDTViewID, dtcItemMap[ddtMapping.DTCItemID.Value], ddtItemMaps[ddtView][ddtMapping.DDTItemID], lockInfo, false);
                            }
                        }

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating DISBS template for ", newCompanyData.Name, "..."), stepOffset + 10));
                        var newDisbsHeader = CreateHelper.CreateDISBSHeader(db, newCompany.CompanyID, newTaxPeriod.TaxPeriodID, lockInfo, true);
                        await db.SaveChangesAsync(); // the new row's ID is read below
                        var disbsItemMaps = new Dictionary<DISBSView, Dictionary<long, long>>();
                        // DISBS views follow the DDT pattern: the groups and items are created,
                        // the view is saved for its key, then its items and CTC mappings are
                        // copied.
                        foreach (var disbsView in disbsViews) {
                            disbsItemMaps[disbsView] = new Dictionary<long, long>();
                            calcGroupIDs = disbsView.DISBSItem.Select(disbsi => disbsi.CalculationGroupID).Distinct().ToList();
                            calcItemIDs = disbsView.DISBSItem.Select(disbsi => disbsi.CalculationItemID).Distinct().ToList();
                            _InsertCalculationGroupsAndItems(db, templateMap, calcGroupIDs, groupMap, calculationGroups, calcItemIDs, itemMap, calculationItems, lockInfo);
                            var newDisbsView = db.DISBSView.Create();
                            newDisbsView.DISBSHeaderID = newDisbsHeader.DISBSHeaderID;
                            newDisbsView.Name = disbsView.Name;
                            newDisbsView.UseForJournals = disbsView.UseForJournals;
                            db.DISBSView.Add(newDisbsView);
                            await db.SaveChangesAsync();
                            foreach (var disbsItem in disbsView.DISBSItem) {
                                var newDisbsItem = CreateHelper.CreateDISBSItem(db, newDisbsView.DISBSViewID, groupMap[disbsItem.CalculationGroupID], itemMap[disbsItem.CalculationItemID].Value, disbsItem.CurrentYearValue, disbsItem.PreviousYearValue, disbsItem.FCCurrentYearValue, disbsItem.FCPreviousYearValue, lockInfo, true);
                                disbsItemMaps[disbsView][disbsItem.DISBSItemID] = newDisbsItem.DISBSItemID;
                            }
                            foreach (var disbsMapping in disbsView.DISBSMapping.Where(x => x.CTCItemID.HasValue)) {
                                CreateHelper.CreateDISBSMapping(db, newDisbsView.DISBSViewID, ctcItemMap[disbsMapping.CTCItemID.Value], disbsItemMaps[disbsView][disbsMapping.DISBSItemID], lockInfo, false);
                            }
                            // Split mapping items get new IDs first. The split mappings then point
                            // at them and at the new income categories, which must not be null.
                            var splitItemMap = new Dictionary<int, int>();
                            foreach (var splitItem in disbsView.DISBSSplitMappingItem) {
                                var newSplitItem = CreateHelper.CreateDISBSSplitMappingItem(db, newDisbsView.DISBSViewID, splitItem.Description, splitItem.Sequence, lockInfo, true);
                                splitItemMap[splitItem.DISBSSplitMappingItemID] = newSplitItem.DISBSSplitMappingItemID;
                            }
                            foreach (var splitMapping in disbsView.DISBSSplitMapping) {
                                CreateHelper.CreateDISBSSplitMapping(db, newDisbsView.DISBSViewID, splitItemMap[splitMapping.DISBSSplitMappingItemID], incomeCategoryMap[splitMapping.CompanyIncomeCategoryID].Value, lockInfo, false);
                            }
                        }

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating GLR template for ", newCompanyData.Name, "..."), stepOffset + 11));
                        var newGlrHeader = CreateHelper.CreateGLRHeader(db, newCompany.CompanyID, newTaxPeriod.TaxPeriodID, lockInfo, true);
                        var glrItemMap = new Dictionary<long, long>();
                        // GLR items keep account, description, amounts and sequence. glrItemMap
                        // feeds the GLR mappings below and the GLR worksheet mappings.
                        foreach (var glrItem in glrItems) {
                            var newGlrItem = CreateHelper.CreateGLRItem(db, newGlrHeader.GLRHeaderID, glrItem.AccountNumber, glrItem.Description, glrItem.OriginalAmount, glrItem.CurrentAmount, glrItem.FCOriginalAmount, glrItem.FCCurrentAmount, glrItem.CapturedAmount, glrItem.FCCapturedAmount, glrItem.Sequence, lockInfo, true);
                            glrItemMap[glrItem.GLRItemID] = newGlrItem.GLRItemID;
                        }
                        // A GLR mapping targets either a DISBS item or a DDT item. Single finds
                        // the source view that owns that item and throws unless exactly one view
                        // does. The branch for no DISBS item reads DDTItemID.Value.
                        foreach (var glrMapping in glrMappings) {
                            if (glrMapping.DISBSItemID.HasValue) {
                                var sourceDisbsView = disbsViews.Single(x => x.DISBSItem.Any(it => it.DISBSItemID == glrMapping.DISBSItemID));
                                CreateHelper.CreateGLRMapping(db, newGlrHeader.GLRHeaderID, glrItemMap[glrMapping.GLRItemID], disbsItemMaps[sourceDisbsView][glrMapping.DISBSItemID.Value], null, lockInfo, false);
                            } else {
                                var sourceDdtView = ddtViews.Single(x => x.DDTItem.Any(it => it.DDTItemID == glrMapping.DDTItemID));
                                CreateHelper.CreateGLRMapping(db, newGlrHeader.GLRHeaderID, glrItemMap[glrMapping.GLRItemID], null, ddtItemMaps[sourceDdtView][glrMapping.DDTItemID.Value], lockInfo, false);
                            }
                        }
                        await db.SaveChangesAsync();

                        var newCbc = new CBC();
                        // CBC figures and the tax-year CBC note are copied only when the source
                        // period has a stored CBC. Otherwise newCbc stays empty, and CBC worksheet
                        // mappings get its default CBCID.
                        if (sourceCbc.CreatedByUserID != 0) {
                            newCbc = CreateHelper.CreateCBC(db, newTaxPeriod.TaxPeriodID, sourceCbc.AllowEdit, sourceCbc.UnrelatedParty, sourceCbc.RelatedParty, sourceCbc.ProfitBeforeTax, sourceCbc.IncomeTaxPaid, sourceCbc.IncomeTaxAccrued, sourceCbc.StatedCapital, sourceCbc.AccumulatedEarnings, sourceCbc.NumberOfEmployees, sourceCbc.TangibleAssets, lockInfo, true);
                            CreateHelper.CreateCBCNote(db, newTaxYear.TaxYearID, sourceCbcNote.Note, lockInfo, true);
                        }

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating new workbook for ", newCompanyData.Name, "..."), stepOffset + 12));
                        // The source period's rendered workbook is cloned into the new period for
                        // the lock holder's user ID.
                        await db.WorkbookCache.CloneWorkbookToNewPeriod("TP", newTaxPeriod.TaxPeriodID, lockInfo.UserID, renderedWorkbook);
                        foreach (var attachment in worksheetAttachments) {
                            CreateHelper.CreateWorksheetAttachment(db, "TP", newTaxPeriod.TaxPeriodID, attachment.Sequence, attachment.FileName, attachment.DefinedName, attachment.Attachment, lockInfo, false);
                        }
                        foreach (var mergedReport in mergedReports) {
                            // Merged reports are copied onto the new period. A report that had a
                            // version restarts at version 1, and one without stays null.
                            var newMergedReport = CreateHelper.CreateMergedReport(db, newCompany.CompanyID, "TP", newTaxPeriod.TaxPeriodID, mergedReport.WorksheetRow, mergedReport.Version.HasValue ? (int?)1 : null, mergedReport.OriginalFile, mergedReport.SelectedColumns, mergedReport.ColumnTypes, mergedReport.Designators, mergedReport.SelectedRows, mergedReport.KeyColumn, lockInfo, true);
                            foreach (var classifier in EnumerableFilter.FilterByMergedReport(classifiers, mergedReport.MergedReportID)) {
                                CreateHelper.CreateMergedReportClassifier(db, newCompany.CompanyID, newMergedReport.MergedReportID, classifier.KeyValue, classifier.ClassifierID, lockInfo, false);
                            }
                        }
                        await db.SaveChangesAsync();

                        await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Creating workbook mappings for ", newCompanyData.Name, "..."), stepOffset + 13));
                        // Worksheet mappings are first sorted into buckets by the type decoded
                        // from ItemType. Mappings of any other type are dropped.
                        var mappingsByType = new Dictionary<string, List<WorksheetMapping>> {
                            { "CTC", new List<WorksheetMapping>() },
                            { "RTC", new List<WorksheetMapping>() },
                            { "RTCH", new List<WorksheetMapping>() },
                            { "DTC", new List<WorksheetMapping>() },
                            { "CTL", new List<WorksheetMapping>() },
                            { "RTL", new List<WorksheetMapping>() },
                            { "DISBS", new List<WorksheetMapping>() },
                            { "GLR", new List<WorksheetMapping>() },
                            { "CBC", new List<WorksheetMapping>() }
                        };
                        foreach (var mapping in worksheetMappings) {
                            // Only the first element of the decoded ItemType tuple is used to
                            // choose a bucket.
                            switch (SelectHelper.DecodeTag(mapping.ItemType).Item1) {
                                case "CTC":
                                    mappingsByType["CTC"].Add(mapping);
                                    break;
                                case "RTC":
                                    mappingsByType["RTC"].Add(mapping);
                                    break;
                                case "RTCH":
                                    mappingsByType["RTCH"].Add(mapping);
                                    break;
                                case "DTC":
                                    mappingsByType["DTC"].Add(mapping);
                                    break;
                                case "CTL":
                                    mappingsByType["CTL"].Add(mapping);
                                    break;
                                case "RTL":
                                    mappingsByType["RTL"].Add(mapping);
                                    break;
                                case "DISBS":
                                    mappingsByType["DISBS"].Add(mapping);
                                    break;
                                case "GLR":
                                    mappingsByType["GLR"].Add(mapping);
                                    break;
                                case "CBC":
                                    mappingsByType["CBC"].Add(mapping);
                                    break;
                            }
                        }
                        // Each bucket's ItemID is translated through the map of its section. A
                        // mapping whose item was not copied in this iteration is skipped. RTCH and
                        // CBC mappings all point at the single new RTC header or CBC row. The CTL
                        // and RTL buckets have no case here, so none of their rows are written.
                        foreach (var pair in mappingsByType) {
                            switch (pair.Key) {
                                case "CTC":
                                    foreach (var mapping in pair.Value) {
                                        if (ctcItemMap.ContainsKey(mapping.ItemID)) {
                                            CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, ctcItemMap[mapping.ItemID], mapping.SignChange, mapping.Percentage, lockInfo, false);
                                        }
                                    }
                                    break;
                                case "RTC":
                                    foreach (var mapping in pair.Value) {
                                        if (rtcItemMap.ContainsKey(mapping.ItemID)) {
                                            CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, rtcItemMap[mapping.ItemID], mapping.SignChange, mapping.Percentage, lockInfo, false);
                                        }
                                    }
                                    break;
                                case "RTCH":
                                    foreach (var mapping in pair.Value) {
                                        CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, newRtcHeader.RTCHeaderID, mapping.SignChange, mapping.Percentage, lockInfo, false);
                                    }
                                    break;
                                case "DTC":
                                    foreach (var mapping in pair.Value) {
                                        if (dtcItemMap.ContainsKey(mapping.ItemID)) {
                                            CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, dtcItemMap[mapping.ItemID], mapping.SignChange, mapping.Percentage, lockInfo, false);
                                        }
                                    }
                                    break;
                                case "DISBS":
                                    foreach (var mapping in pair.Value) {
                                        // The item is looked up across every view's map, and then
                                        // the owning source view is found so the right inner map
                                        // can translate it.
                                        if (disbsItemMaps.Values.SelectMany(x => x.Keys).Contains(mapping.ItemID)) {
                                            var sourceDisbsView = disbsViews.Single(x => x.DISBSItem.Any(it => it.DISBSItemID == mapping.ItemID));
                                            CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, disbsItemMaps[sourceDisbsView][mapping.ItemID], mapping.SignChange, mapping.Percentage, lockInfo, false);
                                        }
                                    }
                                    break;
                                case "GLR":
                                    foreach (var mapping in pair.Value) {
                                        if (glrItemMap.ContainsKey(mapping.ItemID)) {
                                            CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, glrItemMap[mapping.ItemID], mapping.SignChange, mapping.Percentage, lockInfo, false);
                                        }
                                    }
                                    break;
                                case "CBC":
                                    foreach (var mapping in pair.Value) {
                                        CreateHelper.CreateWorksheetMapping(db, "TP", newTaxPeriod.TaxPeriodID, mapping.WorksheetRow, mapping.ItemType, newCbc.CBCID, mapping.SignChange, mapping.Percentage, lockInfo, false);
                                    }
                                    break;
                            }
                        }
                        // This last save writes the worksheet mappings while change detection is
                        // still off. The recalculation calls below run with it on again.
                        await db.SaveChangesAsync();
                    } finally {
                        // Restoring both settings here means a failure while building one company
                        // does not leave the context in bulk-insert mode for the caller.
                        db.Configuration.AutoDetectChangesEnabled = true;
                        db.Configuration.ValidateOnSaveEnabled = true;
                    }

                    await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Updating all mappings for ", newCompanyData.Name, "..."), stepOffset + 14));
                    // The wait task is made the ambient parent while the mapping update and
                    // recalculations run, and it is cleared once DTC has been recalculated.
                    WaitOperationUpdateChannel.SetAmbientParentTask(waitTask);
                    // Mappings are refreshed for the new tax period before the CTC, DTC journal
                    // and DTC calculations, which run in that order against the new header.
                    await WorkbookLogic.UpdateAllCalcMappings(db, newCalcHeader.TaxPeriodId, lockInfo, null);
                    await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Recalculating CTC for ", newCompanyData.Name, "..."), stepOffset + 15));
                    await CalculationLogic.CalculateCTC(db, newCalcHeader.Id, lockInfo);
                    await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Calculating DTC Journals for ", newCompanyData.Name, "..."), stepOffset + 16));
                    await CalculationLogic.CalculateAllDTCJournals(db, newCalcHeader.Id, lockInfo);
                    await channel.SendUpdateAsync(waitTask.UpdateTask(string.Concat("Recalculating DTC for ", newCompanyData.Name, "..."), stepOffset + 17));
                    await CalculationLogic.CalculateDTC(db, newCalcHeader.Id, lockInfo);
                    WaitOperationUpdateChannel.ClearAmbientParentTask();
                }

                // Progress is set straight to the total, which also covers the per-tax-year share
                // of steps, before a final save.
                await channel.SendUpdateAsync(waitTask.UpdateTask("Updating database...", totalSteps));
                await db.SaveChangesAsync();
            } finally {
                // A once-off lock is removed whether the copy succeeded or threw. Any other lock
                // is left for the caller.
                if (lockInfo.OnceOff) {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
