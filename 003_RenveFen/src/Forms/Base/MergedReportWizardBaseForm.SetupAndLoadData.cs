/*
 * Loads a merged report's saved settings and CSV data when the wizard form opens, and builds the
 * table behind the column-selection grid. The Load handler sets the static lock context, starts at
 * Step1, calls the overridable FormSetup hook and then LoadData; any exception is reported and the
 * form closes. LoadData gets the report from the overridable GetMergedReport, restores the saved
 * column and row settings, and parses the files. If both a saved and a new file exist, it merges
 * them by the key column into the class's row collections. It then fills a DataTable whose first
 * three rows describe each column and whose remaining rows are the data.
 */
#pragma warning restore IDE1006 // Naming Styles

using System.Linq ;
using RenveFen.Utilities ;

namespace RenveFen.Forms.Base
{
	public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
	{
		protected string WorkingSelectedRows
		{
			get { return this.drs ; }
			set { this.drs = value ; }
		}

		protected int WorkingKeyColumn
		{
			get { return this.drt ; }
			set { this.drt = value ; }
		}

		protected int WorkingAmountColumn
		{
			get { return this.dru ; }
			set { this.dru = value ; }
		}

		private System.Collections.Generic.List<int>							_selectedColumnList		= new System.Collections.Generic.List<int>() ;
		private System.Collections.Generic.List<int>							_selectedRowList		= new System.Collections.Generic.List<int>() ;
		private System.Collections.Generic.List<string>							_designatorList			= new System.Collections.Generic.List<string>() ;
		/// <summary>
		/// Keyed by row position, holding that row's fields; rebuilt on every LoadData, so stale
		/// inserts from a previous load never carry over.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<int,string[]>		_insertedRows			= new System.Collections.Generic.SortedDictionary<int,string[]>() ;
		/// <summary>
		/// Snapshot of the deletable rows as the merge first produced them, separate from
		/// _deletedRows so the two can diverge.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<int,string[]>		_originalDeletedRows	= new System.Collections.Generic.SortedDictionary<int,string[]>() ;
		private System.Collections.Generic.SortedDictionary<int,string[]>		_deletedRows			= new System.Collections.Generic.SortedDictionary<int,string[]>() ;
		private System.Collections.Generic.List<int>							_deletedRowsToKeep		= new System.Collections.Generic.List<int>() ;
		private bool															firstPass				= true ;

		public MergedReportWizardBaseForm()
		{
			this.InitializeComponent() ;
		}

		/// <summary>
		/// Optional newFile defaults to null; the stored arguments are read later by LoadData
		/// through the form's properties.
		/// </summary>
		public MergedReportWizardBaseForm(RenveFen.Data.Company company,string calculationType,int calculationID,string columnFilterSheetName,string rowFilterSheetName,byte[] newFile = null) : this()
		{
			this.drh		= company ;
			this.dri		= calculationType ;
			this.drj		= calculationID ;
			this.drk		= columnFilterSheetName ;
			this.drl		= rowFilterSheetName ;
			this.drn		= newFile ;
		}

		/// <summary>
		/// Empty hook run before LoadData, so an override can prepare controls the data loading
		/// relies on.
		/// </summary>
		protected virtual void FormSetup()
		{
		}

		private void MergedReportWizardBaseForm_Load(
			object			sender,
			System.EventArgs	e
			)
		{
			if ( !this.DesignMode )
			{
				try 
				{
					// The lock context is static, so it is shared by every form and set to the
					// current company before any data is read.
					RenveFen.Forms.Base.LockInfo.CalculationType	= "Company" ;
					RenveFen.Forms.Base.LockInfo.ItemID			= this.CurrentCompany.ID ;
					this._currentStep							= MergedReportWizardBaseForm.WizardStep.Step1 ;
					this.FormSetup() ;
					this.LoadData() ;
					this.btnUntick.Visible						= false ;
				}
				catch ( System.Exception exception )
				{
					RenveFen.Forms.Program.HandleError(exception) ;
					this.Close() ;
				}
			}
		}

		/// <summary>
		/// The base returns null and LoadData reads its ID at once, so a derived form must override
		/// this or loading throws and the form closes.
		/// </summary>
		protected virtual RenveFen.Data.MergedReport GetMergedReport()
		{
			return null ;
		}

		private void LoadData()
		{
			this.OriginalReport			= this.GetMergedReport() ;
			// Only a saved report (ID above zero) restores its file and settings; otherwise the
			// working values stay as they were.
			if ( this.OriginalReport.ID > 0 )
			{
				this.LeftReportFile			=                                       System.Convert.FromBase64String (this.OriginalReport.OriginalFile) ;
				this.WorkingSelectedColumns	=               this.OriginalReport.SelectedColumns ;
				this.WorkingColumnTypes		=               this.OriginalReport.ColumnTypes ;
				this.WorkingDesignators		=               this.OriginalReport.Designators ;
				this.WorkingSelectedRows	=               this.OriginalReport.SelectedRows ;
				this.WorkingKeyColumn		=               this.OriginalReport.KeyColumn ;
			}
			this._insertedRows				=           new System.Collections.Generic.SortedDictionary<int, string[]>() ;
			// No new file: the grid shows the existing file as is, without the merge step or its
			// message.
			if ( this.RightReportFile == null )
			{
				this._leftFileLines			= RenveFen.Utilities.FileUtils.ParseCsv(this.LeftReportFile,false,false) ;
				this._rightFileLines		= RenveFen.Utilities.FileUtils.ParseCsv(this.LeftReportFile,false,false) ;
				this._newRightFileLines		= this._rightFileLines ;
				this._merger				= new RenveFen.Utilities.Merger<string[],string>(
														this._leftFileLines,
														this._rightFileLines,
														rf => rf[this.WorkingKeyColumn],
														rf => string.IsNullOrEmpty(rf)
													  ) ;
			}
			else if ( this.LeftReportFile == null )
			{
				this._leftFileLines			=     new System.Collections.Generic.List     <string[]>() ;
				this._rightFileLines		= RenveFen.Utilities.FileUtils.ParseCsv(this.RightReportFile,false,false) ;
				this._newRightFileLines		= this._rightFileLines ;
			}
			else
			{
				this._leftFileLines			= RenveFen.Utilities.FileUtils.ParseCsv(this.LeftReportFile ,false,false) ;
				this._rightFileLines		= RenveFen.Utilities.FileUtils.ParseCsv(this.RightReportFile,false,false) ;
				// Each failed check closes the form and returns, since Close alone would let
				// LoadData go on with unusable data.
				if ( this._rightFileLines.Count == 0 )
				{
					DevExpress.XtraEditors.XtraMessageBox.Show(
						this,
						"There is no data in the file.",
						"No Data",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Warning
						) ;
						this.Close() ;
						return ;
				}
				if ( this._rightFileLines.Count > 0 && this.WorkingKeyColumn > this._rightFileLines[0].Length )
				{
					DevExpress.XtraEditors.XtraMessageBox.Show(
						this,
						"There are not enough columns in the new file to do a merge.",
						"Too Few Columns",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Warning
						) ;
						this.Close() ;
						return ;
				}
				if ( this._leftFileLines.Count > 0 && this._rightFileLines.Count > 0 &&
					 this._leftFileLines [0].Length != this._rightFileLines [0].Length
					 )
				{
					System.Text.StringBuilder msb	=               new System.Text.StringBuilder()
													.AppendLine("The number of columns being imported has changed. The number of columns must be consistent.")
													.AppendLine("Please use the <b>Re-Filter</b> option to check the format of the last imported trial balance.")
													;
					// This setting is static, so HTML text stays enabled for later message boxes
					// as well, letting the bold tag render here.
					DevExpress.XtraEditors.XtraMessageBox.AllowHtmlText	= true ;
					DevExpress.XtraEditors.XtraMessageBox.Show(
						this,
						msb.ToString(),
						"Mismatched Number Of Columns",
						System.Windows.Forms.MessageBoxButtons.OK,
						System.Windows.Forms.MessageBoxIcon.Warning
					) ;
					this.Close() ;
					return ;
				}
				// The key selector reads each line's cell at WorkingKeyColumn; the second lambda
				// treats null or empty keys as a match.
				this._merger				= new RenveFen.Utilities.Merger<string[],string>(
														this._leftFileLines,
														this._rightFileLines,
														rf => rf[this.WorkingKeyColumn],
														rf => string.IsNullOrEmpty(rf)
													  ) ;
				// Item1 becomes the grid's rows, Item2 the inserted rows and Item3 the rows that
				// may be deleted.
				var mergeResult				= this._merger.MergeData(
														this._merger.DeletedKeys.ToList()
													 ) ;
				this._newRightFileLines		= mergeResult.Item1 ;
				this._insertedRows			= mergeResult.Item2 ;
				this._deletedRows			= mergeResult.Item3 ;
				// The copy holds the same string arrays but its own entries, so removing keys from
				// _deletedRows leaves this snapshot intact.
				this._originalDeletedRows	= new System.Collections.Generic.SortedDictionary<int,string[]>(mergeResult.Item3) ;
				System.Text.StringBuilder sb = new System.Text.StringBuilder()
										 .AppendLine("There has been a merge performed on the existing file:")
										 .AppendLine()
										 .AppendWhen(
											 () => { return this._merger.NewKeys.Count > 0 ; },
											 nsb => { return nsb.AppendFormattedLine("\t{0} row(s) inserted" ,this._merger.NewKeys.Count    .ToString()) ; }
											 )
										 .AppendWhen(
											 () => { return this._merger.DeletedKeys.Count > 0 ; },
											 nsb => { return nsb.AppendFormattedLine("\t{0} row(s) can be deleted" ,this._merger.DeletedKeys.Count.ToString()) ; }
											 )
										 .AppendLine()
										 .AppendLine("Please re-inspect the data to ensure that everything is as required.") ;
				DevExpress.XtraEditors.XtraMessageBox.Show(
					this,
					sb.ToString(),
					"Merge Performed",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Warning
					) ;
			}
			this._columnSelectData			=        new System.Data.DataTable("ColumnSelection") ;
			// The widest line sets the number of grid columns: lines of 4 and 6 fields give
			// Column0 to Column5, and shorter lines leave their trailing cells empty. An empty
			// list makes Max throw, which the Load handler catches.
			var maxRows						= this._newRightFileLines.Max(fl => fl.Length) ;
			for ( int colIndex = 0 ; colIndex < maxRows ; colIndex ++ )
			{
				// Columns added by name alone are string columns, so the flags written below are
				// stored as text.
				this._columnSelectData.Columns.Add(string.Format("Column{0}",colIndex)) ;
			}
			var row1						= this._columnSelectData.NewRow() ;
			for ( int i = 0 ; i < maxRows ; i ++ )
			{
				// Row 1 holds each column's selected flag, row 2 its type and row 3 its
				// designator, all before the data rows.
				row1[i]						= false ;
			}
			var colTypes					=           new System.Collections.Generic.List<string>() ;
			if ( !string.IsNullOrEmpty(this.WorkingColumnTypes) )
			{
				colTypes					= this.WorkingColumnTypes.Split(new char[]{','}).ToList() ;
			}
			var row2						= this._columnSelectData.NewRow() ;
			for ( int i = 0 ; i < maxRows ; i ++ )
			{
				row2[i]						= "Standard" ;
			}
			var desigs						=           new System.Collections.Generic.List<string>() ;
			if ( !string.IsNullOrEmpty(this.WorkingDesignators) )
			{
				desigs						= this.WorkingDesignators.Split(new char[]{','}).ToList() ;
			}
			var row3						= this._columnSelectData.NewRow() ;
			for ( int i = 0 ; i < maxRows ; i ++ )
			{
				row3[i]						= "Unspecified" ;
			}
			if ( !string.IsNullOrEmpty(this.WorkingColumnTypes) )
			{
				// The key column is labelled only when saved column types exist, so a report
				// without types shows it as Unspecified.
				row3[this.WorkingKeyColumn]	= "Account Number" ;
			}
			var indices						=           new System.Collections.Generic.List<int>() ;
			if ( !string.IsNullOrEmpty(this.WorkingSelectedColumns) )
			{
				  indices					= RenveFen.Utilities.MiscUtils.ParseIntSequenceString(this.WorkingSelectedColumns) ;
			}
			// Types and designators are matched to selected columns by position, not by column
			// index. For example, selected columns 2 and 5 with types "Text,Number" set row2[2] to
			// Text and row2[5] to Number. If there is only one designator, row3[5] keeps its
			// default.
			if ( indices.Count > 0 )
			{
				for ( int i = 0 ; i < indices.Count ; i ++ )
				{
					int colIndex			= indices[i] ;
					row1[colIndex]			= true ;
					if ( colTypes.Count >= i + 1 )
					{
						row2[colIndex]		= colTypes[i] ;
					}
					if ( desigs.Count >= i + 1 )
					{
						row3[colIndex]		= desigs[i] ;
						if ( desigs[i] == "Amount" )
						{
							this.WorkingAmountColumn = i ;
						}
					}
					// When _designatorList has entries and column types were saved, its entry
					// replaces the saved designator at the same position.
					if ( this._designatorList.Count > 0 && !string.IsNullOrEmpty(this.WorkingColumnTypes) )
					{
						if ( this._designatorList.Count >= i + 1 )
						{
							row3[colIndex]	= this._designatorList[i] ;
						}
						if ( this._designatorList[i] == "Amount" )
						{
							this.WorkingAmountColumn = i ;
						}
					}
				}
			}
			else
			{
				// With no saved selection, every column starts selected.
				for ( int i = 0 ; i < maxRows ; i ++ )
				{
					row1[i]					= true ;
				}
			}
			// BeginLoadData suspends notifications and index updates while the rows are added, and
			// EndLoadData restores them.
			this._columnSelectData.BeginLoadData() ;
			this._columnSelectData.Rows.Add(row1) ;
			this._columnSelectData.Rows.Add(row2) ;
			this._columnSelectData.Rows.Add(row3) ;
			for ( int i = 0 ; i < this._newRightFileLines.Count ; i ++ )
			{
				var row						= this._columnSelectData.NewRow() ;
				var frow					= this._newRightFileLines[i] ;
				for ( int colIndex = 0 ; colIndex < frow.Length ; colIndex ++ )
				{
					row[colIndex]			= frow[colIndex] ;
				}
				this._columnSelectData.Rows.Add(row) ;
			}
			this._columnSelectData.EndLoadData() ;
			this.gridSelectColumns.DataSource = this._columnSelectData ;
			foreach ( DevExpress.XtraGrid.Columns.GridColumn gc in this.gridSelectColumnsView.Columns )
			{
				gc.AppearanceHeader.Font			= new System.Drawing.Font("Arial",9F,System.Drawing.FontStyle.Bold) ;
				gc.AppearanceHeader.TextOptions.HAlignment
													= DevExpress.Utils.HorzAlignment.Center ;
				gc.AppearanceHeader.TextOptions.VAlignment
													= DevExpress.Utils.VertAlignment.Center ;
				// Captions are 1-based, so the first column shows as 1 instead of its index 0.
				gc.Caption							= string.Format("{0}",gc.AbsoluteIndex + 1) ;
				gc.ShowButtonMode					= DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways ;
				gc.BestFit() ;
			}
		}
	}
}
