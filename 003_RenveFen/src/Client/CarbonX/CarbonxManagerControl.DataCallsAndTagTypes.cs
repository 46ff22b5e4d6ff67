/*
 * Supplies this control's data calls: loaders that fetch child rows for the node selected in
 * treeList, and save or delete wrappers that pass each DTO straight to its service client and
 * return its result. Loaders read the Id from the selected node's tag, so a node holding the
 * expected DTO type must be selected first. The nested classes are extra node tags: a reference
 * table key compared by value, and a tooltip text.
 */
using DevExpress.XtraEditors;
using EnumsNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX
{
	public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
	{
		#region Constructors

		#region Static constructor

		static CarbonxManagerControl()
		{
			CarbonxManagerControlTracer = LogManagerAdapter.GetLogger(typeof(CarbonxManagerControl));

			// Static, so this is set once per process, before the first control is built, not per
			// instance.
			_refreshed = true;
		}

		#endregion

		#endregion

		#region Private methods

		private async Task<IEnumerable<object>> LoadIpccCodesAsync()
		{
			// Asks for the table contents as of the current local time.
			var list = await _referenceTableClient.GetReferenceTableContentsAsync(ReferenceTable.IPCCCode, DateTime.Now, CalculationLabel.Emissions);

			// Cast throws if any row is not an IPCC code DTO; the filter then drops codes whose
			// calculation type is Unknown.
			return list.Cast<ReferenceTableIPCCCodeDto>().Where(x => (CarbonCalculationType)x.CalculationType != CarbonCalculationType.Unknown);
		}

		private async Task<DeleteObjectResult?> DeleteActivityAsync(ActivityDto dto) =>
			await _activityClient.DeleteItemAsync(dto);

		private async Task<ActivityDto> SaveActivityAsync(ActivityDto dto) =>
			await _activityClient.AddOrUpdateItemAsync(dto);

		private async Task<DeleteObjectResult?> DeleteDataProviderAsync(DataProviderDto dto) =>
			await _dataProviderClient.DeleteDataProviderAsync(dto);

		private async Task<DataProviderDto> SaveDataProviderAsync(DataProviderDto dto) =>
			await _dataProviderClient.AddOrUpdateDataProviderAsync(dto);

		private async Task<IEnumerable<object>> LoadFacilitiesAsync()
		{
			// First throws when nothing is selected; the selected node's tag must be a data
			// provider.
			var tag = GetTagData<DataProviderDto>(treeList.Selection.First(), true);

			var list = await _facilityClient.GetFacilitiesAsync(tag.Id);

			return list;
		}

		private async Task<DeleteObjectResult?> DeleteDeviceAsync(DeviceDto dto) =>
			await _devicesClient.DeleteItemAsync(dto);

		private async Task<DeviceDto> SaveDeviceAsync(DeviceDto dto) =>
			await _devicesClient.AddOrUpdateItemAsync(dto);

		private async Task<IEnumerable<object>> LoadActivitiesAsync()
		{
			var tag = GetTagData<FacilityDto>(treeList.Selection.First(), true);

			var list = await _activityClient.GetItemsAsync(tag.Id);

			return list;
		}

		private async Task<IEnumerable<object>> LoadAddressBookEntriesAsync()
		{
			var dp = GetCurrentTagData<DataProviderDto>();

			// A provider with no companies sends an empty id list.
			var ids = dp.Companies.Select(x => x.Id).ToList();
			var list = await _addressBookClient.GetAddressBookEntriesAsync(ids);

			return list;
		}

		#endregion

		#region Nested types

		private class ReferenceTableTag
		{
			#region Constructors

			public ReferenceTableTag(int year, CalculationLabel calculationLabel, ReferenceTable table)
			{
				Year = year;
				CalculationLabel = calculationLabel;
				Table = table;
			}

			#endregion

			#region Public properties

			public int Year { get; }
			public CalculationLabel CalculationLabel { get; }
			public ReferenceTable Table { get; }

			#endregion

			#region Public methods

			private bool Equals(ReferenceTableTag other)
			{
				return Year == other.Year && CalculationLabel == other.CalculationLabel && Table == other.Table;
			}

			/// <summary>
			/// Equal when all three properties match, so separately built tags for the same table
			/// compare equal; the GetType check keeps subclasses unequal.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj))
				{
					return false;
				}

				if (ReferenceEquals(this, obj))
				{
					return true;
				}

				if (obj.GetType() != GetType())
				{
					return false;
				}

				return Equals((ReferenceTableTag)obj);
			}

			public override int GetHashCode()
			{
				// Multiplication binds tighter than XOR; overflow wraps in the default unchecked
				// context. Example: year 2020, label 1, table 2 gives (801940^1)*397^2 =
				// 318370579.
				return ((Year * 397) ^ (int)CalculationLabel) * 397 ^ (int)Table;
			}

			public override string ToString()
			{
				// Uses each enum's Description attribute text, e.g. "<label> <table> Table 2020".
				return $"{CalculationLabel.AsString(EnumFormat.Description)} {Table.AsString(EnumFormat.Description)} Table {Year}";
			}

			#endregion
		}

		private class TagWithTooltip
		{
			#region Constructors

			public TagWithTooltip(string tooltipMessage)
			{
				TooltipMessage = tooltipMessage;
			}

			#endregion

			#region Public properties

			public string TooltipMessage { get; set; }

			#endregion
		}

		#endregion
	}
}
