#nullable enable
using AutoMapper.QueryableExtensions;
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using EnumsNET;
using Newtonsoft.Json;
using NJsonSchema.Validation;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic.Calculations.Global {
    public static partial class GlobalLogic {
#if NOT_YET_COMPILING // VarbinaryStream and Fi.Data.Db (a SQL varbinary stream library) exist nowhere; no caller in the repository
        public static VarbinaryStream GetUpdateFileStream(IRenveFenDbContext db, string version) {
            try {
                var result = db.Update.Where(x => x.Version == version).Select(x => x.UpdateID).ToList();
                // No matching row means an unknown version. More than one means the version is
                // ambiguous and no stream is opened.
                if (result.Count == 0) throw new ArgumentOutOfRangeException(nameof(version), @"Version number does not exist");
                if (result.Count > 1) throw new InvalidOperationException(@"Database contains multiple matching version numbers");

                var id = result.First();

                const bool reset = true;
                // The stream opens its own connection through the factory, so it does not depend
                // on the context's connection staying open.
                var linkedStream = new VarbinaryStream(() => new SqlConnection(Fi.Data.Db.ConnString), "tbl_Update", "UpdateFile", "UpdateID", id, reset);

                return linkedStream;
            } catch (Exception exception) {
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.RollbackAndSaveUpdate.cs; this one sets Update.UpdateFile (byte[] in the model) from string[]
        public static async Task SaveUpdate(IRenveFenDbContext db, string version, string desc, string filename, string[] file) {
            db.Update.Add(new Update { Version = version, Description = desc, UpdateFile = file, FileName = filename });
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.CreateStyleList.cs
        internal static async Task<RenveFenStyleList> CreateStyleList(IRenveFenDbContext db) {
            var entities = await db.StyleType.ProjectTo<StyleTypeModel>().ToListAsync();
            var list = new RenveFenStyleList(entities);

            return list;
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs
        /// <summary>
        /// A missing tax return is ignored, but changes are still saved.
        /// </summary>
        public static async Task OpenTRApprovedCalc(IRenveFenDbContext db, int taxRetrunID, LockInfo lockInfo) {
            var taxReturn = await db.TaxReturn.FindAsync(taxRetrunID);

            if (taxReturn != null) taxReturn.ApprovedCalculation = false;

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.RollbackAndSaveUpdate.cs; this one is written for another model (db.TaxReturn, db.DeleteTaxReturn exist nowhere)
        public static async Task RollbackCalculation(IRenveFenDbContext db, int companyId, int taxPeriodId, LockInfo lockInfo) {
            var taxReturn = db.TaxReturn.SingleOrDefault(x => x.CompanyID == companyId && x.TaxPeriodID == taxPeriodId);

            // Only a single match is handled. SingleOrDefault throws if the company and period
            // match more than one return.
            if (taxReturn != null) await db.DeleteTaxReturn(taxReturn);

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.OverviewXml.cs
        public static async Task<bool> GetMaintenanceMode(IRenveFenDbContext db) {
            // A missing flag row yields false. Two rows with the same name make
            // SingleOrDefaultAsync throw.
            return await db.StateFlag.Where(q => q.FeatureName == GlobalStateFlags.MaintenanceMode.ToString()).Select(q => q.Enabled).SingleOrDefaultAsync();
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.SetMaintenanceAndProxy.cs; this one is written for another model (db.StateFlag, GlobalStateFlags exist nowhere)
        public static async Task SetMaintenanceMode(IRenveFenDbContext db, bool maintenanceMode) {
            // ToDictionary throws on duplicate feature names. The indexer throws
            // KeyNotFoundException if no maintenance row exists.
            var stateFlags = db.StateFlag.ToDictionary(featureFlag => featureFlag.FeatureName);
            stateFlags[GlobalStateFlags.MaintenanceMode.ToString()].Enabled = maintenanceMode;
            // The timestamp is kept in UTC while the mode is on and cleared when it is switched
            // off.
            stateFlags[GlobalStateFlags.MaintenanceMode.ToString()].MaintenanceModeTurnedOn = maintenanceMode ? DateTime.UtcNow : (DateTime?)null;
            await db.SaveChangesAsync();
        }
#endif

        public static (bool Found, bool ShowType, StyleName Style, string? Indicator, string DisplayName) GetMappingDisplayInfo(bool editable, StyleName style, ExcelMeta? meta, WorksheetMapping mapping, List<CellRange> mappingRows, string percentageFormat) {
            try {
                // With no meta, a mapping needs a creator id other than zero and at least one
                // mapping row. Otherwise the cell counts as not mapped: unstyled, empty name, and
                // the type is shown only when not editable.
                if (meta == null && (mapping == null || mapping.CreatedByUserID == 0 || mappingRows == null || mappingRows.Count == 0)) return (false, !editable, StyleName.Unstyled, null, string.Empty);

                var name = string.Empty;
                var indicator = "W";
                // Wrapped styles collapse to their unwrapped form first, so the exclusion switch
                // below only needs to match unwrapped names.
                switch (style) {
                    case StyleName.Spreadsheet_InputDateWrapped: style = StyleName.Spreadsheet_InputDate; break;
                    case StyleName.Spreadsheet_InputCurrency2Wrapped: style = StyleName.Spreadsheet_InputCurrency2; break;
                    case StyleName.Spreadsheet_InputPercentageWrapped: style = StyleName.Spreadsheet_InputPercentage; break;
                    case StyleName.Spreadsheet_InputUnitsWrapped: style = StyleName.Spreadsheet_InputUnits; break;
                    case StyleName.Spreadsheet_OutputCurrency4Wrapped: style = StyleName.Spreadsheet_OutputCurrency4; break;
                    case StyleName.Spreadsheet_OutputCurrency2Wrapped: style = StyleName.Spreadsheet_OutputCurrency2; break;
                    case StyleName.Spreadsheet_InputTextWrapped: style = StyleName.Spreadsheet_InputText; break;
                }
                // When meta is present it takes precedence over the mapping, and the mapping rows
                // are never read.
                if (meta != null) {
                    indicator = "E";
                    return (true, !editable, style, indicator, name);
                }

                var mappingInfo = mappingRows.GetMappingInfo(mapping.WorksheetRow);
                if (mappingInfo != null) {
                    name = mappingInfo.GetFormattedName();
                    // Item2 set marks the row as excluded. It gets the "X" indicator and an
                    // excluded style, and the percentage suffix is skipped.
                    if (mappingInfo.Item2) {
                        indicator = "X";
                        switch (style) {
                            case StyleName.Spreadsheet_InputDate: style = StyleName.Spreadsheet_Excluded; break;
                            case StyleName.Spreadsheet_InputCurrency2: style = StyleName.Spreadsheet_Excluded; break;
                            case StyleName.Spreadsheet_InputPercentage: style = StyleName.Spreadsheet_ExcludedNumber; break;
                            case StyleName.Spreadsheet_InputUnits: style = StyleName.Spreadsheet_ExcludedNumber; break;
                            case StyleName.Spreadsheet_OutputCurrency4: style = StyleName.Spreadsheet_Excluded; break;
                            case StyleName.Spreadsheet_OutputCurrency2: style = StyleName.Spreadsheet_OutputCurrency2Excluded; break;
                            case StyleName.Spreadsheet_InputText: style = StyleName.Spreadsheet_InputTextExcluded; break;
                        }
                    }
                    else if (mapping.Percentage < 100) {
                        indicator = "%";
                        // The suffix uses the caller's format. Percentage 50 with format "0.##"
                        // appends " (50%)". A full 100 gets no suffix and keeps "W".
                        name += $" ({mapping.Percentage.ToString(percentageFormat)}%)";
                    }
                }

                // A mapped cell always reports ShowType as true, whatever the editable flag.
                return (true, true, style, indicator, name);
            } catch (Exception exception) {
                throw;
            }
        }

        public static RTCLogic.RTCIncomeType? GetIncomeType(CompanyIncomeCategory companyIncomeCategory) {
            // IsRefined is tri-state. Only null yields no income type.
            if (companyIncomeCategory.IsRefined == true) return RTCLogic.RTCIncomeType.Refined;
            else if (companyIncomeCategory.IsRefined == false) return RTCLogic.RTCIncomeType.Unrefined;

            return null;
        }

#if NOT_YET_COMPILING // helper of the export members above (the chosen GetExportedCalculationData, GlobalLogic.ExportedDataAndGlobalStyleList.cs, calls GlobalLogic.ExchangeRateFormats.cs's copy, wrapped too); written for another model (TaxPeriod.CompanyID, db.TaxReturn, ApprovedCalculationExportException)
        static async Task CheckExportAllowed(IRenveFenDbContext db, int taxPeriodId, CalculationSelection selectedCalculations) {
            if (selectedCalculations.HasAllFlags(CalculationSelection.CompanyCalculation)) {
                var currentTaxPeriod = db.TaxPeriod.Find(taxPeriodId);
                var companyIds = currentTaxPeriod.CompanyID == null
                    ? await db.Company.Select(x => (int?)x.CompanyID).ToListAsync()
                    : new List<int?> { currentTaxPeriod.CompanyID };

                foreach (var companyId in companyIds) {
                    // We don't just lookup from the list because the list is ordered by start date based on a server side migration...
                    var taxPeriod = companyId == null ?
                        await db.TaxPeriod.FirstOrDefaultAsync(x =>
                            x.StartDate == currentTaxPeriod.StartDate && x.EndDate == currentTaxPeriod.EndDate &&
                            // Hack to fetch CORP period.
                            // We could check for group tax periods, but they are created upon creating a group return so they should exist, if they don't, we will fail.
                            x.CompanyID == null)
                        : await db.TaxPeriod.FirstOrDefaultAsync(x => x.StartDate == currentTaxPeriod.StartDate && x.EndDate == currentTaxPeriod.EndDate && x.CompanyID == companyId);
                    // Enable export if there are not existing calcs.
                    if (taxPeriod != null) taxPeriodId = taxPeriod.TaxPeriodID;
                    // Companies whose check fails skip all approval checks below.
                    if (!ContainsXl.Perform($"%Issuer=%{SharedStrings.RecentCalculationNameDev}%") && !ContainsXl.Perform($"%Issuer=%{SharedStrings.RecentCalculationName}%")) {
                        continue;
                    }
                    
                    var taxReturn = companyId == null
                        ? db.TaxReturn.FirstOrDefault(t => t.TaxPeriodID == taxPeriodId && t.CompanyID == null)
                        : db.TaxReturn.FirstOrDefault(t => t.TaxPeriodID == taxPeriodId && t.CompanyID == companyId);
                    if (taxReturn?.ApprovedCalculation == true) {
                        var company = companyId == null ? null : await db.Company.Where(c => c.CompanyID == companyId).FirstOrDefaultAsync();
                        // For a company it throws only when the company is not a parent. With no
                        // company row, the current period's parent flag decides instead.
                        if (!company?.IsParentCompany ?? !currentTaxPeriod.IsParentCompany) {
                            throw new ApprovedCalculationExportException(taxReturn);
                        }
                    }

                    // enable export for groups if there are not existing calcs.
                    var taxPeriodIds = await db.TaxPeriod.Where(t => t.StartDate == currentTaxPeriod.StartDate && t.EndDate == currentTaxPeriod.EndDate).Select(t => t.TaxPeriodID).ToListAsync();
                    if (companyId == null && taxReturn?.ApprovedCalculation == true && taxPeriodIds.Count > 0) {
                        var calculations = db.TaxReturn.Where(q => taxPeriodIds.Contains(q.TaxPeriodID) && (q.ApprovedCalculation == null || q.ApprovedCalculation == true)).ToList();
                        if (calculations.Count > 0) {
                            var parentCalcs = calculations.Where(q => q.Group == null && q.ApprovedCalculation == true).ToList();
                            var subGroupCalcs = calculations.Where(q => q.JurisdictionType == null && q.ApprovedCalculation == true).ToList();
                            var suggestedCalcs = calculations.Where(q => q.ApprovedCalculation == null).ToList();

                            // Throws in a fixed order: more than one approved parent calculation,
                            // then more than one approved subgroup, then any calculation still
                            // only suggested (approval null).
                            if (parentCalcs.Count > 1) {
                                throw new ApprovedCalculationExportException(parentCalcs);
                            }

                            if (subGroupCalcs.Count > 1) {
                                throw new ApprovedCalculationExportException(null, subGroupCalcs);
                            }

                            if (suggestedCalcs.Count > 0) {
                                throw new ApprovedCalculationExportException(null, null, suggestedCalcs);
                            }
                        }
                    }
                }
            }
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.GetCalculationData.cs; this one is written for another model (db.TaxReturn, GridResult.GridID/Data, CalculationMeta, ExcelMeta.Issuer...)
        static async Task<Tuple<List<GridResult>, XmlList>> GetCalculationData(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int calculationId, bool export, LockInfo? lockInfo, string[] roles) {
                var gridList = new List<GridResult>();
                var xmlList = new XmlList();

                var showUnapproved = roles.Any(role => role == AppRole.CanViewGlobalCalculations.ToString());
                // If the caller lacks the global-view role, every existing return counts as
                // active. A missing return gives false.
                var isActiveReturn = db.TaxReturn.Where(x => x.TaxReturnID == calculationId).Select(x => (bool?)(x.IsActiveReturn || !showUnapproved)).FirstOrDefault() ?? false;

                gridList.Add(new GridResult() {
                    GridID = GridIDValue.ToString(),
                    Changes = new ValueModifications(),
                    Data = new {
                        Meta = new CalculationMeta
                        {
                            CompanyId = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).CompanyID,
                            TaxCalculationId = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).TaxReturnID,
                            CompanyName = db.Company.FirstOrDefault(c => c.CompanyID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).CompanyID).CompanyName,
                            TaxPeriod = new TaxPeriodVM(db.TaxPeriod.FirstOrDefault(t => t.TaxPeriodID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).TaxPeriodID)),
                            Creator = new UserInfo(db.User.FirstOrDefault(u => u.UserID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).CreatedByUserID)),
                            Updater = new UserInfo(db.User.FirstOrDefault(u => u.UserID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ModifiedByUserID)),
                            CreatedOn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ActualCreatedOn,
                            ModifiedOn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ModifiedOn,
                            ApprovedCalculation = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ApprovedCalculation,
                            HasSMTExcelScrub = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).DoHiddenRangesExist,
                            IsFinalReturn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).IsFinalReturn,
                            IsActiveReturn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).IsActiveReturn
                        }
                    }
                });

                XmlData meta = new XmlData {
                    Key = Constants.Identifiers.PM_RENVEFEN,
                    Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(gridList[0]))).ToString()
                };

                xmlList.Add(meta);

                string url = null;
                // Setting 4 holds the Excel template URL. An unset or default value leaves url
                // null.
                if (db.ConfigurationSettings.Find(4) != null) {
                    var dbExcelTemplateUrl = db.ConfigurationSettings.Find(4);
                    url = dbExcelTemplateUrl.IsValueNullOrDefault() ? null : dbExcelTemplateUrl.Value;
                }

                var companyCalculationPrerequisites = db.TaxReturn.Where(x => x.TaxReturnID == calculationId).Select(q => new { q.CompanyID }).SingleOrDefault();
                // A return with no company gives a null company name.
                var company = companyCalculationPrerequisites.CompanyID != null ? await db.Company.FindAsync(companyCalculationPrerequisites.CompanyID) : null;
                var companyName = company == null ? null : company.CompanyName;

                // Get types
                var type = await db.GetCalculationType(calculationId);

                // Get Company Year Assumptions
                var yearAssumptions = await db.CompanyYearAssumptions.Where(q => q.TaxReturnID == calculationId && q.IsActive).Select(q => new {
                    TaxReturnId = calculationId,
                    q.CompanyYearAssumptionsID,
                    q.CompanyCalculationMethod,
                    TaxableIncomePerSMTExcelScrub = q.TaxableIncomePerSMTExcelScrub,
                    TaxableIncomePerTaxFilings = q.TaxableIncomePerTaxFilings,
                    q.YearAvgTaxableIncome,
                    q.ProRatePercentage,
                    q.ChangeInTaxableIncomes,
                    q.MirsCalculation,
                    q.MirsCalculationState,
                    q.CompanyIncomeCategory
                }).SingleOrDefaultAsync();

                var currentUser = await db.User.Where(q => q.UserID == lockInfo.UserId).Select(q => new { FirstName = q.FirstName.ToUpper(), LastName = q.LastName.ToUpper() }).SingleOrDefaultAsync();

                var excelMeta = new ExcelMeta {
                    Issuer = $"{currentUser.FirstName} {currentUser.LastName}",
                    TaxRetrunID = calculationId,
                    RenveFenApiUrl = Constants.CorporationIdentifiers.PM_PROD_API_BACK_END,
                    CalculationId = calculationId,
                    CalculationType = type,
                    CalculationName = SharedStrings.RecentCalculationName,
                    CompanyName = companyName,
                    UserId = lockInfo.UserId,
                    IdassAssumptionsFile = url,
                    Export = export,
                    GridID = GridIDValue.ToString(),
                    CompanyYearAssumptions = yearAssumptions,
                    CalculationData = new {
                        GridID = GridIDValue.ToString(),
                        Changes = new ValueModifications(),
                        Data = new {
                            Meta = new CalculationMeta {
                                CompanyId = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).CompanyID,
                                TaxCalculationId = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).TaxReturnID,
                                CompanyName = db.Company.FirstOrDefault(c => c.CompanyID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).CompanyID).CompanyName,
                                TaxPeriod = new TaxPeriodVM(db.TaxPeriod.FirstOrDefault(t => t.TaxPeriodID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).TaxPeriodID)),
                                Creator = new UserInfo(db.User.FirstOrDefault(u => u.UserID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).CreatedByUserID)),
                                Updater = new UserInfo(db.User.FirstOrDefault(u => u.UserID == db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ModifiedByUserID)),
                                CreatedOn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ActualCreatedOn,
                                ModifiedOn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ModifiedOn,
                                ApprovedCalculation = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).ApprovedCalculation,
                                HasSMTExcelScrub = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).DoHiddenRangesExist,
                                IsFinalReturn = db.TaxReturn.FirstOrDefault(r => r.TaxReturnID == calculationId).IsFinalReturn,
                                IsActiveReturn = isActiveReturn
                            }
                        },
                        RefinedIncomeCategories = showUnapproved && export ? ((await db.GetLapsedCompanyIncomeCategories(calculationId)).Select(x => new { x.RefinedTypeRestrictionEnabled, x.PendingIncomeType })).ToList() : null
                    }
                };
                
                // Folds the option keys into one flag value by adding their integer values. Keys 1
                // and 4 give 5. This equals a bitwise OR only while no two keys share a bit.
                var options1 = ((CalculationSelection)options?.Keys.Sum(x => (int)x));
                XmlData jsonString;
                // The Mirs import path is taken if the flag is set either in the selection or
                // among the option keys.
                if (calculations.HasAllFlags(CalculationSelection.MirsImport) || options1.HasAllFlags(CalculationSelection.MirsImport)) {
                    var filename = "Copy Mirs to Renvefen";
                    // The suffix depends on the calculation type. Any other type keeps the bare
                    // name.
                    if (type.EnumValueEquals(CalculationType.IndustryCapital)) filename += "-EI";
                    else if (type.EnumValueEquals(CalculationType.TradeTax)) filename += "-TT";
                    else if (type.EnumValueEquals(CalculationType.RedTaxRate)) filename += "-CE";

                    // The path is built from the same filename plus the calculation id. RunExcel
                    // must have written the workbook there before ReadAllBytes runs, or it throws
                    // FileNotFoundException.
                    var filepath = RModule.VirtualOutputPath(VirtualFolders.Mirs, $"{filename + calculationId}.xlsx");
                    await db.RunExcel(false, VirtualFolders.Mirs, true, true, excelMeta);
                    var bytes = File.ReadAllBytes(filepath);

                    var minterm = new ExternalTerm(@"0010", @"0.0.1-rc.1", filename+".xlsx", bytes);
                    KeyValuePair<string, ExternalTerm> microTerm = new KeyValuePair<string, ExternalTerm>(@"MIRSEXPORT", minterm);

                    jsonString = new XmlData {
                        Key = Constants.Identifiers.PM_ATTACHMENTS,
                        Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(microTerm))).ToString()
                    };
                    xmlList.Add(jsonString);
                }
                else {
                    excelMeta.IsApprovedData = db.TaxReturn.FirstOrDefault(t => t.TaxReturnID == calculationId)?.ApprovedCalculation;
                    // The approval state is set on excelMeta before RunExcel, so the workbook is
                    // produced with it.
                    var term = await db.RunExcel(false, VirtualFolders.Export, export, false, excelMeta, options, testMode: true);

                    jsonString = new XmlData {
                        Key = Constants.FrameworkIdentifiers.PM_LINK,
                        Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(term))).ToString()
                    };
                    xmlList.Add(jsonString);
                }

                // Runs on both branches, after the payload entries are added.
                db.ConvertWorkbooksToValues(excelMeta);

                return new Tuple<List<GridResult>, XmlList>(gridList, xmlList);
        }
#endif

#if NOT_YET_COMPILING // helper of the group export members above (their chosen copies in GlobalLogic.ExportedDataAndGlobalStyleList/GlobalLogic.PrintDataAndProxyGetters.cs wait on it; GlobalLogic.GetExportCalculationData.cs's copy is listed out); written for another model (db.TaxReturn, CalculationObjects, ExcelMeta.QueryID...)
        static async Task<Tuple<List<GridResult>, XmlList>> GetExportGroupCalculationData(IRenveFenDbContext db, CalculationSelection calculations, IReadOnlyDictionary<CalculationSelection, string> options, int groupId, DateTime startDate, DateTime endDate, int currentUserId, string[] roles) {
                var showUnapproved = roles.Any(role => role == AppRole.CanViewGlobalCalculations.ToString());
                // Users without the role see only approved or suggested returns. Explicitly
                // rejected ones (false) are left out.
                var calculations1 = db.TaxReturn.Where(o => o.TaxPeriod.StartDate == startDate && o.TaxPeriod.EndDate == endDate && (showUnapproved || o.ApprovedCalculation == null || o.ApprovedCalculation == true)).ToList();
                var calculationIds = calculations1.Select(o => o.TaxReturnID).ToList();
                var taxReturns = await db.TaxReturn.ServerWhere(currentUserId, CalculationObjects.AllCalculations, q => q.TaxPeriod.StartDate == startDate && q.TaxPeriod.EndDate == endDate && (showUnapproved || q.ApprovedCalculation == null || q.ApprovedCalculation == true) && q.CompanyID != 122)
                    .ProjectTo<Logic.Data.Grid.GroupCalculationGrid.Result>().ToListAsync();

                var gridList = new List<GridResult>();
                var xmlList = new XmlList();

                gridList.Insert(0, new GridResult() {
                    GridID = $"GridID{groupId}",
                    Data = new {
                        Meta = new CalculationMeta
                        {
                            GroupCalcStartDate = startDate,
                            GroupCalcEndDate = endDate
                        }
                    }
                });

                List<object> companyList = new List<object>();
                foreach (var taxReturn in taxReturns) {
                    companyList.Add(new {
                        taxReturn.TaxPeriodID,
                        taxReturn.TaxReturnID,
                        taxReturn.CompanyID,
                        taxReturn.TaxYear,
                        taxReturn.CalculationMethod,
                        taxReturn.DueDate,
                        taxReturn.ApprovedCalculation,
                        taxReturn.IsActiveReturn,
                        taxReturn.IsFinalMIRValueReturn,
                        taxReturn.CreatedByUserID,
                        taxReturn.AccrualReversalsCalculator,
                        taxReturn.CapitalAndDepreciationCalculator,
                        taxReturn.CompanyCalculator,
                        taxReturn.CreditsCalculator,
                        taxReturn.HBTReconciliationCalculator,
                        taxReturn.MIRReconciliationCalculator,
                        taxReturn.PkgCalculator,
                        taxReturn.TaxFilingRestatement,
                        CompanyName = taxReturn.CompanyID == null ? "All Companies" : await db.Company.Where(c => c.CompanyID == taxReturn.CompanyID).Select(c => c.LegalName).SingleAsync(),
                        Creator = taxReturn.CreatedByUserID == null ? (object)string.Empty : await db.User.Where(u => u.UserID == taxReturn.CreatedByUserID).Select(u => new UserInfo() { FirstName = u.FirstName, LastName = u.LastName }).SingleAsync(),
                        ModifiedOn = taxReturn.ModifiedOn
                    });
                }

                XmlData meta = new XmlData {
                    Key = Constants.Identifiers.PM_RENVEFEN,
                    Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(new {
                        GridID = $"GridID{groupId}",
                        Changes = new { Dicionary = (string)null },
                        Data = new {
                            _calcDependencyList = companyList,
                            Meta = new CalculationMeta
                            {
                                GroupCalcStartDate = startDate,
                                GroupCalcEndDate = endDate
                            }
                        }
                    }))).ToString()
                };

                xmlList.Add(meta);

                string url = null;
                if (db.ConfigurationSettings.Find(4) != null) {
                var dbExcelTemplateUrl = db.ConfigurationSettings.Find(4);
                url = dbExcelTemplateUrl.IsValueNullOrDefault() ? null : dbExcelTemplateUrl.Value;
                }

                // Get Types
                var group = await db.TaxPeriod.Where(x => x.StartDate == startDate && x.EndDate == endDate && x.CompanyID == null).Select(q => new { Id = q.TaxPeriodID, Type = q.TaxPeriodType, QualifiedProject = q.QualifiedProjectType, QualifiedReceipts = q.QualifiedReceiptsType  }).SingleOrDefaultAsync();
                var type = group?.Type;
                var qualifiedProjectType = group?.QualifiedProject;
                var qualifiedReceiptsType = group?.QualifiedReceipts;

                var currentUser = await db.User.Where(q => q.UserID == currentUserId).Select(q => new { FirstName = q.FirstName.ToUpper(), LastName = q.LastName.ToUpper() }).SingleOrDefaultAsync();

                var excelMeta = new ExcelMeta {
                    Issuer = $"{currentUser.FirstName} {currentUser.LastName}",
                    RenveFenApiUrl = Constants.CorporationIdentifiers.PM_PROD_API_BACK_END,
                    CalculationId = groupId,
                    CalculationType = type,
                    QualifiedProjectType = qualifiedProjectType,
                    QualifiedReceiptsType = qualifiedReceiptsType,
                    CalculationName = SharedStrings.RecentCalculationName,
                    CompanyName = string.Empty,
                    UserId = currentUserId,
                    IdassAssumptionsFile = url,
                    Export = true,
                    GridID = $"GridID{groupId}",
                    QueryID = $"overview_{groupId}",
                    CalculationData = new {
                        GridID = $"GridID{groupId}",
                        Data = new {
                            _calcDependencyList = companyList,
                            Meta = new CalculationMeta
                            {
                                GroupCalcStartDate = startDate,
                                GroupCalcEndDate = endDate
                            }
                        }
                    }
                };

                // The group tax period is checked. Without a group period there is nothing to check.
                if (group != null) await GlobalLogic.CheckExportAllowed(db, group.Id, calculations);

                // The export check runs before the workbooks are generated, so a rejected export
                // produces no files.
                var term = await db.RunExcel(false, VirtualFolders.Export, true, false, excelMeta, options, group: true, testMode: true, isGroupExport: true);

                XmlData jsonString = new XmlData {
                    Key = Constants.FrameworkIdentifiers.PM_LINK,
                    Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(term))).ToString()
                };

                xmlList.Add(jsonString);
                db.ConvertWorkbooksToValues(excelMeta);

                return new Tuple<List<GridResult>, XmlList>(gridList, xmlList);
        }
#endif

#if OTHER_VERSION // the copy chosen is GlobalLogic.ExportedDataAndGlobalStyleList.cs (waits on CheckExportAllowed and WorkbookLogic.GetCombinedExportedWorkbook); this one is another program (ExternalTermSet, RenveFenPlus)
        public static async Task<ExportedWorkbookData> GetExportedCalculationData(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, string calculationType, int calculationId, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, LockInfo? lockInfo, string[] roles) {
                var tuple = await GetCalculationData(db, serverVersionInfoService, calculations, options, calculationId, true, lockInfo, roles);

                var meta = (CalculationMeta)tuple.Item1[0].Data.GetType().GetProperty("Meta").GetValue(tuple.Item1[0].Data, null);
                var filename = meta.CompanyName;
                filename += "_" + meta.TaxPeriod.StartDate.ToSortableDateString() + "-" + meta.TaxPeriod.EndDate.ToSortableDateString();
                filename += "_" + DateTime.UtcNow.ToSortableDateString();
                // Everything except ASCII letters, digits and underscores is stripped, including
                // the hyphens and spaces added above. For example, "A&B Co._x-y" becomes
                // "ABCo_xy".
                filename = System.Text.RegularExpressions.Regex.Replace(filename, @"[^0-9a-zA-Z_]+", "");

                // Index 1 is the second entry added to the list. The first is always the
                // PM_RENVEFEN meta, so this reads the entry added after it in GetCalculationData.
                // Its JSON must hold a LAST_ARG that converts to ExternalTermSet. Each of the four
                // worksheet keys below must be present, or the dictionary lookup throws
                // KeyNotFoundException.
                var worksheets = ((ExternalTermSet)((dynamic)JsonConvert.DeserializeObject<ExpandoObject>(XElement.Parse(tuple.Item2[1].Value).Element(@"out_jsonpayload").Value)).LAST_ARG).worksheetToExternalTerm;

                // The four workbooks are decoded from base64 in a fixed order: calculation,
                // report, base, working paper. A malformed string throws FormatException.
                return new ExportedWorkbookData(calculationType, filename, Convert.FromBase64String(worksheets["CALCULATION"].fileBase64), Convert.FromBase64String(worksheets["REPORT"].fileBase64), Convert.FromBase64String(worksheets["BASE"].fileBase64), Convert.FromBase64String(worksheets["WORKINGPAPER"].fileBase64));
        }
#endif

#if OTHER_VERSION // the copy chosen is GlobalLogic.ExportedDataAndGlobalStyleList.cs (waits on GetExportGroupCalculationData); this one is another program (ExternalTermSet, RenveFenPlus)
        public static async Task<ExportedWorkbookData> GetExportedGroupData(IRenveFenDbContext db, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int groupId, DateTime startDate, DateTime endDate, int currentUserId, string[] roles) {
                var tuple = await GetExportGroupCalculationData(db, calculations, options, groupId, startDate, endDate, currentUserId, roles);

                var filename = startDate.ToSortableDateString() + "-" + endDate.ToSortableDateString();
                filename += "_" + DateTime.UtcNow.ToSortableDateString();

                // Same layout as the single-company export. Index 1 is the PM_LINK entry added
                // after the group meta.
                var worksheets = ((ExternalTermSet)((dynamic)JsonConvert.DeserializeObject<ExpandoObject>(XElement.Parse(tuple.Item2[1].Value).Element(@"out_jsonpayload").Value)).LAST_ARG).worksheetToExternalTerm;

                return new ExportedWorkbookData(RenveFenPlus.Utilities.Types.Corporation, filename, Convert.FromBase64String(worksheets["CALCULATION"].fileBase64), Convert.FromBase64String(worksheets["REPORT"].fileBase64), Convert.FromBase64String(worksheets["BASE"].fileBase64), Convert.FromBase64String(worksheets["WORKINGPAPER"].fileBase64));
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.PrintDataAndProxyGetters.cs; this one is another program (XmlData, DbMetaFlag, PM_PRINT_VIEW)
        public static async Task<string> GetPrintCalculationData(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int calculationId, LockInfo? lockInfo, string[] roles) {
                var tuple = await GetCalculationData(db, serverVersionInfoService, calculations, options, calculationId, false, lockInfo, roles);

                var jsonString = new XmlData {
                    Key = Constants.FrameworkIdentifiers.PM_PRINT_VIEW,
                    Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(tuple.Item1[0]))).ToString()
                };

                // Node values are rewritten only when the runtime-output flag is set. Otherwise
                // they go out as produced.
                if (db.DbMetaFlag.ValueByName(DbMetaFlag.FlagNames.SaveRuntimeExcelCalculationOutput.ToString())) {
                    for (var index = 0; index < tuple.Item2.Count; index++) {
                        var dataNode = tuple.Item2[index];
                        tuple.Item2[index] = new XmlData {
                            Key = dataNode.Key,
                            Value = ProcessPrintMapNodeData(dataNode.Value)
                        };
                    }
                }

                // The print view entry goes last, after the export entries.
                tuple.Item2.Add(jsonString);
                db.ConvertWorkbooksToValues();
                db.MarkTemporaryFilesForDeletion();
                // The list is serialized only after cleanup has been requested.
                var printData = tuple.Item2.ToString();

                return printData;
            }
#endif

#if OTHER_VERSION // the copy chosen is GlobalLogic.PrintDataAndProxyGetters.cs (waits on GetExportGroupCalculationData); this one is another program (XmlData, DbMetaFlag, PM_PRINT_VIEW)
        public static async Task<string> GetPrintGroupData(IRenveFenDbContext db, CalculationSelection calculations, Dictionary<CalculationSelection, string> options, int groupId, DateTime startDate, DateTime endDate, int currentUserId, string[] roles) {
                var tuple = await GetExportGroupCalculationData(db, calculations, options, groupId, startDate, endDate, currentUserId, roles);

                var jsonString = new XmlData {
                    Key = Constants.FrameworkIdentifiers.PM_PRINT_VIEW,
                    Value = new XElement(@"export", new XElement(@"out_jsonpayload", JsonConvert.SerializeObject(tuple.Item1[0]))).ToString()
                };

                tuple.Item2.Add(jsonString);
                db.ConvertWorkbooksToValues();
                db.MarkTemporaryFilesForDeletion();
                var printData = tuple.Item2.ToString();

                return printData;
        }
#endif

#if OTHER_VERSION // the copy chosen is GlobalLogic.FetchExchangeRate.cs (fits the model: ERHeader/ERItem with the hyperinflation flag)
        public static async Task<ExchangeRate> FetchExchangeRate(IRenveFenDbContext db, int taxPeriodId, int originCurrencyId, int destinationCurrencyId) {
            // Returns null when no rate exists for this period and currency pair, and throws on
            // duplicates.
            var exchangeRate = await db.ExchangeRate.SingleOrDefaultAsync(q => q.TaxPeriodID == taxPeriodId && q.OriginCurrencyID == originCurrencyId && q.DestinationCurrencyID == destinationCurrencyId);

            return exchangeRate;
        }
#endif
    }
}
