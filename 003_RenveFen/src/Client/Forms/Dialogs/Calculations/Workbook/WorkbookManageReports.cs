/*
 * Lists the reports kept on a workbook's hidden report sheet and lets the user add, delete,
 * re-import or re-filter them. On load the form sets its lock details, then LoadXML reads the
 * hidden sheet into ThisReportWorksheets and PopulateReports shows those entries in the list. Each
 * toolbar handler reads the selected row's ReportWorksheet from its Tag. It then hands a one-sheet
 * CSV copy of a chosen file, or null, to WorksheetReportWizard. When the wizard or server call
 * succeeds, it asks Program to refresh the calculation. Adding and deleting reload the list
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Diagram.Core.Selection;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet.Export;
using MoreLinq;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;


namespace RenveFen.Client.Forms.Dialogs.Calculations.Workbook
{
	public class WorkbookManageReports : AutoCloseBaseForm
	{
		#region Built-In

		private string calculationType;
		/// <summary>
		/// Callers set this and CalculationID before showing the form. Both are sent with every
		/// server call and wizard the form makes.
		/// </summary>
		public string CalculationType
		{
			private get
			{
				return calculationType;
			}
			set
			{
				calculationType = value;
			}
		}

		private int calculationID;
		public int CalculationID
		{
			private get
			{
				return calculationID;
			}
			set
			{
				calculationID = value;
			}
		}

		private Company currentCompany;
		/// <summary>
		/// Must be set before the form loads, because Load reads its ID for the lock details. The
		/// Import and Add handlers also pass it on.
		/// </summary>
		public Company CurrentCompany
		{
			private get
			{
				return currentCompany;
			}
			set
			{
				currentCompany = value;
			}
		}
		#endregion

		/// <summary>
		/// Rebuilt from scratch by each LoadXML call, with one entry per distinct source sheet.
		/// Each entry's ID is the zero-based row index on the hidden sheet.
		/// </summary>
		private List<ReportWorksheet> ThisReportWorksheets;
		private WorkbookControl workbook;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvReports;
		private System.Windows.Forms.ColumnHeader Description;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolStrip tsMain;
		private System.Windows.Forms.ToolStripButton btnAddNew;
		private System.Windows.Forms.ToolStripButton btnDelete;
		private System.Windows.Forms.ColumnHeader Sheet;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ToolStripButton btnImport;
		private System.Windows.Forms.ToolStripButton btnRefilter;
		private System.Windows.Forms.OpenFileDialog ofdTB;

		/// <summary>
		/// The control's ActiveWorkbook is where LoadXML looks for the hidden report sheet.
		/// </summary>
		public WorkbookManageReports(WorkbookControl workbookControl)
		{

			try
			{
				InitializeComponent();

				workbook = workbookControl;
			}
			catch (Exception exc)
			{

				Program.HandleError(exc, Program.Severity.Medium);
			}
		}



		#region Methods and Functions

		private void WorkbookManageReports_Load(object sender, EventArgs e)
		{
			try
			{
				//grab the relevant values we need to help world lock the calculations
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompany.ID;
				LockInfo.Screen = "WbkRpt";

				LoadXML();
				PopulateReports();
			}
			catch (Exception exc)
			{
				Program.HandleError(exc, Program.Severity.Medium);
				Close();
			}
		}

		private void LoadXML()
		{
			// Replaced before reading, so a workbook with no hidden report sheet leaves an empty
			// list.
			ThisReportWorksheets = new List<ReportWorksheet>();

			try
			{
				//get the hidden reports sheet
				var reportsSheet = RenveFen.Utilities.WorkbookUtils.GetHiddenReportWorksheet(workbook.wbMain.ActiveWorkbook);

				if (reportsSheet != null)
				{
					foreach (SpreadsheetGear.IRange cell in GetUniqueReportRows(reportsSheet))
					{
						try
						{
							// Rows reaching here already hold a formula starting with "=", so this
							// skip is hit when the formula's displayed text is "EMPTY".
							if (IsSpecialRowEmpty(cell))
								continue;

							int index = cell.Row;
							// Remove(0, 1) drops the leading "=" that GetUniqueReportRows
							// guaranteed. Any row whose formula fails to parse throws and is
							// skipped by the catch below.
							string sheet = Convert.ToString(cell.Formula).Remove(0, 1).GetSheetAndCell().Item1;
							// Column 1 of the same row holds the report's display name.
							string reportName = Convert.ToString(reportsSheet.Cells[index, 1].Value);

							if (string.IsNullOrWhiteSpace(sheet))
								continue;

							var report = new ReportWorksheet
							{
								ID = index,
								Sheet = sheet,
								ReportName = reportName
							};

							ThisReportWorksheets.Add(report);
						}
						catch
						{
							// gracefully continue if the cell isn't what we want it to be
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// One row of the hidden reports sheet per report source sheet: the rows whose first cell refers to a
		/// sheet, the first row kept for each sheet (names compared ignoring case).
		/// </summary>
		private static List<SpreadsheetGear.IRange> GetUniqueReportRows(SpreadsheetGear.IWorksheet reportSheet)
		{
			var uniqueRows = new List<SpreadsheetGear.IRange>();
			var seenSheets = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var usedRange = reportSheet.UsedRange;
			// Walks only the used range, reading column 0 of each row. Suppose the first-column
			// formulas are =Sales!A1, =SALES!B2 and =Costs!A1. Only the first and third rows are
			// kept, because the second sheet name matches the first when case is ignored.
			for (int rowIndex = usedRange.Row; rowIndex < usedRange.Row + usedRange.RowCount; rowIndex++)
			{
				var row = reportSheet.Cells[rowIndex, 0];
				var formula = row.Formula;
				if (string.IsNullOrWhiteSpace(formula) || !formula.StartsWith("="))
					continue;
				// Surrounding quotes are removed before comparing, so 'Sales' and Sales count as
				// the same sheet.
				var referencedSheet = formula.Remove(0, 1).GetSheetAndCell()?.Item1?.RemoveQuotes();
				if (string.IsNullOrWhiteSpace(referencedSheet) || !seenSheets.Add(referencedSheet))
					continue;
				uniqueRows.Add(row);
			}
			return uniqueRows;
		}

		/// <summary>A report row marked empty: no formula, or the text "EMPTY".</summary>
		private static bool IsSpecialRowEmpty(SpreadsheetGear.IRange row)
		{
			var formula = row.Formula;
			return string.IsNullOrEmpty(formula) || formula == "EMPTY" || row.Text == "EMPTY";
		}

		private void PopulateReports()
		{
			try
			{
				// Clearing the list also drops the selection. The three selection-dependent
				// buttons are therefore disabled again below.
				lvReports.Items.Clear();

				foreach (var item in ThisReportWorksheets)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = item.ReportName;
					lvi.SubItems.Add(item.Sheet);
					// The Tag holds the ReportWorksheet that Delete, Import and Re-Filter read
					// back from the selected row.
					lvi.Tag = item;

					lvReports.Items.Add(lvi);
				}

				btnDelete.Enabled = false;
				btnImport.Enabled = false;
				btnRefilter.Enabled = false;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		#endregion

		private void btnAddNew_Click(object sender, EventArgs e)
		{
			try
			{
				string sheetName = XtraInputBox.Show(this, "Please enter a name for the report:", "Add report", string.Empty);
				if (string.IsNullOrEmpty(sheetName))
				{
					return;
				}
				else if (sheetName.Length > 31)
				{
					XtraMessageBox.Show(this, "The name you have enter is too long or contains illegal characters.", "Name is too long", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				foreach (var report in ThisReportWorksheets)
				{
					// Exact, case-sensitive comparison against the listed sheet names. The server
					// call below still returns a name unique within the calculation's workbook.
					if (report.Sheet == sheetName)
					{
						XtraMessageBox.Show(this, "There is already an existing report or sheet with this name.", "Duplicate Report", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
				}

				var sanitisedSheetName = Utils.ServerPostCall<string>("Workbook/GetUniqueWorkbookSheetName", new Dictionary<string, object>
				{
					{ "CalculationType", CalculationType },
					{ "CalculationID", CalculationID },
					{ "ProposedName", sheetName },
				});

				// The server name is fetched before the file is chosen. Cancelling the file dialog
				// therefore ends the handler with nothing reloaded.
				if (ofdTB.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}

				var (wb, successful) = ImportWorkbookHelper.TryImportWorkbook(ofdTB.FileName);
				if (!successful)
				{
					return;
				}

				if (wb.Sheets.Count == 0)
				{
					return;
				}

				var sheetNames = wb.Sheets.Cast<Sheet>().Select(s => s.Name).ToList();
				if (sheetNames.Count > 1)
				{
					var ls = new RenveFen.Client.Forms.Dialogs.General.ListSelector
					{
						Text = "Select Worksheet",
						Items = sheetNames
					};
					if (ls.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					// The chosen sheet is dropped from the name list, and every remaining sheet is
					// removed from the workbook. This leaves only the selected sheet for the CSV
					// export.
					sheetNames.Remove(ls.SelectedItems[0]);
					foreach (var name in sheetNames)
					{
						wb.Worksheets.Remove(wb.Worksheets[name]);
					}
				}

				// With this off, the CSV gets cell values rather than their formatted display
				// text.
				wb.Options.Export.Csv.UseCellNumberFormat = false;
				byte[] binaryContent = wb.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.Csv);

				try
				{
					// Passes -1 where the Import and Re-Filter handlers pass the selected report's
					// row ID. The server-made name is used as the sheet name, and the typed name
					// as the report name.
					WorksheetReportWizard wizard = new WorksheetReportWizard(CurrentCompany, this.CalculationType, this.CalculationID, -1, sanitisedSheetName, sheetName, binaryContent);

					if (wizard.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}

					Program.DoCalculationRefresh(this.CalculationType, this.CalculationID);
				}
				finally
				{
					LoadXML();
					PopulateReports();
				}
			}
			catch (Exception exc)
			{
				Program.HandleError(exc, Program.Severity.Medium);
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			try
			{
				// The default button is Cancel, and only an explicit Yes goes on.
				if (XtraMessageBox.Show("Delete selected report and mappings?", "Delete Report and Mappings?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes)
				{
					return;
				}

				// The Delete button is enabled only while a row is selected, and MultiSelect is
				// off. Index 0 is therefore the single selected row.
				ListViewItem lvi = lvReports.SelectedItems[0];
				var report = lvi.Tag as ReportWorksheet;

				try
				{
					// The server call runs behind a blocking wait dialog. The refresh follows only
					// if that call returns without throwing.
					WaitOperationManager.Instance.StartBlockingWaitOperation(this, WaitOperationTask.CreateIndeterminateTask("Deleting report..."), controller =>
					{
						return Utils.ServerPostCall<string>("Workbook/DeleteReportSheet", new Dictionary<string, object>
						{
							{ "CalculationType", CalculationType },
							{ "CalculationID", CalculationID },
							{ "Sheet", report.Sheet },
							{ "LockInfo", LockInfo },
						});
					});

					Program.DoCalculationRefresh(CalculationType, CalculationID);
				}
				finally
				{
					LoadXML();
					PopulateReports();
				}
			}
			catch (Exception exc)
			{
				Program.HandleError(exc, Program.Severity.Medium);
			}
		}

		private void btnImport_Click(object sender, EventArgs e)
		{
			try
			{
				if (ofdTB.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}

				var (wb, successful) = ImportWorkbookHelper.TryImportWorkbook(ofdTB.FileName);
				if (!successful)
				{
					return;
				}

				wb.LoadDocument(ofdTB.FileName);

				if (wb.Sheets.Count == 0)
				{
					return;
				}

				var sheetNames = wb.Sheets.Cast<Sheet>().Select(s => s.Name).ToList();
				if (sheetNames.Count > 1)
				{
					var ls = new RenveFen.Client.Forms.Dialogs.General.ListSelector
					{
						Text = "Select Worksheet",
						Items = sheetNames
					};
					if (ls.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					sheetNames.Remove(ls.SelectedItems[0]);
					foreach (var name in sheetNames)
					{
						wb.Worksheets.Remove(wb.Worksheets[name]);
					}
				}

				wb.Options.Export.Csv.UseCellNumberFormat = false;
				byte[] binaryContent = wb.SaveDocument(DevExpress.Spreadsheet.DocumentFormat.Csv);

				// Read after the file is prepared. The report's row ID and sheet tell the
				// duplicate check and the wizard which existing report receives the data.
				ReportWorksheet report = lvReports.SelectedItems[0].Tag as ReportWorksheet;

				// Once the user accepts the duplicates dialog, the calculation is refreshed even
				// if the wizard that follows is cancelled.
				bool duplicatesResolved = false;
				var duplicates = new WorksheetReportDuplicates(CurrentCompany.ID, CalculationType, CalculationID, report.ID, report.Sheet, binaryContent);
				if (duplicates.MaybeShow())
				{
					if (duplicates.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					duplicatesResolved = true;
				}

				WorksheetReportWizard wizard = new WorksheetReportWizard(CurrentCompany, CalculationType, CalculationID, report.ID, report.Sheet, report.ReportName, binaryContent);

				if (wizard.ShowDialog(this) != DialogResult.OK && !duplicatesResolved)
				{
					return;
				}

				Program.DoCalculationRefresh(CalculationType, CalculationID);
			}
			catch (Exception exc)
			{
				Program.HandleError(exc, Program.Severity.Medium);
			}
		}

		private void btnRefilter_Click(object sender, EventArgs e)
		{
			try
			{
				ReportWorksheet report = lvReports.SelectedItems[0].Tag as ReportWorksheet;

				//NO DOCUMENT ==> REFILTER
				WorksheetReportWizard wizard = new WorksheetReportWizard(CurrentCompany, CalculationType, CalculationID, report.ID, report.Sheet, report.ReportName, null);

				if (wizard.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}

				Program.DoCalculationRefresh(CalculationType, CalculationID);
			}
			catch (Exception exc)
			{
				Program.HandleError(exc, Program.Severity.Medium);
			}
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			try
			{
				Close();
			}
			catch (Exception exc)
			{
				throw;
			}
		}

		/// <summary>
		/// Keeps Delete, Import and Re-Filter usable only with a selection. This is what lets their
		/// handlers read SelectedItems[0] directly.
		/// </summary>
		private void lvReports_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (lvReports.SelectedItems.Count > 0)
				{
					btnDelete.Enabled = true;
					btnImport.Enabled = true;
					btnRefilter.Enabled = true;
				}
				else
				{
					btnDelete.Enabled = false;
					btnImport.Enabled = false;
					btnRefilter.Enabled = false;
				}
			}
			catch (Exception exc)
			{
				Program.HandleError(exc, Program.Severity.Medium);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: Delete, Import and Re-Filter start disabled. Close is the form's
		/// CancelButton, so Escape closes the form. The Load handler wired here triggers the first
		/// LoadXML and PopulateReports.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookManageReports));
			this.lvReports = new System.Windows.Forms.ListView();
			this.Description = new System.Windows.Forms.ColumnHeader();
			this.Sheet = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.btnAddNew = new System.Windows.Forms.ToolStripButton();
			this.btnDelete = new System.Windows.Forms.ToolStripButton();
			this.btnImport = new System.Windows.Forms.ToolStripButton();
			this.btnRefilter = new System.Windows.Forms.ToolStripButton();
			this.btnClose = new System.Windows.Forms.Button();
			this.ofdTB = new System.Windows.Forms.OpenFileDialog();
			this.panel1.SuspendLayout();
			this.tsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvReports
			// 
			this.lvReports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.Description,
			this.Sheet});
			this.lvReports.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvReports.FullRowSelect = true;
			this.lvReports.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvReports.HideSelection = false;
			this.lvReports.Location = new System.Drawing.Point(0, 31);
			this.lvReports.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.lvReports.MultiSelect = false;
			this.lvReports.Name = "lvReports";
			this.lvReports.ShowGroups = false;
			this.lvReports.Size = new System.Drawing.Size(436, 347);
			this.lvReports.TabIndex = 1;
			this.lvReports.UseCompatibleStateImageBehavior = false;
			this.lvReports.View = System.Windows.Forms.View.Details;
			this.lvReports.SelectedIndexChanged += new System.EventHandler(this.lvReports_SelectedIndexChanged);
			// 
			// Description
			// 
			this.Description.Text = "Description";
			this.Description.Width = 200;
			// 
			// Sheet
			// 
			this.Sheet.Text = "Sheet";
			this.Sheet.Width = 150;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.lvReports);
			this.panel1.Controls.Add(this.tsMain);
			this.panel1.Location = new System.Drawing.Point(14, 16);
			this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(436, 378);
			this.panel1.TabIndex = 4;
			// 
			// tsMain
			// 
			this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnAddNew,
			this.btnDelete,
			this.btnImport,
			this.btnRefilter});
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(436, 31);
			this.tsMain.TabIndex = 2;
			this.tsMain.Text = "toolStrip1";
			// 
			// btnAddNew
			// 
			this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
			this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAddNew.Name = "btnAddNew";
			this.btnAddNew.Size = new System.Drawing.Size(29, 28);
			this.btnAddNew.Text = "Add New";
			this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnDelete.Enabled = false;
			this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
			this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(29, 28);
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnImport
			// 
			this.btnImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnImport.Enabled = false;
			this.btnImport.Image = global::RenveFen.Client.Properties.Resources.report_import;
			this.btnImport.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(29, 28);
			this.btnImport.Text = "Import...";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnRefilter
			// 
			this.btnRefilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRefilter.Enabled = false;
			this.btnRefilter.Image = global::RenveFen.Client.Properties.Resources.report_refilter;
			this.btnRefilter.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRefilter.Name = "btnRefilter";
			this.btnRefilter.Size = new System.Drawing.Size(29, 28);
			this.btnRefilter.Text = "Re-Filter...";
			this.btnRefilter.Click += new System.EventHandler(this.btnRefilter_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(363, 401);
			this.btnClose.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(87, 30);
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// ofdTB
			// 
			this.ofdTB.DefaultExt = "csv";
			this.ofdTB.Filter = "Excel Files (*.xls,*.xlsx,*.xlsm,*.csv)|*.xls;*.xlsx;*.xlsm;*.csv|Text Files (*.t" +
			"xt)|*.txt|All Files|*.*";
			this.ofdTB.SupportMultiDottedExtensions = true;
			this.ofdTB.Title = "Open CSV File...";
			// 
			// WorkbookManageReports
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(464, 447);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnClose);
			this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("WorkbookManageReports.IconOptions.Icon")));
			this.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.MaximizeBox = false;
			this.Name = "WorkbookManageReports";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Reports";
			this.Load += new System.EventHandler(this.WorkbookManageReports_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			this.ResumeLayout(false);

		}

	}
}
