/*
 * Runs a dialog that splits one deferred tax opening balance into named sub-items, held in two
 * in-memory lists: Items for the main entry and LinkedItems for partner entries whose LinkedID
 * points at an Items ID. Each refresh posts both lists to TRDTC/GetSplitXML and parses the XML
 * reply. The returned entries are sorted so the highest-ID unlinked and linked ones become ThisDTI
 * and ThisLinkedDTI, and the rest refill the lists. Grid edits, adds and deletes change the lists
 * locally and then reload and redraw. Accept posts the same lists to TRDTC/DoSplit before closing.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Client.Helpers;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
  public class TRDTSplit : Base.StatusBaseForm
  {
    static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRDTSplit));

    #region CurrentXYZ
    /// <summary>
    /// Set by the caller before the form loads; the Load handler copies the lock and company into
    /// LockInfo, and the calculation and item IDs go with every server call.
    /// </summary>
    Guid _CurrentLockID;
    public Guid CurrentLockID
    {
      get
      {
        return _CurrentLockID;
      }
      set
      {
        _CurrentLockID = value;
      }
    }

    int _CurrentCompanyID;
    public int CurrentCompanyID
    {
      get
      {
        return _CurrentCompanyID;
      }
      set
      {
        _CurrentCompanyID = value;
      }
    }

    int _CurrentCalculationID;
    public int CurrentCalculationID
    {
      get
      {
        return _CurrentCalculationID;
      }
      set
      {
        _CurrentCalculationID = value;
      }
    }

    long _CurrentItemID;
    public long CurrentItemID
    {
      get
      {
        return _CurrentItemID;
      }
      set
      {
        _CurrentItemID = value;
      }
    }
    #endregion

    /// <summary>
    /// Sub-items of the main entry, not including ThisDTI itself; items added here get IDs -10, -20
    /// and so on.
    /// </summary>
    private List<DTCInfo> Items = new List<DTCInfo>();
    /// <summary>
    /// Partner entries tied to Items through LinkedID; items added here are numbered below -10000,
    /// a separate range from Items.
    /// </summary>
    private List<DTCInfo> LinkedItems = new List<DTCInfo>();
    /// <summary>
    /// Entry whose balance is being split; its rates seed new items, and its opening and closing
    /// amounts drive the pro-rata closing values.
    /// </summary>
    private DTCInfo ThisDTI;
    /// <summary>
    /// Linked counterpart of ThisDTI; when it is populated, each add also creates a linked item and
    /// each delete removes the partners.
    /// </summary>
    private DTCInfo ThisLinkedDTI;
    private List<CalculationGroup> ThisCalculationGroups;
    private TRYear ThisTRYear;
    /// <summary>
    /// Rounding precision for computed closing amounts, read once from the server.
    /// </summary>
    private readonly int _decimalPlaces;
    private bool Editable;

    private System.ComponentModel.IContainer components;
    private ToolStrip tsMain;
    private Helpers.GridView.OneClickEditSpanningDataGridView dgvSplit;
    private ToolStripButton btnAccept;
    private ToolStripButton btnCancel;
    private ToolStripButton btnAdd;
    private ToolStripButton btnDelete;
    private ToolStripSeparator tssAccept;

    /// <summary>
    /// Skips the server call in the designer; any failure goes to Program.HandleError, leaving
    /// _decimalPlaces at 0.
    /// </summary>
    public TRDTSplit()
    {
      try
      {
        InitializeComponent();
        if (!DesignMode)
        {
          _decimalPlaces = Utils.ServerGetCall<int>("Global/GetDecimalPlaces");
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// LockInfo must be filled before DoRefresh, because LoadLists sends it with the request.
    /// </summary>
    private void TRDTSplit_Load(object sender, EventArgs e)
    {
      try
      {
        LockInfo.LockID = CurrentLockID;
        LockInfo.CalculationType = "Company";
        LockInfo.ItemID = CurrentCompanyID;
        LockInfo.Screen = "TRDTSplit";
        DoRefresh();
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Reloads from the server and rebuilds the grid from scratch; delete and cell edits call the
    /// same two steps directly.
    /// </summary>
    public override void DoRefresh()
    {
      LoadLists();
      PopulateGrid(true);
    }

    /// <summary>
    /// Turns the server reply into the LocalData entries that LoadLists reads: the DTCInfo list
    /// under "dtil", the groups under "cgl", and the year parsed with no element name.
    /// </summary>
    protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
    {
      var list = base.ProcessUpdateLocalData(data);
      list["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(data, "dtil");
      list["CalculationGroups"] = XmlHelpers.ParseAndCreateListFromXML<CalculationGroup>(data, "cgl");
      list["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data, null);
      return list;
    }

    /// <summary>
    /// Attaches each grid row's AddDelete flags and DTCInfo, which the click and edit handlers read
    /// back from Row.LocalData; rows with no data get neither key.
    /// </summary>
    protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
    {
      var list = base.ProcessRowLocalData(rowIndex, data);
      if (data != null)
      {
        list["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<AddDelete>(data, null);
        list["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data, null);
      }
      return list;
    }

    private void LoadLists()
    {
      ParseReceivedXML(Utils.ServerPostCall<string>("TRDTC/GetSplitXML", new Dictionary<string, object>
      {
        { "TRYearID", CurrentCalculationID },
        { "TRDTCalculationItemID", CurrentItemID },
        { "Items", Items.ToArray() },
        { "LinkedItems", LinkedItems.ToArray() },
        { "LockInfo", LockInfo },
        { "Roles", Program.Roles }
      }));
      // Keeps the lock ID returned with the reply so later calls send it.
      LockInfo.LockID = ThisLock.ID;

      // Load the deferred tax year details
      List<DTCInfo> alltaxwd = (List<DTCInfo>)LocalData["DTInfos"];
      // With exactly one entry, Items and LinkedItems keep whatever they already held.
      if (alltaxwd.Count == 1)
      {
        ThisDTI = alltaxwd[0];
      }
      else
      {
        // Sorting by ID descending puts the highest ID first and negative IDs after any
        // non-negative ones. The first entry becomes ThisDTI and the rest become Items; with a
        // single match, GetRange(1, 0) yields an empty list.
        List<DTCInfo> taxtemp = alltaxwd.Where(d => d.LinkedID == null).OrderByDescending(d => d.ID).ToList();
        if (taxtemp.Count > 0)
        {
          ThisDTI = taxtemp[0];
          Items = taxtemp.GetRange(1, taxtemp.Count - 1);
        }
        // Linked entries follow the same rule for ThisLinkedDTI and LinkedItems.
        List<DTCInfo> taxtempLinked = alltaxwd.Where(d => d.LinkedID != null).OrderByDescending(d => d.ID).ToList();
        if (taxtempLinked.Count > 0)
        {
          ThisLinkedDTI = taxtempLinked[0];
          LinkedItems = taxtempLinked.GetRange(1, taxtempLinked.Count - 1);
        }
      }
      ThisCalculationGroups = (List<CalculationGroup>)LocalData["CalculationGroups"];
      ThisTRYear = (TRYear)LocalData["TRYear"];

      // Work flow
      Workflow();
    }

    /// <summary>
    /// Accept shows only for a Preparer or Approver when the calculation is editable and
    /// AllowAccept is true; a null AllowAccept hides it. Layout is suspended so the toolbar lays
    /// out once.
    /// </summary>
    private void Workflow()
    {
      try
      {
        tsMain.SuspendLayout();
        btnAccept.Visible = false;
        Editable = ThisCalculation.Editable;
        if (Program.Roles.Contains("Preparer") && Editable && ThisCalculation.AllowAccept != null && ThisCalculation.AllowAccept.Value)
        {
          btnAccept.Visible = true;
        }
        if (Program.Roles.Contains("Approver") && Editable && ThisCalculation.AllowAccept != null && ThisCalculation.AllowAccept.Value)
        {
          btnAccept.Visible = true;
        }
      }
      finally
      {
        tsMain.ResumeLayout();
      }
    }

    /// <summary>
    /// A full redraw turns Add and Delete off; CurrentCellChanged turns them back on from the new
    /// current row's AddDelete flags.
    /// </summary>
    private void PopulateGrid(bool doRedraw)
    {
      Text = "TR - DTC - Split Opening Balance - [" + ThisCompany.Name + " - " + ThisTRYear.Description + "]";
      DrawGrid(dgvSplit, doRedraw);
      if (doRedraw)
      {
        btnAdd.Enabled = false;
        btnDelete.Enabled = false;
      }
    }

    /// <summary>
    /// Adds a named item to Items with ThisDTI's rates, plus a linked partner when ThisLinkedDTI is
    /// populated, then refreshes. An empty or cancelled title adds nothing.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
      try
      {
        string newitem = XtraInputBox.Show(this, "Please enter a title for the new item:", "Add item", string.Empty);
        if (!string.IsNullOrEmpty(newitem))
        {
          DTCInfo di = new DTCInfo
          {
            Name = newitem,
            OpeningRate = ThisDTI.OpeningRate,
            ClosingRate = ThisDTI.ClosingRate
          };
          // New IDs go 10 below the lowest existing one, capped at 0. Items with IDs -10 and -20
          // give -30; an empty list gives -10.
          long startval = Items.Count > 0 ? Items.Min(i => i.ID) : 0;
          if (startval > 0)
          {
            startval = 0;
          }
          startval = startval - 10;
          di.ID = startval;
          Items.Add(di);

          // Also need to add a linked item
          if (ThisLinkedDTI?.IsPopulated ?? false)
          {
            // The group for the partner's name comes from the selected row. A linked row uses its
            // own group; otherwise the first group whose ID differs from the row's group is used.
            Row row = dgvSplit.CurrentRow.Tag as Row;
            DTCInfo dti = null;
            if (row.LocalData.ContainsKey("DTInfo"))
            {
              dti = row.LocalData["DTInfo"] as DTCInfo;
            }
            CalculationGroup cg = null;
            if (dti.LinkedID != null)
            {
              cg = ThisCalculationGroups.Find(g => g.ID == row.CalculationGroup.Value);
            }
            else
            {
              cg = ThisCalculationGroups.Find(g => g.ID != row.CalculationGroup.Value);
            }
            DTCInfo di2 = new DTCInfo
            {
              Name = newitem + " - " + cg.Name,
              OpeningRate = ThisLinkedDTI.OpeningRate,
              ClosingRate = ThisLinkedDTI.ClosingRate
            };
            // Linked IDs follow the same rule from a base of -10000. An empty list gives -10010; a
            // list whose lowest ID is -10020 gives -10030.
            startval = LinkedItems.Count > 0 ? LinkedItems.Min(i => i.ID) : -10000;
            if (startval > 0)
            {
              startval = -10000;
            }
            startval = startval - 10;
            di2.ID = startval;
            // LinkedID ties the partner to the new item; delete and rename use it to find the
            // pair.
            di2.LinkedID = di.ID;
            LinkedItems.Add(di2);
          }
          DoRefresh();
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Removes the selected row's item from Items, along with any partners pointing at it, then
    /// renumbers both lists. A linked row resolves to its parent through LinkedID, so deleting
    /// either row of a pair removes both.
    /// </summary>
    private void btnDelete_Click(object sender, EventArgs e)
    {
      try
      {
        if (XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        {
          return;
        }
        Row row = dgvSplit.CurrentRow.Tag as Row;
        DTCInfo dtInfo = null;
        if (row.LocalData.ContainsKey("DTInfo"))
        {
          dtInfo = row.LocalData["DTInfo"] as DTCInfo;
        }
        DTCInfo itemToDelete = null;
        if (dtInfo.LinkedID == null)
        {
          itemToDelete = Items.Find(i => i.ID == dtInfo.ID);
        }
        else
        {
          itemToDelete = Items.Find(i => i.ID == dtInfo.LinkedID.Value);
        }
        if (ThisLinkedDTI?.IsPopulated ?? false)
        {
          LinkedItems.RemoveAll(i => i.LinkedID == itemToDelete.ID);
        }
        Items.RemoveAll(i => i.ID == itemToDelete.ID);

        // Renumbering closes the gaps: three remaining items become -10, -20 and -30, and each
        // partner's LinkedID is moved to its item's new ID.
        long startval = 0;
        List<DTCInfo> partners = Items.Select(it => LinkedItems.Find(l => l.LinkedID == it.ID)).ToList();
        for (int i = 0; i < Items.Count; i++)
        {
          DTCInfo item = Items[i];
          // The partners are looked up before any item.ID is overwritten. If the lookup ran after the
          // renumbering, it could match the wrong item or none.
          DTCInfo li = partners[i];
          startval = startval - 10;
          item.ID = startval;
          if (li != null)
          {
            li.LinkedID = item.ID;
          }
        }

        // Linked items restart from -10000, so two of them become -10010 and -10020.
        startval = -10000;
        for (int i = 0; i < LinkedItems.Count; i++)
        {
          DTCInfo item = LinkedItems[i];
          startval = startval - 10;
          item.ID = startval;
        }

        LoadLists();
        PopulateGrid(true);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Posts the final lists. The dialog closes with OK only if the call returns without throwing;
    /// otherwise the error is shown and the form stays open.
    /// </summary>
    private void btnAccept_Click(object sender, EventArgs e)
    {
      try
      {
        Utils.ServerPostCall<string>("TRDTC/DoSplit", new Dictionary<string, object>
        {
          { "TRYearID", CurrentCalculationID },
          { "TRDTCalculationItemID", CurrentItemID },
          { "Items", Items.ToArray() },
          { "LinkedItems", LinkedItems.ToArray() },
          { "LockInfo", LockInfo }
        });
        DialogResult = DialogResult.OK;
        Close();
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    /// <summary>
    /// Closes without posting, so the in-memory changes are dropped.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Accept stays disabled while a cell is being edited, so it can't be pressed until the edit
    /// ends.
    /// </summary>
    private void dgvSplit_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      btnAccept.Enabled = false;
    }

    private void dgvSplit_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      btnAccept.Enabled = true;
    }

    /// <summary>
    /// Writes the edited value into the matching Items or LinkedItems entry, chosen by whether the
    /// row's DTCInfo has a LinkedID, then reloads. Changes raised while the grid is redrawing are
    /// ignored, so filling cells doesn't loop back here.
    /// </summary>
    private void dgvSplit_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      try
      {
        if (!dgvSplit.Redrawing)
        {
          // Check cell type to call proper update method
          DataGridViewCell cell = dgvSplit.Rows[e.RowIndex].Cells[e.ColumnIndex];
          CellTag ctag = (CellTag)cell.Tag;
          Row row = dgvSplit.CurrentRow.Tag as Row;
          DTCInfo dtInfo = null;
          if (row.LocalData.ContainsKey("DTInfo"))
          {
            dtInfo = row.LocalData["DTInfo"] as DTCInfo;
          }
          if (ctag.CellType == CellType.Value)
          {
            switch (cell.OwningColumn.Name)
            {
              case "ClosingCA":
                if (dtInfo.LinkedID == null)
                {
                  foreach (DTCInfo d in Items)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.ClosingCA = (decimal)cell.Value;
                      break;
                    }
                  }
                }
                else
                {
                  foreach (DTCInfo d in LinkedItems)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.ClosingCA = (decimal)cell.Value;
                      break;
                    }
                  }
                }
                break;

              case "ClosingTB":
                if (dtInfo.LinkedID == null)
                {
                  foreach (DTCInfo d in Items)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.ClosingTB = (decimal)cell.Value;
                      break;
                    }
                  }
                }
                else
                {
                  foreach (DTCInfo d in LinkedItems)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.ClosingTB = (decimal)cell.Value;
                      break;
                    }
                  }
                }
                break;

              case "OpeningCA":
                if (dtInfo.LinkedID == null)
                {
                  foreach (DTCInfo d in Items)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.OpeningCA = (decimal)cell.Value;
                      // An opening edit resets the closing value pro rata. With ThisDTI OpeningCA
                      // 1000 and ClosingCA 1200, an OpeningCA of 250 gives 0.25 and a ClosingCA of
                      // 300. A zero total opening gives 0.
                      decimal percCA = ThisDTI.OpeningCA == 0 ? 0 : d.OpeningCA / ThisDTI.OpeningCA;
                      d.ClosingCA = Math.Round(ThisDTI.ClosingCA * percCA, _decimalPlaces);
                      break;
                    }
                  }
                }
                else
                {
                  foreach (DTCInfo d in LinkedItems)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.OpeningCA = (decimal)cell.Value;
                      // Linked rows scale against ThisLinkedDTI instead of ThisDTI.
                      decimal percCA = ThisLinkedDTI.OpeningCA == 0 ? 0 : d.OpeningCA / ThisLinkedDTI.OpeningCA;
                      d.ClosingCA = Math.Round(ThisLinkedDTI.ClosingCA * percCA, _decimalPlaces);
                      break;
                    }
                  }
                }
                break;

              case "OpeningTB":
                if (dtInfo.LinkedID == null)
                {
                  foreach (DTCInfo d in Items)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.OpeningTB = (decimal)cell.Value;
                      // Same pro-rata rule for the TB columns: the share of the total opening TB
                      // is applied to the total closing TB.
                      decimal percTB = ThisDTI.OpeningTB == 0 ? 0 : d.OpeningTB / ThisDTI.OpeningTB;
                      d.ClosingTB = Math.Round(ThisDTI.ClosingTB * percTB, _decimalPlaces);
                      break;
                    }
                  }
                }
                else
                {
                  foreach (DTCInfo d in LinkedItems)
                  {
                    if (d.ID == dtInfo.ID)
                    {
                      d.OpeningTB = (decimal)cell.Value;
                      decimal percTB = ThisLinkedDTI.OpeningTB == 0 ? 0 : d.OpeningTB / ThisLinkedDTI.OpeningTB;
                      d.ClosingTB = Math.Round(ThisLinkedDTI.ClosingTB * percTB, _decimalPlaces);
                      break;
                    }
                  }
                }
                break;
            }
          }
          else if (ctag.CellType == CellType.Text)
          {
            // A blank name changes nothing in the lists; the reload below still redraws the cell
            // from the stored name.
            if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
            {
              string newitem = cell.Value.ToString();
              // A rename is applied to Items by the row's ID, or on a linked row by the ID it points
              // to. The linked partner's name is rebuilt as "name - group name", following the same
              // group rule used when adding.
              long parentID = dtInfo.LinkedID ?? dtInfo.ID;
              DTCInfo d = Items.Find(i => i.ID == parentID);
              d.Name = newitem;
              foreach (DTCInfo d2 in LinkedItems)
              {
                if (d2.LinkedID == parentID)
                {
                  CalculationGroup cg = null;
                  if (dtInfo.LinkedID != null)
                  {
                    cg = ThisCalculationGroups.Find(g => g.ID == row.CalculationGroup.Value);
                  }
                  else
                  {
                    cg = ThisCalculationGroups.Find(g => g.ID != row.CalculationGroup.Value);
                  }
                  d2.Name = newitem + " - " + cg.Name;
                  break;
                }
              }
            }
          }
          LoadLists();
          PopulateGrid(true);
        }
      }
      catch (Exception ex)
      {
        // After reporting the error, the grid is rebuilt from the lists so it no longer shows a
        // value they didn't take. A failure during that rebuild is reported on its own.
        Program.HandleError(ex);
        try
        {
          LoadLists();
          PopulateGrid(true);
        }
        catch (Exception reloadEx)
        {
          Program.HandleError(reloadEx);
        }
      }
    }

    /// <summary>
    /// Add and Delete are enabled only on cells tagged with an ItemID whose row carries populated
    /// AddDelete flags; any other cell leaves both disabled.
    /// </summary>
    private void dgvSplit_CurrentCellChanged(object sender, EventArgs e)
    {
      try
      {
        if (!dgvSplit.Redrawing)
        {
          btnAdd.Enabled = false;
          btnDelete.Enabled = false;
          CellTag ctag = (CellTag)dgvSplit.CurrentCell.Tag;
          if (ctag?.ItemID != null)
          {
            Row row = dgvSplit.CurrentRow.Tag as Row;
            AddDelete ad = null;
            if (row.LocalData.ContainsKey("AddDelete"))
            {
              ad = row.LocalData["AddDelete"] as AddDelete;
            }
            if (ad?.IsPopulated == true)
            {
              if (ad.Add) btnAdd.Enabled = true;
              if (ad.Delete) btnDelete.Enabled = true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Program.HandleError(ex);
      }
    }

    private void dgvSplit_SelectionChanged(object sender, EventArgs e)
    {
      SetNumOp(dgvSplit);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: the grid fills the space below the toolbar, Add and Delete start disabled,
    /// and all button and grid handlers are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
      this.tsMain = new ToolStrip();
      this.btnAdd = new ToolStripButton();
      this.btnDelete = new ToolStripButton();
      this.tssAccept = new ToolStripSeparator();
      this.btnAccept = new ToolStripButton();
      this.btnCancel = new ToolStripButton();
      this.dgvSplit = new Helpers.GridView.OneClickEditSpanningDataGridView();
      this.tsMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgvSplit)).BeginInit();
      this.SuspendLayout();
      //
      // tsMain
      //
      this.tsMain.Items.AddRange(new ToolStripItem[] {
        this.btnAdd,
        this.btnDelete,
        this.tssAccept,
        this.btnAccept,
        this.btnCancel});
      this.tsMain.Location = new System.Drawing.Point(0, 0);
      this.tsMain.Name = "tsMain";
      this.tsMain.Size = new System.Drawing.Size(892, 25);
      this.tsMain.TabIndex = 0;
      this.tsMain.Text = "Main Menu";
      //
      // btnAdd
      //
      this.btnAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnAdd.Enabled = false;
      this.btnAdd.Image = Properties.Resources.add;
      this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnAdd.Name = "btnAdd";
      this.btnAdd.Size = new System.Drawing.Size(23, 22);
      this.btnAdd.Text = "Add";
      this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
      //
      // btnDelete
      //
      this.btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnDelete.Enabled = false;
      this.btnDelete.Image = Properties.Resources.delete;
      this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new System.Drawing.Size(23, 22);
      this.btnDelete.Text = "Delete";
      this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
      //
      // tssAccept
      //
      this.tssAccept.Name = "tssAccept";
      this.tssAccept.Size = new System.Drawing.Size(6, 25);
      //
      // btnAccept
      //
      this.btnAccept.Image = Properties.Resources.tick;
      this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnAccept.Name = "btnAccept";
      this.btnAccept.Size = new System.Drawing.Size(60, 22);
      this.btnAccept.Text = "Accept";
      this.btnAccept.Click += new EventHandler(this.btnAccept_Click);
      //
      // btnCancel
      //
      this.btnCancel.Image = Properties.Resources.cross;
      this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(59, 22);
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      //
      // dgvSplit
      //
      this.dgvSplit.AllowUserToAddRows = false;
      this.dgvSplit.AllowUserToDeleteRows = false;
      this.dgvSplit.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
      this.dgvSplit.DefaultCellStyle = dataGridViewCellStyle1;
      this.dgvSplit.Dock = DockStyle.Fill;
      this.dgvSplit.Location = new System.Drawing.Point(0, 25);
      this.dgvSplit.Name = "dgvSplit";
      this.dgvSplit.SelectionMode = DataGridViewSelectionMode.CellSelect;
      this.dgvSplit.Size = new System.Drawing.Size(892, 226);
      this.dgvSplit.TabIndex = 1;
      this.dgvSplit.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dgvSplit_CellBeginEdit);
      this.dgvSplit.CellEndEdit += new DataGridViewCellEventHandler(this.dgvSplit_CellEndEdit);
      this.dgvSplit.CellValueChanged += new EventHandler<Helpers.GridView.CellValueChangedEventArgs>(this.dgvSplit_CellValueChanged);
      this.dgvSplit.CurrentCellChanged += new EventHandler(this.dgvSplit_CurrentCellChanged);
      this.dgvSplit.SelectionChanged += new EventHandler(this.dgvSplit_SelectionChanged);
      //
      // TRDTSplit
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(892, 273);
      this.Controls.Add(this.dgvSplit);
      this.Controls.Add(this.tsMain);
      this.Name = "TRDTSplit";
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Deferred Tax Calculation - Split Opening Balance";
      this.Load += new EventHandler(this.TRDTSplit_Load);
      this.Controls.SetChildIndex(this.tsMain, 0);
      this.Controls.SetChildIndex(this.dgvSplit, 0);
      this.tsMain.ResumeLayout(false);
      this.tsMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgvSplit)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
