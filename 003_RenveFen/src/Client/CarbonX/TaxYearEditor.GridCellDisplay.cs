/*
 * Handles how the tax year editor's grid cells are shown, edited and coloured for per-device
 * yearly values. Columns whose field name starts with "ReferenceTable" show "Not applicable" and
 * are disabled unless the row's calculation type is Stationary or Mobile. The display-text handler
 * and the disabled-cell behaviour both call ShouldCellBeDisabled, so the two always agree. Enabled
 * reference-table cells get a search lookup editor that is built once per reference table and
 * calculation label, cached, and then reused. Empty cells and cells pointing at out-of-date
 * reference entries are painted orange, and the carbon tax method combo box converts between enum
 * descriptions and values.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraEditors;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Data.DTO.CarbonX;
using EnumsNET;
using Serilog;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.CarbonX
{
	public partial class TaxYearEditor : XtraUserControl, IEditorControl
	{
		#region GridControl

		private void gridView1_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
		{
			// The list-source index is turned into a row handle first, so sorting or grouping the
			// view does not change which DTO is checked.
			if (ShouldCellBeDisabled(e.Column.FieldName, gridView1.GetRow(gridView1.GetRowHandle(e.ListSourceRowIndex)) as DeviceYearValuesDto))
			{
				e.DisplayText = "Not applicable";
			}
			else if (string.IsNullOrWhiteSpace(e.DisplayText) && e.Value != null)
			{
				// The reference table is the entry whose Value, appended to "ReferenceTable",
				// equals the field name; First throws if no entry matches.
				var referenceTable = _referenceTables.First(x => $"ReferenceTable{x.Value}" == e.Column.FieldName).Value;
				// The raw value must be numeric text because it is parsed as the item id;
				// int.Parse throws otherwise.
				e.DisplayText = GetReferenceTableItem(referenceTable, int.Parse(e.Value.ToString()));
			}
		}

		private void gridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
		}

		private void disabledCellEvents1_ProcessingCell(object sender, DevExpress.Utils.Behaviors.Common.ProcessCellEventArgs e)
		{
			var grid = e.Source as GridView;
			var dto = grid.GetRow(grid.GetRowHandle(e.RecordId)) as DeviceYearValuesDto;
			e.Disabled = ShouldCellBeDisabled(e.FieldName, dto);
		}

		private bool ShouldCellBeDisabled(string fieldName, DeviceYearValuesDto dto)
		{
			// Non-reference columns return false before dto is read, so a null dto only matters
			// for reference-table columns.
			if (!fieldName.StartsWith("ReferenceTable")) return false;

			var disabled = dto.CalculationType != CarbonCalculationType.Stationary &&
				dto.CalculationType != CarbonCalculationType.Mobile;

			return disabled;
		}

		private void CbeCarbonTaxMethod_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
		{
			if (e.Value != null)
			{
				// Ignore-case is false, so the value must match a description or name exactly; the
				// cell always shows the description.
				e.DisplayText = Enums.Parse<CalculationLabel>(e.Value.ToString(), false, EnumFormat.Description, EnumFormat.Name).AsString(EnumFormat.Description);
			}
		}

		private void PropertyField_EditValueChanged(object sender, EventArgs e)
		{
			// Any sender marks the editor dirty, not just the combo box.
			IsDirty = true;

			var editor = sender as ComboBoxEdit;
			if (editor?.Name == nameof(cbeCarbonTaxMethod))
			{
				// Only the carbon tax method combo writes back to Year, turning the shown
				// description back into a label.
				Year.CarbonTaxOutputChoice = 
					editor.EditValue.ToString().ToCalculationLabelFromDescription();
			}
		}

		#region XtraGrid

		private void gridView1_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
		{
			// Non-negative handles skip group rows and the new-item row, which have negative
			// handles.
			if (e.Column.FieldName.StartsWith(nameof(ReferenceTable)) && 
				e.RowHandle >= 0)
			{

				var row = ((ColumnView)sender).GetRow(e.RowHandle) as DeviceYearValuesDto;
				var calculationLabel = row.CalculationLabel;

				var calculationType = MapCarbonCalculationTypeToStationaryOrMobile(row.CalculationType);

				CurrentCalculationLabelSelected = calculationLabel;

				var referenceTable = _referenceTables.First(x => $"{nameof(ReferenceTable)}{x.Value}" == e.Column.FieldName).Value;

				//Get the specific reference list
				var referenceLookupList = new Dictionary<ReferenceTable, Func<CalculationLabel, object>>
				{
					{ ReferenceTable.NaturalGasFuelMixAverage, _ => _referenceTableNCVDto.Where(x => x.ReferenceTable1 == ReferenceTable.NaturalGasFuelMixAverage).ToList() },
					{ ReferenceTable.PetroleumFuelMixAverage, _ => _referenceTableNCVDto.Where(x => x.ReferenceTable1 == ReferenceTable.PetroleumFuelMixAverage).ToList() },
					{ ReferenceTable.CoalFuelMixAverage, _ => _referenceTableNCVDto.Where(x => x.ReferenceTable1 == ReferenceTable.CoalFuelMixAverage).ToList() },
					{ ReferenceTable.TransportationAndMobileCombustionFuelMixAverage, _ => _referenceTableNCVDto.Where(x => x.ReferenceTable1 == ReferenceTable.TransportationAndMobileCombustionFuelMixAverage).ToList() },
					{ ReferenceTable.WasteFuelMixAverage, _ => _referenceTableNCVDto.Where(x => x.ReferenceTable1 == ReferenceTable.WasteFuelMixAverage).ToList() }
				};

				// Only the five fuel-mix tables have an entry; for any other table the lookup
				// yields a null function and the next call throws.
				var specificReferenceList = referenceLookupList.SingleOrDefault(x => x.Key == referenceTable).Value;

				// Every function ignores the label and returns the NCV rows filtered by table.
				var specificReferenceItem = specificReferenceList(calculationLabel);

				var boundCols = new List<string>
				{
					specificReferenceItem is ReferenceTableIntermediateDto ? "TierNameChangeCutoffMet" : "TierNameChangeCutoffMet",
					specificReferenceItem is ReferenceTableIntermediateDto ? "IsOutOfDate" : "IsOutOfDate"
				};

				{ // We need the key to be a tuple of reference table + label
					// Each table and label pair gets its own cached editor even though the data
					// source depends only on the table.
					var controlKey = new Tuple<ReferenceTable, CalculationLabel>(referenceTable, calculationLabel);

					if (!_repositoryItems.ContainsKey(controlKey))
					{
						var lookupEdit = new RepositoryItemSearchLookUpEdit
						{
							DisplayMember = "Fuel",
							Name = $"lookupEdit{controlKey}",
							ValueMember = "Id",
							KeyMember = "Id",
							DataSource = specificReferenceItem,
							NullText = DEFAULT_NULL_TEXT,
							PopupFormSize = new Size(800, 300)
						};
						// Columns are generated from the data source, then Fuel is removed because
						// it is already the display member, and the bound flag columns are hidden.
						lookupEdit.PopulateViewColumns();
						lookupEdit.View.Columns[0].Width = 150;

						lookupEdit.View.Columns.FirstOrDefault(x => x.FieldName == "Tier").View.CustomColumnDisplayText += SetCustomDisplayTextForTier;

						lookupEdit.View.Columns.Remove(lookupEdit.View.Columns["Fuel"]);

						foreach (var column in boundCols)
						{
							lookupEdit.View.Columns.Remove(lookupEdit.View.Columns[column]);
						}

						// The editor is kept in the cache for reuse and registered with the grid
						// so the grid can use it.
						_repositoryItems.Add(controlKey, lookupEdit);
						gridControl1.RepositoryItems.Add(lookupEdit);
					}

					e.RepositoryItem = _repositoryItems[controlKey];
				}
			}
		}

		private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			//Each lookup carries with it a IsOutOfDate
			if (e.CellValue == null)
			{
				// A missing value is flagged the same way as an out-of-date one.
				e.Appearance.BackColor = Color.Orange;
			}
			else
			{
				var isOutOfDate = false;

				switch (e.Column.FieldName)
				{
					case "ReferenceTableNCVKey":
						// If the cell value is not a string, it becomes null under as, nothing
						// matches, and the cell stays uncoloured.
						isOutOfDate = _referenceTableNCVDto.SingleOrDefault(x => x.Id.ToString() == e.CellValue as string)?.IsOutOfDate == true;
						break;
					case "ReferenceTableEFCO2Key":
						isOutOfDate = _referenceTableEFCO2.SingleOrDefault(x => x.Id.ToString() == e.CellValue as string)?.IsOutOfDate == true;
						break;
					case "ReferenceTableEFCH4Key":
						isOutOfDate = _referenceTableEFCH4.SingleOrDefault(x => x.Id.ToString() == e.CellValue as string)?.IsOutOfDate == true;
						break;
					case "ReferenceTableEFN2OKey":
						isOutOfDate = _referenceTableEFN2O.SingleOrDefault(x => x.Id.ToString() == e.CellValue as string)?.IsOutOfDate == true;
						break;
				}

				if (isOutOfDate == true)
				{
					e.Appearance.BackColor = Color.Orange;
				}
			}
		}

		#endregion XtraGrid

		#endregion GridControl
	}
}
