/*
 * Builds the tax-calculation wizard data for one user. It loads the companies and groups that user
 * can access, all company-group links, and every tax period of the tax year. It then looks for a
 * calculation header on the year's last tax period. If there is none, GetValidTaxPeriod decides
 * the outcome; if there is one, the DTO gets that calculation's state and lock flags. Two smaller
 * helpers read the decimal-places system default and the editable state of the calculation for a
 * given tax period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {

        [TraceMethod]
        public static async Task<TaxCalcWizardDto> GetCompanyTaxPeriodAndLastCalculationState(IRenveFenDbContext db, int taxYearId, int userId, int companyId)
        {
            // Lists start empty so the loops below can add to them, and IsFirstCalcForCompany
            // starts false so the existing-calculation branch runs unless GetValidTaxPeriod
            // reports a first calculation.
            TaxCalcWizardDto resultDto = new TaxCalcWizardDto
            {
                Companies = new List<TaxCalcWizardDto.CompanyDto>(),
                GroupsDto = new List<Group>(),
                ListOfPeriod = new List<TaxPeriod>(),
                CompanyGroups = new List<CompanyGroups>(),
                IsFirstCalcForCompany = false
            };

            var companies = await db.SelectCompaniesAccessibleByUser(userId);
            var groups = await db.SelectAllCompanyGroups();
            var groupsAccessibleByUser = await db.SelectGroupsAccessibleByUser(userId);
            // The calculation lookup below reads TaxPeriodID from this result directly, so the tax
            // year needs at least one period.
            var getNextValidTaxPeriod = db.SelectTaxPeriodLastForTaxYear(taxYearId); ;
            var getPeriodsForTaxYear = db.TaxPeriod.Where(x => x.TaxYearID == taxYearId).ToList();
            var user = await db.SelectUser(userId);
            string[] userRoles = db.GetUserRoles(user.UserName);
            // Only the first calculation header found on that last period is used; null means no
            // calculation exists for it yet.
            var calc = db.CalcHeader.FirstOrDefault(x => x.TaxPeriodId == getNextValidTaxPeriod.TaxPeriodID);

            foreach (var company in companies)
            {
                var companyDto = new TaxCalcWizardDto.CompanyDto
                {
                    CompanyId = company.CompanyID,
                    CompanyName = company.CompanyName
                };
                resultDto.Companies.Add(companyDto);
            }

            // Each entity is mapped into a fresh DTO object through InitHelper.CopyFrom before it
            // is added; the two loops below follow the same pattern.
            foreach (var group in groupsAccessibleByUser.Select(group => InitHelper.CopyFrom(new Group(), group)))
            {
                resultDto.GroupsDto.Add(group);
            }

            foreach (var tp in getPeriodsForTaxYear.Select(tp => InitHelper.CopyFrom(new TaxPeriod(), tp)))
            {
                resultDto.ListOfPeriod.Add(tp);
            }

            foreach (var cg in groups.Select(cg => InitHelper.CopyFrom(new CompanyGroups(), cg)))
            {
                resultDto.CompanyGroups.Add(cg);
            }

            // With no calculation, a first calculation keeps building this DTO without a current
            // calculation, while any other outcome returns GetValidTaxPeriod's DTO and discards
            // everything collected above.
            if (calc == null)
            {
                var validTaxPeriod = await GlobalLogic.GetValidTaxPeriod(db, companyId, taxYearId, userRoles);
                if (validTaxPeriod.IsFirstCalcForCompany)
                {
                    resultDto.IsFirstCalcForCompany = true;
                }
                else
                {
                    return validTaxPeriod;
                }
            }


            // Reached only when calc was found, because the null case either returned or set the
            // first-calculation flag.
            if (!resultDto.IsFirstCalcForCompany)
            {

                var editableState = await CTCLogic.GetCalculationEditableState(db, calc.Id, userRoles);
                // The state row is read without a null check, so calc.CalculationStateId must
                // match an existing CalculationState.
                var state = db.CalculationState.FirstOrDefault(x => x.CalculationStateID == calc.CalculationStateId);

                var currentCalculation = new TaxCalcWizardDto.CurrentCalculationDto { CalculationId = calc.Id, StateId = state.CalculationStateID, StateName = state.StateName, TaxPeriodId = getNextValidTaxPeriod.TaxPeriodID, LockedBySecurity = editableState.LockedBySecurity, LockedByState = editableState.LockedByState, LockedAsDesignatedEntity = editableState.LockedAsDesignatedEntity };
                var period = new TaxCalcWizardDto.TaxPeriodDto
                {
                    PeriodId = getNextValidTaxPeriod.TaxPeriodID,
                    Description = getNextValidTaxPeriod.Description,
                    StartDate = getNextValidTaxPeriod.StartDate,
                    EndDate = getNextValidTaxPeriod.EndDate,
                    GoldminingTaxRate = getNextValidTaxPeriod.GoldMiningTaxRate,
                    TaxRate = getNextValidTaxPeriod.TaxRate,
                    Calculations = new List<TaxCalcWizardDto.CurrentCalculationDto> { currentCalculation }
                };

                // CalculationState and Period.Calculations share the same single
                // CurrentCalculationDto.
                resultDto.CalculationState = period.Calculations.First();
                resultDto.Period = period;
            }

            return resultDto;

        }

        public static async Task<int> GetDecimalPlaces(IRenveFenDbContext db)
        {
            var refCode = await db.SelectReferenceCodeByTypeAndCode("System Defaults", "Decimal Places");

            // The default is stored as text, so a value such as "2" gives 2 and a non-numeric
            // value makes int.Parse throw.
            return int.Parse(refCode.Value);
        }

        /// <summary>
        /// Resolves the user's roles from their user name and takes the calculation header for the
        /// period, then lets CTCLogic combine them into the lock flags.
        /// </summary>
        public static async Task<CalculationEditableState> GetEditableState(IRenveFenDbContext db, int currentUserId, int taxPeriodId)
        {
            var user = await db.SelectUser(currentUserId);
            string[] userRoles = db.GetUserRoles(user.UserName);
            var calc = await db.SelectCalcHeaderByTaxPeriod(taxPeriodId);
            var editableState = await CTCLogic.GetCalculationEditableState(db, calc.Id, userRoles);
            return editableState;
        }
    }
}
