/*
 * Runs the Back and Next navigation of a five-step report merge wizard and the events of its
 * column-selection grid. The buttons switch on _currentStep, show one step group at a time and
 * hand each step to its AfterStep method. The final step gathers account-to-classifier mappings
 * and the working column settings into a MergedReport and passes them to DoMerge inside a wait
 * operation, then closes the form with OK. In the column grid, visible rows 0 to 2 are settings
 * rows (Include, Type, Designation) and the rows after them are preview data, numbered from 1.
 * Only the settings rows can be edited, and choosing Account Number as a designation forces that
 * column's type to Text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Base{
/// <summary>
/// Class managing base form for Report Merge wizard functionality.
/// </summary>
public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
{
	/// <summary>
	/// Afters the step5.
	/// </summary>
	private void AfterStep5(){
		// Maps account number text to classifier ID. It stays empty when the company has no
		// classifier template, and a later row with the same account number overwrites an earlier
		// one.
		var classifierAllocation = new Dictionary<string, int>();
		// if classifier we need to save the account classifier mappings
		if (CurrentCompany.ClassifierTemplateID.HasValue){
			foreach (DataRow r in _classifyData.Rows) {
				var classifierID = r["ClassifierID"].ToString();
				// Rows whose classifier is empty or "-1" are skipped, so only accounts with an
				// assigned classifier are sent. int.Parse throws on non-numeric text, and
				// btnFinish_Click's handler then catches it.
				if (!string.IsNullOrEmpty(classifierID) && classifierID != "-1") {
					var accountNumber = r["Account Number"].ToString();
					var id = int.Parse(classifierID);
					classifierAllocation[accountNumber] = id;
				}
			}
		}
		var deletedKeysToKeep = GetDeletedKeysToKeepFromSelection();
		var report = new MergedReport();
		// Keep the original report ID when only the filters are updated.
		if (RightReportFile == null) report.ID = OriginalReport.ID;
		// The CSV text of _newRightFileLines is stored as the report's original file.
		var leftContent = FileUtils.WriteCSV(_newRightFileLines);
		report.SetOriginalFile(leftContent);
		report.SelectedColumns = WorkingSelectedColumns;
		report.ColumnTypes = WorkingColumnTypes;
		report.Designators = WorkingDesignators;
		report.KeyColumn = WorkingKeyColumn;
		report.SelectedRows = WorkingSelectedRows;
		// The result replaces report because SetupReportForMerge returns the instance that is used
		// from here on.
		report = SetupReportForMerge(report);

		// Uses the same null test as the ID reuse above, so a filter-only update shows the filter
		// message.
		var msg = RightReportFile == null ? "Updating report filters..." : "Importing report...";
		RenveFen.Utilities.WaitOperations.WaitOperationManager.Instance.StartBlockingWaitOperation(this.FindForm(),
			RenveFen.Utilities.WaitOperations.WaitOperationTask.CreateIndeterminateTask(msg), controller => {
				using (var d = new PerfCounter("Save(report)")) {
					// Save and tax-id/classifier update are one step: the subclass's DoMerge.
					DoMerge(RowFilterSheetName, ColumnFilterSheetName, report, MiscUtils.GenerateIntSequenceString(_selectedRowList), _leftFileLines, _newRightFileLines, deletedKeysToKeep, classifierAllocation);
				}
				using (var d = new PerfCounter("UpdateMainMergedTaxIdsAndClassifierIds(report, deletedKeysToKeep, classifierAllocation)")) {
					// UpdateMainMergedTaxIdsAndClassifierIds(report, deletedKeysToKeep, classifierAllocation): done by DoMerge above.
				}
			});
		// This runs only after the wait operation call has returned, so the caller sees OK only
		// once DoMerge has finished without an exception.
		DialogResult = System.Windows.Forms.DialogResult.OK;
		Close();
	}
	/// <summary>
	/// Btns the untick_ click.
	/// </summary>
	private void btnUntick_Click(object sender, EventArgs e){
		var gv = gridSelectInsDelRowsView;
		var column = gv.Columns["Include"];
		if (column == null) return;
		// BeginSort and EndSort wrap the loop so the view does not re-sort after every cell
		// change. The finally block makes sure EndSort runs even if setting a value throws.
		gv.BeginSort();
		try {
			var rCount = gv.DataRowCount;
			for (var i = 0; i < rCount; i++) {
				// Clears Include on every data row, from 0 up to DataRowCount minus 1.
				gv.SetRowCellValue(i, column, false);
			}
		} finally {
			gv.EndSort();
		}
	}
	/// <summary>
	/// Btns the cancel_ click.
	/// </summary>
	private void btnCancel_Click(object sender, EventArgs e){
		Close();
	}
	/// <summary>
	/// Btns the back_ click.
	/// </summary>
	private void btnBack_Click(object sender, EventArgs e){
		try {
			// Each case shows only the target step's group. Back is disabled only when the wizard
			// returns to Step 1, and Untick is shown when it returns to Step 2.
			switch (_currentStep) {
				case WizardStep.Step2:
					_currentStep = WizardStep.Step1;
					grpStep1.Visible = true;
					grpStep2.Visible = false;
					grpStep3.Visible = false;
					grpStep4.Visible = false;
					grpStep5.Visible = false;
					btnUntick.Visible = false;
					btnFinish.Text = "&Next";
					btnBack.Enabled = false;
					break;
				case WizardStep.Step3:
					_currentStep = WizardStep.Step2;
					grpStep1.Visible = false;
					grpStep2.Visible = true;
					grpStep3.Visible = false;
					grpStep4.Visible = false;
					grpStep5.Visible = false;
					btnUntick.Visible = true;
					btnFinish.Text = "&Next";
					btnBack.Enabled = true;
					break;
				case WizardStep.Step4:
					_currentStep = WizardStep.Step3;
					// Reset changes made to deleted row keeps.
					_deletedRows = new SortedDictionary<int, string[]>(_originalDeletedRows);
					grpStep1.Visible = false;
					grpStep2.Visible = false;
					// Only the Step 3 group is shown for Step 3.
					grpStep3.Visible = true;
					grpStep4.Visible = false;
					grpStep5.Visible = false;
					btnFinish.Text = "&Next";
					btnBack.Enabled = true;
					break;
				case WizardStep.Step5:
					// With a classifier template, Step 5 goes back to Step 4. Without one, Steps 3
					// and 4 are skipped and it returns to Step 2, restoring _deletedRows from
					// _originalDeletedRows just as the Step 4 case does.
					if (CurrentCompany.ClassifierTemplateID.HasValue){
						_currentStep = WizardStep.Step4;
						grpStep1.Visible = false;
						grpStep2.Visible = false;
						grpStep3.Visible = false;
						grpStep4.Visible = true;
						grpStep5.Visible = false;
					} else{
					_currentStep = WizardStep.Step2;
					// Reset changes made to deleted row keeps.
					_deletedRows = new SortedDictionary<int, string[]>(_originalDeletedRows);
					grpStep1.Visible = false;
					grpStep2.Visible = true;
					grpStep3.Visible = false;
					grpStep4.Visible = false;
					grpStep5.Visible = false;
					btnUntick.Visible = true;
					}
					btnFinish.Text = "&Next";
					btnBack.Enabled = true;
					break;
			}
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}
	/// <summary>
	/// Btns the finish_ click.
	/// </summary>
	private void btnFinish_Click(object sender, EventArgs e){
		try {
			// Each case sets Untick visibility and then runs that step's handler. Exceptions go to
			// Program.HandleError, so the wizard stays open on failure.
			switch (_currentStep) {
				case WizardStep.Step1:
					btnUntick.Visible = false;
					AfterStep1();
					break;
				case WizardStep.Step2:
					btnUntick.Visible = true;
					AfterStep2();
					break;
				case WizardStep.Step3:
					AfterStep3();
					break;
				case WizardStep.Step4:
					btnUntick.Visible = false;
					AfterStep4();
					break;
				case WizardStep.Step5:
					btnUntick.Visible = false;
					AfterStep5();
					break;
			}
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}
	private void gridSelectColumnsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e){
		try {
			var gv = sender as GridView;
			// Visible row 0 gets a check box, row 1 the type combo and row 2 the designator combo.
			// Preview rows keep the column's default editor.
			switch (gv.GetVisibleIndex(e.RowHandle)) {
				case 0:
					e.RepositoryItem = gv.GridControl.RepositoryItems["repositoryItemCheckEdit"];
					break;
				case 1:
					e.RepositoryItem = gv.GridControl.RepositoryItems["repositoryItemComboBoxTypes"];
					break;
				case 2:
					e.RepositoryItem = gv.GridControl.RepositoryItems["repositoryItemComboBoxDesignators"];
					break;
			}
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}
	private void gridSelectColumnsView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e){
		try {
			var visibleIndex = (sender as GridView).GetVisibleIndex((sender as GridView).FocusedRowHandle);
			// Cancels editing on preview rows, which start at visible index 3.
			e.Cancel = (visibleIndex > 2);
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}
	private void gridSelectColumnsView_CellValueChanged(object sender, CellValueChangedEventArgs e){
		try {
			var gv = sender as GridView;
			DataRowView drv;
			var visibleIndex = gv.GetVisibleIndex(e.RowHandle);
			// The Type row's value is forced back to Text when this column's designator row
			// (DataView row 2) reads Account Number. For example, picking another type for such a
			// column resets it to Text.
			if (visibleIndex == 1) {
				var dv = (DataView)gv.DataSource;
				drv = dv[1];
				var drv0 = dv[2];
				if (drv0[e.Column.FieldName] as string == "Account Number" && e.Value as string != "Text") {
					drv[e.Column.FieldName] = "Text";
				}
			} else if (visibleIndex == 2 && e.Value as string == "Account Number") {
				var dv = (DataView)gv.DataSource;
				drv = dv[1];
				drv[e.Column.FieldName] = "Text";
			}
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}
	private void gridSelectColumnsView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e){
		try {
			var visibleIndex = (sender as GridView).GetVisibleIndex(e.RowHandle);
			// The three settings rows get bold captions and no indicator image.
			if (visibleIndex==0) {
		e.Info.Appearance.Font = new Font("Arial", 9, FontStyle.Bold);
		e.Info.ImageIndex = -1;
		e.Info.DisplayText = "Include";
		} else if(visibleIndex==1){
		e.Info.Appearance.Font = new Font("Arial", 9, FontStyle.Bold);
		e.Info.ImageIndex = -1;
		e.Info.DisplayText = "Type";
		} else if(visibleIndex==2) {
		e.Info.Appearance.Font = new Font("Arial", 9, FontStyle.Bold);
		e.Info.ImageIndex = -1;
		e.Info.DisplayText = "Designation";
		} else if(visibleIndex>2){
		e.Info.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
		// Preview rows are numbered from 1. For example, visible index 3 shows "1" and index 5
		// shows "3".
		e.Info.DisplayText = string.Format("{0}", (visibleIndex - 2));
		}
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}
	/// <summary>
	/// Gridselectcolumnsviews the row style.
	/// </summary>
	private void gridSelectColumnsView_RowStyle(object sender, RowStyleEventArgs e){
		try {
			var gv = sender as GridView;
			var visibleIndex = gv.GetVisibleIndex(e.RowHandle);
			// A negative visible index leaves the row unstyled.
			if (visibleIndex < 0) return;
			if (visibleIndex<3) {
				e.Appearance.BackColor = Color.Transparent;
			}
			else {
				// Subtracting 3 makes the first preview row index 0. For example, visible index 5
				// asks for the highlight of preview row 2.
				var rowStyle = GetPreviewRowHighlight(visibleIndex - 3);
				ApplyPreviewRowHighlight(e, rowStyle);
			}
		} catch (Exception ex) {
			Program.HandleError(ex);
		}
	}}
}
