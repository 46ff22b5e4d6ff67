namespace RenveFen.Client.WebApiClient
{
    using System = global::System;
    using RenveFen.Data;
    using RenveFen.Data.DTO.CarbonX;
    using CancellationToken = System.Threading.CancellationToken;

    /// <summary>
    /// Client of the server's /api/v2/CarbonXPeriod controller (CarbonX tax periods and their calculation screen).
    /// </summary>
    public partial class CarbonXPeriodClient : CarbonXApiClientBase
    {
        public CarbonXPeriodClient(string baseUrl, System.Net.Http.HttpClient httpClient) : base("CarbonXPeriod", baseUrl, httpClient)
        {
        }

        /// <summary>The periods of the company year.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<PeriodDto>> GetItemsAsync(int companyYearId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<PeriodDto>>("GET", "GetItems" + Query(("companyYearId", companyYearId)), null, cancellationToken);
        }

        /// <summary>Adds the period, or updates it when it exists; the server's saved copy is returned.</summary>
        public virtual System.Threading.Tasks.Task<PeriodDto> AddOrUpdateItemAsync(PeriodDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<PeriodDto>("POST", "AddOrUpdateItem", dto, cancellationToken);
        }

        /// <summary>Deletes the item; the server says whether it was deleted or why not.</summary>
        public virtual System.Threading.Tasks.Task<DeleteObjectResult> DeleteItemAsync(PeriodDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<DeleteObjectResult>("POST", "DeleteItem", dto, cancellationToken);
        }

        /// <summary>The periods whose text matches filterText (all periods without one).</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<PeriodDto>> SearchAsync(string filterText = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<PeriodDto>>("GET", "Search" + Query(("filterText", filterText)), null, cancellationToken);
        }

        /// <summary>The carbon calculations of the data provider's companies for the year up to date.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<CarbonCalculation>> GetCarbonCalculationsYearToDateAsync(int dataProviderId, int year, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<CarbonCalculation>>("GET", "GetCarbonCalculationsYearToDate" + Query(("dataProviderId", dataProviderId), ("year", year)), null, cancellationToken);
        }

        /// <summary>The layout and values of the period's carbon tax calculation screen.</summary>
        public virtual System.Threading.Tasks.Task<CarbonXControlDto> GetControlDataAsync(int periodId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<CarbonXControlDto>("GET", "GetControlData" + Query(("periodId", periodId)), null, cancellationToken);
        }

        /// <summary>Sets the activity value (in activityUnit) of the device in the period; the recalculated screen data is returned.</summary>
        public virtual System.Threading.Tasks.Task<CarbonXControlDto> UpdatePeriodActivityAsync(int periodId, int deviceId, double value, string activityUnit, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<CarbonXControlDto>("POST", "UpdatePeriodActivity" + Query(("periodId", periodId), ("deviceId", deviceId), ("value", value), ("activityUnit", activityUnit)), null, cancellationToken);
        }

        /// <summary>Sets the activity unit of the device in the period; the recalculated screen data is returned.</summary>
        public virtual System.Threading.Tasks.Task<CarbonXControlDto> UpdatePeriodActivityUnitAsync(int periodId, int deviceId, string unit, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<CarbonXControlDto>("POST", "UpdatePeriodActivityUnit" + Query(("periodId", periodId), ("deviceId", deviceId), ("unit", unit)), null, cancellationToken);
        }

        /// <summary>Sets the emissions value of the gas for the device in the period; the recalculated screen data is returned.</summary>
        public virtual System.Threading.Tasks.Task<CarbonXControlDto> UpdatePeriodEmissionsAsync(int periodId, int deviceId, double value, string gas, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<CarbonXControlDto>("POST", "UpdatePeriodEmissions" + Query(("periodId", periodId), ("deviceId", deviceId), ("value", value), ("gas", gas)), null, cancellationToken);
        }
        /// <summary>The issues that stop (Blocking) or warn about moving the period's calculation one state forward or back; none when it may move.</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<CalculationStateChangeIssueDto>> CanMoveCalculationStateAsync(int periodId, bool forwardDirection, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<CalculationStateChangeIssueDto>>("GET", "CanMoveCalculationState" + Query(("periodId", periodId), ("forwardDirection", forwardDirection)), null, cancellationToken);
        }

        /// <summary>Moves the period's calculation one state (with the task message); the issues raised are returned (a Blocking one means it did not move).</summary>
        public virtual System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<CalculationStateChangeIssueDto>> MoveCalculationStateAsync(MoveCalculationStateDto moveCalculationState, CancellationToken cancellationToken = default(CancellationToken))
        {
            return SendAsync<System.Collections.Generic.IEnumerable<CalculationStateChangeIssueDto>>("POST", "MoveCalculationState", moveCalculationState, cancellationToken);
        }
    }
}
