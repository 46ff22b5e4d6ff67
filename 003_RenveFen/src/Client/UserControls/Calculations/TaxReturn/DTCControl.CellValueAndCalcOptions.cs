/*
 * Turns edits in the dgvDTC grid into XmlDataGridMultiplePaste records and saves them. A data cell
 * edit builds a record that depends on the currency mode, and a description edit builds a
 * description record. Each record is stored on the event args and added to a local list. Unless
 * the edit is part of a multi-cell paste, the list is sent through
 * OneClickDataGridMultiplePasteApi, after which the lists and grid are reloaded. The remaining
 * members return the stored calc options, the selection and trial-balance availability, and
 * release designer components.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Data.CalculationGroup;

namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
    public partial class DTCControl : Base.MappableControl
    {
        /// <summary>
        /// Any exception, including a failed cast of the cell tag or value, or a missing row tag,
        /// is caught below, reported, and followed by a full reload of the grid.
        /// </summary>
        private void dgvDTC_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                var updatevalues = new List<XmlDataGridMultiplePaste>();
                var cc = new CalculationControlNames { controlType = "TR_CTC" };
                var allFieldNames = new List<string>();
                // While the grid reports Redrawing, the change is ignored completely, so no record
                // is built and nothing is saved or reloaded.
                if (dgvDTC.Redrawing) return;
                var cell = dgvDTC.Rows[e.RowIndex].Cells[e.ColumnIndex];
                var cellTag = (CellTag)cell.Tag;

                // Row.LocalData may hold a DTCInfo under "DTInfo" and a CalculationGroup under
                // "CalculationGroup". Either can stay null when the key is absent or holds another
                // type.
                var row = dgvDTC.Rows[e.RowIndex].Tag as Row;
                DTCInfo DTInfo = null;
                if (row.LocalData.ContainsKey("DTInfo"))
                    DTInfo = row.LocalData["DTInfo"] as DTCInfo;

                var calculationgroup = (CalculationGroup) null;
                if (row.LocalData.ContainsKey("CalculationGroup"))
                    calculationgroup = row.LocalData["CalculationGroup"] as CalculationGroup;

                var stagingvaluechanged = false;

                if (cellTag.CellType == CellType.Data)
                {
                    // Data edits on rows without a populated DTCInfo are dropped here, before any
                    // save or reload.
                    if (DTInfo == null) return;
                    if (!DTInfo.IsPopulated) return;

                    if (_showFC) // If showing financial currency capture these values
                    {
                        var currentODTFC = DTInfo.FCClosingCA;
                        var currentODTFCChange = false;

                        
                        // In financial currency mode, only the ClosingCA column produces a record.
                        // Edits to other columns leave the list empty, but the empty list is still
                        // sent and the grid reloaded when this is not a multi-cell paste.
                        if (dgvDTC.Columns[e.ColumnIndex].Name == "ClosingCA")
                        {
                            // Unboxing cast: it throws unless the cell holds a boxed decimal, so a
                            // null value goes to the catch block.
                            currentODTFC = (decimal)cell.Value;
                            currentODTFCChange = true;
                        }

                        if (currentODTFCChange)
                        {
                            var updateValue = e.ValueToUpdate;

                            // The financial currency record carries TaxYearID rather than
                            // CalcHeaderID, zero ODT and CTB, empty journal names and control type
                            // "DTC".
                            var macrovalue = new XmlDataGridMultiplePaste
                            {
                                TaxYearID = CurrentTRYearID,
                                IsFC = _showFC,
                                CalculationItemID = cellTag.ItemID.Value,
                                ODT = 0,
                                CCA = currentODTFC,
                                CTB = 0,
                                JournalName = string.Empty,
                                DRJournal = string.Empty,
                                CRJournal = string.Empty,
                                CellType = CellType.Data,
                                ControlType = "DTC"
                            };
                            e.ValueToUpdate = macrovalue;
                            updatevalues.Add(e.ValueToUpdate);
                        }
                        
                    }
                    else
                    {


                        // Both values start from the stored ones, so the column that was not
                        // edited keeps its current value in the record.
                        var currentODTInclusion = DTInfo.ClosingCA;
                        var currentTBInclusion = DTInfo.ClosingTB;
                        var currentODTInclusionChange = false;

                        switch (dgvDTC.Columns[e.ColumnIndex].Name)
                        {
                            case "ClosingCA":
                                currentODTInclusion = (decimal)cell.Value;
                                currentODTInclusionChange = true;
                                break;
                            case "ClosingTB":
                                currentTBInclusion = (decimal)cell.Value;
                                currentODTInclusionChange = true;
                                break;
                        }

                        if (currentODTInclusionChange)
                        {
                            // previousDT is taken before the new values are written into DTInfo,
                            // so it reflects the old ClosingCA and ClosingTB at the current
                            // ClosingRate.
                            var previousDT = DTCInfo.GetDT(DTInfo.ClosingCA, DTInfo.ClosingTB, DTInfo.ClosingRate);
                            // DTInfo is changed in memory before the journal dialog runs. A cancel
                            // therefore relies on LoadLists and PopulateGrid to discard the
                            // change.
                            DTInfo.ClosingCA = currentODTInclusion;
                            DTInfo.ClosingTB = currentTBInclusion;
                            var dtChange = DTCInfo.GetDT(DTInfo.ClosingCA, DTInfo.ClosingTB, DTInfo.ClosingRate) -
                                           previousDT;
                            
                            
                            var JournalName  = "Deferred tax - standing journal";
                            var DRJournalName = "Deferred tax balance sheet";
                            var CRJournalName = "Deferred tax income statement";
                            
                            // A non-empty default journal replaces only the credit journal name.
                            // It also means the dialog below is skipped.
                            if (!string.IsNullOrEmpty(DTInfo.DefaultJournal))
                                CRJournalName = DTInfo.DefaultJournal;

                            // The DTC_A and DTC_B calculation groups never ask for journal
                            // details; the others ask when the row has no default journal.
                            if (calculationgroup.Code != "DTC_A" && calculationgroup.Code != "DTC_B" && string.IsNullOrEmpty(DTInfo.DefaultJournal))
                            {
                                var frm = new DTCNewJournalDetails();
                                frm.SetName(JournalName);
                                frm.SetDebitJournal(DRJournalName);
                                frm.SetCreditJournal(CRJournalName);
                                // If the dialog is not confirmed with OK, the grid is rebuilt from
                                // the lists and nothing is saved.
                                if (frm.ShowDialog(this) != DialogResult.OK)
                                {
                                    LoadLists();
                                    PopulateGrid(true);
                                    return;
                                }

                                // Names confirmed in the dialog override the defaults, including a
                                // credit journal already set from DefaultJournal.
                                JournalName = frm.JournalName;
                                DRJournalName = frm.DRDisplayText;
                                CRJournalName = frm.CRDisplayText;
                            }
                            
                            // The ODT field receives the value before the edit, while CCA and CTB
                            // receive the edited pair.
                            var macrovalue = new XmlDataGridMultiplePaste
                            {
                                CalcHeaderID = ThisCalculation.ID,
                                IsFC = _showFC,
                                CalculationItemID = cellTag.ItemID.Value,
                                ODT = previousDT,
                                CCA = currentODTInclusion,
                                CTB = currentTBInclusion,
                                JournalName = JournalName,
                                DRJournal = DRJournalName,
                                CRJournal = CRJournalName,
                                CellType = CellType.Data,
                                ControlType = "TR_DTC"
                            };
                            e.ValueToUpdate = macrovalue;
                            updatevalues.Add(e.ValueToUpdate);

                            
                        }

                    }
                    
                }
                else if (cellTag.CellType == CellType.Description)
                {
                    // A null or empty description produces no record, so only non-empty text is
                    // saved.
                    if ((cell.Value != null) && (!string.IsNullOrEmpty(cell.Value.ToString())))
                    {
                        // The row's CalculationItem value goes to TemplateCalculationID, while the
                        // cell tag's ItemID identifies the item being changed.
                        var macrovalue = new XmlDataGridMultiplePaste
                        {
                            TaxYearID = CalculationID,
                            CalculationItemID = cellTag.ItemID.Value,
                            TemplateCalculationID = row.CalculationItem.Value,
                            CellDisplaytext = cell.Value.ToString(),
                            CellType = CellType.Description,
                            ControlType = "TR_DTC"
                        };
                        e.ValueToUpdate = macrovalue;
                        updatevalues.Add(e.ValueToUpdate);
                    }
                }

                // For a multi-cell paste, only e.ValueToUpdate is set here. No save, reload or
                // refresh happens in this handler.
                if (!e.MultiplePasteCells)
                {
                    var macropaste = new OneClickDataGridMultiplePasteApi();
                    // The whole list is saved in one call with LockInfo. The lists, grid and
                    // refresh for Identity then follow in that order.
                    macropaste.UpDateCellValuesChanges(updatevalues, LockInfo);

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported at Medium severity. The grid is then rebuilt so it does not
                // show values that were never saved.
                Program.HandleError(ex, Program.Severity.Medium, null);
                LoadLists();
                PopulateGrid(true);
            }
        }

        private void dgvDTC_SelectionChanged(object sender, EventArgs e)
        {
            // Every selection change in dgvDTC passes the grid to SetNumOp.
            SetNumOp(dgvDTC);
        }

        public override RenveFen.Data.CalcOptions.GeneralCalcOptions GetCalcOptions()
        {
            return ThisCalcOptions;
        }

        public override CalculationSelection GetCalculationTypeSelection()
        {
            return CurrentCalculationType;
        }

        public override bool HasTrialBalance()
        {
            // Trial-balance availability comes straight from the TBAvailable flag of the stored
            // calc options.
            return ThisCalcOptions.TBAvailable;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer component container is disposed only on an explicit dispose call and
            // when it exists. The base class always gets its Dispose call.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #endregion


    }
}
