/*
 * Tracks whether the tax year being edited has unsaved changes and keeps the ribbon's Save, Reset
 * and Delete buttons in step with that state. A committed grid row marks the editor dirty, and
 * raising the saved or deleted event clears it. Reset asks for confirmation when there are
 * changes, restores Year from YearBeforeEdit, then rebinds the fields and refreshes the buttons.
 * Handlers of ItemSaving can cancel a save through the event args.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using RenveFen.Utilities;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors.Controls;
using RenveFen.Client.UserControls.Generic;

namespace RenveFen.Client.CarbonX
{
    public partial class TaxYearEditor : XtraUserControl, IEditorControl
    {
        #region Methods

        #region Bindings

        /// <summary>
        /// Clears the DataBindings for each field
        /// </summary>
        private void ClearDataBindingsFromFields()
        {
            // Removing every binding lets the fields be bound again. WinForms throws if a second
            // binding is added for a property that is already bound.
            deStartDate.DataBindings.Clear();
            deEndDate.DataBindings.Clear();
            teDescription.DataBindings.Clear();
            spCarbonTaxRate.DataBindings.Clear();
            spTradeExposureAllowance.DataBindings.Clear();
            spBenchmark.DataBindings.Clear();
            spEmissionIntensity.DataBindings.Clear();
            spCarbonBudgetAllowance.DataBindings.Clear();
            spOffsetAllowance.DataBindings.Clear();
            cbeCarbonTaxMethod.DataBindings.Clear();
        }

        private void ResetValues()
        {
            // Year is replaced with a clone rather than YearBeforeEdit itself, so the object
            // edited afterwards is not the snapshot object.
            Year = (Data.DTO.CarbonX.YearDto)YearBeforeEdit.Clone();
        }

        #endregion

        #region Button Visibilty

        /// <summary>
        /// Sets the enabled state of the Save and Delete buttons
        /// </summary>
        public void UpdateButtons()
        {
            // An Id of zero or less marks a year that has not been saved yet. Save is forced on
            // and Delete off because nothing stored exists to delete. For a stored year, Save is
            // left as IsDirty last set it.
            if (Year.Id <= 0)
            {
                // Year does not yet exist
                bbiSave.Enabled = true;
                bbiDelete.Enabled = false;
            }
            else
            {
                bbiDelete.Enabled = true;
            }
        }

        #endregion

        #region Event Handlers

        private void gridView1_ShownEditor(object sender, EventArgs e)
        {
        }

        #endregion

        #endregion

        #region Interface methods and properties 

        public bool IsDirty
        {
            get { return _isDirty; }
            // The setter ties Save and Reset to the flag, so clearing it disables Save even for a
            // new year until UpdateButtons runs.
            private set { _isDirty = value; bbiSave.Enabled = _isDirty; bbiReset.Enabled = _isDirty; }
        }

        public RibbonControl RibbonControl => mainRibbonControl;

        public bool HasSameTarget(IEditorControl genericEditorControl)
        {
            // Two editors match only when both are TaxYearEditor instances whose Year Ids are
            // equal.
            return genericEditorControl is TaxYearEditor genericTaxPayerEditor &&
                genericTaxPayerEditor.Year.Id == Year.Id;
        }

        #region Delete

        private void OnRaiseItemDeleted(ItemDeletedEventArgs<Data.DTO.CarbonX.YearDto> e)
        {
            ItemDeleted?.Invoke(this, e);

            // The flag is cleared after subscribers run, so handlers still see the editor as
            // dirty.
            this.IsDirty = false;
            return;
        }

        #endregion

        #region Reset

        private void bbiReset_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // ContinueIfDirty returns true without prompting when nothing has changed, so a clean
            // editor resets at once.
            if (ContinueIfDirty() == false)
            {
                return;
            }

            ResetValues();

            // Clearing the flag before UpdateButtons matters: the setter disables Save, and
            // UpdateButtons then re-enables it when the year is new.
            IsDirty = false;
            this.BindFields();
            this.UpdateButtons();
        }

        bool ContinueIfDirty()
        {
            if (IsDirty == true)
            {
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Are you sure?", "Reset changes...", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Save

        private void OnRaiseItemSaved(ItemSavedEventArgs e)
        {
            ItemSaved?.Invoke(this, e);

            this.IsDirty = false;
            return;
        }

        private bool OnRaiseItemSaving(ItemSavingEventArgs e)
        {
            // Handlers veto by setting e.Cancel. With no subscribers, Cancel keeps its initial
            // value and the result is returned from that.
            ItemSaving?.Invoke(this, e);

            return !e.Cancel;
        }

        #endregion

        #endregion

        private void gridView1_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
        }

        private void gridView1_RowUpdated(object sender, RowObjectEventArgs e)
        {
            // Any committed grid row marks the editor dirty, which enables Save and Reset.
            this.IsDirty = true;
        }

        private void gridView1_ValidateRow(object sender, ValidateRowEventArgs e)
        {
           
        }
    }
}
