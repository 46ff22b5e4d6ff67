/*
 * Builds the general ledger reconciliation (GLR) grid for one company and tax period.
 * RunCalculation loads the related entities and decides whether the cached rendered workbook is
 * still current. If it is not, it releases the cache and renders a new workbook from the tax
 * year's Excel template through Transform, then saves it with one cell range per worksheet.
 * Transform builds a TaxJournal tree whose entries read their content lazily through Getter
 * closures. It runs the journal, renders the workbook, appends content in batches, and only then
 * fills the lists those closures capture. The result is a GridResult that carries the grid parts,
 * completion and edit flags, documents and report schema XML.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

using RenveFen.Utilities;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.JsonSchemas;
using RenveFen.Data.CalcOptions;

using DevExpress.Spreadsheet;

using Lock = RenveFen.Framework.Model.Entities.Lock;
using CalcType = RenveFen.Data.CalcType;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{

    using M = Models.GLR;
    using Company = RenveFen.Framework.Model.Entities.Company;
    using Currency = RenveFen.Framework.Model.Entities.Currency;
    using Group = RenveFen.Framework.Model.Entities.Group;
    using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
    using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
    using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
    using Workbook = RenveFen.Framework.Model.Entities.Workbook;

    public static partial class GeneralLedgerReconLogic
    {
        /// <summary>
        /// Returns the GLR grid for one company and tax period. The company, the tax period and the
        /// calc header are dereferenced without null checks, so the ids must resolve.
        /// showFunctionalCurrency only steers rendering inside Transform; the returned flag of the
        /// same name comes from calcHeader.GLRFXCurrencyOption, and lockInfo is passed through
        /// unchanged.
        /// </summary>
        public static async Task<GridResult> RunCalculation(
            this IRenveFenDbContext db,
            int companyId,
            int taxPeriodId,
            LockInfo lockInfo,
            string[] roles,
            bool showFunctionalCurrency
        )
        {
            var company = await db.FindAsync<Company>(companyId);
            var taxPeriod = await db.FindAsync<TaxPeriod>(taxPeriodId);
            // The tax year is reached through the period and later selects the Excel template
            // reference.
            var taxYear = await db.FindAsync<TaxYear>(taxPeriod.TaxYearId);

            // Only active GLR items are loaded, while journals and Excel metadata are loaded
            // whole; all three are handed to the renderer as data.
            var glrItems = await db.Set<GLRItem>()
                .Where((oo) => oo.Active == true)
                .ToListAsync();

            var excelMetas = await db.Set<ExcelMeta>()
                .ToListAsync();

            var glrJournals = await db.Set<GLRJournal>()
                .ToListAsync();

            // Mappings belonging to the tax period; their LastModifiedDate is compared with the
            // last render time below to decide whether the cache is stale.
            var mappings = await db
                .FindAllChildren<GLRMapping>(taxPeriodId)
                .ToListAsync();

            var calcHeader = await db.CalcHeaderByCompanyId(companyId, taxPeriodId);

            var taxHeader = await db.GetSqlHeaderAsync(taxPeriodId, companyId);

            // Active calculation states of this header, newest Id first; calcState is the latest
            // one, or null when there are none.
            var calcStates = await db.SetWhere<CalculationState>($"[CalcHeaderId] = '{calcHeader.Id}' AND Active = 1")
                .OrderByDescending((oo) => oo.Id)
                .ToListAsync();
            var calcState = calcStates.FirstOrDefault();

            // All groups of the tax period; they are filtered later by GroupTypeName,
            // FromGroupType and SaveTo to decide cache validity, which journal entries exist and
            // the completion flag.
            var groups = await db
                .FindAllChildren<Group>(taxPeriodId)
                .ToListAsync();

            // Latest active CTL header for this company and period, possibly null; a null header
            // keeps the DISBS and DDT lists empty and, with GLR groups present, forces a
            // re-render.
            var ctlHeader = await db
                .SetWhere<CTLHeader>($"[CompanyId] = '{companyId}' AND [TaxPeriodId] = '{taxPeriodId}' AND Active = 1")
                .OrderByDescending((oo) => oo.Id)
                .FirstOrDefaultAsync();

            // The opening-balance header is filtered by company only, not by period, taking the
            // latest active row.
            var ctlOBHeader = await db
                .SetWhere<CTLOBHeader>($"[CompanyId] = '{companyId}' AND Active = 1")
                .OrderByDescending((oo) => oo.Id)
                .FirstOrDefaultAsync();

            // Both lists start empty so Transform can test Count without null checks; they are
            // only filled when the CTL header exists and IsAIP is true.
            var disbsItems = new List<DISBSItem>();
            var ddtItems = new List<DDTItem>();
            if (ctlHeader != null)
            {
                if (ctlHeader.IsAIP == true)
                {
                    var disbsDdt = await GetDDTDetails(companyId, taxPeriodId);
                    disbsItems = disbsDdt.Item1.ToList();
                    ddtItems = disbsDdt.Item2.ToList();
                }
            }

            var glrItemUsed = new List<GLRItem>();
            var glrJournalUsed = new List<GLRJournal>();

            // USD serves as the transaction currency and the company's FunctionalCurrency code as
            // the functional currency; either lookup yields null when no Currency row matches.
            var currencyTrans = await db.SetWhere<Currency>($"Code = '{Currency.USD}'")
                .FirstOrDefaultAsync();

            var functionalCurrencyCode = company.FunctionalCurrency;
            var currencyFunctional = await db.Set<Currency>()
                .Where((oo) => oo.Code == functionalCurrencyCode)
                .FirstOrDefaultAsync();

            // existCoA stays false unless a rendered header exists and none of the staleness
            // conditions hold, in which case the cached workbook is reused.
            bool existCoA = false;
            if (calcHeader.GLRRenderedHeaderId != null)
            {
                // The cache is stale when a GLR group or a mapping was modified at or after
                // GLRLastRendered, when GLR groups exist without a CTL header, or when the latest
                // state has LastContent. Example: rendered at 10:00 and a mapping edited at 10:05
                // gives stale.
                if (
                    (groups.Where(x => x.GroupTypeName == GroupCalculationTypes.GLR).Any(t => t.LastModifiedDate >= calcHeader.GLRLastRendered)) ||
                    (mappings.Any(m => m.LastModifiedDate >= calcHeader.GLRLastRendered)) || 
                    (groups.Where(x => x.GroupTypeName == GroupCalculationTypes.GLR).ToList().Count > 0 && ctlHeader == null) ||
                    (calcState?.LastContent != null)) 
                {
                // detail changed -> RenderedWorkbookContainer is OBSOLETE
                calcHeader.GLRRenderedHeaderId = null;
                // Clearing the id is persisted before any re-rendering, so a later call will not
                // pick up the obsolete container even if rendering below throws.
                await calcHeader.SaveAsync();
                }
                else
                {
                    existCoA = true;
                }
            }

            RenderedWorkbookContainer rendered;
            if (existCoA)
            {
                rendered = RenderedWorkbookContainer.GetCache(calcHeader.findGLRRenderedWorkbookHeader());
            }
            else
            {
                // The previous container is released before a replacement is rendered and saved.
                RenderedWorkbookContainer obsolete = RenderedWorkbookContainer.GetCache(calcHeader.findGLRRenderedWorkbookHeader());
                obsolete.Release();
                
                // The template is chosen by tax year and GLR calculation, and its bytes come from
                // the cache or are downloaded.
                var reference = ExcelReference.Find(taxYear, Calculation.GLR);
                var source = RenderedWorkbookContainer.GetOrDownloadTemplate(reference);
                var workbook = await Transform((RenveFenDbContext)db, company, taxPeriod, taxYear, glrItems, excelMetas, glrJournals, mappings, calcHeader,
                    calcState, groups, ctlHeader, ctlOBHeader,
                    disbsItems, ddtItems,
                    glrItemUsed, glrJournalUsed,
                    currencyTrans, currencyFunctional, showFunctionalCurrency,
                    reference, source);

                // ranges and wsMappings grow in step, one entry per worksheet in workbook order,
                // so index i of both lists describes the same sheet.
                List<CellRange> ranges = new List<CellRange>();
                List<WorksheetMapping> wsMappings = new List<WorksheetMapping>();
                foreach (var sheet in workbook.Worksheets)
                {
                    // Sheets are matched by name against the WorksheetGUID in the original
                    // mappings; the cast requires the workbook to be a RenveFenWorkbook, otherwise
                    // an InvalidCastException is thrown.
                    var mapping = from om in ((RenveFenWorkbook)workbook).OriginalWorksheetMappings
                                  where om.WorksheetGUID == sheet.Name
                                  select om;
                    if (mapping.Any())
                    {
                        WorksheetMapping m = mapping.FirstOrDefault();
                        // FromLTRB takes the left column, top row, right column and bottom row,
                        // all from the recorded corners.
                        ranges.Add(sheet.Range.FromLTRB(
                            m.TopLeft.Column,
                            m.TopLeft.Row,
                            m.BottomRight.Column,
                            m.BottomRight.Row
                        ));
                        wsMappings.Add(m);
                    }
                    else
                    {
                        // A sheet with no recorded mapping gets a single-cell range at A1 and a
                        // mapping holding only its name, which keeps both lists aligned.
                        ranges.Add(sheet.Range.FromLTRB(0, 0, 0, 0));
                        wsMappings.Add(new WorksheetMapping { WorksheetGUID = sheet.Name });
                    }
                }

                // The last argument is a callback that stores the saved header's Id in
                // calcHeader.GLRRenderedHeaderId, the field the state check below depends on.
                rendered = await RenderedWorkbookContainer.SaveAsync(
                    ranges,
                    workbook,
                    wsMappings,
                    Calculation.GLR,
                    company.Id,
                    taxPeriod.Id,
                    calcHeader.FindRenderedHeader((oo) => oo.GLR),
                    (oo) => calcHeader.GLRRenderedHeaderId = oo.Id
                );
            }

            // The grid is populated from whichever container was chosen, cached or newly saved,
            // and the default styles come back through the out parameter.
            var grid = GeneralLedgerReconGrid.Populate(rendered, out RenveFenStyleList defaultStyles);

            bool isComplete;

            var documents = DocumentLogic.GetDocuments(taxPeriodId, calcHeader.CompanyId);

            // hasGeneralMapping becomes true as soon as any merged mapping of the GLR calc type
            // exists for the period.
            var mmExists = await db.SetWhere<MergedMapping>($"[TaxPeriodId] = '{taxPeriodId}' AND CalcType = '{(int)CalcType.GLR}'")
                .ToListAsync();

            var hasDashboardMapping = (mmExists.Count > 0);

            // Newest active merged report of this header with CalcType 2; when none exists,
            // hasMergedReportContents ends up false.
            var mergedReport = await db.SetWhere<MergedReport>($"CalcHeaderId = '{calcHeader.Id}' AND CalcType = 2 AND Active = 1")
                .OrderByDescending((oo) => oo.Id)
                .FirstOrDefaultAsync();

            var reportFilter = new MergedReportFilter(Calculation.General);

            // The report schema is built with the General calculation filter, and its InnerXml is
            // returned as xmlReport.
            var reportSchemaData = new SchemaData(ReportSchema.XmlSchema, reportFilter);

            SchemaData hasXmlMappingItems = null;

            SchemaData hasGenXmlMappingItems = null;

            JsonSchemaStoreData hasMappingItems = null;
            JsonSchemaStoreData hasGenMappingItems = null;

            // The content flags read the latest state and are false when there is no calculation
            // state at all.
            var hasContents = (calcState?.LastContent != null);
            var hasGLRContents = (calcState?.GLRContent != null);
            var hasMergedReportContents = hasMergedReportContent(mergedReport);

            // With GLR groups present, isComplete is true when no group saving to GLR is
            // Flux-linked with LinkedID Exclude. Otherwise it is true only when a Lead group
            // saving to GLR has that link. Example: no GLR groups and one such Lead group gives
            // true.
            if (groups.Where(x => x.GroupTypeName == GroupCalculationTypes.GLR).Count() > 0)
            {
                isComplete = (!groups.Where(x => x.SaveTo == GGroup.GLR).Any(t =>
                    t.RowLinkType == "Flux" && t.LinkedID == (int)FilterFXPUP.Exclude));
            }
            else
            {
                isComplete = (groups.Where(x => x.GroupTypeName == GroupCalculationTypes.Lead).Any(t => t.SaveTo == GGroup.GLR &&
                    t.RowLinkType == "Flux" && t.LinkedID == (int)FilterFXPUP.Exclude));
            }

            // The value returned as isComplete is true only when isComplete is false and the
            // header is unedited, edited flag null, or GLRChanged is false. Example: GLREdited
            // true and GLRChanged true gives false whatever the groups say.
            var isCompleted = (calcHeader.GLREdited == null || calcHeader.GLREdited == false || calcHeader.GLRChanged == false)
                              && (!isComplete);

            // state is true when the header still points at a rendered workbook after the branch
            // above: either the kept id, or the one set by the SaveAsync callback if it ran.
            bool state = false;
            if(calcHeader.GLRRenderedHeaderId != null)
            {
                state = true;
            }

            // When state is false, every grid part is returned as null while content, documents
            // and flags are still filled. allowEdit is false with no calculation state and
            // otherwise the negation of Locked; isGroup is true only when no GLR groups exist.
            return new GridResult(
                company: company,
                tax_period: taxPeriod,
                templateDataTable: (state) ? grid.TemplateDataTable : null,
                rows: (state) ? grid.Rows : null,
                columns: (state) ? grid.Columns : null,
                columnGroups: (state) ? grid.ColumnGroups : null,
                rowGroupList: (state) ? grid.RowGroups : null,
                rowsDT: (state) ? grid.RowsDT : null,
                columnsDT: (state) ? grid.ColumnsDT  : null,
                menuTab: (state) ? grid.menuTab : null,
                content: calcState?.LastContent ?? "",
                contentTooltips: calcState?.LastContentTooltips,
                documents: documents,
                xmlMap: hasXmlMappingItems?.XmlData.XmlDocument.InnerXml,
                xmlMapGen: hasGenXmlMappingItems?.XmlData.XmlDocument.InnerXml,
                xmlReport: reportSchemaData.XmlData.XmlDocument.InnerXml,
                lockInfo: lockInfo,
                allowEdit: !calcState?.Locked ?? false,
                calcOption: "GLR",
                enableOption: true,
                unpostTaxJournalOption: taxHeader?.IsAdjusted == true && taxHeader?.HeaderStatus == (int)HeaderStatus.Published,
                showFunctionalCurrency: calcHeader.GLRFXCurrencyOption,
                isGroup: (groups.Where(x => x.GroupTypeName == GroupCalculationTypes.GLR).Count() > 0) ? false : true,
                isComplete: isCompleted, 
                jsonMap: hasMappingItems?.JsonStoreDocument.InnerText,
                jsonMapGen: hasGenMappingItems?.JsonStoreDocument.InnerText,
                hasGeneralMapping: hasDashboardMapping,
                defaultStyle: defaultStyles,
                hasContents: hasContents,
                hasGLRContents: hasGLRContents,
                hasMergedReportContents: hasMergedReportContents
            );
        }

        /// <summary>
        /// Awaits the DDT details first and then the DISBS details, one after the other. The tuple
        /// reverses that order: Item1 holds DISBS and Item2 holds DDT, which is how RunCalculation
        /// reads it.
        /// </summary>
        private static async Task<Tuple<List<DISBSItem>, List<DDTItem>>> GetDDTDetails(int companyId, int taxPeriodId)
        {
            var ddt = await DDTLogic.GetDetails(companyId, taxPeriodId);
            var disbs = await DISBSLogic.GetDetails(companyId, taxPeriodId);

            return new Tuple<List<DISBSItem>, List<DDTItem>>(disbs, ddt);
        }

        /// <summary>
        /// Builds the journal tree for the selected groups and AIP items, runs it, and renders it
        /// into a workbook opened from the template bytes. It then appends content for every
        /// content name and fills the lists read by the entries' Getter closures. Only the workbook
        /// is returned.
        /// </summary>
        private static async Task<Workbook> Transform(
            RenveFenDbContext db,
            Company company,
            TaxPeriod taxPeriod,
            TaxYear taxYear,
            List<GLRItem> glrItems,
            List<ExcelMeta> excelMetas,
            List<GLRJournal> glrJournals,
            List<GLRMapping> glrMappings,
            CalcHeader calcHeader,
            CalculationState calcState,
            List<Group> groups,
            CTLHeader ctlHeader,
            CTLOBHeader ctlOBHeader,
            List<DISBSItem> disbsItems,
            List<DDTItem> ddtItems,
            List<GLRItem> glrItemUsed,
            List<GLRJournal> glrJournalUsed,
            Currency currencyTrans,
            Currency currencyFunctional,
            bool showFunctionalCurrency,
            ExcelReference reference,
            byte[] source
        )
        {
            var journal = GetJournalHeader(
                taxPeriod.Id
            );
            // All content lists start null; the Getter lambdas below capture these variables
            // rather than their values, so the assignments made at the end of the method are what
            // a getter sees when it is invoked afterwards.
            List<M.Monetary> contentTB = null;
            List<M.Monetary> contentPYTB = null;
            List<M.Monetary> contentLead = null;
            List<M.Monetary> contentD = null;
            List<List<M.GenContentTooltip>> contentDTooltips = null;
            List<M.Monetary> contentG = null;
            List<List<M.GenContentTooltip>> contentGTooltips = null;
            List<M.Monetary> contentI = null;
            List<List<M.GenContentTooltip>> contentITooltips = null;

            // The root entry holds two element items, a tax book and a prior-year tax book, which
            // serve as parents for the conditional entries below.
            var docEntry = journal.CreateEntry();

            var tbEntry = docEntry.CreateElementItem(
                element: new M.TaxBook()
            );
            var pyEntry = docEntry.CreateElementItem(
                element: new M.PriorYearTaxBook()
            );

            // Accrual groups are groups saving to GLR that come from either Accrual or GLR; the
            // query is deferred and is re-evaluated against the same list on each Any call.
            var accrualGroups =
                from oo in groups
                where
                    (
                        oo.FromGroupType == GGroup.Accrual && oo.SaveTo == GGroup.GLR
                    )
                    || 
                    (
                        oo.FromGroupType == GGroup.GLR && oo.SaveTo == GGroup.GLR
                    )   
                select oo;


            // Lead groups are groups of the Lead calculation type that save to GLR.
            var leadGroups =
                from oo in groups
                where
                    (
                        oo.GroupTypeName == GroupCalculationTypes.Lead && oo.SaveTo == GGroup.GLR
                    )
                select oo;

            // A Closing entry under the tax book exists only when there are accrual groups, and
            // the same test later decides whether contentTB is filled.
            if (accrualGroups.Any())
            {
                var contentClosing = new Getter(() => contentTB);

                var closing = journal.CreateEntry(
                    parent: tbEntry,
                    item: new M.Closing(
                        content: contentClosing
                    ),
                    contentTooltips: contentDTooltips
                );
            }

            // PY CONTENT
            if (groups.Any((g) => g.FromGroupType == GGroup.CTL && g.SaveTo == GGroup.GLR))
            {
                // A prior-year posting entry is added only when some CTL group saves to GLR; the
                // identical condition is checked again when contentPYTB is filled.
                var contentPriorYearPosting = new Getter(() => contentPYTB);

                var priorYearPosting = journal.CreateEntry(
                    parent: pyEntry,
                    item: new M.PriorYearPosting(
                        content: contentPriorYearPosting
                    )
                );
            }

            if (leadGroups.Any())
            {
                // The lead group entry reads contentLead, which is filled later only under the
                // same leadGroups test.
                var contentLeadGroup = new Getter(() => contentLead);

                var leadGroupContent = journal.CreateEntry(
                    parent: tbEntry,
                    item: new M.LeadGroupContent(
                        content: contentLeadGroup
                    ),
                    contentTooltips: contentDTooltips
                );
            }

            if (disbsItems.Count > 0)
            {
                // The DISBS entry exists only when the AIP lookup returned items; its value and
                // tooltip getters read contentD and contentDTooltips.
                var contentDISBS = new Getter(() => contentD);
                var contentTooltipsDISBS = new Getter(() => contentDTooltips);

                var disbs = journal.CreateEntry(
                    parent: tbEntry,
                    item: new M.DISBS(
                        content: contentDISBS,
                        contentTooltips: contentTooltipsDISBS
                    )
                );
            }

            if (ddtItems.Count > 0)
            {
                // The DDT entry mirrors DISBS, reading contentG and contentGTooltips.
                var contentDDT = new Getter(() => contentG);
                var contentTooltipsDDT = new Getter(() => contentGTooltips);

                var ddt = journal.CreateEntry(
                    parent: tbEntry,
                    item: new M.DDT(
                        content: contentDDT,
                        contentTooltips: contentTooltipsDDT
                    )
                );
            }

            if (accrualGroups.Any())
            {
                // An Empty entry is added under the tax book after DISBS and DDT, again only when
                // accrual groups exist.
                var empty = journal.CreateEntry(
                    parent: tbEntry,
                    item: new M.Empty()
                );
            }

            // Book is created unconditionally and parents the GLR entry, so the GLR value content
            // is always available to read at the end.
            var book = journal.CreateEntry(
                parent: tbEntry,
                item: new M.Book()
            );

            var contentGLR = new Getter(() => contentI);
            var contentTooltipsGLR = new Getter(() => contentITooltips);

            var glr = journal.CreateEntry(
                parent: book,
                item: new M.GLR(
                    content: contentGLR,
                    contentTooltips: contentTooltipsGLR
                )
            );

            // The journal must run before its Json and KnownEntries are read for rendering.
            await journal.RunAsync();

            var source2 = source;
            var json = journal.Json;

            // The template bytes are opened as a workbook for this reference, then rendered from
            // the journal JSON together with an anonymous object carrying the loaded entities and
            // the currency choice.
            var workbook = reference.OpenWorkbook(source: source2);
            ExcelRenderer.Render(
                json: json,
                knownEntries: journal.KnownEntries,
                workbook: workbook,
                reference: reference,
                data: new
                {
                    calcHeader = calcHeader,
                    company = company,
                    taxPeriod = taxPeriod,
                    glrItems = glrItems,
                    excelMetas = excelMetas,
                    glrJournals = glrJournals,
                    glrMappings = glrMappings,
                    groups = groups,
                    ctlHeader = ctlHeader,
                    ctlOBHeader = ctlOBHeader,
                    disbsItems = disbsItems,
                    ddtItems = ddtItems,
                    currencyTrans = currencyTrans,
                    currencyFunctional = currencyFunctional,
                    showFunctionalCurrency = showFunctionalCurrency
                }
            );

            // Content names are streamed in buffers of 10. Each buffer's appends run concurrently
            // and are awaited before the next buffer starts, so at most 10 AppendContentForAccrual
            // calls share db at once. Example: 25 names run as batches of 10, 10 and 5.
            var pushSource =
                 new BufferedInput<string>(
                     items: journal.ContentNames
                 )
                 .LoadBufferedAsync(
                     bufferSize: 10
                 );

            while (await pushSource.MoveNextAsync())
            {
                var dataBuffer = pushSource.Current;
                var dataTasks =
                    from oo in dataBuffer
                    select db.AppendContentForAccrual(journal, oo, calcHeader, taxPeriod);

                await Task.WhenAll(dataTasks);
            }

            if (accrualGroups.Any())
            {
                // Content is read back by entry name at index 0 and by property path, and each
                // item becomes a Monetary; the as cast yields null for an item of another type.
                contentTB = new List<M.Monetary>(
                    collection: journal.GetContent(
                        name: nameof(M.Closing),
                        index: 0,
                        propertyPath: $"{nameof(M.Closing.TaxBook)}"
                    ).Select(
                        (oo) => new M.Monetary(oo as M.TaxBook)
                    )
                );
            }

            if (groups.Any((g) => g.FromGroupType == GGroup.CTL && g.SaveTo == GGroup.GLR))
            {
                // Prior-year values are read from the TaxBook path of the PriorYearPosting entry.
                contentPYTB = new List<M.Monetary>(
                    collection: journal.GetContent(
                        name: nameof(M.PriorYearPosting),
                        index: 0,
                        propertyPath: $"{nameof(M.PriorYearPosting.TaxBook)}"
                    ).Select(
                        (oo) => new M.Monetary(oo as M.TaxBook)
                    )
                );
            }

            if (leadGroups.Any())
            {
                // Lead values are read from the GLR entry's content under the fGroupGLR path, not
                // from an entry named after LeadGroupContent.
                contentLead = new List<M.Monetary>(
                    collection: journal.GetContent(
                        name: nameof(M.GLR),
                        index: 0,
                        propertyPath: $"{nameof(M.LeadGroupContent.fGroupGLR)}"
                    ).Select(
                        (oo) => new M.Monetary(oo as M.GroupGLR)
                    )
                );
            }

            if (disbsItems.Count > 0)
            {
                // DISBS values and their tooltips read the same path, so both lists share one
                // order; each tooltip list is a new list built from that value's TooltipArray.
                contentD = new List<M.Monetary>(
                    collection: journal.GetContent(
                        name: nameof(M.DISBS),
                        index: 0,
                        propertyPath: $"{nameof(M.DISBS.Value)}"
                    ).Select(
                        (oo) => new M.Monetary(oo as M.DISBSValue)
                    )
                );

                contentDTooltips = new List<List<M.GenContentTooltip>>(
                    collection: journal.GetContent(
                        name: nameof(M.DISBS),
                        index: 0,
                        propertyPath: $"{nameof(M.DISBS.Value)}"
                    ).Select(
                        (oo) => new List<M.GenContentTooltip>((oo as M.DISBSValue).TooltipArray)
                    )
                );
            }

            if (ddtItems.Count > 0)
            {
                // DDT values and tooltips follow the same pattern as DISBS.
                contentG = new List<M.Monetary>(
                    collection: journal.GetContent(
                        name: nameof(M.DDT),
                        index: 0,
                        propertyPath: $"{nameof(M.DDT.Value)}"
                    ).Select(
                        (oo) => new M.Monetary(oo as M.DDTValue)
                    )
                );

                contentGTooltips = new List<List<M.GenContentTooltip>>(
                    collection: journal.GetContent(
                        name: nameof(M.DDT),
                        index: 0,
                        propertyPath: $"{nameof(M.DDT.Value)}"
                    ).Select(
                        (oo) => new List<M.GenContentTooltip>((oo as M.DDTValue).TooltipArray)
                    )
                );
            }

            // GLR values and tooltips are read unconditionally, since the GLR entry always exists.
            contentI = new List<M.Monetary>(
                collection: journal.GetContent(
                    name: nameof(M.GLR),
                    index: 0,
                    propertyPath: $"{nameof(M.GLR.Value)}"
                ).Select(
                    (oo) => new M.Monetary(oo as M.GLRValue)
                )
            );

            contentITooltips = new List<List<M.GenContentTooltip>>(
                collection: journal.GetContent(
                    name: nameof(M.GLR),
                    index: 0,
                    propertyPath: $"{nameof(M.GLR.Value)}"
                ).Select(
                    (oo) => new List<M.GenContentTooltip>((oo as M.GLRValue).TooltipArray)
                )
            );

            // The workbook is rendered before the content lists are assigned, so those lists only
            // affect getters that are invoked after this point.
            return workbook;
        }

        /// <summary>
        /// Creates a TaxJournal for the given period using the GLR calculation.
        /// </summary>
        private static TaxJournal GetJournalHeader(
            int? taxPeriodId
        )
        {
            var providers = new TaxJournal(taxPeriodId, Calculation.GLR);

            return providers;
        }

        /// <summary>
        /// Returns true when at least one child report has a non-empty ContentNames.Values,
        /// computed as the total count minus the empty ones. Example: 3 children with 2 empty gives
        /// 3 - 2 = 1 &gt; 0, so true; a null report gives false.
        /// </summary>
        public static bool hasMergedReportContent(MergedReport mergedReport)
        {
            bool hasMergedReport = false;

            if (mergedReport != null)
            {
                var mergedReports = mergedReport.MergedReports;
                var mergedValueReports = mergedReports.Where(m => m.ContentNames.Values.Count <= 0);

                hasMergedReport = mergedReports.Count - mergedValueReports.Count() > 0;
            }

            return hasMergedReport;
        }
    }
}
