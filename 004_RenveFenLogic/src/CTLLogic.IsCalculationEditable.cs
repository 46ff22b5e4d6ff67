/*
 * Decides whether the tax period's CTC calculation may be edited by a user with the given roles.
 * It loads the calculation header with its company, the tax period and its tax year, then checks
 * each role against the header's calculation state and the company's per-role edit flags.
 */
using DevExpress.Spreadsheet;
using MoreLinq;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Logic.Exceptions;
using static RenveFen.Framework.Model.EnumerableFilter;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        #region Editable Methods
        /// <summary>
        /// Determines if the cell within the CTL and associated Calc Header is editable based on the user's role and Calculation State.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="taxPeriodID">TaxPeriod ID</param>
        /// <param name="roles">Role for the logged in user.</param>
        /// <returns>Returns true if the record can be edited.</returns>
        public static async Task<bool> IsCalculationEditable(IRenveFenDbContext db, int taxPeriodID, string[] roles)
        {
            bool editable = false;
            var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
            // Single throws if the tax period has no CTC header or has more than one.
            var calcHeader = db.CalcHeader.Include(x => x.Company).Single(ch => ch.TaxPeriodId == taxPeriodID && ch.CalculationTypeId == (int)CalculationTypes.CTC);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

            // Roles are matched as exact, case-sensitive strings.
            if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
            {
                if (calcHeader.CalculationStateId == calcStates.FilterByName("New").CalculationStateID ||
                    calcHeader.CalculationStateId == calcStates.FilterByName("Needs Adjustments").CalculationStateID)
                {
                    editable = true;
                }
            }
            // The role checks are independent and each can only set the result to true, so a user
            // holding several roles gets edit rights if any one role grants them. For example, a
            // Reviewer whose header is in Review Requested still gets false when the company's
            // ReviewerCalculationEditable flag is off.
            if (roles.Contains("Reviewer") && calcHeader.Company.ReviewerCalculationEditable && calcHeader.CalculationStateId == calcStates.FilterByName("Review Requested").CalculationStateID)
            {
                editable = true;
            }
            if (roles.Contains("Approver") && calcHeader.Company.ApproverCalculationEditable && calcHeader.CalculationStateId == calcStates.FilterByName("Approval Requested").CalculationStateID)
            {
                editable = true;
            }
            if (editable)
            {
                if (taxPeriod.EndDate.Equals(taxYear.EndDate) && calcHeader.CalculationStateId == calcStates.FilterByName("Approved").CalculationStateID)
                {
                    editable = false;
                }
            }

            // A user whose roles match none of the checks gets false.
            return editable;
        }
        #endregion Editable Methods
    }
}
