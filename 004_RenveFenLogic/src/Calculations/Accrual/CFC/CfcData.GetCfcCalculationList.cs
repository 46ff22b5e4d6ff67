using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web.Hosting;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CFC;
using AutoMapper.QueryableExtensions;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using WorksheetMapping = RenveFen.Data.WorksheetMapping;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcData
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CfcData));

        /// <summary>
        /// Returns the CFC calculations under one calculation header, together with whether that
        /// header's workflow state still permits edits.
        /// </summary>
        public static async Task<ControlledForeignCompanyCalculationList> GetCfcCalculationList(
            IRenveFenDbContext db,
            int parentCalcHeaderId)
        {
            var calculations = GetCfcSummary(db, parentCalcHeaderId, CfcParent.Calculation).ToList();

            // SingleAsync throws when no header has this id, so an unknown id fails rather than
            // yielding an empty list. CalculationState is included because its StateName decides
            // ChangesAllowed.
            var calculation = await db.CalcHeader.Include(x => x.CalculationState).SingleAsync(x => x.Id == parentCalcHeaderId);
            var result = new ControlledForeignCompanyCalculationList()
            {
                ChangesAllowed = new[] { "New", "Needs Adjustments" }.Contains(calculation.CalculationState.StateName),
                Calculations = calculations
            };

            return result;
        }

#if OTHER_VERSION // the copy built is CfcData.GetCfcTaxReturnCalculationList.cs (this one calls GetCfcSummaryTaxReturn, which exists nowhere)
        /// <summary>
        /// Returns the CFC calculations for a tax return year. This list is always read-only,
        /// whatever state the calculations are in.
        /// </summary>
        public static async Task<ControlledForeignCompanyCalculationList> GetCfcTaxReturnCalculationList(
            IRenveFenDbContext db,
            int taxReturnYearId)
        {
            var calculations = (await GetCfcSummaryTaxReturn(db, taxReturnYearId)).ToList();

            var result = new ControlledForeignCompanyCalculationList()
            {
                ChangesAllowed = false,
                Calculations = calculations
            };

            return result;
        }
#endif
    }
}
