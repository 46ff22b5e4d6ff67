using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Attributes;
using NJsonSchema;
using Newtonsoft.Json;
using UnitsNet;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class JournalLogic
    {
        [LogAspect]
        internal static bool IsCalculationEditable(IRenveFenDbContext db, int calcHeaderID, string[] roles)
        {
            // Edit access is granted if any role rule matches, and no rule ever revokes it. With
            // no matching role the result is false.
            var calculationEditable = false;
            var calcHeaderStates = DatabaseSelector.SelectAllCalculationStates(db);
            // Single throws when the id does not exist.
            var calcHeader = db.CalcHeader
                .Include(x => x.Company)
                .Single(ch => ch.Id == calcHeaderID);

            // Preparers may edit only New or Needs Adjustments calculations.
            if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
            {
                if ((calcHeader.CalculationStateId == calcHeaderStates.FilterByName("New").CalculationStateID)
                    || calcHeader.CalculationStateId == calcHeaderStates.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    calculationEditable = true;
                }
            }

            // Reviewers and approvers also need the company flag, and only in their requested
            // state.
            if (roles.Contains("Reviewer") && calcHeader.Company.ReviewerCalculationEditable && calcHeader.CalculationStateId == calcHeaderStates.FilterByName("Review Requested").CalculationStateID)
            {
                calculationEditable = true;
            }

            if (roles.Contains("Approver") && calcHeader.Company.ApproverCalculationEditable && calcHeader.CalculationStateId == calcHeaderStates.FilterByName("Approval Requested").CalculationStateID)
            {
                calculationEditable = true;
            }
            return calculationEditable;
        }

        [LogAspect]
        internal static decimal GetJournalItemsTotal(List<TaxJournalItem> journalItems, List<CompanyJournal> companyJournals)
        {
            decimal total = 0;
            // Items under a journal whose code matches REGEX_NEWJN add the period DR value. All
            // others add the year-to-date DR value, and CR values are never counted.
            foreach (var item in journalItems)
            {
                // Every item's CompanyJournalID must be present in companyJournals.
                var companyJournal = companyJournals.FilterItem(item.CompanyJournalID);
                if (CalculationLogic.REGEX_NEWJN.IsMatch(companyJournal.Code))
                {
                    total += item.DRValue;
                }
                else
                {
                    total += item.YearToDateDRValue;
                }
            }
            return total;
        }

        [LogAspect]
        public static void ClearOBJournals(IRenveFenDbContext db, TaxJournalHeader jh, string[] journalsCodesToRemove)
        {
            foreach (var journalItem in FetchHelper.SelectCompanyJournalsByJournal(db, jh.TaxJournalHeaderID))
            {
                bool remove = false;
                foreach (var code in journalsCodesToRemove)
                {
                    // The codes are prefixes, and the first prefix that matches is enough. An
                    // empty array removes nothing.
                    if (journalItem.Code.StartsWith(code))
                    {
                        remove = true;
                        break;
                    }
                }

                if (remove && db.CompanyJournal.FirstOrDefault(x => x.CompanyJournalID == journalItem.CompanyJournalID) != null)
                {
                    // All items of that company journal under this header are zeroed, in both
                    // local and FC values. Nothing is saved here; the caller must save.
                    foreach (var item in db.TaxJournalItem.Where(x => x.CompanyJournalID == journalItem.CompanyJournalID && x.TaxJournalHeaderID == jh.TaxJournalHeaderID).ToList())
                    {
                        item.CRValue = 0;
                        item.DRValue = 0;
                        item.FCCRValue = 0;
                        item.FCDRValue = 0;
                        item.FCYearToDateCRValue = 0;
                        item.FCYearToDateDRValue = 0;
                        item.YearToDateCRValue = 0;
                        item.YearToDateDRValue = 0;
                    }
                }


            }
        }

#if OTHER_VERSION // another copy of this member: JournalLogic.EditorUpdates.cs; this one is of another version (ILockable declared nowhere, TaxJournalItem.Description)
        [LogAspect]
        public static async Task UpdateEditorDescription(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
            var item = db.TaxJournalItem.First(x => x.TaxJournalItemID == currentItemID);
            var lockable = item.TaxJournalHeader as ILockable;
            // The lock on the owning header is checked before any change.
            if (!lockable.HasLock(lockInfo)) throw new InvalidOperationException("No lock.");
            item.Description = newValue;

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member: JournalLogic.EditorUpdates.cs; this one is of another version (ILockable declared nowhere, CompanyJournal.Name)
        [LogAspect]
        public static async Task UpdateEditorCRJournal(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
            var item = db.TaxJournalItem.First(x => x.TaxJournalItemID == currentItemID);
            var lockable = item.TaxJournalHeader as ILockable;
            if (!lockable.HasLock(lockInfo)) throw new InvalidOperationException("No lock.");
            var taxJournalHeader = item.TaxJournalHeader;
            // First throws when the company has no journal with this name.
            var tji = db.CompanyJournal.First(x => x.Name == newValue && x.CompanyID == taxJournalHeader.CompanyID);

            item.CompanyJournalID = tji.CompanyJournalID;
            // Changing the journal resets the local values, but the FC values are left as they
            // are.
            item.CRValue = 0;
            item.DRValue = 0;
            item.YearToDateCRValue = 0;
            item.YearToDateDRValue = 0;
            await db.SaveChangesAsync();
        }
#endif

        //journals items dropdown lists
        [LogAspect]
        public static IList<string> GetContraJournalValues()
        {
            return CompanyJournal.GetContraJournalValues();
        }

        [LogAspect]
        public static List<string> GetPYAContraJournalValues()
        {
            var list = new List<string>(CompanyJournal.GetContraJournalValues());
            // The PYA list is the contra list without these three entries.
            list.Remove("Associate - unrealised profit inventory");
            list.Remove("Intercompany");
            list.Remove("Goodwill");
            return list;
        }

        [LogAspect]
        public static List<string> GetRevalContraJournalValues()
        {
            var list = JournalLogic.GetPYAContraJournalValues();
            // The revaluation list is the PYA list without the income-statement entry.
            list.Remove("Deferred tax income statement");
            return list;
        }

#if OTHER_VERSION // another copy of this member: JournalLogic.EditorUpdates.cs; this one is of another version (db.TaxJournalDTCItem, ILockable declared nowhere)
        [LogAspect]
        public static async Task UpdateDTCEditorDescription(IRenveFenDbContext db, long currentItemID, string newValue, LockInfo lockInfo)
        {
            var item = db.TaxJournalDTCItem.First(x => x.TaxJournalDTCItemID == currentItemID);
            var lockable = item.TaxJournalDTC as ILockable;
            if (!lockable.HasLock(lockInfo)) throw new InvalidOperationException("No lock.");
            item.Description = newValue;
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member: JournalLogic.GetEditorAndViewerXML.cs; this one is of another version (db.TaxJournalDTCItem, ILockable declared nowhere)
        [LogAspect]
        public static async Task UpdateDTCEditorCRJournal(IRenveFenDbContext db, long currentItemID, long currentDTCItemID, string newValue, LockInfo lockInfo)
        {
            // The DTC item is looked up by currentDTCItemID, while currentItemID only identifies
            // the journal header being searched.
            var item = db.TaxJournalDTCItem.First(x => x.TaxJournalDTCItemID == currentDTCItemID);
            var lockable = item.TaxJournalDTC as ILockable;
            if (!lockable.HasLock(lockInfo)) throw new InvalidOperationException("No lock.");
            var taxJournalDTC = item.TaxJournalDTC;
            var tji = db.TaxJournalItem.First(x => x.TaxJournalItemID == currentItemID);
            var taxJournalHeader = tji.TaxJournalHeader;
            // The new target must be an item of the same header whose journal has the given name.
            var taxJournalItemNew = db.TaxJournalItem.First(x => x.CompanyJournal.Name == newValue && x.CompanyJournal.CompanyID == taxJournalHeader.CompanyID
                && x.TaxJournalHeaderID == tji.TaxJournalHeaderID);
            item.TaxJournalItemID = taxJournalItemNew.TaxJournalItemID;
            item.CRValue = 0;
            item.DRValue = 0;
            item.YearToDateCRValue = 0;
            item.YearToDateDRValue = 0;
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member: JournalLogic.CreateViewerXML.cs; this one is of another version (JournalViewerPacket, TaxSummaryNodePacket, SmartFormFactory declared nowhere)
        [LogAspect]
        internal static async Task<GridResult> CreateViewerXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            var journalSummaryHeaders = new List<JournalSummaryHeader>();
            var tph = db.TaxPeriod.FetchHelper().SelectTaxPeriodHeader(taxPeriodID);

            decimal selectedCurrencyRate = 1;
            // The divisor stays 1 unless FC is shown and the tax currency is not ZAR. Data-file
            // values are divided by this rate.
            if (showFC && Constants.ZAR != tph.TaxCurrency.Code)
            {
                //Get selected currency conversion rate 
                var fetchTPH = db.TaxPeriod.FetchHelper().SelectTaxPeriodHeader(taxPeriodID);
                var exchangeRates = fetchTPH.FetchHelper().FetchTaxPeriodCurrencyExchangeRates(db, DateTime.MaxValue);
                // Single throws if the tax currency has no exchange rate, or has more than one.
                var taxCurrencyExchangeRate = exchangeRates.Single(e => e.CurrencyID == fetchTPH.TaxCurrencyID);
                selectedCurrencyRate = taxCurrencyExchangeRate.ExchangeRate;
            }
            var c = new List<object>();
            var n = new List<object>();
            var ci = tph.TaxCurrency;
            var calcHeader = db.CalcHeader.Single(ch => ch.TaxPeriodID == taxPeriodID);
            var companyID = db.TaxPeriod.FetchHelper().SelectCompanyInfo(taxPeriodID);
            var company = db.Company.Single(comp => comp.CompanyID == companyID);
            var periodHeaders = tph.FetchHelper().FetchPeriodHeaders();
            var currencyExchangeRates = tph.FetchHelper().FetchTaxPeriodCurrencyExchangeRates(db);
            var exchangeRateHeaders = tph.FetchHelper().FetchExchangeRateHeaders(db);
            calcHeader.switchCurrency(db, tph, company, showFC, false);
            calcHeader.refCurrencyLabel(db, tph, ci, company);
            var taxSummaryPackets = new List<TaxSummaryNodePacket>();
            var auditDate = tph.CountryPeriod.AuditDate ?? DateTime.Now;

            // Only management journal types are used. Data-file headers sort first, then by name
            // descending, and within each TaxFormMetadataId the first one after that order is
            // kept. So one header per form survives before the role, tab, decimal and zero filters
            // run.
            var grouped = periodHeaders.Where(e => e.TaxJournalType.Type.Equals(TaxJournalTypeEnum.Management))
                .OrderByDescending(x => x.isDataFile)
                .ThenByDescending(x => x.Name)
                .GroupBy(x => x.TaxFormMetadataId)
                .Select(group => group.First())
                .Where(e => e.RoleFilterPass(roles))
                .Where(e => e.ReferenceTabPass())
                .Where(e => e.DecimalPlacesPass())
                .Where(e => e.ShowZeroValuesPass())
                .ToList();

            //Calculate packet structure and journal totals
            foreach (var packet in grouped.OrderByDescending(e => e.isDataFile))
            {
                if (packet.isDataFile)
                {
                    var storageCode = packet.DataFileProfile?.DataFileProfileType?.StorageProviderCode;
                    if (storageCode != null)
                    {
                        var dataFileProfile = db.DataFileProfile.Find(packet.DataFileProfile.DataFileProfileId);
                        var values = await FileLogic.GetFileValues(db, dataFileProfile, out _);
                        var decimalPlaces = (byte?)dataFileProfile.DecimalPlaces;
                        decimal selectedCurrencyRateDecimal = (decimal)selectedCurrencyRate;
                        var yearTotal = 0M;
                        var roundDecimal = decimalPlaces ?? 0;

                        foreach (var line in values.Lines)
                        {
                            var item = line.Value;
                            // Each line is divided by the rate and rounded half away from zero to
                            // the profile's decimal places, or 0 places when none are set.
                            // Example: 1000 at rate 3 and 2 places gives 333.33.
                            item.Value = decimal.Round(item.Value / selectedCurrencyRateDecimal, roundDecimal, MidpointRounding.AwayFromZero);
                            // Only the CURRENTYEAR line feeds the packet total. Without it the
                            // total stays 0.
                            if (item.Name.Equals("CURRENTYEAR"))
                                yearTotal = item.Value;
                        }

                        // AutoID parses TaxFormMetadataId as an int, so a non-numeric id throws
                        // here.
                        taxSummaryPackets.Add(new TaxSummaryNodePacket(0M, yearTotal, 0M, 0M, false) { TaxLineTypeCode = packet.DataFileProfile.Name, ExplanationShown = false, Expandable = false, AutoID = int.Parse(packet.TaxFormMetadataId) });
                    }
                    // Data files never reach the per-form tax summary calculation below.
                    continue;
                }

                taxSummaryPackets.Add(new TaxSummaryNodePacket { TaxLineTypeCode = packet.Name });

                foreach (var item in packet.FetchHelper().FetchTaxPeriodFormTaxPeriodHeader(db))
                {
                    item.CalculateTaxSummaryNodePacket(db, tph.CountryID, periodHeaders, exchangeRateHeaders, currencyExchangeRates, showFC, calcHeader.TaxableStatusId, auditDate);
                }
            }


            //Create journal viewer packets
            var calculationView = new JournalCalculationViewPacket(taxSummaryPackets, showFC, tph.TaxCurrency.Ignore4217UpdateId);
            c.Add(new { c = calculationView });

            var reportingRegex = new Regex(@"[{]1[}]");

            foreach (var priorItem in grouped)
            {
                var loc = priorItem.GetTaxPeriodHeader(tph);
                JournalViewerPacket filex;
                if (priorItem.isDataFile)
                {
                    filex = new JournalViewerPacket();
                }
                else
                {
                    var jh = priorItem.GetTaxJournalHeader(tph);
                    filex = new JournalViewerPacket { Description = jh.Description };
                    if (showFC)
                    {
                        // Totals are year-to-date net debit (TotalY) and period net debit
                        // (TotalX), each DR minus CR rounded to whole units.
                        filex.TotalY = Math.Round(jh.FCYearToDateDRValue - jh.FCYearToDateCRValue, MidpointRounding.AwayFromZero);
                        filex.TotalX = Math.Round(jh.FCDRValue - jh.FCCRValue, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        filex.TotalY = Math.Round(jh.YearToDateDRValue - jh.YearToDateCRValue, MidpointRounding.AwayFromZero);
                        filex.TotalX = Math.Round(jh.DRValue - jh.CRValue, MidpointRounding.AwayFromZero);
                    }

                    filex.PackagedTotalY = GridCalculationUtils.CalculatePackagedTotalYJournal(filex.TotalY);
                    filex.PackagedTotalX = GridCalculationUtils.CalculatePackagedTotalXJournal(filex.TotalX);
                }

                filex.FriendlyName = priorItem.Name;
                filex.NodeID = priorItem.TaxFormMetadataId;
                filex.Responder = priorItem.ResponderTypeId;
                filex.TaxFormTypeCode = priorItem.TaxFormTypeCode;
                filex.IsDataFile = priorItem.isDataFile;
                // A missing DRCRSource is treated as "1" for both checks.
                filex.IsIaSPDFType = TaxFormURL.IsIaSPDFType(priorItem.DRCRSource ?? "1", loc.Year, priorItem.TaxFormTypeCode);
                filex.CanBeAutoProcessed = SmartFormFactory.CanBeAutoProcessed(priorItem.DRCRSource ?? "1", loc.Year, priorItem.TaxFormTypeCode);
                filex.SmartFormID = priorItem.SmartFormId;
                filex.SmartFormTemplateCode = (string)db.SmartFormTemplate.FirstOrDefault(x => priorItem.SmartFormId.ToString() == x.SmartFormMappingID.ToString())?.Code;
                filex.DRCRSource = priorItem.DRCRSource;
                filex.Order = priorItem.DisplayOrder;

                var (flowStateId, flowstateName) = priorItem.GetCurrentFlowState(db, tph.ID);

                filex.FlowState = flowstateName;

                filex.CurrentAutoID = priorItem.TaxFormMetadataId;
                filex.FormAutoId = priorItem.TaxFormMetadataId;

                var taxFormCategory = db.TaxFormType.Single(tft => tft.Code == priorItem.TaxFormTypeCode);
                switch (taxFormCategory.Category)
                {
                    case "referenceDocument":
                        filex.TaxFormCategory = "referenceDocument";
                        break;
                    default:
                        filex.TaxFormCategory = "schedule";
                        break;
                }
                var sourceTables1 = new Dictionary<int, RenderReferenceSource>();
                // Single throws unless exactly one top-level period (ChildTaxPeriodID 0) exists
                // for this header.
                sourceTables1 = priorItem.FetchHelper().SelectSourceTablesName(db.TaxPeriod.Single(x => x.TaxHeaderID == loc.ID && x.ChildTaxPeriodID == 0));
                Dictionary<int, RenderReferenceSource> sources1;
                sources1 = CalculationLogic.RemoveReferencesTable(sourceTables1, priorItem);

                filex.ReferenceDocumentParameters = sources1;

                var sources = priorItem.FetchHelper().FetchReferenceSource(db);
                var referencedMetaIds = new List<RenderReferenceSource>();
                // Each reference source that passes the filters overwrites TotalY and TotalX, so
                // the last qualifying source wins over the header totals set above.
                foreach (var val in sources.Values)
                {
                    if (!ReferenceDocumentLogic.entityExist(val, db))
                        continue;
                    var formMetadata = db.TaxFormMetadata.FirstOrDefault(x => x.ID.Trim().Equals(val.GuId.Trim()) && x.TaxPeriodID == loc.ID);
                    if (formMetadata == null) continue;
                    var form = db.TaxFormMetadata.FirstOrDefault(x => x.ReferenceTable == val.ReferenceSourceForm && x.TaxPeriodID == formMetadata.TaxPeriodID);
                    if (form == null) continue;
                    // Forms whose ReportingDRCR contains "{1}" are skipped.
                    if (reportingRegex.IsMatch(form.ReportingDRCR)) continue;

                    var renderReferenceSource = new RenderReferenceSource();
                    if (formMetadata.DataFileProfileID != null)
                    {
                        renderReferenceSource.ReferenceSource = formMetadata.DataFileProfileID.ToString();
                        renderReferenceSource.Type = CmsFileTypes.UserAddedCMSInstance.ToString();
                    }
                    else
                    {
                        renderReferenceSource.ReferenceSource = form.ReferenceTable;
                        renderReferenceSource.Type = CmsFileTypes.SystemGenerated.ToString();
                    }

                    renderReferenceSource.ReferenceColumn = priorItem.TaxFormMetadataId;
                    renderReferenceSource.ReferenceColumnType = priorItem.ResponderTypeId;

                    var renderJournalViewerCalculation = FormatEditor.Calculate(renderReferenceSource, db, tph, priorItem.IsTax, referencedMetaIds, showFC, out _);
                    filex.TotalY = renderJournalViewerCalculation.TotalY;
                    filex.TotalX = renderJournalViewerCalculation.TotalX;
                }

                // Locked is true only when a lock is present and not empty. A null lock gives
                // false.
                filex.Locked = !lockInfo?.IsEmpty ?? false;

                n.Add(new
                {
                    Data = new
                    {
                        Index = n.Count,
                        L = priorItem.Locator[1],
                        Key = filex.NodeID + "_0"
                    },
                    d = filex
                });
            }

            //Create journal viewer packets for journal summaries

            var journalSummaryPackets = db.MetaHeaderReferenceData
                                            .Where(MRD => MRD.MetaHeaderID == calcHeader.TaxPeriod.CompanyMetaHeaderID)
                                            .Select(MRD => MRD.ReferenceID)
                                            .ToList()
                                            .Join(db.JournalSummaryHeader.AsEnumerable()
                                                .Where(JSH => !JSH.Hidden
                                                    && (JSH.JournalSummaryTypeID == TaxTypes.Both || (JSH.JournalSummaryTypeID == TaxTypes.Tax && ci.Type == CurrencyTypes.TaxCurrency) || (JSH.JournalSummaryTypeID == TaxTypes.Financial && ci.Type == CurrencyTypes.FinancialCurrency))
                                                    && (JSH.TaxTypeList.Contains((int)TaxTypes.Tax) || JSH.TaxTypeList.Contains((int)TaxTypes.Financial))),
                                                MRD => MRD,
                                                JSH => JSH.ID,
                                                (MRD, JSH) => JSH)
                                            .OrderBy(JSH => JSH.DisplayOrder);

            foreach (var eachSummary in journalSummaryPackets.ToList())
            {
                foreach (var journalSummaryTaxPair in eachSummary.JsonTaxPairs)
                {
                    // Every GUID on each tax pair is cleared before the matching pass below.
                    journalSummaryTaxPair.TaxGuid
                        = journalSummaryTaxPair.PriorTaxGuid
                            = journalSummaryTaxPair.DistinctColumnsTaxGuid
                                = journalSummaryTaxPair.BankTaxGuid
                                    = journalSummaryTaxPair.DeferredTaxGuid
                                        = journalSummaryTaxPair.FairValueTaxGuid
                                            = journalSummaryTaxPair.TaxGroupGuid
                                                = journalSummaryTaxPair.ProvisionTaxGuid
                                                    = journalSummaryTaxPair.CurrentTaxGuid
                                                        = journalSummaryTaxPair.UncertainTaxGuid
                                                            = journalSummaryTaxPair.UncertainInterestAndPenaltyTaxGuid
                                                                = journalSummaryTaxPair.ReversalOfPriorTaxGuid
                                                                    = journalSummaryTaxPair.DistinctionColumnTaxGuid = Guid.Empty;
                }
                eachSummary.Glyph = (string)db.TDataElement.FirstOrDefault(TD => TD.Code.Equals(eachSummary.GlyphCode))?.Name;
            }

            foreach (var journalSummary in journalSummaryPackets)
            {
                foreach (var taxSummaryNodePacket in taxSummaryPackets.Where(e => !e.Hidden && e.GuID != null))
                {
                    // A node packet fills a value only when one of its GUIDs matches. Every pair
                    // GUID was reset to Guid.Empty in the loop above, so this matching depends on
                    // what JsonTaxPairs yields when read again.
                    if (journalSummary.JsonTaxPairs.Any(e => e.TaxGuid.ToString() == taxSummaryNodePacket.GuID))
                        journalSummary.JsonTaxPairs.Where(e => e.TaxGuid.ToString() == taxSummaryNodePacket.GuID).First().TaxValue = taxSummaryNodePacket.TaxTotalValue;
                    if (journalSummary.JsonTaxPairs.Any(e => e.PriorTaxGuid.ToString() == taxSummaryNodePacket.GuID))
                        journalSummary.JsonTaxPairs.Where(e => e.PriorTaxGuid.ToString() == taxSummaryNodePacket.GuID).First().PriorTaxValue = taxSummaryNodePacket.PriorTaxTotalValue;
                    if (journalSummary.JsonTaxPairs.Any(e => e.ReversalOfPriorTaxGuid.ToString() == taxSummaryNodePacket.GuID))
                        journalSummary.JsonTaxPairs.Where(e => e.ReversalOfPriorTaxGuid.ToString() == taxSummaryNodePacket.GuID).First().ReversalOfPriorTaxValue = taxSummaryNodePacket.ReversalOfPriorTaxTotalValue;

                    // These checks also exclude Guid.Empty, so an unset column GUID is never
                    // matched against a node.
                    if (journalSummary.JsonTaxPairs.Any(e => e.DistinctionColumnTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null && e.DistinctionColumnTaxGuid != Guid.Empty))
                        journalSummary.JsonTaxPairs.Where(e => e.DistinctionColumnTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null).First().DistinctColumnsTaxValue = taxSummaryNodePacket.DistinctionColumnTaxValue;

                    if (journalSummary.JsonTaxPairs.Any(e => e.ProvisionTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null && e.ProvisionTaxGuid != Guid.Empty))
                        journalSummary.JsonTaxPairs.Where(e => e.ProvisionTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null).First().ProvisionTaxValue = taxSummaryNodePacket.ProvisionTaxValue;

                    if (journalSummary.JsonTaxPairs.Any(e => e.DeferredTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null && e.DeferredTaxGuid != Guid.Empty))
                        journalSummary.JsonTaxPairs.Where(e => e.DeferredTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null).First().DeferredTaxValue = taxSummaryNodePacket.DeferredTaxValue;

                    if (journalSummary.JsonTaxPairs.Any(e => e.CurrentTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null && e.CurrentTaxGuid != Guid.Empty))
                        journalSummary.JsonTaxPairs.Where(e => e.CurrentTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null).First().CurrentTaxValue = taxSummaryNodePacket.CurrentTaxValue;

                    if (journalSummary.JsonTaxPairs.Any(e => e.UncertainTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null && e.UncertainTaxGuid != Guid.Empty))
                        journalSummary.JsonTaxPairs.Where(e => e.UncertainTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null).First().UncertainTaxValue = taxSummaryNodePacket.UncertainTaxValue;

                    if (journalSummary.JsonTaxPairs.Any(e => e.UncertainInterestAndPenaltyTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null && e.UncertainInterestAndPenaltyTaxGuid != Guid.Empty))
                        journalSummary.JsonTaxPairs.Where(e => e.UncertainInterestAndPenaltyTaxGuid.ToString() == taxSummaryNodePacket.GuID && taxSummaryNodePacket.GuID != null).First().UncertainInterestAndPenaltyTaxValue = taxSummaryNodePacket.UncertainInterestAndPenaltyTaxValue;
                }
            }

            //Journal Summary Items calculation section:
            //1. Get linked journal meta ids
            //2. Get taxline value for each such journal meta id
            //3. Display journal summary item if corresponding journal meta id does not appear in journal meta ids list from taxline caluclation - otherwise it will result in duplicate display
            var jeTN = db.TaxFormExtraData.Where(a => a.ExtraFormType.Code == TaxFormExtraDataType.JournalEntryTypesV2);
            var jeTaxValueDictionary = new Dictionary<int, decimal>();
            var jeValueDictionary = new Dictionary<int, RenderReferenceSourceJournal>();
            foreach (var journalSummaryItem in journalSummaryPackets
                        .SelectMany(MR => MR.JsonTaxPairs.Select(AL => AL.JournalMetaHeaderID))
                        .Where(ID => ID != 0))
            {
                // jeTaxValueDictionary is keyed by journal meta header id. An id that already has
                // a value is not computed again, and within one entry the last qualifying source
                // wins.
                foreach (var rfj in jeTN.ToList().Where(a => !jeTaxValueDictionary.ContainsKey(journalSummaryItem)))
                {
                    Dictionary<int, RenderReferenceSource> sources;
                    if (string.IsNullOrEmpty(rfj.Definition))
                        continue;
                    var sourceTables = new Dictionary<int, RenderReferenceSource>();
                    sourceTables = rfj.FetchHelper().SelectSourceTablesNameUsingJournalMetaHeaderID(db.TaxPeriod.Single(x => x.TaxHeaderID == tph.ID && x.ChildTaxPeriodID == 0), journalSummaryItem);
                    sources = ReferenceDocumentLogic.RemoveReferencesTable(sourceTables, rfj);
                    if (sources.Count == 0)
                        continue;
                    foreach (RenderReferenceSource item in sources.Values)
                    {
                        if (!ReferenceDocumentLogic.entityExist(item, db))
                            continue;
                        var formMetadata = db.TaxFormMetadata.FirstOrDefault(x => x.ID.Trim().Equals(item.GuId.Trim()) && x.TaxPeriodID == tph.ID);
                        if (formMetadata == null) continue;
                        var form = db.TaxFormMetadata.FirstOrDefault(x => x.ReferenceTable == item.ReferenceSourceForm && x.TaxPeriodID == formMetadata.TaxPeriodID);
                        if (form == null) continue;
                        if (reportingRegex.IsMatch(form.ReportingDRCR)) continue;
                        var renderReferenceSourceJournal = new RenderReferenceSourceJournal();
                        renderReferenceSourceJournal.RenderReferenceSource = item;
                        renderReferenceSourceJournal.JournalMetaHeaderID = journalSummaryItem;
                        if (formMetadata.DataFileProfileID != null)
                        {
                            renderReferenceSourceJournal.RenderReferenceSource.ReferenceSource = formMetadata.DataFileProfileID.ToString();
                            renderReferenceSourceJournal.RenderReferenceSource.Type = CmsFileTypes.UserAddedCMSInstance.ToString();
                        }
                        else
                        {
                            renderReferenceSourceJournal.RenderReferenceSource.ReferenceSource = form.ReferenceTable;
                            renderReferenceSourceJournal.RenderReferenceSource.Type = CmsFileTypes.SystemGenerated.ToString();
                        }
                        var iConders = new List<int>();
                        var renderJournalViewerCalculation = FormatEditor.Calculate(renderReferenceSourceJournal, db, tph, false, iConders, showFC);
                        // TotalX is parsed with the current culture, so it must be a plain decimal
                        // string.
                        jeTaxValueDictionary[journalSummaryItem] = decimal.Parse(renderJournalViewerCalculation.TotalX);
                    }
                }
            }

            foreach (var journalSummaryItem in journalSummaryPackets
                        .SelectMany(MR => MR.JsonTaxPairs.Select(AL => AL.JournalMetaHeaderID))
                        .Where(ID => ID != 0))
            {
                decimal journalItemValue = 0;
                // An id with no computed value gets 0, which is still finalized and assigned.
                if (jeTaxValueDictionary.Any(a => a.Key == journalSummaryItem))
                    journalItemValue = jeTaxValueDictionary.Where(q => q.Key == journalSummaryItem).FirstOrDefault().Value;
                foreach (var jctJournalSummaryPriorTaxPairJsonPacket in journalSummaryPackets
                                 .SelectMany(MR => MR.JsonTaxPairs.Where(AL => AL.JournalMetaHeaderID == journalSummaryItem && AL.JournalMetaHeaderID != 0)))
                {
                    jctJournalSummaryPriorTaxPairJsonPacket.PriorJournalValue = GridCalculationUtils.FinalizeValue(journalItemValue);
                }
            }

            foreach (var journalSummaryTaxPriorValueJsonPacket in journalSummaryPackets
                .SelectMany(MR => MR.JsonTaxPairs.Where(AL => AL.PriorJournalValue != null)))
            {
                string taxValue = "0";
                journalSummaryTaxPriorValueJsonPacket.DC = company.DefaultDCValue;
                // Under "Dr" the stored value is negated and rounded to 2 places, half away from
                // zero, so 12.345 becomes -12.35. Under "Cr" it passes through unchanged, and any
                // other DC value resets it to "0".
                if (journalSummaryTaxPriorValueJsonPacket.DC == "Dr" && journalSummaryTaxPriorValueJsonPacket.PriorJournalValue != null)
                    taxValue = Math.Round(0M - decimal.Parse(journalSummaryTaxPriorValueJsonPacket.PriorJournalValue ?? "0"), 2, MidpointRounding.AwayFromZero).ToString();
                if (journalSummaryTaxPriorValueJsonPacket.DC == "Cr" && journalSummaryTaxPriorValueJsonPacket.PriorJournalValue != null)
                    taxValue = journalSummaryTaxPriorValueJsonPacket.PriorJournalValue;
                journalSummaryTaxPriorValueJsonPacket.PriorJournalValue = taxValue;
            }

            //Journal Summary Items calculation section ends

            var calculationViewJournalsSummary = new SmartFormJournalEngineV2(journalSummaryPackets, showFC);
            var journalSummaryViewingModel = new JournalSummaryViewingModelV2 { taxShask = calculationViewJournalsSummary };
            var k = new JournalViewerResult
            {
                ExtraInfo = showFC ? "FC" : "Local",
                serializerCalcView = JsonConvert.SerializeObject(journalSummaryViewingModel, Formatting.Indented),
                taxPrepDropdown = c.ToArray(),
                tables = journalSummaryHeaders,
                journalPackets = n.ToArray()
            };

            var _tph = db.TaxPeriod.Include(x => x.TaxPeriodType).Single(x => x.ID == taxPeriodID);

            var labelOverridesJson = _tph.FetchHelper().GetLabelOverridesJson(db);
            k.labelOverridesJson = labelOverridesJson;
            try
            {
                var versionData = serverVersionInfoService.GetServerVersion().ToDTO().ReleaseMetaData;
                k.versionData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(versionData));
            }
            catch (Exception ex)
            {
                // A failure to read version info is logged, and fixed fallback data is used so the
                // viewer still builds.
                PLAIN_TEXT_HANDLER.LogException(ex);
                k.versionData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new { Version = "v1.4.0", ReleaseDate = "2022-06-01 00:00:00.0000000", Package = "1.4.0.0" }));
            }

            //check if any elements for journal viewer have had user overrieds
            _tph.HasJournalUserOverrides = k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsCurrentStateType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsIncomeTaxType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsPayslipType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsTAPaylipType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsPermanentDMType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsTemporaryDMType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsDeferredTaxType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsIMTType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsCurrentType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsTransactionalFXLossType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")))
                || k.journalPackets.Any(a => _tph.FetchHelper().HasUserOverrides(db, "TaxIsOtherReportingType", a.GetPropertyValue("d"), a.GetPropertyValue("d").GetPropertyValue("Description")));

            // Saves the override flag along with any tracked changes made while building.
            db.SaveChanges();
            return k;
        }
#endif

#if OTHER_VERSION // another copy of this member: JournalLogic.GetEditorAndViewerXML.cs (not yet compiling); this one calls the CreateViewerXML of this file (another version)
        [LogAspect]
        public static async Task<string> GetViewerXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
        {
            var gridResult = (await CreateViewerXML(db, serverVersionInfoService, taxPeriodID, showFC, lockInfo, roles));
            var calculationPortion = JsonConvert.SerializeObject(gridResult.taxPrepDropdown, Formatting.Indented);
            // The JSON is hand-assembled. labelOverridesJson and versionData are embedded as they
            // are, so each must already be valid JSON. ExchangeRatesInfo is placed inside quotes
            // without escaping.
            var mainPortion = @"""tables"": " + JsonConvert.SerializeObject(gridResult.tables, Formatting.Indented) + @", """ + "data" + @""": " + JsonConvert.SerializeObject(gridResult.data) + @", """ + "journalPackets" + @""": " + JsonConvert.SerializeObject(gridResult.journalPackets);
            var labelOverrides = "\"LabelOverrides\": " + gridResult.labelOverridesJson;
            return "{ \"ExchangeRatesInfo\":\"" + gridResult.ExchangeRatesInfo + "\", \"showTaxSummary\":\"" + gridResult.showTaxSummary + "\", \"CalculationView\":" + gridResult.serializerCalcView + ",\"" + "journalsTreeView" + "\":" + calculationPortion + ",\"JournalItemsFileStructure\": [" + mainPortion + "], " + labelOverrides + ", \"About\": " + gridResult.versionData + "}";
        }
#endif

#if OTHER_VERSION // the copy built is JournalLogic.CalculateEquityOciJournals.cs; this one is of another program version (TaxPeriodFormTaxPeriodHeader, TaxForm... declared nowhere)
        [LogAspect]
        public static async Task<Tuple<TaxJournalItem, TaxJournalItem>> CalculateFullEquityOciJournals(IRenveFenDbContext db, int calcHeaderId)
        {
            // A calc header with no journal header falls back to id 0. Find then returns null, and
            // the next line dereferences it.
            var taxJournalHeaderID = db.CalcHeader.Single(ch => ch.Id == calcHeaderId).TaxCalculationJournalHeaderId.GetValueOrDefault(0);
            var tjh=db.TaxJournalHeader.Find(taxJournalHeaderID);
            var tph=tjh.TaxPeriodFormTaxPeriodHeader.FirstOrDefault();
            var tphop = tph.TaxPeriodFormTaxPeriodHeader.FirstOrDefault();
            // Each WhereContainJournalWithCode step narrows the published IASpd forms to those
            // holding every listed journal code. If no form matches, FirstOrDefaultAsync yields
            // null and the following header lookup is made on that null.
            var aftRelief = await (await (await (await (await tph.ChildTaxPeriods.SelectMany(x => x.TaxPeriodFormTaxPeriodHeader)
                .Where(x => x.TaxForm.TaxFormType.Code == TaxFormTypes.IASpd)
                .GetPublishedAsync(db))
                .WhereContainJournalWithCode("001M-Bookprofit", db)
                .GetPublishedAsync(db))
                .WhereContainJournalWithCode("200M-AfterRelief", db)
                .GetPublishedAsync(db)).FirstOrDefaultAsync()).GetSingleJournalHeaderAsync(db);
            var assImp = await (await (await (await (await (await tph.ChildTaxPeriods.SelectMany(x => x.TaxPeriodFormTaxPeriodHeader)
            .Where(x => x.TaxForm.TaxFormType.Code == TaxFormTypes.IASpd)
            .GetPublishedAsync(db))
            .WhereContainJournalWithCode("001M-Bookprofit", db).GetPublishedAsync(db))
                .WhereContainJournalWithCode("500M-AssImp", db).GetPublishedAsync(db))
                .WhereContainJournalWithCode("550M-AssImpTax", db).GetPublishedAsync(db)).FirstOrDefaultAsync()).GetSingleJournalHeaderAsync(db);
            // These two lookups search the sibling forms under tphop, while aftRelief and assImp
            // search tph's child periods. Mixing up the two parents finds different journals.
            var ltT = await (await (await (await (await (await db.TaxPeriodFormTaxPeriodHeader.Where(x => x.TaxPeriodParentFormTaxPeriodHeaderId == tphop.ID).GetPublishedAsync(db)).WhereContainJournalWithCode("CompBRAVELIN9040YSHLicenseTB").GetPublishedAsync(db))
                .WhereContainJournalWithCode("CompBRAVELIN9040YSHOpBDT").GetPublishedAsync(db)).WhereContainJournalWithCode("CompBRAVELIN9040YSHClBDT").GetPublishedAsync(db)).FirstOrDefaultAsync()).GetSingleJournalHeaderAsync(db);
            var ltD=await (await (await (await (await (await db.TaxPeriodFormTaxPeriodHeader.Where(x => x.TaxPeriodParentFormTaxPeriodHeaderId == tphop.ID).GetPublishedAsync(db)).WhereContainJournalWithCode("CompBRAVELIN9080YSHLicenseOP").GetPublishedAsync(db))
                .WhereContainJournalWithCode("CompBRAVELIN9080YSHOpBDT").GetPublishedAsync(db)).WhereContainJournalWithCode("CompBRAVELIN9080YSHClBDT").GetPublishedAsync(db)).FirstOrDefaultAsync()).GetSingleJournalHeaderAsync(db);

            // Debits pair ltT's DR with ltD's CR, and credits pair ltT's CR with ltD's DR, so each
            // side mixes both journals. Swapping a pair changes journalDiff and flips which output
            // line carries the amount.
            var debitsBalance = ltT.DRValue + ltD.CRValue;
            var creditsBalance = ltT.CRValue + ltD.DRValue;

            var journalTaxToday = aftRelief.TaxJournalItem.FirstOrDefault().DRValue;

            // The associate impairment debit is divided by its own FXRate. This puts the historic
            // tax amount on the same basis as the other terms, which are taken as stored.
            var journalTaxThenInDebits = PccMath.Divide(assImp.TaxJournalItem.FirstOrDefault().DRValue, assImp.TaxJournalItem.FirstOrDefault().FXRate);

            // The sign of journalDiff picks the line. Example: debits 100, credits 20, tax today
            // 30 and tax then 200 give 100 + 20 + 30 - 200 = -50. That -50 becomes a 50 debit on
            // the second item, and the first item stays zero.
            var journalDiff = debitsBalance + creditsBalance + journalTaxToday - journalTaxThenInDebits;
            // Exactly one of the two items holds a non-zero amount, and both are zero when
            // journalDiff is 0. Callers read element1 as the credit line and element2 as the debit
            // line, so the order of this array matters.
            var journalItems = new TaxJournalItem[]
            {
                        new TaxJournalItem
                        {
                            // Both lines post to the company journal of the first after-relief
                            // item, with FXRate 1. This means local and FC values are always
                            // written equal.
                            CompanyJournalID = aftRelief.TaxJournalItem.FirstOrDefault().CompanyJournalID,
                            FXRate = 1,
                            CRValue = journalDiff > 0M ? Math.Abs(journalDiff) : 0M,
                            DRValue = 0M,
                            FCCRValue = journalDiff > 0M ? Math.Abs(journalDiff) : 0M,
                            FCDRValue = 0M,
                            FCYearToDateCRValue = journalDiff > 0M ? Math.Abs(journalDiff) : 0M,
                            FCYearToDateDRValue = 0M,
                            Description = RenveFen.Framework.Model.Entities.TaxJournalItem.CP_DESCRIPTION,
                            UpdatedDateTime = DateTime.UtcNow,
                            YearToDateCRValue = journalDiff > 0M ? Math.Abs(journalDiff) : 0M,
                            YearToDateDRValue = 0M,
                        },
                        new TaxJournalItem
                        {
                            CompanyJournalID = aftRelief.TaxJournalItem.FirstOrDefault().CompanyJournalID,
                            FXRate = 1,
                            CRValue = 0M,
                            DRValue = journalDiff < 0M ? Math.Abs(journalDiff) : 0M,
                            FCCRValue = 0M,
                            FCDRValue = journalDiff < 0M ? Math.Abs(journalDiff) : 0M,
                            FCYearToDateCRValue = 0M,
                            FCYearToDateDRValue = journalDiff < 0M ? Math.Abs(journalDiff) : 0M,
                            Description = RenveFen.Framework.Model.Entities.TaxJournalItem.CP_DESCRIPTION,
                            UpdatedDateTime = DateTime.UtcNow,
                            YearToDateCRValue = 0M,
                            YearToDateDRValue = journalDiff < 0M ? Math.Abs(journalDiff) : 0M,
                        }
            };

            var element1 = journalItems[0];
            var element2 = journalItems[1];
            if (true)
            {
                var newHeader = new TaxJournalHeader { TaxJournalClassID = (int)TaxJournalClasses.Tax };
                // Setting TaxJournalHeaderID to 0 on each item detaches it from any header, so it
                // attaches to newHeader when saved. The same item objects are returned as element1
                // and element2.
                newHeader.TaxJournalItem = journalItems.Select(x => { x.TaxJournalHeaderID = 0; return x; }).ToList();
                var taxPeriodFormTaxPeriodHeader = db.TaxPeriod.Find(aftRelief.TaxPeriodID).TaxPeriodFormTaxPeriodHeader.First();
                var jns = taxPeriodFormTaxPeriodHeader.FetchHelper().SelectTaxFormTypeCodeEffective().ToList<string>();
                var guids = taxPeriodFormTaxPeriodHeader.TaxForm.ChildTaxFormFormTaxForm.Where(x => jns.Any(y => y == x.TaxForm.TaxFormType.Code)).Select(x => x.ChildTaxFormID);
                var taxForms = db.TaxForm.Where(x => guids.Contains(x.ID));
                var partTaxPeriodSibelings = db.TaxPeriodFormTaxPeriodHeader.Where(x => x.TaxPeriodParentFormTaxPeriodHeaderId == taxPeriodFormTaxPeriodHeader.ID);
                TaxPeriodFormTaxPeriodHeader.UpdateDeeferedTaxJournal(db, taxForms, newHeader, partTaxPeriodSibelings);
            }

            return new Tuple<TaxJournalItem, TaxJournalItem>(element1, element2);
        }
#endif
    }
}
