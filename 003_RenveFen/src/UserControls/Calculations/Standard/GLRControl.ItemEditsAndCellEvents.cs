/*
 * Handles the right-click actions on mapped amount cells of the GLR grid (unmap, swap sign, set
 * percentage), updates toolbar state when the current cell moves, opens the mapped workbook cell
 * on double-click, and commits checkbox edits at once. The three menu handlers follow one path:
 * take the CellTag of the current cell and the GLRInfo from the row's LocalData, turn the column
 * name and _showFC into a column code, look up the mapping with
 * ThisWorksheetMappings.SelectDetail, and post a server call carrying LockInfo. After the call
 * they reload the lists, rebuild the grid and refresh this control. Any exception is passed to
 * Program.HandleError.
 */
using DevExpress.XtraGrid.Views.Base;

using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MoreLinq;
using Newtonsoft.Json;
using NJsonSchema;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.JsonSchemas;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Converters;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Objects;

using static RenveFen.Data.Enums.General;
using static RenveFen.PublicEnums;

namespace RenveFen.UserControls.Calculations.Standard {
    public partial class GLRControl : Base.MappableControl {
        #region Menu Handlers

        /// <summary>
        /// Deletes the mapping behind the current amount cell on the server, then rebuilds the grid
        /// so the cell no longer shows as mapped.
        /// </summary>
        private void UnmapItem_Click(object sender, EventArgs e) {
            try {
                var activeCell = dgvGLR.CurrentCell;
                // Cells whose Tag is not a CellTag (headers, plain text) make the click do
                // nothing.
                if (activeCell.Tag is CellTag cellTag) {
                    var gridRow = dgvGLR.CurrentRow.Tag as Row;
                    GLRInfo lineInfo = null;
                    if (gridRow.LocalData.ContainsKey("GLRInfo")) {
                        lineInfo = gridRow.LocalData["GLRInfo"] as GLRInfo;
                    }
                    // A row without populated GLRInfo is not an account line, so no mapping is
                    // looked up and the map menu item is disabled instead.
                    if (!(lineInfo is null) && lineInfo.IsPopulated) {
                        // A tag with no ItemID is looked up as item 0.
                        var itemID = cellTag.ItemID ?? 0;
                        string colCode = string.Empty;

                        // _showFC switches to the foreign-currency codes, so RenveFenAmount gives
                        // "FT" when it is set and "T" when it is not. Any other column leaves
                        // colCode empty.
                        if (_showFC) {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "FO";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "FT";
                                    break;
                                default:
                                    break;
                            }
                        } else {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "O";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "T";
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The lookup key is the section "GLR", the column code and the item, so
                        // each amount column of a line has its own mapping.
                        var map = ThisWorksheetMappings.SelectDetail("GLR", colCode, itemID);

                        Utils.ServerPostCall<string>("Workbook/DeleteMapping", new() {
                            { "MappingID", map.ID },
                            { "LockInfo", LockInfo }
                        });

                        // Tells other open views to reload mappings for this calculation type and
                        // ID, because they may still show the deleted link.
                        Program.DoRefresh(new RefreshData("GLREditor-UnmapItem") {
                            "UPDATE-MAPPINGS",
                            { "CalculationType", CalculationType },
                            { "CalculationID", CalculationID.ToString() }
                        });

                        // Lists are reloaded before PopulateGrid so the rebuilt grid reads the new
                        // mapping set.
                        LoadLists();
                        PopulateGrid();
                        Program.DoRefresh(Identity);
                    } else {
                        _MapItem.Enabled = false;
                    }
                }
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Asks the server to flip the sign of the mapping behind the current amount cell. The cell
        /// lookup and column-code logic match UnmapItem_Click, but no cross-view mapping refresh is
        /// sent.
        /// </summary>
        private void SwapSign_Click(object sender, EventArgs e) {
            try {
                var activeCell = dgvGLR.CurrentCell;
                if (activeCell.Tag is CellTag cellTag) {
                    var gridRow = dgvGLR.CurrentRow.Tag as Row;
                    GLRInfo lineInfo = null;
                    if (gridRow.LocalData.ContainsKey("GLRInfo")) {
                        lineInfo = gridRow.LocalData["GLRInfo"] as GLRInfo;
                    }
                    if (!(lineInfo is null) && lineInfo.IsPopulated) {
                        var itemID = cellTag.ItemID ?? 0;
                        string colCode = string.Empty;

                        if (_showFC) {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "FO";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "FT";
                                    break;
                                default:
                                    break;
                            }
                        } else {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "O";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "T";
                                    break;
                                default:
                                    break;
                            }
                        }
                        var map = ThisWorksheetMappings.SelectDetail("GLR", colCode, itemID);

                        Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new() {
                            { "MappingID", map.ID },
                            { "LockInfo", LockInfo }
                        });

                        LoadLists();
                        PopulateGrid();
                        Program.DoRefresh(Identity);
                    } else {
                        _MapItem.Enabled = false;
                    }
                }
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Lets the user edit the percentage of the mapping behind the current amount cell through
        /// a dialog, then saves it on the server.
        /// </summary>
        private void SetPercentage_Click(object sender, EventArgs e) {
            try {
                var activeCell = dgvGLR.CurrentCell;
                if (activeCell.Tag is CellTag cellTag) {
                    var gridRow = dgvGLR.CurrentRow.Tag as Row;
                    GLRInfo lineInfo = null;
                    if (gridRow.LocalData.ContainsKey("GLRInfo")) {
                        lineInfo = gridRow.LocalData["GLRInfo"] as GLRInfo;
                    }
                    if (!(lineInfo is null) && lineInfo.IsPopulated) {
                        var itemID = cellTag.ItemID ?? 0;
                        string colCode = string.Empty;

                        if (_showFC) {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "FO";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "FT";
                                    break;
                                default:
                                    break;
                            }
                        } else {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "O";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "T";
                                    break;
                                default:
                                    break;
                            }
                        }
                        var map = ThisWorksheetMappings.SelectDetail("GLR", colCode, itemID);

                        // The dialog opens with the mapping's current percentage, so confirming it
                        // unchanged posts the same value back.
                        MappingPercentage mapPercentage = new() {
                            Percentage = map.Percentage
                        };

                        // Cancelling leaves before any server call or grid reload, so nothing
                        // changes.
                        if (mapPercentage.ShowDialog(this) != DialogResult.OK) {
                            return;
                        }

                        // The value sent is the one read back from the dialog after OK, not the
                        // value stored in the mapping.
                        Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new() {
                            { "MappingID", map.ID },
                            { "Percentage", mapPercentage.Percentage },
                            { "LockInfo", LockInfo }
                        });

                        LoadLists();
                        PopulateGrid();
                        Program.DoRefresh(Identity);
                    } else {
                        _MapItem.Enabled = false;
                    }
                }
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        #endregion // Menu Handlers

        /// <summary>
        /// Returns true only when the key exists, its schema object is not null, and the schema it
        /// produces has at least one property. An "accounts" schema with no properties therefore
        /// hides the additional-data button.
        /// </summary>
        private bool HasAdditionalDataSchema(string key) {
            return _schemas.ContainsKey(key) && _schemas[key] != null &&
                   _schemas[key].GetSchema().Properties.Any();
        }

        /// <summary>
        /// Rebuilds the toolbar for the newly selected row. Every row button is first disabled and
        /// the additional-data button hidden, then each is turned back on from that row's LocalData
        /// flags, so no state carries over from the previous row.
        /// </summary>
        private void dgvGLR_CurrentCellChanged(object sender, EventArgs e) {
            try {
                // Skipped while the grid is redrawing, because rows and tags may be only partly
                // built then.
                if (!dgvGLR.Redrawing) {
                    btnDelete.Enabled = false;
                    btnUp.Enabled = false;
                    btnDown.Enabled = false;
                    btnSwap.Enabled = false;

                    // A read-only control hides Add and Delete. The Enabled flags below are still
                    // set but have no visible effect.
                    if (!Editable) {
                        btnAddNew.Visible = false;
                        btnDelete.Visible = false;
                    }

                    tsbAdditionalData.Visible = false;

                    var gridRow = dgvGLR.CurrentRow.Tag as Row;

                    // Journal data is checked first. A populated journal row with a
                    // "journalsCredit" schema shows the button with the journal caption.
                    if (gridRow.LocalData.ContainsKey("GLRJournalInfo")) {
                        if (gridRow.LocalData["GLRJournalInfo"] is GLRJournalInfo glrJournalInfo
                            && glrJournalInfo.IsPopulated
                            && HasAdditionalDataSchema("journalsCredit")) {
                            tsbAdditionalData.Visible = true;
                            tsbAdditionalData.Text = "Additional Journal data...";
                        } else {
                            tsbAdditionalData.Visible = false;
                        }
                    }

                    // Account data is tried only if the journal check did not already show the
                    // button. A row with both populated journal info and populated GLR info, and
                    // both schemas, gets the journal caption.
                    if (gridRow.LocalData.ContainsKey("GLRInfo") && !tsbAdditionalData.Visible) {
                        if (gridRow.LocalData["GLRInfo"] is GLRInfo glrInfo
                            && glrInfo.IsPopulated
                            && HasAdditionalDataSchema("accounts")) {
                            tsbAdditionalData.Visible = true;
                            tsbAdditionalData.Text = "Additional Account data...";
                        } else {
                            tsbAdditionalData.Visible = false;
                        }
                    }

                    AddDelete addDelete = null;
                    if (gridRow.LocalData.ContainsKey("AddDelete")) {
                        addDelete = gridRow.LocalData["AddDelete"] as AddDelete;
                    }
                    // Delete is enabled only when the row carries populated AddDelete info and its
                    // Delete flag is set.
                    if (addDelete is not null && addDelete.IsPopulated && addDelete.Delete) {
                        btnDelete.Enabled = true;
                    }

                    Move move = null;
                    if (gridRow.LocalData.ContainsKey("Move")) {
                        move = gridRow.LocalData["Move"] as Move;
                    }
                    // Up, Down and Swap are each enabled on their own flag, so a first row can
                    // allow Down without Up.
                    if (move is not null && move.IsPopulated) {
                        if (move.Up) { btnUp.Enabled = true; }
                        if (move.Down) { btnDown.Enabled = true; }
                        if (move.Swap) { btnSwap.Enabled = true; }
                    }
                }
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Opens the workbook at the cell that a PA-mapped amount cell points to. Other cell types
        /// ignore the double-click.
        /// </summary>
        private void dgvGLR_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            try {
                var activeCell = dgvGLR.CurrentCell;
                if (activeCell.Tag is CellTag cellTag && cellTag.CellType == CellType.PAMapped) {
                    var gridRow = dgvGLR.CurrentRow.Tag as Row;
                    GLRInfo lineInfo = null;
                    if (gridRow.LocalData.ContainsKey("GLRInfo")) {
                        lineInfo = gridRow.LocalData["GLRInfo"] as GLRInfo;
                    }
                    if (!(lineInfo is null) && lineInfo.IsPopulated) {
                        var itemID = cellTag.ItemID ?? 0;
                        string colCode = string.Empty;

                        if (_showFC) {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "FO";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "FT";
                                    break;
                                default:
                                    break;
                            }
                        } else {
                            switch (dgvGLR.Columns[activeCell.ColumnIndex].Name) {
                                case "OriginalAmount":
                                    colCode = "O";
                                    break;
                                case "RenveFenAmount":
                                    colCode = "T";
                                    break;
                                default:
                                    break;
                            }
                        }
                        var mapping = ThisWorksheetMappings.SelectDetail("GLR", colCode, itemID);
                        // Nothing opens unless the mapping lookup returned a populated record.
                        if (mapping.IsPopulated) {
                            // The target is the first worksheet cell whose ItemID equals the
                            // mapping's PADetailItemID. If no cell matches, the double-click does
                            // nothing.
                            var target = ThisWorksheetCells.Where(i => i.ItemID == mapping.PADetailItemID)
                                                           .FirstOrDefault();
                            if (!(target is null) && target.IsPopulated) {
                                // Opens the workbook for the current company, tax period and lock,
                                // positioned at the target's sheet location.
                                Program.MainTCForm.ShowWorkbook(CurrentCompanyID,
                                                                CurrentTaxPeriodID,
                                                                ThisLock.ID,
                                                                target.SheetLocation);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// A DataGridView keeps a checkbox change pending until the cell loses focus, so committing
        /// here makes each tick take effect as soon as it is clicked.
        /// </summary>
        private void dgvGLR_CurrentCellDirtyStateChanged(object sender, EventArgs e) {
            try {
                if (!dgvGLR.Redrawing) {
                    // The direct cast throws if the Tag holds another type, and that exception
                    // goes to HandleError. A null Tag gets through the cast and is filtered by the
                    // next check.
                    var cell = (CellTag)dgvGLR.CurrentCell.Tag;
                    if (cell is not null && cell.CellType == CellType.CheckBox) {
                        if (dgvGLR.IsCurrentCellDirty) {
                            dgvGLR.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        }
                    }
                }
            } catch (Exception ex) {
                Program.HandleError(ex);
            }
        }
    }
}
