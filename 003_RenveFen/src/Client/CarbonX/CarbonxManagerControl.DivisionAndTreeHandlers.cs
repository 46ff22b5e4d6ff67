/*
 * Bar-item click handlers for the manager control's tree: they delete the focused year, link or
 * unlink companies to a data provider through a company-selection dialog, and reload the tree.
 * Each handler reads its target from the tree's node tags, awaits a service client, and then calls
 * LoadDataProvidersAsync. The refresh and unlink handlers pass true to it, while delete and link
 * pass false.
 */
using DevExpress.XtraBars;
using System;
using RenveFen.Data.DTO.CarbonX;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Generic;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX;

/// <summary>
/// Custom user control to use in a document.
/// </summary>
public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, IDocumentControl
{
    /// <summary>
    /// Deletes the year stored in the focused node's tag. Each DeleteObjectResult is handled as
    /// either a tree update or a message box, and any value outside those four throws.
    /// </summary>
    private async void bbiDeleteTaxYear_ItemClick(object sender, ItemClickEventArgs e)
    {
        var yearDto = GetCurrentTagData<YearDto>();
        DeleteObjectResult deleteObjectResult = await _yearsClient.DeleteItemAsync(yearDto);
        switch (deleteObjectResult)
        {
            case DeleteObjectResult.OK:
                {
                    // There's no need to change the node's icon because the node is no more.
                    treeList.FocusedNode = treeList.FocusedNode.ParentNode;
                    // Focus is moved to the parent before the reload so that it rests on a node
                    // that still exists.
                    await LoadDataProvidersAsync(false);
                    break;
                }

            case DeleteObjectResult.NoItem:
                await XtraMessageBox.ShowAsync("Cannot delete year because item does not exist.");
                break;

            // The server refuses the delete while the year still has periods.
            case DeleteObjectResult.Periods:
                await XtraMessageBox.ShowAsync("Cannot delete year because periods exist.");
                break;

            case DeleteObjectResult.Error:
                await XtraMessageBox.ShowAsync("Cannot delete year.");
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Takes the data provider from the first selected tree node. It then lets the user pick
    /// several companies in a dialog and links their ids to that provider.
    /// </summary>
    private async void bbiLinkDivision_ItemClick(object sender, ItemClickEventArgs e)
    {
        var dataProviderDto = GetTagData<DataProviderDto>(treeList.Selection[0], false);
        GenericListControl selectCompaniesControl = new GenericListControl()
        {
            CollectionEditorParameters = new GenericCollectionEditorParameters(
                async () => await GetCompaniesAsync(),
                () => new CompanyForListDto(),
                listMode: ListMode.MultiSelectOnly)
        };
        XtraDialogArgs xtraDialogArgs = new DevExpress.XtraEditors.XtraDialogArgs(
            ParentForm,  // The owner form
            selectCompaniesControl,
            $"Select entity...",  // The dialog form title
            new[] { DialogResult.Cancel },   // Buttons.
            -1);

        // Detaching the accept button and clearing its DialogResult keeps Enter or that button
        // from closing the dialog, which leaves Cancel as its only button.
        xtraDialogArgs.Showing += (o, showingArgs) =>
        {
            showingArgs.Form.AcceptButton.DialogResult = DialogResult.None;
            showingArgs.Form.AcceptButton = null;
        };
        await DevExpress.XtraEditors.XtraDialog.ShowAsync(xtraDialogArgs);
        // The link call runs only when the list control reports selected records after the dialog
        // closes.
        if (selectCompaniesControl.SelectedRecords != null)
        {
            string result = await _companyClient.LinkCompaniesToDataProviderAsync(dataProviderDto.Id, selectCompaniesControl.SelectedRecords.Select(x => x.Id));
            // A non-empty reply from the link call is shown to the user as information.
            if (!string.IsNullOrEmpty(result))
            {
                XtraMessageBox.Show(result, "Licence Detail", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            await LoadDataProvidersAsync(false);
        }

        await LoadDataProvidersAsync(false);
    }

    private async void bbiRefreshTree_ItemClick(object sender, ItemClickEventArgs e)
    {
        await LoadDataProvidersAsync(true);
    }

    /// <summary>
    /// Unlinking uses the same company list but sends only the company ids, with no data provider
    /// id. The tree reloads whether or not anything was chosen.
    /// </summary>
    private async void bbiUnlinkDivision_ItemClick(object sender, ItemClickEventArgs e)
    {
        GenericListControl selectCompaniesControl = new GenericListControl()
        {
            CollectionEditorParameters = new GenericCollectionEditorParameters(
                async () => await GetCompaniesAsync(),
                () => new CompanyForListDto(),
                listMode: ListMode.MultiSelectOnly,
                windowTitle: "Select entities to unlink...")
        };
        // The synchronous Show returns only once the dialog closes, so SelectedRecords is read
        // after the user has finished.
        DevExpress.XtraEditors.XtraDialog.Show(selectCompaniesControl, selectCompaniesControl.WindowTitle);
        if (selectCompaniesControl.SelectedRecords != null)
        {
            await _companyClient.UnlinkCompaniesFromDataProviderAsync(selectCompaniesControl.SelectedRecords.Select(x => x.Id));
        }

        await LoadDataProvidersAsync(true);
    }
}
