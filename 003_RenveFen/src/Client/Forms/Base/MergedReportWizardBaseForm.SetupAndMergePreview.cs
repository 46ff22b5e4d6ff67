/*
 * Keeps the merge-preview state of a report-merge wizard: the chosen columns, rows and
 * designators, and the inserted, deleted and highlighted rows of the latest preview. On load it
 * locks the current company, starts at step one and then runs the FormSetup hook, the highlight
 * legend and data loading. A merge request is built from the Working values and passed through
 * SetupReportForMerge. The preview comes from overridable hooks and is copied into the fields by
 * ApplyMergePreview.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using RenveFen.Data;

using SourceGrid;
using SourceGrid.Cells.Views;

namespace RenveFen.Client.Forms.Base
{
	public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
	{
		private List<int> _selectedColumnList = new List<int>();
		private List<int> _selectedRowList = new List<int>();
		private List<string> _designatorList = new List<string>();
		/// <summary>
		/// Keyed by row index, so each of these maps enumerates rows in ascending order.
		/// </summary>
		private SortedDictionary<int, string[]> _insertedRows = new SortedDictionary<int, string[]>();
		/// <summary>
		/// Takes precedence over _deletedRows whenever it holds any rows; see
		/// GetOriginalDeletedRowsForSelection.
		/// </summary>
		private SortedDictionary<int, string[]> _originalDeletedRows = new SortedDictionary<int, string[]>();
		private SortedDictionary<int, string[]> _deletedRows = new SortedDictionary<int, string[]>();
		private SortedDictionary<int, MergedReportRowHighlight> _previewRowHighlights = new SortedDictionary<int, MergedReportRowHighlight>();
		/// <summary>
		/// Row indexes into the deleted-row map; they are turned into key values through
		/// WorkingKeyColumn.
		/// </summary>
		private List<int> _deletedRowsToKeep = new List<int>();
		private bool firstPass = true;

		#region Event Handlers

		#region Form-Events

		public MergedReportWizardBaseForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor so that InitializeComponent runs before the
		/// fields are set; newFile defaults to null.
		/// </summary>
		public MergedReportWizardBaseForm(Company company,
			string calculationType, int calculationID,
			string columnFilterSheetName, string rowFilterSheetName,
			byte[] newFile = null)
			: this()
		{
			_currentCompany = company;
			_calculationType = calculationType;
			_calculationID = calculationID;
			_columnFilterSheetName = columnFilterSheetName;
			_rowFilterSheetName = rowFilterSheetName;
			_rightReportFile = newFile;
		}

		/// <summary>
		/// Reusable setup routines called during Form.Load Event
		/// </summary>
		protected virtual void FormSetup()
		{
		}

		private void MergedReportWizardBaseForm_Load(object sender, EventArgs e)
		{
			try
			{
				// Returning here keeps the designer from taking locks or loading data.
				if (DesignMode)
				{
					return;
				}
				// The lock is taken on the company as a whole, identified by its ID.
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompany.ID;
				_currentStep = WizardStep.Step1;

				FormSetup();
				ConfigureHighlightLegend();
				LoadData();

				btnUntick.Visible = false;
			}
			catch (Exception exception)
			{
				// After reporting the error the form closes rather than stay half set up.
				Program.HandleError(exception, Program.Severity.Medium);
				Close();
			}
		}

		#endregion Form-Events

		#endregion

		#region Merge Code

		/// <summary>
		/// Returns null in the base class; a null report reaches later steps unchanged.
		/// </summary>
		protected virtual MergedReport GetMergedReport()
		{
			return null;
		}

		/// <summary>
		/// The base version returns null, which ApplyMergePreview turns into empty lines and empty
		/// row maps.
		/// </summary>
		protected virtual MergedReportPreviewData GetMergePreview(
			MergedReport mergedReport,
			List<string[]> rightFileLines = null,
			List<string> deletedKeysToKeep = null,
			bool blankKeptDeletedRows = false)
		{
			return null;
		}

		private MergedReport BuildCurrentMergeReport()
		{
			MergedReport mergedReport = new MergedReport();

			// With no right-hand file, the request reuses the original report's ID; otherwise ID
			// keeps whatever the new object holds.
			if (RightReportFile == null)
			{
				mergedReport.ID = OriginalReport.ID;
			}

			mergedReport.SelectedColumns = WorkingSelectedColumns;
			mergedReport.ColumnTypes = WorkingColumnTypes;
			mergedReport.Designators = WorkingDesignators;
			mergedReport.KeyColumn = WorkingKeyColumn;
			mergedReport.SelectedRows = WorkingSelectedRows;

			return SetupReportForMerge(mergedReport);
		}

		private SortedDictionary<int, string[]> GetOriginalDeletedRowsForSelection()
		{
			// Falls back to the current preview's deleted rows when no original set was recorded.
			return _originalDeletedRows.Count > 0 ? _originalDeletedRows : _deletedRows;
		}

		private List<string> GetDeletedKeysToKeepFromSelection()
		{
			SortedDictionary<int, string[]> deletedRows = GetOriginalDeletedRowsForSelection();

			// Indexes missing from the map are skipped, so the lookup cannot throw. Example: keep
			// [3, 7], map keys {3, 5} and key column 0 give a list holding only row 3's first
			// cell.
			return _deletedRowsToKeep
				.Where(index => deletedRows.ContainsKey(index))
				.Select(index => deletedRows[index][WorkingKeyColumn])
				.ToList();
		}

		private List<int> GetCurrentPreviewDeletedRowIndexes()
		{
			// Uses a bitwise test, so a row whose flags include Deleted along with others still
			// counts.
			return _previewRowHighlights
				.Where(kvp => (kvp.Value & MergedReportRowHighlight.Deleted) != 0)
				.Select(kvp => kvp.Key)
				.OrderBy(index => index)
				.ToList();
		}

		private void ApplyMergePreview(MergedReportPreviewData previewData)
		{
			// Each field falls back to an empty collection, so later code never sees null.
			_leftFileLines = previewData?.LeftFileLines ?? new List<string[]>();
			_rightFileLines = previewData?.RightFileLines ?? new List<string[]>();
			_newRightFileLines = previewData?.MergedLines ?? new List<string[]>();
			_insertedRows = previewData?.InsertedRows ?? new SortedDictionary<int, string[]>();
			_deletedRows = previewData?.DeletedRows ?? new SortedDictionary<int, string[]>();
			_previewRowHighlights = previewData?.RowHighlights ?? new SortedDictionary<int, MergedReportRowHighlight>();
		}

		#endregion Merge Code

		#region Data Members

		// Backing fields of the three properties below (declared in none of the parts).
		private string _workingSelectedRows;
		private int _workingKeyColumn;
		private int _workingAmountColumn;

		protected string WorkingSelectedRows
		{
			get { return _workingSelectedRows; }
			set { _workingSelectedRows = value; }
		}

		protected int WorkingKeyColumn
		{
			get { return _workingKeyColumn; }
			set { _workingKeyColumn = value; }
		}

		protected int WorkingAmountColumn
		{
			get { return _workingAmountColumn; }
			set { _workingAmountColumn = value; }
		}

		#endregion
	}
}
