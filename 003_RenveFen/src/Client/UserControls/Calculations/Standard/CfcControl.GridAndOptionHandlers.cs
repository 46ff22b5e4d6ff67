/*
 * Turns edits and option changes in a calculation view into server updates, then reloads and
 * refreshes the display. Edited grid cells become update records keyed by CurrentCalcHeaderId.
 * Exemption flags and foreign company values are posted under the same LockInfo. Each server write
 * is followed by a local reload and a Program.DoRefresh(Identity) call, so other open views see
 * the change. The remaining handlers only change layout or move to a parent view.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CfcControl : CalculationWindowMappableControl
    {
        /// <summary>
        /// Disposes the designer components only on an explicit dispose, then lets the base class
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds one update record from the edited cell, chosen by the cell's CellType tag, and
        /// stores it in e.ValueToUpdate so a multi-cell paste can gather records from many events.
        /// </summary>
        private void dgvCTC_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var dgvOneClick = sender as OneClickEditSpanningDataGridView;

            try
            {
                // Changes raised while the grid reports it is redrawing are ignored, so values
                // written during repopulation are not sent back as user edits.
                if (dgvOneClick.Redrawing) return;

                var multiplePaste = new List<XmlDataGridMultiplePaste>();

                var cell = dgvOneClick.Rows[e.RowIndex].Cells[e.ColumnIndex];
                // Any CellType other than the three below adds nothing, which leaves the list
                // empty.
                var cellTags = (CellTag)cell.Tag;
                switch (cellTags.CellType)
                {
                    #region User Inputted cell

                    // A numeric input is identified by its item ID, so ItemID must have a value
                    // and the cell must hold a decimal.
                    case CellType.UserInputted:
                        e.ValueToUpdate = new XmlDataGridMultiplePaste
                        {
                            CalcHeaderID = CurrentCalcHeaderId,
                            CalculationItemID = cellTags.ItemID.Value,
                            CellValue = (decimal)cell.Value,
                            CellType = cellTags.CellType,
                            ControlType = "CFC",
                        };
                        multiplePaste.Add(e.ValueToUpdate);
                        break;
                    #endregion

                    #region Group cell
                    // Blank group text is skipped; the group ID comes from the row's tag and
                    // becomes 0 when CalculationGroup is null.
                    case CellType.Group:
                        if (!string.IsNullOrEmpty(cell.Value?.ToString()))
                        {
                            var row = dgvCTC.Rows[e.RowIndex].Tag as Row;
                            e.ValueToUpdate = new XmlDataGridMultiplePaste
                            {
                                CalcHeaderID = CurrentCalcHeaderId,
                                GroupID = row.CalculationGroup.GetValueOrDefault(),
                                CellDisplaytext = cell.Value.ToString(),
                                CellType = cellTags.CellType,
                                ControlType = "CTC",
                            };
                            multiplePaste.Add(e.ValueToUpdate);
                        }
                        break;
                    #endregion

                    #region Row key cell
                    // Blank row-key text is skipped; the template ID comes from the row's
                    // CalculationItem and falls back to 0 when it is null.
                    case CellType.RowKey:
                        if (!string.IsNullOrEmpty(cell.Value?.ToString()))
                        {
                            var row = dgvCTC.Rows[e.RowIndex].Tag as Row;
                            e.ValueToUpdate = new XmlDataGridMultiplePaste
                            {
                                CalcHeaderID = CurrentCalcHeaderId,
                                TemplateCalculationID = row.CalculationItem.GetValueOrDefault(),
                                CellDisplaytext = cell.Value.ToString(),
                                CellType = cellTags.CellType,
                                ControlType = "CTC",
                            };
                            multiplePaste.Add(e.ValueToUpdate);
                        }
                        break;
                        #endregion
                }

                // During a multi-cell paste, sending is left to the caller. A single edit is sent
                // at once, lists are reloaded before the grid is rebuilt from them, and then other
                // views are refreshed.
                if (!e.MultiplePasteCells)
                {
                    var pasteApi = new OneClickDataGridMultiplePasteApi();
                    pasteApi.UpDateCellValuesChanges(multiplePaste, LockInfo);

                    LoadLists();
                    PopulateGrid(true);
                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                // After reporting the error, the grid is rebuilt from freshly loaded lists, so it
                // shows stored data rather than the edit that failed.
                Program.HandleError(ex);
                LoadLists();
                PopulateGrid(true);
            }
        }

        /// <summary>
        /// Recomputes SetNumOp for the grid that raised the event whenever its selection moves.
        /// </summary>
        private void dgvCTC_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SetNumOp(sender as OneClickEditSpanningDataGridView);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Shared by the three exemption check boxes. All three states are sent together, so one
        /// call records the full set. No call is made while _loading is true.
        /// </summary>
        private void checkEdit_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_loading)
                {
                    Helpers.Utils.ServerPostCall<string>("CFC/UpdateFBEExemptions", new Dictionary<string, object>
                    {
                        { "CFCCalcId", _thisCfcCalc.ID},
                        { "FBEExemption1", ceFBEExemption1.Checked},
                        { "FBEExemption2", ceFBEExemption2.Checked},
                        { "FBEExemption3", ceFBEExemption3.Checked},
                        { "LockInfo", LockInfo },
                    });

                    // Refreshes this control first, then notifies the program for this Identity.
                    DoRefresh();

                    Program.DoRefresh(Identity);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void sbResetLayout_Click(object sender, EventArgs e)
        {
            try
            {
                // Resizes the layout items to fit their content.
                layoutControl2.BestFit();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void cbHteCalc_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The splitter and the group are shown or hidden together, so the layout never
                // shows one without the other.
                if (cbHteCalc.Checked)
                {
                    splitterItem4.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    lcgHTECalc.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                }
                else
                {
                    splitterItem4.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    lcgHTECalc.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void tsiUseForeignCompanyValues_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the calculation ID and lock info are sent; the values to apply are chosen
                // by the server call.
                Helpers.Utils.ServerPostCall<string>("CFC/UpdateForeignCompanyValues", new Dictionary<string, object>
                    {
                        { "CFCCalcId", _thisCfcCalc.ID},
                        { "LockInfo", LockInfo },
                    });

                DoRefresh();

                Program.DoRefresh(Identity);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void tsbBackToCtc_Click(object sender, EventArgs e)
        {
            try
            {
                // Without a TR year, navigation uses the calculation's parent header ID, which
                // must then have a value; otherwise it goes to the TR view for that year's ID.
                if (_thisTrYear == null)
                    Program.MainTCForm.ShowCTC(ThisCompany.ID, _thisCfcCalc.ParentCalcHeaderId.Value);
                else
                    Program.MainTCForm.ShowTRCTC(ThisCompany.ID, _thisTrYear.ID);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
