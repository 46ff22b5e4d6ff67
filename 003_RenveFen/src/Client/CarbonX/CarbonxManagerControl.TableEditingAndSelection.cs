using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
    {
#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.DivisionAndTreeHandlers.cs (it fits the CarbonX v2 clients)
        async private void bbiLinkDivision_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Every handler opens a trace scope that records the method signature and arguments
            // for the whole call, including the awaited parts.
            using (CarbonxManagerControlTracer.TraceScope2("bbiLinkDivision_ItemClick(Object, ItemClickEventArgs)", new[] { "sender", "e" }, sender, e))
            {
                // The dialog's lookup queries the server with the typed filter and a row limit, so
                // the whole company list is never fetched at once.
                var result = await ((RibbonControl)e.Item.Manager.Component).ShowInputDialogAsync<CompanyForListDto>(getFilteredData: (filter, take) => _referenceTableClient.GetCompaniesForCombo(filter, take), RenveFen.Client.Properties.Resources.text_dialog_choose_division_or_department);

                // A null result means the dialog was cancelled; nothing is linked then.
                if (result == null)
                    return;

                await _referenceTableClient.CreateCompanyHierarchy(result);
            }
        }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.DivisionAndTreeHandlers.cs (it fits the CarbonX v2 clients)
        async private void bbiUnlinkDivision_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (CarbonxManagerControlTracer.TraceScope2("bbiUnlinkDivision_ItemClick(Object, ItemClickEventArgs)", new[] { "sender", "e" }, sender, e))
            {
                var result = await ((RibbonControl)e.Item.Manager.Component).ShowInputDialogAsync<CompanyForListDto>(getFilteredData: (filter, take) => _referenceTableClient.GetCompaniesForCombo(filter, take), RenveFen.Client.Properties.Resources.text_dialog_choose_division_or_department);

                // A null result means the dialog was cancelled; nothing is unlinked then.
                if (result == null)
                    return;

                await _referenceTableClient.DeleteCompanyHierarchy(result);
            }
        }
#endif

        private void ShowGenericList()
        {
            using (CarbonxManagerControlTracer.TraceScope2("ShowGenericList()"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

#if RENVEFEN_OTHER_VERSION // another version of EditTable2 below, the one CarbonXManagerControl.Events.cs calls (it edits the table through ReferenceTableListControl and the CarbonX reference table client); nothing calls this one
        void EditTable(ReferenceTableTag referenceTableTag)
        {
            using (CarbonxManagerControlTracer.TraceScope2("EditTable(ReferenceTableTag)", new[] { "referenceTableTag" }, referenceTableTag))
            {
                try
                {
                    var genericListControl = new GenericListControl()
                    {
                        CollectionEditorParameters = new GenericCollectionEditorParameters<ReferenceTableDtoBase>(
                            description: "Reference Table",
                            getCollection: () => _referenceTableClient.GetFiltered<ReferenceTableDtoBase>(referenceTableTag.Table, new DateTime(referenceTableTag.Year, 1, 1)),
                            addNew: () => ReferenceTableDtoBase.CreateReferenceTableDtoBase(referenceTableTag.Table, referenceTableTag.CalculationLabel),
                            save: async (items, createNew) =>
                                {
                                    string getFullyQualifiedType() => $"{typeof(ReferenceTableDtoBase).FullName}";

                                    async Task<HttpResponseMessage> primaryNewAction() => await _referenceTableClient.PostAsJsonAsync($"{getFullyQualifiedType()}/{referenceTableTag.Table}", items);
                                    async Task<HttpResponseMessage> primaryAction() => await _referenceTableClient.PutAsJsonAsync($"{getFullyQualifiedType()}/{referenceTableTag.Table}", items);

                                    // createNew chooses POST for rows that do not exist yet and
                                    // PUT for existing rows; both go to the same route built from
                                    // the DTO base type name and the table.
                                    var response = createNew ? await primaryNewAction() : await primaryAction();
                                    if (response.IsSuccessStatusCode)
                                    {
                                        // A successful response with an unreadable or empty body
                                        // still yields a fresh default collection for the table,
                                        // so the editor never receives null after a save.
                                        return await response.GetReadableContentAsync<IEnumerable<ReferenceTableDtoBase>>() ?? ReferenceTableDtoBase.CreateReferenceTableDtoBaseEnumerable(referenceTableTag.Table, referenceTableTag.CalculationLabel);
                                    }

                                    // On a failed response the unsaved items go back to the editor
                                    // as they stand, so the user's edits stay on screen instead of
                                    // being replaced.
                                    return items as IEnumerable<ReferenceTableDtoBase>;
                                },
                            delete: dto => _referenceTableClient.Remove(dto),
                            listMode: ListMode.Editable,
                            save2: parameters => ValidateControl(),
                            contextKey: referenceTableTag,
                            lookups: new List<GenericLookupInfo>()
                        ),
                        Text = referenceTableTag.ToString()
                    };
                    ChangeControl(genericListControl);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
#endif

        void EditTable2(ReferenceTableTag referenceTableTag)
        {
            using (CarbonxManagerControlTracer.TraceScope2("EditTable2(ReferenceTableTag)", new[] { "referenceTableTag" }, referenceTableTag))
            {
                try
                {
                    var referenceTableRecordEditor = new ReferenceTableListControl()
                    {
                        ReferenceTableClient = _referenceTableClient,
                        ReferenceTable = referenceTableTag.Table,
                        EffectiveDate = new DateTime(referenceTableTag.Year, 1, 1),
                        CalculationLabel = referenceTableTag.CalculationLabel
                    };
                    // Validation runs both before and after an item is saved, so the control's
                    // state reflects the row in progress and then the stored result.
                    referenceTableRecordEditor.ItemSaving += (s, e) =>
                    {
                        ValidateControl();
                    };
                    referenceTableRecordEditor.ItemSaved += (s, e) =>
                    {
                        ValidateControl();
                    };

                    ChangeControl(referenceTableRecordEditor);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        void SelectNodeWithoutEvent(TreeListNode node)
        {
            using (CarbonxManagerControlTracer.TraceScope2("SelectNodeWithoutEvent(TreeListNode)", new[] { "node" }, node))
            {
                try
                {
                    // The flag is set before selecting and cleared after, so the SelectionChanged
                    // handler can tell a programmatic selection from a user's click. If setting
                    // Selected throws, the flag stays true until the next call.
                    _ignoreSelectionChange = true;
                    node.Selected = true;
                    _ignoreSelectionChange = false;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        private void treeList1_SelectionChanged(object sender, EventArgs e)
        {
            using (CarbonxManagerControlTracer.TraceScope2("treeList1_SelectionChanged(Object, EventArgs)", new[] { "sender", "e" }, sender, e))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        T GetCurrentTagData<T>() where T : DtoBase
        {
            using (CarbonxManagerControlTracer.TraceScope2("GetCurrentTagData()"))
            {
                try
                {
                    // With nothing selected this returns default(T), which is null for a DTO, so
                    // callers must handle null. Passing false to GetTagData differs from the
                    // address book and contact handlers, which pass true.
                    return treeList.Selection.Any() ? GetTagData<T>(treeList.Selection[0], false) : default(T);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        bool DoesCurrentTagDataMatchType<T>(TreeListNode treeListNode) where T : class
        {
            using (CarbonxManagerControlTracer.TraceScope2("DoesCurrentTagDataMatchType(TreeListNode)", new[] { "treeListNode" }, treeListNode))
            {
                try
                {
                    // This checks only the node's own tag and ignores the current selection.
                    return treeListNode.Tag is T;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        private void RibbonControl_Merge(object sender, RibbonMergeEventArgs e)
        {
            using (CarbonxManagerControlTracer.TraceScope2("RibbonControl_Merge(Object, RibbonMergeEventArgs)", new[] { "sender", "e" }, sender, e))
            {
                try
                {
                    var container = sender as RibbonControl;
                    var child = e.MergedChild;

                    // The child ribbon's status bar is merged into the container's, so items
                    // appear in the host window while this control is active.
                    container?.StatusBar.MergeStatusBar(child.StatusBar);

                    // After a merge the main page is brought forward if present, so the user lands
                    // on this control's commands instead of whichever page was last shown.
                    var mainPage = ribbonControl.MergedPages.FirstOrDefault(x => x.Name == "mainRibbonPage");
                    if (mainPage != null)
                        ribbonControl.SelectedPage = mainPage;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        private void RibbonControl_UnMerge(object sender, RibbonMergeEventArgs e)
        {
            using (CarbonxManagerControlTracer.TraceScope2("RibbonControl_UnMerge(Object, RibbonMergeEventArgs)", new[] { "sender", "e" }, sender, e))
            {
                try
                {
                    // Unmerging is skipped when the sender is not a ribbon or has no status bar,
                    // so closing never fails on a host without one.
                    if (sender is RibbonControl container && container.StatusBar != null)
                        container.StatusBar.UnMergeStatusBar();
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        void bbiManageAddressBook_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (CarbonxManagerControlTracer.TraceScope2("bbiManageAddressBook_ItemClick(Object, ItemClickEventArgs)", new[] { "sender", "e" }, sender, e))
            {
                try
                {
                    // The first selected node is read without checking that one exists, so the
                    // button must only be reachable while a division is selected in the tree.
                    var division = GetTagData<CompanyForListDto>(treeList.Selection[0], true);
                    var addressBookListControl = new GenericListControl()
                    {
                        CollectionEditorParameters = new GenericCollectionEditorParameters<AddressBookDto>(
                            description: "Address Book",
                            getCollection: () => _referenceTableClient.ReadAddressBook(division),
                            addNew: () => new AddressBookDto { CompanyId = division.Id },
                            save: (items, createNew) => _referenceTableClient.SaveCollection(items, createNew, division),
                            delete: dto => _referenceTableClient.Remove(dto),
                            listMode: ListMode.Editable,
                            save2: parameters => ValidateControl(),
                            contextKey: new Tuple<Type, int>(typeof(AddressBookDto), division.Id)
                        ),
                        Text = $"Address book for {division.Name}"
                    };
                    ChangeControl(addressBookListControl);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        void bbiManageContacts_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (CarbonxManagerControlTracer.TraceScope2("bbiManageContacts_ItemClick(Object, ItemClickEventArgs)", new[] { "sender", "e" }, sender, e))
            {
                try
                {
                    var division = GetTagData<CompanyForListDto>(treeList.Selection[0], true);
                    var contactListControl = new GenericListControl()
                    {
                        CollectionEditorParameters = new GenericCollectionEditorParameters<ContactDto>(
                            description: "Contact Book",
                            getCollection: () => _referenceTableClient.ReadContacts(division),
                            addNew: () => new ContactDto { CompanyId = division.Id },
                            save: (items, createNew) => _referenceTableClient.SaveCollection(items, createNew, division),
                            delete: dto => _referenceTableClient.Remove(dto),
                            listMode: ListMode.Editable,
                            save2: parameters => ValidateControl(),
                            contextKey: new Tuple<Type, int>(typeof(ContactDto), division.Id)
                        ),
                        Text = $"Contacts for {division.Name}"
                    };
                    ChangeControl(contactListControl);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }
    }
}
