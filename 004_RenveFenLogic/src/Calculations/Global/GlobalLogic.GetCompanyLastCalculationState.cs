using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Exceptions;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;


using System.Collections.Generic;
using RenveFen.Data.DTO.CarbonX;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CompanyDto = RenveFen.Data.TaxCalcWizardDto.CompanyDto;

namespace RenveFen.Logic.Calculations.Global;

public static partial class GlobalLogic
{
    #region Calculation Business Logic

    #region Get Existing Calcs

    /// <summary>
    /// Used to retrieve missing exchange rates XML for taxpayment
    /// </summary>
    public static async Task<string> GetCalculationMissingExchangeRateXml(IRenveFenDbContext db, int calcHeaderId, int? reportingCurrencyId)
    {
        // The header's TaxPeriodId selects which period the missing-rate XML is built for.
        var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderId);
        return await GetTaxPeriodMissingExchangeRateXml(db, calcHeader.TaxPeriodId, reportingCurrencyId);
    }

    /// <summary>
    /// Method that returns list of companies and their last calc open state with all years but without groups
    /// </summary>
    public static async Task<List<CompanyDto>> GetCompanyLastCalculationState(IRenveFenDbContext db, List<CompanyDto> companies, int currentUserId)
    {
        var listToReturn = new List<CompanyDto>();
        var finalList = new List<CompanyDto>();
        // getting combined taxyears in companydto
        foreach (var comp in companies)
        {
            if (comp.TaxYears == null)
            {
                continue;
            }

            foreach (var taxYear in comp.TaxYears)
            {
                var tyy = db.TaxPeriod.Where(c => c.TaxYearID == taxYear.YearId).OrderByDescending(a => a.StartDate).FirstOrDefault();
                // add the new one where its a tax year with no existing calcs and in 'open' move onto next company
                if (comp.TaxYears.Count == 1 && tyy == null)
                {
                    listToReturn.Add(comp);
                    break;
                }

                // Skips years with no periods, and years whose latest period starts before the
                // year's start or ends after its end, so only a period that lies inside the year
                // is checked for its lock state.
                if (tyy == null || tyy.StartDate < taxYear.StartDate ||
                    tyy.EndDate > taxYear.EndDate) continue;
                var res = await GetEditableState(db, tyy.TaxPeriodID, currentUserId);
                // Only a locked latest period adds the company; the break then stops the scan, so
                // each company is added at most once per loop.
                if (!res.LockedByState) continue;
                listToReturn.Add(comp);
                break;
            }
            // after adding the company with proper taxyear to the list move onto next
        }

        if (listToReturn.Count > 0)
        {
            // Duplicates are removed by company name, keeping the first, so two companies sharing
            // a name come back as one.
            var query = listToReturn.GroupBy(c => c.CompanyName).Select(g => g.First());
            finalList = query.ToList();
        }
        return finalList;
    }
    #endregion

    #region Get Wizard Dto
#if NOT_YET_COMPILING // written for another model (User.UserClient/UserType/ClientId, Group.GroupPath, Company.CompanyGroups/IsDeleted, TaxCalcWizardDto.GroupIds/CompanyIds/TaxYearId, BasicHelpers exist nowhere)
    /// <summary>
    /// Method that returns data for the future use in calc wizard
    /// </summary>
    public static async Task<TaxCalcWizardDto> GetWizardDto(IRenveFenDbContext db, int taxYearId, int userId, int companyId)
    {
        //Wizard DTO
        var dto = new TaxCalcWizardDto();
        //Prepare list of all groups for all companies for the user
        var groups = new List<Group>();
        var taxPeriods = new List<TaxPeriod>();

        var user = await db.User.Where(p => p.UserID == userId).FirstOrDefaultAsync();
        var companiesList = new List<Company>();


        var userClient = user.UserClient;

        string[] assignedGroups = { userClient };

        #region get companies from UserClient
        // Admins and the user with id 2 get companies through their client's group subtree; every
        // other user only gets companies linked directly to their ClientId.
        if (user.UserType == (int)UserType.Admin || user.UserID == 2)
        {
            //Get assigned groups for the admin without Root Client
            var assignedGroupsWithoutRootClient = new List<int>();
            if (user.ClientId != null)
            {
                var userActualClient = await db.Group
                    .FirstOrDefaultAsync(m => m.GroupID == user.ClientId);

                if (userActualClient != null)
                {
                    // StartsWith on GroupPath selects the client group and every group beneath it
                    // in the path hierarchy.
                    assignedGroupsWithoutRootClient = db.Group
                        .Where(m => m.GroupPath.StartsWith(userActualClient.GroupPath))
                        .Select(m => m.GroupID)
                        .ToList();
                }
                else
                {
                    // Blocks on the async call instead of awaiting it, and runs only when ClientId
                    // is set but no group has that id.
                    assignedGroupsWithoutRootClient = GlobalLogic.GetAssignedGroupsForUser((int)user.UserID).GetAwaiter().GetResult();
                }
            }


            foreach (var groupId in assignedGroupsWithoutRootClient)
            {
                // An island group yields every active, undeleted company that has an island id,
                // whatever group it belongs to.
                var companyList =
                await BasicHelpers.IsGroupIslandAsync(db, groupId)
             ? db.Company.Where(m => m.CompanyIslandID != null && m.IsDeleted == false && m.Active == true)
                 .OrderBy(p => p.CompanyName)
            : db.Company
                .Where(m => m.CompanyGroups.Select(c => c.GroupId).Contains(groupId)
                         && m.IsDeleted == false && m.Active == true)
                .OrderBy(p => p.CompanyName);

                // Companies reached through several groups are appended once for each group, so
                // companiesList can hold repeats.
                companiesList.AddRange(await companyList.ToListAsync());

            }
        }
        else
        {
            companiesList = await db.Company.Where(m =>
                m.CompanyGroups.Select(c => c.GroupId).Contains(user.ClientId)).ToListAsync();
        }

        #endregion
        //End of processing islands and users
        if (companiesList.Count == 0)
            return dto;

        foreach (var currCompany in companiesList)
        {
            //Add all unique groups
            var companyGroups = currCompany.CompanyGroups.ToList();
            // Only each company's first group link is kept, and only if the group is loaded; later
            // links are ignored.
            if (companyGroups.Count != 0 && companyGroups[0].Group != null)
            {
                var groupId = companyGroups[0].Group.GroupID;
                if (groups.All(p => p.GroupID != groupId))
                {
                    groups.Add(companyGroups[0].Group);
                }
            }

            //Add all available tax periods for the given tax period id param for all companies
            var currCompanyTaxPeriods = db.TaxPeriod.Where(p => p.CompanyID == currCompany.CompanyID &&
                                                                p.TaxYearID == taxYearId && p.IsDeleted == false).ToList();
            taxPeriods.AddRange(currCompanyTaxPeriods);
            // Distinct compares TaxPeriod instances, so it removes duplicates only where the same
            // entity object appears twice.
            taxPeriods = taxPeriods.Distinct().ToList();
        }

        //Prepare list of all entities for the dto now
        if (groups.Count > 0)
        {
            // This is just for dto construction
            dto.GroupIds = groups.Select(p => p.GroupID).ToList();
            // CompanyIds is filled only when at least one group was found, so with no groups it
            // keeps the TaxCalcWizardDto default.
            dto.CompanyIds = companiesList.Select(p => p.CompanyID).ToList();
        }

        //Set last selection       
        //If we want to redirect this in calculation window            
        var companyTaxPeriods = taxPeriods.Where(p => p.TaxYear.TaxYearID == taxYearId && p.Company.CompanyID == companyId).ToList();
        if (companyTaxPeriods.Count > 0)
        {
            dto.TaxYearId = companyTaxPeriods[0].TaxYear.TaxYearID;
            dto.CompanyId = companyId;
            return dto;
        }
        else if (dto.CompanyIds.Count > 0)
        {
            taxPeriods = taxPeriods.Where(p => dto.CompanyIds.Contains((int)p.CompanyID)).ToList();
        }

        // Unless a period matched above, the returned tax year is always the requested taxYearId.
        dto.TaxYearId = taxYearId;
        return dto;
    }
#endif

    #endregion

    #endregion
}
