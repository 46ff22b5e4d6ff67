/*
 * Runs one year's carbon calculations for each device that has values. The first overload covers
 * one data provider, or every provider when the id is zero. It matches value rows to the
 * provider's device table to fill in names and codes, then calculates all of a provider's devices
 * at once. It keeps only device results that have at least one calculation. The second overload
 * handles one provider, also loads IPCC codes, and runs devices in batches before flattening their
 * calculations into a single list. Both pass a fixed date window from 1900-01-01 to 2100-12-31 to
 * each device calculation.
 */
namespace RenveFen.Logic.CarbonX {
    #region Using Directives
    using global::AutoMapper;

    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using System;

    using global::RenveFen.Data.CarbonX.Repositories;
    using global::RenveFen.Data.DTO.CarbonX;
    using global::RenveFen.Framework.Model.Entities;
    using global::RenveFen.Tracer.Serilog.Adapters;
    #endregion
    public partial class CarbonXCalculationService {

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CarbonXCalculationService));

        public async Task<IEnumerable<CompanyCarbonCalcResult>> RunCarbonCalculations(int year, int dataProviderId, string[] facilityLineItemGuids = null) {
            try {
                // Emission factors are loaded once and shared by every provider in the loop. Their
                // distinct gas type ids limit which device values are fetched.
                List<carbonx_EmissionFactor> emissionFactors = await carbonx_EmissionFactorRepository.GetAll();
                IEnumerable<DataProviderDto> dataProviders;
                // A zero id selects all providers instead of looking one up.
                if (dataProviderId == 0) {
                    dataProviders = await service_CarbonX.GetDataProviders();
                } else {
                    // The single provider is wrapped in a list so the same loop serves both cases.
                    dataProviders = new List<DataProviderDto> { await service_CarbonX.GetDataProvider(dataProviderId) };
                }

                List<CompanyCarbonCalcResult> companyResults = new List<CompanyCarbonCalcResult>();
                foreach (DataProviderDto dataProvider in dataProviders) {
                    // Fetch per-device, per-year emission values
                    List<DeviceYearValuesDto> deviceYearValues =
                        await service_CarbonX.GetDeviceYearValuesForCalculation(dataProvider, emissionFactors.Select(x => x.emissionfactor_EmissionGasTypeId).Distinct().ToList(), year, facilityLineItemGuids);

                    // Determine unique device IDs to compute calculations for
                    List<int> deviceIds = deviceYearValues
                        .Where(d => facilityLineItemGuids == null || facilityLineItemGuids.Contains(d.FacilityLineItemGuid))
                        .Select(d => d.deviceid)
                        .Distinct()
                        .ToList();

                    //Get information about the devices 
                    DataTable devicesTable = await service_CarbonX.GetDevices(dataProvider.dataproviderstoreid);
                    // Rows with a null device guid are skipped. Rows whose guid matches no fetched
                    // value change nothing.
                    foreach (DataRow deviceRow in devicesTable.Rows)
                    {
                        if (deviceRow["deviceguid"] != DBNull.Value)
                        {
                            var guid = deviceRow["deviceguid"].ToString();
                            var match = deviceYearValues.FirstOrDefault(d => d.DeviceGuid == guid);
                            if (match != null)
                            {
                                match.DeviceName = Convert.ToString(deviceRow["devicename"]);
                                // The code falls back to the device name when employeecode is
                                // null, empty or whitespace. Convert.ToString turns DBNull into an
                                // empty string, so a database null falls back too. For example,
                                // name "Boiler A" with a blank employeecode gives code "Boiler A".
                                match.DeviceCode = string.IsNullOrWhiteSpace(Convert.ToString(deviceRow["employeecode"])) ? Convert.ToString(deviceRow["devicename"]) : Convert.ToString(deviceRow["employeecode"]);
                            }
                        }
                    }

                    // All devices of this provider are calculated concurrently. Task.WhenAll
                    // returns the results in deviceIds order, and each device gets the whole
                    // deviceYearValues list.
                    var results =
                        await Task.WhenAll(
                            deviceIds.Select(deviceId =>
                                RunDeviceCarbonCalculation(emissionFactors, deviceYearValues, deviceId, year,
                                    dataProvider,
                                    new DateTime(1900, 1, 1), new DateTime(2100, 12, 31))));
                    // Devices whose calculation produced nothing are left out of the returned
                    // results.
                    companyResults.AddRange(results.Where(dto => dto.calculations.Count > 0));
                }
                return companyResults;
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Run carbon calculations for a specific data provider.
        /// </summary>
        public async Task<List<CarbonCalculation>> RunCarbonCalculations(int year, int dataProviderId) {
            List<carbonx_EmissionFactor> emissionFactors = await carbonx_EmissionFactorRepository.GetAll();
            DataProviderDto dataProvider = await service_CarbonX.GetDataProvider(dataProviderId);
            // Fetch per-device, per-year emission values

            var deviceYearValues =
                    await service_CarbonX.GetDeviceYearValuesForCalculation(dataProvider,  emissionFactors.Select(x => x.emissionfactor_EmissionGasTypeId).ToList(), year, null);

            // Determine unique device IDs to compute calculations for
            List<int> deviceIds = deviceYearValues.Select(d => d.deviceid).Distinct().ToList();
            // IPCC codes are loaded once and passed to every device calculation in every batch.
            List<carbonx_ReferenceTableIPCCCodes> ipccCodes =
                await carbonx_ReferenceTableIPCCCodesRepository.GetAllIPCCCodes();
            List<CarbonCalculation> allCalculations = null;
            // Devices are processed in slices of BatchSize, and each slice is awaited before the
            // next one starts, which caps how many run at once. For example, 25 devices with a
            // batch size of 10 run as batches of 10, 10 and 5.
            for (int i = 0; i < deviceIds.Count; i += quv.SchemaVersion425.BatchSize) {
                IEnumerable<int> batch = deviceIds.Skip(i).Take(quv.SchemaVersion425.BatchSize);
                IEnumerable<CompanyCarbonCalcResult> companyResults =
                    await Task.WhenAll(
                        batch.Select(deviceId => {
                            // Unlike the first overload, each device receives only its own rows
                            // for the requested year.
                            List<DeviceYearValuesDto> yearValues = (from r in deviceYearValues
                                                                    where r.deviceid ==
                                                                          deviceId
                                                                          where r.reportingyear == year
                                                                          select r).ToList();
                            return RunDeviceCarbonCalculation(emissionFactors, ipccCodes, yearValues, deviceId, year, dataProvider,
                                    new DateTime(1900, 1, 1), new DateTime(2100, 12, 31));
                        }));
                // Calculations from every device in every batch are collected together.
                allCalculations = allCalculations ?? new List<CarbonCalculation>();
                // A device with no calculations adds nothing, but it still makes the list non-null
                // once its batch has run.
                allCalculations.AddRange(companyResults.SelectMany(r => r.calculations));

            }
            // Null when no device has values for the year, so callers get null rather than
            // an empty list.
            return allCalculations;
        }
    }
}
