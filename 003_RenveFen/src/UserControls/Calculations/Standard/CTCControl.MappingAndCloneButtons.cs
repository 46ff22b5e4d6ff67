/*
 * Handles the CTC calculation screen's toolbar buttons and the grid's right-click menu. Toolbar
 * handlers open dialogs for income categories, mapping lists and company cloning. The context
 * menu's Opening handler decides which mapping and fixed-rebate items are offered for the current
 * worksheet cell. The Map, Unmap and Swap Sign handlers post the change to the server, then reload
 * lists and the grid and raise refreshes through Program. Each handler catches its own exceptions
 * and passes them to Program.HandleError so that a failed call does not escape the event.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Forms.Controls.Objects;
using RenveFen.Forms.Controls.Standard.CellEditors;
using RenveFen.Forms.Dialogs;
using RenveFen.Framework18E.DataInterface;
using RenveFen.Helpers;
using RenveFen.Helpers.Components;
using RenveFen.Helpers.Objects;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Worksheets;
using RenveFen.Forms.Controls.Calculations;
using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
	public partial class CTCControl : MappableControl
	{
		private void selectICsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// The dialog is seeded with the IDs of ThisICs plus company and option flags; its
				// DialogResult is discarded, so nothing here reacts to how it was closed.
				var form = new SelectIncomeCategories()
				{
					CurrentTaxPeriodID = ThisTaxPeriod.ID,
					CurrentCalculationID = this.CurrentCalcHeaderID,
					CurrentCompanyID = this.CurrentCompanyID,
					CurrentIncomeCategories = ThisICs.Select(ic => ic.ID).ToList(),

					CompanyGroups = ThisCompanyGroups,
					CompanyIsDivision = ThisCompany.IsDivision,
					AllowRoyalty = ThisCTCCalcOptions.AllowRoyalty
				};
				_ = form.ShowDialog(this);
			}
			catch (Exception x) { Program.HandleError(x); }
		}    

		private void editICsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Same seeding as the select dialog, plus the period's tax rates, the percentage
				// format and LockInfo, which is passed on to the form.
				var form = new EditIncomeCategories()
				{
					CurrentCalculationID = this.CurrentCalcHeaderID,
					CurrentTaxPeriodID = ThisTaxPeriod.ID,
					CurrentCompanyID = this.CurrentCompanyID,
					CurrentIncomeCategories = ThisICs.Select(ic => ic.ID).ToList(),
					CurrentTaxRate = ThisTaxPeriod.TaxRate,
					CurrentGoldMiningTaxRate = ThisTaxPeriod.GoldminingTaxRate,


					CompanyGroups = ThisCompanyGroups,
					CompanyIsDivision = ThisCompany.IsDivision,
					PercentageFormat = this.PercentageFormat,
					AllowRate = ThisCTCCalcOptions.AllowCICRate,
					AllowRoyalty = ThisCTCCalcOptions.AllowRoyalty,
					LockInfo = LockInfo
				};
				_ = form.ShowDialog(this);
			}
			catch (Exception x) { Program.HandleError(x); }
		}

		private void btnFC_Click(object sender, EventArgs e)
		{
			try
			{
				// The button's checked state is flipped by hand and copied into _showFC before
				// DoRefresh, so the refresh sees the new value.
				btnFC.Checked = !btnFC.Checked;
				_showFC = btnFC.Checked;
				DoRefresh();
			}
			catch (Exception x) { Program.HandleError(x); }
		}

		private void btnShowMappings_Click(object sender, EventArgs e)
		{
			try
			{
				// Only mappings whose ItemType starts with "CTC" are listed.
				MappingLister form = new MappingLister
				{
					CurrentCompanyID = this.CurrentCompanyID,
					CurrentCalulationType = "TP",
					CurrentCalculationID = ThisTaxPeriod.ID,
					ThisWorksheetCells = ThisWorksheetCells,
					DGV = dgvCTC,
					CurrentMappings = ThisWorksheetMappings.Where(m => m.ItemType.StartsWith("CTC")).ToList()
				};


				if (form.ShowDialog(this) != DialogResult.OK) return;

				// The chosen mapping's ItemID goes through a string and Convert.ToInt64 to get the
				// long ID that SelectCell expects for the grid cell to focus.
				var newID = form.SelectedMapping.ItemID.ToString();

				SelectCell(Convert.ToInt64(newID));
			}
			catch (Exception x) { Program.HandleError(x); }
		}

		private void btnClone_Click(object sender, EventArgs e)
		{
			try
			{
				// If the user answers No, no company is chosen and this newly constructed Company
				// is what supplies the source ID for the clone call.
				var CompanyToCloneFrom = new Company();

				if (XtraMessageBox.Show(this, "Would you like to clone the workbook and mappings from another company?", "Clone workbook", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					var form = new ApprovedCompanySelector()
					{
						SourceCompanyID = CurrentCompanyID
					};

					// Cancelling the company selector returns before any server call; answering No
					// to the question skips the selector but still posts the clone.
					if (form.ShowDialog(this) != DialogResult.OK) return;

					CompanyToCloneFrom = form.SelectedCompany;
				}


				Utils.ServerPostCall<string>("Calculation/CloneCalculations", new Dictionary<string, object>
				{
					{ "SourceCompanyID", CompanyToCloneFrom.ID },
					{ "DestinationCompanyID", CurrentCompanyID },
					{ "LockInfo", LockInfo }
				});

				// The local refresh runs first, then Program.DoRefresh(Identity) notifies the rest
				// of the program.
				DoRefresh();

				Program.DoRefresh(Identity);
			}
			catch (Exception x) { Program.HandleError(x); }
		}

		#region Right-Click Menus

		void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// Every item is reset to a default first, because the menu is reused and the branches
			// below only switch items on or off from this baseline.
			_MapItem.Enabled = true;
			_UnmapItem.Enabled = false;
			_SwapSign.Visible = false;
			_SetPercentage.Visible = false;
			_SetFixedRebate.Visible = false;
			_ChangeRebatePercentage.Visible = false;
			_ClearFixedRebate.Visible = false;
			_RebateSeparator.Visible = false;
			// The audit log is enabled for any tagged cell, even when the control is not Editable.
			_viewAuditLog.Enabled = (dgvCTC.CurrentCell?.Tag != null);

			if (Editable)
			{
                var cell = dgvCTC.CurrentCell;
				var tag = (CellTag)cell?.Tag;

				// Only worksheet-type cells get mapping or rebate choices; other cells keep the
				// defaults.
				if (tag != null && tag.CellType == CellType.Worksheet)
				{
                    RenveFen.Data.Grid.Row row = dgvCTC.Rows[cell.RowIndex].Tag as RenveFen.Data.Grid.Row;

                    string CalculationGroupCode = row.CalculationGroupCode;
                    var CalculationItem = row.CalculationItem;

					var selectedItemID = tag.ItemID.GetValueOrDefault();

					// The mapping is looked up by the "CTC" type, an empty sub-code and the cell's
					// item ID, the same key that the Unmap and Swap Sign handlers use.
					var wkstMapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, selectedItemID);

					// Outside the "CTC_M" group, Unmap, Swap Sign and Set Percentage are offered
					// only when the cell already has a mapping.
					if (CalculationGroupCode != "CTC_M")
					{
						_UnmapItem.Enabled = wkstMapping.IsPopulated;
						_MapItem.Enabled = true;
						_SwapSign.Visible = _UnmapItem.Enabled;
						_SetPercentage.Visible = _UnmapItem.Enabled;
					}
					else
					{
						if (wkstMapping.IsPopulated)
						{
							_MapItem.Enabled = true;
							_UnmapItem.Enabled = true;
							_SwapSign.Visible = true;
							_SetPercentage.Visible = true;
						}
						else
						{
							_UnmapItem.Enabled = false;
							_SwapSign.Visible = false;
							_SetPercentage.Visible = false;
							// In "CTC_M" with no mapping and no fixed rebate (ThisFixedRebate.ID
							// == 0), Set Fixed Rebate can be offered.
							if (ThisFixedRebate.ID == 0)
							{
                                // The rebate items are hidden only when the user has exactly one
                                // role and it is "Preparer (Capture Only)"; for example, roles
                                // {"Preparer (Capture Only)", "Reviewer"} give Length 2, so they
                                // are shown.
                                if (Program.Roles.Length != 1 || !Program.Roles.Contains("Preparer (Capture Only)"))
                                {
                                    _RebateSeparator.Visible = true;
                                    _SetFixedRebate.Visible = true;
                                    _SetFixedRebate.Enabled = true;
                                }
                                 _MapItem.Enabled = true;
							}
							else
							{
								if (CalculationItem.HasValue)
								{
									// When a fixed rebate exists, Change and Clear are offered
									// only on the row whose CalculationItem matches the rebate's
									// CalculationItemID; other rows get mapping only.
									if (ThisFixedRebate.CalculationItemID == CalculationItem.Value)
									{
                                        if (Program.Roles.Length != 1 || !Program.Roles.Contains("Preparer (Capture Only)"))
                                        {
                                            _RebateSeparator.Visible = true;
                                            _SetFixedRebate.Visible = false;
                                            _ChangeRebatePercentage.Visible = true;
                                            _ChangeRebatePercentage.Enabled = true;
                                            _ClearFixedRebate.Visible = true;
                                            _ClearFixedRebate.Enabled = true;
                                        }
										_MapItem.Enabled = true;
									}

									else
									{
										_MapItem.Enabled = true;
										_UnmapItem.Enabled = false;
										_SwapSign.Visible = false;
										_SetPercentage.Visible = false;

									}

								}
							}
						}
					}

					// This runs after all branches, so a read-only cell never offers Map, whatever
					// the mapping or rebate state.
					if (cell.ReadOnly)
						_MapItem.Enabled = false;
				}
			}
		}

		private void MapItem_Click(object sender, EventArgs e)
		{
			try
			{
                var cell = dgvCTC.CurrentCell;
				var tag = (CellTag)cell.Tag;

				if (tag != null)  //The tag casting cannot fail so this is really just checking for null
				{
                    var SelectedItemID = tag.ItemID.GetValueOrDefault();

                    // The item type is built from "CTC" and an empty sub-code, matching the lookup
                    // key used by the menu.
                    string tagID = RenveFen.Data.SelectHelper.CreateTag("CTC", string.Empty);

                    MappingSelector picker = new MappingSelector
                    {
                        CurrentCompanyID = CurrentCompanyID,
                        CurrentCalculationType = "TP",
                        CurrentCalculationID = ThisTaxPeriod.ID,
                        CurrentMappings = ThisWorksheetMappings,
                        WorkbookCalcID = ThisCalculation.ID
                    };

                    // The server call is made only after the picker returns OK; the picked
                    // workbook cell's ID becomes the mapping's Row.
                    if (picker.ShowDialog(this) != DialogResult.OK) return;

                    Utils.ServerPostCall<string>("CTC/AddMapping", new Dictionary<string, object>
                    {
                        { "TaxPeriodID", ThisTaxPeriod.ID },
                        { "ItemType", tagID },
                        { "ItemID", SelectedItemID },
                        { "Row", picker.SelectedCell.ID},
                        { "LockInfo", LockInfo }
                    });

                    // The "UPDATE-MAPPINGS" refresh carries the calculation type and ID, so that
                    // other views can reload mappings for this calculation.
                    var refreshData = new RefreshData("CTCEditor-MapItem")
                    {
                        {"UPDATE-MAPPINGS", null },
                        {"CalculationType", CalculationType},
                        {"CalculationID", CalculationID.ToString()}
                    };
					Program.DoRefresh(refreshData);

                    // Lists are reloaded after the server call so that the grid is rebuilt from
                    // mappings that include the new one.
                    LoadLists(false);

					PopulateGrid(true);

					Program.DoRefresh(Identity);
				}
			}
			catch (Exception x) { Program.HandleError(x); }
		}

		private void UnmapItem_Click(object sender, EventArgs e)
		{
			try
			{
				var tag = (CellTag)dgvCTC.CurrentCell.Tag;

				if (tag != null)
				{
					var itemID = tag.ItemID.GetValueOrDefault();

					// The mapping is found with the same key the menu used to enable Unmap, and it
					// is deleted by its ID.
					var wkstMapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, itemID);

						Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>
							{
							{"MappingID", wkstMapping.ID },
							{"LockInfo", LockInfo }
							});

                    var refreshData = new RefreshData("CTCEditor-UnmapItem")
                    {
                        {"UPDATE-MAPPINGS", null },
                        {"CalculationType", CalculationType},
                        {"CalculationID", CalculationID.ToString()}
                    };
					Program.DoRefresh(refreshData);

                    LoadLists(false);

					PopulateGrid(true);

					Program.DoRefresh(Identity);
				}
			}
			catch (Exception x) { Program.HandleError(x); }
		}

		private void SwapSign_Click(object sender, EventArgs e)
		{
			try
			{
                var tag = (CellTag)dgvCTC.CurrentCell.Tag;

                if (tag != null)
				{
                    var itemID = tag.ItemID.GetValueOrDefault();

                    var wkstMapping = ThisWorksheetMappings.SelectDetail("CTC", string.Empty, itemID);

						// Unlike Map and Unmap, this posts no "UPDATE-MAPPINGS" refresh; it only
						// reloads locally and refreshes Identity.
						Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>
							{
							{"MappingID", wkstMapping.ID },
							{"LockInfo", LockInfo }
							});

                    LoadLists(false);

                    PopulateGrid(true);

					Program.DoRefresh(Identity);
				}
			}
			catch (Exception x) { Program.HandleError(x); }
		}
		#endregion
	}
}
