/*
 * Copies a source company's most recent calculation, with everything it depends on, into one or
 * more new companies while a screen lock is held. All source data is read once up front: tax
 * years, currencies, income categories, templates, groups and items, the last calculation header
 * with its CTC, DTC, RTC, CTL, RTL, DDT, DISBS, GLR and CBC rows, and the worksheet reports,
 * attachments and mappings. For each new company the same rows are recreated, and dictionaries map
 * each source ID to its new ID so that child rows can point at the copies. EF change detection and
 * validation are off during the copy and are switched back on in a finally block; after that the
 * calculations for the new period are run. The outer finally removes the lock only when it is a
 * once-off lock.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities.Exceptions;
using RenveFen.Tracer.Serilog.Adapters;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

#endregion

namespace RenveFen.Logic
{
	public static partial class CompanyLogic
	{
		/// <summary>
		/// Each CompanyInfo supplies a new company's name, reference and first tax period: start,
		/// description, end and rate. GenCTL_RTLCalcs decides whether the RTL and CTL calculations
		/// run after each copy. sourceCompany gives the ID to copy from and several flags that are
		/// copied as they are.
		/// </summary>
		[TraceContextExcludeParameter("lockInfo")]
		public static async Task AddCompaniesAndCalculations(IRenveFenDbContext db, Company sourceCompany, List<CompanyInfo> newCompanyDataList, bool GenCTL_RTLCalcs, LockInfo lockInfo)
		{
			// The lock is taken before the try block. If taking it fails, the finally that removes
			// once-off locks is never reached.
			await AccessLogic.GetLockOrFail(db, lockInfo);
			try
			{
				// Names are lower-cased with the invariant culture, so the check ignores case:
				// "Alpha Ltd" and "ALPHA LTD" count as the same name.
				List<string> existingCompanyNames = (await db.SelectAllCompanies()).Select(co => co.CompanyName.ToLowerInvariant()).ToList();
				// Every requested name is checked before anything is created, so one clash aborts
				// the whole batch before any row is written.
				foreach (var newCompanyData in newCompanyDataList)
				{
					// Throw exceptions if the user attempts to add a company with an existing company name
					if (existingCompanyNames.Contains(newCompanyData.Name.ToLowerInvariant()))
					{
						throw new ValidationException($"There is already a company named: {newCompanyData.Name}");
					}
				}

				// The company is reloaded from the database because its TaxJurisdictionID,
				// IncorporatedInID and ClassifierTemplateID are read from this row, while the
				// other flags come from the passed-in sourceCompany.
				var selectedSourceCompany = await db.SelectCompany(sourceCompany.Id);

				// These source lists are read once, outside the per-company loop, and every new
				// company is built from the same snapshot.
				var sourceCompanyTaxYears = db.SelectTaxYearsByCompany(sourceCompany.Id);
				var sourceCompanyCompanyCurrencies = await db.SelectCompanyCurrenciesByCompany(sourceCompany.Id);
				var sourceCompanyCompanyIncomeCategories = db.SelectCompanyIncomeCategoriesByCompany(sourceCompany.Id);
				// The "New" state is looked up by name and given to each created calculation
				// header.
				var calculationStateNew = db.SelectCalculationStateByName("New");
				var sourceCompanyCalculationTemplates = db.SelectCalculationTemplatesByCompany(sourceCompany.Id);
				var sourceCompanyCalculationGroups = db.SelectCalculationGroupsByCompany(sourceCompany.Id);
				var sourceCompanyCalculationItems = db.SelectCalculationItemsByCompany(sourceCompany.Id);
				var sourceCompanyCompanyJournals = db.SelectCompanyJournalsByCompany(sourceCompany.Id);
				var sourceCompanyBusinessActivities = db.SelectCompanyBusinessActivitiesByCompany(sourceCompany.Id);

				// Only this latest header is copied. Everything fetched below is keyed by its Id,
				// its TaxPeriodId or the tax year of that period.
				var sourceCalcHeader = await db.SelectCalcHeaderLastByCompany(sourceCompany.Id);
				var sourceCalcHeaderCTCItems = db.SelectCTCItems(sourceCalcHeader.Id);
				var sourceCalcHeaderCICRates = db.SelectCICRatesByTaxPeriod(sourceCalcHeader.TaxPeriodId);
				var sourceCalcHeaderFixedRebates = db.SelectFixedRebatesByCalculation(sourceCalcHeader.Id);

				var sourceCalcHeaderTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, sourceCalcHeader.TaxPeriodId);
				// FilterItem on the already loaded tax years finds the year that holds the
				// header's period. The loop at 134 uses it to decide which new year gets redated.
				var sourceCalcHeaderTaxYear = sourceCompanyTaxYears.FilterItem(sourceCalcHeaderTaxPeriod.TaxYearID);
				// The earliest period of that year by StartDate. If the year has no periods, an
				// empty TaxPeriod is used instead of null.
				var sourceCalcHeaderFirstTaxPeriodOfTaxYear = db.SelectTaxPeriodsForTaxYear(sourceCalcHeaderTaxPeriod.TaxYearID).OrderBy(tp => tp.StartDate).FirstOrDefault() ?? new TaxPeriod();
				var sourceCalcHeaderPreviousTaxYear = db.SelectTaxYearPreviousByTaxYear(sourceCalcHeaderTaxPeriod.TaxYearID);

				// The deferred-tax template is found by its name. Its ID later selects every group
				// under that template for copying, not only the groups that DTC rows use.
				var sourceCalcHeaderDTCTemplate = sourceCompanyCalculationTemplates.FilterItem("Deferred Tax Calculation");
				var sourceCalcHeaderDTCItems = await db.SelectDTCItems(sourceCalcHeader.Id);
				var sourceCalcHeaderDTCMappings = db.SelectDTCMappings(sourceCalcHeader.Id);
				// Opening balances belong to the tax year, not to the header, so they are fetched
				// by the header period's TaxYearID.
				var sourceCalcHeaderDTCOpeningBalances = db.SelectDTCOpeningBalancesByTaxYear(sourceCalcHeaderTaxPeriod.TaxYearID);
				var sourceCalcHeaderDTFCA = db.SelectDTFCAByCalculation(sourceCalcHeader.Id);

				var sourceCalcHeaderRTCHeader = db.SelectRTCHeaderByCalcHeader(sourceCalcHeader.Id);
				// RTC items hang off the RTC header, so the header's ID is needed before they can
				// be read.
				var sourceCalcHeaderRTCItems = db.SelectRTCItems(sourceCalcHeaderRTCHeader.RTCHeaderID);

				// CTL and RTL headers are looked up by tax period, while their opening-balance
				// headers are looked up by company.
				var sourceCalcHeaderCTLHeader = db.SelectCTLHeaderByTaxPeriod(sourceCalcHeaderTaxPeriod.TaxPeriodID);
				var sourceCalcHeaderCTLItems = db.SelectCTLItems(sourceCalcHeaderCTLHeader.CTLHeaderID);
				var sourceCalcHeaderCTLOBHeader = db.SelectCTLOBHeaderByCompany(sourceCompany.Id);
				var sourceCalcHeaderCTLOBItems = db.SelectCTLOBItems(sourceCalcHeaderCTLOBHeader.CTLOBHeaderID);

				var sourceCalcHeaderRTLHeader = db.SelectRTLHeaderByTaxPeriod(sourceCalcHeaderTaxPeriod.TaxPeriodID);
				var sourceCalcHeaderRTLItems = db.SelectRTLItems(sourceCalcHeaderRTLHeader.RTLHeaderID);
				var sourceCalcHeaderRTLOBHeader = db.SelectRTLOBHeaderByCompany(sourceCompany.Id);
				var sourceCalcHeaderRTLOBItems = db.SelectRTLOBItems(sourceCalcHeaderRTLOBHeader.RTLOBHeaderID);

				// For GLR
				var sourceGLR = db.SelectGLRHeaderByCompanyTaxPeriod(sourceCompany.Id, sourceCalcHeaderTaxPeriod.TaxPeriodID);
				// GLR items, journals and mappings are all read by the GLR header found for this
				// company and period.
				var sourceGLRItems = db.SelectGLRItems(sourceGLR.GLRHeaderID);
				var sourceGLRJournals = db.SelectGLRJournals(sourceGLR.GLRHeaderID);
				var sourceGLRMappings = db.SelectGLRMappings(sourceGLR.GLRHeaderID);

				var sourceDDT = db.SelectDDTHeaderByCompanyTaxPeriod(sourceCompany.Id, sourceCalcHeaderTaxPeriod.TaxPeriodID);
				// Include eagerly loads each DDT view's items and mappings, and ToList runs the
				// query now. The later Single lookups and dictionary keys therefore work on these
				// in-memory view instances.
				var sourceDDTView = db.DDTView.Include(x => x.DDTItem).Include(x => x.DDTMapping).Where(x => x.DDTHeaderID == sourceDDT.DDTHeaderID).ToList();
				var sourceDISBS = db.SelectDISBSHeaderByCompanyTaxPeriod(sourceCompany.Id, sourceCalcHeaderTaxPeriod.TaxPeriodID);
				// The same is done for DISBS views, which also bring their split mappings and
				// split mapping items.
				var sourceDISBSView = db.DISBSView.Include(x => x.DISBSItem).Include(x => x.DISBSMapping).Include(x => x.DISBSSplitMapping).Include(x => x.DISBSSplitMappingItem).Where(x => x.DISBSHeaderID == sourceDISBS.DISBSHeaderID).ToList();
				var sourceCBC = db.SelectCBCByTaxPeriod(sourceCalcHeaderTaxPeriod.TaxPeriodID);
				var sourceCBCNote = db.SelectCBCNoteByTaxYear(sourceCalcHeaderTaxPeriod.TaxYearID);

				// For worksheet reports
				var sourceWorksheetReports = await db.SelectWorksheetReportsByCalculationTypeAndID("TP", sourceCalcHeaderTaxPeriod.TaxPeriodID);
				// Here and at 308, 322, 349 and 469, a CreatedByUserID of 0 is taken to mean no
				// source row exists.
				var sourceTrialBalance = await db.SelectLatestTrialBalanceByCalculationTypeAndID("TP", sourceCalcHeaderTaxPeriod.TaxPeriodID);
				if (sourceTrialBalance.CreatedByUserID != 0)
				{
					// When a trial balance exists, it joins the worksheet reports, so it is copied
					// as a merged report with its classifiers at 483.
					sourceWorksheetReports.Add(await db.SelectLatestTrialBalanceByCalculationTypeAndID("TP", sourceCalcHeaderTaxPeriod.TaxPeriodID));
				}

				// Classifiers for all source reports go into one list, and 488 filters them back
				// out by MergedReportID.
				var sourceMergedReportClassifiers = new List<MergedReportClassifier>();
				foreach (var sourceWorksheetReport in sourceWorksheetReports)
				{
					// One query per report, so the number of queries grows with the number of
					// worksheet reports.
					var mergedReportClassifiers = db.SelectMergedReportClassifiersByMergedReport(sourceWorksheetReport.MergedReportID);
					sourceMergedReportClassifiers.AddRange(mergedReportClassifiers);
				}

				// Source company worksheet attachments and mappings
				var sourceWorkbookInfo = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", sourceCalcHeaderTaxPeriod.TaxPeriodID, lockInfo.UserID);
				var sourceWorksheetAttachments = db.SelectWorksheetAttachmentsByCalculationTypeAndID("TP", sourceCalcHeaderTaxPeriod.TaxPeriodID);
				var sourceWorksheetMappings = db.SelectWorksheetMappingsByCalculationTypeAndID("TP", sourceCalcHeaderTaxPeriod.TaxPeriodID);

				// Every ID dictionary below is created inside this loop, so mappings from one new
				// company never leak into the next.
				foreach (var newCompanyData in newCompanyDataList)
				{
					// Declared outside the try block because 660 onward reads its TaxPeriodId and
					// Id after the finally has run.
					var calcHeader = new CalcHeader();
					try
					{
						// With automatic change detection and save validation off, edits to
						// entities that are already tracked are not noticed unless DetectChanges
						// is called, as it is at 178. The finally block turns both back on.
						db.Configuration.AutoDetectChangesEnabled = false;
						db.Configuration.ValidateOnSaveEnabled = false;

						// Create the new company
						var newCompany = CreateHelper.CreateCompany(db, newCompanyData.Name, sourceCompany.IsForConsolidation, sourceCompany.IsForeign, sourceCompany.IsDivision, null, null, 100m, newCompanyData.CompanyReference, sourceCompany.UseCBC, selectedSourceCompany.TaxJurisdictionID, selectedSourceCompany.IncorporatedInID,
							selectedSourceCompany.ClassifierTemplateID, sourceCompany.UseRoyalty, lockInfo, true);

						// Create the new tax years
						var selectedTaxYear = new TaxYear();
						// Maps source TaxYearID to the new TaxYearID. The value is nullable so
						// that the sentinel entry added at 144 fits.
						var taxYearsCreated = new Dictionary<int, int?>();
						foreach (var sourceCompanyTaxYear in sourceCompanyTaxYears)
						{
							var taxYear = CreateHelper.CreateTaxYear(db, newCompany.CompanyID, sourceCompanyTaxYear.Description, sourceCompanyTaxYear.StartDate, sourceCompanyTaxYear.EndDate, sourceCompanyTaxYear.TaxRate, sourceCompanyTaxYear.DisplayOnly, lockInfo, true);
							taxYearsCreated[sourceCompanyTaxYear.TaxYearID] = taxYear.TaxYearID;
							// Picks the new year that matches the year of the source header's
							// period. That year is redated and used for the CTL, RTL and CBC note
							// rows.
							if (sourceCompanyTaxYear.TaxYearID == sourceCalcHeaderTaxYear.TaxYearID)
							{
								selectedTaxYear = taxYear;
							}
						}

						// Key 0 maps to null. Nullable source IDs are looked up with
						// GetValueOrDefault(), so a missing LastAcceptedTaxYearID becomes 0 and
						// then null instead of throwing KeyNotFoundException. Lookups that add
						// .Value still throw on that null.
						taxYearsCreated[0] = null;

						// Create new company currencies
						var functionalCurrency = sourceCompanyCompanyCurrencies.Where(ch => ch.ChangeLC).FirstOrDefault();
						// The functional currency is the first source currency with ChangeLC set.
						// It is created as sequence 1 and keeps its spot rate. If no currency has
						// ChangeLC, functionalCurrency is null and this line throws.
						CreateHelper.CreateCompanyCurrency(db, newCompany.CompanyID, 1, true, false, false, functionalCurrency.CurrencyID, null, null, functionalCurrency.SpotRate, true, lockInfo, true);

						var presentationCurrency = sourceCompanyCompanyCurrencies.Where(ch => ch.ChangeFC).FirstOrDefault();
						// The presentation currency is the first with ChangeFC set. It is created
						// as sequence 2 with no spot rate and has the same null case as the line
						// above.
						CreateHelper.CreateCompanyCurrency(db, newCompany.CompanyID, 2, false, true, false, presentationCurrency.CurrencyID, null, null, null, true, lockInfo, true);


						// Maps source income categories to new ones. Key 0 is added as a null
						// sentinel at 160 for the nullable CompanyIncomeCategoryID lookups at 206
						// and 339.
						var companyIncomeCategoryCreated = new Dictionary<int, int?>();
						foreach (var sourceCompanyIncomeCategory in sourceCompanyCompanyIncomeCategories)
						{
							var companyIncomeCategory = CreateHelper.CreateCompanyIncomeCategory(db, newCompany.CompanyID, sourceCompanyIncomeCategory.CategoryCode, sourceCompanyIncomeCategory.CategoryDescription, sourceCompanyIncomeCategory.Sequence, sourceCompanyIncomeCategory.MineTypeID, sourceCompanyIncomeCategory.MineNumber, sourceCompanyIncomeCategory.IsNewMine, sourceCompanyIncomeCategory.IsIsolated, sourceCompanyIncomeCategory.IsRefined, lockInfo, true);
							companyIncomeCategoryCreated[sourceCompanyIncomeCategory.CompanyIncomeCategoryID] = companyIncomeCategory.CompanyIncomeCategoryID;
						}
						companyIncomeCategoryCreated[0] = null;

						// This map has no sentinel because every copied group belongs to a
						// template. It is passed to each _InsertCalculationGroupsAndItems call so
						// that copied groups can be placed under the new templates.
						var calculationTemplatesCreated = new Dictionary<int, int>();
						foreach (var sourceCompanyCalculationTemplate in sourceCompanyCalculationTemplates)
						{
							var calculationTemplate = CreateHelper.CreateCalculationTemplate(db, newCompany.CompanyID, sourceCompanyCalculationTemplate.TemplateName, sourceCompanyCalculationTemplate.Hidden, lockInfo, true);
							calculationTemplatesCreated[sourceCompanyCalculationTemplate.CalculationTemplateID] = calculationTemplate.CalculationTemplateID;
						}

						await TemplateLogic.CopyJournalTemplates(db, newCompany.CompanyID, sourceCompany.Id, lockInfo);

						// Create the new calculation periods
						var taxPeriodStart = new DateTime(newCompanyData.TaxPeriodStart.Year, newCompanyData.TaxPeriodStart.Month, 1);
						var taxPeriodEnd = taxPeriodStart.AddYears(1).AddDays(-1);
						// The new year was already saved with the source dates. These assignments
						// give it the new company's twelve-month span.
						selectedTaxYear.StartDate = taxPeriodStart;
						selectedTaxYear.EndDate = taxPeriodEnd;
						// The year is already saved and change detection is off here, so the new dates are
						// picked up explicitly for the saves below.
						db.ChangeTracker.DetectChanges();
						// The period begins at the month-aligned start, but its end is
						// newCompanyData.TaxPeriodEnd as given. taxPeriodEnd only sets the year
						// end.
						var taxPeriod = CreateHelper.CreateTaxPeriod(db, selectedTaxYear.TaxYearID, newCompanyData.TaxPeriodDescription, taxPeriodStart, newCompanyData.TaxPeriodEnd, newCompanyData.TaxPeriodRate, lockInfo, true);

						// Create the new company income category CIC Rates for SARS Tax Periods
						foreach (var sourceCalcHeaderCICRate in sourceCalcHeaderCICRates)
						{
							// Each CIC rate is copied to the new period with its category ID
							// translated. .Value throws if the source category has no mapped copy.
							CreateHelper.CreateCICRate(db, taxPeriod.TaxPeriodID, companyIncomeCategoryCreated[sourceCalcHeaderCICRate.CompanyIncomeCategoryID].Value, sourceCalcHeaderCICRate.TaxRate, sourceCalcHeaderCICRate.GoldMiningTaxRate, lockInfo, false);
						}

						// The company, years, currencies, categories, templates and period are saved
						// above as each is made; this save writes the CIC rates before the calculation
						// header and its items are created against them.
						await db.SaveChangesAsync();

						// Group IDs are int and item IDs are long. The item map gets its own
						// 0-to-null sentinel because CTC, DTC, CTL and RTL rows may have no item.
						var calculationGroupsCreated = new Dictionary<int, int>();
						var calculationItemsCreated = new Dictionary<long, long?>();
						calculationItemsCreated[0] = null;
						// The new header copies the source calculation type and
						// OpeningBalancesEntered flag, but always starts in the "New" state.
						calcHeader = CreateHelper.CreateCalcHeader(db, sourceCalcHeader.CalculationTypeId, newCompany.CompanyID, taxPeriod.TaxPeriodID, calculationStateNew.CalculationStateID, sourceCalcHeader.OpeningBalancesEntered, lockInfo);
						await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
						// The tax journal header needs calcHeader.Id, which only exists after the
						// save on the line above.
						CreateHelper.CreateTaxJournalHeader(db, calcHeader.Id, lockInfo);

						// Only the groups and items that the CTC rows reference are copied here.
						// Later sections call the same helper with their own ID lists, and groups
						// and items copied in earlier calls stay in both dictionaries.
						var sourceCalcHeaderCTCItemCalcGroupIDs = sourceCalcHeaderCTCItems.Select(ctci => ctci.CalculationGroupID).Distinct().ToList();
						var sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderCTCItems.Where(ctci => ctci.CalculationItemID.HasValue).Select(ctci => ctci.CalculationItemID.Value).Distinct().ToList();
						// The dictionaries passed in are indexed straight after this call, so
						// every group and item the CTC rows need must be present in them
						// afterwards, or the loop at 204 throws KeyNotFoundException.
						_InsertCalculationGroupsAndItems(db, calculationTemplatesCreated, sourceCalcHeaderCTCItemCalcGroupIDs, calculationGroupsCreated, sourceCompanyCalculationGroups, sourceCalcHeaderCTCItemCalcItemIDs, calculationItemsCreated, sourceCompanyCalculationItems, lockInfo);

						var ctcItemsCreated = new Dictionary<long, long>();
						foreach (var sourceCalcHeaderCTCItem in sourceCalcHeaderCTCItems)
						{
							// Each CTC item is saved on its own so that its new CTCItemID can be
							// recorded. The map is then used by DTC mappings at 287, DISBS
							// mappings at 422 and worksheet mappings at 570.
							var ctcItem = CreateHelper.CreateCTCItem(db, calcHeader.Id, calculationGroupsCreated[sourceCalcHeaderCTCItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderCTCItem.CalculationItemID.GetValueOrDefault()], companyIncomeCategoryCreated[sourceCalcHeaderCTCItem.CompanyIncomeCategoryID.GetValueOrDefault()],
								sourceCalcHeaderCTCItem.CalculationValue, sourceCalcHeaderCTCItem.FCCalculationValue, sourceCalcHeaderCTCItem.Destination, lockInfo);
							await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
							ctcItemsCreated[sourceCalcHeaderCTCItem.CTCItemID] = ctcItem.CTCItemID;
						}

						foreach (var sourceFixedRebate in sourceCalcHeaderFixedRebates)
						{
							// A fixed rebate must point at a calculation item. .Value fails if its
							// item maps to the null sentinel.
							CreateHelper.CreateFixedRebate(db, calcHeader.Id, calculationItemsCreated[sourceFixedRebate.CalculationItemID].Value, sourceFixedRebate.Percentage, lockInfo, false);
						}

						// Create the new deferred tax calc calculation groups used for sourceCalcHeaderDTCItems, sourceCalcHeaderDTCOpeningBalances, and sourceCalcHeaderDTFCA
						sourceCalcHeaderCTCItemCalcGroupIDs = sourceCompanyCalculationGroups.FilterByTemplate(sourceCalcHeaderDTCTemplate.CalculationTemplateID).Select(dtcob => dtcob.CalculationGroupID).Distinct().ToList();
						sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderDTCOpeningBalances.Where(dtcob => dtcob.CalculationItemID.HasValue).Select(dtcob => dtcob.CalculationItemID.Value).ToList();
						sourceCalcHeaderCTCItemCalcItemIDs.AddRange(sourceCalcHeaderDTCItems.Where(dtci => dtci.CalculationItemID.HasValue).Select(dtci => dtci.CalculationItemID.Value).ToList());
						sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderCTCItemCalcItemIDs.Distinct().ToList();
						_InsertCalculationGroupsAndItems(db, calculationTemplatesCreated, sourceCalcHeaderCTCItemCalcGroupIDs, calculationGroupsCreated, sourceCompanyCalculationGroups, sourceCalcHeaderCTCItemCalcItemIDs, calculationItemsCreated, sourceCompanyCalculationItems, lockInfo);

						// Opening balances are keyed by "GroupCode|DisplayText", for example
						// "G10|Plant". This lets DTC items find their balance by codes, because
						// the IDs of the copies differ from the source IDs.
						var dtcCollection = new Dictionary<string, DTCOpeningBalance>();
						foreach (var sourceCalcHeaderDTCOpeningBalance in sourceCalcHeaderDTCOpeningBalances)
						{
							// Each balance is created under the new copy of its own tax year.
							// .Value throws if that year was not copied.
							var dtcOb = CreateHelper.CreateDTCOpeningBalance(db, taxYearsCreated[sourceCalcHeaderDTCOpeningBalance.TaxYearID].Value, calculationGroupsCreated[sourceCalcHeaderDTCOpeningBalance.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderDTCOpeningBalance.CalculationItemID.GetValueOrDefault()], sourceCalcHeaderDTCOpeningBalance.OpeningCA,
								sourceCalcHeaderDTCOpeningBalance.FCOpeningCA, sourceCalcHeaderDTCOpeningBalance.OpeningTB, sourceCalcHeaderDTCOpeningBalance.FCOpeningTB, sourceCalcHeaderDTCOpeningBalance.OpeningRate, sourceCalcHeaderDTCOpeningBalance.IsNonMonetary, lockInfo, false);
							// Balances without an item get no key, so items that have no item ID
							// never find a matching balance.
							if (sourceCalcHeaderDTCOpeningBalance.CalculationItemID.HasValue)
							{
								var sourceCalcGroup = sourceCompanyCalculationGroups.FilterItem(sourceCalcHeaderDTCOpeningBalance.CalculationGroupID);
								var sourceCalcItem = sourceCompanyCalculationItems.FilterItem(sourceCalcHeaderDTCOpeningBalance.CalculationItemID.Value);
								var key = $"{sourceCalcGroup.GroupCode}|{sourceCalcItem.DisplayText}";
								// If two balances produce the same key, the one processed later
								// replaces the earlier one.
								dtcCollection[key] = dtcOb;
							}
						}

						var dtcItemsCreated = new Dictionary<long, long>();
						// Unlinked items are created first so that their new IDs are already in
						// dtcItemsCreated when the linked items at 262 look up their targets.
						foreach (var sourceCalcHeaderDTCItem in sourceCalcHeaderDTCItems.Where(dtci => !dtci.LinkedDTCItemID.HasValue))
						{
							// If no balance matches, this blank instance supplies the default
							// values of its fields as the opening figures.
							var ob = new DTCOpeningBalance();
							if (sourceCalcHeaderDTCItem.CalculationItemID.HasValue)
							{
								var sourceCalcGroup = sourceCompanyCalculationGroups.FilterItem(sourceCalcHeaderDTCItem.CalculationGroupID);
								var sourceCalcItem = sourceCompanyCalculationItems.FilterItem(sourceCalcHeaderDTCItem.CalculationItemID.Value);
								var key = $"{sourceCalcGroup.GroupCode}|{sourceCalcItem.DisplayText}";
								if (dtcCollection.ContainsKey(key))
								{
									ob = dtcCollection[key];
								}
							}

							// Closing amounts come from the source item, while the opening amounts
							// and rate come from the matched balance. No linked item is passed
							// because this loop handles only unlinked items.
							var dtcItem = CreateHelper.CreateDTCItem(db, calcHeader.Id, calculationGroupsCreated[sourceCalcHeaderDTCItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderDTCItem.CalculationItemID.GetValueOrDefault()], null, sourceCalcHeaderDTCItem.ClosingCA, sourceCalcHeaderDTCItem.ClosingTB, ob.OpeningRate, ob.OpeningCA, ob.OpeningTB, ob.OpeningRate, sourceCalcHeaderDTCItem.ClosingCA,
								sourceCalcHeaderDTCItem.ClosingTB, ob.OpeningRate, ob.OpeningCA, ob.OpeningTB, ob.OpeningRate, sourceCalcHeaderDTCItem.DefaultJournal, sourceCalcHeaderDTCItem.IsNonMonetary, sourceCalcHeaderDTCItem.FCClosingCA, sourceCalcHeaderDTCItem.FCClosingTB, ob.FCOpeningCA, ob.FCOpeningTB, sourceCalcHeaderDTCItem.FCClosingCA, sourceCalcHeaderDTCItem.FCClosingTB, ob.FCOpeningCA, ob.FCOpeningTB, lockInfo);
							// After creation, both the opening rate and the closing rate are set
							// to the balance's opening rate.
							dtcItem.OpeningRate = ob.OpeningRate;
							dtcItem.ClosingRate = ob.OpeningRate;
							await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
							dtcItemsCreated[sourceCalcHeaderDTCItem.DTCItemID] = dtcItem.DTCItemID;
						}

						// Parse through the DTC Items that are linked to another DTC Item
						foreach (var sourceCalcHeaderDTCItem in sourceCalcHeaderDTCItems.Where(dtci => dtci.LinkedDTCItemID.HasValue))
						{
							var ob = new DTCOpeningBalance();
							if (sourceCalcHeaderDTCItem.CalculationItemID.HasValue)
							{
								var sourceCalcGroup = sourceCompanyCalculationGroups.FilterItem(sourceCalcHeaderDTCItem.CalculationGroupID);
								var sourceCalcItem = sourceCompanyCalculationItems.FilterItem(sourceCalcHeaderDTCItem.CalculationItemID.Value);
								var key = $"{sourceCalcGroup.GroupCode}|{sourceCalcItem.DisplayText}";
								if (dtcCollection.ContainsKey(key))
								{
									ob = dtcCollection[key];
								}
							}

							var dtcItem = CreateHelper.CreateDTCItem(db, calcHeader.Id, calculationGroupsCreated[sourceCalcHeaderDTCItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderDTCItem.CalculationItemID.GetValueOrDefault()], dtcItemsCreated[sourceCalcHeaderDTCItem.LinkedDTCItemID.Value], sourceCalcHeaderDTCItem.ClosingCA, sourceCalcHeaderDTCItem.ClosingTB, ob.OpeningRate, ob.OpeningCA, ob.OpeningTB, ob.OpeningRate, sourceCalcHeaderDTCItem.ClosingCA,
								sourceCalcHeaderDTCItem.ClosingTB, ob.OpeningRate, ob.OpeningCA, ob.OpeningTB, ob.OpeningRate, sourceCalcHeaderDTCItem.DefaultJournal, sourceCalcHeaderDTCItem.IsNonMonetary, sourceCalcHeaderDTCItem.FCClosingCA, sourceCalcHeaderDTCItem.FCClosingTB, ob.FCOpeningCA, ob.FCOpeningTB, sourceCalcHeaderDTCItem.FCClosingCA, sourceCalcHeaderDTCItem.FCClosingTB, ob.FCOpeningCA, ob.FCOpeningTB, lockInfo);
							dtcItem.OpeningRate = ob.OpeningRate;
							dtcItem.ClosingRate = ob.OpeningRate;
							await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
							dtcItemsCreated[sourceCalcHeaderDTCItem.DTCItemID] = dtcItem.DTCItemID;
						}
						// Exactly one DTFCA row is created. Its group must be among the
						// deferred-tax template groups copied at 222.
						CreateHelper.CreateDTFCA(db, calcHeader.Id, calculationGroupsCreated[sourceCalcHeaderDTFCA.CalculationGroupID], sourceCalcHeaderDTFCA.Value, sourceCalcHeaderDTFCA.VAValue, lockInfo);

						foreach (var sourceCalcHeaderDTCMapping in sourceCalcHeaderDTCMappings)
						{
							// Each DTC mapping joins a new DTC item to a new CTC item, so both the
							// DTC and CTC copies must already exist.
							CreateHelper.CreateDTCMapping(db, calcHeader.Id, dtcItemsCreated[sourceCalcHeaderDTCMapping.DTCItemID], ctcItemsCreated[sourceCalcHeaderDTCMapping.CTCItemID], lockInfo, false);
						}

						// The CTL group and item IDs are gathered from the CTL opening-balance
						// items and the CTL items of the source period.
						sourceCalcHeaderCTCItemCalcGroupIDs = sourceCalcHeaderCTLOBItems.Select(itli => itli.CalculationGroupID).ToList();
						sourceCalcHeaderCTCItemCalcGroupIDs.AddRange(sourceCalcHeaderCTLItems.Select(itli => itli.CalculationGroupID).ToList());
						sourceCalcHeaderCTCItemCalcGroupIDs = sourceCalcHeaderCTCItemCalcGroupIDs.Distinct().ToList();

						sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderCTLOBItems.Where(itli => itli.CalculationItemID.HasValue).Select(itli => itli.CalculationItemID.Value).ToList();
						sourceCalcHeaderCTCItemCalcItemIDs.AddRange(sourceCalcHeaderCTLItems.Where(itli => itli.CalculationItemID.HasValue).Select(itli => itli.CalculationItemID.Value).ToList());
						sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderCTCItemCalcItemIDs.Distinct().ToList();

						_InsertCalculationGroupsAndItems(db, calculationTemplatesCreated, sourceCalcHeaderCTCItemCalcGroupIDs, calculationGroupsCreated, sourceCompanyCalculationGroups, sourceCalcHeaderCTCItemCalcItemIDs, calculationItemsCreated, sourceCompanyCalculationItems, lockInfo);

						// A missing LastAcceptedTaxYearID becomes 0 and resolves to null through
						// the sentinel from 144. The save that follows is needed for the header ID
						// used by the items.
						var ctlob = CreateHelper.CreateCTLOBHeader(db, newCompany.CompanyID, sourceCalcHeaderCTLOBHeader.IsAccepted, taxYearsCreated[sourceCalcHeaderCTLOBHeader.LastAcceptedTaxYearID.GetValueOrDefault()], lockInfo);
						await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
						foreach (var sourceCalcHeaderCTLOBItem in sourceCalcHeaderCTLOBItems)
						{
							// Opening-balance items keep their own tax years, translated through
							// taxYearsCreated. .Value throws if a year was not copied.
							CreateHelper.CreateCTLOBItem(db, ctlob.CTLOBHeaderID, calculationGroupsCreated[sourceCalcHeaderCTLOBItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderCTLOBItem.CalculationItemID.GetValueOrDefault()], taxYearsCreated[sourceCalcHeaderCTLOBItem.TaxYearID].Value, sourceCalcHeaderCTLOBItem.Value, sourceCalcHeaderCTLOBItem.FCValue, lockInfo);
						}

						// Stays empty when the source has no CTL header. The CTL worksheet
						// mappings at 605 are then all skipped by their ContainsKey check.
						var ctlItemsCreated = new Dictionary<long, long>();
						if (sourceCalcHeaderCTLHeader.CreatedByUserID != 0)
						{
							var ctl = CreateHelper.CreateCTLHeader(db, newCompany.CompanyID, taxPeriod.TaxPeriodID, lockInfo, true);
							foreach (var sourceCalcHeaderCTLItem in sourceCalcHeaderCTLItems)
							{
								var ctlItem = CreateHelper.CreateCTLItem(db, ctl.CTLHeaderID, calculationGroupsCreated[sourceCalcHeaderCTLItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderCTLItem.CalculationItemID.GetValueOrDefault()], taxYearsCreated[sourceCalcHeaderCTLItem.TaxYearID].Value, sourceCalcHeaderCTLItem.Value, sourceCalcHeaderCTLItem.FCValue, lockInfo);
								await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
								ctlItemsCreated[sourceCalcHeaderCTLItem.CTLItemID] = ctlItem.CTLItemID;
							}
						}

						// When the source has no RTC header, this unsaved blank header is left in
						// place, and the RTCH worksheet mappings at 588 receive its ID.
						var rtcHeader = new RTCHeader();
						var rtcItemsCreated = new Dictionary<long, long>();
						var rtlItemsCreated = new Dictionary<long, long>();
						// The RTC items, RTL opening balances and RTL rows are copied only when an
						// RTC header exists. Without one, rtcItemsCreated and rtlItemsCreated stay
						// empty.
						if (sourceCalcHeaderRTCHeader.CreatedByUserID != 0)
						{
							// The groups and items come from RTC items, RTL opening-balance items
							// and RTL items together, with duplicates removed before the shared
							// helper runs.
							sourceCalcHeaderCTCItemCalcGroupIDs = sourceCalcHeaderRTCItems.Select(rtci => rtci.CalculationGroupID).ToList();
							sourceCalcHeaderCTCItemCalcGroupIDs.AddRange(sourceCalcHeaderRTLOBItems.Select(rtli => rtli.CalculationGroupID).ToList());
							sourceCalcHeaderCTCItemCalcGroupIDs.AddRange(sourceCalcHeaderRTLItems.Select(rtli => rtli.CalculationGroupID).ToList());
							sourceCalcHeaderCTCItemCalcGroupIDs = sourceCalcHeaderCTCItemCalcGroupIDs.Distinct().ToList();

							sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderRTCItems.Where(rtci => rtci.CalculationItemID.HasValue).Select(rtci => rtci.CalculationItemID.Value).ToList();
							sourceCalcHeaderCTCItemCalcItemIDs.AddRange(sourceCalcHeaderRTLOBItems.Where(rtli => rtli.CalculationItemID.HasValue).Select(rtli => rtli.CalculationItemID.Value).ToList());
							sourceCalcHeaderCTCItemCalcItemIDs.AddRange(sourceCalcHeaderRTLItems.Where(rtli => rtli.CalculationItemID.HasValue).Select(rtli => rtli.CalculationItemID.Value).ToList());
							sourceCalcHeaderCTCItemCalcItemIDs = sourceCalcHeaderCTCItemCalcItemIDs.Distinct().ToList();

							_InsertCalculationGroupsAndItems(db, calculationTemplatesCreated, sourceCalcHeaderCTCItemCalcGroupIDs, calculationGroupsCreated, sourceCompanyCalculationGroups, sourceCalcHeaderCTCItemCalcItemIDs, calculationItemsCreated, sourceCompanyCalculationItems, lockInfo);

							// The royalty percentages, transitional credits and royalty amounts
							// are copied from the source RTC header unchanged.
							rtcHeader = CreateHelper.CreateRTCHeader(db, calcHeader.Id, sourceCalcHeaderRTCHeader.RoyaltyPctExclMinRefined, sourceCalcHeaderRTCHeader.RoyaltyPctExclMinUnrefined, sourceCalcHeaderRTCHeader.RoyaltyPctRefined, sourceCalcHeaderRTCHeader.RoyaltyPctUnrefined, sourceCalcHeaderRTCHeader.TransitionalCreditRefined, sourceCalcHeaderRTCHeader.TransitionalCreditUnrefined, sourceCalcHeaderRTCHeader.RoyaltyRefined, sourceCalcHeaderRTCHeader.RoyaltyUnrefined, lockInfo, true);
							foreach (var sourceCalcHeaderRTCItem in sourceCalcHeaderRTCItems)
							{
								var rtcItem = CreateHelper.CreateRTCItem(db, rtcHeader.RTCHeaderID, calculationGroupsCreated[sourceCalcHeaderRTCItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderRTCItem.CalculationItemID.GetValueOrDefault()], companyIncomeCategoryCreated[sourceCalcHeaderRTCItem.CompanyIncomeCategoryID.GetValueOrDefault()], sourceCalcHeaderRTCItem.CalculationValue, lockInfo, true);
								rtcItemsCreated[sourceCalcHeaderRTCItem.RTCItemID] = rtcItem.RTCItemID;
							}

							// As at 300, a null LastAcceptedTaxYearID resolves to null through the
							// key-0 sentinel.
							var rtlob = CreateHelper.CreateRTLOBHeader(db, newCompany.CompanyID, sourceCalcHeaderRTLOBHeader.IsAccepted, taxYearsCreated[sourceCalcHeaderRTLOBHeader.LastAcceptedTaxYearID.GetValueOrDefault()], lockInfo, true);
							foreach (var rtlobItem in sourceCalcHeaderRTLOBItems)
							{
								CreateHelper.CreateRTLOBItem(db, rtlob.RTLOBHeaderID, calculationGroupsCreated[rtlobItem.CalculationGroupID], calculationItemsCreated[rtlobItem.CalculationItemID.GetValueOrDefault()], taxYearsCreated[rtlobItem.TaxYearID].Value, rtlobItem.Value, lockInfo);
							}

							// RTL rows need both an RTC header and an RTL header in the source.
							if (sourceCalcHeaderRTLHeader.CreatedByUserID != 0)
							{
								var rtl = CreateHelper.CreateRTLHeader(db, newCompany.CompanyID, taxPeriod.TaxPeriodID, lockInfo, true);

								foreach (var sourceCalcHeaderRTLItem in sourceCalcHeaderRTLItems)
								{
									var rtlItem = CreateHelper.CreateRTLItem(db, rtl.RTLHeaderID, calculationGroupsCreated[sourceCalcHeaderRTLItem.CalculationGroupID], calculationItemsCreated[sourceCalcHeaderRTLItem.CalculationItemID.GetValueOrDefault()], taxYearsCreated[sourceCalcHeaderRTLItem.TaxYearID].Value, sourceCalcHeaderRTLItem.Value, lockInfo, true);
									rtlItemsCreated[sourceCalcHeaderRTLItem.RTLItemID] = rtlItem.RTLItemID;
								}
							}
						}

						// The outer key is the in-memory source view loaded at 93, and the inner
						// map sends its DDTItemIDs to the new IDs. The GLR mappings at 461 find a
						// view first and then look up the item within it.
						var ddtItemsCreated = new Dictionary<DDTView, Dictionary<long, long>>();
						// This is a single DDT header per new company. Every copied view below is
						// attached to it.
						var ddtView = CreateHelper.CreateDDTHeader(db, newCompany.CompanyID, taxPeriod.TaxPeriodID, lockInfo, true);
						foreach (var sourceDDTView1 in sourceDDTView)
						{
							ddtItemsCreated[sourceDDTView1] = new Dictionary<long, long>();

							sourceCalcHeaderCTCItemCalcGroupIDs = sourceDDTView1.DDTItem.Select(ddti => ddti.CalculationGroupID).Distinct().ToList();
							// DDT items are read with a non-nullable CalculationItemID, so the
							// lookup at 383 uses it directly and then .Value.
							sourceCalcHeaderCTCItemCalcItemIDs = sourceDDTView1.DDTItem.Select(ddti => ddti.CalculationItemID).Distinct().ToList();
							_InsertCalculationGroupsAndItems(db, calculationTemplatesCreated, sourceCalcHeaderCTCItemCalcGroupIDs, calculationGroupsCreated, sourceCompanyCalculationGroups, sourceCalcHeaderCTCItemCalcItemIDs, calculationItemsCreated, sourceCompanyCalculationItems, lockInfo);

							// Create the DDTV
							var destinationDdtView = db.DDTView.Create();
							destinationDdtView.DDTHeaderID = ddtView.DDTHeaderID;
							destinationDdtView.Name = sourceDDTView1.Name;
							destinationDdtView.UseForJournals = sourceDDTView1.UseForJournals;
							db.DDTView.Add(destinationDdtView);

							// Save changes once to get the primary key for the DDTV
							await db.SaveChangesAsync();

							foreach (var ddtItem in sourceDDTView1.DDTItem)
							{
								var newDDTItem = CreateHelper.CreateDDTItem(db, destinationDdtView.DDTViewID, calculationGroupsCreated[ddtItem.CalculationGroupID], calculationItemsCreated[ddtItem.CalculationItemID].Value, ddtItem.CurrentYearValue, ddtItem.PreviousYearValue, ddtItem.FCCurrentYearValue, ddtItem.FCPreviousYearValue, lockInfo, true);
								ddtItemsCreated[sourceDDTView1][ddtItem.DDTItemID] = newDDTItem.DDTItemID;
							}

							// Only mappings that carry a DTCItemID are copied. They translate to
							// the new DTC item and to the new DDT item within this view.
							foreach (var ddtMapping in sourceDDTView1.DDTMapping.Where(x => x.DTCItemID != null))
							{
								CreateHelper.CreateDDTMapping(db, destinationDdtView.DDTViewID, dtcItemsCreated[ddtMapping.DTCItemID.Value], ddtItemsCreated[sourceDDTView1][ddtMapping.DDTItemID], lockInfo, false);
							}
						}

						// Same structure as the DDT map: source view instance first, then source
						// DISBSItemID to new ID.
						var disbsItemsCreated = new Dictionary<DISBSView, Dictionary<long, long>>();
						var disbsView = CreateHelper.CreateDISBSHeader(db, newCompany.CompanyID, taxPeriod.TaxPeriodID, lockInfo);
						// The DISBS header is saved first because each view copied below needs its
						// DISBSHeaderID.
						await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
						foreach (var sourceDISBSView1 in sourceDISBSView)
						{
							disbsItemsCreated[sourceDISBSView1] = new Dictionary<long, long>();

							sourceCalcHeaderCTCItemCalcGroupIDs = sourceDISBSView1.DISBSItem.Select(ddti => ddti.CalculationGroupID).Distinct().ToList();
							sourceCalcHeaderCTCItemCalcItemIDs = sourceDISBSView1.DISBSItem.Select(ddti => ddti.CalculationItemID).Distinct().ToList();
							_InsertCalculationGroupsAndItems(db, calculationTemplatesCreated, sourceCalcHeaderCTCItemCalcGroupIDs, calculationGroupsCreated, sourceCompanyCalculationGroups, sourceCalcHeaderCTCItemCalcItemIDs, calculationItemsCreated, sourceCompanyCalculationItems, lockInfo);

							// Create the DISBSView
							var destinationDisbsView = db.DISBSView.Create();
							destinationDisbsView.DISBSHeaderID = disbsView.DISBSHeaderID;
							destinationDisbsView.Name = sourceDISBSView1.Name;
							destinationDisbsView.UseForJournals = sourceDISBSView1.UseForJournals;
							db.DISBSView.Add(destinationDisbsView);

							// Save changes once to get the primary key for the DISBSView
							await db.SaveChangesAsync();

							foreach (var disbsItem in sourceDISBSView1.DISBSItem)
							{
								var newDISBSItem = CreateHelper.CreateDISBSItem(db, destinationDisbsView.DISBSViewID, calculationGroupsCreated[disbsItem.CalculationGroupID], calculationItemsCreated[disbsItem.CalculationItemID].Value, disbsItem.CurrentYearValue, disbsItem.PreviousYearValue, disbsItem.FCCurrentYearValue, disbsItem.FCPreviousYearValue, lockInfo, true);
								disbsItemsCreated[sourceDISBSView1][disbsItem.DISBSItemID] = newDISBSItem.DISBSItemID;
							}

							// Only mappings that carry a CTCItemID are copied, each pointing at
							// the CTC copy made at 206.
							foreach (var disbsMapping in sourceDISBSView1.DISBSMapping.Where(x => x.CTCItemID != null))
							{
								CreateHelper.CreateDISBSMapping(db, destinationDisbsView.DISBSViewID, ctcItemsCreated[disbsMapping.CTCItemID.Value], disbsItemsCreated[sourceDISBSView1][disbsMapping.DISBSItemID], lockInfo, false);
							}

							// Create DISBSViewSplitMappingItems and DISBSViewSplitMappings
							var newSplitMappingItemIds = new Dictionary<int, int>();
							foreach (var disbsSplitMappingItem in sourceDISBSView1.DISBSSplitMappingItem)
							{
								var newDisbsSplitMappingItem = CreateHelper.CreateDISBSSplitMappingItem(db, destinationDisbsView.DISBSViewID, disbsSplitMappingItem.Description, disbsSplitMappingItem.Sequence, lockInfo);
								await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
								newSplitMappingItemIds[disbsSplitMappingItem.DISBSSplitMappingItemID] = newDisbsSplitMappingItem.DISBSSplitMappingItemID;
							}

							foreach (var disbsSplitMapping in sourceDISBSView1.DISBSSplitMapping)
							{
								// Split mappings need the new split item and the new income
								// category. .Value throws if the category maps to null.
								CreateHelper.CreateDISBSSplitMapping(db, destinationDisbsView.DISBSViewID, newSplitMappingItemIds[disbsSplitMapping.DISBSSplitMappingItemID], companyIncomeCategoryCreated[disbsSplitMapping.CompanyIncomeCategoryID].Value, lockInfo, false);
							}
						}

						// Create the GLRView
						var glrView = CreateHelper.CreateGLRHeader(db, newCompany.CompanyID, taxPeriod.TaxPeriodID, lockInfo);
						// The GLR header must be saved before its items so that GLRHeaderID is
						// set.
						await db.SaveChangesAsync(); // the new row is saved here: its ID is read below
						// Parse through the GLRItems
						var glrItemsCreated = new Dictionary<long, long>();
						foreach (var glrItem in sourceGLRItems)
						{
							var newGLRItem = CreateHelper.CreateGLRItem(db, glrView.GLRHeaderID, glrItem.AccountNumber, glrItem.Description, glrItem.OriginalAmount, glrItem.CurrentAmount, glrItem.FCOriginalAmount, glrItem.FCCurrentAmount, glrItem.CapturedAmount, glrItem.FCCapturedAmount, glrItem.Sequence, lockInfo, true);
							glrItemsCreated[glrItem.GLRItemID] = newGLRItem.GLRItemID;
						}

						// Parse through the GLRMappings
						foreach (var glrm in sourceGLRMappings)
						{
							// A GLR mapping points at either a DISBS item or a DDT item. Single
							// finds the one source view that owns the item and throws if none or
							// several do. The else branch assumes DDTItemID has a value.
							if (glrm.DISBSItemID != null)
							{
								var glrDisbsView = sourceDISBSView.Single(x => x.DISBSItem.Any(y => y.DISBSItemID == glrm.DISBSItemID));
								CreateHelper.CreateGLRMapping(db, glrView.GLRHeaderID, glrItemsCreated[glrm.GLRItemID], disbsItemsCreated[glrDisbsView][glrm.DISBSItemID.Value], null, lockInfo, false);
							}
							else
							{
								var ddtView1 = sourceDDTView.Single(x => x.DDTItem.Any(y => y.DDTItemID == glrm.DDTItemID));
								CreateHelper.CreateGLRMapping(db, glrView.GLRHeaderID, glrItemsCreated[glrm.GLRItemID], null, ddtItemsCreated[ddtView1][glrm.DDTItemID.Value], lockInfo, false);
							}
						}

						// This save writes the GLR and DISBS mappings before the CBC and workbook
						// steps.
						await db.SaveChangesAsync();

						var cbc = new CBC();
						// When the source has no CBC row, the blank CBC stays, and the CBC
						// worksheet mappings at 646 receive its ID. The note is attached to the
						// redated new tax year.
						if (sourceCBC.CreatedByUserID != 0)
						{
							cbc = CreateHelper.CreateCBC(db, taxPeriod.TaxPeriodID, sourceCBC.AllowEdit, sourceCBC.UnrelatedParty, sourceCBC.RelatedParty, sourceCBC.ProfitBeforeTax, sourceCBC.IncomeTaxPaid, sourceCBC.IncomeTaxAccrued, sourceCBC.StatedCapital, sourceCBC.AccumulatedEarnings, sourceCBC.NumberOfEmployees, sourceCBC.TangibleAssets, lockInfo);
							CreateHelper.CreateCBCNote(db, selectedTaxYear.TaxYearID, sourceCBCNote.Note, lockInfo);
						}

						// The workbook fetched once at 115 is cloned into the new period for the
						// current user.
						await db.WorkbookCache.CloneWorkbookToNewPeriod("TP", taxPeriod.TaxPeriodID, lockInfo.UserID, sourceWorkbookInfo);

						// Clone the worksheet attachments to the new tax period
						foreach (var sourceWorksheetAttachment in sourceWorksheetAttachments)
						{
							// Attachments are copied with their content, file name, defined name
							// and sequence into the new period.
							CreateHelper.CreateWorksheetAttachment(db, "TP", taxPeriod.TaxPeriodID, sourceWorksheetAttachment.Sequence, sourceWorksheetAttachment.FileName, sourceWorksheetAttachment.DefinedName, sourceWorksheetAttachment.Attachment, lockInfo, false);
						}

						foreach (var sourceWorksheetReport in sourceWorksheetReports)
						{
							// A versioned source report is copied as version 1, while an
							// unversioned one stays null. The remaining report settings are copied
							// as they are.
							var mergedReport = CreateHelper.CreateMergedReport(db, newCompany.CompanyID, "TP", taxPeriod.TaxPeriodID, sourceWorksheetReport.WorksheetRow, sourceWorksheetReport.Version == null ? null : (int?)1, sourceWorksheetReport.OriginalFile, sourceWorksheetReport.SelectedColumns, sourceWorksheetReport.ColumnTypes,
								sourceWorksheetReport.Designators, sourceWorksheetReport.SelectedRows, sourceWorksheetReport.KeyColumn, lockInfo, true);

							// Only the classifiers that belong to this source report are attached
							// to its copy.
							foreach (var sourceMergedReportClassifier in sourceMergedReportClassifiers.FilterByMergedReport(sourceWorksheetReport.MergedReportID))
							{
								CreateHelper.CreateMergedReportClassifier(db, newCompany.CompanyID, mergedReport.MergedReportID, sourceMergedReportClassifier.KeyValue, sourceMergedReportClassifier.ClassifierID, lockInfo, false);
							}
						}
						await db.SaveChangesAsync();

						// Buckets the source worksheet mappings by the first part of their decoded
						// ItemType, so that each bucket can be translated through the matching ID
						// map.
						var worksheetMappingCollection = new Dictionary<string, List<WorksheetMapping>>
						{
							{
								"CTC", new List<WorksheetMapping>()
							},
							{
								"RTC", new List<WorksheetMapping>()
							},
							{
								"RTCH", new List<WorksheetMapping>()
							},
							{
								"DTC", new List<WorksheetMapping>()
							},
							{
								"CTL", new List<WorksheetMapping>()
							},
							{
								"RTL", new List<WorksheetMapping>()
							},
							{
								"DISBS", new List<WorksheetMapping>()
							},
							{
								"GLR", new List<WorksheetMapping>()
							},
							{
								"CBC", new List<WorksheetMapping>()
							}
						};

						// Source company worksheet mappings
						foreach (var sourceWorksheetMapping in sourceWorksheetMappings)
						{
							// Tags outside these nine kinds match no case, so those mappings are
							// never copied.
							switch (SelectHelper.DecodeTag(sourceWorksheetMapping.ItemType).Item1)
							{
								case "CTC":
									worksheetMappingCollection["CTC"].Add(sourceWorksheetMapping);
									break;
								case "RTC":
									worksheetMappingCollection["RTC"].Add(sourceWorksheetMapping);
									break;
								case "RTCH":
									worksheetMappingCollection["RTCH"].Add(sourceWorksheetMapping);
									break;
								case "DTC":
									worksheetMappingCollection["DTC"].Add(sourceWorksheetMapping);
									break;
								case "CTL":
									worksheetMappingCollection["CTL"].Add(sourceWorksheetMapping);
									break;
								case "RTL":
									worksheetMappingCollection["RTL"].Add(sourceWorksheetMapping);
									break;
								case "DISBS":
									worksheetMappingCollection["DISBS"].Add(sourceWorksheetMapping);
									break;
								case "GLR":
									worksheetMappingCollection["GLR"].Add(sourceWorksheetMapping);
									break;
								case "CBC":
									worksheetMappingCollection["CBC"].Add(sourceWorksheetMapping);
									break;
							}
						}

						// Each bucket translates ItemID through the map for its kind. A mapping
						// whose item was not copied is skipped by ContainsKey, except the RTCH and
						// CBC mappings, which point at a single header row.
						foreach (var worksheetMapping in worksheetMappingCollection)
						{
							switch (worksheetMapping.Key)
							{
								case "CTC":
									foreach (var cpcWorksheetMapping in worksheetMapping.Value)
									{
										if (ctcItemsCreated.ContainsKey(cpcWorksheetMapping.ItemID))
										{
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, cpcWorksheetMapping.WorksheetRow, cpcWorksheetMapping.ItemType, ctcItemsCreated[cpcWorksheetMapping.ItemID], cpcWorksheetMapping.SignChange, cpcWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "RTC":
									foreach (var rtcWorksheetMapping in worksheetMapping.Value)
									{
										if (rtcItemsCreated.ContainsKey(rtcWorksheetMapping.ItemID))
										{
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, rtcWorksheetMapping.WorksheetRow, rtcWorksheetMapping.ItemType, rtcItemsCreated[rtcWorksheetMapping.ItemID], rtcWorksheetMapping.SignChange, rtcWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "RTCH":
									foreach (var rtchWorksheetMapping in worksheetMapping.Value)
									{
										CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, rtchWorksheetMapping.WorksheetRow, rtchWorksheetMapping.ItemType, rtcHeader.RTCHeaderID, rtchWorksheetMapping.SignChange, rtchWorksheetMapping.Percentage, lockInfo, false);
									}

									break;
								case "DTC":
									foreach (var dtcWorksheetMapping in worksheetMapping.Value)
									{
										if (dtcItemsCreated.ContainsKey(dtcWorksheetMapping.ItemID))
										{
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, dtcWorksheetMapping.WorksheetRow, dtcWorksheetMapping.ItemType, dtcItemsCreated[dtcWorksheetMapping.ItemID], dtcWorksheetMapping.SignChange, dtcWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "CTL":
									foreach (var ctlWorksheetMapping in worksheetMapping.Value)
									{
										if (ctlItemsCreated.ContainsKey(ctlWorksheetMapping.ItemID))
										{
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, ctlWorksheetMapping.WorksheetRow, ctlWorksheetMapping.ItemType, ctlItemsCreated[ctlWorksheetMapping.ItemID], ctlWorksheetMapping.SignChange, ctlWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "RTL":
									foreach (var rtlWorksheetMapping in worksheetMapping.Value)
									{
										if (rtlItemsCreated.ContainsKey(rtlWorksheetMapping.ItemID))
										{
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, rtlWorksheetMapping.WorksheetRow, rtlWorksheetMapping.ItemType, rtlItemsCreated[rtlWorksheetMapping.ItemID], rtlWorksheetMapping.SignChange, rtlWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "DISBS":
									foreach (var disbsWorksheetMapping in worksheetMapping.Value)
									{
										// DISBS item IDs are spread across the per-view maps, so
										// all of their keys are flattened for the check, and
										// Single then finds the owning source view.
										if (disbsItemsCreated.Values.SelectMany(x => x.Keys).Contains(disbsWorksheetMapping.ItemID))
										{
											var disbsView1 = sourceDISBSView.Single(x => x.DISBSItem.Any(y => y.DISBSItemID == disbsWorksheetMapping.ItemID));
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, disbsWorksheetMapping.WorksheetRow, disbsWorksheetMapping.ItemType, disbsItemsCreated[disbsView1][disbsWorksheetMapping.ItemID], disbsWorksheetMapping.SignChange, disbsWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "GLR":
									foreach (var glrWorksheetMapping in worksheetMapping.Value)
									{
										if (glrItemsCreated.ContainsKey(glrWorksheetMapping.ItemID))
										{
											CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, glrWorksheetMapping.WorksheetRow, glrWorksheetMapping.ItemType, glrItemsCreated[glrWorksheetMapping.ItemID], glrWorksheetMapping.SignChange, glrWorksheetMapping.Percentage, lockInfo, false);
										}
									}

									break;
								case "CBC":
									foreach (var cbcWorksheetMapping in worksheetMapping.Value)
									{
										CreateHelper.CreateWorksheetMapping(db, "TP", taxPeriod.TaxPeriodID, cbcWorksheetMapping.WorksheetRow, cbcWorksheetMapping.ItemType, cbc.CBCID, cbcWorksheetMapping.SignChange, cbcWorksheetMapping.Percentage, lockInfo, false);
									}

									break;
							}
						}
						// This is the last save of the copy and runs before change detection is
						// switched back on.
						await db.SaveChangesAsync();
					}
					finally
					{
						// These are restored even when the copy throws, but the exception still
						// ends the loop. Nothing in this method removes rows already saved for
						// earlier companies or for the failed one.
						db.Configuration.AutoDetectChangesEnabled = true;
						db.Configuration.ValidateOnSaveEnabled = true;
					}

					// Runs with change detection back on. Mappings for the new period are
					// refreshed first, then CTC, the DTC journals and DTC are calculated, in that
					// order.
					await WorkbookLogic.UpdateAllCalcMappings(db, calcHeader.TaxPeriodId, lockInfo, null);

					await CalculationLogic.CalculateCTC(db, calcHeader.Id, lockInfo);
					await CalculationLogic.CalculateAllDTCJournals(db, calcHeader.Id, lockInfo);
					await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);

					// When requested, RTL and CTL are calculated for the new period, in that
					// order, before the journal.
					if (GenCTL_RTLCalcs)
					{
						await CalculationLogic.CalculateRTL(db, calcHeader.TaxPeriodId, lockInfo);
						await CalculationLogic.CalculateCTL(db, calcHeader.TaxPeriodId, lockInfo);
					}

					await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
				}

				// One more save after every company has been copied and calculated.
				await db.SaveChangesAsync();
			}
			finally
			{
				// Only once-off locks are removed here. Any other lock is left in place after the
				// method returns.
				if (lockInfo.OnceOff)
				{
					await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
				}
			}
		}
	}
}
