/*
 * Handles closing the main window, closing tabbed documents and logging out, and adds and finds
 * documents in the tabbed view tvMain. Closing a RefreshControl document lowers a per-calculation
 * counter in LoadedCalcWindows, which RegisterCommentDocumentCount raises. When that counter
 * reaches zero, the comments manager window for that calculation is closed. BringWindowToFront
 * walks floating documents and then docked ones, newest first, and brings the first match forward.
 * Every method is wrapped in the same MainFormTracer pattern: ShouldTrace guards a TraceEnter and
 * a timestamp, a catch traces the exception and rethrows, and a final TraceLeave records the
 * result.
 */
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors;
using RenveFen.Client.CarbonX;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GoMenuHelper;
using RenveFen.Client.Helpers.NewWorkbookUtils;
using RenveFen.Client.UserControls;
using RenveFen.Client.UserControls.Base;
using RenveFen.Logic;
using RenveFen.Logic.CarbonX;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RenveFen.Client.Forms {
    public partial class MainForm : XtraForm {
        // The tracer these handlers (MainForm.ShowCommentsCTCAndRTC.cs, MainForm.ReferenceDataMenus.cs, MainForm.ClosingAndDocuments.cs) write to; declared in none of the MainForm parts.
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter MainFormTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(MainForm));
        
        /// <summary>
        /// Asks the user whether to close, unless ForceClose is set, and lets the close go ahead
        /// only after the workbook save and attachment checks pass. A "No" answer at any prompt
        /// sets e.Cancel to true, and the later steps are then skipped.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Stays 0 when tracing is off; it is only read by TraceLeave, which runs under the
            // same ShouldTrace guard.
            System.Int64 __start = default(System.Int64);
            // ShouldTrace is asked again before each enter or leave call, so arrays for names and
            // values are built each time, and the trace calls only run when the tracer accepts
            // this method at the given level.
            if (MainFormTracer.ShouldTrace("MainForm_FormClosing(Object, FormClosingEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        "sender",
                        "e"}, new System.Object[] {
                        sender,
                        e})) {
                MainFormTracer.TraceEnter("MainForm_FormClosing(Object, FormClosingEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "sender",
                            "e"}, new System.Object[] {
                            sender,
                            e});
                // Taken after TraceEnter, so the elapsed time passed to TraceLeave leaves out the
                // cost of the enter trace itself.
                __start = Stopwatch.GetTimestamp();
            }
            try {
                // Cleared first, so the outcome depends only on the checks below and not on any
                // earlier value in the event args.
                e.Cancel = false;
                // With ForceClose set, no prompt is shown and the form always closes after the
                // attachment cleanup in the else branch.
                if (!ForceClose) {
                    // Only a "Yes" lets the close continue. Because the next test sits in an
                    // else-if, WorkbookManager.QueryApplicationClosing runs only after the user
                    // has confirmed.
                    if ((DevExpress.XtraEditors.XtraMessageBox.Show(this, "Close RenveFen?", "Close RenveFen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) 
                                != DialogResult.Yes)) {
                        // The user chose not to close, so workbooks are not queried and temporary
                        // files are left alone.
                        e.Cancel = true;
                    }
                    else if ((!WorkbookManager.QueryApplicationClosing() && (DevExpress.XtraEditors.XtraMessageBox.Show(this, "There was an error saving changes to a workbook. Do you still wish to continue closing Tax" +
                                    "Bravelin? ", "Error Saving Workbook(s)", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) 
                                != DialogResult.Yes))) {
                        // Reached only when QueryApplicationClosing returned false and the user
                        // then answered anything but "Yes" to the save-error prompt. A true result
                        // short-circuits the && and the prompt never appears.
                        e.Cancel = true;
                    }
                    else {
                        // Only reached when the user confirmed and the workbooks either saved or
                        // the user chose to close anyway.
                        IReadOnlyList<System.String> workbookAttachmentTemps = WorkbookAttachmentUtils.QueryRunningAttachmentProcesses();
                        // An empty list skips the prompt and the cleanup, and the form closes
                        // without calling AttemptCleanupAttachmentProcessFiles on this path.
                        if (workbookAttachmentTemps.Any()) {
                            // Only file names are listed, through Path.GetFileName, one per line.
                            // A list holding two full paths gives two lines with just the last
                            // part of each path.
                            if ((DevExpress.XtraEditors.XtraMessageBox.Show(this, (("The following temporary files were created when viewing workbook attached files, and are repo" +
                                            "rted as still being in use:" + Environment.NewLine + Environment.NewLine) 
                                            + (string.Join(Environment.NewLine, workbookAttachmentTemps.Select(x => Path.GetFileName(x))) 
                                            + (Environment.NewLine + (Environment.NewLine + "If you choose to still close the program, RenveFen will attempt to clean and remove any fil" +
                                                "es it can.")))), "Temporary files still open...", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)) {
                                // OK means the user accepts closing while files are still in use,
                                // so cleanup is tried on whatever it can reach.
                                WorkbookAttachmentUtils.AttemptCleanupAttachmentProcessFiles();
                            }
                            else {
                                // Cancel keeps the application open, so the in-use attachment
                                // files are left where they are.
                                e.Cancel = true;
                            }
                        }
                    }
                }
                else {
                    // A forced close still runs the cleanup, but the user is never asked about
                    // files in use.
                    WorkbookAttachmentUtils.AttemptCleanupAttachmentProcessFiles();
                }
            }
            catch (System.Exception ex) {
                // The leave trace carries the exception under the name "$exception", so a failed
                // call is logged with its cause before it is rethrown.
                if (MainFormTracer.ShouldTrace("MainForm_FormClosing(Object, FormClosingEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("MainForm_FormClosing(Object, FormClosingEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                // A bare throw rethrows the same exception with its original stack, so the closing
                // event sees the real failure.
                throw;
            }
            // A normal exit passes null for names and values, since an event handler has no result
            // to log.
            if (MainFormTracer.ShouldTrace("MainForm_FormClosing(Object, FormClosingEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, null, null)) {
                MainFormTracer.TraceLeave("MainForm_FormClosing(Object, FormClosingEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Logs the user out once the form has closed. A failed logout is reported through
        /// Program.HandleError and is not thrown out of the handler.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("MainForm_FormClosed(Object, FormClosedEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        "sender",
                        "e"}, new System.Object[] {
                        sender,
                        e})) {
                MainFormTracer.TraceEnter("MainForm_FormClosed(Object, FormClosedEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "sender",
                            "e"}, new System.Object[] {
                            sender,
                            e});
                __start = Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // Runs after FormClosing has let the close proceed, so cancelled closes never
                    // reach the logout.
                    Utils.LogoutUser();
                }
                catch (Exception ex) {
                    // Severity Medium reports the error and returns. The outer catch then only
                    // sees exceptions thrown by HandleError itself or by the trace calls.
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("MainForm_FormClosed(Object, FormClosedEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("MainForm_FormClosed(Object, FormClosedEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("MainForm_FormClosed(Object, FormClosedEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, null, null)) {
                MainFormTracer.TraceLeave("MainForm_FormClosed(Object, FormClosedEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Decides whether a tab in tvMain may close. The hosted control is asked through
        /// ICustomQuery, and the comment window counter for its calculation is updated when a close
        /// goes ahead.
        /// </summary>
        private void tvMain_DocumentClosing(object sender, DocumentCancelEventArgs e) {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("tvMain_DocumentClosing(Object, DocumentCancelEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        "sender",
                        "e"}, new System.Object[] {
                        sender,
                        e})) {
                MainFormTracer.TraceEnter("tvMain_DocumentClosing(Object, DocumentCancelEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "sender",
                            "e"}, new System.Object[] {
                            sender,
                            e});
                __start = Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // The control is any control a document hosts. The as-cast yields null for
                    // those that do not take part in close queries.
                    ICustomQuery customQuery = (e.Document.Control as ICustomQuery);
                    // A control that is not an ICustomQuery always closes without being asked, and
                    // its calculation counter is left unchanged.
                    if ((customQuery == null)) {
                        e.Cancel = false;
                    }
                    else {
                        // The control decides itself, for example by asking to save changes. A
                        // true result keeps the tab open.
                        e.Cancel = customQuery.CancelClose();
                        if ((e.Cancel == false)) {
                            // Only called when the close will go ahead, so a control is never told
                            // it closed while its tab stays open.
                            customQuery.OnClose();
                        }
                        // Only reached for ICustomQuery controls, so the counter below changes
                        // only for controls that are both ICustomQuery and RefreshControl.
                        RefreshControl rfControl = (e.Document.Control as RefreshControl);
                        // A cancelled close, or a calculation never registered through
                        // RegisterCommentDocumentCount, leaves LoadedCalcWindows as it is.
                        if (((rfControl != null) 
                                    && (e.Cancel == false)
                                    && LoadedCalcWindows.ContainsKey(rfControl.CalculationID))) {
                            // Undoes one call to RegisterCommentDocumentCount. With two windows
                            // open for calculation 42 the count goes from 2 to 1 here.
                            LoadedCalcWindows[rfControl.CalculationID] = (LoadedCalcWindows[rfControl.CalculationID] - 1);
                            if ((LoadedCalcWindows[rfControl.CalculationID] <= 0)) {
                                // Clamped so the count never goes negative. The next registration
                                // then starts cleanly from 0 plus 1.
                                LoadedCalcWindows[rfControl.CalculationID] = 0;
                                // When the last counted window for calculation 42 closes, its
                                // count reaches 0 and the comments manager window for 42 is
                                // closed. While other windows for 42 remain, it stays open.
                                CommentsController.CloseManagerUIWindow(rfControl.CalculationID);
                            }
                            // Resets the mapping manager caption on every counted close, whether
                            // or not the count has reached zero.
                            CalculationMappingManager.SetMappingManagerCaption("Mapping Manager:", "(No mapping options)");
                        }
                    }
                }
                catch (Exception ex) {
                    // An exception leaves e.Cancel at whatever value it held when the throw
                    // happened. If CancelClose throws, the incoming value stays.
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("tvMain_DocumentClosing(Object, DocumentCancelEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("tvMain_DocumentClosing(Object, DocumentCancelEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("tvMain_DocumentClosing(Object, DocumentCancelEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, null, null)) {
                MainFormTracer.TraceLeave("tvMain_DocumentClosing(Object, DocumentCancelEventArgs)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Counts one more open window for a calculation. tvMain_DocumentClosing lowers the same
        /// count, and the comments manager window closes when it reaches zero.
        /// </summary>
        public void RegisterCommentDocumentCount(int calculationId) {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("RegisterCommentDocumentCount(Int32)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        "calculationId"}, new System.Object[] {
                        calculationId})) {
                MainFormTracer.TraceEnter("RegisterCommentDocumentCount(Int32)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "calculationId"}, new System.Object[] {
                            calculationId});
                __start = Stopwatch.GetTimestamp();
            }
            try {
                // The first registration for an id stores 1. The dictionary indexer adds the key,
                // so no separate Add is needed.
                if (!LoadedCalcWindows.ContainsKey(calculationId)) {
                    LoadedCalcWindows[calculationId] = 1;
                }
                else {
                    // Later registrations add one each. Three calls for id 7 leave
                    // LoadedCalcWindows[7] at 3.
                    LoadedCalcWindows[calculationId] = (LoadedCalcWindows[calculationId] + 1);
                }
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("RegisterCommentDocumentCount(Int32)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("RegisterCommentDocumentCount(Int32)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("RegisterCommentDocumentCount(Int32)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, null, null)) {
                MainFormTracer.TraceLeave("RegisterCommentDocumentCount(Int32)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Ends the current session without closing the form. It closes windows, logs out on the
        /// server when it can be reached, rebuilds the menus and shows the sign-in again.
        /// </summary>
        internal void Logout() {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("Logout()", new[] { Tuple.Create<string, string>("traceLevel", "2") }, null, null)) {
                MainFormTracer.TraceEnter("Logout()", new[] { Tuple.Create<string, string>("traceLevel", "2") }, null, null);
                __start = Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // Runs first, so open windows are closed before the session ends and before
                    // the menus they may use are rebuilt.
                    CloseAllWindows();
                    // When ServerUnavailable is set, the server logout is skipped and only the
                    // local state is reset.
                    if (!ServerUnavailable) {
                        Utils.LogoutUser();
                    }
                    // Rebuilds barMain from scratch, passing the two sign-in menu item constants.
                    MenuStripHelper.PopulateMenuStrip(this.barMain, this, ENTRA_ID_MENU_ITEM, ACTIVE_DIRECTORY_MENU_ITEM);
                    // Puts back the plain client title, without any session-specific text set
                    // elsewhere.
                    this.Text = _ClientTitle;
                    // Called last, after the menus and title are reset, so the sign-in starts from
                    // a logged-out form.
                    DisplaySignIn(false);
                }
                catch (Exception ex) {
                    // Any failure stops the remaining steps. For example, if CloseAllWindows
                    // throws, the menus and sign-in are not reset, and the error is reported with
                    // Severity Medium instead of being thrown.
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("Logout()", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("Logout()", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("Logout()", new[] { Tuple.Create<string, string>("traceLevel", "2") }, null, null)) {
                MainFormTracer.TraceLeave("Logout()", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        // Adds a new document and returns it
        public BaseDocument AddDocument(RefreshControl control, bool newGroup = false) {
            // Hosts a RefreshControl as a new tab captioned with its Title. The call site picks
            // this overload whenever the argument's static type is RefreshControl.
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("AddDocument(RefreshControl, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        "control",
                        "newGroup"}, new System.Object[] {
                        control,
                        newGroup})) {
                MainFormTracer.TraceEnter("AddDocument(RefreshControl, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "control",
                            "newGroup"}, new System.Object[] {
                            control,
                            newGroup});
                __start = Stopwatch.GetTimestamp();
            }
            BaseDocument result;
            try {
                // Saves the active document only when one exists, so _previousActiveDocument keeps
                // the last non-null document and is not cleared when nothing is active.
                if ((this.tvMain.ActiveDocument != null)) {
                    _previousActiveDocument = this.tvMain.ActiveDocument;
                }
                // BeginUpdate holds off layout while the document is added and captioned, so the
                // tab is not redrawn halfway.
                this.tvMain.BeginUpdate();
                BaseDocument document = null;
                try {
                    // Passes the control, which must be a Control for this call, and null as the
                    // second argument.
                    document = this.tvMain.AddDocument(control, null);
                    document.Caption = control.Title;
                }
                finally {
                    // Runs in a finally block, so a failed add or caption still ends the update
                    // block and tvMain does not stay frozen.
                    this.tvMain.EndUpdate();
                }
                // Activated after EndUpdate, once the new document is fully set up in the view.
                this.tvMain.Controller.Activate(document);
                // Replaces the WinForms Go menu for the new control. This step is done only in
                // this overload, not in the Control overload.
                GoMenuWinFormsReplacer.ReplaceWinformGoMenu(control);
                if (newGroup) {
                    // The split happens after activation and goes through the controller, putting
                    // the document into a new group beside the others in a vertical layout.
                    this.tvMain.Controller.CreateNewDocumentGroup((document as Document), Orientation.Vertical);
                }
                result = document;
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("AddDocument(RefreshControl, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("AddDocument(RefreshControl, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("AddDocument(RefreshControl, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        null}, new System.Object[] {
                        result})) {
                MainFormTracer.TraceLeave("AddDocument(RefreshControl, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            null}, new System.Object[] {
                            result});
            }
            // Returns the document that tvMain created, so callers can work with the tab directly.
            return result;
        }
        
        // Adds a new document and returns it
        public BaseDocument AddDocument(Control control, bool newGroup = false) {
            // Hosts any other control as a tab captioned with its Text. Unlike the RefreshControl
            // overload, it does not save the previous active document or replace the Go menu.
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("AddDocument(Control, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        "control",
                        "newGroup"}, new System.Object[] {
                        control,
                        newGroup})) {
                MainFormTracer.TraceEnter("AddDocument(Control, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "control",
                            "newGroup"}, new System.Object[] {
                            control,
                            newGroup});
                __start = Stopwatch.GetTimestamp();
            }
            BaseDocument result;
            try {
                BaseDocument document;
                // The group is created and docked within the same update block as the add, so the
                // document appears only once, already in its group.
                this.tvMain.BeginUpdate();
                try {
                    document = this.tvMain.AddDocument(control, null);
                    // Control.Text is used for the caption, not a Title property.
                    document.Caption = control.Text;
                    if (newGroup) {
                        // Builds the group by hand, not through CreateNewDocumentGroup as the
                        // other overload does.
                        DocumentGroup group = new DocumentGroup();
                        // Gives the new group horizontal tab headers.
                        group.Properties.HeaderOrientation = DevExpress.XtraTab.TabOrientation.Horizontal;
                        this.tvMain.DocumentGroups.Add(group);
                        // The group must be in DocumentGroups before Dock is called, so the
                        // document is docked into a group the view already holds.
                        this.tvMain.Controller.Dock(document as Document, group);
                    }
                }
                finally {
                    // Ends the update block even if adding, captioning or docking throws.
                    this.tvMain.EndUpdate();
                }
                // Activated after EndUpdate, with the document already in its group when newGroup
                // is set.
                this.tvMain.Controller.Activate(document);
                result = document;
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("AddDocument(Control, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("AddDocument(Control, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("AddDocument(Control, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        null}, new System.Object[] {
                        result})) {
                MainFormTracer.TraceLeave("AddDocument(Control, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            null}, new System.Object[] {
                            result});
            }
            return result;
        }
        
        /// <summary>
        /// Returns the last document in the collection that matches, or null when none match or the
        /// collection is empty.
        /// </summary>
        private BaseDocument _FindDocumentInCollection(BaseDocumentCollection documents, Func<BaseDocument, bool> match) {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("_FindDocumentInCollection(BaseDocumentCollection, Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        "documents",
                        "match"}, new System.Object[] {
                        documents,
                        match})) {
                MainFormTracer.TraceEnter("_FindDocumentInCollection(BaseDocumentCollection, Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "documents",
                            "match"}, new System.Object[] {
                            documents,
                            match});
                __start = Stopwatch.GetTimestamp();
            }
            BaseDocument result;
            try {
                // Reverse makes the newest match win. With documents A, B, C where A and C match,
                // C is returned. The Select is an identity projection.
                result = documents.Reverse().Where(match).Select(fd => fd).FirstOrDefault();
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("_FindDocumentInCollection(BaseDocumentCollection, Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("_FindDocumentInCollection(BaseDocumentCollection, Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("_FindDocumentInCollection(BaseDocumentCollection, Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        null}, new System.Object[] {
                        result})) {
                MainFormTracer.TraceLeave("_FindDocumentInCollection(BaseDocumentCollection, Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            null}, new System.Object[] {
                            result});
            }
            return result;
        }
        
        /// <summary>
        /// Searches floating documents first and falls back to docked documents only when no
        /// floating document matches.
        /// </summary>
        private BaseDocument _FindDocument(Func<BaseDocument, bool> match) {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("_FindDocument(Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        "match"}, new System.Object[] {
                        match})) {
                MainFormTracer.TraceEnter("_FindDocument(Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "match"}, new System.Object[] {
                            match});
                __start = Stopwatch.GetTimestamp();
            }
            BaseDocument result;
            try {
                // The ?? means a floating match always wins over a docked one. The docked search
                // runs only when the floating result is null.
                result = this._FindDocumentInCollection(this.tvMain.FloatDocuments, match) ?? this._FindDocumentInCollection(this.tvMain.Documents, match);
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("_FindDocument(Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("_FindDocument(Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("_FindDocument(Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        null}, new System.Object[] {
                        result})) {
                MainFormTracer.TraceLeave("_FindDocument(Func`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            null}, new System.Object[] {
                            result});
            }
            return result;
        }
        
        /// <summary>
        /// Tests whether a document's control claims the given key-value pairs, through
        /// CanBringToFront on the control itself.
        /// </summary>
        private bool _MatchRefreshControl(BaseDocument document, Dictionary<string, string> matchList) {
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("_MatchRefreshControl(BaseDocument, Dictionary`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        "document",
                        "matchList"}, new System.Object[] {
                        document,
                        matchList})) {
                MainFormTracer.TraceEnter("_MatchRefreshControl(BaseDocument, Dictionary`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "document",
                            "matchList"}, new System.Object[] {
                            document,
                            matchList});
                __start = Stopwatch.GetTimestamp();
            }
            bool result;
            try {
                // CarbonxManagerControl is checked before RefreshControl, so a control matching
                // both casts is tested through the first cast.
                CarbonxManagerControl carbonxControl = (document.Control as CarbonxManagerControl);
                if ((carbonxControl != null)) {
                    result = carbonxControl.CanBringToFront(matchList);
                }
                else {
                    // Any control that is neither type never matches, so plain Control documents
                    // added through the other AddDocument overload are never found here.
                    RefreshControl refControl = (document.Control as RefreshControl);
                    if ((refControl == null)) {
                        result = false;
                    }
                    else {
                        result = refControl.CanBringToFront(matchList);
                    }
                }
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("_MatchRefreshControl(BaseDocument, Dictionary`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("_MatchRefreshControl(BaseDocument, Dictionary`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("_MatchRefreshControl(BaseDocument, Dictionary`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, new System.String[] {
                        null}, new System.Object[] {
                        result})) {
                MainFormTracer.TraceLeave("_MatchRefreshControl(BaseDocument, Dictionary`2)", new[] { Tuple.Create<string, string>("traceLevel", "2") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            null}, new System.Object[] {
                            result});
            }
            return result;
        }
        
        // Very...very...very specific method for trying to bring up specific windows
        // PRE: Matchlist is a list of specific key values pairs that are matched agains what the RefreshControl contains (i.e. custName, <custName>)
        public bool BringWindowToFront(Dictionary<string, string> matchList, bool newGroup = false) {
            // Finds the newest open document whose control accepts matchList, activates and
            // selects it, and optionally moves it to a new vertical group. It returns true only
            // when such a document was found and brought forward.
            System.Int64 __start = default(System.Int64);
            if (MainFormTracer.ShouldTrace("BringWindowToFront(Dictionary`2, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        "matchList",
                        "newGroup"}, new System.Object[] {
                        matchList,
                        newGroup})) {
                MainFormTracer.TraceEnter("BringWindowToFront(Dictionary`2, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "matchList",
                            "newGroup"}, new System.Object[] {
                            matchList,
                            newGroup});
                __start = Stopwatch.GetTimestamp();
            }
            // Starts as false, so no match or a handled exception both return false.
            bool result = false;
            try {
                try {
                    // The lambda holds matchList, so each document is tested against the same
                    // pairs through _MatchRefreshControl.
                    BaseDocument document = this._FindDocument(doc => this._MatchRefreshControl(doc, matchList));
                    // With no match nothing in the view changes and the method returns false.
                    if ((document != null)) {
                        // Activation comes first, so the document is active before the manager
                        // redraws it.
                        this.tvMain.Controller.Activate(document);
                        // Update then Invalidate forces the document manager to lay out and
                        // repaint before the form itself is refreshed.
                        this.tvMain.Controller.Manager.Update();
                        this.tvMain.Controller.Manager.Invalidate();
                        // Refresh redraws the whole form at once, so the activated tab is shown
                        // before Select is called.
                        Refresh();
                        // Select is called on the document cast to Document. A floating
                        // BaseDocument that is not a Document is passed as null.
                        this.tvMain.Controller.Select(document as Document);
                        // When newGroup is set, the found document is moved to a new vertical
                        // group, the same way AddDocument(RefreshControl) splits its new document.
                        if (newGroup) {
                            this.tvMain.Controller.CreateNewDocumentGroup((document as Document), Orientation.Vertical);
                        }
                        // Set only after every step above has finished, so a throw before this
                        // point leaves the result false.
                        result = true;
                    }
                }
                catch (Exception ex) {
                    // Errors are reported with Severity Medium and not thrown, so callers always
                    // get a bool back.
                    Program.HandleError(ex, Program.Severity.Medium, null);
                }
            }
            catch (System.Exception ex) {
                if (MainFormTracer.ShouldTrace("BringWindowToFront(Dictionary`2, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex})) {
                    MainFormTracer.TraceLeave("BringWindowToFront(Dictionary`2, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            "$exception"}, new System.Object[] {
                            ex});
                }
                throw;
            }
            if (MainFormTracer.ShouldTrace("BringWindowToFront(Dictionary`2, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, new System.String[] {
                        null}, new System.Object[] {
                        result})) {
                MainFormTracer.TraceLeave("BringWindowToFront(Dictionary`2, Boolean)", new[] { Tuple.Create<string, string>("traceLevel", "1") }, __start, Stopwatch.GetTimestamp(), new System.String[] {
                            null}, new System.Object[] {
                            result});
            }
            // True means an existing window was brought forward. False means no document matched
            // or bringing one forward failed.
            return result;
        }
    }
}
