using DevExpress.Data.Browsing;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraEditors;
using DevExpress.XtraPivotGrid;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Enums;
using RenveFen.Extensions;
using RenveFen.Helpers;
using RenveFen.Logic.Services;
using RenveFen.Tracer.Serilog.Adapters;
using Color = System.Drawing.Color;
using Enum = System.Enum;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Utility = RenveFen.Framework.Constants.Utility;

namespace RenveFen.Forms {
    /// <summary>
    /// The main form of the application containing the docking services and menues
    /// </summary>
    public partial class MainForm : XtraForm {

#region Methods
        // These calls to the active documents cut and paste
        // functions are to handle the context menu clicks
        public void ActiveWorkbookPaste() {
            // With no active workbook the context menu click does nothing.
            if (activeWorkbook != null) {
                activeWorkbook.ClipboardPaste();
            }
        }

        public void ActiveWorkbookCut() {
            if (activeWorkbook != null) {
                activeWorkbook.ClipboardCut();
            }
        }


        /// <summary>
        /// Updates the CurrentGroupFilter while refreshing all linked group filter combo boxes.
        /// </summary>
        /// <param name="comboBox">The group filter combo box</param>
        public void UpdateGroupFilters(ToolStripComboBox comboBox) {
            // Setting a linked box's text may call back into this method; that call finds
            // CurrentGroupFilter already equal and stops.
            if (CurrentGroupFilter != comboBox.Text) {
                CurrentGroupFilter = comboBox.Text;

                // Apply the filter to the other group filter combo boxes
                foreach (ToolStripComboBox item in GroupFiltersLinked) {
                    // AddLinkedGroupFilter accepts anything, so null entries are skipped here.
                    if (item is null == false) {
                        // The box that raised the change already shows the new text.
                        if (!ReferenceEquals(comboBox, item)) {
                            item.Text = comboBox.Text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the <see cref="ToolStripComboBox"/> to a list of group filter combo boxes
        /// to apply the same <see cref="CurrentGroupFilter"/> to as well when the
        /// group filter changes.
        /// </summary>
        /// <param name="comboBox">The group filter combo box</param>
        public void AddLinkedGroupFilter(ToolStripComboBox comboBox) {
            GroupFiltersLinked.Add(comboBox);
        }


        public void RemoveLinkedGroupFilter(ToolStripComboBox comboBox) {
            GroupFiltersLinked.Remove(comboBox);
        }

        /// <summary>
        /// Runs once after a drag resize ends, not on every size step.
        /// </summary>
        private void MainForm_ResizeEnd(object sender, EventArgs e) {
            RefreshWorkbookSize();
        }


        private void tvMain_DocumentAdded(object sender, DocumentEventArgs e) {
            RefreshWorkbookSize();
        }

        // Settings

        // Workbook AutoSave Settings
        public void SetWorkbookManagerAutoSaveSettings(int TimeInterval) {
            // Zero or negative intervals are ignored and the previous interval stays in effect.
            if (TimeInterval > 0) {
                WorkbookManager.AutoSaveInterval = TimeInterval;
            }
        }


        public int GetWorkbookManagerAutoSaveInterval() {
            return WorkbookManager.AutoSaveInterval;
        }


        public void CloseMatchingCalcWindows(string calcType, int calcID) {
            // Matches are collected first and closed afterwards, so the documents collection is
            // not changed while it is being enumerated.
            List<BaseDocument> windowsToClose = new List<BaseDocument>();
            foreach (BaseDocument docChecked in tvMain.Documents) {
                // Documents whose control is not a RefreshControl give null here and are never
                // closed.
                var refreshChecked = docChecked.Control as UserControls.Base.RefreshControl;
                if (refreshChecked is null == false && refreshChecked.CalculationType == calcType && refreshChecked.CalculationID == calcID) {
                    windowsToClose.Add(docChecked);
                }
            }

            foreach (BaseDocument docClose in windowsToClose) {
                tvMain.Controller.Close(docClose);
            }
        }


        protected override void Dispose(bool disposing) {
            // components is null when no designer components were created.
            if (disposing && components is null == false) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
#endregion
    }
}
