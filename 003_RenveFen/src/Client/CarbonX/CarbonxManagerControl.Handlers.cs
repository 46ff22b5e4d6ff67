using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;

namespace RenveFen.Client.CarbonX
{
    // Members the built CarbonxManagerControl parts call that no copy of the class declared; written from their callers.
    public partial class CarbonxManagerControl
    {
        // The window's identity that ScreenId returns (CarbonxManagerControl.DocumentControlAndDA180.cs); one per instance, as RefreshControl's.
        private readonly System.Guid _screenId = System.Guid.NewGuid();

        /// <summary>
        /// The companies the link/unlink dialogs (CarbonxManagerControl.DivisionAndTreeHandlers.cs) list. Unlink is enabled on a company
        /// node: the list is then the companies linked to that node's data provider. Link is enabled on the data
        /// provider's "Linked Company/Divisions" node: the list is then the companies not linked to any provider.
        /// </summary>
        private async Task<IEnumerable<DtoBase>> GetCompaniesAsync()
        {
            var node = treeList.Selection[0];
            var dataProvider = GetTagData<DataProviderDto>(node, true);

            if (node.Tag is CompanyDto)
            {
                return await _companyClient.GetEntitiesForDataProviderAsync(dataProvider.Id);
            }

            return await _companyClient.GetUnattachedEntitiesForDataProviderAsync(dataProvider.Id);
        }

        /// <summary>
        /// Called when the tax year editor starts a save (CarbonxManagerControl.LoadAndYearEditing.cs); the save itself and the tree
        /// reload that follows are done by the editor and its ItemSaved handler.
        /// </summary>
        private void OnAddorUpdateSavingBegin()
        {
            Proc.Information("Saving the edited CarbonX item.");
        }

        /// <summary>
        /// Called when the tax year editor has deleted its year (CarbonxManagerControl.LoadAndYearEditing.cs): the tree is reloaded so
        /// the year's node goes, and the editor's page is replaced by the empty placeholder.
        /// </summary>
        private async void OnDelete(ItemDeletedEventArgs<YearDto> args)
        {
            await LoadDataProvidersAsync(true);
            ChangeControl(new Placeholder { Text = string.Empty });
        }

        /// <summary>
        /// Re-validates the manager's editors (CarbonxManagerControl.TableEditingAndSelection.cs: before and after a reference table item is
        /// saved, and as the address book / contact lists' save check), so their error state shows the row in progress
        /// and then the stored result. True when every editor validates.
        /// </summary>
        private bool ValidateControl()
        {
            return ValidateChildren();
        }
    }
}
