/*
 * Handles the data-provider side of this control: the load event and the link and unlink toolbar
 * buttons. Loading fetches the data providers without server statistics and expands the tree
 * nodes. Linking offers entities not yet attached to the selected data provider in a multi-select
 * dialog, links the chosen ones, shows any licence message and reloads. Unlinking climbs from the
 * selected node to the nearest company node, offers that company in a multi-select dialog, unlinks
 * the chosen records and reloads with statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Generic;

// ReSharper disable LocalizableElement

namespace RenveFen.CarbonX

{
    /// <summary>
    /// Control to manage the setup for a <see cref="Company"/>.
    /// General information, divisions and other elements (buildings, vehicles, etc).
    /// </summary>
    public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
    {
        #region constructors methods events

        private async void CarbonxManagerControl_Load(object sender, EventArgs e)
        {
            // Statistics are skipped here; the unlink handler reloads with them turned on.
            await LoadDataProvidersAsync(getStatisticsFromServer: false);

            // The providers node is expanded only when the load produced child nodes.
            if (_dataProvidersNode.HasChildren)
            {
                _dataProvidersNode.Expand();
            }

            _referenceTablesNode.Expand();
        }

        private async void bbiLinkDivision_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The handler relies on the first selected node's tag being a data provider.
            var dataProviderDto = GetTagData<DataProviderDto>(treeList.Selection[0]);

            // The list control runs this local function when it needs its rows, so the server
            // query uses the provider Id captured above.
            async Task<IEnumerable<DtoBase>> LoadDataAsync()
            {
                return await _companyClient.GetUnattachedEntitiesForDataProviderAsync(dataProviderDto.Id, default);
            }

            var control = new GenericListControl
            {
                CollectionEditorParameters = new GenericCollectionEditorParameters(LoadDataAsync, () => new CompanyForListDto(), ListMode.MultiSelectOnly)
            };

            var dialogArgs = new XtraDialogArgs(ParentForm, control, "Select entity...", new[] { DialogResult.Cancel }, -1);
            // With Cancel as the only listed button, clearing the accept button keeps the Enter
            // key from closing the dialog with a result.
            dialogArgs.Showing += (o, showingArgs) =>
            {
                // This is to override default button behavior that we do not want
                showingArgs.Form.AcceptButton.DialogResult = DialogResult.None;
                showingArgs.Form.AcceptButton = null;
            };

            XtraDialog.Show(dialogArgs);

            if (control.SelectedRecords != null)
            {
                var licenceMsg = await _companyClient.LinkCompaniesToDataProviderAsync(dataProviderDto.Id, control.SelectedRecords.Select(x => x.Id));

                // The server reports licence details as text, and a message box is shown only when
                // that text is not empty.
                if (!licenceMsg.IsEmpty())
                {
                    XtraMessageBox.Show(licenceMsg, "Licence Detail", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                await LoadDataProvidersAsync(false);
            }

            await LoadDataProvidersAsync(false);
        }

        private async void bbiUnlinkDivision_ItemClick(object sender, ItemClickEventArgs e)
        {
            var control = new GenericListControl
            {
                CollectionEditorParameters = new GenericCollectionEditorParameters(async () =>
                {
                    var parent = treeList.Selection[0];
                    var tag = GetTagData<CompanyDto>(treeList.Selection[0]);

                    // Each pass moves to the parent node until the tag yields a company, so
                    // selecting a child of a company still finds that company.
                    while (true)
                    {
                        if (tag?.Id != default)
                        {
                            break;
                        }
                        parent = parent.ParentNode;
                        tag = GetTagData<CompanyDto>(parent);
                    }

                    // The include paths load the company's years, their periods and both emission
                    // collections in one call.
                    var result = await _companyClient.GetByIdIncludeAsync(tag.Id,
                        company => company.CompanyYears,
                        company => company.CompanyYears.Select(year => year.Periods),
                        company => company.CompanyYears.Select(year => year.Periods.Select(period => period.StationaryEmissionsPeriods)),
                        company => company.CompanyYears.Select(year => year.Periods.Select(period => period.MobileEmissionsPeriods)));

                    // The list parameters expect a sequence of rows, so the single company is
                    // wrapped in a one-element array.
                    IEnumerable<DtoBase> results = new[] { result };
                    return results;
                }, () => new CompanyForListDto(), ListMode.MultiSelectOnly, windowTitle: "Select entities to unlink...")
            };

            XtraDialog.Show(control, control.WindowTitle);

            if (control.SelectedRecords != null)
            {
                await _companyClient.UnlinkCompaniesFromDataProviderAsync(control.SelectedRecords.Select(x => x.Id));
            }

            // Passing true reloads the providers with server statistics.
            await LoadDataProvidersAsync(true);
        }

        #endregion
    }
}
