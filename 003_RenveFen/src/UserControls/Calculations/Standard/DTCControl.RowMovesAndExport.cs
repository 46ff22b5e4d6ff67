/*
 * Event handlers for the DTC grid's toolbar and menus: reordering, swapping and reclassifying the
 * selected calculation item, printing, exporting, review comments, mapping and mid-year tax rate
 * changes. Item actions read a DTCInfo stored under "DTInfo" in the current row's LocalData and
 * post its ID, usually with the calculation ID and LockInfo, to a server endpoint. Afterwards they
 * refresh this control and, for some actions, other views and the mapping check. Every handler
 * passes exceptions to Program.HandleError instead of letting them escape the event.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.UserControls.Base;
using static RenveFen.Helpers.Utils;
using RenveFen.Forms.Dialogs;

namespace RenveFen.UserControls.Calculations.Standard
{

	public partial class DTCControl : MappableControl
	{
		/// <summary>
		/// Acts only when the current row carries a populated DTCInfo; otherwise the click does
		/// nothing. After the server swap it refreshes this control, notifies other views through
		/// Program.DoRefresh(Identity), then re-runs CheckMapping.
		/// </summary>
		private void btnSwap_Click(object sender, EventArgs e)
		{
			try
			{
				Row r = dgvDTC.CurrentRow.Tag as Row;
				DTCInfo DTInfo = null;
				// The ContainsKey test skips rows with no "DTInfo" entry, and the as cast yields
				// null for any other stored type, so both cases fall through the null check below.
				if (r.LocalData.ContainsKey("DTInfo"))
					DTInfo = r.LocalData["DTInfo"] as DTCInfo;
				if (DTInfo != null && DTInfo.IsPopulated)
				{
					ServerPostCall<string>("DTC/SwapItem", new Dictionary<string, object> { { "CalcHeaderID", ThisCalculation.ID }, { "DTCalculationItemID", DTInfo.ID }, { "LockInfo", LockInfo } });
					DoRefresh();
					Program.DoRefresh(Identity);
					CheckMapping();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Same guard and payload as the swap, sent to the move-up endpoint; only this control is
		/// refreshed afterwards.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			try
			{
				Row r = dgvDTC.CurrentRow.Tag as Row;
				DTCInfo DTInfo = null;
				if (r.LocalData.ContainsKey("DTInfo"))
					DTInfo = r.LocalData["DTInfo"] as DTCInfo;
				if (DTInfo != null && DTInfo.IsPopulated)
				{
					ServerPostCall<string>("DTC/MoveItemUp", new Dictionary<string, object> { { "CalcHeaderID", ThisCalculation.ID }, { "DTCalculationItemID", DTInfo.ID }, { "LockInfo", LockInfo } });
					DoRefresh();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// Mirror of btnUp_Click using the move-down endpoint.
		/// </summary>
		private void btnDown_Click(object sender, EventArgs e)
		{
			try
			{
				Row r = dgvDTC.CurrentRow.Tag as Row;
				DTCInfo DTInfo = null;
				if (r.LocalData.ContainsKey("DTInfo"))
					DTInfo = r.LocalData["DTInfo"] as DTCInfo;
				if (DTInfo != null && DTInfo.IsPopulated)
				{
					ServerPostCall<string>("DTC/MoveItemDown", new Dictionary<string, object> { { "CalcHeaderID", ThisCalculation.ID }, { "DTCalculationItemID", DTInfo.ID }, { "LockInfo", LockInfo } });
					DoRefresh();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// The payload omits CalcHeaderID, and the control reloads its lists without a prompt
		/// before repopulating the grid rather than calling DoRefresh, then notifies other views
		/// and re-checks mapping.
		/// </summary>
		private void btnNM_Click(object sender, EventArgs e)
		{
			try
			{
				Row r = dgvDTC.CurrentRow.Tag as Row;
				DTCInfo DTInfo = null;
				if (r.LocalData.ContainsKey("DTInfo"))
					DTInfo = r.LocalData["DTInfo"] as DTCInfo;
				if (DTInfo != null && DTInfo.IsPopulated)
				{
					ServerPostCall<string>("DTC/SwapNonMonetary", new Dictionary<string, object> { { "DTCalculationItemID", DTInfo.ID }, { "LockInfo", LockInfo } });
					LoadLists(false);
					PopulateGrid(true);
					Program.DoRefresh(Identity);
					CheckMapping();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		/// <summary>
		/// The print and export handlers only forward to the current-calculation or
		/// selected-calculations routines, adding error reporting.
		/// </summary>
		private void btnPrint_ButtonClick(object sender, EventArgs e)
		{
			try
			{
				PrintCurrentCalculation();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void selectPrintCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				PrintSelectedCalculations();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void btnExport_ButtonClick(object sender, EventArgs e)
		{
			try
			{
				ExportCurrentCalculation();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void selectCalculationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				ExportSelectedCalculations();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void btnReviewComment_Click(object sender, EventArgs e)
		{
			try
			{
				Row r = dgvDTC.CurrentRow.Tag as Row;
				// Review comments need a calculation group; rows without one are ignored, and
				// Value is read only after the null check.
				if (r.CalculationGroup != null)
					Program.MainTCForm.ShowReviewComments(this, CurrentCompanyID, ThisTaxPeriod.ID, "DTC", r.CalculationGroup.Value, r.CalculationItem);
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

		private void btnMapping_Click(object sender, EventArgs e)
		{
			try
			{
				// The mapping dialog is modal; a forced recalculation runs only when it reports
				// ChangesMade, so cancelling leaves the calculation untouched.
				DTCMapping mapping = new DTCMapping();
				mapping.CurrentCompanyID = CurrentCompanyID;
				mapping.CurrentTaxPeriodID = CurrentTaxPeriodID;
				mapping.ShowDialog(this);
				if (mapping.ChangesMade)
				{
					ForceRecalculateAndRefresh();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}


		private void normalTaxRateToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Declining the confirmation leaves everything unchanged; the row is only
				// inspected after Yes.
				if (XtraMessageBox.Show("Perform change in tax rate during the year for selected item?", "Change Tax Rate?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					Row r = dgvDTC.CurrentRow.Tag as Row;
					DTCInfo DTInfo = null;
					if (r.LocalData.ContainsKey("DTInfo"))
						DTInfo = r.LocalData["DTInfo"] as DTCInfo;
					if (DTInfo != null && DTInfo.IsPopulated)
					{
						// The dialog receives the lock, company, calculation and item IDs, and
						// Initialise is called before ShowDialog; both refreshes run only when it
						// returns OK.
						DTCRateChange frmRateChange = new DTCRateChange();
						frmRateChange.CurrentLockID = ThisLock.ID;
						frmRateChange.CurrentCompanyID = CurrentCompanyID;
						frmRateChange.CurrentCalculationID = ThisCalculation.ID;
						frmRateChange.CurrentItemID = DTInfo.ID;
						frmRateChange.Initialise();
						if (frmRateChange.ShowDialog(this) == DialogResult.OK)
						{
							DoRefresh();
							Program.DoRefresh(Identity);
						}
					}
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}

	}
}
