/*
 * Extension methods on the database context that update one company's settings and group links,
 * and copy a source company's setup into one or more target companies. ModifyCompanyAsync works on
 * the context in order: it deletes the removed links to the CbC group by ID and rewrites the
 * company row. It then detaches the other removed links when a designated entity group is among
 * them, and adds the new links. CopyCompany builds one CopyCompanyDDLScript and calls its copy
 * steps in a fixed sequence, passing tax years, tax periods, calculation headers, categories and
 * templates copied early into later steps. It then copies merged reports and worksheet attachments
 * directly through the context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        /// <summary>
        /// Applies one company edit to the context: deleteList and addList are the links to drop
        /// and add, designatedEntityGroups filters both, and cbcCompanyGroup is the company's
        /// current link to cbcGroup (null when there is none). The body has no await, so it runs
        /// synchronously and returns a completed task.
        /// </summary>
        public static async Task ModifyCompanyAsync(this IRenveFenDbContext db, Group cbcGroup,
            CompanyGroup cbcCompanyGroup,
            List<CompanyGroup> deleteList,
            List<Group> designatedEntityGroups,
            List<Group> addList, LockInfo lockInfo, RenveFen.Data.Company company,
            int? taxJurisdictionID, int? incorporatedInID, int? classifierTemplateID)
        {
            // Only the deleted links pointing at the CbC group are removed here, by
            // CompanyGroupID; with deleteList GroupIDs {4, 9} and cbcGroup.GroupID 4, only the
            // first is deleted.
            db.DeleteEntitiesById<CompanyGroup>(
                deleteList.Where(cg => cg.GroupID == cbcGroup.GroupID)
                    .Select(cg => cg.CompanyGroupID).ToList());
            
            // Updates the Company entity whose ID equals company.ID, copying the edited fields
            // from the data-layer company plus the three lookup IDs passed separately.
            db.Modify<Company>(x =>
            {
                x.CompanyName = company.Name;
                x.IsForConsolidation = company.IsForConsolidation;
                x.IsForeign = company.IsForeign;
                x.IsDivision = company.IsDivision;
                x.AcquisitionDate = company.AcquisitionDate;
                x.DisposalDate = company.DisposalDate;
                x.InclusionPercentage = company.InclusionPercentage;
                x.CompanyReference = company.CompanyReference;
                x.UseCBC = company.UseCBC;
                x.TaxJurisdictionID = taxJurisdictionID;
                x.IncorporatedInID = incorporatedInID;
                x.ClassifierTemplateID = classifierTemplateID;
                x.UseRoyalty = company.UseRoyalty;
                x.ApproverCalculationEditable = company.ApproverCalculationEditable;
                x.ReviewerCalculationEditable = company.ReviewerCalculationEditable;
                x.IncludeReviewStage = company.IncludeReviewStage;
                x.AssessableLossBroughtForwardInputMethod = company.AssessableLossBroughtForwardInputMethod;
                x.RoyaltyCapexRingFencingMethod = company.RoyaltyCapexRingFencingMethod;
                // Audit fields come from the lock holder and the server's local time.
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            }, x => x.ID == company.ID);

            // True when any deleted link's GroupID is also a designated entity group; e.g. deleted
            // GroupIDs {3, 7} and designated {7, 9} meet on 7. Every link in deleteList is then
            // removed, not only the one for group 7.
            if (designatedEntityGroups.Any(x => deleteList.Select(y => y.GroupID)
                    .Intersect(designatedEntityGroups.Select(y => y.GroupID)).Contains(x.GroupID)))
            {
                foreach (var cg in deleteList)
                {
                    // Searches only instances already tracked in Local, so no query runs and links
                    // the context has not loaded are skipped.
                    var trackedCompanyGroup = db.CompanyGroup.Local
                        .FirstOrDefault(existingGroup => cg.CompanyGroupID == existingGroup.CompanyGroupID);

                    if (trackedCompanyGroup != null)
                    {
                        db.CompanyGroup.Remove(trackedCompanyGroup);
                    }
                }
            }

            // The CbC link is added only when the CbC group is not a designated group by name and
            // the company either has no CbC link or that link is in deleteList, so a kept link is
            // not duplicated.
            if (!designatedEntityGroups.Select(g => g.GroupName).Any(g => g == cbcGroup.GroupName)
                && (cbcCompanyGroup == null || deleteList.Any(cg => cg.CompanyGroupID == cbcCompanyGroup.CompanyGroupID)))
            {
                var newCompanyGroup = new CompanyGroup
                {
                    CompanyID = company.ID,
                    GroupID = cbcGroup.GroupID,
                    CreatedByUserID = lockInfo.UserID,
                    DateCreated = DateTime.Now,
                    ModifiedByUserID = lockInfo.UserID
                };
                // Copies DateCreated so both stamps hold the same instant rather than two separate
                // DateTime.Now readings.
                newCompanyGroup.DateModified = newCompanyGroup.DateCreated;
                db.CompanyGroup.Add(newCompanyGroup);
            }

            // Keeps only added groups whose GroupID also appears among the designated groups; with
            // addList GroupIDs {2, 5} and designated {5}, only group 5 gets a link and group 2
            // gets none here.
            foreach (var addGroup in addList.Where(x => addList.Select(y => y.GroupID)
                         .Intersect(designatedEntityGroups.Select(y => y.GroupID)).Contains(x.GroupID)))
            {
                var newCompanyGroup = new CompanyGroup
                {
                    CompanyID = company.ID,
                    GroupID = addGroup.GroupID,
                    CreatedByUserID = lockInfo.UserID,
                    DateCreated = DateTime.Now,
                    ModifiedByUserID = lockInfo.UserID
                };
                newCompanyGroup.DateModified = newCompanyGroup.DateCreated;
                db.CompanyGroup.Add(newCompanyGroup);
            }
        }

        /// <summary>
        /// Copies sourceCompany's configuration into every company in newCompanyDataList through
        /// one CopyCompanyDDLScript, so every step records the same lock user. Steps run one after
        /// another because most take the results of earlier ones.
        /// </summary>
        public static async Task CopyCompany(this IRenveFenDbContext db,
            List<CompanyInfo> newCompanyDataList, RenveFen.Data.Company sourceCompany, LockInfo lockInfo, bool GenCTL_RTLCalcs)
        {
            // Only a null list is rejected here; an empty list passes and the steps receive no
            // targets.
            if (newCompanyDataList == null)
                throw new ArgumentException("Company name is empty. Please select at least one company to copy");

            if (sourceCompany == null)
                throw new ArgumentException("Company does not exist");

            var script = new CopyCompanyDDLScript(lockInfo);

            // The copied tax years feed nearly every later step, so this runs first.
            var companyTaxYears =
                await script.CopyTaxYearToNewCompanyAsync(db, newCompanyDataList, sourceCompany, lockInfo);
            var companyCurrencies =
                await script.CopyCompanyCurrenciesToNewCompanyAsync(sourceCompany, newCompanyDataList, lockInfo);
            // The copied income categories are later passed to CopyCICRateAsync.
            var fcCrebits = await script.CopyCompanyIncomeCategoriesToNewCompanyAsync(db, sourceCompany,
                newCompanyDataList, companyTaxYears, true, lockInfo);
            // Tax periods are built from the copied tax years; the calculation header copy below
            // needs both.
            var fdTaxPeriods =
                await script.CopyTaxPeriodsToNewCompanyAsync(db, newCompanyDataList, companyTaxYears, lockInfo);

            var fdcalcHeader = await script.CopyCalcHeaderNewCompanyAsync(db, newCompanyDataList, sourceCompany,
                fdTaxPeriods, companyTaxYears, lockInfo);

            // Categories copied with the true flag feed tax setups, DTC mappings, DTFCA, RTC and
            // RTL items, the DDT and DISBS views and the CBC copy.
            var fdCategories = await script.CopyCategoriesToNewCompanyAsync(db, newCompanyDataList, sourceCompany,
                companyTaxYears, true, lockInfo);
            var fdCategoryTaxSetups = await script.CopyCategoryTaxSetupsToCompanyAsync(db, sourceCompany,
                newCompanyDataList, companyTaxYears, fdCategories, lockInfo);

            var fdCalculationTemplates = await script.CopyCalculationTemplatesToCompanyAsync(db, sourceCompany,
                newCompanyDataList, companyTaxYears, lockInfo);

            // Source calculation groups are read straight from the context and handed over with
            // empty CalcHeader and TaxPeriod lists.
            var fdCalculationGroups =
                await db.GetEntities<CalculationGroup>().Where(y => y.CompanyID == sourceCompany.ID).ToListAsync();
            var fdCalculationItems = await script.CopyCalculationItemToNewCompanyAsync(db, sourceCompany,
                fdCalculationGroups, fdCalculationTemplates, new List<CalcHeader>(),
                new List<TaxPeriod>(), newCompanyDataList, true, lockInfo);
            var fdCTCItems = await script.CopyCTCItemAsync(db, sourceCompany,
                fdCalculationTemplates, newCompanyDataList, companyTaxYears, lockInfo);
            // CIC rates come from the copied income categories; the fixed rebate copy then needs
            // both them and the CTC items.
            var fdCICRates = await script.CopyCICRateAsync(db, fcCrebits, newCompanyDataList, companyTaxYears, lockInfo);

            await script.CopyFixedRebateAsync(db, sourceCompany,
                newCompanyDataList, companyTaxYears, fdCTCItems, fdCICRates, lockInfo);

            var fdLinkingConfigTemplateSections = await script.CopyTaxPeriodSectionsAsync(db,
                sourceCompany, newCompanyDataList, lockInfo);
            // This overload takes the copied calculation headers; its sections feed the CTL, RTL
            // and CBC steps.
            var fdTaxPeriodSections = await script.CopyTaxPeriodSectionsAsync(db, sourceCompany,
                newCompanyDataList, fdcalcHeader, lockInfo);

            // DTC items feed the mapping and opening balance copies and both view copies below.
            var fdDTCItems = await script.CopyDTCItemAsync(db, sourceCompany,
                fdPeriods: fdTaxPeriods, fdNewCompanyDataList: newCompanyDataList, fdTaxYears: companyTaxYears,
                copyCompanyMappings: true);
            
            var fdDTCMaps = await script.CopyDTCMappingAsync(db, sourceCompany,
                fdDTCItems, fdCategories, newCompanyDataList, fdTaxPeriods, copyCompanyMappings: true, lockInfo);

            var fdDTCOpeningBalances = await script.CopyDTCOpeningBalanceAsync(db,
                fdCalculationTemplates, fdTaxYears: companyTaxYears,
                fdNewCompanyDataList: newCompanyDataList, fdDTCItems: fdDTCItems,
                copyCompanyMappings: true, lockInfo);

            // A second category copy with the false flag; its result is passed as the royalty
            // categories to DTFCA and to the RTC royalty items.
            var fdRoyaltyCategories = await script.CopyCategoriesToNewCompanyAsync(db, newCompanyDataList, sourceCompany,
                companyTaxYears, false, lockInfo);

            var fdDTFCA = await script.CopyDTFCAAsync(db, sourceCompany, newCompanyDataList,
                fdTaxYears: companyTaxYears, fdNewCalcHeaders: fdcalcHeader, fdCategories, fdRoyaltyCategories, copyCompanyMappings: true, lockInfo);

            // Royalty items are copied only when the source uses royalty; the result is not kept.
            if (sourceCompany.UseRoyalty)
            {
                var fdDTRCItems = await script.CopyDTRCItemAsync(db, sourceCompany,
                    fdTaxPeriods, newCompanyDataList, companyTaxYears, copyCompanyMappings: true, lockInfo);
            }

            // RTC headers feed the RTC items and both RTL item copies.
            var fdRTCHeader = await script.CopyRTCHeaderAsync(db, sourceCompany,
                fdTaxPeriods, newCompanyDataList, companyTaxYears, true, lockInfo);

            var fdRTCItem = await script.CopyRTCItemAsync(db, sourceCompany, fdTaxPeriods,
                fdCategories, newCompanyDataList, fdRTCHeader, copyCompanyMappings: true, lockInfo);

            if (sourceCompany.UseRoyalty)
            {
                var fdRTCRoyaltyItem = await script.CopyRTCRoyaltyItemAsync(db, sourceCompany, fdTaxPeriods,
                    fdRoyaltyCategories, newCompanyDataList, fdRTCHeader, copyCompanyMappings: true, lockInfo);
            }

            var fdCTLTemplateCalcItems = await script.CopyCTLTemplateCalcItemAsync(db, sourceCompany,
                fdCalculationTemplates, newCompanyDataList, companyTaxYears, lockInfo);

            // CTL headers are built from tax years and the copied sections, starting from an empty
            // list; CTL items then need these headers and the template calculation items.
            var fdCTLHeader = await script.CopyCTLHeaderAsync(db, newCompanyDataList, sourceCompany,
                companyTaxYears, fdTaxPeriodSections, new List<CTLHeader>(), lockInfo);

            var fdCTLItem = await script.CopyCTLItemAsync(db, sourceCompany,
                fdCalculationTemplates, fdTaxPeriodSections, fdCTLTemplateCalcItems, newCompanyDataList, fdCTLHeader,
                lockInfo);

            // The opening balance variant is keyed by tax periods rather than tax years.
            var fdCTLOBHeader = await script.CopyCTLOBHeaderAsync(db, newCompanyDataList, sourceCompany, fdTaxPeriods,
                fdTaxPeriodSections, new List<CTLOBHeader>(), lockInfo);

            var fdCTLOBItem = await script.CopyCTLOBItemAsync(db, sourceCompany,
                fdCalculationTemplates, fdTaxPeriodSections, fdCTLTemplateCalcItems, newCompanyDataList,
                fdCTLOBHeader, lockInfo);

            // RTL headers start from empty RTL and RTC header lists.
            var fdRTLHeader = await script.CopyRTLHeaderAsync(db,
                sourceCompany, fdTaxPeriods, newCompanyDataList, new List<RTLHeader>(), new List<RTCHeader>(), lockInfo);

            var fdRTLItem = await script.CopyRTLItemAsync(db, fdTaxPeriods, fdCategories,
                fdCalculationTemplates, fdTaxPeriodSections, newCompanyDataList, fdRTCHeader, fdRTLHeader, lockInfo);

            var fdRTLOBHeader = await script.CopyRTLOBHeaderAsync(db,
                sourceCompany, fdTaxPeriods, newCompanyDataList, new List<RTLOBHeader>(), new List<RTCHeader>(), lockInfo);

            var fdRTLOBItem = await script.CopyRTLOBItemAsync(db, fdTaxPeriods, fdCalculationTemplates,
                fdTaxPeriodSections, newCompanyDataList, fdRTCHeader, fdRTLOBHeader, lockInfo);

            // A pattern with var always matches, null included, so the block runs after every
            // call; it only names the result for the mapping step. Both GLR steps copy without
            // company mappings.
            if (await script.CopyGLRItemAsync(db, sourceCompany, fdCalculationTemplates, newCompanyDataList,
                    copyCompanyMappings: false, lockInfo) is var glrItems)
            {
                await script.CopyGLRMappingAsync(db, sourceCompany, newCompanyDataList, companyTaxYears, glrItems,
                    copyCompanyMappings: false, lockInfo);
            }

            // The DDT view copy gets null old and new headers; the item copy then works from the
            // returned views.
            if (await script.CopyDDTViewAsync(db, sourceCompany, fdCalculationTemplates, newCompanyDataList,
                    companyTaxYears, fdTaxPeriods, fdCategories, fdDTCItems, fdNewHeader: null, fdOldHeader: null,
                    fdCalcHeaders: fdcalcHeader, copyCompanyMappings: true,
                    lockInfo) is var fddiscrepancyDeferredTaxes)
            {
                await script.CopyDDTItemAsync(db, sourceCompany, fdTaxPeriods, newCompanyDataList, fddiscrepancyDeferredTaxes,
                    fdNewHeader: null, fdOldHeader: null, false, lockInfo);
            }

            // Same pattern for DISBS: the returned views are always passed on to the item copy.
            if (await script.CopyDISBSViewAsync(db, sourceCompany, fdCalculationTemplates, newCompanyDataList,
                    companyTaxYears, fdTaxPeriods, fdCategories, fdDTCItems, fdDISBSHeader: null, fdDISBSHeaderNew: null, fdDISBSHeaderOld: null,
                    copyCompanyMappings: true,
                    lockInfo) is var fdDISBSViews)
            {
                await script.CopyDISBSItemAsync(db, sourceCompany, fdTaxPeriods, fdDISBSViews, newCompanyDataList,
                    copyCompanyMappings: true, lockInfo);
            }

            // The CBC copy runs only when the source has UseCBC set.
            if (sourceCompany.UseCBC)
            {
                await script.CopyCBCAsync(db, sourceCompany, fdTaxPeriods, newCompanyDataList, fdCalculationTemplates,
                    companyTaxYears, fdCategories, fdCalcHeaders: fdcalcHeader,
                    fdTaxPeriodSections: fdTaxPeriodSections, copyCompanyMappings: true, lockInfo);
            }

            // Runs only when the source belongs to at least one designated entity group.
            if (sourceCompany.DesignatedEntityGroups.Any())
            {
                await script.CopyJPNGangInformationST(db, sourceCompany, newCompanyDataList);
            }

            // Merged report copying happens only when the source has a MergedReport row.
            if (db.GetEntities<MergedReport>().Any(x => x.CompanyID == sourceCompany.ID))
            {
                // Each target is reloaded by CompanyID with its classifier template included, one
                // query per target.
                var copyToCompanies = newCompanyDataList
                    .Select(x => db.GetEntities<Company>().Include(z => z.ClassifierTemplate).FirstOrDefault(y => y.ID == x.CompanyID))
                    .ToList();

                foreach (var x in copyToCompanies)
                {
                    // Every target receives the Report of the first source MergedReport found.
                    var mr = new MergedReport
                    {
                        CompanyID = x.ID,
                        Report = db.GetEntities<MergedReport>().First(y => y.CompanyID == sourceCompany.ID).Report
                    };
                    db.Add(mr);

                    // Classifier rules of the source's classifier template are duplicated once per
                    // target, so with two targets each rule is added twice.
                    foreach (var y in db.GetEntities<MergedReportClassifier>()
                                 .Where(y => y.Classifier.ClassifierTemplateID == sourceCompany.ClassifierTemplateID))
                    {
                        var mcz = new MergedReportClassifier
                        {
                            Classifier = y.Classifier,
                            Rule = y.Rule
                        };
                        db.Add(mcz);
                    }

                    // Renders the target company's workbook and passes it to
                    // WorkSheetAccess.SaveTemplatesToListAsync with an empty document part list.
                    var renderedWorkbookCont = await ExcelHelper.RenderExcelAsync(x, true);
                    await WorkSheetAccess.SaveTemplatesToListAsync(db, x, renderedWorkbookCont.RenderedWorkbook,
                        new List<WorkbookDocumentPart>(), lockInfo);
                }
            }

            if (db.GetEntities<WorksheetAttachment>().Any(x => x.CompanyID == sourceCompany.ID))
            {
                // Mappings are eager loaded so the inner loop reads them without a query per
                // attachment.
                var sourceAttachments = db.GetEntities<WorksheetAttachment>().Include(a => a.WorksheetMappings)
                    .Where(x => x.CompanyID == sourceCompany.ID).ToList();

                // Nested loops copy every source attachment into every target: 2 targets and 3
                // attachments give 6 new attachments.
                foreach (var target in newCompanyDataList)
                foreach (var x in sourceAttachments)
                {
                    var copyToCompanyAttachment = new WorksheetAttachment();
                    // CompanyID is taken from the target company, so one copy of each source
                    // attachment is stored under every target company.
                    copyToCompanyAttachment.CompanyID = target.CompanyID;
                    copyToCompanyAttachment.AttachmentName = x.AttachmentName;

                    // Attachments without mappings are copied with their name only.
                    if (x.WorksheetMappings.Any())
                    {
                        var copyToWorkSheetValue = new LinkedList<WorksheetMapping>();

                        foreach (var item in x.WorksheetMappings)
                        {
                            var copyToWorkbookMapping = new WorksheetMapping();

                            // IDs are copied unchanged, so the copies point at the same
                            // worksheets, jurisdictions and tax periods as the source mappings.
                            copyToWorkbookMapping.WorkSheet = item.WorkSheet;
                            copyToWorkbookMapping.SectionNumber = item.SectionNumber;
                            copyToWorkbookMapping.WorksheetMappingValue = item.WorksheetMappingValue;
                            copyToWorkbookMapping.TaxJurisdictionID = item.TaxJurisdictionID;
                            copyToWorkbookMapping.Scope = item.Scope;
                            copyToWorkbookMapping.TaxPeriodID = item.TaxPeriodID;
                            copyToWorkbookMapping.StartTaxPeriodID = item.StartTaxPeriodID;
                            copyToWorkbookMapping.EndTaxPeriodID = item.EndTaxPeriodID;

                            // Each mapping is added to the context and also linked into the new
                            // attachment's mapping collection.
                            db.Add(copyToWorkbookMapping);

                            copyToWorkSheetValue.AddLast(copyToWorkbookMapping);
                        }

                        copyToCompanyAttachment.WorksheetMappings = copyToWorkSheetValue;
                    }

                    db.Add(copyToCompanyAttachment);
                }
            }
        }
    }
}
