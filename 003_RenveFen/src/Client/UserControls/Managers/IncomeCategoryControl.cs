/*
 * Provides a Windows Forms screen for maintaining income categories, either as one default list or
 * per company, with a grid of rows on the left and a property grid editor on the right.
 * CurrentCompanyID is the shared state that every load, selection, save and delete path checks: 0
 * selects IncomeCategory data and any other value selects CompanyIncomeCategory data. DoRefresh
 * drives a reload by asking the server for XML through LoadLists, letting the row-parsing
 * overrides store typed objects per row, and then redrawing the grid and company dropdown in
 * PopulateGrid. Selecting a row wraps its stored object in a UI class for the property grid. Edits
 * set Changes, and SaveChanges posts an add or update call to the server depending on whether the
 * edited object's ID is 0.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using RenveFen.Client;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.Grid;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Utilities;
using RenveFen.Client.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using XmlHelpers = RenveFen.Utilities.Xml.XmlHelpers;

#endregion

namespace RenveFen.Client.UserControls.Managers
{
    using cii = LogManagerAdapter;

    public class IncomeCategoryControl : StatusControl
    {

        #region Fields

        /// <summary>
        /// 0 means the default category list; any other value is a company ID. It starts at 0, so
        /// the first load shows the default list. Row parsing, the property grid object type and
        /// the save and delete endpoints all branch on it, so they must agree with its value at the
        /// time the rows were parsed.
        /// </summary>
        int CurrentCompanyID;
        /// <summary>
        /// Company list taken from the last LoadLists call and used only to fill the company
        /// dropdown; it is null until LoadLists has run, so PopulateGrid must not run before it.
        /// </summary>
        List<Company> ThisCompanies;

        #endregion

        #region Constructor

        public IncomeCategoryControl()
        {
            InitializeComponent();

            dgvMain.OverideCellSkinButtons = true;
            ToggleNumOpVisibility(true);
        }

        #endregion

        #region Public Properties

        public override string Title { get { using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(LogManagerAdapter.TraceParameter("traceLevel", 3).Cast<string, object>())) { return "Income Categories"; } } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the screen's lock details before the first DoRefresh, because the save and delete
        /// paths for default categories send this LockInfo to the server. Any exception is passed
        /// to Program.HandleError rather than rethrown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Debug).WriteEntryAndArguments(e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    base.OnLoad(e);

                    // Set Screen LockInfo
                    LockInfo.CalculationType = "IncomeCategories";
                    LockInfo.ItemID = 1;
                    LockInfo.Screen = "ICatMan";

                    DoRefresh();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }

        }

        /// <summary>
        /// Keeps the base result when it is already true, and otherwise accepts a request whose
        /// "RequestedWindowType" is "IncomeCategoryManager"; for example {"RequestedWindowType":
        /// "IncomeCategoryManager"} gives true. A null matchList leaves the base result unchanged.
        /// </summary>
        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            using (cii.BeginScopedType(TraceSeverity.Information).WriteEntryAndArguments(matchList, LogManagerAdapter.TraceParameter("traceLevel", 1).Cast<string, object>()))
            {
                bool toReturn = base.CanBringToFront(matchList);

                try
                {
                    if (!toReturn && matchList != null && matchList.ContainsKey("RequestedWindowType") &&
                matchList["RequestedWindowType"] == "IncomeCategoryManager")
                    {
                        toReturn = true;
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

                return cii.WriteExit(toReturn);
            }
        }

        /// <summary>
        /// Reloads only when the event objects contain a "SELF" key and either have no "Window" key
        /// or name "IncomeCategoryManager". For example, {"SELF", "Window" = "Other"} causes no
        /// reload, while {"SELF"} alone does.
        /// </summary>
        protected override void RefreshForm(object? sender, RefreshWindowEventArgs e)
        {

            using (cii.BeginScopedType(TraceSeverity.Debug).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    base.RefreshForm(sender, e);

                    bool toRefresh = false;
                    if (e.Objects != null && e.Objects.ContainsKey("SELF"))
                    {
                        if (!e.Objects.ContainsKey("Window") || e.Objects["Window"] == "IncomeCategoryManager")
                        {
                            toRefresh = true;
                        }
                    }
                    if (toRefresh)
                    {
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }

        }

        /// <summary>
        /// Clears Changes first, so a reload silently discards any unsaved property grid edits.
        /// LoadLists must run before PopulateGrid because PopulateGrid iterates ThisCompanies.
        /// There is no try/catch here, so callers' handlers deal with any server or parsing errors.
        /// </summary>
        public override void DoRefresh()
        {
            using (cii.BeginScopedType(TraceSeverity.Information).WriteEntryAndArguments(LogManagerAdapter.TraceParameter("traceLevel", 1).Cast<string, object>()))
            {
                Changes = false;

                LoadLists();

                PopulateGrid(true);

                base.DoRefresh();
            }
        }

        /// <summary>
        /// Returns true at once when there is nothing to save. Otherwise it rebuilds a data object
        /// from the property grid wrapper and posts it, then broadcasts a refresh. Every path shown
        /// returns true, so callers such as btnSave_Click always go on to reload.
        /// </summary>
        protected override bool SaveChanges()
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                // If we don't have changes or null properties object get out
                if (!Changes || pgMain.SelectedObject == null)
                {
                    return cii.WriteExit(true);
                }

                // The casts below assume the property grid holds the wrapper type that matches
                // CurrentCompanyID. PopulateObject and btnAddNew_Click keep that pairing, and
                // DoRefresh runs on each company change.
                if (CurrentCompanyID == 0)
                {
                    IncomeCategoryUI icu = (IncomeCategoryUI)pgMain.SelectedObject;

                    var ic = new IncomeCategory { ID = icu.IncomeCategoryID, Code = icu.CategoryCode, Description = icu.CategoryDescription, Sequence = icu.Sequence };
                    // An ID of 0 marks a category that is not yet stored on the server, such as
                    // one created by btnAddNew_Click, so it goes to the add endpoint; any other ID
                    // updates the existing record.
                    if (ic.ID == 0)
                    {
                        Utils.ServerPostCall<string>(@"Manager/AddIncomeCategory",
                                                       new Dictionary<string, object>
                                                       {
                                                           {"IncomeCategory",  ic},
                                                           {"LockInfo", LockInfo}
                                                       });
                    }
                    else
                    {
                        Utils.ServerPostCall<string>(@"Manager/UpdateIncomeCategory",
                                                       new Dictionary<string, object>
                                                       {
                                                           {"IncomeCategory",  ic},
                                                           {"LockInfo", LockInfo}
                                                       });
                    }

                }
                else
                {
                    CompanyIncomeCategoryUI cicu = (CompanyIncomeCategoryUI)pgMain.SelectedObject;

                    var cic = new CompanyIncomeCategory
                    {
                        ID = cicu.CompanyIncomeCategoryID,
                        CompanyID = cicu.CompanyID,
                        Code = cicu.CategoryCode,
                        Description = cicu.CategoryDescription,
                        Sequence = cicu.Sequence,
                        MineType = cicu.MineType,
                        MineNumber = cicu.MineNumber,
                        IsNewMine = cicu.IsNewMine,
                        IsIsolated = cicu.IsIsolated,
                        IsRefined = cicu.IsRefined
                    };

                    // Company categories are not sent with the screen's LockInfo; a lock is built
                    // on each call for the "Company" entity keyed by CurrentCompanyID, and it uses
                    // the same screen code as OnLoad.
                    var li = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "ICatMan", true);

                    if (cic.ID == 0)
                    {
                        Utils.ServerPostCall<string>(@"Manager/AddCompanyIncomeCategory",
                                                       new Dictionary<string, object>
                                                       {
                                                           {"CompanyIncomeCategory",  cic},
                                                           {"LockInfo", li}
                                                       });
                    }
                    else
                    {
                        Utils.ServerPostCall<string>(@"Manager/UpdateCompanyIncomeCategory",
                                                       new Dictionary<string, object>
                                                       {
                                                           {"CompanyIncomeCategory",  cic},
                                                           {"LockInfo", li}
                                                       });
                    }
                }

                // Reset before the broadcast so that any refresh triggered by it sees no pending
                // edits.
                Changes = false;

                // The refresh is broadcast through Program.DoRefresh; whether this control reloads
                // from it depends on the "SELF" check in RefreshForm.
                Program.DoRefresh(new RefreshData("IncomeCategories-SaveChanges") { "REFRESH" });

                return cii.WriteExit(true);
            }
        }

        /// <summary>
        /// Adds the company list parsed from the "col" elements of the response under the
        /// "Companies" key. When data is null it returns the base dictionary without that key, and
        /// LoadLists then indexes "Companies" directly.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(System.Xml.XPath.XPathNavigator? data)
        {
            using (cii.BeginScopedType(TraceSeverity.Debug).WriteEntryAndArguments(data, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                var toReturn = base.ProcessUpdateLocalData(data);
                if (data == null) return cii.WriteExit(toReturn);

                toReturn["Companies"] = XmlHelpers.ParseAndCreateListFromXML<Company>(data, "col");

                return cii.WriteExit(toReturn);
            }
        }

        /// <summary>
        /// For each row, stores either an "IncomeCategory" or a "CompanyIncomeCategory" object,
        /// chosen by CurrentCompanyID at parse time, plus the row's "AddDelete" flags. Because the
        /// key depends on the mode when parsing happens, rows must be parsed again after
        /// CurrentCompanyID changes, which the dropdown handler does through DoRefresh.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, System.Xml.XPath.XPathNavigator? data)
        {
            using (cii.BeginScopedType(TraceSeverity.Debug).WriteEntryAndArguments(rowIndex, data, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                var toReturn = base.ProcessRowLocalData(rowIndex, data);
                if (data == null) return cii.WriteExit(toReturn);

                if (CurrentCompanyID == 0)
                {
                    toReturn["IncomeCategory"] = XmlHelpers.ParseAndCreateFromXML<IncomeCategory>(data);
                }
                else
                {
                    toReturn["CompanyIncomeCategory"] = XmlHelpers.ParseAndCreateFromXML<CompanyIncomeCategory>(data);
                }

                // Stored for every row in both modes; dgvMain_SelectionChanged reads it to decide
                // whether Delete is enabled.
                toReturn["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);

                return cii.WriteExit(toReturn);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Asks the server for the category XML of CurrentCompanyID and parses it into LocalData.
        /// It then reads the "Companies" entry that ProcessUpdateLocalData writes, and the cast
        /// assumes that entry is a List&lt;Company&gt;.
        /// </summary>
        private void LoadLists()
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                // Only get xml
                ParseReceivedXML(Utils.ServerPostCall<string>(@"Manager/GetIncomeCategoryXML",
                                                                   new Dictionary<string, object> { { "CompanyID", CurrentCompanyID } }));

                ThisCompanies = (List<Company>)LocalData["Companies"];
            }
        }

        /// <summary>
        /// Redraws the grid, leaves no row current so the property grid starts empty, and rebuilds
        /// the company dropdown with a "Default" entry first and the loaded companies after it.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(doRedraw, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                DrawGrid(dgvMain, doRedraw);

                // Set Current Cell to null to remove selection
                if (dgvMain.Rows.Count > 0)
                {
                    // With no current cell no row is selected, so nothing is loaded into the
                    // property grid until the user clicks a row.
                    dgvMain.CurrentCell = null;
                }
                else
                {
                    pgMain.SelectedObject = null;
                }

                // The handler is detached while items are cleared and SelectedIndex is set.
                // Otherwise those changes would fire ddlCompany_SelectedIndexChanged, which can
                // call DoRefresh and re-enter this method. If no item's ID equals
                // CurrentCompanyID, the selection stays empty after Clear.
                ddlCompany.SelectedIndexChanged -= ddlCompany_SelectedIndexChanged;
                ddlCompany.Items.Clear();
                // Given only a name, this entry is the dropdown's choice for the default category
                // list.
                Company defaultCompany = new Company { Name = "Default" };
                ddlCompany.Items.Add(defaultCompany);
                foreach (Company c in ThisCompanies)
                {
                    ddlCompany.Items.Add(c);
                }
                for (int i = 0; i < ddlCompany.Items.Count; i++)
                {
                    if (((Company)ddlCompany.Items[i]).ID == CurrentCompanyID)
                    {
                        ddlCompany.SelectedIndex = i;
                        break;
                    }
                }
                ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Wraps the row's stored data object in its UI class so the property grid shows editable
        /// fields. The cast follows CurrentCompanyID, so the object passed in must be of the type
        /// parsed for the current mode.
        /// </summary>
        private void PopulateObject(object ic)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(ic, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                if (CurrentCompanyID == 0)
                {
                    IncomeCategoryUI icu = new IncomeCategoryUI((IncomeCategory)ic);
                    pgMain.SelectedObject = icu;
                }
                else
                {
                    CompanyIncomeCategoryUI cicu = new CompanyIncomeCategoryUI((CompanyIncomeCategory)ic);
                    pgMain.SelectedObject = cicu;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Puts a new, unsaved wrapper in the property grid with category code "CTC", and the
        /// company variant carries CurrentCompanyID. Its ID keeps its initial value, which
        /// SaveChanges treats as new when it is 0. Changes is not set here, so nothing is posted
        /// until a property is actually edited.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    if (CurrentCompanyID == 0)
                    {
                        IncomeCategoryUI ic = new IncomeCategoryUI { CategoryCode = "CTC" };
                        pgMain.SelectedObject = ic;
                    }
                    else
                    {
                        CompanyIncomeCategoryUI cic = new CompanyIncomeCategoryUI { CompanyID = CurrentCompanyID, CategoryCode = "CTC" };
                        pgMain.SelectedObject = cic;
                    }

                    btnSave.Enabled = true;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

            }
        }

        /// <summary>
        /// Reloads only when SaveChanges reports success; SaveChanges has already broadcast a
        /// refresh of its own.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    // Prompt Save
                    if (SaveChanges())
                    {
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }

        /// <summary>
        /// After a Yes/No confirmation, finds the current row's stored object under the key for the
        /// current mode and stops when the object is missing or not populated. Default categories
        /// are deleted by a single ID with the screen LockInfo, and company categories by a
        /// one-item ID list with a company lock. The grid is then reloaded and the property grid
        /// cleared.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected record?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        return;
                    }

                    // The grid row's Tag holds the Row whose LocalData was filled by
                    // ProcessRowLocalData; rows without one are ignored.
                    Row? selector = dgvMain.CurrentRow.Tag as Row;
                    if (selector == null) return;

                    if (CurrentCompanyID == 0)
                    {
                        //------------------------
                        // IncomeCategory Delete
                        //------------------------
                        IncomeCategory? toDelete = null;

                        if (selector.LocalData.ContainsKey("IncomeCategory"))
                        {
                            toDelete = selector.LocalData["IncomeCategory"] as IncomeCategory;
                        }

                        if (toDelete == null || !toDelete.IsPopulated)
                        {
                            return;
                        }

                        Utils.ServerPostCall<string>(@"Manager/DeleteIncomeCategory",
                                                       new Dictionary<string, object>
											           {
												           {"IncomeCategoryID", toDelete.ID},
                                                           {"LockInfo", LockInfo}
											           });

                    }
                    else
                    {
                        //--------------------------------
                        // CompanyIncomeCategory Delete
                        //--------------------------------
                        CompanyIncomeCategory? toDelete = null;

                        if (selector.LocalData.ContainsKey("CompanyIncomeCategory"))
                        {
                            toDelete = selector.LocalData["CompanyIncomeCategory"] as CompanyIncomeCategory;
                        }

                        if (toDelete == null || !toDelete.IsPopulated)
                        {
                            return;
                        }

                        LockInfo li = Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "ICatMan", true);

                        Utils.ServerPostCall<string>(@"Manager/DeleteCompanyIncomeCategories",
                                                       new Dictionary<string, object>
                                                       {
                                                           {"IDs", new List<int> {toDelete.ID}},
                                                           {"LockInfo", li}
                                                       });

                    }

                    DoRefresh();

                    pgMain.SelectedObject = null;
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

            }
        }

        /// <summary>
        /// Every dropdown item is a Company, because PopulateGrid adds only Company objects. The
        /// control reloads only when the chosen ID differs from CurrentCompanyID, which prevents a
        /// reload when the same company is chosen again.
        /// </summary>
        private void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    Company selectedCompany = (Company)ddlCompany.SelectedItem;
                    if (CurrentCompanyID != selectedCompany.ID)
                    {
                        CurrentCompanyID = selectedCompany.ID;
                        DoRefresh();
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

            }

        }

        /// <summary>
        /// Updates the toolbar and property grid for the newly selected row. Save and Delete are
        /// disabled first and then re-enabled only when the row qualifies. The grid allows a single
        /// full-row selection, so SelectedRows[0] is the only selected row.
        /// </summary>
        private void dgvMain_SelectionChanged(object sender, EventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    // Kinda slow to do a lot of assigning, so don't do it if there is calculation going on
                    if (dgvMain.Redrawing)
                    {
                        return;
                    }

                    btnSave.Enabled = false;
                    btnDelete.Enabled = false;

                    if (dgvMain.SelectedRows.Count == 0)
                    {
                        pgMain.SelectedObject = null;
                        return;
                    }

                    Row? selectedRow = dgvMain.SelectedRows[0].Tag as Row;
                    if (selectedRow == null) return;

                    // AddDelete
                    AddDelete? addDelete = null;

                    if (selectedRow.LocalData.ContainsKey("AddDelete"))
                    {
                        addDelete = selectedRow.LocalData["AddDelete"] as AddDelete;
                    }

                    // Delete is enabled only when the row's AddDelete flags were populated from
                    // the XML and allow deletion; otherwise it stays disabled from the reset
                    // above.
                    if (addDelete != null && addDelete.IsPopulated)
                    {
                        // If we can delete the rows
                        if (addDelete.Delete)
                        {
                            btnDelete.Enabled = true;
                        }
                    }

                    // When the row lacks the key for the current mode, a new empty object is shown
                    // instead, so Save is still enabled for any row that has a Row tag.
                    if (CurrentCompanyID == 0)
                    {
                        // IncomeCategory
                        IncomeCategory ic = new IncomeCategory();

                        if (selectedRow.LocalData.ContainsKey("IncomeCategory"))
                        {
                            ic = selectedRow.LocalData["IncomeCategory"] as IncomeCategory;
                        }

                        PopulateObject(ic);
                    }
                    else
                    {
                        // CompanyIncomeCategory
                        CompanyIncomeCategory cic = new CompanyIncomeCategory();

                        if (selectedRow.LocalData.ContainsKey("CompanyIncomeCategory"))
                        {
                            cic = selectedRow.LocalData["CompanyIncomeCategory"] as CompanyIncomeCategory;
                        }

                        PopulateObject(cic);
                    }
                    btnSave.Enabled = true;

                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

            }
        }

        /// <summary>
        /// Any property grid edit marks the screen dirty; SaveChanges and the Validating prompt
        /// both depend on this flag.
        /// </summary>
        private void pgMain_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(s, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    Changes = true;

                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }

        }

        /// <summary>
        /// Runs when focus leaves the property grid with unsaved edits. Cancel keeps focus there by
        /// setting e.Cancel. Yes saves, reloads and clears the editor. No does nothing, so Changes
        /// stays set until the next DoRefresh clears it without saving.
        /// </summary>
        private void pgMain_Validating(object? sender, CancelEventArgs e)
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(sender, e, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                try
                {
                    // If we have changes, prompt save.
                    if (Changes)
                    {
                        e.Cancel = false;

                        // Prompt Save
                        DialogResult dr = DevExpress.XtraEditors.XtraMessageBox.Show("Would you like to save your changes?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                        if (dr == DialogResult.Cancel)
                        {
                            e.Cancel = true;
                            return;
                        }
                        if (dr == DialogResult.Yes)
                        {
                            SaveChanges();
                            Changes = false;

                            DoRefresh();

                            pgMain.SelectedObject = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }


            }

        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer's component container only on an explicit dispose, then lets the
        /// base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (cii.BeginScopedType(TraceSeverity.Debug).WriteEntryAndArguments(disposing, LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton btnSave;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        private GroupBox groupBox3;
        private ComboBox ddlCompany;
        private Label label4;
        private SplitContainer splitContainer1;
        private OneClickEditSpanningDataGridView dgvMain;
        private PropertyGrid pgMain;

        /// <summary>
        /// Builds the layout: a toolbar with Save, Add New and Delete at the top, a company group
        /// below it, and a split container with the read-only grid on the left and the property
        /// grid on the right. Save and Delete start disabled until a row is selected or a new item
        /// is added. The SetChildIndex calls leave the split container at index 0 and the toolbar
        /// last, so WinForms docks the toolbar and then the company group at the top before the
        /// split container fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            using (cii.BeginScopedType(TraceSeverity.Verbose).WriteEntryAndArguments(LogManagerAdapter.TraceParameter("traceLevel", 2).Cast<string, object>()))
            {
                components = new Container();
                tsMain = new ToolStrip();
                btnSave = new ToolStripButton();
                btnAddNew = new ToolStripButton();
                btnDelete = new ToolStripButton();
                pgMain = new PropertyGrid();
                dgvMain = new OneClickEditSpanningDataGridView();
                splitContainer1 = new SplitContainer();
                groupBox3 = new GroupBox();
                ddlCompany = new ComboBox();
                label4 = new Label();
                tsMain.SuspendLayout();
                ((ISupportInitialize)dgvMain).BeginInit();
                ((ISupportInitialize)splitContainer1).BeginInit();
                splitContainer1.Panel1.SuspendLayout();
                splitContainer1.Panel2.SuspendLayout();
                splitContainer1.SuspendLayout();
                groupBox3.SuspendLayout();
                SuspendLayout();
                // 
                // tsMain
                // 
                tsMain.Items.AddRange(new ToolStripItem[] { btnSave, btnAddNew, btnDelete });
                tsMain.Location = new Point(0, 0);
                tsMain.Name = "tsMain";
                tsMain.Size = new Size(835, 25);
                tsMain.TabIndex = 0;
                tsMain.Text = "toolStrip1";
                // 
                // btnSave
                // 
                btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
                btnSave.Enabled = false;
                btnSave.Image = Resources.disk;
                btnSave.ImageTransparentColor = Color.Magenta;
                btnSave.Name = "btnSave";
                btnSave.Size = new Size(23, 22);
                btnSave.Text = "Save";
                btnSave.Click += btnSave_Click;
                // 
                // btnAddNew
                // 
                btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
                btnAddNew.Image = Resources.add;
                btnAddNew.ImageTransparentColor = Color.Magenta;
                btnAddNew.Name = "btnAddNew";
                btnAddNew.Size = new Size(23, 22);
                btnAddNew.Text = "Add New";
                btnAddNew.Click += btnAddNew_Click;
                // 
                // btnDelete
                // 
                btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
                btnDelete.Enabled = false;
                btnDelete.Image = Resources.delete;
                btnDelete.ImageTransparentColor = Color.Magenta;
                btnDelete.Name = "btnDelete";
                btnDelete.Size = new Size(23, 22);
                btnDelete.Text = "Delete";
                btnDelete.Click += btnDelete_Click;
                // 
                // pgMain
                // 
                pgMain.Dock = DockStyle.Fill;
                pgMain.LineColor = SystemColors.ControlDark;
                pgMain.Location = new Point(0, 0);
                pgMain.Name = "pgMain";
                pgMain.Size = new Size(322, 582);
                pgMain.TabIndex = 0;
                pgMain.PropertyValueChanged += pgMain_PropertyValueChanged;
                pgMain.Validating += pgMain_Validating;
                // 
                // dgvMain
                // 
                dgvMain.AllowUserToAddRows = false;
                dgvMain.AllowUserToDeleteRows = false;
                dgvMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                dgvMain.Dock = DockStyle.Fill;
                dgvMain.EditMode = DataGridViewEditMode.EditProgrammatically;
                dgvMain.Location = new Point(0, 0);
                dgvMain.MultiSelect = false;
                dgvMain.Name = "dgvMain";
                dgvMain.ReadOnly = true;
                dgvMain.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                dgvMain.Size = new Size(509, 582);
                dgvMain.TabIndex = 0;
                dgvMain.SelectionChanged += dgvMain_SelectionChanged;
                // 
                // splitContainer1
                // 
                splitContainer1.Dock = DockStyle.Fill;
                splitContainer1.Location = new Point(0, 89);
                splitContainer1.Name = "splitContainer1";
                splitContainer1.Panel1.Controls.Add(dgvMain);
                splitContainer1.Panel2.Controls.Add(pgMain);
                splitContainer1.Size = new Size(835, 582);
                splitContainer1.SplitterDistance = 509;
                splitContainer1.TabIndex = 4;
                // 
                // groupBox3
                // 
                groupBox3.Controls.Add(ddlCompany);
                groupBox3.Controls.Add(label4);
                groupBox3.Dock = DockStyle.Top;
                groupBox3.Location = new Point(0, 25);
                groupBox3.Name = "groupBox3";
                groupBox3.Size = new Size(835, 64);
                groupBox3.TabIndex = 1;
                groupBox3.TabStop = false;
                // 
                // ddlCompany
                // 
                ddlCompany.DropDownStyle = ComboBoxStyle.DropDownList;
                ddlCompany.FormattingEnabled = true;
                ddlCompany.Location = new Point(6, 33);
                ddlCompany.Name = "ddlCompany";
                ddlCompany.Size = new Size(150, 21);
                ddlCompany.TabIndex = 1;
                ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged;
                // 
                // label4
                // 
                label4.AutoSize = true;
                label4.Location = new Point(6, 17);
                label4.Name = "label4";
                label4.Size = new Size(56, 13);
                label4.TabIndex = 0;
                label4.Text = "Company:";
                // 
                // IncomeCategoryControl
                // 
                AutoScaleDimensions = new SizeF(6F, 13F);
                AutoScaleMode = AutoScaleMode.Font;
                Controls.Add(splitContainer1);
                Controls.Add(groupBox3);
                Controls.Add(tsMain);
                Name = "IncomeCategoryControl";
                Size = new Size(835, 671);
                Controls.SetChildIndex(tsMain, 0);
                Controls.SetChildIndex(groupBox3, 0);
                Controls.SetChildIndex(splitContainer1, 0);
                tsMain.ResumeLayout(false);
                tsMain.PerformLayout();
                ((ISupportInitialize)dgvMain).EndInit();
                splitContainer1.Panel1.ResumeLayout(false);
                splitContainer1.Panel2.ResumeLayout(false);
                ((ISupportInitialize)splitContainer1).EndInit();
                splitContainer1.ResumeLayout(false);
                groupBox3.ResumeLayout(false);
                groupBox3.PerformLayout();
                ResumeLayout(false);
                PerformLayout();
            }
        }

        #endregion

    }
}
