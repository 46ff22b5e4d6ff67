using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity.Core.Objects;
using System.Web.Hosting;
using System.Linq.Expressions;
using AutoMapper;
using Newtonsoft.Json;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using SM = System.Windows.Forms;

using CalcHeader = RenveFen.Framework.Model.Entities.CalcHeader;
using TaxYear = RenveFen.Data.TaxYear;
using DevExpress.XtraEditors;
using BusinessActivity = RenveFen.Framework.Model.Entities.BusinessActivity;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        private static readonly LoggerAdapter CompanyLogicTracer = LogManagerAdapter.GetLogger(typeof(CompanyLogic));
        #region CalculationStructure
        /// <summary>
        /// CloneCompanyCalculationStructure
        /// </summary>
        /// <param name="db"></param>
        /// <param name="sourceCompany"></param>
        /// <param name="newCompanyDataList"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CloneCompanyCalculationStructure.cs (this one calls _CloneCompanyCalculationStructure, declared nowhere)
        public static async Task CloneCompanyCalculationStructure(IRenveFenDbContext db, Company sourceCompany, List<CompanyInfo> newCompanyDataList, bool GenCTL_RTLCalcs, LockInfo lockInfo)
        {
            {
                try
                {
                    // The clone work only stages entities. Nothing reaches the database until the
                    // SaveAsync that follows, so a failure during cloning leaves no partial rows
                    // saved by this method.
                    await _CloneCompanyCalculationStructure(db, sourceCompany, newCompanyDataList, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    // Validation failures are logged with their entity-level messages before being
                    // rethrown.
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    // A bare throw rethrows the same exception and keeps its original stack trace
                    // for callers.
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif
        #endregion

        #region TaxPeriod
        /// <summary>
        /// UpdateTaxPeriod
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="description"></param>
        /// <param name="endDate"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.UpdateTaxPeriodAndCurrency.cs (this one calls _UpdateTaxPeriod, declared nowhere)
        public static async Task UpdateTaxPeriod(IRenveFenDbContext db, int taxPeriodID, string description, DateTime endDate, LockInfo lockInfo)
        {
            {
                try
                {
                    await _UpdateTaxPeriod(db, taxPeriodID, description, endDate, lockInfo);
                    // A save failure here skips the recalculation, so later periods are left as
                    // they were.
                    await db.SaveAsync();
                    // The period update is saved before recalculating forward, so the later
                    // periods are computed against the stored new end date. The recalculation's
                    // own changes are committed by a second save.
                    await _recalculateForward(db, lockInfo.companyID, endDate, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif
        #endregion

        #region BusinessActivity
        /// <summary>
        /// SetBusinessActivities
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <param name="businessActivities"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.HyperInflationAndRecalculation.cs (this one calls _SetBusinessActivities, declared nowhere)
        public static async Task SetBusinessActivities(IRenveFenDbContext db, int companyID, List<BusinessActivity> businessActivities, LockInfo lockInfo)
        {
            {
                try
                {
                    await _SetBusinessActivities(db, companyID, businessActivities, lockInfo);
                    // The activity list is applied and committed as one save.
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif
        #endregion

        #region CalcHeaders
        /// <summary>
        /// GetCompaniesTaxCalcHeaders
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.DeleteCurrencyAndApprovedList.cs
        public static async Task<List<CalcHeader>> GetCompaniesTaxCalcHeaders(IRenveFenDbContext db, int companyId)
        {
            {
                // Only headers whose AgreementStatus is true are returned. The result is an empty
                // list when the company has none.
                List<CalcHeader> list = await (from calcHeader in db.CalcHeader
                                               where calcHeader.AgreementStatus == true
                                               && calcHeader.CompanyID == companyId
                                               select calcHeader).ToListAsync();
                return list;
            }
        }
#endif
        #endregion

        #region Company

        /// <summary>
        /// CompanyExists
        /// </summary>
        /// <param name="db"></param>
        /// <param name="name"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyExists.cs (this one reads Company.Name, which the 005 entity holds as CompanyName)
        public static async Task<bool> CompanyExists(IRenveFenDbContext db, string name)
        {
            {
                // When there are no companies at all, the name query is skipped.
                if (await db.Company.IsEmpty())
                {
                    return false;
                }

                // Name matching uses the database's comparison rules, so case sensitivity follows
                // the column collation.
                return await db.Company.AnyAsync(c => c.Name == name);
            }
        }
#endif

        /// <summary>
        /// CreateCompany
        /// </summary>
        /// <param name="db"></param>
        /// <param name="company"></param>
        /// <param name="groupIDs"></param>
        /// <param name="taxYear"></param>
        /// <param name="initialLC"></param>
        /// <param name="initialFC"></param>
        /// <param name="createTemplates"></param>
        /// <param name="copyTemplateCompanyID"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static async Task CreateCompany(IRenveFenDbContext db, RenveFen.Data.Company company, String groupIDs, TaxYear taxYear, int initialLC, int initialFC, bool createTemplates, int copyTemplateCompanyID, LockInfo lockInfo)
        {
            {
                try
                {
                    await _CreateCompany(db, company, groupIDs, taxYear, initialLC, initialFC, createTemplates, copyTemplateCompanyID, lockInfo);
                    // All entities staged by _CreateCompany are committed together in this single
                    // save.
                    await db.SaveChangesAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    // The context's save already puts every validation message in the exception text.
                    CompanyLogicTracer.Error(dbEntityValidationException.Message);
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Stages a new company from the client's company and first tax year: its group links, the
        /// tax year, the calculation templates (copied from copyTemplateCompanyID, or the default
        /// templates when it is 0), the local and functional currencies and one income category per
        /// system income category. The company itself is saved first, because the rows after it
        /// read its new ID; the rest is saved by the caller.
        /// </summary>
        private static async Task _CreateCompany(IRenveFenDbContext db, RenveFen.Data.Company company, String groupIDs, TaxYear taxYear, int initialLC, int initialFC, bool createTemplates, int copyTemplateCompanyID, LockInfo lockInfo)
        {
            {
                try
                {
                    var incomeCategories = await DatabaseSelector.SelectAllIncomeCategories(db);

                    //Check GroupIDs for validity
                    String[] groupIDArray = new String[0];

                    if (!String.IsNullOrEmpty(groupIDs))
                    {
                        // Each comma-separated entry must be a plain integer; an empty entry such as
                        // from "1,,2" throws.
                        groupIDArray = groupIDs.Split(',');
                    }

                    var groups = new List<Framework.Model.Entities.Group>();

                    foreach (var groupID in groupIDArray)
                    {
                        groups.Add(DatabaseSelector.SelectGroup(db, Int32.Parse(groupID)));
                    }

                    // Only divisions may belong to a group marked as a tax payer, and then to one
                    // such group at most.
                    if (!company.IsDivision && groups.Any(x => x.IsTaxPayer))
                    {
                        throw new RenveFen.Utilities.Exceptions.ValidationException("Only divisions are allowed to belong to groups that are marked as Tax Payers.");
                    }

                    if (groups.Count(x => x.IsTaxPayer) > 1)
                    {
                        throw new RenveFen.Utilities.Exceptions.ValidationException("Divisions are only allowed to be linked to a single group marked as a Tax Payer, but you are trying to link this " +
                            "division (" + company.Name + ") to the following groups which are all marked as Tax Payers:" + String.Join(",", groups.Where(x => x.IsTaxPayer).Select(c => c.GroupName)));
                    }

                    // The DTO carries each link both as an ID and as its display text. The ID is
                    // taken as sent; a display text, when sent, is resolved as UpdateCompany does:
                    // the country by the three-letter code between its last '(' and ')', the
                    // classifier template by name.
                    int? taxJurisdictionID = company.TaxJurisdictionID;
                    if (!string.IsNullOrEmpty(company.TaxJurisdiction))
                    {
                        taxJurisdictionID = SelectCountryCodeIDByDisplayText(db, company.TaxJurisdiction, "Un-recognised tax jurisdiction");
                    }

                    int? incorporatedInID = company.IncorporatedInID;
                    if (!string.IsNullOrEmpty(company.IncorporatedIn))
                    {
                        incorporatedInID = SelectCountryCodeIDByDisplayText(db, company.IncorporatedIn, "Un-recognised country of incorporation");
                    }

                    int? classifierTemplateID = company.ClassifierTemplateID;
                    if (!string.IsNullOrEmpty(company.ClassifierTemplate))
                    {
                        // An unmatched template name leaves the company without a classifier
                        // template instead of failing.
                        var classifierTemplate = DatabaseSelector.SelectClassifierTemplateByName(db, company.ClassifierTemplate);
                        classifierTemplateID = classifierTemplate.CreatedByUserID != 0 ? classifierTemplate.ClassifierTemplateID : (int?)null;
                    }

                    //Insert Company
                    var thisCompany = CreateHelper.CreateCompany(db, company.Name, company.IsForConsolidation, company.IsForeign, company.IsDivision, company.AcquisitionDate, company.DisposalDate, company.InclusionPercentage, company.CompanyReference, company.UseCBC,
                        taxJurisdictionID, incorporatedInID, classifierTemplateID, company.UseRoyalty, lockInfo, true);

                    //Insert Company Group(s)
                    foreach (var group in groups)
                    {
                        var newCompanyGroup = db.CompanyGroup.Create();
                        db.CompanyGroup.Add(newCompanyGroup);

                        LogLogic.LogChange(db.TransactionID, newCompanyGroup.CompanyGroupID, lockInfo.UserID, newCompanyGroup, x =>
                        {
                            x.CompanyID = thisCompany.CompanyID;
                            x.GroupID = group.GroupID;
                        });
                    }

                    //Insert first TaxYear
                    CreateHelper.CreateTaxYear(db, thisCompany.CompanyID, taxYear.Description, taxYear.StartDate, taxYear.EndDate, taxYear.TaxRate, taxYear.IsDisplayOnly, lockInfo);

                    //Copy Templates
                    if (createTemplates)
                    {
                        // With no source company (0) the default templates are copied.
                        await TemplateLogic.CopyCalculationTemplates(db, thisCompany.CompanyID, copyTemplateCompanyID, lockInfo, copyTemplateCompanyID == 0, string.Empty, false);
                    }

                    //Insert Company Currencies
                    CreateHelper.CreateCompanyCurrency(db, thisCompany.CompanyID, 1, true, false, false, initialLC, null, null, null, true, lockInfo, true);
                    CreateHelper.CreateCompanyCurrency(db, thisCompany.CompanyID, 2, false, true, false, initialFC, null, null, null, true, lockInfo, true);

                    //Insert all Income Categories for this Company
                    foreach (var incomeCategory in incomeCategories)
                    {
                        CreateHelper.CreateCompanyIncomeCategory(db, thisCompany.CompanyID, incomeCategory.CategoryCode, incomeCategory.CategoryDescription,
                            incomeCategory.Sequence, MineTypeEnum.Yes, 1, false, false, null, lockInfo, false);
                    }
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Resolves a country display text, such as the DTO's tax jurisdiction or country of
        /// incorporation, to its CountryCodeID: the text from its last ')' on is dropped, and what
        /// follows the last '(' before it is looked up as a three-letter code. Throws a
        /// ValidationException with unrecognisedMessage when the lookup finds no country (it then
        /// returns a blank row, whose CreatedByUserID is 0).
        /// </summary>
        private static int SelectCountryCodeIDByDisplayText(IRenveFenDbContext db, string displayText, string unrecognisedMessage)
        {
            var displayTextWithoutRate = displayText.Remove(displayText.LastIndexOf(')'));
            var country = DatabaseSelector.SelectCountryCodeByThreeLetterCode(db, displayTextWithoutRate.Remove(0, displayTextWithoutRate.LastIndexOf('(') + 1));

            if (country.CreatedByUserID == 0)
            {
                throw new RenveFen.Utilities.Exceptions.ValidationException(unrecognisedMessage);
            }
            return country.CountryCodeID;
        }

        /// <summary>
        /// Copies calculation groups and items into the target, recording old-to-new IDs in the
        /// mapping dictionaries passed in. Groups are created first because items look up their new
        /// group ID. Items are created in two passes, so an item that links to another is only
        /// created after its link target has a new ID. calculationTemplateMapping must already hold
        /// every template ID that the copied groups reference, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private static void _InsertCalculationGroupsAndItems(IRenveFenDbContext db, Dictionary<int, int> calculationTemplateMapping,
                                              List<int> calculationGroupIDs,
                                              Dictionary<int, int> calculationGroupMapping,
                                              List<Framework.Model.Entities.CalculationGroup> allCalculationGroups,
                                              List<long> calculationItemIDs,
                                              Dictionary<long, long?> calculationItemMapping,
                                              List<Framework.Model.Entities.CalculationItem> allCalculationItems,
                                              LockInfo lockInfo)
        {
            {
                try
                {
                    foreach (int calcGroupID in calculationGroupIDs)
                    {
                        // IDs already in the mapping are skipped. Duplicate IDs in the list, or
                        // groups copied by an earlier call sharing the same dictionary, are
                        // created only once.
                        if (!calculationGroupMapping.ContainsKey(calcGroupID))
                        {
                            Framework.Model.Entities.CalculationGroup calculationGroup = allCalculationGroups.FilterItem(calcGroupID);

                            // A CalculationTemplateID of zero is treated as a system group. That
                            // group is re-read from the database rather than taken from the
                            // supplied list. If it is not found, no mapping is recorded.
                            if (calculationGroup.CalculationTemplateID != 0)
                            {
                                // Clone an ordinary calculation group                       
                                Framework.Model.Entities.CalculationGroup calcGroup = CreateHelper.CreateCalculationGroup(db,
                                                                                                                          calculationTemplateMapping[calculationGroup.CalculationTemplateID],
                                                                                                                          calculationGroup.Sequence,
                                                                                                                          calculationGroup.GroupCode,
                                                                                                                          calculationGroup.Hidden,
                                                                                                                          calculationGroup.DisplayText,
                                                                                                                          calculationGroup.AllowChildren,
                                                                                                                          calculationGroup.AllowEdit,
                                                                                                                          calculationGroup.AllowSpecialIncome,
                                                                                                                          calculationGroup.AllowDTCMap,
                                                                                                                          calculationGroup.LinkedItems,
                                                                                                                          calculationGroup.NegativeNumbers,
                                                                                                                          calculationGroup.EnforceSign,
                                                                                                                          calculationGroup.ForTemplate,
                                                                                                                          lockInfo, true);

                                // The new group's ID, set by the builder's save (save true), is
                                // stored as the mapping target for this source group.
                                calculationGroupMapping[calcGroupID] = calcGroup.CalculationGroupID;

                            }
                            else
                            {
                                // Clone a sys calculation group
                                calculationGroup = db.CalculationGroup.FirstOrDefault(x => x.CalculationGroupID == calcGroupID);

                                // When the system group is missing from the database it is skipped
                                // silently. Items in that group would later fail the group mapping
                                // lookup.
                                if (calculationGroup != null)
                                {
                                    Framework.Model.Entities.CalculationGroup calcGroup = CreateHelper.CreateCalculationGroup(db,
                                                                                                                              calculationTemplateMapping[calculationGroup.CalculationTemplateID],
                                                                                                                              calculationGroup.Sequence,
                                                                                                                              calculationGroup.GroupCode,
                                                                                                                              calculationGroup.Hidden,
                                                                                                                              calculationGroup.DisplayText,
                                                                                                                              calculationGroup.AllowChildren,
                                                                                                                              calculationGroup.AllowEdit,
                                                                                                                              calculationGroup.AllowSpecialIncome,
                                                                                                                              calculationGroup.AllowDTCMap,
                                                                                                                              calculationGroup.LinkedItems,
                                                                                                                              calculationGroup.NegativeNumbers,
                                                                                                                              calculationGroup.EnforceSign,
                                                                                                                              calculationGroup.ForTemplate,
                                                                                                                              lockInfo, true);

                                    calculationGroupMapping[calcGroupID] = calcGroup.CalculationGroupID;
                                }
                            }
                        }
                    }

                    // First item pass: only items without a link are created, so that every
                    // possible link target has a mapped ID before the second pass.
                    foreach (long calcItemID in calculationItemIDs)
                    {
                        if (!calculationItemMapping.ContainsKey(calcItemID))
                        {
                            Framework.Model.Entities.CalculationItem calculationItem = allCalculationItems.FilterItem(calcItemID);

                            if (!calculationItem.LinkedCalculationItemID.HasValue)
                            {
                                // The link argument is null because unlinked items have nothing to
                                // point to yet.
                                Framework.Model.Entities.CalculationItem calcItem = CreateHelper.CreateCalculationItem(db,
                                                                                                                          calculationGroupMapping[calculationItem.CalculationGroupID],
                                                                                                                          null,
                                                                                                                          calculationItem.DisplayText,
                                                                                                                          calculationItem.Sequence,
                                                                                                                          calculationItem.ForTemplate,
                                                                                                                          null,
                                                                                                                          lockInfo, true);

                                calculationItemMapping[calcItemID] = calcItem.CalculationItemID;
                            }
                        }
                    }

                    // Second item pass: linked items are created with their link redirected to the
                    // new copy of the target. This works only if the target was mapped in the
                    // first pass or already existed in the mapping. A linked item whose target is
                    // itself linked and not yet mapped throws KeyNotFoundException.
                    foreach (long calcItemID in calculationItemIDs)
                    {
                        Framework.Model.Entities.CalculationItem calculationItem = allCalculationItems.FilterItem(calcItemID);

                        // The mapping check prevents a second copy of an item that was mapped
                        // earlier.
                        if (calculationItem.LinkedCalculationItemID.HasValue && !calculationItemMapping.ContainsKey(calcItemID))
                        {
                            Framework.Model.Entities.CalculationItem calcItem = CreateHelper.CreateCalculationItem(db,
                                                                                                                      calculationGroupMapping[calculationItem.CalculationGroupID],
                                                                                                                      calculationItemMapping[calculationItem.LinkedCalculationItemID.Value],
                                                                                                                      calculationItem.DisplayText,
                                                                                                                      calculationItem.Sequence,
                                                                                                                      calculationItem.ForTemplate,
                                                                                                                      null,
                                                                                                                      lockInfo, true);
                            calculationItemMapping[calcItemID] = calcItem.CalculationItemID;
                        }
                    }
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// AddCompaniesAndCalculations
        /// </summary>
        /// <param name="db"></param>
        /// <param name="sourceCompany"></param>
        /// <param name="newCompanyDataList"></param>
        /// <param name="GenCTL_RTLCalcs"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.AddCompaniesAndCalculations.cs (this one calls _AddCompaniesAndCalculations, declared nowhere)
        public static async Task AddCompaniesAndCalculations(IRenveFenDbContext db, Company sourceCompany, List<CompanyInfo> newCompanyDataList, bool GenCTL_RTLCalcs, LockInfo lockInfo)
        {
            {
                try
                {                    
                    // GenCTL_RTLCalcs is passed through unchanged to the helper.
                    await _AddCompaniesAndCalculations(db, sourceCompany, newCompanyDataList, GenCTL_RTLCalcs, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// UpdateCompany
        /// </summary>
        /// <param name="db"></param>
        /// <param name="company"></param>
        /// <param name="groups"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.UpdateCompanyAndAddCurrency.cs (this one calls _UpdateCompany, declared nowhere)
        public static async Task UpdateCompany(IRenveFenDbContext db, Company company, String groups, LockInfo lockInfo)
        {
            {
                try
                {
                    await _UpdateCompany(db, company, groups, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// DeleteCompany
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <param name="roles"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.DeleteCompany.cs (this one calls _DeleteCompany, declared nowhere)
        public static async Task DeleteCompany(IRenveFenDbContext db, int companyID, String[] roles, LockInfo lockInfo)
        {
            {
                try
                {
                    await _DeleteCompany(db, companyID, roles, lockInfo);
                    // Deletion is staged by _DeleteCompany and only committed here. Any exception
                    // before this point leaves the stored company untouched by this call.
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        #endregion

        #region CompanyCurrency

        /// <summary>
        /// This is a thin internal pass-through, so callers outside this class share the same
        /// check.
        /// </summary>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.HyperInflationAndRecalculation.cs
        internal static async Task<bool> IsFunctionalCurrencyHyperInflationary(IRenveFenDbContext db, int companyID, DateTime periodStartDate)
        {
            return await _IsFunctionalCurrencyHyperInflationary(db, companyID, periodStartDate);
        }
#endif

        /// <summary>
        /// _recalculateForward
        /// </summary>
        /// <param name="db"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.UpdateTaxPeriodAndCurrency.cs (this one calls TaxPeriodLogic._recalcTaxPeriod, declared nowhere)
        internal static async Task _recalculateForward(IRenveFenDbContext db, int companyID, DateTime startDate, LockInfo lockInfo)
        {
            {
                // This holds the end date of the next period to recalculate. It is null once no
                // later period exists.
                DateTime? endDate;

                try
                {
                    // Each pass queries for the earliest period ending strictly after startDate,
                    // recalculates it, then moves startDate to that end date. With periods ending
                    // 31 Mar, 30 Jun and 30 Sep and a startDate of 31 Mar, the loop recalculates
                    // 30 Jun, then 30 Sep, then stops when the query returns null. The period
                    // ending exactly on startDate is never recalculated here. Because the query
                    // runs again on every pass, a period ending after the current startDate that
                    // appears during recalculation is also picked up.
                    while ((endDate = db.TaxPeriod.Where(x => x.CompanyID == companyID && x.EndDate > startDate).Min(x => (DateTime?)x.EndDate)) != null)
                    {
                        // startDate must move forward before the recalculation call, otherwise the
                        // next query would return the same period and the loop would never end.
                        startDate = endDate.Value;

                        // Periods are recalculated in ascending end-date order, so each one can
                        // build on the results of the period before it.
                        await TaxPeriodLogic._recalcTaxPeriod(db, companyID, endDate.Value, lockInfo);
                    }
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// ChangeCompanyCurrency
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"></param>
        /// <param name="changeLocal"></param>
        /// <param name="currencyID"></param>
        /// <param name="effectiveDate"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.ChangeCompanyCurrency.cs (this one calls _ChangeCompanyCurrency, declared nowhere)
        public static async Task ChangeCompanyCurrency(IRenveFenDbContext db, int companyId, bool changeLocal, int currencyID, DateTime effectiveDate, decimal spotRate, LockInfo lockInfo)
        {
            {
                try
                {
                    await _ChangeCompanyCurrency(db,
                                                 companyId,
                                                 changeLocal,
                                                 currencyID,
                                                 effectiveDate,
                                                 spotRate,
                                                 lockInfo);                    
                    // Here, unlike UpdateTaxPeriod, the currency change is not saved before
                    // recalculating. The recalculation runs on the tracked, unsaved state, and one
                    // SaveAsync then commits the change and the recalculated periods together.
                    await _recalculateForward(db, companyId, effectiveDate, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// ChangeInitialCompanyCurrency
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <param name="changeLocal"></param>
        /// <param name="currencyID"></param>
        /// <param name="lockInfo"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.ChangeCompanyCurrency.cs (this one calls _ChangeInitialCompanyCurrency, declared nowhere)
        public static async Task ChangeInitialCompanyCurrency(IRenveFenDbContext db, int companyID, bool changeLocal, int currencyID, LockInfo lockInfo)
        {
            {
                try
                {
                    await _ChangeCompanyCurrency(db,
                                                 companyID,
                                                 changeLocal,
                                                 currencyID,
                                                 lockInfo);

                    // Recalculation starts from the company's StartDate, so every period ending
                    // after it is recomputed, not only those after the change.
                    await _recalculateForward(db, companyID, db.Company.FirstOrDefault(x => x.CompanyID == companyID).StartDate, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// ToggleCompanyCurrencyHI
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <param name="changeLocal"></param>
        /// <param name="lockInfo"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.ToggleCompanyCurrencyHI.cs (this one calls _ToggleCompanyCurrencyHI, declared nowhere)
        public static async Task ToggleCompanyCurrencyHI(IRenveFenDbContext db, int companyID, bool changeLocal, DateTime effectiveDate, LockInfo lockInfo)
        {
            {
                try
                {
                    await _ToggleCompanyCurrencyHI(db, companyID, changeLocal, effectiveDate, lockInfo);
                    // The toggle takes an effectiveDate, but the recalculation still starts from
                    // the company's StartDate, so all periods ending after it are recomputed.
                    await _recalculateForward(db, companyID, db.Company.FirstOrDefault(x => x.CompanyID == companyID).StartDate, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// UpdateCompanyCurrency
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyCurrencyID"></param>
        /// <param name="currencyID"></param>
        /// <param name="effectiveDate"></param>
        /// <param name="lockInfo"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.UpdateTaxPeriodAndCurrency.cs (this one calls _UpdateCompanyCurrency, declared nowhere)
        public static async Task UpdateCompanyCurrency(IRenveFenDbContext db, int companyCurrencyID, int currencyID, DateTime? effectiveDate, LockInfo lockInfo)
        {
            {
                try
                {
                    await _UpdateCompanyCurrency(db,
                                                 companyCurrencyID,
                                                 currencyID,
                                                 effectiveDate,
                                                 lockInfo);
                    // The currency update is saved without recalculating any tax periods.
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// DeleteCompanyCurrency
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyCurrencyID"></param>
        /// <param name="lockInfo"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.DeleteCurrencyAndApprovedList.cs (this one calls _DeleteCompanyCurrency, declared nowhere)
        public static async Task DeleteCompanyCurrency(IRenveFenDbContext db, int companyCurrencyID, LockInfo lockInfo)
        {
            {
                try
                {
                    await _DeleteCompanyCurrency(db, companyCurrencyID, lockInfo);
                    // The deletion is saved without recalculating any tax periods.
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// ReCalculateCompany
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <param name="lockInfo"></param>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.HyperInflationAndRecalculation.cs
        public static async Task ReCalculateCompany(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            {
                try
                {
                    // A full recalculation runs from the company's StartDate, then everything is
                    // saved in one call.
                    await _recalculateForward(db, companyID, db.Company.FirstOrDefault(x => x.CompanyID == companyID).StartDate, lockInfo);
                    await db.SaveAsync();
                }
                catch (DbEntityValidationException dbEntityValidationException)
                {
                    CompanyLogicTracer.Error(DbContextHelper.getDbEntityValidationMessage(dbEntityValidationException));
                    throw;
                }
                catch (Exception exception)
                {
                    CompanyLogicTracer.Exception(exception);
                    throw;
                }
            }
        }
#endif

        /// <summary>
        /// CreateCompanyCurrencyXML
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CreateCompanyCurrencyXML.cs (this one calls _createCompanyCurrencyXML, declared nowhere)
        internal static async Task<GridResult> CreateCompanyCurrencyXML(IRenveFenDbContext db, int companyID)
        {
            {
                // This is an internal pass-through that returns the grid produced by
                // _createCompanyCurrencyXML.
                return await _createCompanyCurrencyXML(db, companyID);
            }
        }
#endif
    }
    #endregion
}
