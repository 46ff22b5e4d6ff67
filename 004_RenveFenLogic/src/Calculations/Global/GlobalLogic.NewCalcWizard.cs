using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Helpers;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using Group = RenveFen.Data.Group;
using TaxPeriod = RenveFen.Data.TaxPeriod;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
#if NOT_YET_COMPILING // DbContextHelper, FetchHelper.SelectGroupIdValuesListAccessibleBy/SelectAccessibleCalculationList, Grid.Init/CreateRow and GridCellConstants exist nowhere
        /// <summary>
        /// Lists the calculations the user can reach through their groups, for the calculation
        /// template chosen by the period and calculation header. Each calculation becomes one grid
        /// row.
        /// </summary>
        public static async Task<Grid> GetListOfCalculationTemplates(int taxPeriodId, long calcHeaderId, int currentUserId)
        {
            var grid = new Grid();

            // Ids that user has access to
            using (var db = DbContextHelper.CreateDbContext())
            {
                // Group access decides which calculations appear, so the result differs from user
                // to user.
                var groupIdValuesList = await FetchHelper.SelectGroupIdValuesListAccessibleBy(db, currentUserId);

                // Takes only the first matching template id. It gets the default value when the
                // header has no template for this period.
                var calcTemplateIds = await db.CalculationTemplateHeader_Calc.SingleCalcHeaderForPeriod(taxPeriodId, calcHeaderId, db).Select(pair => pair.Tbl1.Id).FirstOrDefaultAsync();

                var query = await FetchHelper.SelectAccessibleCalculationList(db, calcTemplateIds, groupIdValuesList, false);

                grid.Init();
                foreach (var calculationHeader in query)
                {
                    // The row key is the calculation header id as text. Callers identify the
                    // selected row by this key.
                    var row = grid.CreateRow(calculationHeader.Id.ToString());

                    row.Cells[GridCellConstants.CALCULATION_NAME] = calculationHeader.CalculationName;
                    row.Cells[GridCellConstants.COMPANY_OR_GROUP] = calculationHeader.CompanyName;
                    row.Cells[GridCellConstants.DESCRIPTION] = calculationHeader.Description;

                    grid.Rows.Add(row);
                }
            }

            return grid;
        }
#endif

        /// <summary>
        /// Builds the wizard data for one user: the accessible groups, company-group links and
        /// companies. For each company it picks at most one tax year, the latest non-display-only
        /// one whose last period has a calculation, with that period's current calculation and lock
        /// state.
        /// </summary>
        public static async Task<TaxCalcWizardDto> CreateNewCalcWizzard(IRenveFenDbContext db, int currentUserId)
        {
            var tccWizardDto = new TaxCalcWizardDto();
            tccWizardDto.GroupsDto = new List<Group>();
            tccWizardDto.Companies = new List<TaxCalcWizardDto.CompanyDto>();
            tccWizardDto.CompanyGroups = new List<CompanyGroups>();
            tccWizardDto.ListOfPeriod = new List<TaxPeriod>();

            var groups = await FetchHelper.SelectGroupsAccessibleByUser(db, currentUserId);
            var companiesForCurrentUser = await FetchHelper.SelectCompaniesAccessibleByUser(db, currentUserId);
            // Tax years and calculation headers are loaded once and then filtered in memory for
            // each company, which avoids a query per company for them.
            var taxYears = DatabaseSelector.SelectAllTaxYears(db).ToList();
            var calcHeaders = (await DatabaseSelector.SelectAllCTCCalcHeaders(db)).ToList();
            var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
            var companyGroups = (await DatabaseSelector.SelectAllCompanyGroups(db));
            var user = await DatabaseSelector.SelectUser(db, currentUserId);
            var roles = DatabaseSelector.GetUserRoles(db, user.UserName);

            WaitOperationUpdateChannel channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The progress total is the company count, matching the one update sent per company in
            // the loop below.
            MeasuredWaitOperationTask measuredWaitOperationTask = WaitOperationUpdateChannel.CreateMeasuredTask($"Initializing data collection...", companiesForCurrentUser.Count);
            int itemCompleted = 0;

            // Groups are copied into new instances instead of handing the loaded entities to the
            // DTO.
            foreach (var group in groups.Select(group => new Group().CopyFrom(group)))
                tccWizardDto.GroupsDto.Add(group);

            foreach (var cg in companyGroups.Select(cg => new CompanyGroups().CopyFrom(cg)))
                tccWizardDto.CompanyGroups.Add(cg);

            foreach (var company in companiesForCurrentUser)
            {
                // The update is sent before the counter is incremented, so the count reported is
                // the number of companies finished before this one.
                await channel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask($"Processing: {company.CompanyName}", itemCompleted));
                itemCompleted++;
                var companyDto = new TaxCalcWizardDto.CompanyDto
                                 {
                                         CompanyId = company.CompanyID,
                                         CompanyName = company.CompanyName,
                                         AcquisitionDate = company.AcquisitionDate ?? Data.Company.MIN_DATE,
                                         DisposalDate = company.DisposalDate ?? DateTime.MaxValue,

                                         CalculationTemplates = new List<TaxCalcWizardDto.CalculationTemplateDto>(),
                                         CompanyGroups = new List<TaxCalcWizardDto.Group>(),

                                         TaxYears = new List<TaxCalcWizardDto.TaxYearDto>()
                                 };

                foreach (var group in await FetchHelper.SelectGroupsByCompany(db, company.CompanyID))
                {
                    companyDto.CompanyGroups.Add(new TaxCalcWizardDto.Group
                                                 {
                                                     ID = group.GroupID,
                                                     Name = group.GroupName
                                                 });
                }

                // A company can have several TaxYears (with the same name)
                var taxYearsForCompany = taxYears
                        .FilterByCompany(company.CompanyID)
                        .Where(ty => !ty.DisplayOnly)
                        .OrderByDescending(ty => ty.EndDate);

                foreach (var taxYear in taxYearsForCompany)
                {
                    var taxYearDto = new TaxCalcWizardDto.TaxYearDto
                                     {
                                             YearId = taxYear.TaxYearID,
                                             StartDate = taxYear.StartDate,
                                             Description = taxYear.Description,
                                             TaxRate = taxYear.TaxRate,
                                             EndDate = taxYear.EndDate,
                                             TaxPeriods = new List<TaxCalcWizardDto.TaxPeriodDto>()
                                     };

                    var taxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, taxYear.TaxYearID);
                    if (taxPeriod.TaxPeriodID == 0)
                    {
                        companyDto.TaxYears.Add(taxYearDto);
                        break;
                    }

                    var calcHeader = calcHeaders.FilterByTaxPeriod(taxPeriod.TaxPeriodID);
                    // When the last period of this year has no calculation header, this year is
                    // skipped and the next older year is tried. The company can end up with no tax
                    // years at all.
                    if (calcHeader is null)
                        continue;

                    // Holds every period of the chosen year, not only the last one. ToList runs
                    // the query before CopyFrom, because Entity Framework cannot translate
                    // CopyFrom into SQL.
                    tccWizardDto.ListOfPeriod.AddRange(db.TaxPeriod
                                   .Where(x => x.TaxYearID == taxYear.TaxYearID)
                                   .ToList()
                                   .Select(tp => new TaxPeriod().CopyFrom(tp)));

                    // The lock flags depend on the user's roles as well as the calculation, so the
                    // result is specific to this user.
                    var calcPerm = await CTCLogic.GetCalculationEditableState(db, calcHeader.Id, roles);
                    var calcState = calcStates.FilterItem(calcHeader.CalculationStateId);

                    var currentCalculationDto = new TaxCalcWizardDto.CurrentCalculationDto
                                                {
                                                        CalculationId = calcHeader.Id,
                                                        StateId = calcState.CalculationStateID,
                                                        StateName = calcState.StateName,
                                                        TaxPeriodId = taxPeriod.TaxPeriodID,
                                                        LockedBySecurity = calcPerm.LockedBySecurity,
                                                        LockedByState = calcPerm.LockedByState,
                                                        LockedAsDesignatedEntity = calcPerm.LockedAsDesignatedEntity
                                                };

                    var taxPeriodDto = new TaxCalcWizardDto.TaxPeriodDto
                                       {
                                               PeriodId = taxPeriod.TaxPeriodID,
                                               Description = taxPeriod.Description,
                                               StartDate = taxPeriod.StartDate,
                                               EndDate = taxPeriod.EndDate,
                                               GoldminingTaxRate = taxPeriod.GoldMiningTaxRate,
                                               TaxRate = taxPeriod.TaxRate,
                                               Calculations = new List<TaxCalcWizardDto.CurrentCalculationDto>() { currentCalculationDto }
                                       };

                    taxYearDto.TaxPeriods.Add(taxPeriodDto);
                    companyDto.TaxYears.Add(taxYearDto);
                    // Only the first matching tax year is kept. Years are sorted newest end date
                    // first, so this is the latest year that has a calculation.
                    break;
                }

                tccWizardDto.Companies.Add(companyDto);
            }

            return tccWizardDto;
        }

        /// <summary>
        /// Builds the number format for figures from the decimal places stored in the database.
        /// </summary>
        public static async Task<string> CreateNumberFormat(IRenveFenDbContext db)
        {
            var decimalPlaces = await GetDecimalPlaces(db);
            return CreateGeneralNumberFormat(decimalPlaces);
        }
    }
}
