/*
 * Manages the currency list: a read-only grid shows currency records fetched from the server as
 * XML, and a property grid beside it edits the selected record or a new one. Loading sets the lock
 * details and calls DoRefresh, which clears the change flag, parses the server XML and redraws the
 * grid. Each grid row holds a parsed Currency and AddDelete in its local data. Selecting a row
 * wraps that Currency in a CurrencyUI for editing, and Delete is enabled only when the row's
 * AddDelete allows it. Any property edit sets Changes, which drives both SaveChanges and the save
 * prompt shown when the property grid loses focus.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using JetBrains.Annotations;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.PropertyEditor;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Xml;

#endregion

namespace RenveFen.Client.UserControls.Managers;

/// <summary>User control for Currency</summary>
public class CurrencyControl : StatusControl
{
    /// <summary>Constructor</summary>
    public CurrencyControl()
    {
        InitializeComponent();

        dgvMain.OverideCellSkinButtons = true;
        ToggleNumOpVisibility(true);
    }

    [UsedImplicitly] public override string Title
    {
        get => "Currencies";
    }

    /// <summary>The window has loaded</summary>
    /// <param name="e">The EventArgs object</param>
    protected override void OnLoad(EventArgs e)
    {
        try
        {
            base.OnLoad(e);

            // These lock details are sent with every add, update and delete request below, so they
            // identify this screen and item to the server.
            LockInfo.CalculationType = "Currencies";
            LockInfo.ItemID = 1;
            LockInfo.Screen = "CurrMan";

            DoRefresh();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    ///     Returns whether or not this window needs to be brought to the front if it already exists based on
    ///     passed in criteria, defaults to false
    /// </summary>
    /// <param name="matchList">Match list</param>
    /// <returns>Whether or not this window needs to be brought to the front</returns>
    public override bool CanBringToFront(Dictionary<string, string> matchList)
    {
        var ret = base.CanBringToFront(matchList);

        try
        {
            // A request naming the CurrencyManager window type matches this control even when the
            // base criteria do not. A null list or a missing key keeps the base result.
            if (ret == false && matchList != null && matchList.ContainsKey("RequestedWindowType") &&
                matchList["RequestedWindowType"] == "CurrencyManager") ret = true;
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }

        return ret;
    }

    /// <summary>Refresh the form</summary>
    /// <param name="sender">The object sending the message</param>
    /// <param name="e">The event being reported</param>
    protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
    {
        try
        {
            base.RefreshForm(sender, e);

            var doRefresh = false;

            // Only messages with a SELF key can reload. With SELF and Window=CurrencyManager, or
            // with SELF and no Window entry, the grid reloads. With SELF and Window set to any
            // other name, or without SELF, nothing happens.
            if (e.Objects != null && e.Objects.ContainsKey("SELF"))
            {
                if (e.Objects.ContainsKey("Window") && e.Objects["Window"] != "CurrencyManager") { }
                else doRefresh = true;
            }

            if (doRefresh) DoRefresh();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>Recalculate and reload the data in the grid</summary>
    public override void DoRefresh()
    {
        // Clearing Changes first means pending edits are dropped without a save prompt. The lists
        // are fetched before the grid is drawn from them.
        Changes = false;

        LoadLists();
        PopulateGrid(true);

        base.DoRefresh();
    }

    /// <summary>
    ///     Save the record currently being edited.
    /// </summary>
    /// <returns>True if save succeeded; else false</returns>
    protected override bool SaveChanges()
    {
        // Having nothing to save counts as success, so btnSave_Click still goes on to refresh.
        if (Changes == false)
        {
            return true;
        }

        if (pgMain.SelectedObject == null)
        {
            return true;
        }

        // Both Add New and row selection put a CurrencyUI here, and edits are read back from it.
        var temp = (CurrencyUI)pgMain.SelectedObject;

        var currency = new Currency
        {
            ID = temp.CurrencyID, Code = temp.CurrencyCode, Name = temp.CurrencyName,
            IsReportingCurrency = temp.IsReportingCurrency
        };

        // A failed check returns false, which leaves the edited object in place and stops the
        // caller from refreshing.
        if (string.IsNullOrWhiteSpace(currency.Code))
        {
            XtraMessageBox.Show(this, "The currency code cannot be empty", "Invalid code",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        if (string.IsNullOrWhiteSpace(currency.Name))
        {
            XtraMessageBox.Show(this, "The currency name cannot be empty", "Invalid code",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        // An ID of zero, as on a record started with Add New, is posted as an add. Any other ID is
        // posted as an update of that record.
        if (currency.ID == 0)
        {
            Utils.ServerPostCall<string>("Manager/AddCurrency",
                new Dictionary<string, object> { { "Currency", currency }, { "LockInfo", LockInfo } });
        }
        else
        {
            Utils.ServerPostCall<string>("Manager/UpdateCurrency",
                new Dictionary<string, object> { { "Currency", currency }, { "LockInfo", LockInfo } });
        }

        Changes = false;
        // The flag is reset before the refresh request so that later focus changes do not prompt
        // to save again.
        Program.DoRefresh(new RefreshData("Currencies-SaveChanges") { "REFRESH" });

        return true;
    }

    /// <summary>
    ///     Process the local data and store any elements that need to be stored in the local data of the xml control
    ///     that are associated with the full set of data.
    /// </summary>
    /// <param name="data">The XML</param>
    /// <returns>A dictionary containing the elements that the control needs to store locally</returns>
    protected override Dictionary<string, object>
        ProcessUpdateLocalData(XPathNavigator data)
    {
        // Returns the base result unchanged; nothing extra is stored for the full data set.
        return base.ProcessUpdateLocalData(data);
    }

    /// <summary>
    ///     Process the local data and store any elements that need to be stored in the local data of
    ///     the xml control that are associated with each row of data
    /// </summary>
    /// <param name="rowIndex">The row index</param>
    /// <param name="data">The XML</param>
    /// <returns>A dictionary containing the elements that the control needs to store locally</returns>
    protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
    {
        var ret = base.ProcessRowLocalData(rowIndex, data);

        // With no XML, the row gets only the base entries and no Currency or AddDelete key, which
        // is why the selection and delete handlers check ContainsKey.
        if (data == null) return ret;

        ret["Currency"]  = XmlHelpers.ParseAndCreateFromXML<Currency>(data);
        ret["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data);

        return ret;
    }

    /// <summary>
    ///     Populates the filter control lists
    /// </summary>
    private void LoadLists()
    {
        // XML to lists
        ParseReceivedXML(Utils.ServerPostCall<string>("Manager/GetCurrencyXML"));
    }

    /// <summary>
    ///     Populates the grid data
    /// </summary>
    /// <param name="doRedraw">Whether or not to redraw the grid lines</param>
    private void PopulateGrid(bool doRedraw)
    {
        // If rows exist, the current cell is cleared so no record starts out selected. If the grid
        // is empty, the editor is cleared instead.
        DrawGrid(dgvMain, doRedraw);

        if (dgvMain.Rows.Count > 0) dgvMain.CurrentCell = null;
        else pgMain.SelectedObject = null;
    }

    /// <summary>Populate the display object</summary>
    /// <param name="currency"></param>
    private void PopulateObject(Currency currency)
    {
        // The property grid edits the CurrencyUI wrapper, and SaveChanges later reads its values
        // back into a new Currency.
        var currencyui = new CurrencyUI(currency);

        pgMain.SelectedObject = currencyui;
    }

    private void btnAddNew_Click(object sender, EventArgs e)
    {
        try
        {
            // A blank record is shown and Save is enabled, but Changes stays false, so saving with
            // no edit posts nothing.
            var currency = new CurrencyUI();

            pgMain.SelectedObject = currency;

            btnSave.Enabled = true;
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // The grid reloads only after a successful save, so a record that fails validation
            // stays open for correction.
            if (SaveChanges())
            {
                DoRefresh();
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            if (XtraMessageBox.Show("Delete selected record?", Text, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No) return;

            // Works from the row's Tag rather than its cells, because the parsed Currency lives in
            // the row's local data.
            if (dgvMain.CurrentRow.Tag is not Row row) return;

            Currency currency = null;
            if (row.LocalData.ContainsKey("Currency")) currency = row.LocalData["Currency"] as Currency;
            // Rows without a populated Currency are skipped silently, and no request is sent.
            if (currency == null || currency.IsPopulated == false) return;

            Utils.ServerPostCall<string>("Manager/DeleteCurrency",
                new Dictionary<string, object> { { "CurrencyID", currency.ID }, { "LockInfo", LockInfo } });

            // The grid is reloaded and then the editor is cleared, so the deleted record is no
            // longer shown.
            DoRefresh();

            pgMain.SelectedObject = null;
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void dgvMain_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            // Ignores selection events raised while rows are being rebuilt, so the editor is not
            // refilled mid-draw.
            if (dgvMain.Redrawing) return;

            // Both buttons start disabled, and only the checks below turn them back on.
            btnSave.Enabled   = false;
            btnDelete.Enabled = false;

            if (dgvMain.SelectedRows.Count == 0)
            {
                pgMain.SelectedObject = null;
                return;
            }

            if (dgvMain.SelectedRows[0].Tag is not Row row) return;

            AddDelete addDelete = null;
            if (row.LocalData.ContainsKey("AddDelete")) addDelete = row.LocalData["AddDelete"] as AddDelete;
            // Delete needs a populated AddDelete whose Delete flag is true. A missing or
            // unpopulated one leaves it disabled.
            if (addDelete != null && addDelete.IsPopulated && addDelete.Delete) btnDelete.Enabled = true;

            // If the row has no Currency entry, an empty Currency is edited instead.
            var currency = new Currency();
            if (row.LocalData.ContainsKey("Currency")) currency = row.LocalData["Currency"] as Currency;

            PopulateObject(currency);

            btnSave.Enabled = true;
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void pgMain_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
        try
        {
            // Any edit in the property grid marks the record unsaved.
            Changes = true;
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void pgMain_Validating(object sender, CancelEventArgs e)
    {
        try
        {
            // Runs when the property grid loses focus with unsaved edits. Yes saves and reloads,
            // but a failed save cancels the focus change. No drops the edits by clearing the flag.
            // Cancel keeps focus in the editor.
            if (Changes)
            {
                e.Cancel = false;

                var result = XtraMessageBox.Show("Would you like to save your changes?", Text,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Cancel) e.Cancel = true;
                else if (result == DialogResult.Yes)
                {
                    if (!SaveChanges())
                    {
                        e.Cancel = true;
                        return;
                    }

                    Changes = false;
                    DoRefresh();

                    pgMain.SelectedObject = null;
                }
                else
                {
                    Changes = false; }
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">Whether or not we are disposing</param>
    protected override void Dispose(bool disposing)
    {
        // Releases the designer-created components before the base control cleans up.
        if (disposing && components != null) components.Dispose();

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>Required method for Designer support - do not modify the contents of this method</summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(CurrencyControl));
        tsMain = new ToolStrip();
        btnSave = new ToolStripButton();
        btnAddNew = new ToolStripButton();
        btnDelete = new ToolStripButton();
        splitContainer1 = new SplitContainer();
        dgvMain = new OneClickEditSpanningDataGridView();
        pgMain = new PropertyGrid();
        tsMain.SuspendLayout();
        ((ISupportInitialize)splitContainer1).BeginInit();
        splitContainer1.Panel1.SuspendLayout();
        splitContainer1.Panel2.SuspendLayout();
        splitContainer1.SuspendLayout();
        ((ISupportInitialize)dgvMain).BeginInit();
        SuspendLayout();
        tsMain.Items.AddRange(new ToolStripItem[] { btnSave, btnAddNew, btnDelete });
        tsMain.Location = new Point(0, 0);
        tsMain.Name = "tsMain";
        tsMain.Size = new Size(897, 25);
        tsMain.TabIndex = 0;
        tsMain.Text = "toolStrip1";
        btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnSave.Enabled = false;
        btnSave.Image = Properties.Resources.disk;
        btnSave.ImageTransparentColor = Color.Magenta;
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(23, 22);
        btnSave.Text = "Save";
        btnSave.Click += new EventHandler(btnSave_Click);
        btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnAddNew.Image = Properties.Resources.add;
        btnAddNew.ImageTransparentColor = Color.Magenta;
        btnAddNew.Name = "btnAddNew";
        btnAddNew.Size = new Size(23, 22);
        btnAddNew.Text = "Add New";
        btnAddNew.Click += new EventHandler(btnAddNew_Click);
        btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnDelete.Enabled = false;
        btnDelete.Image = Properties.Resources.delete;
        btnDelete.ImageTransparentColor = Color.Magenta;
        btnDelete.Name = "btnDelete";
        btnDelete.Size = new Size(23, 22);
        btnDelete.Text = "Delete";
        btnDelete.Click += new EventHandler(btnDelete_Click);
        splitContainer1.Dock = DockStyle.Fill;
        splitContainer1.Location = new Point(0, 25);
        splitContainer1.Name = "splitContainer1";
        splitContainer1.Panel1.Controls.Add(dgvMain);
        splitContainer1.Panel2.Controls.Add(pgMain);
        splitContainer1.Size = new Size(897, 592);
        splitContainer1.SplitterDistance = 537;
        splitContainer1.TabIndex = 2;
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
        dgvMain.Size = new Size(537, 592);
        dgvMain.TabIndex = 0;
        dgvMain.SelectionChanged += new EventHandler(dgvMain_SelectionChanged);
        pgMain.Dock = DockStyle.Fill;
        pgMain.LineColor = SystemColors.ControlDark;
        pgMain.Location = new Point(0, 0);
        pgMain.Name = "pgMain";
        pgMain.Size = new Size(356, 592);
        pgMain.TabIndex = 0;
        pgMain.PropertyValueChanged += new PropertyValueChangedEventHandler(pgMain_PropertyValueChanged);
        pgMain.Validating += new CancelEventHandler(pgMain_Validating);
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(splitContainer1);
        Controls.Add(tsMain);
        Name = "CurrencyControl";
        Size = new Size(897, 617);
        Controls.SetChildIndex(tsMain, 0);
        Controls.SetChildIndex(splitContainer1, 0);
        tsMain.ResumeLayout(false);
        tsMain.PerformLayout();
        splitContainer1.Panel1.ResumeLayout(false);
        splitContainer1.Panel2.ResumeLayout(false);
        ((ISupportInitialize)splitContainer1).EndInit();
        splitContainer1.ResumeLayout(false);
        ((ISupportInitialize)dgvMain).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    #region Private members

    /// <summary>Required designer variable.</summary>
    private IContainer components;

    private ToolStrip             tsMain;
    private ToolStripButton       btnSave;
    private ToolStripButton       btnAddNew;
    private ToolStripButton       btnDelete;
    private SplitContainer        splitContainer1;
    /// <summary>
    /// The grid on the left panel lists the currencies, and pgMain on the right panel edits one
    /// record.
    /// </summary>
    private OneClickEditSpanningDataGridView dgvMain;
    private PropertyGrid          pgMain;

    #endregion
}
