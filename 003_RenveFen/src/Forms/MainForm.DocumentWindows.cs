/*
 * Manages the document windows in the main form's tabbed view, tvMain. It adds controls as tabs,
 * optionally in a new tab group, and finds existing documents with a predicate so they can be
 * activated, sent a quick-open request or closed. Activating a document refreshes its control and
 * records whether it is a workbook in the shared activeWorkbook field. ActiveWorkbookCopy then
 * reads that field. Changes to the view are wrapped in BeginUpdate/EndUpdate, and activation
 * happens only after the update ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.XtraBars.Docking;
using System.Linq;
using DevExpress.XtraBars.Docking2010.Views;
using RenveFen.Forms.Settings;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System.Net.Http;
using System.IO.Compression;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using RenveFen.Tracer.Serilog.Adapters;
using SpreadsheetGear.Windows.Forms;
using System.Security.Cryptography;
using DevExpress.Export;
using RenveFen.Logic;
using RenveFen.Helpers.SplashScreen;
using RenveFen.Data;
using RenveFen.Entities;
using DevExpress.XtraEditors;
using RenveFen.UserControls.Base;
using DevExpress.XtraGrid;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraVerticalGrid;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using DevExpress.Utils;
using DevExpress.XtraBars;
using RenveFen.Data.Entities;
using RenveFen.Enumerations;
using DevExpress.XtraTreeList;
using RenveFen.Logic.Rating.Calc;
using CsvHelper;
using DevExpress.Spreadsheet;
using RenveFen.UserControls.Calculations.CarbonX;
using RenveFen.UserControls.Calculations.Standard;
using RenveFen.CarbonX;
using System.Net.Http.Headers;
using AutoMapper;
using DevExpress.XtraTab;
using RenveFen.Utilities.Tracer;

namespace RenveFen.Forms
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm
    {
        #region Window Docking

        /// <summary>
        /// Add a control to the main window as a document
        /// </summary>
        /// <param name="control">The control to add to the main window</param>
        [LoggedMethod(TraceLevel.Minimum)]
        public BaseDocument AddDocument(RefreshControl control)
        {
            BaseDocument docIndex = null;

            try
            {
                // BeginUpdate batches the add and caption change into one layout pass. EndUpdate
                // sits in a finally so the view does not stay in update mode if adding the
                // document throws.
                tvMain.BeginUpdate();

                try
                {
                    docIndex = tvMain.AddDocument(control);
                    // This overload takes the caption from the RefreshControl's Title, while the
                    // Control overload below uses Text.
                    docIndex.Caption = control.Title;
                }
                finally
                {
                    tvMain.EndUpdate();
                }

                // The document is activated only after EndUpdate, so the view is not in update
                // mode when it becomes active.
                tvMain.Controller.Activate(docIndex);

                return docIndex;
            }
            catch
            {
                // The exception goes to the caller unchanged. No error handling happens here,
                // unlike the lookup methods further down.
                throw;
            }
        }

        /// <summary>
        /// Add a control to the main window as a document
        /// </summary>
        /// <param name="control">The control to add to the main window</param>
        [LoggedMethod(TraceLevel.Minimum)]
        public BaseDocument AddDocument(Control control, bool newGroup = false)
        {
            BaseDocument doc = null;

            try
            {
                tvMain.BeginUpdate();

                try
                {
                    doc = tvMain.AddDocument(control);
                    // A plain control gets its tab caption from its Text property.
                    doc.Caption = control.Text;

                    // When newGroup is set, a new tab group with horizontal headers is added and
                    // the document is docked into it. Otherwise it stays in whatever group
                    // AddDocument placed it.
                    if (newGroup)
                    {
                        DocumentGroup group = new DocumentGroup();
                        group.Properties.HeaderOrientation = TabOrientation.Horizontal;
                        tvMain.DocumentGroups.Add(group);

                        tvMain.Controller.Dock(doc as Document, group);
                    }
                }
                finally
                {
                    tvMain.EndUpdate();
                }

                tvMain.Controller.Activate(doc);

                return doc;
            }
            catch
            {
                throw;
            }
        }

        [LoggedMethod(TraceLevel.Verbose)]
        private BaseDocument _FindDocumentInCollection(BaseDocumentCollection documents, Func<BaseDocument, bool> match)
        {
            // The collection is reversed so the most recently added match wins. For example, with
            // documents A, B and C where both A and C match, C is returned. Null is returned when
            // nothing matches.
            return
                (from fd in documents.Reverse().Where(match)
                 select fd).FirstOrDefault();
        }

        [LoggedMethod(TraceLevel.Verbose)]
        private BaseDocument _FindDocument(Func<BaseDocument, bool> match)
        {
            // Floating documents are searched first. The docked Documents collection is searched
            // only when no floating document matches.
            return _FindDocumentInCollection(tvMain.FloatDocuments, match)
                ?? _FindDocumentInCollection(tvMain.Documents, match);
        }

        [LoggedMethod(TraceLevel.Verbose)]
        private bool _MatchRefreshControl(BaseDocument document, Dictionary<string, string> matchList)
        {
            // CarbonxManagerControl is tested before RefreshControl, so its own CanBringToFront
            // decides the match. Any other control type never matches.
            return
                (document.Control is CarbonxManagerControl ctl) ? ctl.CanBringToFront(matchList) :
                (document.Control is RefreshControl rctl) ? rctl.CanBringToFront(matchList) :
                false;
        }

        /// <summary>
        /// Bring the window with the matches to front
        /// </summary>
        /// <param name="matchList">a list of keys and values in the window to match</param>
        [LoggedMethod(TraceLevel.Minimum)]
        public bool BringWindowToFront(Dictionary<string, string> matchList)
        {
            try
            {
                var doc = _FindDocument((BaseDocument d) => _MatchRefreshControl(d, matchList));

                if (doc != null)
                {
                    // Activating through the controller brings the matching tab or floating window
                    // to the front.
                    tvMain.Controller.Activate(doc);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to Program.HandleError, and the method returns false rather
                // than throwing.
                Program.HandleError(ex);
            }

            return false;
        }

        /// <summary>
        /// Bring the window with the matches to front and invoke the QuickOpen method in the control
        /// </summary>
        /// <param name="matchList">a list of keys and values in the window to match</param>
        [LoggedMethod(TraceLevel.Minimum)]
        public void InvokeQuickOpen(Dictionary<string, string> matchList)
        {
            try
            {
                var doc = _FindDocument((BaseDocument d) => _MatchRefreshControl(d, matchList));

                if (doc != null)
                {
                    // A CarbonTaxControl gets its own AutoOpenDoc. Every other matched document is
                    // treated as a CTCControl. A null sender and EventArgs.Empty are passed, as if
                    // the call came from an event.
                    if (doc.Control is CarbonTaxControl cxCtl)
                    {
                        cxCtl.AutoOpenDoc(null, EventArgs.Empty);
                    }
                    else
                    {
                        (doc.Control as CTCControl).AutoOpenDoc(null, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the lookup or in AutoOpenDoc are reported through
                // Program.HandleError and are not rethrown.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Tests if the Document.Control is a RefreshControl that has 
        /// the provided Guid for ScreenId
        /// </summary>
        /// <param name="document">The document to test</param>
        /// <param name="id">The local ScreenId to match</param>
        /// <returns>True if the Document.Control is a RefreshControl and the ScreenId matches</returns>
        [LoggedMethod(TraceLevel.Verbose)]
        private bool _MatchScreenByID(BaseDocument document, Guid id) => 
            document.Control is RefreshControl rctl
            && rctl.ScreenId == id;

        /// <summary>
        /// Find the doc with the matching guid and close it!
        /// </summary>
        /// <param name="id">The local ScreenId to match</param>
        [LoggedMethod(TraceLevel.Verbose)]
        internal void CloseWindowByID(Guid id)
        {
            try
            {
                // Only documents whose control is a RefreshControl with an equal ScreenId match.
                // Floating documents are checked before docked ones.
                var doc = _FindDocument((BaseDocument d) => _MatchScreenByID(d, id));
                if (doc != null)
                {
                    // Closing goes through the view controller, so the document is removed the
                    // same way as when the user closes it.
                    tvMain.Controller.Close(doc);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown, so callers of CloseWindowByID do not see
                // failures.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Close all document windows, floating and not!
        /// </summary>
        [LoggedMethod(TraceLevel.Verbose)]
        internal void CloseAllWindows()
        {
            try
            {
                // Closes every document and the floating hosts, then the task panel. Any exception
                // propagates to the caller.
                tvMain.Controller.CloseAllDocumentsAndHosts();
                taskPanel.Close();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        [LoggedMethod(TraceLevel.Verbose)]
        private void docuMan_DocumentActivate(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
            try
            {
                if (e.Document != null)
                {
                    // The workbook is recognised by the control's Name string, not by its type.
                    // The cast below succeeds only if a control with that name really is a
                    // WorkbookControl.
                    if (e.Document.Control.Name == "WorkbookControl")
                    {
                        // activeWorkbook is what ActiveWorkbookCopy acts on, so it must follow
                        // every activation.
                        activeWorkbook = (WorkbookControl)e.Document.Control;
                    }
                    else
                    {
                        activeWorkbook = null;
                    }

                    // Exceptions from the focus refresh or the comments activation are ignored
                    // here. Activation therefore finishes quietly even when either call fails.
                    try
                    {
                        if (e.Document.Control is RefreshControl ctl)
                        {
                            if (ctl != null)
                            {
                                ctl.RefreshControl_GotFocus();
                            }

                            // CommentsController is told which control is now active. This happens
                            // only for RefreshControl documents.
                            CommentsController.ActivateControl(e.Document.Control);
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // A null document means nothing is active, so the workbook reference is
                    // cleared.
                    activeWorkbook = null;
                }
            }
            catch
            {
                throw;
            }
        }

        public void RefreshWorkbookSize()
        {
            try
            {
                // Only docked documents are visited. Floating workbook windows are not included in
                // FloatDocuments here.
                foreach (DevExpress.XtraBars.Docking2010.Views.BaseDocument bDoc in tvMain.Documents)
                {
                    // Workbooks are identified by control name, the same way as in
                    // docuMan_DocumentActivate.
                    if (bDoc.Control.Name == "WorkbookControl")
                    {
                        (bDoc.Control as WorkbookControl).DoActiveSheetTap();
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public void ActiveWorkbookCopy()
        {
            try
            {
                // Nothing happens when the active document is not a workbook.
                if (activeWorkbook != null)
                {
                    activeWorkbook.ClipboardCopy();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
