/*
 * Shows and edits a grid of DeviceYearValuesDto rows whose columns with field names starting
 * "ReferenceTable" hold integer ids into four reference lists. _referenceTables maps each such
 * column's field name to a ReferenceTable. Editing is allowed only for rows of the non-biogenic
 * mobile or stationary calculation types. Other rows show "Not applicable" and are disabled, and
 * the display-text and disabled-cell handlers share ShouldCellBeDisabled so both agree. Search
 * lookup editors are built on demand and cached in _repositoryItems per table and calculation
 * label. PropertyField_EditValueChanged marks the editor dirty.
 */
using DevExpress.Utils;
using DevExpress.Utils.Zip;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using EnumsNET;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RenveFen.CarbonX.Extensions;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.FormsManager;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Generic;

namespace RenveFen.CarbonX
{
    public partial class TaxYearEditor : XtraUserControl, IEditorControl
    {
        private void gridView1_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // The disabled check runs first, so a blocked cell never reaches the id lookup below.
            if (ShouldCellBeDisabled(e.Column.FieldName, gridView1.GetRow(gridView1.GetRowHandle(e.ListSourceRowIndex)) as DeviceYearValuesDto))
            {
                e.DisplayText = "Not applicable";
                return;
            }

            // Filled only when the grid produced no text for a non-null value. First throws if the
            // column's field name has no _referenceTables entry. The value must parse as an int.
            if (string.IsNullOrWhiteSpace(e.DisplayText) && e.Value != null)
            {
                var referenceTable = _referenceTables.First(x => x.Name == e.Column.FieldName).Value;
                e.DisplayText = GetReferenceTableItem(referenceTable, int.Parse(e.Value.ToString()));
            }
        }
       
        private void gridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
        }

        private void disabledCellEvents1_ProcessingCell(object sender, DevExpress.Utils.Behaviors.Common.ProcessCellEventArgs e)
        {
            var view = e.Source as GridView;
            var row = view.GetRow(view.GetRowHandle(e.RecordId)) as DeviceYearValuesDto;
            // Uses the same rule as the displayed text, so every cell labelled "Not applicable" is
            // also blocked from editing.
            e.Disabled = ShouldCellBeDisabled(e.FieldName, row);
        }

        private bool ShouldCellBeDisabled(string fieldName, DeviceYearValuesDto dto)
        {               
            // True only for ReferenceTable columns on rows of other calculation types. For
            // example, a NonBiogenicMobile row stays editable, while any other type is disabled.
            // Columns not starting with "ReferenceTable" are never disabled.
            return fieldName.StartsWith("ReferenceTable") && (dto.CalculationType != CarbonCalculationType.NonBiogenicMobile && dto.CalculationType != CarbonCalculationType.NonBiogenicStationary);

        }

        private void PropertyField_EditValueChanged(object sender, EventArgs e)
        {
            // Any change from any wired editor sets IsDirty, even when it is not the combo below.
            IsDirty = true;

            var editor = sender as ComboBoxEdit;
            if (editor != null)
            {
                //handle combobox values
                if (editor.Name == "cbeCarbonTaxMethod")
                    Year.CarbonTaxOutputChoice = editor.EditValue.ToString().ToCalculationLabelFromDescription();
            }
        }
        
        private void gridView1_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Negative handles (such as group or new-item rows) and non-reference columns keep the
            // grid's default editor.
            if (!e.Column.FieldName.StartsWith("ReferenceTable") || e.RowHandle < 0)
                return;
            var row = ((GridView)sender).GetRow(e.RowHandle) as DeviceYearValuesDto;
            var calculationLabel = row.CalculationLabel;
            var calculationType = MapCarbonCalculationTypeToStationaryOrMobile(row.CalculationType);
            var referenceTable = _referenceTables.First(x => x.Name == e.Column.FieldName).Value;
            // Group has no list of its own: rows labelled FCL pick from the NCV list and all other
            // labels pick from the EFCO2 list.
            var valueSources = new Dictionary<ReferenceTable, Func<CalculationLabel, object>>
            {
                { ReferenceTable.NCV,    cl => _referenceTableNCVDto },
                { ReferenceTable.EFCH4,  cl => _referenceTableEFCH4 },
                { ReferenceTable.EFCO2,  cl => _referenceTableEFCO2 },
                { ReferenceTable.EFN2O,  cl => _referenceTableEFN2O },
                { ReferenceTable.Group,  cl => cl == CalculationLabel.FCL ? (object)_referenceTableNCVDto : _referenceTableEFCO2 }
            };

            // The cache key pairs the table with the label because a Group editor's data source
            // depends on the label.
            var key = new Tuple<ReferenceTable, CalculationLabel>(referenceTable, calculationLabel);

            if (!_repositoryItems.ContainsKey(key))
            {
                var lookupEdit = new RepositoryItemSearchLookUpEdit
                {
                    DisplayMember = "Fuel",
                    Name = $"lookupEdit{key}",
                    ValueMember   = "Id",
                    KeyMember     = "Id",
                    DataSource    = valueSources.SingleOrDefault(x => x.Key == referenceTable).Value(calculationLabel),
                    NullText      = "Please select a value...",
                    PopupFormSize = new Size(800, 300)
                };

                // Builds the popup columns from the data source; the first is then widened and the
                // "Fuel" column dropped from the popup view.
                lookupEdit.PopulateViewColumns();

                lookupEdit.View.Columns[0].Width = 150;
                
                lookupEdit.View.Columns.Remove(lookupEdit.View.Columns["Fuel"]);

                _repositoryItems.Add(key, lookupEdit);

                // Registering the item with the grid control lets the grid own it alongside its
                // other repository items.
                gridControl1.RepositoryItems.Add(lookupEdit);
            }

            e.RepositoryItem = _repositoryItems[key];
        }

        /// <summary>
        /// Turns a stored id into its Fuel name. An unknown id and every Group or other table fall
        /// back to the placeholder text, and duplicate ids make SingleOrDefault throw.
        /// </summary>
        private string GetReferenceTableItem(ReferenceTable referenceTable, int id)
        {
            switch (referenceTable)
            {
                case ReferenceTable.NCV:
                    return _referenceTableNCVDto.SingleOrDefault(x => x.Id == id)?.Fuel ?? "Please select a value...";

                case ReferenceTable.EFCH4:
                    return _referenceTableEFCH4.SingleOrDefault(x => x.Id == id)?.Fuel ?? "Please select a value...";

                case ReferenceTable.EFCO2:
                    return _referenceTableEFCO2.SingleOrDefault(x => x.Id == id)?.Fuel ?? "Please select a value...";

                case ReferenceTable.EFN2O:
                    return _referenceTableEFN2O.SingleOrDefault(x => x.Id == id)?.Fuel ?? "Please select a value...";
                case ReferenceTable.Group:
                    return "Please select a value...";

                default:
                    return "Please select a value...";
            }
        }

        private static StationaryOrMobile MapCarbonCalculationTypeToStationaryOrMobile(CarbonCalculationType calcType)
        {
            // NonBiogenicStationary maps to Stationary, NonBiogenicMobile to Mobile, and every
            // other type to Both.
            switch (calcType)
            {
                case CarbonCalculationType.NonBiogenicStationary:
                    return StationaryOrMobile.Stationary;

                case CarbonCalculationType.NonBiogenicMobile:
                    return StationaryOrMobile.Mobile;

                default:                   
                    return StationaryOrMobile.Both;
            }
        }
                
        private void gridView1_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Matches by caption rather than field name, so only columns captioned "NCV" or
            // starting with "EF" get the extra menu item.
            if (e.HitInfo.InRowCell && (e.HitInfo.Column.Caption == "NCV" || e.HitInfo.Column.Caption.StartsWith("EF")))
            {
                e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Try to find matching data for other columns...", (o, args) => { }));
            }
        }
    }
}
