/*
 * Shows an IT10B report in a DevExpress spreadsheet where only cells marked editable can be
 * changed. After the form is shown, LoadData runs under a blocking wait dialog: it opens an xlsx
 * template from local application data, posts the parent id to a server endpoint chosen by parent
 * type, deserializes the JSON reply and writes each record's positioned properties into repeating
 * cells. Each written cell carries a FieldState tag whose lock flag the edit handler checks. A
 * filled copy saved to a temp file is deleted on close. Most members share one tracer pattern:
 * ShouldTrace, TraceEnter, then TraceLeave with the result or exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using global::RenveFen.Utilities.WaitOperations;
using Newtonsoft.Json;
using RenveFen.Client.Helpers;
using RenveFen.Data.DTO.CFC;
using RenveFen.Data.Reporting;

namespace RenveFen.Client.Forms.Dialogs
{
    public partial class IT10BViewer : RibbonForm
    {
        /// <summary>
        /// One static logger serves all instances. Each member passes its own signature string, a
        /// traceLevel tuple and optional name/value arrays to ShouldTrace, and calls TraceEnter or
        /// TraceLeave only when it returns true. The arrays built for tracing are therefore created
        /// on every call, whether or not anything is logged.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter IT10BViewerTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(IT10BViewer));

        /// <summary>
        /// Holds the deserialized server reply for the current form. The setter is private, so
        /// LoadData is the only writer here, and the records, company name and parent type are read
        /// from it after that assignment. It is traced at level 3, while most other members use
        /// level 2 and the template lookup uses level 1.
        /// </summary>
        internal IT10BReportData ReportData
        {
            get
            {
                var traceParams = new[] { Tuple.Create("traceLevel", "3") };
                // Stays 0 when tracing was off at entry; ShouldTrace is asked again at leave with
                // different arrays, so a leave record can be written with a start timestamp of 0.
                long stopwatch = 0L;

                if (IT10BViewerTracer.ShouldTrace("get_ReportData()", traceParams, null, null))
                {
                    IT10BViewerTracer.TraceEnter("get_ReportData()", traceParams, null, null);
                    stopwatch = Stopwatch.GetTimestamp();
                }

                IT10BReportData value;
                try
                {
                    value = _reportData;
                }
                catch (Exception exception)
                {
                    // The exception is reported under the name "$exception", so the leave record
                    // carries the failure in place of a return value.
                    string[] traceMemberNames = new[] { "$exception" };
                    object[] traceMemberValues = new object[] { exception };
                    if (IT10BViewerTracer.ShouldTrace("get_ReportData()", traceParams, traceMemberNames, traceMemberValues))
                    {
                        IT10BViewerTracer.TraceLeave("get_ReportData()", traceParams, stopwatch, Stopwatch.GetTimestamp(), traceMemberNames, traceMemberValues);
                    }
                    // A bare throw rethrows the same exception with its original stack trace after
                    // the leave record is written.
                    throw;
                }

                // The returned value is passed to TraceLeave under a null name, unlike parameters,
                // which carry their names.
                string[] resultNames = new string[] { null };
                object[] resultValues = new object[] { value };
                if (IT10BViewerTracer.ShouldTrace("get_ReportData()", traceParams, resultNames, resultValues))
                {
                    IT10BViewerTracer.TraceLeave("get_ReportData()", traceParams, stopwatch, Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return value;
            }
            private set
            {
                // The incoming value is captured before the assignment so the enter record shows
                // what is being stored.
                string[] traceMemberNames = new[] { "value" };
                object[] traceMemberValues = new object[] { value };
                var traceParams = new[] { Tuple.Create("traceLevel", "3") };
                long stopwatch = 0L;

                if (IT10BViewerTracer.ShouldTrace("set_ReportData(IT10BReportData)", traceParams, traceMemberNames, traceMemberValues))
                {
                    IT10BViewerTracer.TraceEnter("set_ReportData(IT10BReportData)", traceParams, traceMemberNames, traceMemberValues);
                    stopwatch = Stopwatch.GetTimestamp();
                }

                try
                {
                    _reportData = value;
                }
                catch (Exception exception)
                {
                    // On failure the arrays are reassigned, so the leave record carries the
                    // exception instead of the stored value.
                    traceMemberNames = new[] { "$exception" };
                    traceMemberValues = new object[] { exception };
                    if (IT10BViewerTracer.ShouldTrace("set_ReportData(IT10BReportData)", traceParams, traceMemberNames, traceMemberValues))
                    {
                        IT10BViewerTracer.TraceLeave("set_ReportData(IT10BReportData)", traceParams, stopwatch, Stopwatch.GetTimestamp(), traceMemberNames, traceMemberValues);
                    }
                    throw;
                }

                // The leave record after a successful set passes no names or values, since a
                // setter returns nothing.
                if (IT10BViewerTracer.ShouldTrace("set_ReportData(IT10BReportData)", traceParams, null, null))
                {
                    IT10BViewerTracer.TraceLeave("set_ReportData(IT10BReportData)", traceParams, stopwatch, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Static, so callers can find the template path without a viewer instance. A failure to
        /// create the folder, such as denied access, is traced and rethrown. LoadData calls this
        /// first, so such a failure ends the load.
        /// </summary>
        public static FileInfo GetIT10FormTemplateFileInfo()
        {
            var traceParams = new[] { Tuple.Create("traceLevel", "1") };
            long stopwatch = 0L;

            if (IT10BViewerTracer.ShouldTrace("GetIT10FormTemplateFileInfo()", traceParams, null, null))
            {
                IT10BViewerTracer.TraceEnter("GetIT10FormTemplateFileInfo()", traceParams, null, null);
                stopwatch = Stopwatch.GetTimestamp();
            }

            FileInfo value;
            try
            {
                // The template is expected in an RenveFen folder under local application data. The
                // folder is created when it is missing, but the xlsx itself is not checked for
                // existence here.
                var appArea = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "RenveFen" );
                var dirInfo = new DirectoryInfo( appArea );
                if (!dirInfo.Exists)
                {
                    dirInfo.Create();
                }
                // FileInfo only describes the path; a missing template surfaces only when LoadData
                // passes FullName to LoadDocument.
                value = new FileInfo( Path.Combine( appArea, "IT10BForm.xlsx" ) );
            }
            catch (Exception exception)
            {
                string[] traceMemberNames = new[] { "$exception" };
                object[] traceMemberValues = new object[] { exception };
                if (IT10BViewerTracer.ShouldTrace("GetIT10FormTemplateFileInfo()", traceParams, traceMemberNames, traceMemberValues))
                {
                    IT10BViewerTracer.TraceLeave("GetIT10FormTemplateFileInfo()", traceParams, stopwatch, Stopwatch.GetTimestamp(), traceMemberNames, traceMemberValues);
                }
                throw;
            }

            string[] resultNames = new string[] { null };
            object[] resultValues = new object[] { value };
            if (IT10BViewerTracer.ShouldTrace("GetIT10FormTemplateFileInfo()", traceParams, resultNames, resultValues))
            {
                IT10BViewerTracer.TraceLeave("GetIT10FormTemplateFileInfo()", traceParams, stopwatch, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return value;
        }

        /// <summary>
        /// Runs the designer setup and sets the application-wide window icon. This constructor
        /// alone does not set the parent id or install the custom command factory.
        /// </summary>
        public IT10BViewer()
        {
            InitializeComponent();
            Icon = Program.ApplicationIcon;
        }

        /// <summary>
        /// Chains to the parameterless constructor first so that InitializeComponent has created
        /// spreadsheetControl1 before its services are queried. The parent id and type stored here
        /// decide, in LoadData, which endpoint is called and which id is posted.
        /// </summary>
        public IT10BViewer(long parentId, CfcParent parentType) 
            : this()
        {
            _parentId = parentId;
            _parentType = parentType;

            // The control's current factory service is fetched before the replacement and handed
            // to the custom one; fetching it after ReplaceService would return the custom service
            // itself.
            var commandFactoryService = new CustomSpreadsheetCommandFactoryService((ISpreadsheetCommandFactoryService)spreadsheetControl1.GetService(typeof(ISpreadsheetCommandFactoryService)));

            // Removing existing Command Factory Service and replacing with new one
            spreadsheetControl1.ReplaceService<ISpreadsheetCommandFactoryService>(commandFactoryService);
            // The control reference is set after the replacement, once the custom service is
            // registered on that control.
            commandFactoryService.Control = spreadsheetControl1;
        }

        /// <summary>
        /// Fills the spreadsheet from the template and server data in a fixed order: load the
        /// template, locate the start cell, fetch and deserialize the report, write the records,
        /// save a temp copy, then set the default save name and window title. Any exception,
        /// including a template that fails to load, is traced and rethrown to IT10BViewer_Shown,
        /// which shows a message instead of propagating it.
        /// </summary>
        private void LoadData()
        {
            var traceParams = new[] { Tuple.Create("traceLevel", "2") };
            long stopwatch = 0L;

            if (IT10BViewerTracer.ShouldTrace("LoadData()", traceParams, null, null))
            {
                IT10BViewerTracer.TraceEnter("LoadData()", traceParams, null, null);
                stopwatch = Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    var templateInfo = GetIT10FormTemplateFileInfo();
                    // BeginUpdate holds back repainting while many cells are written. The matching
                    // EndUpdate sits in the finally block so the control resumes drawing even when
                    // a later step throws.
                    spreadsheetControl1.BeginUpdate();

                    // LoadDocument reports failure through its bool result. That result is turned
                    // into an exception so the load stops before any cell is written.
                    if (!spreadsheetControl1.Document.LoadDocument( templateInfo.FullName ))
                    {
                        throw new Exception( "Failed to load form" );
                    }

                    // IT10BRecord must carry a RepeatingElementAttribute. It names the first cell
                    // of the first record and whether later records go down rows or across
                    // columns. Without it, GetCustomAttribute returns null and the next line
                    // throws.
                    var repData = typeof(IT10BRecord).GetCustomAttribute<RepeatingElementAttribute>();
                    // Two ranges start at the same cell. originalCell never moves and serves as
                    // the format source for every record, while startCell advances by one row or
                    // column per record.
                    var originalCell = spreadsheetControl1.Document.Range[ repData.StartingCell ];
                    var startCell = spreadsheetControl1.Document.Range[ repData.StartingCell ];
                    spreadsheetControl1.SelectedCell = startCell;

                    var postData = new Dictionary<string, object>
                    {
                        { "parentId", _parentId }
                    };

                    // TransferPricingCase posts to CFC/GetIT10BData and every other parent type
                    // posts to CFC/GetTaxReturnIT10BData, both with only parentId in the body. The
                    // reply is read as a raw JSON string.
                    var httpResult = Utils.ServerPostCall<string>( "CFC/" + ( _parentType == CfcParent.TransferPricingCase ? "GetIT10BData" : "GetTaxReturnIT10BData" ), postData );
                    // Stored through the private setter. The records, company name and parent type
                    // used below all come from this object, not from the constructor arguments.
                    ReportData = JsonConvert.DeserializeObject<IT10BReportData>( httpResult );

                    // Only public instance properties whose ExcelReportItem has a position are
                    // written. The query is deferred, so it is enumerated again, and new
                    // ExcelReportItem objects are built, for every record.
                    var properties = typeof(IT10BRecord).GetProperties( BindingFlags.Public | BindingFlags.Instance ).Select( x => new ExcelReportItem( x ) ).Where( x => x.HasPosition );

                    // An empty Records list leaves the template cells untouched; the temp save,
                    // file name and title below still happen.
                    foreach (var rec in ReportData.Records)
                    {
                        foreach (var prop in properties)
                        {
                            bool locked = false;
                            object value = prop.Property.GetValue( rec );

                            if (prop.TypeConverter != null)
                            {
                                // When a property declares a converter, the raw property value is
                                // replaced by the converted one before it is written.
                                value = prop.TypeConverter.ConvertFromSource( value );
                            }

                            // Offsets are relative to the record's start cell. Example: with
                            // StartingCell B5, vertical repeat and a property at row offset 0,
                            // column offset 2, the first record writes D5 and the second D6, while
                            // the origin stays D5 for both. With horizontal repeat, the second
                            // record writes E5.
                            var destCell = startCell.Offset( prop.OffsetPosition.RowOffset, prop.OffsetPosition.ColumnOffset );
                            var originCell = originalCell.Offset( prop.OffsetPosition.RowOffset, prop.OffsetPosition.ColumnOffset );

                            destCell.SetValue( value );
                            // Only formats are pasted, so the value just set stays in place and
                            // the styling comes from the first record's cell in the template. For
                            // the first record, the destination and origin are the same cell.
                            destCell.CopyFrom( originCell, PasteSpecial.Formats );

                            // Indexing the range with 0 addresses its first cell, here the single
                            // target cell, which gets a thin black outside border.
                            destCell[ 0 ].Borders.SetOutsideBorders( Color.Black, BorderLineStyle.Thin );

                            // Only properties whose Editable setting allows editing get a yellow
                            // fill. A property with no Editable setting, or one that forbids
                            // editing, is marked locked.
                            if (prop.Editable != null && prop.Editable.AllowEdit)
                            {
                                destCell[ 0 ].Fill.BackgroundColor = Color.Yellow;
                            }
                            else
                            {
                                locked = true;
                            }

                            // The tag travels with the cell and is what
                            // spreadsheetControl1_CellBeginEdit reads to cancel edits. It also
                            // records which controlled foreign company the cell belongs to.
                            destCell[ 0 ].Tag = new FieldState( rec.ControlledForeignCompanyId, locked );
                        }

                        // Moves to the next record's start: one row down for vertical repeat, one
                        // column right otherwise.
                        startCell = repData.RepeatDirection == RepeatDirection.Vertical ? startCell.Offset( 1, 0 ) : startCell.Offset( 0, 1 );
                    }

                    // A GUID in the name keeps each viewer's temp copy distinct. The path is kept
                    // in _tempFileName so the closing handler can delete it.
                    _tempFileName = Path.Combine( Path.GetTempPath(), $"RenveFen-IT10B-{Guid.NewGuid()}.xlsx" );
                    spreadsheetControl1.SaveDocument( _tempFileName );

                    // Sets the name offered when saving, in the user's Personal folder; a company
                    // named X gives IT10B Form for X.xlsx.
                    spreadsheetControl1.Options.Save.CurrentFileName = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), $"IT10B Form for {ReportData.CompanyName}.xlsx" );
                    Text = $"RenveFen - IT10B Report for {ReportData.CompanyName}";

                    // Adds the Tax Return suffix based on the parent type sent back by the server,
                    // not on _parentType. For a company X, the title becomes RenveFen - IT10B
                    // Report for X (Tax Return).
                    if (ReportData.ParentType == CfcParent.TaxReturn)
                    {
                        Text += " (Tax Return)";
                    }
                }
                finally
                {
                    spreadsheetControl1.EndUpdate();
                }
            }
            catch (Exception exception)
            {
                string[] traceMemberNames = new[] { "$exception" };
                object[] traceMemberValues = new object[] { exception };
                if (IT10BViewerTracer.ShouldTrace("LoadData()", traceParams, traceMemberNames, traceMemberValues))
                {
                    IT10BViewerTracer.TraceLeave("LoadData()", traceParams, stopwatch, Stopwatch.GetTimestamp(), traceMemberNames, traceMemberValues);
                }
                throw;
            }

            if (IT10BViewerTracer.ShouldTrace("LoadData()", traceParams, null, null))
            {
                IT10BViewerTracer.TraceLeave("LoadData()", traceParams, stopwatch, Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void IT10BViewer_Load(object sender, EventArgs e)
        {
            string[] paramNames = new[] { "sender", "e" };
            object[] paramValues = new object[] { sender, e };
            var traceParams = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            long timestamp = 0L;
            if (IT10BViewerTracer.ShouldTrace("IT10BViewer_Load(Object, EventArgs)", traceParams, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("IT10BViewer_Load(Object, EventArgs)", traceParams, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("IT10BViewer_Load(Object, EventArgs)", traceParams, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("IT10BViewer_Load(Object, EventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("IT10BViewer_Load(Object, EventArgs)", traceParams, null, null))
            {
                IT10BViewerTracer.TraceLeave("IT10BViewer_Load(Object, EventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Asks before closing when the spreadsheet has changes. Cancel keeps the form open and
        /// skips all cleanup, Yes runs the custom Save As command before closing, and No closes
        /// without saving. Unless closing is cancelled, the temp copy is removed.
        /// </summary>
        private void IT10BViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            long timestamp = 0L;
            string[] paramNames = new[] { "sender", "e" };
            object[] paramValues = new object[] { sender, e };
            var param = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            if (IT10BViewerTracer.ShouldTrace("IT10BViewer_FormClosing(Object, FormClosingEventArgs)", param, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("IT10BViewer_FormClosing(Object, FormClosingEventArgs)", param, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Tracks the Cancel answer separately so the temp file survives while the form
                // stays open.
                bool cancelled = false;

                if (spreadsheetControl1.Modified)
                {
                    var answer = XtraMessageBox.Show( "You have made changes to data.  Do you want to save the changes and the report?", "Abandon changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning );

                    if (answer == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        cancelled = true;
                    }
                    else if (answer == DialogResult.Yes)
                    {
                        var cmd = new CustomSaveAsCommand( spreadsheetControl1 );
                        cmd.Execute();
                    }

                }
                
                // _tempFileName is set only once LoadData reaches its save step, so after a failed
                // load there may be nothing to delete. The existence check also covers a file
                // already removed.
                if (!cancelled && !string.IsNullOrWhiteSpace( _tempFileName ) && File.Exists( _tempFileName ))
                {
                    File.Delete( _tempFileName );
                }
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("IT10BViewer_FormClosing(Object, FormClosingEventArgs)", param, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("IT10BViewer_FormClosing(Object, FormClosingEventArgs)", param, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("IT10BViewer_FormClosing(Object, FormClosingEventArgs)", param, null, null))
            {
                IT10BViewerTracer.TraceLeave("IT10BViewer_FormClosing(Object, FormClosingEventArgs)", param, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Loading starts only after the form is visible, inside a blocking wait operation that
        /// shows an indeterminate "Loading data..." task with an empty second text.
        /// </summary>
        private void IT10BViewer_Shown(object sender, EventArgs e)
        {
            string[] paramNames = new[] { "sender", "e" };
            object[] paramValues = new object[] { sender, e };
            var traceParams = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            long timestamp = 0L;
            if (IT10BViewerTracer.ShouldTrace("IT10BViewer_Shown(Object, EventArgs)", traceParams, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("IT10BViewer_Shown(Object, EventArgs)", traceParams, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Loading data...", string.Empty), delegate
                {
                    // Exceptions from LoadData are caught inside the delegate and shown as a
                    // message box, so they never reach the outer catch. That catch only sees
                    // failures from starting the wait operation itself. LoadData has already
                    // traced the exception before it arrives here.
                    try
                    {
                        LoadData();
                    }
                    catch (Exception)
                    {
                        XtraMessageBox.Show("The IT10B report data faield to load.");
                    }
                });
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("IT10BViewer_Shown(Object, EventArgs)", traceParams, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("IT10BViewer_Shown(Object, EventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("IT10BViewer_Shown(Object, EventArgs)", traceParams, null, null))
            {
                IT10BViewerTracer.TraceLeave("IT10BViewer_Shown(Object, EventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Setting Handled before showing the dialog marks the control's protection warning as
        /// handled, and the form's own message is shown in its place.
        /// </summary>
        private void spreadsheetControl1_ProtectionWarning(object sender, HandledEventArgs e)
        {
            string[] paramNames = new[] { "sender", "e" };
            object[] paramValues = new object[] { sender, e };
            var traceParams = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            long timestamp = 0L;
            if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_ProtectionWarning(Object, HandledEventArgs)", traceParams, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("spreadsheetControl1_ProtectionWarning(Object, HandledEventArgs)", traceParams, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                e.Handled = true;
                ShowSpreadheetProtectionWarning();
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_ProtectionWarning(Object, HandledEventArgs)", traceParams, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("spreadsheetControl1_ProtectionWarning(Object, HandledEventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_ProtectionWarning(Object, HandledEventArgs)", traceParams, null, null))
            {
                IT10BViewerTracer.TraceLeave("spreadsheetControl1_ProtectionWarning(Object, HandledEventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Cancels editing of any cell whose FieldState tag is locked, after showing the warning.
        /// Cells without a FieldState tag, such as template cells not written by LoadData, are not
        /// blocked here and are left to the control's own rules.
        /// </summary>
        private void spreadsheetControl1_CellBeginEdit(object sender, SpreadsheetCellCancelEventArgs e)
        {
            long timestamp = 0L;
            string[] paramNames = new[] { "sender", "e" };
            object[] paramValues = new object[] { sender, e };
            var param = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_CellBeginEdit(Object, SpreadsheetCellCancelEventArgs)", param, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("spreadsheetControl1_CellBeginEdit(Object, SpreadsheetCellCancelEventArgs)", param, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The as-cast yields null for untagged cells or for tags of another type, so those
                // fall through without cancelling.
                var state = e.Cell.Tag as FieldState;
                if (state != null)
                {
                    if (state.Locked)
                    {
                        ShowSpreadheetProtectionWarning();
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_CellBeginEdit(Object, SpreadsheetCellCancelEventArgs)", param, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("spreadsheetControl1_CellBeginEdit(Object, SpreadsheetCellCancelEventArgs)", param, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_CellBeginEdit(Object, SpreadsheetCellCancelEventArgs)", param, null, null))
            {
                IT10BViewerTracer.TraceLeave("spreadsheetControl1_CellBeginEdit(Object, SpreadsheetCellCancelEventArgs)", param, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Shared by the edit handler and the protection-warning handler so both paths show the
        /// same OK-only warning text.
        /// </summary>
        private void ShowSpreadheetProtectionWarning()
        {
            var traceParams = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            long timestamp = 0L;
            if (IT10BViewerTracer.ShouldTrace("ShowSpreadheetProtectionWarning()", traceParams, null, null))
            {
                IT10BViewerTracer.TraceEnter("ShowSpreadheetProtectionWarning()", traceParams, null, null);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                XtraMessageBox.Show( "You cannot edit a cell that is either locked in the template, or contains data provided from RenveFen.", "Attempting to edit locked cell...", MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }
            catch (Exception ex)
            {
                string[] traceMemberNames = new[] { "$exception" };
                object[] traceMemberValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("ShowSpreadheetProtectionWarning()", traceParams, traceMemberNames, traceMemberValues))
                {
                    IT10BViewerTracer.TraceLeave("ShowSpreadheetProtectionWarning()", traceParams, timestamp, Stopwatch.GetTimestamp(), traceMemberNames, traceMemberValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("ShowSpreadheetProtectionWarning()", traceParams, null, null))
            {
                IT10BViewerTracer.TraceLeave("ShowSpreadheetProtectionWarning()", traceParams, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Disables the Clear Contents item in both the cell-selection and worksheet context menus,
        /// so the menu offers no way to wipe cells, including the locked ones filled from report
        /// data. The cast assumes the control supplies a CommandPopupMenu of SpreadsheetCommandId;
        /// any other menu type throws, and that exception is traced and rethrown.
        /// </summary>
        private void spreadsheetControl1_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            string[] paramNames = new[] { "sender", "e" };
            object[] paramValues = new object[] { sender, e };
            var traceParams = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            long timestamp = 0L;
            if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)", traceParams, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("spreadsheetControl1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)", traceParams, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                if (e.MenuType == SpreadsheetMenuType.CellSelection)
                {
                    ( (CommandPopupMenu<SpreadsheetCommandId>)e.Menu ).DisableMenuItem( SpreadsheetCommandId.FormatClearContentsContextMenuItem );
                }

                if (e.MenuType == SpreadsheetMenuType.Worksheet)
                {
                    ( (CommandPopupMenu<SpreadsheetCommandId>)e.Menu ).DisableMenuItem( SpreadsheetCommandId.FormatClearContentsContextMenuItem );
                }
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)", traceParams, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("spreadsheetControl1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("spreadsheetControl1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)", traceParams, null, null))
            {
                IT10BViewerTracer.TraceLeave("spreadsheetControl1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)", traceParams, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Disposes the designer component container only when called from Dispose rather than a
        /// finalizer, then always hands off to the base form. The temp file is not touched here,
        /// only by the closing handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            string[] paramNames = new[] { "disposing" };
            object[] paramValues = new object[] { disposing };
            var param = new[]
            {
                Tuple.Create("traceLevel", "2")
            };
            long timestamp = 0L;
            if (IT10BViewerTracer.ShouldTrace("Dispose(Boolean)", param, paramNames, paramValues))
            {
                IT10BViewerTracer.TraceEnter("Dispose(Boolean)", param, paramNames, paramValues);
                timestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The null check covers a form whose designer created no component container.
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                paramNames = new[] { "$exception" };
                paramValues = new object[] { ex };
                if (IT10BViewerTracer.ShouldTrace("Dispose(Boolean)", param, paramNames, paramValues))
                {
                    IT10BViewerTracer.TraceLeave("Dispose(Boolean)", param, timestamp, Stopwatch.GetTimestamp(), paramNames, paramValues);
                }
                throw;
            }
            if (IT10BViewerTracer.ShouldTrace("Dispose(Boolean)", param, null, null))
            {
                IT10BViewerTracer.TraceLeave("Dispose(Boolean)", param, timestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
