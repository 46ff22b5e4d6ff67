/*
 * Reads and edits the input data of one carbon period and turns it into control results.
 * GetControlDataForPeriodAsync loads a period with its fuel inputs and period inputs, down to each
 * fuel type's calculation factors, and makes one CarbonCalculation for each pair of an input and
 * one of its control rows. GetPeriodControlDataAsync cuts the period's data-provider hierarchy
 * down to that period's company, company year, period and year. It passes that tree to
 * DoCarbonXCalculations and wraps the XML built from the result in a CarbonXControlDto. The two
 * update methods insert or change one period input row, save it, and then return the rebuilt
 * control data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq;
using Serilog;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Units;
using Newtonsoft.Json;
using System.Data.Entity;
using RenveFen.Data.DTO;
using System.Linq.Expressions;
using EnumsNET;
using System.Data.Entity.Infrastructure;

namespace RenveFen.Logic.CarbonX
{
    public partial class CarbonXCalculationService
    {
        internal async Task<List<CarbonCalculation>> GetControlDataForPeriodAsync(int periodId)
        {
            var result = new List<CarbonCalculation>();

            carbonx_Period carbonxPeriod = null;

            // SingleAsync throws unless exactly one period has this id. The Include paths load the
            // inputs, devices, control rows and fuel types with their fossil type, mode of
            // operation and factors (with substance, energy unit and mass unit) together with the
            // period.
            carbonxPeriod = await _dbContext.carbonx_Period
                .Where(w => w.Id == periodId)
                .Include(i => i.carbonx_FuelInput)
                .Include(i => i.carbonx_FuelInput.Select(f => f.carbonx_ControlRow))
                .Include(i => i.carbonx_FuelInput.Select(s => s.carbonx_Device))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType)))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_FossilFuelType)))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_ModeOfOperation)))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor)))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor.Select(su => su.carbonx_Substance))))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor.Select(unit => unit.carbonx_EnergyUnit))))
                .Include(i => i.carbonx_FuelInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor.Select(unit => unit.carbonx_MassUnit))))
                .Include(i => i.carbonx_PeriodInput)
                .Include(i => i.carbonx_PeriodInput.Select(f => f.carbonx_ControlRow))
                .Include(i => i.carbonx_PeriodInput.Select(s => s.carbonx_Device))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType)))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_FossilFuelType)))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_ModeOfOperation)))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor)))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor.Select(su => su.carbonx_Substance))))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor.Select(unit => unit.carbonx_EnergyUnit))))
                .Include(i => i.carbonx_PeriodInput.Select(c => c.carbonx_ControlRow.Select(f => f.carbonx_FuelType.carbonx_CalculationFactor.Select(unit => unit.carbonx_MassUnit))))
                .SingleAsync();

            // Only the input collections are checked for null here; each input's control-row
            // collection is enumerated directly.
            if (carbonxPeriod.carbonx_FuelInput != null)
            {
                foreach (var fuelInput in carbonxPeriod.carbonx_FuelInput)
                {
                    // For example, two fuel inputs with three control rows each give six items,
                    // and an input with no control rows adds none.
                    foreach (var controlRow in fuelInput.carbonx_ControlRow)
                    {
                        var controlDataItem = new CarbonCalculation(fuelInput, controlRow);
                        result.Add(controlDataItem);
                    };
                };
            }

            // Period-input pairs are appended after all fuel-input pairs, so the result lists fuel
            // inputs first.
            if (carbonxPeriod.carbonx_PeriodInput != null)
            {
                foreach (var fuelInput in carbonxPeriod.carbonx_PeriodInput)
                {
                    foreach (var controlRow in fuelInput.carbonx_ControlRow)
                    {
                        var controlDataItem = new CarbonCalculation(fuelInput, controlRow);
                        result.Add(controlDataItem);
                    };
                };
            }

            return result;
        }

        internal async Task<CarbonXControlDto> GetPeriodControlDataAsync(int periodId)
        {
            // This is a synchronous Single, which throws unless exactly one period matches. The
            // Include brings in the company and its data provider.
            var carbonxPeriod = _dbContext.carbonx_Period
                .Include(x => x.carbonx_CompanyYear.Company.carbonx_DataProvider)
                .Single(x => x.Id == periodId);

            int? dataProviderId = carbonxPeriod.carbonx_CompanyYear.Company.DataProviderId;
            var dataProviders = await _dataProviderService.GetFullDataProviderHierarchyAsync(dataProviderId);
            // The first entry of the returned hierarchy is used, and First throws if the hierarchy
            // is empty.
            var dataProvider = dataProviders.First();

            // Items to remove are copied into a list first because removing from a collection
            // while enumerating it would throw.
            var removeCompanies = dataProvider.Companies.Where(x => x.CompanyId != carbonxPeriod.carbonx_CompanyYear.Company.Id).ToList();
            foreach (var item in removeCompanies)
            { dataProvider.Companies.Remove(item); }

            // After the step above only the period's own company is left, so First() refers to it.
            // Each later pruning step depends on the one before it in the same way.
            var removeCompanyYears = dataProvider.Companies.First().CompanyYears.Where(x => x.Id != carbonxPeriod.CompanyYearId).ToList();
            foreach (var item in removeCompanyYears)
            { dataProvider.Companies.First().CompanyYears.Remove(item); }

            var removePeriods = dataProvider.Companies.First().CompanyYears.First().Periods.Where(x => x.Id != carbonxPeriod.Id).ToList();
            foreach (var item in removePeriods)
            { dataProvider.Companies.First().CompanyYears.First().Periods.Remove(item); }

            // Years are matched on the company year's YearId, not on the period.
            var removeYears = dataProvider.Years.Where(x => x.Id != carbonxPeriod.carbonx_CompanyYear.YearId).ToList();
            foreach (var item in removeYears)
            { dataProvider.Years.Remove(item); }

            // The calculations and the XML receive only the pruned tree, and the DTO carries that
            // same pruned provider.
            var controlDataItems = await DoCarbonXCalculations(dataProvider);
            var xml = await BuildCarbonXCalculationXmlAsync(periodId, controlDataItems);
            var carbonXControlDto = new CarbonXControlDto(xml, dataProvider);

            return carbonXControlDto;
        }

        internal async Task<CarbonXControlDto> UpdateEmissionsInput(int periodId, int deviceId, double value, string gas)
        {
            var gasTypeMember = Enums.GetMember<GasType>(gas);

            var carbonxPeriod = _dbContext.carbonx_Period
                .Include(x => x.carbonx_PeriodInput)
                .Single(x => x.Id == periodId);

            // An emissions row is identified by device plus the gas type stored as its integer
            // value. SingleOrDefault throws if two rows match.
            var carbonxPeriodInput = carbonxPeriod.carbonx_PeriodInput.SingleOrDefault(x => x.DeviceId == deviceId && x.GasType == gasTypeMember.ToInt32());
            if (carbonxPeriodInput == null)
            {
                // A new emissions row takes the default abbreviation of the UnitsNet tonne unit as
                // its activity unit. An existing row keeps whatever unit it already has.
                carbonxPeriodInput = new carbonx_PeriodInput
                {
                    GasType = gasTypeMember.ToInt32(),
                    PeriodId = periodId,
                    DeviceId = deviceId,
                    ActivityUnit = UnitExtensions.DefaultAbbreviation(new Mass(1d, MassUnit.Tonne))
                };
                // Adding the row to the tracked period's collection lets SaveChangesAsync insert
                // it.
                carbonxPeriod.carbonx_PeriodInput.Add(carbonxPeriodInput);
            }
            // The double is cast to decimal, which throws OverflowException for NaN, infinity or
            // values outside the decimal range.
            carbonxPeriodInput.ActivityAmount = (decimal)value;

            // The save must finish before the reload below so that the recalculation sees the new
            // amount.
            await _dbContext.SaveChangesAsync();

            var result = await GetPeriodControlDataAsync(periodId);
            return result;
        }

        internal async Task<CarbonXControlDto> UpdateInput(int periodId, int deviceId, double value, string activityUnit)
        {
            var carbonxPeriod = _dbContext.carbonx_Period
                .Include(x => x.carbonx_PeriodInput)
                .Single(x => x.Id == periodId);

            // The lookup is by device among the rows with no gas type, so emissions rows are not
            // matched. It throws if the device has several such rows.
            var carbonxPeriodInput = carbonxPeriod.carbonx_PeriodInput.SingleOrDefault(x => x.DeviceId == deviceId && x.GasType == null);
            if (carbonxPeriodInput == null)
            {
                // The activityUnit argument is applied only when the row is created. For an
                // existing row, the call changes the amount and leaves the stored unit as it was.
                carbonxPeriodInput = new carbonx_PeriodInput
                {
                    ActivityUnit = activityUnit,
                    PeriodId = periodId,
                    DeviceId = deviceId
                };
                carbonxPeriod.carbonx_PeriodInput.Add(carbonxPeriodInput);
            }

            carbonxPeriodInput.ActivityAmount = (decimal)value;

            await _dbContext.SaveChangesAsync();

            // The returned DTO is rebuilt from the database after the save, not from the row
            // edited in memory.
            var result = await GetPeriodControlDataAsync(periodId);
            return result;
        }
    }
}
