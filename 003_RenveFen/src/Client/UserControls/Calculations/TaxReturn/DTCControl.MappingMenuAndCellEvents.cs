/*
 * Handles the context-menu items and cell events of the dgvDTC grid. The unmap, swap-sign and
 * set-percentage items work out a cost basis code from the current column and the _showFC flag.
 * They use that code to find the "TRDTC" worksheet mapping for the cell's item ID, post one change
 * to the server with LockInfo, then call LoadLists, PopulateGrid(true) and
 * Program.DoRefresh(Identity) in that order. Rollback acts on the current row's DTInfo, while the
 * cell-change handler turns each row's LocalData flags into toolbar and menu enabled states. Click
 * and double-click open the journal editor, the review comments or the mapped workbook location,
 * and every handler sends exceptions to Program.HandleError at Medium severity.
 */
namespace RenveFen.Client.UserControls.Calculations.TaxReturn
{
	using Helpers.GridView;
	using RenveFen.Client.Helpers.Components;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Windows.Forms;
	using Base;
	using Forms.Dialogs;
	using Forms.Dialogs.Calculations;
	using Forms.Dialogs.Calculations.TaxReturn.DTC;

	using Helpers;
	using Helpers.Objects;

	using Data;
	using Grid = RenveFen.Data.Grid;

	using Utilities;
	using Properties;

	public partial class DTCControl : MappableControl
	{
		/// <summary>
		/// Removes the worksheet mapping behind the current cell. A Tag that is null skips all
		/// work, while a Tag of another type makes the cast throw and lands in the catch.
		/// </summary>
		private void UnmapItem_Click(object sender, EventArgs e)
		{
			try
			{
				DataGridViewCell Cell = dgvDTC.CurrentCell;
				CellTag CellInfo = (CellTag)Cell.Tag;
				if (CellInfo != null)
				{
					long LineID = CellInfo.ItemID.GetValueOrDefault();
					string CostBasis = string.Empty;
					// With _showFC on, only ClosingCA gives a code (FCCCA). For example, ClosingTB
					// then leaves CostBasis empty, whereas with _showFC off it gives CTB. Any
					// other column stays empty in both modes.
					if (this._showFC)
					{
						if (dgvDTC.Columns[Cell.ColumnIndex].Name == "ClosingCA")
						{
							CostBasis = "FCCCA";
						}
					}

					else
					{
						switch (dgvDTC.Columns[Cell.ColumnIndex].Name)
						{
							case "ClosingCA":
								CostBasis = "CCA";
								break;
							case "ClosingTB":
								CostBasis = "CTB";
								break;
						}
					}

					WorksheetMapping Mapping = SelectHelper.SelectDetail(this.ThisWorksheetMappings, "TRDTC", CostBasis, LineID);
					// If this post throws, the catch skips the reloads below, so the grid keeps
					// showing the old mapping.
					Utils.ServerPostCall<string>("Workbook/DeleteMapping", new Dictionary<string, object>{{"MappingID", Mapping.ID}, {"LockInfo", this.LockInfo}});

					// Unlike the swap and percentage handlers, unmapping sends an UPDATE-MAPPINGS
					// refresh with the calculation type and ID before this control reloads.
					var refreshData = new RefreshData("TRDTCEditor-UnmapItem"){"UPDATE-MAPPINGS", {"CalculationType", this.CalculationType}};
					refreshData.Add("CalculationID", this.CalculationID.ToString());
					Program.DoRefresh(refreshData);

					// LoadLists runs before PopulateGrid so that the grid is rebuilt from the
					// mapping lists fetched after the change.
					this.LoadLists();
					this.PopulateGrid(true);
					Program.DoRefresh(Identity);
				}
			}
			catch (Exception exception)
			{
				// The error is reported and not rethrown, so the menu action just ends.
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Flips the sign of the current cell's mapping, using the same cost basis lookup as
		/// UnmapItem_Click.
		/// </summary>
		private void SwapSign_Click(object sender, EventArgs e)
		{
			try
			{
				DataGridViewCell Cell = dgvDTC.CurrentCell;
				CellTag CellInfo = (CellTag)Cell.Tag;
				if (CellInfo != null)
				{
					long LineID = CellInfo.ItemID.GetValueOrDefault();
					string CostBasis = string.Empty;
					if (this._showFC)
					{
						if (dgvDTC.Columns[Cell.ColumnIndex].Name == "ClosingCA")
						{
							CostBasis = "FCCCA";
						}
					}

					else
					{
						switch (dgvDTC.Columns[Cell.ColumnIndex].Name)
						{
							case "ClosingCA":
								CostBasis = "CCA";
								break;
							case "ClosingTB":
								CostBasis = "CTB";
								break;
						}
					}

					WorksheetMapping Mapping = SelectHelper.SelectDetail(this.ThisWorksheetMappings, "TRDTC", CostBasis, LineID);
					Utils.ServerPostCall<string>("Workbook/SwapMappingSign", new Dictionary<string, object>{{"MappingID", Mapping.ID}, {"LockInfo", this.LockInfo}});

					this.LoadLists();
					this.PopulateGrid(true);
					// Mapping was read before the reload, so its WorksheetRow is still available
					// after ThisWorksheetMappings has been refreshed.
					CalculationMappingManager.RefreshMapBankMappings(this.CalculationID, this.ThisWorksheetMappings, Mapping.WorksheetRow);
					Program.DoRefresh(Identity);
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Lets the user edit the current cell's mapping percentage in a MappingPercentage dialog
		/// that opens showing the existing value.
		/// </summary>
		private void SetPercentage_Click(object sender, EventArgs e)
		{
			try
			{
				DataGridViewCell Cell = dgvDTC.CurrentCell;
				CellTag CellInfo = (CellTag)Cell.Tag;
				if (CellInfo != null)
				{
					long LineID = CellInfo.ItemID.GetValueOrDefault();
					string CostBasis = string.Empty;
					if (this._showFC)
					{
						if (dgvDTC.Columns[Cell.ColumnIndex].Name == "ClosingCA")
						{
							CostBasis = "FCCCA";
						}
					}

					else
					{
						switch (dgvDTC.Columns[Cell.ColumnIndex].Name)
						{
							case "ClosingCA":
								CostBasis = "CCA";
								break;
							case "ClosingTB":
								CostBasis = "CTB";
								break;
						}
					}

					WorksheetMapping Mapping = SelectHelper.SelectDetail(this.ThisWorksheetMappings, "TRDTC", CostBasis, LineID);
					var ppf = new MappingPercentage
					{Percentage = Mapping.Percentage};
					// Any result other than OK leaves the server and the grid unchanged.
					if (ppf.ShowDialog(this) == DialogResult.OK)
					{
						Utils.ServerPostCall<string>("Workbook/UpdateMappingPercentage", new Dictionary<string, object>{{"MappingID", Mapping.ID}, {"Percentage", ppf.Percentage}, {"LockInfo", this.LockInfo}});

						this.LoadLists();
						this.PopulateGrid(true);
						CalculationMappingManager.RefreshMapBankMappings(this.CalculationID, this.ThisWorksheetMappings, Mapping.WorksheetRow);
						Program.DoRefresh(Identity);
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Resets the current row's item through the server, using the DTInfo item ID and not the
		/// cell tag.
		/// </summary>
		private void Rollback_Click(object sender, EventArgs e)
		{
			try
			{
				// A missing current row, or a Tag that is not a Grid.Row, leaves row null, and the
				// next line then throws into the catch.
				Grid.Row row = this.dgvDTC.CurrentRow.Tag as Grid.Row;

				DTCInfo amt = null;
				if (row.LocalData.ContainsKey("DTInfo"))
				{
					amt = row.LocalData["DTInfo"] as DTCInfo;
				}

				if (amt != null && amt.IsPopulated)
				{
					// The default button is Cancel, and only Yes proceeds; No and Cancel both do
					// nothing.
					if (DevExpress.XtraEditors.XtraMessageBox.Show(this, "Are you sure that you want to rollback this item to the state it was in at the start of this calculation?", "Rollback Item", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
					{
						Utils.ServerPostCall<string>("TRDTC/RollbackItem", new Dictionary<string, object>{{"TRDTCalculationItemID", amt.ID}, {"LockInfo", this.LockInfo}});

						this.LoadLists();
						this.PopulateGrid(true);
						Program.DoRefresh(Identity);
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Recomputes which toolbar buttons and submenu items apply to the newly current row.
		/// </summary>
		private void dgvDTC_CurrentCellChanged(object sender, EventArgs e)
		{
			try
			{
				// Nothing is recomputed while the grid reports that it is redrawing.
				if (!this.dgvDTC.Redrawing)
				{
					// Everything is disabled first and the checks below only ever enable, so no
					// state carries over from the previously selected row.
					this.btnAddNew.Enabled = false;
					this.btnDelete.Enabled = false;
					this.btnSwap.Enabled = false;
					this.btnUp.Enabled = false;
					this.btnDown.Enabled = false;
					this.btnNM.Enabled = false;
					this.btnReviewComment.Enabled = false;
					this.btnRate.Enabled = false;
					this.currentYearTaxRateToolStripMenuItem.Enabled = false;
					this.normalTaxRateToolStripMenuItem.Enabled = false;
					this.btnStatus.Enabled = false;
					this.btnAdjustment.Enabled = false;
					this.pyaToolStripMenuItem.Enabled = false;
					this.revaluationToolStripMenuItem.Enabled = false;
					this.intercompanyToolStripMenuItem.Enabled = false;

					Grid.Row row = dgvDTC.CurrentRow.Tag as Grid.Row;

					Annotation comment = null;
					if (row.LocalData.ContainsKey("Annotation"))
					{
						comment = row.LocalData["Annotation"] as Annotation;
					}

					if (comment != null && comment.IsPopulated)
					{
						if (comment.AddReviewComments)
						{
							this.btnReviewComment.Enabled = true;
						}
					}

					AddDelete adddel = null;
					if (row.LocalData.ContainsKey("AddDelete"))
					{
						adddel = row.LocalData["AddDelete"] as AddDelete;
					}

					if (adddel != null && adddel.IsPopulated)
					{
						if (adddel.Add)
						{
							this.btnAddNew.Enabled = true;
						}

						if (adddel.Delete)
						{
							this.btnDelete.Enabled = true;
						}
					}

					Move move = null;
					if (row.LocalData.ContainsKey("Move"))
					{
						move = row.LocalData["Move"] as Move;
					}

					if (move != null && move.IsPopulated)
					{
						if (move.Up)
						{
							this.btnUp.Enabled = true;
						}

						if (move.Down)
						{
							this.btnDown.Enabled = true;
						}

						if (move.Swap)
						{
							this.btnSwap.Enabled = true;
						}
					}

					DTCInfo amt = null;
					if (row.LocalData.ContainsKey("DTInfo"))
					{
						amt = row.LocalData["DTInfo"] as DTCInfo;
					}

					// Check if amount row information is populated.
					if (amt != null && amt.IsPopulated)
					{
						// The non-monetary toggle is available for any populated DTInfo, and its
						// check mark mirrors IsNonMonetary.
						this.btnNM.Enabled = true;
						if (amt.IsNonMonetary)
						{
							this.btnNM.Checked = true;
						}

						else
						{
							this.btnNM.Checked = false;
						}

						// Only enable if one of the sub items below exists.
						if (amt.PYA || amt.Revaluation || amt.Intercompany)
						{
							// For example, with PYA true and the other two false, the adjustment
							// button and only its PYA item become enabled.
							this.btnAdjustment.Enabled = true;
							if (amt.PYA)
							{
								this.pyaToolStripMenuItem.Enabled = true;
							}

							if (amt.Revaluation)
							{
								this.revaluationToolStripMenuItem.Enabled = true;
							}

							if (amt.Intercompany)
							{
								this.intercompanyToolStripMenuItem.Enabled = true;
							}
						}

						if (amt.TaxStatus)
						{
							this.btnStatus.Enabled = true;
						}

						if (amt.TaxRate)
						{
							// The two rate submenu items can be enabled only under TaxRate, so
							// RateChangeACY without TaxRate leaves them off.
							this.btnRate.Enabled = true;
							if (amt.RateChangeACY)
							{
								this.currentYearTaxRateToolStripMenuItem.Enabled = true;
							}

							if (amt.RateChangeDCY)
							{
								this.normalTaxRateToolStripMenuItem.Enabled = true;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Reads the current cell rather than e, acting only on journal and review comment cells.
		/// </summary>
		private void dgvDTC_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				CellTag  cellInfo = (CellTag)this.dgvDTC.CurrentCell.Tag;
				if (cellInfo != null)
				{
					if (cellInfo.CellType == CellType.Journal)
					{
						if (cellInfo.ItemID != null)
						{
							// The journal editor receives the tax return year ID as its
							// calculation ID, together with the current lock and company.
							TRDTJournalEditor ff = new TRDTJournalEditor{CurrentLockID = this.ThisLock.ID, CurrentCompanyID = this.CurrentCompanyID, CurrentCalculationID = this.CurrentTRYearID};
							ff.CurrentItemID = (long)cellInfo.ItemID;
							// Initialise is called after every property, including CurrentItemID,
							// has been set.
							ff.Initialise();
							ff.ShowDialog(this);
							// The editor is modal, so both refreshes run only after it closes,
							// picking up any journal changes.
							this.DoRefresh();
							Program.DoRefresh(Identity);
						}
					}

					else if (cellInfo.CellType == CellType.ReviewComment)
					{
						Grid.Row row = dgvDTC.CurrentRow.Tag as Grid.Row;
						// Review comments need a calculation group, so rows without one are
						// ignored.
						if (!row.CalculationGroup.HasValue)
						{
							return;
						}

						Program.MainTCForm.ShowTRReviewComments(this, this.CurrentCompanyID, this.CurrentTRYearID, "DTC", row.CalculationGroup.Value, row.CalculationItem);
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}

		/// <summary>
		/// Jumps to the workbook location of the current data cell's mapping, skipping rows whose
		/// group code is DTC_E.
		/// </summary>
		private void dgvDTC_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				DataGridViewCell Cell = this.dgvDTC.CurrentCell;
				CellTag CellInfo = (CellTag)Cell.Tag;
				if (CellInfo != null && CellInfo.CellType == CellType.Data)
				{
					if ((this.dgvDTC.Rows[Cell.RowIndex].Tag as Grid.Row).CalculationGroupCode != "DTC_E")
					{
						long LineID = CellInfo.ItemID.GetValueOrDefault();
						string CostBasis = string.Empty;
						if (this._showFC)
						{
							if (this.dgvDTC.Columns[Cell.ColumnIndex].Name == "ClosingCA")
							{
								CostBasis = "FCCCA";
							}
						}

						else
						{
							switch (this.dgvDTC.Columns[Cell.ColumnIndex].Name)
							{
								case "ClosingCA":
									CostBasis = "CCA";
									break;
								case "ClosingTB":
									CostBasis = "CTB";
									break;
							}
						}

						WorksheetMapping mapping = SelectHelper.SelectDetail(this.ThisWorksheetMappings, "TRDTC", CostBasis, LineID);
						if (mapping.IsPopulated)
						{
							// The worksheet cell is matched by an ID equal to the mapping's
							// WorksheetRow, and its SheetLocation is where the workbook opens.
							WorksheetCell cell = this.ThisWorksheetCells.Where(worksheetCell => worksheetCell.ID == mapping.WorksheetRow).FirstOrDefault();
							if (cell.IsPopulated)
							{
								Program.MainTCForm.ShowTRWorkbook(this.CurrentCompanyID, this.CurrentTRYearID, this.ThisLock.ID, cell.SheetLocation, false);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception, Program.Severity.Medium);
			}
		}
	}
}
