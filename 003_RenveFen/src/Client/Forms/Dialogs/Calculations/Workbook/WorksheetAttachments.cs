/*
 * Shows the documents attached to one worksheet address of a calculation in a modal dialog, and
 * lets the user add, open and delete them through server calls made with Utils.ServerPostCall. On
 * load the form fills the inherited lock information and identity values, then calls DoRefresh.
 * DoRefresh runs LoadLists, which fetches the attachment XML, parses it and takes the list from
 * LocalData under the key that ProcessUpdateLocalData fills. PopulateDocuments then fills the list
 * view from that list. The caller sets CurrentCompanyID, CurrentCalculationType,
 * CurrentCalculationID and SheetAddress before the form loads, since the load handler and the
 * server calls read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using System.Linq;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using System.IO;
using DevExpress.XtraEditors;
using System.Diagnostics;
using RenveFen.Client.Properties;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Workbook
{
    /// <summary>
    /// Dialog form that relies on inherited members used but not declared here: LockInfo, ThisLock,
    /// ThisCalculation, LocalData and _identity.
    /// </summary>
    public class WorksheetAttachments : GridBaseForm
    {
        /// <summary>
        /// One logger shared by all instances. Every member wraps its body in TraceEnter and
        /// TraceLeave with a traceLevel tag: 3 for property accessors, 1 for DoRefresh and 2 for
        /// the rest.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(WorksheetAttachments));

        private int currentCompanyID;
        /// <summary>
        /// Copied to LockInfo.ItemID at load, so the lock is taken against the company rather than
        /// the calculation.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                logger.TraceEnter("get_CurrentCompanyID()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                var __loggerResult1814422819 = currentCompanyID;
                logger.TraceLeave("get_CurrentCompanyID()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { null }, new Object[] { __loggerResult1814422819 });
                return currentCompanyID;
            }

            set
            {
                logger.TraceEnter("set_CurrentCompanyID(Int32)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new Object[] { value });
                currentCompanyID = value;
                logger.TraceLeave("set_CurrentCompanyID(Int32)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                return;
            }
        }

        private string currentCalculationType;
        /// <summary>
        /// Sent with the fetch and add calls and stored in _identity at load.
        /// </summary>
        public string CurrentCalculationType
        {
            get
            {
                logger.TraceEnter("get_CurrentCalculationType()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                var __loggerResult1814422819 = currentCalculationType;
                logger.TraceLeave("get_CurrentCalculationType()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { null }, new Object[] { __loggerResult1814422819 });
                return currentCalculationType;
            }

            set
            {
                logger.TraceEnter("set_CurrentCalculationType(String)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new Object[] { value });
                currentCalculationType = value;
                logger.TraceLeave("set_CurrentCalculationType(String)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                return;
            }
        }

        private int currentCalculationID;
        /// <summary>
        /// Sent with the fetch and add calls; it is turned into a string for _identity, so 42
        /// becomes "42".
        /// </summary>
        public int CurrentCalculationID
        {
            get
            {
                logger.TraceEnter("get_CurrentCalculationID()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                var __loggerResult1814422819 = currentCalculationID;
                logger.TraceLeave("get_CurrentCalculationID()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { null }, new Object[] { __loggerResult1814422819 });
                return currentCalculationID;
            }

            set
            {
                logger.TraceEnter("set_CurrentCalculationID(Int32)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new Object[] { value });
                currentCalculationID = value;
                logger.TraceLeave("set_CurrentCalculationID(Int32)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                return;
            }
        }

        private string cellName;
        /// <summary>
        /// LoadLists overwrites this on every refresh, so a value set by the caller does not
        /// survive loading. AddAttachment then sends the value that LoadLists built.
        /// </summary>
        public string CellName
        {
            get
            {
                logger.TraceEnter("get_CellName()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                var __loggerResult1814422819 = cellName;
                logger.TraceLeave("get_CellName()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { null }, new Object[] { __loggerResult1814422819 });
                return cellName;
            }

            set
            {
                logger.TraceEnter("set_CellName(String)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new Object[] { value });
                cellName = value;
                logger.TraceLeave("set_CellName(String)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                return;
            }
        }

        private string sheetAddress;
        /// <summary>
        /// Used in three places: it selects the attachments on the server, it filters them in
        /// PopulateDocuments, and it forms the suffix of CellName.
        /// </summary>
        public string SheetAddress
        {
            get
            {
                logger.TraceEnter("get_SheetAddress()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                var __loggerResult1814422819 = sheetAddress;
                logger.TraceLeave("get_SheetAddress()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { null }, new Object[] { __loggerResult1814422819 });
                return sheetAddress;
            }

            set
            {
                logger.TraceEnter("set_SheetAddress(String)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new Object[] { value });
                sheetAddress = value;
                logger.TraceLeave("set_SheetAddress(String)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3") });
                return;
            }
        }

        /// <summary>
        /// Replaced on each LoadLists. PopulateDocuments reads it, so LoadLists must run first.
        /// List items keep its elements in their Tag.
        /// </summary>
        private List<WorksheetAttachment> ThisAttachments;

        /// <summary>
        /// Set from ThisCalculation.Editable in Workflow. The selection handler reads it later to
        /// decide whether Delete may be enabled.
        /// </summary>
        private Boolean Editable;

        public WorksheetAttachments()
        {
            // Builds the controls and wires the Load handler. The public properties are set after
            // construction, but they must be set before the form is shown.
            InitializeComponent();
        }

        private void WorksheetAttachments_Load(Object sender, EventArgs e)
        {
            logger.TraceEnter("WorksheetAttachments_Load(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                // LockInfo is sent with the fetch in LoadLists, so these fields must be filled
                // before DoRefresh runs.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = (long)CurrentCompanyID;
                LockInfo.Screen = "WbkAtt";
                // Captures the calculation type and ID as they are at load. Changing those
                // properties later does not update these values.
                _identity = new Dictionary<string, string> { { "CurrentCalculationType", CurrentCalculationType }
                                                                 , { "CurrentCalculationID", CurrentCalculationID.ToString() }
                                                                 , { "Window", "WorkbookAttachments" }
                                                             };
                DoRefresh();
            }
            catch (Exception ex)
            {
                // Errors are reported here rather than passed on, so the dialog still opens,
                // showing whatever loaded before the failure.
                Program.HandleError(ex);
            }

            logger.TraceLeave("WorksheetAttachments_Load(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// The order matters. The base refresh runs first, then LoadLists fetches the data and sets
        /// the buttons, and then PopulateDocuments fills the list from ThisAttachments.
        /// </summary>
        public override void DoRefresh()
        {
            logger.TraceEnter("DoRefresh()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") });
            try
            {
                base.DoRefresh();
                LoadLists();
                PopulateDocuments();
            }
            catch (Exception ex)
            {
                // Traces the exception and rethrows it. The event handlers that call DoRefresh
                // report it through Program.HandleError.
                logger.TraceLeave("DoRefresh()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("DoRefresh()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "1") });
            return;
        }

        /// <summary>
        /// Adds the parsed attachment list to the dictionary returned by the base class. When data
        /// is null, the key is not added.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            logger.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "data" }, new Object[] { data });
            try
            {
                var _res = base.ProcessUpdateLocalData(data);
                if (data != null)
                {
                    // Reads elements named "wal" into WorksheetAttachment objects. LoadLists later
                    // reads them back from LocalData under this key.
                    _res["WorksheetAttachments"] = XmlHelpers.ParseAndCreateListFromXML<WorksheetAttachment>(data, "wal");
                }

                var __loggerResult1608822924 = _res;
                logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { null }, new Object[] { __loggerResult1608822924 });
                return _res;
            }
            catch (Exception ex)
            {
                logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }
        }

        private void LoadLists()
        {
            logger.TraceEnter("LoadLists()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            try
            {
                // Sends the calculation, sheet address, lock and the user's roles, and receives
                // the attachment data as an XML string.
                var sResultXML = Utils.ServerPostCall<string>("Workbook/GetWorkbookAttachmentXML", new Dictionary<string, Object>()
                    { { "CalculationType" ,CurrentCalculationType } 
                    ,{ "CalculationID", CurrentCalculationID} 
                    ,{ "SheetAddress", SheetAddress} 
                    ,{ "LockInfo", LockInfo}
                    ,{ "Roles", Program.Roles }});

                // The reply is parsed first. LockInfo.LockID is then copied from ThisLock, and
                // later add and delete calls send LockInfo carrying that ID.
                ParseReceivedXML(sResultXML);
                LockInfo.LockID = ThisLock.ID;

                ThisAttachments = (List<WorksheetAttachment>)LocalData["WorksheetAttachments"];
                // The count check makes FirstOrDefault return an element rather than null.
                if (ThisAttachments.Count > 0)
                {
                    CellName = ThisAttachments.FirstOrDefault().DefinedName;
                }

                // Whatever was read above, CellName ends as the fixed prefix plus the address. For
                // example, "Sheet1!B4" gives "_____ATTACH______Sheet1!B4".
                CellName = "_____ATTACH______" + SheetAddress;
                // Clearing removes the icons from the previous refresh, including the one loaded
                // by the designer. Two fixed entries are added back before the per-extension
                // icons.
                smallImageList.Images.Clear();
                smallImageList.Images.Add(string.Empty, Resources.blank);
                smallImageList.Images.Add("exe", Resources.application);

                foreach (var doc in ThisAttachments)
                {
                    // The extension keeps its dot and is lowercased, so "Report.PDF" gives ".pdf".
                    // Each distinct extension is probed once per refresh.
                    var ext = Path.GetExtension(doc.FileName).ToLowerInvariant();
                    if (!string.IsNullOrEmpty(ext) && !smallImageList.Images.ContainsKey(ext))
                    {
                        // The RenveFen temp subfolder is deleted with its contents and recreated
                        // empty before each probe.
                        var tempDir = Path.GetTempPath() + "RenveFen\\";
                        if (Directory.Exists(tempDir)) { Directory.Delete(tempDir, true); }
                        Directory.CreateDirectory(tempDir);
                        Icon ico = null;
                        try
                        {
                            var tempName = tempDir + Path.GetFileName(doc.FileName);
                            // Creates an empty file with the attachment's name so the shell has a
                            // real path with that extension to look up an associated icon.
                            // DeleteOnClose removes the file when the stream is disposed.
                            using (File.Create(tempName, 8, FileOptions.DeleteOnClose)) { ico = Icon.ExtractAssociatedIcon(tempName); }
                        }
                        catch { /* FAIL: We'll try something else...*/ }
                        // Any failure in creating the file or extracting the icon leaves ico null.
                        // That extension then gets the blank image, so its key still exists for
                        // PopulateDocuments.
                        if (ico != null)
                        {
                            smallImageList.Images.Add(ext, ico);
                        }
                        else 
                        { 
                            smallImageList.Images.Add(ext, Resources.blank); 
                        }

                    }
                }
                // Runs after the data is loaded because it reads ThisCalculation.Editable to set
                // the toolbar.
                Workflow();
            }
            catch (Exception ex)
            {
                logger.TraceLeave("LoadLists()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("LoadLists()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Add and Delete start hidden. They are shown only when the calculation is editable and
        /// Program.Roles contains one of "Preparer (Capture Only)", "Reviewer", "Preparer" or
        /// "Approver". Each branch sets the same values, so any one match is enough.
        /// </summary>
        private void Workflow()
        {
            logger.TraceEnter("Workflow()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            try
            {
                btnAddNew.Visible = false;
                btnDelete.Visible = false;
                lvAttachments.Enabled = true;
                Editable = ThisCalculation.Editable;
                if (Editable == true)
                {
                    if (Program.Roles.Contains("Preparer (Capture Only)"))
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                    }

                    if (Program.Roles.Contains("Reviewer"))
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                    }

                    if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
                    {
                        btnAddNew.Visible = true;
                        btnDelete.Visible = true;
                    }

                    lvAttachments.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                logger.TraceLeave("Workflow()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("Workflow()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Rebuilds the list from ThisAttachments. An attachment is kept when its DefinedName
        /// contains the cleaned SheetAddress from WorkbookUtils.CleanDefinedName.
        /// </summary>
        private void PopulateDocuments()
        {
            logger.TraceEnter("PopulateDocuments()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            try
            {
                lvAttachments.Items.Clear();
                foreach (var wa in ThisAttachments)
                {
                    if (wa.DefinedName.Contains(WorkbookUtils.CleanDefinedName(SheetAddress)))
                    {
                        // The Tag holds the attachment so ItemActivate and Delete can reach its
                        // ID.
                        var li = new ListViewItem { Text = wa.FileName, Tag = wa };
                        var extension = Path.GetExtension(wa.FileName);
                        // The extension keeps its original case here. ImageList key lookup ignores
                        // case, so ".PDF" finds the ".pdf" icon added by LoadLists.
                        li.ImageKey = extension;
                        lvAttachments.Items.Add(li);
                    }
                }

                // Clearing the items also clears the selection, so Delete stays off until the user
                // selects an item again.
                btnDelete.Enabled = false;
            }
            catch (Exception ex)
            {
                logger.TraceLeave("PopulateDocuments()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("PopulateDocuments()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Uploads one chosen file and then refreshes. The file's bytes are read through
        /// RealAllBytesFileCanBeOpen and split by FileUtils.SplitFile before they are posted.
        /// </summary>
        private void btnAddNew_Click(Object sender, EventArgs e)
        {
            logger.TraceEnter("btnAddNew_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                var dlgres = ofd.ShowDialog(this);
                // Because the dialog keeps the last chosen FileName after a cancel, the Cancel
                // check is what stops an earlier file from being uploaded again.
                if (!string.IsNullOrEmpty(ofd.FileName) && dlgres != DialogResult.Cancel)
                {
                    var fi = new FileInfo(ofd.FileName);
                    var fileData = FileUtils.SplitFile(ofd.FileName.RealAllBytesFileCanBeOpen());
                    // Only the bare file name is sent, without its folder.
                    var fileName = fi.Name;

                    Utils.ServerPostCall<Int64>("Workbook/AddAttachment", new Dictionary<string, Object>() { 
                        { "CalculationType" ,CurrentCalculationType }
                        , { "CalculationID" , CurrentCalculationID }
                        , { "CellName" , CellName }
                        , { "SheetAddress" , SheetAddress }
                        , { "FileName" , fileName }
                        , { "Document", fileData } 
                        , { "LockInfo", LockInfo}});
                }
                
                // The list is reloaded even when the user cancelled the file dialog.
                DoRefresh();
                
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            logger.TraceLeave("btnAddNew_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Deletes the first selected attachment on the server after the user confirms. Delete is
        /// only enabled with a selection and when Editable is true.
        /// </summary>
        private void btnDelete_Click(Object sender, EventArgs e)
        {
            logger.TraceEnter("btnDelete_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                var result = XtraMessageBox.Show("Delete selected attachment?", "Delete Attachment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Only Yes and No are offered, so any answer other than No goes ahead with the
                // delete.
                if (result != DialogResult.No)
                {
                    var wa = (WorksheetAttachment)lvAttachments.SelectedItems[0].Tag;
                    Utils.ServerPostCall<Int64>("Workbook/DeleteAttachment", new Dictionary<string, Object>() { 
                        { "WorksheetAttachmentID", wa.ID }
                        , { "LockInfo", LockInfo}});
                    
                    // The list is reloaded so the deleted item disappears from it.
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            logger.TraceLeave("btnDelete_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Only closes the form. Add and delete are posted to the server as soon as they happen, so
        /// there is nothing left to commit.
        /// </summary>
        private void btnSave_Click(Object sender, EventArgs e)
        {
            logger.TraceEnter("btnSave_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                logger.TraceLeave("btnSave_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("btnSave_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Wired to the Done button. Done is also the form's accept and cancel button, and its
        /// DialogResult also closes the form.
        /// </summary>
        private void btnCancel_Click(Object sender, EventArgs e)
        {
            logger.TraceEnter("btnCancel_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                logger.TraceLeave("btnCancel_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("btnCancel_Click(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Downloads the selected attachment in parts, joins them, writes the bytes to the temp
        /// folder and opens the file with its associated program through Process.Start.
        /// </summary>
        private void lvAttachments_ItemActivate(Object sender, EventArgs e)
        {
            logger.TraceEnter("lvAttachments_ItemActivate(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                var wa = (WorksheetAttachment)lvAttachments.SelectedItems[0].Tag;

                var data = FileUtils.JoinFile(Utils.ServerPostCall<string[]>("Workbook/GetAttachment", new Dictionary<string, object>() 
                    { { "WorksheetAttachmentID", wa.ID } }));

                var sPath = Path.GetTempPath();
                // Creates the temp folder if it is missing, so WriteAllBytes has somewhere to
                // write.
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }

                // Path.GetFileName strips any folder part from the stored name, so the file is
                // placed directly in the temp folder. An existing file with the same name is
                // overwritten.
                var fullName = Path.Combine(sPath, Path.GetFileName(wa.FileName));

                File.WriteAllBytes(fullName, data);
                Process.Start(fullName);
            }

            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            logger.TraceLeave("lvAttachments_ItemActivate(Object, EventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// With something selected, Delete follows Editable. With no selection, Delete is turned
        /// off.
        /// </summary>
        private void lvAttachments_ItemSelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
        {
            logger.TraceEnter("lvAttachments_ItemSelectionChanged(Object, ListViewItemSelectionChangedEventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new Object[] { sender, e });
            try
            {
                if (lvAttachments.SelectedIndices.Count > 0)
                {
                    btnDelete.Enabled = Editable;
                }
                else
                {
                    btnDelete.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }

            logger.TraceLeave("lvAttachments_ItemSelectionChanged(Object, ListViewItemSelectionChangedEventArgs)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// The components container owns smallImageList, so disposing the container releases it
        /// before the base form is disposed.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            logger.TraceEnter("Dispose(Boolean)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "disposing" }, new Object[] { disposing });
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                logger.TraceLeave("Dispose(Boolean)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("Dispose(Boolean)", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Builds the tab page, list view, toolbar, Done button and file dialog, and wires every
        /// event handler except btnSave_Click. The list view's control name is "lvDocuments",
        /// although its field is lvAttachments. Delete starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            logger.TraceEnter("InitializeComponent()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            try
            {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorksheetAttachments));
                this.tabControl1 = new System.Windows.Forms.TabControl();
                this.tabDocuments = new System.Windows.Forms.TabPage();
                this.lvAttachments = new System.Windows.Forms.ListView();
                this.chName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
                this.smallImageList = new System.Windows.Forms.ImageList(this.components);
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnAddNew = new System.Windows.Forms.ToolStripButton();
                this.btnDelete = new System.Windows.Forms.ToolStripButton();
                this.btnDone = new System.Windows.Forms.Button();
                this.ofd = new System.Windows.Forms.OpenFileDialog();
                this.tabControl1.SuspendLayout();
                this.tabDocuments.SuspendLayout();
                this.tsMain.SuspendLayout();

                this.SuspendLayout();

                this.tabControl1.Controls.Add(this.tabDocuments);
                this.tabControl1.Location = new System.Drawing.Point(12, 12);
                this.tabControl1.Name = "tabControl1";
                this.tabControl1.SelectedIndex = 0;
                this.tabControl1.Size = new System.Drawing.Size(403, 276);
                this.tabControl1.TabIndex = 0;

                this.tabDocuments.Controls.Add(this.lvAttachments);
                this.tabDocuments.Controls.Add(this.tsMain);
                this.tabDocuments.Location = new System.Drawing.Point(4, 22);
                this.tabDocuments.Name = "tabDocuments";
                this.tabDocuments.Padding = new System.Windows.Forms.Padding(3);
                this.tabDocuments.Size = new System.Drawing.Size(395, 250);
                this.tabDocuments.TabIndex = 1;
                this.tabDocuments.Text = "Documents";
                this.tabDocuments.UseVisualStyleBackColor = true;

                this.lvAttachments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.chName});
                this.lvAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lvAttachments.Location = new System.Drawing.Point(3, 28);
                this.lvAttachments.Name = "lvDocuments";
                this.lvAttachments.Size = new System.Drawing.Size(389, 219);
                this.lvAttachments.SmallImageList = this.smallImageList;
                this.lvAttachments.TabIndex = 1;
                this.lvAttachments.UseCompatibleStateImageBehavior = false;
                this.lvAttachments.View = System.Windows.Forms.View.Details;
                this.lvAttachments.ItemActivate += new System.EventHandler(this.lvAttachments_ItemActivate);
                this.lvAttachments.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvAttachments_ItemSelectionChanged);

                this.chName.Text = "Name";
                this.chName.Width = 360;

                this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
                this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
                this.smallImageList.Images.SetKeyName(0, "icon-excel.gif");

                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.btnAddNew,
                this.btnDelete});
                this.tsMain.Location = new System.Drawing.Point(3, 3);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(389, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "toolStrip1";

                this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
                this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnAddNew.Name = "btnAddNew";
                this.btnAddNew.Size = new System.Drawing.Size(23, 22);
                this.btnAddNew.Text = "Add New";
                this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);

                this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnDelete.Enabled = false;
                this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
                this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnDelete.Name = "btnDelete";
                this.btnDelete.Size = new System.Drawing.Size(23, 22);
                this.btnDelete.Text = "Delete";
                this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);

                this.btnDone.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.btnDone.Location = new System.Drawing.Point(340, 294);
                this.btnDone.Name = "btnDone";
                this.btnDone.Size = new System.Drawing.Size(75, 23);
                this.btnDone.TabIndex = 1;
                this.btnDone.Text = "&Done";
                this.btnDone.UseVisualStyleBackColor = true;
                this.btnDone.Click += new System.EventHandler(this.btnCancel_Click);

                this.ofd.RestoreDirectory = true;
                this.ofd.SupportMultiDottedExtensions = true;

                this.AcceptButton = this.btnDone;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.CancelButton = this.btnDone;
                this.ClientSize = new System.Drawing.Size(424, 326);
                this.Controls.Add(this.btnDone);
                this.Controls.Add(this.tabControl1);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "WorksheetAttachments";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Attached Documents";
                this.Load += new System.EventHandler(this.WorksheetAttachments_Load);
                this.tabControl1.ResumeLayout(false);
                this.tabDocuments.ResumeLayout(false);
                this.tabDocuments.PerformLayout();
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();

                this.ResumeLayout(false);
            }
            catch (Exception ex)
            {
                logger.TraceLeave("InitializeComponent()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new Object[] { ex });
                throw;
            }

            logger.TraceLeave("InitializeComponent()", new Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2") });
            return;
        }

        /// <summary>
        /// Designer container for components such as the image list; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabDocuments;
        private System.Windows.Forms.ListView lvAttachments;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.Button btnDone;
        private OpenFileDialog ofd;
        /// <summary>
        /// Starts with one designer image and is rebuilt on every LoadLists with one icon per file
        /// extension.
        /// </summary>
        private ImageList smallImageList;
        private ColumnHeader chName;
    }
}
