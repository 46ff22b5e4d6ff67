#region << Using >>

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity.Core.Objects;
using System.Data.SqlTypes;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using File = System.IO.File;
using RenveFen.Core;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using System.Net.Http;
using System.Transactions;
using Serilog.Core;
using MoreLinq;
using Serilog;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using System.Linq.Expressions;
using Company = RenveFen.Framework.Model.Entities.Company;
using NJsonSchema;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;


#endregion

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region CheckCTLHeader

        /// <summary>
        /// Fills the CTL of the tax period's company with one set of items per calculation group
        /// for the requested tax year and each earlier year not yet covered. Existing rows are left
        /// alone apart from zeroing CTL_A values.
        /// </summary>
        public static async Task CheckCTLTaxYearList(IRenveFenDbContext db, int taxPeriodID, int taxYearID, List<CalculationGroup> itlCalcGroups, LockInfo lockInfo)
        {
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);

            var ctlItems = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID);

            // A CTL Item must be present (if it doesn't exist) for each Calculation Item for each Tax Year being processed
            // that exists in the active-history range.
            var ctlCalcItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID);

            // Tax years run newest first, so the loop below drops every year later than taxYearID
            // and leaves the requested year and all earlier ones.
            var orderedTaxYears = DatabaseSelector.SelectTaxYearsByCompany(db, ctlHeader.CompanyID).OrderByDescending(ty => ty.EndDate);
            var taxYearsInHeader = orderedTaxYears.ToList();
            // Iterates the ordered query, not the list, so removing from taxYearsInHeader does not
            // disturb this enumeration. If taxYearID belongs to none of the company's years, no
            // break occurs and every year is removed.
            foreach (var taxYear in orderedTaxYears)
            {
                if (taxYear.TaxYearID == taxYearID)
                    break;

                taxYearsInHeader.RemoveAll(ty => ty.TaxYearID == taxYear.TaxYearID);
            }
           
            // Years that already have CTL items in the active-history range are excluded, so
            // rerunning this method does not add a second set for them.
            foreach (var existingTaxYearID in ctlItems.FilterHistoryRange())
            {
                taxYearsInHeader.RemoveAll(ty => ty.TaxYearID == existingTaxYearID);                
            }
            
            // iterate over tax years found in CTLHeader (company)
            foreach (var validYear in taxYearsInHeader)
            {
                // if CalculationItemsCTL exist for the tax year, continue to the next tax year
                if (ctlCalcItems.SingleOrDefault(itci => itci.TaxYearID == validYear.TaxYearID) != null)
                    continue;

                // Recomputed for each year, and ctlItems grows inside the loop. Years filled
                // earlier in this run may therefore show up in the list if they fall in the
                // history range.
                var existingTaxYearIDs = ctlItems.FilterHistoryRange();
                // The year being filled goes first, so the CTL_C column below gets a row for it as
                // well as for the years already held.
                existingTaxYearIDs.Insert(0, validYear.TaxYearID);

                foreach (var calcGroup in itlCalcGroups)
                {
                    // default values
                    decimal value_NullBeforeInitProxy = 0;
                    decimal fcValue_NullBeforeInitProxy = 0;

                    if (calcGroup.GroupCode == "CTL_A")
                    {
                        var taxYearGroupA = ctlItems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, validYear.TaxYearID);
                        // CreatedByUserID of 0 is the sign that no stored CTL_A row was found. In
                        // that case the new item starts at zero.
                        if (taxYearGroupA.CreatedByUserID != 0)
                        {
                            // The stored CTL_A amounts are read before the proxy is zeroed. They
                            // move to the new item created below, so the total carries over rather
                            // than counting twice.
                            value_NullBeforeInitProxy = taxYearGroupA.Value;
                            fcValue_NullBeforeInitProxy = taxYearGroupA.FCValue;

                            // The edit goes through a proxy with copy-back, so the zeroed values
                            // reach the tracked CTLItem and are saved with it.
                            InitHelper.ProxyWithCopyBack(taxYearGroupA, p => DatabaseSelector.TrackCTLItem(db, p.CTLItemID),
                                ctlitem => {
                                    ctlitem.Value = decimal.Zero;
                                    ctlitem.FCValue = decimal.Zero;
                                }
                            );
                        }

                    }

                    // create ctlItem and add to list
                    var ctlItem = CreateHelper.CreateCTLItem(db, ctlHeader.CTLHeaderID
                        , calcGroup.CalculationGroupID, null, validYear.TaxYearID, value_NullBeforeInitProxy, fcValue_NullBeforeInitProxy, lockInfo, true);
                    ctlItems.Add(ctlItem);

                    // Uses ctlCalcItems as it stands now. After a CTL_C group has been processed,
                    // this includes the calculation item that group added.
                    var itciItci = ctlCalcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(itci => itci.Sequence);
                    // if the calc group has calculation items
                    if (itciItci.Any())
                    {
                        // for each calc item, create ctlItem and add to list
                        foreach (var itci in itciItci)
                        {
                            var ctlItemItci = CreateHelper.CreateCTLItem(db, ctlHeader.CTLHeaderID
                                , calcGroup.CalculationGroupID, itci.CalculationItemID, validYear.TaxYearID, decimal.Zero, decimal.Zero, lockInfo, false);
                            ctlItems.Add(ctlItemItci);
                        }

                        // save changes in db
                        await db.SaveChangesAsync();
                    }


                    if (calcGroup.GroupCode == "CTL_C")
                    {
                        // create a new CalculationItem on the CTL which references the preceding validYear and the itlCalcGroup
                        var itciTaxYears = CreateHelper.CreateCalculationItem(db, calcGroup.CalculationGroupID
                            , null, validYear.Description, -1, true, validYear.TaxYearID, lockInfo, true);

                        ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calcGroup.CalculationGroupID);

                        // re-assign the list of calcItems after the new itemTaxYears ones were added
                        ctlCalcItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID);

                        // we don't need any data since we are filling the CTL year list, so we init each item with zero
                        // old year ctlitems are just transferred
                        foreach (int existingTaxYearID in existingTaxYearIDs)
                        {
                            var ctlItemOldYearC = CreateHelper.CreateCTLItem(db, ctlHeader.CTLHeaderID
                                , calcGroup.CalculationGroupID, itciTaxYears.CalculationItemID, existingTaxYearID, decimal.Zero, decimal.Zero, lockInfo, false);
                            ctlItems.Add(ctlItemOldYearC);
                        }

                        await db.SaveChangesAsync();
                    }
                }

            }

        }

        #endregion

        #region CheckDivisionMismatch
#if OTHER_VERSION // CheckDivisionMismatch(TaxPeriod): the copy built is CalculationLogic.CheckDivisionMismatch.cs (this one is written for another model: Company.Division, RenveFenConstants)
        /// <summary>
        /// Tax period overload. The mismatch is judged as of the period's end date, and the
        /// predicate marks individual-corporation companies.
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, TaxPeriod taxPeriod, int userId)
        {
            // Division is lowercased before the comparison, so the constant has to be lowercase to
            // ever match. A null Division throws.
            return await CheckDivisionMismatch(db, groupId, taxPeriod.EndDate, userId, company => 
                   company.Division.ToLower().Equals(RenveFenConstants.DIVISION_INDIVIDUAL_CORPORATION));
        }
#endif

        /// <summary>
        /// Tax return year overload. The predicate is the company's division test as of the
        /// year (Company.IsCompanyDivision).
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, TRYear trYear, int userId)
        {
            return await CheckDivisionMismatch(db, groupId, trYear.EndDate, userId, company =>
                   company.IsCompanyDivision(trYear));
        }

        /// <summary>
        /// Provincial year overload, with the division test as of the provisional year.
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, ProvTaxYear provTaxYear, int userId)
        {
            return await CheckDivisionMismatch(db, groupId, provTaxYear.EndDate, userId, company =>
                   company.IsCompanyDivision(provTaxYear));
        }

        #endregion

      
    }
}
