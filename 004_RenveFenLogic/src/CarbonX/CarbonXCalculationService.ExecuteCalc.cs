/*
 * Loads the IPCC code and B1 reference tables through a unit of work, with access scoped by the
 * caller's user id and roles. It then hands both tables and the DTO's per-device annual values to
 * an emissions calculation on a passed-in service instance.
 */
using AutoMapper;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Logic.CarbonX
{
    public partial class CarbonXCalculationService
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this partial class.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CarbonXCalculationService));
        public async Task<String> addIPCC(DataProviderDto dto)
        {
            return "";
        }

        /// <summary>
        /// The calculation runs on cxLogic rather than this, so the caller chooses which service
        /// instance computes emissions.
        /// </summary>
        public async Task<IEnumerable<CompanyCarbonCalcResult>> ExecuteCalc(DataProviderDto dto, CarbonXCalculationService cxLogic, IUInitializer unitOfwork, long _userId, string[] _userRoles, IRepository repository, IMapper _mapper, int _languageId)
        {
            // Each table is fully awaited before the next query starts.
            var ipccList = await unitOfwork.CreateRepository<carbonx_ReferenceTableIPCCCodes>().GetAllAsync(_userId, _userRoles);
            var b1List = await unitOfwork.CreateRepository<carbonx_ReferenceTableB1>().GetAllAsync(_userId, _userRoles);
            List<DeviceYearValuesDto> annualValues = new List<DeviceYearValuesDto>();
            // Both tables are materialized with ToList here, so the calculation receives plain
            // lists rather than deferred queries.
            var res = cxLogic.CarbonDioxideEquivalentsEmissions(ipccList.ToList(), b1List.ToList(), dto.DeviceAnnualValuesDtoList, dto.IsAirCraft, 2050, _languageId);

            return null;
        }
    }
}
