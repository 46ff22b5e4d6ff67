using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using DevExpress.Spreadsheet;
using RenveFen.Tracer.Serilog.Adapters;
using Workbook = DevExpress.Spreadsheet.Workbook;

namespace RenveFen.Logic
{
    public static partial class ProvCalculationLogic
    {
        static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(
            typeof(ProvCalculationLogic));

        /// <summary>
        /// Get all of the assessable loss limitation data points from a specific provision and compute an excel based breakdown.
        /// </summary>
        public static async Task<Workbook> GetAssessableLossLimitationBreakdown(this IRenveFenDbContext db, int provHeaderId = 0)
        {
            // SingleAsync throws when no header matches, so the default id of 0 only succeeds if a
            // header with id 0 exists.
            var provHeader = await db.ProvHeader.Include(x => x.ProvTaxPeriod.ProvTaxYear.Company)
                .SingleAsync(x => x.ProvHeaderID == provHeaderId);

            var provEsts = db.SelectProvEstimationTypesForProvHeader(provHeaderId);

            var company = provHeader.ProvTaxPeriod.ProvTaxYear.Company;
            Group thisGroup = null;
            //  If this is a company division, and this provision is for a group, then we'll have to identify the group the provision is linked to.
            if ( company.IsCompanyDivision(provHeader.ProvTaxPeriod.ProvTaxYear) && provHeader.GroupID.HasValue)
                thisGroup = db.SelectGroup(provHeader.GroupID.Value);

            // Falls back to the provision's own company when there is no group or the group names
            // no designated entity; otherwise the limitation data is drawn for the designated
            // entity company.
            var designatedEntityCompany = ( thisGroup?.DesignatedEntityCompanyID == null ) ? company :
                db.Company.Single(x => x.CompanyID == thisGroup.DesignatedEntityCompanyID);

            // Stays null when there are no estimation types, so callers can receive a null
            // workbook.
            Workbook workbook = null;
            foreach (var provEst in provEsts)
            {
                var estBreakdown = 
                AssessableLossLimitationCalculator.GetBreakdown(
                    GetAssessableLossLimitationDataForProvCtc(db, provHeader.ProvHeaderID, designatedEntityCompany, provEst.ProvEstimationTypeID) );

                // The first breakdown becomes the result workbook and later ones are appended to
                // it, keeping estimation-type order.
                if (workbook is null)
                    workbook = estBreakdown;
                else
                    WorkbookExtensions.Append(workbook, estBreakdown);
            }

            return workbook;
        }
    }
}
