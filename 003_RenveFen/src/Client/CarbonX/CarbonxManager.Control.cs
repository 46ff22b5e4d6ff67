/*
 * Maintains a tree list of data providers and handles its delete commands. LoadDataProvidersAsync
 * fetches the provider hierarchy, then either clears and rebuilds the nodes under
 * _dataProvidersNode or updates them in place. In the update-in-place case it puts focus back on
 * the node that was focused before. Deleting a period goes through the period client, moves focus
 * to the period's parent, and reloads the tree. Deleting a data provider first unlinks its
 * companies, then passes control to DeleteNodeItem.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;

using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

using CarbonXDto = RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl : XtraUserControl, UserControls.Base.IDocumentControl
    {
        /// <summary>
        /// With clearExisting true, every provider node is removed and rebuilt. With false,
        /// existing nodes stay so CreateOrUpdateChildNodes can update them and focus can be
        /// restored.
        /// </summary>
        private async Task LoadDataProvidersAsync(bool clearExisting)
        {
            // The hierarchy is awaited before BeginUpdate, so the tree is not held in update mode
            // during the service call.
            var dataProviders = (await this._dataProviderClient.GetDataProvidersWithHierarchyAsync())
                .ToList();

            var currentNode = default(TreeListNode);

            this.treeList.BeginUpdate();

            if (clearExisting)
            {
                // ToList takes a snapshot because DeleteNode changes the Nodes collection while
                // the loop runs.
                foreach (var node in this._dataProvidersNode.Nodes.ToList())
                    this.treeList.DeleteNode(node);
            }
            else
            {
                // Focus is saved only when nodes are kept; after a clear, the old focused node is
                // gone and currentNode stays null.
                currentNode = this.treeList.FocusedNode;
            }

            // Each provider is handed to CreateOrUpdateDataProviderNode under the fixed provider
            // root.
            CreateOrUpdateChildNodes(dataProviders, this._dataProvidersNode, this.CreateOrUpdateDataProviderNode);

            if (currentNode != null)
            {
                this.treeList.FocusedNode = currentNode;
            }

            this.treeList.EndUpdate();
        }

        // Activities
        private async void bbiDeleteActivity_ItemClick(object sender, ItemClickEventArgs e)
        {
            await this.DeleteNodeItem(async () =>
            {
                return await Task.FromResult(DeleteObjectResult.Success);
            });
        }

        private async void bbiDeleteDataProvider_ItemClick(
            object sender, ItemClickEventArgs e)
        {
            // The provider comes from the tag of the first selected node.
            var dataProvider = GetTagData<CarbonXDto.DataProviderDto>(this.treeList.Selection[0]);

            // All companies linked to the provider are unlinked before DeleteNodeItem runs.
            var companies = (await this._companyClient.GetEntitiesForDataProviderAsync(dataProvider.Id))
                .ToList();
            await this._companyClient.UnlinkCompaniesFromDataProviderAsync(
                companies.Select(x => x.Id));

            await this.DeleteNodeItem(async () =>
            {
                return await Task.FromResult(DeleteObjectResult.Success);
            });
        }

        // Facilites
        private async void bbiDeleteFacility_ItemClick(object sender, ItemClickEventArgs e)
        {
            await this.DeleteNodeItem(async () =>
            {
                return await Task.FromResult(DeleteObjectResult.Success);
            });
        }

        // Periods
        private async void bbiDeletePeriod_ItemClick(object sender, ItemClickEventArgs e)
        {
            var period = this.GetCurrentTagData<CarbonXDto.PeriodDto>();
            var result = await this._periodsClient.DeleteItemAsync(period);

            switch (result)
            {
                case DeleteObjectResult.Success:
                    // Focus moves to the parent first, because the reload with false saves the
                    // focused node and restores it afterwards.
                    this.treeList.FocusedNode = this.treeList.FocusedNode.ParentNode;

                    await this.LoadDataProvidersAsync(false);
                    break;
                case DeleteObjectResult.DoesNotExist:
                    await XtraMessageBox.ShowAsync("Cannot delete period because item does not exist.");
                    break;
                case DeleteObjectResult.HasChildren:
                    await XtraMessageBox.ShowAsync("Cannot delete period because inputs exist.");
                    break;
                case DeleteObjectResult.Failure:
                    await XtraMessageBox.ShowAsync("Cannot delete period.");
                    break;
                default:
                    // Any result other than the four handled values throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Devices
        private async void bbiDeleteDevice_ItemClick(object sender, ItemClickEventArgs e)
        {
            await this.DeleteNodeItem(async () =>
            {
                return await Task.FromResult(DeleteObjectResult.Success);
            });
        }
    }
}
