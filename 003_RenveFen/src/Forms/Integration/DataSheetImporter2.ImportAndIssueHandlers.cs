/*
 * Handles the import dialog's import button, its mapping-issue checklist and its credential
 * button. Import checks that columns are mapped, asks for confirmation when there is no source
 * data, then writes the target sheet. On success it stores the written table in the import
 * definition, saves that definition, updates the sheet details and closes. The checklist handlers
 * add or remove removed-row keys in _deletedKeysToKeep and then rebuild the outgoing preview under
 * a blocking wait.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Pdf;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.TableLayout;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.TableLayout;

using RenveFen.Data;
using RenveFen.Data.ClientInterop;
using RenveFen.Data.Common;
using RenveFen.Data.DataIntegration;
using RenveFen.Drawing.Extensions;
using RenveFen.Extensions;
using RenveFen.Forms.ClientInterop;
using RenveFen.Forms.Excel;
using RenveFen.Forms.Excel.ViewControls;
using RenveFen.Interop;
using RenveFen.Utilities;
using RenveFen.Utilities.Excel;

#endregion

namespace RenveFen.Forms.Integration;

public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
{
  private void sbImport_Click(object sender, EventArgs e)
  {
    // Save the data source and conversion info to the data sheet
    if (_currentImportDefinition!.MappedColumns.Count == 0)
    {
      MessageBox.Show("You must select your column mapping first.", "Save Failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      return;
    }

    // An empty or missing source is still allowed once confirmed, because importing it clears
    // every existing row in the data sheet.
    if (_latestSourceData is null || _latestSourceData.Rows.Count is 0)
    {
      if (XtraMessageBox.Show(
        "There is no data to import.  If you continue, all the existing rows in your data sheet will be removed.  Are you sure you want to do this?",
        "Import and save...", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
      {
        return;
      }
    }

    // A null result means the write failed, so the dialog stays open and only the error message is
    // shown.
    var tempData = WriteToTargetSheet();

    if (tempData is not null)
    {
      // The written table is serialized into the definition before SaveImportDefinition runs, so
      // the saved definition carries the imported rows.
      _currentImportDefinition!.DataTableBytes = DataTableHelpers.GetBytes(tempData);

      // DialogResult is set before Close so the caller sees OK once the form closes.
      this.DialogResult = DialogResult.OK;

      SaveImportDefinition();

      UpdateSheetDetailsCell();

      this.Close();
    }
    else
    {
      MessageBox.Show("There was an error importing the data. Please check your source data.");
    }
  }

  /// <summary>
  /// Matches the exact type, so subclasses of T are kept. ToList takes a copy first, so removals
  /// don't alter the sequence being enumerated.
  /// </summary>
  private void RemoveMappingIssuesOfType<T>() where T : MappingIssue
  {
    foreach (var issue in _mappingIssues.Where(x => x.GetType() == typeof(T)).ToList())
    {
      _mappingIssues.Remove(issue);
    }
  }

  /// <summary>
  /// e.Index indexes _mappingIssues directly, so the checklist items must stay in the same order as
  /// the issues.
  /// </summary>
  private void clbcIssues_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
  {
    if (_mappingIssues.Count == 0) return;
	  
    // Update the data sheet preview
    switch (_mappingIssues[e.Index])
    {
      case RemovedRowIssue removedRowIssue:
        // Maintain a list of the removed rows to keep sync'd with the selection
        if (e.State == CheckState.Checked)
        {
          _deletedKeysToKeep.Add(removedRowIssue.KeyValue);
        }
        else if (e.State == CheckState.Unchecked)
        {
          _deletedKeysToKeep.Remove(removedRowIssue.KeyValue);
        }
        break;
    }
    // Every check change, whatever the issue type, rebuilds the preview.
    WaitOperationManager.Instance.StartBlockingWaitOperation(this
      , new IndeterminateWaitOperationTask("Updating DataSheet preview...")
      , UpdateOutgoingPreview);
  }

  /// <summary>
  /// Templates are looked up by name. Single throws if a name has no template or has more than one;
  /// other issue types leave e.Template as it was.
  /// </summary>
  private void clbcIssues_CustomItemTemplate(object sender, CustomItemTemplateEventArgs e)
  {
    // A layout item is being rendered

    // Find the specific mapping issue
    var mappingIssue = _mappingIssues[e.Index];

    // Choose the appropriate template for this mapping issue
    switch (mappingIssue)
    {
      case RemovedRowIssue _:
        e.Template = e.Templates.Single(x => x.Name == "DeletedRow");
        break;

      case UnmappedKeyIssue _:
        e.Template = e.Templates.Single(x => x.Name == "UnmappedKey");
        break;

      case NotUniqueKeyMappingIssue _:
        e.Template = e.Templates.Single(x => x.Name == "NotUniqueKey");
        break;
    }
  }

  private void sbDeletedKeysKeepAll_Click(object sender, EventArgs e)
  {
    foreach (var removedRowsIssue in _mappingIssues.Where(x => x.GetType() == typeof(RemovedRowIssue)).Cast<RemovedRowIssue>())
    {
      // The Contains check keeps each key from being added twice when some are already kept.
      if (!_deletedKeysToKeep.Contains(removedRowsIssue.KeyValue))
      {
        _deletedKeysToKeep.Add(removedRowsIssue.KeyValue);
      }
    }

    WaitOperationManager.Instance.StartBlockingWaitOperation(this
      , new IndeterminateWaitOperationTask("Updating DataSheet preview...")
      , UpdateOutgoingPreview);
  }

  private void sbDeletedKeysKeepNone_Click(object sender, EventArgs e)
  {
    // Only keys belonging to current RemovedRowIssue entries are dropped; any other keys in
    // _deletedKeysToKeep stay.
    foreach (var removedRowsIssue in _mappingIssues.Where(x => x.GetType() == typeof(RemovedRowIssue)).Cast<RemovedRowIssue>())
    {
      if (_deletedKeysToKeep.Contains(removedRowsIssue.KeyValue))
      {
        _deletedKeysToKeep.Remove(removedRowsIssue.KeyValue);
      }
    }

    WaitOperationManager.Instance.StartBlockingWaitOperation(this
      , new IndeterminateWaitOperationTask("Updating DataSheet preview...")
      , UpdateOutgoingPreview);
  }

  private void luePreviousImports_EditValueChanged(object sender, EventArgs e)
  {
  }

  private void sbCredentialManager_Click(object sender, EventArgs e)
  {
    Program.CredentialCache.ShowCredentialManagerDialog(this);
  }

  protected override void Dispose(bool disposing)
  {
    // components holds designer-created items and is null when the designer added none.
    if (disposing && (components != null))
    {
      components.Dispose();
    }

    base.Dispose( disposing );
  }
}
