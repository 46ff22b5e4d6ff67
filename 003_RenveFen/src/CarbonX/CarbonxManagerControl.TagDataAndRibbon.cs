/*
 * Hooks a tree-based company editor into the ribbon and opens list editors for the selected
 * company. Ribbon merge and unmerge fold the child ribbon's status bar in and out, and return the
 * user to the main page after merging. The address book and contact buttons find the nearest
 * company node and hand a configured GenericListControl to ChangeControl. Before the tree's focus
 * moves, a dirty editor in the selected content page asks for confirmation, and a placeholder node
 * for a new item is removed once the user leaves it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.CarbonX
{
    public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, RenveFen.UserControls.Base.IDocumentControl
    {
        /// <summary>
        /// Returns null when nothing is selected; otherwise only the first selected node is read,
        /// with a parent search only when searchParents is set.
        /// </summary>
        private T GetCurrentTagData<T>(bool searchParents = false) where T : class
        {
            // The class constraint makes default(T) null here, so callers test the result for
            // null.
            if (!treeList.Selection.Any())
                return default(T);

            return GetTagData<T>(treeList.Selection[0], searchParents);
        }
        /// <summary>
        /// Checks only the node's own Tag, with no parent search; a null Tag gives false because
        /// the is test fails on null.
        /// </summary>
        private bool DoesCurrentTagDataMatchType<T>(TreeListNode treeListNode) where T : class
        {
            return treeListNode.Tag is T;
        }

        private void RibbonControl_Merge(object sender, RibbonMergeEventArgs e)
        {
            try
            {
                var ctrl = sender as RibbonControl;
                var mergedChild = e.MergedChild;

                // If sender is not a RibbonControl, ctrl is null and the status bar merge is
                // skipped, but the page selection below still runs.
                ctrl?.StatusBar.MergeStatusBar(mergedChild.StatusBar);

                // Ensure main ribbon is shown. If we do not do this, the ribbon will land on the last page.
                var page = this.ribbonControl.MergedPages.FirstOrDefault(x => x.Name == "mainRibbonPage");
                if (page != null)
                    this.ribbonControl.SelectedPage = page;
            }
            catch (Exception ex)
            {
                // The bare throw passes the exception on unchanged, with its original stack trace,
                // to whatever raised the event.
                throw;
            }
        }
        private void RibbonControl_UnMerge(object sender, RibbonMergeEventArgs e)
        {
            try
            {
                // The pattern match skips non-ribbon senders, and the null-conditional skips a
                // ribbon without a status bar.
                if (sender is RibbonControl ctrl)
                    ctrl.StatusBar?.UnMergeStatusBar();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void bbiManageAddressBook_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Walks up from the selected node to the nearest ancestor tagged as a company, so
                // this works when a child node is selected; with searchParents set it returns null
                // if none is found, and then nothing is opened, as when nothing is selected.
                var division = GetCurrentTagData<CompanyForListDto>(searchParents: true);
                if (division == null)
                    return;
                // Each callback calls a fixed API route. New rows start with Id -1, not a server
                // key. The delete route keeps its {key} placeholder, and the item's Id is passed
                // beside it. The validate callback accepts every edit. The tuple pairs the DTO
                // type with the company's Id.
                var ctrl = new RenveFen.UserControls.Generic.GenericListControl()
                {
                    CollectionEditorParameters = new UserControls.Generic.GenericCollectionEditorParameters<AddressBookDto>(
                            "Address Book",
                            getItems: async () => await RenveFen.Logic.CarbonX.CarbonxStatic.Routes.GetDtoItemsAsync<AddressBookDto>("api/AddressBook"),
                            createItem: () => new AddressBookDto { Id = -1 },
                            upsertItem: async (items, silenceWarnings) => await RenveFen.Logic.CarbonX.CarbonxStatic.Routes.UpsertDtoItemsAsync<AddressBookDto>("api/AddressBook/UpsertAddressBooks", items, silenceWarnings),
                            deleteItem: async (item) => await RenveFen.Logic.CarbonX.CarbonxStatic.Routes.DeleteDtoItemAsync<AddressBookDto>("api/AddressBook/DeleteAddressBook/{key}", item.Id),
                            UserControls.Generic.ListMode.Editable,
                            validate: (parms) => true,
                            new Tuple<Type, int> (typeof(AddressBookDto), division.Id),
                            null,
                            null,
                            null
                            ),
                    Text = "Address book for " + division.Name
                };

                // The new editor replaces the current content only after it is fully configured.
                // Any exception from building it is rethrown before this call.
                ChangeControl(ctrl);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void bbiManageContacts_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // This is the same ancestor search as the address book, so a selected child node
                // still resolves to its company.
                var division = GetCurrentTagData<CompanyForListDto>(searchParents: true);
                if (division == null)
                    return;
                // This mirrors the address book setup with the contact routes and DTO. A change to
                // one route set does not carry over to the other.
                var ctrl = new RenveFen.UserControls.Generic.GenericListControl()
                {
                    CollectionEditorParameters = new UserControls.Generic.GenericCollectionEditorParameters<ContactDto>(
                            "Contact Book",
                            getItems: async () => await RenveFen.Logic.CarbonX.CarbonxStatic.Routes.GetDtoItemsAsync<ContactDto>("api/Contact"),
                            createItem: () => new ContactDto { Id = -1 },
                            upsertItem: async (items, silenceWarnings) => await RenveFen.Logic.CarbonX.CarbonxStatic.Routes.UpsertDtoItemsAsync<ContactDto>("api/Contact/UpsertContacts", items, silenceWarnings),
                            deleteItem: async (item) => await RenveFen.Logic.CarbonX.CarbonxStatic.Routes.DeleteDtoItemAsync<ContactDto>("api/Contact/DeleteContact/{key}", item.Id),
                            UserControls.Generic.ListMode.Editable,
                            validate: (parms) => true,
                            new Tuple<Type, int> (typeof(ContactDto), division.Id),
                            null,
                            null,
                            null
                            ),
                    Text = "Contacts for " + division.Name
                };

                ChangeControl(ctrl);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void treeList_BeforeFocusNode(object sender, DevExpress.XtraTreeList.BeforeFocusNodeEventArgs e)
        {
            try
            {
                // While this flag is set, focus changes made by the code itself skip the dirty
                // check and the placeholder cleanup.
                if (_ignoreSelectionChange)
                {
                    return;
                }

                // Only the first control on the selected page is checked, and only if it is a
                // PageHostControl whose content is an IEditorControl; any other content lets focus
                // move with no prompt.
                var idControl = (this.nfContent.SelectedPage.Controls.Count > 0 ? this.nfContent.SelectedPage.Controls[0] : null) as PageHostControl;
                var ic = idControl?.Content as RenveFen.UserControls.Generic.IEditorControl;
                if (ic != null)
                {
                    if (ic.IsDirty)
                        if (XtraMessageBox.Show("Are you sure?", "Dirty", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        {
                            // Cancel keeps focus on the old node, so the editor and its unsaved
                            // changes stay as they are.
                            e.CanFocus = false;
                            return;
                        }

                    // This runs after an OK, or when the editor is clean. Leaving a node tagged as
                    // the new-item placeholder deletes it, so no unsaved entry stays in the tree.
                    if (e.OldNode.Tag.ToString() == NEW_NODE_TAG)
                        this.treeList.DeleteNode(e.OldNode);
                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }
    }
}
