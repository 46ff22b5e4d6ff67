/*
 * Copies one company's calculation setup into another company's calculation. This covers income
 * categories, the DTC, DDT, DISBS and GLR mappings, GLR items and journals, the period workbook,
 * worksheet attachments, worksheet mappings and user-created merged reports. After a lock is taken
 * and the preconditions are checked, the destination's existing mappings are deleted and saved,
 * and the copy is then rebuilt from the source rows. Copied rows get new keys, so the code builds
 * dictionaries from source IDs to destination IDs by matching on calculation group, calculation
 * item, income category or tax year number, and later steps look up their foreign keys in those
 * dictionaries. Changes are saved in three batches, and the screen lock is released in a finally
 * block when it is a once-off lock.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Every ValidationException below is thrown before any destination row is removed, so a
        /// failed precondition leaves the destination's calculation data as it was. Failures after
        /// the first SaveChangesAsync leave the batches already saved in place.
        /// </summary>
        public static async Task CloneCalculations(IRenveFenDbContext db, int sourceCompanyID, int destinationCompanyID, LockInfo lockInfo)
        {
            // The lock is acquired outside the try, so if GetLockOrFail throws, the finally block
            // does not run and no screen lock is removed here.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The destination tax periods; the whole copy targets the first element of this
                // list.
                var destinationTPs = FetchHelper.SelectTaxPeriodsByCompany(db, destinationCompanyID);

                // A destination with two or more tax periods is rejected, so templates are only
                // copied into a company's first calculation.
                if (destinationTPs.Count > 1)
                {
                    throw new ValidationException("The workbook templates can only be copied in the first calculation.");
                }

                // The source side is the header that SelectCalcHeaderLastByCompany returns for the
                // source company, and its TaxPeriodId drives every later source lookup.
                var sourceCalculation = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, sourceCompanyID);

                // Both calculations must have OpeningBalancesEntered set before any data is
                // removed; the destination check follows once its header is loaded.
                if (!sourceCalculation.OpeningBalancesEntered)
                {
                    throw new ValidationException("DTC opening balances must be accepted in the source calculation.");
                }

                // The source tax period is loaded on its own because the CIC rates, the GLR header
                // and the source workbook are all selected by its TaxPeriodID.
                var sourceTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, sourceCalculation.TaxPeriodId);
                // Element 0 is the destination's only tax period once the count check above has
                // passed.
                var destinationTaxPeriod = destinationTPs[0];

                // The destination calculation header is the one attached to that single tax
                // period.
                var destinationCalculation = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, destinationTaxPeriod.TaxPeriodID);

                if (!destinationCalculation.OpeningBalancesEntered)
                {
                    throw new ValidationException("DTC opening balances must be accepted in the current calculation.");
                }

                // A false result from CheckTemplateMismatch aborts the clone. The matching further
                // down compares CalculationGroupID and CalculationItemID values directly across
                // the two companies, so it depends on both companies sharing the same templates.
                if (CheckTemplateMismatch(db, sourceCalculation, destinationCalculation) == false)
                {
                    throw new ValidationException("The templates for the company to clone from do not match the current company's templates.");
                }

                // RTC headers for both calculations; their header IDs select the item lists that
                // are paired below.
                var sourceRTC = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, sourceCalculation.Id);
                var destinationRTC = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, destinationCalculation.Id);

                var sourceCTLOB = DatabaseSelector.SelectCTLOBHeaderByCompany(db, sourceCompanyID);

                // The acceptance rule applies only to an opening-balance header whose
                // CreatedByUserID is non-zero. A header with CreatedByUserID 0 passes whether or
                // not IsAccepted is set. The same test is repeated for the destination CTL header
                // and for both RTL headers.
                if (sourceCTLOB.CreatedByUserID != 0 && !sourceCTLOB.IsAccepted)
                {
                    throw new ValidationException("CTL opening balances must be accepted in the source calculation.");
                }

                var destinationCTLOB = DatabaseSelector.SelectCTLOBHeaderByCompany(db, destinationCompanyID);

                if (destinationCTLOB.CreatedByUserID != 0 && !destinationCTLOB.IsAccepted)
                {
                    throw new ValidationException("CTL opening balances must be accepted in the current calculation.");
                }

                // CTL headers are chosen per tax period, and their items are paired by tax year
                // further down.
                var sourceCTL = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, sourceCalculation.TaxPeriodId);

                var destinationCTL = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, destinationCalculation.TaxPeriodId);

                var sourceRTLOB = DatabaseSelector.SelectRTLOBHeaderByCompany(db, sourceCompanyID);

                if (sourceRTLOB.CreatedByUserID != 0 && !sourceRTLOB.IsAccepted)
                {
                    throw new ValidationException("RTL opening balances must be accepted in the source calculation.");
                }

                var destinationRTLOB = DatabaseSelector.SelectRTLOBHeaderByCompany(db, destinationCompanyID);

                if (destinationRTLOB.CreatedByUserID != 0 && !destinationRTLOB.IsAccepted)
                {
                    throw new ValidationException("RTL opening balances must be accepted in the current calculation.");
                }

                var sourceRTL = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, sourceCalculation.TaxPeriodId);

                var destinationRTL = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, destinationCalculation.TaxPeriodId);

                // Clearing the destination starts here. Each loop enumerates a ToArray copy, so
                // Remove can change the tracked set without disturbing the enumeration.
                foreach (var dtcMapping in DatabaseSelector.TrackDTCMappings(db, destinationCalculation.Id).ToArray())
                {
                    db.DTCMapping.Remove(dtcMapping);
                }

                // DDT and DISBS headers are chosen by company and by the destination calculation's
                // tax period, and the same headers receive the copied mappings later.
                var destinationDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, destinationCompanyID, destinationCalculation.TaxPeriodId);

                // DDT mappings are found through their DDTView's DDTHeaderID rather than a header
                // key of their own.
                foreach (var ddtMapping in db.DDTMapping.Where(x => x.DDTView.DDTHeaderID == destinationDDT.DDTHeaderID).ToList().ToArray())
                {
                    db.DDTMapping.Remove(ddtMapping);
                }

                var destinationDISBS = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, destinationCompanyID, destinationCalculation.TaxPeriodId);

                foreach (var disbsMapping in db.DISBSMapping.Where(x => x.DISBSView.DISBSHeaderID == destinationDISBS.DISBSHeaderID).ToList().ToArray())
                {
                    db.DISBSMapping.Remove(disbsMapping);
                }

                // For the destination GLR header, the mappings, journals and items are all
                // removed. GLR items are later re-created from the source rather than matched.
                var destinationGLR = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, destinationCompanyID, destinationCalculation.TaxPeriodId);
                foreach (var glrMapping in DatabaseSelector.TrackGLRMappings(db, destinationGLR.GLRHeaderID).ToArray())
                {
                    db.GLRMapping.Remove(glrMapping);
                }

                foreach (var glrJournal in DatabaseSelector.TrackGLRJournals(db, destinationGLR.GLRHeaderID).ToArray())
                {
                    db.GLRJournal.Remove(glrJournal);
                }

                foreach (var glrItem in DatabaseSelector.TrackGLRItems(db, destinationGLR.GLRHeaderID).ToArray())
                {
                    db.GLRItem.Remove(glrItem);
                }

                // Worksheet mappings are keyed by calculation type "TP" and the tax period ID. All
                // of the destination period's mappings are removed and rebuilt later from the
                // source period's.
                foreach (var worksheetMapping in DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", destinationCalculation.TaxPeriodId).ToArray())
                {
                    db.WorksheetMapping.Remove(worksheetMapping);
                }
                // Saving here commits the deletions before the rebuild, so the later database
                // queries no longer return the removed rows.
                await db.SaveChangesAsync();

                var sourceCompanyCalculationGroups = FetchHelper.SelectCalculationGroupsByCompany(db, sourceCompanyID);
                var sourceCompanyCalculationItems = FetchHelper.SelectCalculationItemsByCompany(db, sourceCompanyID);
                var sourceCTCIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, sourceCalculation.Id);
                var destinationCompanyCalculationGroups = FetchHelper.SelectCalculationGroupsByCompany(db, destinationCompanyID);
                var destinationCompanyCalculationItems = FetchHelper.SelectCalculationItemsByCompany(db, destinationCompanyID);
                // Income categories attached to the destination calculation are deleted one by one
                // through CTCLogic, which receives the destination's CTC groups and items fetched
                // just above. The same two lists are passed again when the source categories are
                // re-added.
                var deleteInfo = FetchHelper.SelectIncomeCategoriesByCalculation(db, destinationCalculation.Id);
                var destinationCompanyCalculationGroupsCTC = FetchHelper.SelectCalculationGroupsCTCByHeader(db, destinationCalculation.Id);
                var destinationCompanyCalculationItemsCTC = FetchHelper.SelectCalculationItemsCTCByHeader(db, destinationCalculation.Id);
                foreach (var dif in deleteInfo)
                {
                    await CTCLogic.DeleteIncomeCategory(db,
                        destinationCalculation.Id, dif.CompanyIncomeCategoryID, destinationCompanyCalculationGroupsCTC, destinationCompanyCalculationItemsCTC, lockInfo);
                }
                // After the calculation-level categories are gone, the destination's company-level
                // CompanyIncomeCategory rows are removed too, so the source's set replaces them
                // entirely.
                var destinationCompanyIncomeCategories = DatabaseSelector.TrackCompanyIncomeCategoriesByCompany(db, destinationCompanyID);

                foreach (var companyIncomeCategory in destinationCompanyIncomeCategories.ToArray())
                {
                    db.CompanyIncomeCategory.Remove(companyIncomeCategory);
                }

                // Maps each source CompanyIncomeCategoryID to the ID of its copy in the
                // destination. For example, if source category 12 is copied and the passthrough
                // returns a row with ID 57, the map holds 12 → 57, and CTC items in category 12
                // are later searched for under 57.
                var sourceDestIncomeCategoryMapping = new Dictionary<int, int>();

                var sourceCompanyIncomeCategories = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, sourceCompanyID);

                foreach (var sourceCompanyIncomeCategory in sourceCompanyIncomeCategories)
                {
                    // CopyFrom fills a new entity from the source row, and only CompanyID is
                    // overwritten before the passthrough adds it.
                    var destinationCompanyIncomeCategory = InitHelper.CopyFrom(new RenveFen.Data.CompanyIncomeCategory(), sourceCompanyIncomeCategory);
                    destinationCompanyIncomeCategory.CompanyID = destinationCompanyID;
                    var ret = ManagerLogic.AddCompanyIncomeCategoryPassthrough(db, destinationCompanyIncomeCategory, lockInfo);
                    sourceDestIncomeCategoryMapping[sourceCompanyIncomeCategory.CompanyIncomeCategoryID] = ret.CompanyIncomeCategoryID;
                }

                destinationCompanyIncomeCategories = DatabaseSelector.TrackCompanyIncomeCategoriesByCompany(db, destinationCompanyID);

                // The 0 → 0 entry lets items whose IncomeCategoryID is 0 pass through the indexer
                // lookups below unchanged. Without it the indexer would throw KeyNotFoundException
                // for them.
                sourceDestIncomeCategoryMapping[0] = 0;

                // Rates come from the source tax period, so each re-added category keeps the tax
                // rate it had in the source calculation, under the mapped destination category ID.
                var cicRates = DatabaseSelector.SelectCICRatesByTaxPeriod(db, sourceTaxPeriod.TaxPeriodID);

                foreach (var incomeCategory in sourceCTCIncomeCategories)
                {
                    var cicRate = cicRates.FilterByCompanyIncomeCategory(incomeCategory.CompanyIncomeCategoryID);
                    // cicRate is the source rate row filtered to this source category, and only
                    // its TaxRate is carried over.
                    await CTCLogic.AddIncomeCategory(db, destinationCalculation.Id, sourceDestIncomeCategoryMapping[incomeCategory.CompanyIncomeCategoryID], cicRate.TaxRate, destinationCompanyCalculationGroupsCTC, destinationCompanyCalculationItemsCTC, lockInfo);
                }

                // Maps each source CTC item to the destination CTC item with the same group, item
                // and mapped income category. For example, source group 3, item 8, category 12
                // pairs with destination group 3, item 8, category 57. SingleOrDefault throws if
                // two destination items match. This map supplies the CTC keys for the DTC and
                // DISBS mappings.
                var sourceDestCTCItemMapping = new Dictionary<long, long>();
                var destinationCTCItems = DatabaseSelector.SelectCTCItems(db, destinationCalculation.Id).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                var sourceCTCItems = DatabaseSelector.SelectCTCItems(db, sourceCalculation.Id).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                foreach (var sourceCTCItem in sourceCTCItems)
                {
                    var destinationCTCItem = destinationCTCItems.Where(x => x.Item.CalculationGroupID == sourceCTCItem.Item.CalculationGroupID
                                                                         && x.Item.CalculationItemID == sourceCTCItem.Item.CalculationItemID
                                                                         && x.Item.IncomeCategoryID == sourceDestIncomeCategoryMapping[sourceCTCItem.Item.IncomeCategoryID]).SingleOrDefault();
                    sourceDestCTCItemMapping[sourceCTCItem.Item.CTCItemID] = destinationCTCItem.Item.CTCItemID;
                }

                // RTC items are paired the same way, except that the income category ID is
                // compared unmapped.
                var sourceDestRTCItemMapping = new Dictionary<long, long>();
                var destinationRTCItems = DatabaseSelector.SelectRTCItems(db, destinationRTC.RTCHeaderID).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                var sourceRTCItems = DatabaseSelector.SelectRTCItems(db, sourceRTC.RTCHeaderID).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                foreach (var sourceRTCItem in sourceRTCItems)
                {
                    var destinationRTCItem = destinationRTCItems.Where(x => x.Item.CalculationGroupID == sourceRTCItem.Item.CalculationGroupID
                                                                         && x.Item.CalculationItemID == sourceRTCItem.Item.CalculationItemID
                                                                         && x.Item.IncomeCategoryID == sourceRTCItem.Item.IncomeCategoryID).SingleOrDefault();
                    sourceDestRTCItemMapping[sourceRTCItem.Item.RTCItemID] = destinationRTCItem.Item.RTCItemID;
                }

                // Only DTC items with a CalculationItemID go into the DTC map. Source DTC mappings
                // and DDT mappings are looked up by DTCItemID in it, and the indexer throws for
                // any ID that is absent.
                var sourceDTCItems = await DatabaseSelector.SelectDTCItems(db, sourceCalculation.Id);
                var sourceNonDefaultItems = sourceDTCItems.Where(dti => dti.CalculationItemID.HasValue).Select(FetchHelper.CalculationGroupItemSelector).ToList();

                var sourceDTCMappings = DatabaseSelector.SelectDTCMappings(db, sourceCalculation.Id);

                var destinationDTCItems = await DatabaseSelector.SelectDTCItems(db, destinationCalculation.Id);
                var destinationNonDefaultItems = destinationDTCItems.Where(dti => dti.CalculationItemID.HasValue).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                var sourceDestDTCItemMapping = new Dictionary<long, long>();
                foreach (var sourceDTCItem in sourceNonDefaultItems)
                {
                    var destinationDTCItem = destinationNonDefaultItems.Where(x => x.Item.CalculationGroupID == sourceDTCItem.Item.CalculationGroupID
                                                                         && x.Item.CalculationItemID == sourceDTCItem.Item.CalculationItemID
                                                                         && x.Item.IncomeCategoryID == sourceDTCItem.Item.IncomeCategoryID).SingleOrDefault();
                    sourceDestDTCItemMapping[sourceDTCItem.Item.DTCItemID] = destinationDTCItem.Item.DTCItemID;
                }
                // Each source DTC mapping is recreated on the destination calculation, pointing at
                // the paired destination DTC and CTC items.
                foreach (var sourceDTCMapping in sourceDTCMappings)
                {
                    DTCLogic.AddDTCMappingPassthrough(db, destinationCalculation.Id, sourceDestDTCItemMapping[sourceDTCMapping.DTCItemID], sourceDestCTCItemMapping[sourceDTCMapping.CTCItemID], lockInfo);
                }

                // Tax years pair by Number. A source year with no destination year of the same
                // number is left out, which drops every CTL and RTL item in that year.
                // SingleOrDefault throws if the destination has two years with one number.
                var sourceTaxYears = DatabaseSelector.SelectTaxYearsByCompany(db, sourceCompanyID);
                var destinationTaxYears = DatabaseSelector.SelectTaxYearsByCompany(db, destinationCompanyID);
                var sourceDestTaxYearMapping = new Dictionary<int, int>();
                foreach (var sourceTaxYear in sourceTaxYears)
                {
                    var destinationTaxYear = destinationTaxYears.Where(x => x.Number == sourceTaxYear.Number).SingleOrDefault();
                    if (destinationTaxYear != null)
                    {
                        sourceDestTaxYearMapping[sourceTaxYear.TaxYearID] = destinationTaxYear.TaxYearID;
                    }
                }

                var sourceCTLItems = DatabaseSelector.SelectCTLItems(db, sourceCTL.CTLHeaderID).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                var destinationCTLItems = DatabaseSelector.SelectCTLItems(db, destinationCTL.CTLHeaderID).Select(FetchHelper.CalculationGroupItemSelector).ToList();

                var sourceDestCTLItemMapping = new Dictionary<long, long>();
                // CTL items match on mapped tax year, group and item, without comparing income
                // category. A source item stays unmapped when its year is unmapped or no
                // destination item matches. Only mapped items get CTL worksheet mappings later.
                foreach (var sourceCTLItem in sourceCTLItems)
                {
                    if (sourceDestTaxYearMapping.ContainsKey(sourceCTLItem.TaxYear.TaxYearID))
                    {
                        var destinationCTLItem = destinationCTLItems.Where(x => x.TaxYear.TaxYearID == sourceDestTaxYearMapping[sourceCTLItem.TaxYear.TaxYearID]
                                                                                && x.Item.CalculationGroupID == sourceCTLItem.Item.CalculationGroupID
                                                                                && x.Item.CalculationItemID == sourceCTLItem.Item.CalculationItemID).SingleOrDefault();
                        if (destinationCTLItem != null)
                        {
                            sourceDestCTLItemMapping[sourceCTLItem.Item.CTLItemID] = destinationCTLItem.Item.CTLItemID;
                        }
                    }
                }

                // RTL items follow the same rules as CTL, and this map likewise filters the RTL
                // worksheet mappings.
                var sourceRTLItems = DatabaseSelector.SelectRTLItems(db, sourceRTL.RTLHeaderID).Select(FetchHelper.CalculationGroupItemSelector).ToList();
                var destinationRTLItems = DatabaseSelector.SelectRTLItems(db, destinationRTL.RTLHeaderID).Select(FetchHelper.CalculationGroupItemSelector).ToList();

                var sourceDestRTLItemMapping = new Dictionary<long, long>();
                foreach (var sourceRTLItem in sourceRTLItems)
                {
                    if (sourceDestTaxYearMapping.ContainsKey(sourceRTLItem.TaxYear.TaxYearID))
                    {
                        var destinationRTLItem = destinationRTLItems.Where(x => x.TaxYear.TaxYearID == sourceDestTaxYearMapping[sourceRTLItem.TaxYear.TaxYearID]
                                                                             && x.Item.CalculationGroupID == sourceRTLItem.Item.CalculationGroupID
                                                                             && x.Item.CalculationItemID == sourceRTLItem.Item.CalculationItemID).SingleOrDefault();
                        if (destinationRTLItem != null)
                        {
                            sourceDestRTLItemMapping[sourceRTLItem.Item.RTLItemID] = destinationRTLItem.Item.RTLItemID;
                        }
                    }
                }

                // DDT is copied view by view for the source header of the source calculation's tax
                // period.
                var sourceDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, sourceCompanyID, sourceCalculation.TaxPeriodId);

                foreach (var sourceDDTView in db.DDTView.Where(x => x.DDTHeaderID == sourceDDT.DDTHeaderID).ToList())
                {
                    var sourceDDTItems = db.DDTItem.Include(x => x.CalculationGroup).Include(x => x.CalculationItem).Where(x => x.DDTViewID == sourceDDTView.DDTViewID).ToList();
                    var sourceDDTMappings = db.DDTMapping.Where(x => x.DDTViewID == sourceDDTView.DDTViewID).ToList();

                    // The destination view is the one with the same Name under the destination DDT
                    // header. Single throws if there is none or more than one.
                    var destinationDDTView = db.DDTView.Single(x => x.DDTHeaderID == destinationDDT.DDTHeaderID && x.Name == sourceDDTView.Name);

                    var destinationDDTItems = db.DDTItem.Include(x => x.CalculationGroup).Include(x => x.CalculationItem).Where(x => x.DDTViewID == destinationDDTView.DDTViewID).ToList();

                    // This item map is rebuilt for each view, so item IDs never pair across views.
                    // Items match on group, item and the unmapped income category.
                    var sourceDestDDTItemMapping = new Dictionary<long, long>();

                    foreach (var sourceDDTItem in sourceDDTItems)
                    {
                        var destinationDDTItem = destinationDDTItems.Where(dti => dti.CalculationGroupID == sourceDDTItem.CalculationGroupID
                                                                               && dti.CalculationItemID == sourceDDTItem.CalculationItemID
                                                                               && dti.IncomeCategoryID == sourceDDTItem.IncomeCategoryID).SingleOrDefault();
                        sourceDestDDTItemMapping[sourceDDTItem.DDTItemID] = destinationDDTItem.DDTItemID;
                    }

                    // Only DDT mappings that carry a DTCItemID are recreated, with the DTC item
                    // translated through the DTC map built earlier.
                    foreach (var sourceDDTMapping in sourceDDTMappings.Where(x => x.DTCItemID != null))
                    {
                        DDTLogic.AddDDTMappingPassthrough(db, destinationDDTView.DDTViewID, sourceDestDDTItemMapping[sourceDDTMapping.DDTItemID], sourceDestDTCItemMapping[(long)sourceDDTMapping.DTCItemID], false, lockInfo);
                    }
                }

                // DISBS keeps one item map per source view, keyed by the view object itself,
                // because the GLR mappings and the DISBS worksheet mappings later search each
                // view's map in turn.
                var sourceDISBS = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, sourceCompanyID, sourceCalculation.TaxPeriodId);
                var sourceDISBSViews = db.DISBSView.Where(x => x.DISBSHeaderID == sourceDISBS.DISBSHeaderID).ToList();

                var disbsViewsSourceDestDISBSItemMapping = new Dictionary<DISBSView, Dictionary<long, long>>();

                foreach (var disbsView in sourceDISBSViews)
                {
                    var sourceDISBSItems = db.DISBSItem.Include(x => x.CalculationGroup).Include(x => x.CalculationItem).Where(x => x.DISBSViewID == disbsView.DISBSViewID).ToList();
                    var sourceDISBSMappings = db.DISBSMapping.Where(x => x.DISBSViewID == disbsView.DISBSViewID).ToList();

                    // As with DDT, the destination view is found by Name, and Single throws unless
                    // exactly one matches.
                    var destinationDISBSView = db.DISBSView.Single(x => x.DISBSHeaderID == destinationDISBS.DISBSHeaderID && x.Name == disbsView.Name);

                    var destinationDISBSItems = db.DISBSItem.Include(x => x.CalculationGroup).Include(x => x.CalculationItem).Where(x => x.DISBSViewID == destinationDISBSView.DISBSViewID).ToList();

                    disbsViewsSourceDestDISBSItemMapping.Add(disbsView, new Dictionary<long, long>());

                    // DISBS items match on group and item only. A source item without a match is
                    // skipped, and any DISBS or GLR mapping that points at it is then not copied.
                    foreach (var sourceDISBSItem in sourceDISBSItems)
                    {
                        var destinationDISBSItem = destinationDISBSItems.Where(dti => dti.CalculationGroupID == sourceDISBSItem.CalculationGroupID
                                                                                   && dti.CalculationItemID == sourceDISBSItem.CalculationItemID).SingleOrDefault();

                        if (destinationDISBSItem != null)
                        {
                            disbsViewsSourceDestDISBSItemMapping[disbsView][sourceDISBSItem.DISBSItemID] = destinationDISBSItem.DISBSItemID;
                        }
                    }

                    // A DISBS mapping is copied only when it has a CTCItemID and its DISBS item
                    // was paired. The CTC item is translated through the CTC map.
                    foreach (var sourceDISBSMapping in sourceDISBSMappings.Where(x => x.CTCItemID != null))
                    {
                        if (disbsViewsSourceDestDISBSItemMapping[disbsView].ContainsKey(sourceDISBSMapping.DISBSItemID))
                        {
                            DISBSLogic.AddDISBSMappingPassthrough(db, destinationDISBSView.DISBSViewID, disbsViewsSourceDestDISBSItemMapping[disbsView][sourceDISBSMapping.DISBSItemID], sourceDestCTCItemMapping[(long)sourceDISBSMapping.CTCItemID], false, lockInfo);
                        }
                    }
                }

                // The source GLR header's items, journals and mappings are all read before any
                // copies are made.
                var sourceGLR = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, sourceCompanyID, sourceTaxPeriod.TaxPeriodID);

                var sourceGLRItems = DatabaseSelector.SelectGLRItems(db, sourceGLR.GLRHeaderID);
                var sourceGLRJournals = DatabaseSelector.SelectGLRJournals(db, sourceGLR.GLRHeaderID);
                var sourceGLRMappings = DatabaseSelector.SelectGLRMappings(db, sourceGLR.GLRHeaderID);

                var sourceDestGLRItemMapping = new Dictionary<long, long>();

                // Each source GLR item is re-created under the destination GLR header through
                // LogLogic.LogChange, which receives the new entity and a lambda that fills its
                // fields.
                foreach (var sourceGLRItem in sourceGLRItems)
                {
                    var destinationGLRItem = db.GLRItem.Create();
                    LogLogic.LogChange(db.TransactionID, destinationGLRItem.GLRItemID, lockInfo.UserID, destinationGLRItem, (newRecord) =>
                    {
                        newRecord.GLRHeaderID = destinationGLR.GLRHeaderID;
                        newRecord.HeaderName = sourceGLRItem.HeaderName;
                        // ConstructionAccrualRelated is not copied as-is; GLRCategoryRuleLogic
                        // recomputes it from the source ReceivableType and the source value.
                        newRecord.ConstructionAccrualRelated = GLRCategoryRuleLogic.ConstructionAccordingToRelatedExpenseRule(sourceGLRItem.ReceivableType, sourceGLRItem.ConstructionAccrualRelated);
                        newRecord.AccountNo = sourceGLRItem.AccountNo;
                        newRecord.AccountName = sourceGLRItem.AccountName;
                        newRecord.DebitBalance = sourceGLRItem.DebitBalance;
                        newRecord.CreditBalance = sourceGLRItem.CreditBalance;
                        newRecord.Description = sourceGLRItem.Description;
                        newRecord.InvoiceNo = sourceGLRItem.InvoiceNo;
                        newRecord.ReceiptNo = sourceGLRItem.ReceiptNo;
                        newRecord.InvoiceDate = sourceGLRItem.InvoiceDate;
                        newRecord.InvoiceCurrency = sourceGLRItem.InvoiceCurrency;
                        newRecord.InvoiceAmount = sourceGLRItem.InvoiceAmount;
                        newRecord.ExchangeRate = sourceGLRItem.ExchangeRate;
                        newRecord.ReceiptDate = sourceGLRItem.ReceiptDate;
                        newRecord.ReceiptCurrency = sourceGLRItem.ReceiptCurrency;
                        newRecord.ReceiptAmount = sourceGLRItem.ReceiptAmount;
                        newRecord.AccrualDay = sourceGLRItem.AccrualDay;
                        newRecord.ReceivableType = sourceGLRItem.ReceivableType;
                        newRecord.DisplayOrder = sourceGLRItem.DisplayOrder;
                    });
                    // The ID is read from the new entity after LogChange and recorded against the
                    // source GLR item for use in the GLR mappings below.
                    sourceDestGLRItemMapping[sourceGLRItem.GLRItemID] = destinationGLRItem.GLRItemID;
                }

                // Journals are copied field by field and need no ID map, since nothing copied here
                // refers to them.
                foreach (var sourceGLRJournal in sourceGLRJournals)
                {
                    var destinationGLRJournal = db.GLRJournal.Create();
                    LogLogic.LogChange(db.TransactionID, destinationGLRJournal.GLRJournalID, lockInfo.UserID, destinationGLRJournal, (newRecord) =>
                    {
                        newRecord.GLRHeaderID = destinationGLR.GLRHeaderID;
                        newRecord.Description = sourceGLRJournal.Description;
                        newRecord.JournalDate = sourceGLRJournal.JournalDate;
                        newRecord.Debit = sourceGLRJournal.Debit;
                        newRecord.Credit = sourceGLRJournal.Credit;
                        newRecord.DisplayOrder = sourceGLRJournal.DisplayOrder;
                    });
                }

                // A GLR mapping is recreated for each source view whose item map contains its
                // DISBSItemID. It links the new GLR item to that view's destination DISBS item,
                // and mappings whose DISBS item was not paired are dropped.
                foreach (var disbsView in sourceDISBSViews)
                {
                    foreach (var sourceGLRMapping in sourceGLRMappings)
                    {
                        if (disbsViewsSourceDestDISBSItemMapping[disbsView].ContainsKey((long)sourceGLRMapping.DISBSItemID))
                        {
                            RenveFen.Logic.Calculations.Accrual.GLR.GeneralLedgerReconLogic.AddGLRMappingPassthrough(db, destinationGLR.GLRHeaderID, sourceDestGLRItemMapping[sourceGLRMapping.GLRItemID], disbsViewsSourceDestDISBSItemMapping[disbsView][(long)sourceGLRMapping.DISBSItemID], false, lockInfo);
                        }
                    }
                }

                // The source workbook is rendered for the source tax period and is only used when
                // the destination period yields no rendered workbook.
                var sourceWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", sourceTaxPeriod.TaxPeriodID, lockInfo.UserID);

                var templateWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", destinationCalculation.TaxPeriodId, lockInfo.UserID);
                // A null destination workbook means the source workbook is cloned into the
                // destination period. Otherwise a new workbook is created for that period.
                if (templateWorkbook == null)
                {
                    await db.WorkbookCache.CloneWorkbookToNewPeriod("TP", destinationCalculation.TaxPeriodId, lockInfo.UserID, sourceWorkbook);
                }
                else
                {
                    await db.WorkbookCache.CreateNewWorkbookForPeriod("TP", destinationCalculation.TaxPeriodId, lockInfo.UserID);
                }

                // Destination attachments are removed, and each source attachment is added again
                // with the same defined name, file name and sequence. Clone gives the new row its
                // own copy of the byte array.
                var sourceAttachments = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, "TP", sourceCalculation.TaxPeriodId);
                var destinationAttachments = DatabaseSelector.TrackWorksheetAttachmentsByCalculationTypeAndID(db, "TP", destinationCalculation.TaxPeriodId);

                foreach (var destinationAttachment in destinationAttachments.ToArray())
                {
                    db.WorksheetAttachment.Remove(destinationAttachment);
                }

                foreach (var sourceAttachment in sourceAttachments)
                {
                    var addAttachmentRet = WorkbookLogic.AddWorksheetAttachmentPassthrough(db, "TP", destinationCalculation.TaxPeriodId, sourceAttachment.DefinedName, sourceAttachment.FileName, sourceAttachment.Sequence, (byte[])sourceAttachment.Attachment.Clone(), lockInfo);
                }

                // One bucket for each of nine item types. A source mapping whose decoded tag
                // prefix is not one of these keys goes into no bucket and is not copied.
                var destinationWorkbookMappingsByItemType = new Dictionary<string, List<WorksheetMapping>>() { { "CTC", new List<WorksheetMapping>() }, { "RTC", new List<WorksheetMapping>() }, { "RTCH", new List<WorksheetMapping>() }, { "DTC", new List<WorksheetMapping>() }, { "CTL", new List<WorksheetMapping>() }, { "RTL", new List<WorksheetMapping>() }, { "DISBS", new List<WorksheetMapping>() }, { "GLR", new List<WorksheetMapping>() }, { "CBC", new List<WorksheetMapping>() } };
                var sourceWorkbookMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", sourceCalculation.TaxPeriodId);
                foreach (var sourceWorkbookMapping in sourceWorkbookMappings)
                {
                    // DecodeTag splits the ItemType tag, and Item1 is the prefix that picks the
                    // bucket.
                    switch (SelectHelper.DecodeTag(sourceWorkbookMapping.ItemType).Item1)
                    {
                        case "CTC":
                            destinationWorkbookMappingsByItemType["CTC"].Add(sourceWorkbookMapping);
                            break;
                        case "RTC":
                            destinationWorkbookMappingsByItemType["RTC"].Add(sourceWorkbookMapping);
                            break;
                        case "RTCH":
                            destinationWorkbookMappingsByItemType["RTCH"].Add(sourceWorkbookMapping);
                            break;
                        case "DTC":
                            destinationWorkbookMappingsByItemType["DTC"].Add(sourceWorkbookMapping);
                            break;
                        case "CTL":
                            destinationWorkbookMappingsByItemType["CTL"].Add(sourceWorkbookMapping);
                            break;
                        case "RTL":
                            destinationWorkbookMappingsByItemType["RTL"].Add(sourceWorkbookMapping);
                            break;
                        case "DISBS":
                            destinationWorkbookMappingsByItemType["DISBS"].Add(sourceWorkbookMapping);
                            break;
                        case "GLR":
                            destinationWorkbookMappingsByItemType["GLR"].Add(sourceWorkbookMapping);
                            break;
                        case "CBC":
                            destinationWorkbookMappingsByItemType["CBC"].Add(sourceWorkbookMapping);
                            break;
                    }
                }

                // Each bucket becomes new WorksheetMapping rows, each created through
                // LogLogic.LogChange with the Add*WorkbookMapping method for its type. CTC, RTC,
                // RTCH, DTC and GLR mappings are copied without any filter.
                foreach (var worksheetMappingByItemType in destinationWorkbookMappingsByItemType)
                {
                    switch (worksheetMappingByItemType.Key)
                    {
                        case "CTC":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    var newMapping = db.WorksheetMapping.Create();
                                    LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddCTCWorkbookMapping(newRecord, sourceMapping));
                                }
                            }
                            break;
                        case "RTC":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    var newMapping = db.WorksheetMapping.Create();
                                    LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddRTCWorkbookMapping(newRecord, sourceMapping));
                                }
                            }
                            break;
                        case "RTCH":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    var newMapping = db.WorksheetMapping.Create();
                                    LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddRTCHWorkbookMapping(newRecord, sourceMapping));
                                }
                            }
                            break;
                        case "DTC":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    var newMapping = db.WorksheetMapping.Create();
                                    LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddDTCWorkbookMapping(newRecord, sourceMapping));
                                }
                            }
                            break;
                        case "CTL":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    // A CTL mapping is copied only if its ItemID is a source CTL
                                    // item that found a destination match. Its tag is rebuilt from
                                    // the decoded prefix with string.Empty as the second part and
                                    // handed to the helper.
                                    if (sourceDestCTLItemMapping.ContainsKey(sourceMapping.ItemID))
                                    {
                                        var sourceMappingTagInfo = SelectHelper.DecodeTag(sourceMapping.ItemType);
                                        var newItemType = SelectHelper.CreateTag(sourceMappingTagInfo.Item1, string.Empty);
                                        var newMapping = db.WorksheetMapping.Create();
                                        LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddCTLWorkbookMapping(newRecord, sourceMapping, newItemType));
                                    }
                                }
                            }
                            break;
                        case "RTL":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    // RTL mappings are filtered by the RTL item map and get the
                                    // same rebuilt tag.
                                    if (sourceDestRTLItemMapping.ContainsKey(sourceMapping.ItemID))
                                    {
                                        var sourceMappingTagInfo = SelectHelper.DecodeTag(sourceMapping.ItemType);
                                        var newItemType = SelectHelper.CreateTag(sourceMappingTagInfo.Item1, string.Empty);
                                        var newMapping = db.WorksheetMapping.Create();
                                        LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddRTLWorkbookMapping(newRecord, sourceMapping, newItemType));
                                    }
                                }
                            }
                            break;
                        case "DISBS":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                // Each DISBS mapping is checked against every source view's item
                                // map, and one new mapping is created for each view whose map
                                // contains its ItemID.
                                foreach (var disbsView in sourceDISBSViews)
                                {
                                    foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                    {
                                        if (disbsViewsSourceDestDISBSItemMapping[disbsView].ContainsKey(sourceMapping.ItemID))
                                        {
                                            var newMapping = db.WorksheetMapping.Create();
                                            LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddDISBSWorkbookMapping(newRecord, sourceMapping));
                                        }
                                    }
                                }
                            }
                            break;
                        case "GLR":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                {
                                    var newMapping = db.WorksheetMapping.Create();
                                    LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddGLRWorkbookMapping(newRecord, sourceMapping));
                                }
                            }
                            break;
                        case "CBC":
                            if (worksheetMappingByItemType.Value.Count > 0)
                            {
                                // CBC mappings are copied only when the destination period's CBC
                                // has AllowEdit set; otherwise all of them are dropped.
                                var destinationCBC = DatabaseSelector.SelectCBCByTaxPeriod(db, destinationTaxPeriod.TaxPeriodID);

                                if (destinationCBC.AllowEdit)
                                {
                                    foreach (var sourceMapping in worksheetMappingByItemType.Value)
                                    {
                                        var newMapping = db.WorksheetMapping.Create();
                                        LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, (newRecord) => AddCBCWorkbookMapping(newRecord, sourceMapping));
                                    }
                                }
                            }
                            break;
                    }
                }

                // The second save persists the pending mappings, GLR rows, attachments and
                // worksheet mappings before the merged reports are replaced.
                await db.SaveChangesAsync();

                // The source list is the period's worksheet reports plus its latest trial balance.
                // On the destination side, every trial balance is collected for removal.
                var sourceMergedReports = await DatabaseSelector.SelectWorksheetReportsByCalculationTypeAndID(db, "TP", sourceCalculation.TaxPeriodId);

                sourceMergedReports.Add(await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", sourceCalculation.TaxPeriodId));

                var destinationMergedReports = DatabaseSelector.TrackWorksheetReportsByCalculationTypeAndID(db, "TP", destinationCalculation.TaxPeriodId);

                destinationMergedReports.AddRange(DatabaseSelector.TrackTrialBalancesByCalculationTypeAndID(db, "TP", destinationCalculation.TaxPeriodId));

                // Only destination reports with a non-zero CreatedByUserID are removed, each after
                // its classifiers, and reports with CreatedByUserID 0 stay in place. The same test
                // picks which source reports are copied.
                foreach (var destinationMergedReport in destinationMergedReports.ToArray())
                {
                    if (destinationMergedReport.CreatedByUserID != 0)
                    {
                        var destinationClassifiers = DatabaseSelector.TrackMergedReportClassifiersByMergedReport(db, destinationMergedReport.MergedReportID);

                        foreach (var destinationClassifier in destinationClassifiers)
                        {
                            db.MergedReportClassifier.Remove(destinationClassifier);
                        }

                        db.MergedReport.Remove(destinationMergedReport);
                    }
                }

                foreach (var sourceMergedReport in sourceMergedReports)
                {
                    if (sourceMergedReport.CreatedByUserID != 0)
                    {
                        // Each copied report takes the source's name, category, classifier title,
                        // file bytes and file metadata, and its classifiers are copied right after
                        // it.
                        var newMergedReport = db.MergedReport.Create();

                        LogLogic.LogChange(db.TransactionID, newMergedReport.MergedReportID, lockInfo.UserID, newMergedReport, (newRecord) =>
                        {
                            newRecord.Name = sourceMergedReport.Name;
                            newRecord.Category = sourceMergedReport.Category;
                            newRecord.ClassifierTitle = sourceMergedReport.ClassifierTitle;
                            newRecord.FileBytes = sourceMergedReport.FileBytes;
                            newRecord.FileExtension = sourceMergedReport.FileExtension;
                            newRecord.ContentType = sourceMergedReport.ContentType;
                            newRecord.FileName = sourceMergedReport.FileName;
                            newRecord.Saved = sourceMergedReport.Saved;
                        });

                        // Classifiers are read for each source report and re-created with only
                        // Name copied, with MergedReportID set to the new report's ID.
                        var sourceMRClassifiers = DatabaseSelector.SelectMergedReportClassifiersByMergedReport(db, sourceMergedReport.MergedReportID);

                        foreach (var sourceMRClassifier in sourceMRClassifiers)
                        {
                            var newMRClassifier = db.MergedReportClassifier.Create();

                            LogLogic.LogChange(db.TransactionID, newMRClassifier.MergedReportClassifierID.GetHashCode(), lockInfo.UserID, newMRClassifier, (newRecord) =>
                            {
                                newRecord.MergedReportID = newMergedReport.MergedReportID;
                                newRecord.Name = sourceMRClassifier.Name;
                            });
                        }
                    }
                }

                // The third save stores the merged reports. UpdateAllCalcMappings then runs over
                // the destination tax period once everything copied is in the database.
                await db.SaveChangesAsync();

                await WorkbookLogic.UpdateAllCalcMappings(db, destinationCalculation.TaxPeriodId, lockInfo);
            }
            finally
            {
                // This runs on success and on failure alike. Only a once-off lock is removed here,
                // a longer-held lock stays with the caller, and any exception still propagates
                // after the removal.
                if (lockInfo.OnceOff)
                {
                    await Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
