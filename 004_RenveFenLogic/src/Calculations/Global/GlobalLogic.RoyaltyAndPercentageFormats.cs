/*
 * Builds number-format strings for percentages and royalties, and builds the list of tax periods a
 * user may roll back to. Each format method reads a decimal-place count from the database and
 * passes it to CreateGeneralNumberFormat. The royalty percentage format then rewrites that result
 * with string replacements. The rollback list checks the user's roles and finds the newest
 * approved period. It returns that period and every later one, plus an opening-balance entry when
 * the range reaches the earliest period.
 */
using RenveFen.Framework.Model;
using RenveFen.Utilities;
namespace RenveFen.Logic.Calculations.Global
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using MoreLinq.Extensions;
    using TaxPeriod = Framework.Model.Entities.TaxPeriod;
    using CalculationState = Framework.Model.Entities.CalculationState;
    using CalcHeader = Framework.Model.Entities.CalcHeader;
    using RenveFen.Utilities.Exceptions;

    public static partial class GlobalLogic
    {
        /// <summary>
        /// Extension form that gives the same result as CreatePercentageFormatForRoyalties, so it
        /// can be called directly on the context.
        /// </summary>
        public static async Task<string> CreateNumberFormatForRoyalties(this IRenveFenDbContext db)
        {
            var decimalPlaces = await GetPercentageDecimalPlacesForRoyalities(db);

            return CreateGeneralNumberFormat(decimalPlaces);
        }

        public static async Task<string> CreatePercentageFormat(IRenveFenDbContext db)
        {
            var decimalPlaces = await GetPercentageDecimalPlaces(db);

            return CreateGeneralNumberFormat(decimalPlaces);
        }

        public static async Task<string> CreatePercentageFormatForRoyalties(IRenveFenDbContext db)
        {
            var decimalPlaces = await GetPercentageDecimalPlacesForRoyalities(db);

            return CreateGeneralNumberFormat(decimalPlaces);
        }

        public static async Task<string> CreateRoyaltyPercentageFormat(IRenveFenDbContext db)
        {
            var decimalPlaces = await GetPercentageDecimalPlacesForRoyalities(db);

            // Every section separator gains a percent sign before it, every opening parenthesis
            // becomes a minus sign, and every closing parenthesis becomes a percent sign.
            var result = CreateGeneralNumberFormat(decimalPlaces).Replace(";", "%;").Replace("(", "-").Replace(")", "%");

            return result;
        }

        public static async Task<XmlList> CreateRollbackListXml(IRenveFenDbContext db, int currentUserId, int companyId)
        {
            var roles = await AccessLogic.GetRolesForUser(db, currentUserId);
            // Holding either role is enough; any other user is rejected before any period data is
            // read.
            if (!roles.Contains("Approver") && !roles.Contains("Reviewer"))
            {
                throw new ValidationException(
                    "Only a reviewer may perform a rollback.");
            }

            List<TaxPeriod> periods = db.SelectTaxPeriodsByCompany(companyId);

            // Newest first, so the last element is the earliest period, which is null when the
            // company has none.
            List<TaxPeriod> reportingPeriods = periods.OrderByDescending(tp => tp.EndDate).ToList();
            TaxPeriod firstPeriod = reportingPeriods.LastOrDefault();
            List<CalculationState> states = db.SelectAllCalculationStates();
            TaxPeriod lastUnlocked = null;
            foreach (TaxPeriod tp in reportingPeriods)
            {
                CalcHeader ch = await db.SelectCalcHeaderByTaxPeriod(tp.TaxPeriodID);
                // Because the walk goes newest first and breaks on the first match, the newest
                // approved period becomes the stop period, and older periods are never checked.
                if (states.FilterItem(ch.CalculationStateId).StateName == "Approved")
                {
                    lastUnlocked = tp;
                    break;
                }
            }

            if (lastUnlocked == null)
            {
                // With nothing approved, the stop falls on the oldest period, so every period is
                // open; the empty TaxPeriod only covers a company with no periods.
                lastUnlocked = reportingPeriods.LastOrDefault() ?? new TaxPeriod();
            }

            // Periods are sorted newest first, so the last open period is the oldest one ending on
            // or after the stop period; when the stop period is itself in the list, that is the
            // stop period.
            var openPeriods = reportingPeriods.Where(tp => tp.EndDate >= lastUnlocked.EndDate).ToList();
            TaxPeriod firstOpenPeriod = openPeriods.LastOrDefault();

            var result = new XmlList("tpl");

            // Because we can't roll back to the open balance in the first period,
            // we need to dynamically create one
            if (reportingPeriods.Count > 0)
            {
                foreach (TaxPeriod openPeriod in openPeriods)
                {
                    var p = new Data.TaxPeriod().CopyFrom(openPeriod);
                    result.Add(p);
                }

                // With periods P3, P2 and P1 and none approved, the open list ends at P1, so P3,
                // P2 and P1 are listed and an opening row is added.
                if (firstOpenPeriod == null || firstOpenPeriod.TaxPeriodID == firstPeriod.TaxPeriodID)
                {
                    var p = new Data.TaxPeriod().CopyFrom(firstPeriod);
                    // An ID of -1 keeps this row distinct from any stored period ID.
                    p.ID = -1;
                    p.Description = "Opening Balances";
                    result.Add(p);
                }
            }

            return result;
        }
    }
}
