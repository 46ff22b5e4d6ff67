/*
 * Lists the recon cells supplied through ReconCells, one row each, and exposes the chosen row's
 * info, cell address and balancing worksheet after selection. PopulateList stores each
 * ReconCellInfo in its row's Tag so DoSelect can read it back. The Select Sheet button raises
 * NavigateToSheet and then runs the same selection path. ReconCells must be set before the list is
 * populated, since the loop iterates it directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.WBHighlights;
using DevExpress.Spreadsheet;
using RenveFen.Utilities;
using static RenveFen.Utilities.WorkbookUtils;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Workbook {
  public partial class WorkbookReconCellSelector : SelectorBaseForm {
    private RenveFen.Utilities.WorkbookUtils.ReconCellInfo _selectedreconInfo;
    private string _selectedCellAddress;
    private Worksheet _selectedBalanceSheet;
    private List<ReconCellInfo> _reconCells;

    public RenveFen.Utilities.WorkbookUtils.ReconCellInfo SelectedReconInfo {
      get { return _selectedreconInfo; }
      private set { _selectedreconInfo = value; }
    }
    public string SelectedCellAddress {
      get { return _selectedCellAddress; }
      private set { _selectedCellAddress = value; }
    }
    public Worksheet SelectedBalanceSheet {
      get { return _selectedBalanceSheet; }
      private set { _selectedBalanceSheet = value; }
    }
    public List<ReconCellInfo> ReconCells {
      private get { return _reconCells; }
      set { _reconCells = value; }
    }
    /// <summary>
    /// Set true only by the Select Sheet button, so it tells that path apart from the plain Select
    /// button.
    /// </summary>
    public bool NavigateToSheet = false;

    public WorkbookReconCellSelector() {
      InitializeComponent();

      imageList.Images.Clear();
      // PopulateList uses image indexes 4 and 5, which refer to positions in this list.
      imageList.Images.AddRange(RenveFenCellGFX.GetImageList());

      lvItems.Columns.Add("Source Cell");
      lvItems.Columns.Add("Balancing Sheet");
      lvItems.Columns.Add("Balanced").TextAlign = HorizontalAlignment.Right;
      lvItems.Columns.Add("Difference").TextAlign = HorizontalAlignment.Right;
      lvItems.Columns.Add("Legacy").TextAlign = HorizontalAlignment.Right;
      lvItems.Columns.Add("Has Error").TextAlign = HorizontalAlignment.Right;
    }

    protected override void PopulateList() {
      ListViewItem item;

      lvItems.Items.Clear();

      //Populate List
      foreach (ReconCellInfo itm in ReconCells) {
        item = new ListViewItem {
          Text = itm.cellAddress ?? "",
          Tag = itm
        };

        lvItems.Items.Add(item);

        // A row counts as balanced only when it is balanced and has no reference error. Otherwise
        // it gets image 4 and a tinted background. The Balanced column below uses the same test.
        if (itm.balanced && !itm.hasRefError) {
          item.ImageIndex = 5;
        } else {
          item.ImageIndex = 4;
          item.BackColor = Color.FromArgb(255, 255, 170, 170);
        }
        item.SubItems.Add(itm.worksheet.Name);


        if (itm.balanced && !itm.hasRefError) {
          item.SubItems.Add("Yes");
        } else {
          item.SubItems.Add("");
        }
        // Formats to two decimals without grouping, e.g. 1234.5 shows as "1234.50".
        item.SubItems.Add(itm.balance.ToString("0.00"));
        if (itm.isLegacy) {
          item.SubItems.Add("Legacy");
        } else {
          item.SubItems.Add("");
        }
        if (itm.hasRefError) {
          item.SubItems.Add("Yes");
        } else {
          item.SubItems.Add("");
        }
      }

      // Every column is first sized to its header, then the first column is widened to fit its
      // cell addresses.
      for (var i = 0; i < lvItems.Columns.Count; i++)
        lvItems.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

      lvItems.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

      base.PopulateList();
    }

    protected override void DoSelect() {
      ReconCellInfo recon;

      // With nothing selected, the Selected properties keep their earlier values (null at first),
      // and base.DoSelect still runs.
      if (lvItems.SelectedItems.Count > 0) {
        recon = ((ReconCellInfo)lvItems.SelectedItems[0].Tag);
        SelectedReconInfo = recon;
        SelectedCellAddress = recon.cellAddress;
        SelectedBalanceSheet = recon.worksheet;
      }

      base.DoSelect();
    }

    private void btnSelectSheet_Click(object sender, EventArgs e) {
      // Without a selected row the button does nothing, so NavigateToSheet stays false.
      if (lvItems.SelectedItems.Count == 0)
        return;

      NavigateToSheet = true;

      DoSelect();
    }

  }
}
