/*
 * Loads companies and tax-return years whose calculation state is named "Complete", then turns
 * each database entity into a RenveFen.Data object through CopyFrom. Each method awaits one
 * ToListAsync call and then copies the rows in memory.
 */
using DevExpress.Data;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        public static async Task<List<RenveFen.Data.Company>> GetAllListOfCompanyWithTAxRetrun(IRenveFenDbContext db, int basis)
        {
            List<RenveFen.Data.Company> companyList = new List<RenveFen.Data.Company>();

            // A company is kept when at least one of its TRYear rows is complete, so a company
            // with three complete years still shows up once, ordered by CompanyName.
            var query = db.Company
                .Where(c =>
                        db.TRYear.Any(tr => tr.CompanyID == c.CompanyID && tr.CalculationState.StateName == "Complete")
                    )
                    .Distinct()
                    .OrderBy(c => c.CompanyName);

            List<Framework.Model.Entities.Company> result = await query.ToListAsync();

            foreach (Framework.Model.Entities.Company itemResult in result)
            {
                RenveFen.Data.Company item = new RenveFen.Data.Company();
                // The list holds the object that CopyFrom returns, not necessarily the new
                // instance created just above.
                item = item.CopyFrom(itemResult);
                companyList.Add(item);
            }
            return companyList;
        }
        public static async Task<List<RenveFen.Data.TRYear>> GetAllTaxReturnCalcByCompanyID(IRenveFenDbContext db, int companyID)
        {
            List<RenveFen.Data.TRYear> tRYearList = new List<RenveFen.Data.TRYear>();

            // No ordering is applied, so the years come back in whatever order the database
            // returns them.
            var query = await db.TRYear.Where(x => x.CompanyID == companyID && x.CalculationState.StateName == "Complete").ToListAsync();

            foreach(var itemResult in query)
            {
                RenveFen.Data.TRYear tRYear = new RenveFen.Data.TRYear();
                tRYear = tRYear.CopyFrom(itemResult);
                tRYearList.Add(tRYear);
            }
            return tRYearList;
        }
    }
}
