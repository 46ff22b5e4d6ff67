/*
 * Manages the comment manager's locked state, header text, grid display tweaks, toolbar commands
 * and disposal. LockWindow and UnlockWindow flip Enabled and hide or show the grid, and the
 * EnabledChanged handler raises or drops the LockedPicture overlay to match. The grid handlers
 * commit check edits at once and relabel Workbook rows. The toolbar buttons swap views, toggle the
 * find panel or reset layouts through CommentsController.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Comments;

namespace RenveFen.Client.UserControls.Comments
{
	public partial class CommentManagerUI : XtraUserControl
	{
		public void SetControlHeaderText(string text)
		{
			barUserControlHeaderText.Caption = text;
		}
		public void LockWindow()
		{
			Enabled = false;
			gridControl.Visible = false;
		}
		public void UnlockWindow()
		{
			gridControl.Visible = true;
			Enabled = true;
		}

		private void CommentManagerUI_EnabledChanged(object sender, EventArgs e)
		{
			if (!Enabled)
			{
				LockedPicture.Visible = true;
				LockedPicture.BringToFront();
				LockedPicture.Invalidate();
				LockedPicture.Refresh();
				// Overwrites any text set through SetControlHeaderText, and unlocking does not
				// restore it.
				barUserControlHeaderText.Caption = "(No comment options)";

			}
			else
			{
				LockedPicture.Visible = false;
				LockedPicture.SendToBack();
			}
		}
		private void buildNoOptionsMessage()
		{
			var label = new Label
			{
				Parent = LockedPicture,
				AutoSize = false,
				Dock = DockStyle.Fill,
				Text = "No Calculation Selected",
				TextAlign = ContentAlignment.MiddleCenter
			};
		}

		private void repositoryItemCheckEdit1_EditValueChanged(object sender, EventArgs e)
		{
			// Commits the checkbox value to the row as soon as it changes, rather than when the
			// cell loses focus.
			gridView.PostEditor();
		}

		private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			if (_refreshingHighlights) return;
			if (e.Column.Name != "colItemName") return;
			// Negative indexes have no source item to look up in _filteredDataSource.
			if (e.ListSourceRowIndex < 0) return;

			var item = _filteredDataSource[e.ListSourceRowIndex];
			if ((object)item == null)
			{
				e.DisplayText = "";
				return;
			}

			// Workbook items show their ColumnName, while other items keep the grid's default
			// text.
			if (item.CalculationType == "Workbook")
			{
				e.DisplayText = item.ColumnName;
			}
		}

		private void barButtonToggleView_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (gridControl.MainView is GridView)
			{
				gridControl.MainView = tileView;
			}
			else
			{
				gridControl.MainView = gridView;
			}
		}

		private void barButtonResetLaayout_ItemClick(object sender, ItemClickEventArgs e)
		{
			CommentsController.DefaultCommentUILayouts();
		}

		private void barButtonFind_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Acts on gridView even when tileView is the main view.
			if (gridView.IsFindPanelVisible)
			{
				gridView.HideFindPanel();
			}
			else
			{
				gridView.ShowFindPanel();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
