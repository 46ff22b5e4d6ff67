/*
 * Shows a window listing the cells that a circular-reference checker flags in a snapshot of a
 * linked workbook control's active workbook, and moves the live workbook to a cell when its row is
 * double-clicked. The constructor saves the active workbook to memory as Open XML, loads that into
 * a separate workbook object and subscribes to the checker's change event. Load runs the check,
 * and each change notification clears and refills the list from the checker's circular and error
 * cell collections. Closing the form unsubscribes that handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.Client.Forms.WorkbookLog
	{
	public class WorkbookIssuesLog : DevExpress.XtraEditors.XtraForm
		{
		/// <summary>
		/// Source of the snapshot taken in the constructor and the target of navigation on
		/// double-click.
		/// </summary>
		private WorkbookControl linkedWorkbook = null;

		/// <summary>
		/// Checks a DevExpress copy of the linked workbook (the workbook view itself is a SpreadsheetGear one), taken
		/// when the log opens.
		/// </summary>
		private DevXCircularReferenceChecker circularReferenceChecker;
		/// <summary>
		/// Holds only the image passed to the constructor, so every row uses index 0.
		/// </summary>
		private ImageList imageList = new ImageList();

		public WorkbookIssuesLog(WorkbookControl linkToWorkbook, Image image)
			{
			InitializeComponent();

			linkedWorkbook = linkToWorkbook;
			var workbookCopy = new DevExpress.Spreadsheet.Workbook();
			// The copy is taken once, so later edits in the live workbook do not reach the cells
			// this form checks.
			workbookCopy.LoadDocument(linkedWorkbook.wbMain.ActiveWorkbook.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbook));
			circularReferenceChecker = new DevXCircularReferenceChecker(workbookCopy);
			// Subscribed before Load runs the check, so the check's notification can refill the
			// list.
			circularReferenceChecker.CellsCheckedChanged += CircularReferenceChecker_CellsCheckedChanged;
			imageList.Images.Add(image);
			issuesList.SmallImageList = imageList;
            }

		private void CircularReferenceChecker_CellsCheckedChanged(object sender, EventArgs e)
            {
            RebuildList();
            }

		private void WorkbookIssuesLog_Load(object sender, EventArgs e)
            {
			// The check raises CellsCheckedChanged, which rebuilds the list.
			circularReferenceChecker.checkBookForCircularReferences();
            RebuildList();
            }

		/// <summary>
		/// Each row's tag holds the cell range itself, which the double-click handler reads back to
		/// find the cell.
		/// </summary>
		private void RebuildList()
			{
			if (linkedWorkbook != null)
				{
				issuesList.Items.Clear();

				// Add circular reference cells
				foreach (var cellCL in circularReferenceChecker.CircularCells)
					{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = cellCL.AbsoluteAddressWithSheetDevX();
					lvi.Tag = cellCL;
					lvi.SubItems.Add("Circular Reference");
					// A circular cell whose value is not an error is labelled self referential
					// instead of showing an error code.
					if (cellCL.Value.IsError)
						lvi.SubItems.Add(cellCL.Value.ErrorValue.ToString());
					else
						lvi.SubItems.Add("Self Referential");
					lvi.ImageIndex = 0;

					issuesList.Items.Add(lvi);
					}

				// Add error cells
				foreach (var cellCL in circularReferenceChecker.ErrorCells)
					{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = cellCL.AbsoluteAddressWithSheetDevX();
					lvi.Tag = cellCL;
					lvi.SubItems.Add("Error Reported");
					if (cellCL.Value.IsError)
						lvi.SubItems.Add(cellCL.Value.ErrorValue.ToString());
					else
						lvi.SubItems.Add("Unspecified");
					lvi.ImageIndex = 0;

					issuesList.Items.Add(lvi);
					}

				// Column widths set in the designer are replaced by widths fitted to the current
				// rows.
				issuesList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
				}
			}

		private void issuesList_DoubleClick(object sender, EventArgs e)
            {
			// Rows whose tag is not a cell range are ignored, and only the first selected row is
			// used.
			if (issuesList.SelectedItems.Count > 0 && issuesList.SelectedItems[0].Tag is DevExpress.Spreadsheet.CellRange)
				{
				DevExpress.Spreadsheet.CellRange cellCL = issuesList.SelectedItems[0].Tag as DevExpress.Spreadsheet.CellRange;
				// The range belongs to the copy, so it is matched to the live workbook by sheet
				// name and A1 reference instead of being used directly.
				string trimmedSheetName = WorkbookUtils.SheetName(cellCL);
				linkedWorkbook.wbMain.ActiveWorksheet = linkedWorkbook.wbMain.ActiveWorkbook.Worksheets[trimmedSheetName];
				linkedWorkbook.wbMain.ActiveWorksheet.Cells[cellCL.GetReferenceA1()].Select();
				linkedWorkbook.EnsureSelectedCellIsVisible(true);
				}
			}

		private void WorkbookIssuesLog_FormClosing(object sender, FormClosingEventArgs e)
            {
			if (linkedWorkbook != null)
				{
				// Detaching the handler stops the checker from calling into the closed form.
				circularReferenceChecker.CellsCheckedChanged -= CircularReferenceChecker_CellsCheckedChanged;
				}
            }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookIssuesLog));
            this.issuesList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // issuesList
            // 
            this.issuesList.BackColor = System.Drawing.SystemColors.GrayText;
            this.issuesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.issuesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.issuesList.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.issuesList.ForeColor = System.Drawing.Color.White;
            this.issuesList.FullRowSelect = true;
            this.issuesList.GridLines = true;
            this.issuesList.HideSelection = false;
            this.issuesList.Location = new System.Drawing.Point(0, 0);
            this.issuesList.Name = "issuesList";
            this.issuesList.Size = new System.Drawing.Size(559, 550);
            this.issuesList.TabIndex = 0;
            this.issuesList.UseCompatibleStateImageBehavior = false;
            this.issuesList.View = System.Windows.Forms.View.Details;
            this.issuesList.DoubleClick += new System.EventHandler(this.issuesList_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Cell";
            this.columnHeader1.Width = 198;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Issue";
            this.columnHeader2.Width = 283;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Code";
            // 
            // WorkbookIssuesLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(559, 550);
            this.Controls.Add(this.issuesList);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("WorkbookIssuesLog.IconOptions.Icon")));
            this.Name = "WorkbookIssuesLog";
            this.Text = "Workbook Issues";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WorkbookIssuesLog_FormClosing);
            this.Load += new System.EventHandler(this.WorkbookIssuesLog_Load);
            this.ResumeLayout(false);
        }
		#endregion

		private System.Windows.Forms.ListView issuesList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		}
	}
