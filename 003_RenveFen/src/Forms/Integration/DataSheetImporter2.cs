/*
 * Drives a data sheet import form: it builds one navigation page per data source control found by
 * reflection, loads and saves the import map definition through server calls, and lays out a
 * mapping row at worksheet row index 4. In that row, each integration column gets a dropdown that
 * lists source column names. Edits to that row are written back into
 * _currentImportDefinition.MappedColumns, and _mappingIssues holds problems found along the way.
 * Every method uses the same tracing wrapper: entry is traced with a start timestamp, and a
 * failure is traced with the exception before being rethrown. LoadDataSources has to create and
 * tag the pages before LoadImportDefinitionData looks one up by Tag, and the definition has to be
 * loaded before the mapping row is built or edited.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraBars.Navigation;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;

using RenveFen.Data.DataIntegration;
using RenveFen.Forms.Integration.DataSources;
using RenveFen.Helpers;
using RenveFen.Utilities;

namespace RenveFen.Forms.Integration
{
	public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
	{
		/// <summary>
		/// Adds the mapping options to data sheet.
		/// </summary>
		private void AddMappingOptionsToSheet()
		{
			const string methodName = "AddMappingOptionsToSheet()";
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			// startTicks stays 0 unless entry tracing is on, so the elapsed time passed to
			// TraceLeave is only meaningful when entry was traced.
			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				// Nothing on the sheet changes unless the grid is bound to a DataTable.
				if (dataGridView1.DataSource is DataTable)
				{
					// The workbook must contain a sheet named ColumnSourceValidation; its used
					// range is both the dropdown source and the set that IsColumnMappable checks
					// saved mappings against.
					CellRange cellRange = DataSheetPreviewBook.Document.Worksheets.SingleOrDefault(x => x.Name == "ColumnSourceValidation").GetUsedRange();
					// The range is wrapped as a ValueObject so the list validations added below
					// can use it as their source.
					ValueObject valueObject = ValueObject.FromRange(cellRange);
					// Insert a blank row (theory is we will use this for what we match to)
					DataSheetPreviewBook.ActiveWorksheet.Rows.Insert(4);
					// The sheet column index advances for every integration column, including
					// skipped ones, so sheet column N always lines up with Columns[N], which
					// UpdateMappingFromSheet relies on.
					int column = 0;

					// Fills the culture dropdown with every culture .NET reports.
					ricbCultures.Items.AddRange(CultureInfo.GetCultures(CultureTypes.AllCultures));
					// The source column list is cleared first, so each run rebuilds it from the
					// current definition.
					ricbSourceColumns.Items.Clear();

					foreach (IntegrationColumn integrationColumn in _currentImportDefinition.IntegrationDefinition.Columns)
					{
						// Row ID and audit columns get no dropdown, but their column slot is still
						// used. For example, Columns [RowID, Name, CreateDate, Amount] put Name at
						// sheet column 1 and Amount at column 3, leaving columns 0 and 2 bare.
						if (integrationColumn.Type == IntegrationColumnType.RowID ||
							integrationColumn.Type == IntegrationColumnType.CreatedBy ||
							integrationColumn.Type == IntegrationColumnType.CreateDate ||
							integrationColumn.Type == IntegrationColumnType.UpdatedBy ||
							integrationColumn.Type == IntegrationColumnType.UpdateDate)
						{
							column++;
							continue;
						}

						ricbSourceColumns.Items.Add(integrationColumn.Name);
						// List validation on the row 4 cell limits its value to entries of the
						// ColumnSourceValidation range.
						DataSheetPreviewBook.ActiveWorksheet.DataValidations.Add(DataSheetPreviewBook.ActiveWorksheet[4, column], DevExpress.Spreadsheet.DataValidationType.List, valueObject);
						DataSheetPreviewBook.ActiveWorksheet[4, column].FillColor = DevExpress.Utils.ColorUtils.FlatBarBackColor;
						DataSheetPreviewBook.ActiveWorksheet[4, column].Borders.SetOutsideBorders(Color.Black, BorderLineStyle.Thin);

						// Check if there's a value selected to map to
						DataImportMappedColumn mappedColumn = _currentImportDefinition.MappedColumns.SingleOrDefault(x => x.MapsToSpreadSheetColumn == integrationColumn.Name);
						// The SingleOrDefault lookup above throws if two mappings target the same
						// column; a mapping with a blank source name counts as unmapped and leaves
						// the cell empty.
						if (mappedColumn != null && !string.IsNullOrWhiteSpace(mappedColumn.ColumnName))
						{
							// When the saved source name is no longer offered, one
							// MappedColumnRemovedIssue is recorded per column (matched
							// case-insensitively), and the cell is shaded instead of being given a
							// value.
							if (!IsColumnMappable(mappedColumn, cellRange))
							{
								if(!_mappingIssues.Any(x => string.Equals(x.ColumnName, mappedColumn.MapsToSpreadSheetColumn, StringComparison.OrdinalIgnoreCase)))
								{
									_mappingIssues.Add(new MappedColumnRemovedIssue(mappedColumn.MapsToSpreadSheetColumn));
								}

								DataSheetPreviewBook.ActiveWorksheet[4, column].FillColor = Color.LightSalmon;
							}
							else
							{
								// Writing the saved source name restores the user's previous
								// choice in the dropdown cell.
								DataSheetPreviewBook.ActiveWorksheet[4, column].Value = mappedColumn.ColumnName;
							}

							// Any recorded issue for this column, of any kind, shades the cell,
							// even when its mapping is still valid.
							if (_mappingIssues.Any(x => string.Equals(x.ColumnName, integrationColumn.Name, StringComparison.OrdinalIgnoreCase)))
							{
								DataSheetPreviewBook.ActiveWorksheet[4, column].FillColor = Color.LightSalmon;
							}
						}

						// Set the columns widths to be no less than 500 and no more than 5000
						if (DataSheetPreviewBook.ActiveWorksheet.Columns[column].Width < 500)
						{
							// With the 500 and 5000 bounds, a width of 320 becomes 500, a width of
							// 6200 becomes 5000, and a width of 1200 is left as is.
							DataSheetPreviewBook.ActiveWorksheet.Columns[column].Width = 500;
						}

						if (DataSheetPreviewBook.ActiveWorksheet.Columns[column].Width > 5000)
						{
							DataSheetPreviewBook.ActiveWorksheet.Columns[column].Width = 5000;
						}

						column++;
					}
				}
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				// A bare throw keeps the original stack trace after the failure has been traced.
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		/// <summary>
		/// Determines whether [is mapped column mappable] [the specified mapped column].
		/// </summary>
		/// <param name="mappedColumn">The mapped column.</param>
		/// <param name="validMappableColumns">The valid mappable columns.</param>
		/// <returns><c>true</c> if [is mapped column mappable] [the specified mapped column]; otherwise, <c>false</c>.</returns>
		private bool IsColumnMappable(DataImportMappedColumn mappedColumn, CellRange validMappableColumns)
		{
			const string methodName = "IsColumnMappable(DataImportMappedColumn, CellRange)";
			string[] parameterNames = { "mappedColumn", "validMappableColumns" };
			object[] parameterValues = { mappedColumn, validMappableColumns };
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, parameterNames, parameterValues))
			{
				log.TraceEnter(methodName, traceOptions, parameterNames, parameterValues);
				startTicks = Stopwatch.GetTimestamp();
			}

			bool returnValue;
			try
			{
				string mappedColumnName = mappedColumn.ColumnName;
				// Returns true when any cell in the range, converted with ToString, equals the
				// saved name exactly. The comparison is case-sensitive, so a case or whitespace
				// difference counts as unmappable, and an empty range gives false.
				returnValue = validMappableColumns.ToList().Any(c => c.ToString() == mappedColumnName);
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			// The return value is traced under a null name, marking it as the result rather than a
			// parameter.
			string[] returnNames = { null };
			object[] returnValues = { returnValue };
			if (log.ShouldTrace(methodName, traceOptions, returnNames, returnValues))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
			}
			return returnValue;
		}

		private void SaveImportDefinition()
		{
			const string methodName = "SaveImportDefinition()";
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				// The save runs as a blocking wait operation with an indeterminate progress
				// display while the server call completes.
				WaitOperationManager.Instance.StartBlockingWaitOperation(
					this,
					new IndeterminateWaitOperationTask("Saving import information...", string.Empty),
					controller =>
					{
						// The UTC time and the current user are stamped before posting so the
						// server stores them. The object returned by the save call then replaces
						// _currentImportDefinition, so later edits and saves work on the server's
						// copy without a reload.
						_currentImportDefinition.LastImportDate = DateTime.UtcNow;
						_currentImportDefinition.LastImportRunBy = Program.CurrentUser.FullName;

						// Save the new map
						DataImportMapDefinition retVal = Utils.ServerPostCall<DataImportMapDefinition>(
							"DataImportMapping/SaveImportDataMapping",
							_currentImportDefinition);

						// Set the current definition to the new definition, this is so we don't have to reload the import for the user
						_currentImportDefinition = retVal;
					});
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		private void LoadImportDefinitionData()
		{
			const string methodName = "LoadImportDefinitionData()";
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				WaitOperationManager.Instance.StartBlockingWaitOperation(
					this,
					new IndeterminateWaitOperationTask("Saving DataSheet information...", string.Empty),
					controller =>
					{
						// Load the definition from the databsae for this ID
						_currentImportDefinition = Utils.ServerPostCall<DataImportMapDefinition>(
							"DataImportMapping/GetImportDataMapping",
							_integrationDefinitionId);

						// A MapVersion of 0 is the only case in which CreateBy is set here.
						if (_currentImportDefinition.MapVersion == 0)
						{
							// They've opened a new importer, set the create info
							_currentImportDefinition.CreateBy = Program.CurrentUser.FullName;
						}

						// Assign the import map definition to the definition.  We distinct it by grouping by Unique ID since evidently sometimes the database gets added with duplicates
						List<IntegrationColumn> columns = _currentImportDefinition.IntegrationDefinition.Columns.GroupBy(p => p.UniqueID)
							.Select(x => x.FirstOrDefault())
							.ToList();
						// GroupBy keeps keys in order of first appearance and the first item of
						// each group. For example, UniqueIDs [A, B, A, C] become [A, B, C]. This
						// shorter list sets the sheet column layout that AddMappingOptionsToSheet
						// and UpdateMappingFromSheet index into.
						_currentImportDefinition.IntegrationDefinition.Columns = columns;

						// Title it
						Text = "Import Data Into Data sheet: " + _currentImportDefinition.Name;

						// Load metadata
						lblVersion.Text = $"v{_currentImportDefinition.MapVersion}";

						// With no saved DataSourceType, the pane keeps its current page and no
						// settings are loaded. Otherwise exactly one page must carry that type
						// name as its Tag, or Single throws.
						if (!string.IsNullOrWhiteSpace(_currentImportDefinition.DataSourceType))
						{
							// Get the page with the corresponding type saved into the map
							navigationPaneSource.SelectedPage =
								navigationPaneSource.Pages.Single(x => x.Tag.ToString() == _currentImportDefinition.DataSourceType) as
									NavigationPage;

							// Load the settings into the corresponding page
							DataSourceUserControlBase currentDataSource = GetCurrentDataSourceUserControl();

							// Only a failure while loading settings is caught. It is reported in a
							// message box and then ignored, so the sheet name below is still
							// applied; any other failure propagates out of the wait operation.
							try
							{
								currentDataSource.LoadSettings(_currentImportDefinition.Settings);
							}
							catch (Exception)
							{
								controller.ShowMessageBox(
									"The data source settings could not be loaded correctly.  Please check in case any options have changed.",
									"Load data source Settings...",
									MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
						}

						// Update the sheet with how I've been viewing this
						DataSheetPreviewBook.ActiveWorksheet.Name =
							_currentImportDefinition.IntegrationDefinition.SheetName;
					});
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		private void ViewDataImported_Click(object sender, EventArgs e)
		{
			const string methodName = "ViewDataImported_Click(Object, EventArgs)";
			string[] parameterNames = { "sender", "e" };
			object[] parameterValues = { sender, e };
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, parameterNames, parameterValues))
			{
				log.TraceEnter(methodName, traceOptions, parameterNames, parameterValues);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				// Nothing happens when no row is selected or the selected row is not a
				// DataImportMapDefinition.
				if (luePreviousImports.GetSelectedDataRow() is DataImportMapDefinition previewData)
				{
					// The stored bytes of the earlier import are turned back into a DataTable and
					// shown in a modal dialog.
					PreviousDataImportTable previousDataImportTable = new PreviousDataImportTable
					{
						SourceData = DataTableHelpers.GetTable(previewData.DataTableBytes)
					};

					previousDataImportTable.ShowDialog();
				}
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		private void LoadDataSources()
		{
			const string methodName = "LoadDataSources()";
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceEnter(methodName, traceOptions, (string[])null, (object[])null);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				// Layout is suspended while pages are added and resumed once at the end, so the
				// pane lays out once rather than after each page.
				navigationPaneSource.SuspendLayout();

				// Reflection finds every non-abstract subclass of DataSourceUserControlBase in
				// this assembly, so a new data source appears here simply by existing.
				List<Type> types = Assembly.GetExecutingAssembly().GetTypes().Where(t => typeof(DataSourceUserControlBase).IsAssignableFrom(t) && !t.IsAbstract).ToList();
				foreach (Type type in types)
				{
					// These two types are left out by name and never get a page.
					if (type.Name == "TextBasedDataSourceUserControlBase" || type.Name == "TextFileDataSource")
					{
						continue;
					}
					// Activator needs a public parameterless constructor. Instances whose Title is
					// blank are dropped below and get no page.
					DataSourceUserControlBase instance = Activator.CreateInstance(type) as DataSourceUserControlBase;

					if (string.IsNullOrWhiteSpace(instance?.Title))
					{
						continue;
					}

					_dataSourceUserControls.Add(instance);
				}

				// Sorting by Title sets the order of the navigation pages.
				_dataSourceUserControls = _dataSourceUserControls.OrderBy(x => x.Title).ToList();

				foreach (DataSourceUserControlBase dataSourceUserControl in _dataSourceUserControls)
				{
					// Create a page in the navigation panel for this data source
					NavigationPage page = new NavigationPage()
					{
						Caption = dataSourceUserControl.Title,
						Image = dataSourceUserControl.Icon
					};

					// Add the user control to the container
					dataSourceUserControl.Dock = DockStyle.Fill;

					// Each control's ParametersUpdated event is routed to
					// DataSourceUserControlParametersUpdated.
					dataSourceUserControl.ParametersUpdated += DataSourceUserControlParametersUpdated;

					page.Controls.Add(dataSourceUserControl);
					// The Tag holds the control's class name, which is the key
					// LoadImportDefinitionData matches against the saved DataSourceType.
					page.Tag = dataSourceUserControl.GetType().Name;

					navigationPaneSource.Pages.Add(page);
				}

				navigationPaneSource.ResumeLayout(true);
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		private void UpdateMappingFromSheet(object sender, SpreadsheetCellEventArgs e)
		{
			const string methodName = "UpdateMappingFromSheet(Object, SpreadsheetCellEventArgs)";
			string[] parameterNames = { "sender", "e" };
			object[] parameterValues = { sender, e };
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, parameterNames, parameterValues))
			{
				log.TraceEnter(methodName, traceOptions, parameterNames, parameterValues);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				// Cell changes are ignored entirely while _updatingOutputSheet is set.
				if (!_updatingOutputSheet)
				{
					// Check if we've updated the matching row
					if (e.Cell.RowIndex == 4)
					{
						// Any edit in the mapping row clears all NotUniqueKeyMappingIssue entries.
						// ToList copies them first, because removing items from _mappingIssues
						// while enumerating the Where query would throw.
						foreach (NotUniqueKeyMappingIssue mappingIssue in _mappingIssues.Where(x => x is NotUniqueKeyMappingIssue).ToList())
						{
							_mappingIssues.Remove(mappingIssue);
						}

						// Cells to the right of the last integration column are ignored, but only
						// after the issues above have already been cleared.
						if (e.Cell.ColumnIndex >= _currentImportDefinition.IntegrationDefinition.Columns.Count) return;

						// Get the name of the column to map to
						string sourceColumnName = e.Cell.Value.ToString();
						// Get the name of the destination column
						string destinationColumnName = _currentImportDefinition.IntegrationDefinition.Columns[e.Cell.ColumnIndex].Name;

						// Check if this column exists yet
						DataImportMappedColumn mappedColumn = _currentImportDefinition.MappedColumns.SingleOrDefault(x => x.MapsToSpreadSheetColumn == destinationColumnName);
						// With no existing mapping for the destination column, a new one is added
						// with DoImport set to true; otherwise the existing mapping's source name
						// is overwritten.
						if (mappedColumn == null)
						{
							mappedColumn = new DataImportMappedColumn
							{
								DefinitionID = _currentImportDefinition.IntegrationDefinitionID,
								DoImport = true,
								ColumnName = sourceColumnName,
								MapsToSpreadSheetColumn = destinationColumnName
							};
							_currentImportDefinition.MappedColumns.Add(mappedColumn);
						}
						else
						{
							mappedColumn.MapsToSpreadSheetColumn = destinationColumnName;
							mappedColumn.ColumnName = sourceColumnName;
						}

						WaitOperationManager.Instance.StartBlockingWaitOperation(
							this,
							new IndeterminateWaitOperationTask("Updating DataSheet preview...", string.Empty),
							controller =>
							{
							});
					}
				}
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		/// <summary>
		/// Every state change of the navigation pane is cancelled, so users cannot change its
		/// state.
		/// </summary>
		private void navigationPaneSource_StateChanging(object sender, StateChangingEventArgs e)
		{
			const string methodName = "navigationPaneSource_StateChanging(Object, StateChangingEventArgs)";
			string[] parameterNames = { "sender", "e" };
			object[] parameterValues = { sender, e };
			Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "2") };
			long startTicks = 0;
			if (log.ShouldTrace(methodName, traceOptions, parameterNames, parameterValues))
			{
				log.TraceEnter(methodName, traceOptions, parameterNames, parameterValues);
				startTicks = Stopwatch.GetTimestamp();
			}

			try
			{
				e.Cancel = true;
			}
			catch (Exception exception)
			{
				string[] names = { "$exception" };
				object[] values = { exception };
				if (log.ShouldTrace(methodName, traceOptions, names, values))
				{
					log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}

			if (log.ShouldTrace(methodName, traceOptions, (string[])null, (object[])null))
			{
				log.TraceLeave(methodName, traceOptions, startTicks, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}
	}
}
