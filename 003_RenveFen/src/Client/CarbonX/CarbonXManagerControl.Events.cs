/*
 * Handles focus changes in the entity tree and the ribbon's create buttons. Before focus moves, it
 * checks the editor on the selected navigation page for unsaved changes and discards an unsaved
 * new node. After focus moves, it picks an editor or list from the node's Tag type and display
 * text, selects a ribbon page, and sets which ribbon buttons are enabled for that node. Each
 * create handler passes CreateItem three things: a setter for the parent id, the editor to open,
 * and an optional initializer for default values.
 */
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using FluentDateTime;
using System;
using System.Linq;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl
    {
        private void treeList_BeforeFocusNode(object sender, BeforeFocusNodeEventArgs e)
        {
            // While _ignoreSelectionChange is set, focus moves without the unsaved-changes prompt
            // and without removing the new node.
            if (_ignoreSelectionChange)
            {
                return;
            }

            var navigationPage = nfContent.SelectedPage;
            // An editor is found only when the page's first control is a PageHostControl whose
            // Content implements IEditorControl; otherwise focus moves with no checks.
            var editor = ((navigationPage.Controls.Count > 0 ? navigationPage.Controls[0] : null) as PageHostControl)?.Content as IEditorControl;

            if (editor != null)
            {
                if (editor.IsDirty)
                {
                    var result = DevExpress.XtraEditors.XtraMessageBox.Show("Are you sure?", "Dirty",
                        System.Windows.Forms.MessageBoxButtons.OKCancel,
                        System.Windows.Forms.MessageBoxIcon.Exclamation);

                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        // Refusing focus keeps the old node and its edits, and it also skips
                        // removing the new node below.
                        e.CanFocus = false;
                        return;
                    }
                }

                // A node still tagged NEW_NODE_TAG is discarded when the user leaves it, whether
                // it was clean or the user confirmed losing changes.
                if (e.OldNode.Tag.ToString() == NEW_NODE_TAG)
                {
                    treeList.DeleteNode(e.OldNode);
                }
            }
        }

        private void treeList_AfterFocusNode(object sender, NodeEventArgs e)
        {
            var rcHandled = true;
            // The DA180 selector is cleared and disabled on every focus change; only the YearDto
            // case below fills it again.
            DA180Selection.EditValue = "";
            DA180Selection.Enabled = false;

            rpEntity.Visible = true;

            // Cases are tried in order, and the first match wins. A parent's DTO is also the Tag
            // of its grouping child nodes, so guarded cases must come before an unguarded case of
            // the same type. For example, a FacilityDto node whose text is
            // FACILITY_ACTIVITIES_NODE_NAME lists activities instead of editing the facility.
            switch (e.Node.Tag)
            {
                // This is a constant pattern: it matches a node whose Tag is the string
                // DATA_PROVIDERS_NODE_NAME itself.
                case DATA_PROVIDERS_NODE_NAME:
                    ShowSimpleList(DATA_PROVIDERS_NODE_NAME, 
                        () => new DataProviderDto(),
                        _dataProvidersNode.Nodes.Select(x => x.Tag as DataProviderDto));

                    //current page == rpDataProvider
                    ribbonControl.SelectedPage = rpDataProvider;
                    break;
                // Matching the trimmed display text to the DTO's own name separates the item node
                // from grouping nodes that carry the same DTO.
                case DataProviderDto dpt when e.Node.GetDisplayText(0).Trim() == dpt.TradingAs.Trim():
                    EditDataProvider(dpt, e.Node.ParentNode);
                    break;
                case CompanyDto t when e.Node.GetDisplayText(0) == ENTITY_FACILITIES_NODE_NAME:
                    ShowSimpleList("Facilities",
                        () => new FacilityDto(),
                        t.Facilities);

                    //current page == rpEntity
                    ribbonControl.SelectedPage = rpEntity;
                    break;
                case CompanyDto t when e.Node.GetDisplayText(0) == ENTITY_YEARS_NODE_NAME:
                    ChangeControl(new Placeholder { Text = string.Empty });
                    ribbonControl.SelectedPage = rpEntity;
                    break;
                // This catches company nodes whose text is neither the facilities name nor the
                // years name. It lists facilities too, but selects the data-provider ribbon page.
                case CompanyDto t:
                    ShowSimpleList("Facilities",
                        () => new FacilityDto(),
                        t.Facilities);

                    //current page == rpDataProvider
                    ribbonControl.SelectedPage = rpDataProvider;
                    break;
                case FacilityDto t when e.Node.GetDisplayText(0) == FACILITY_ACTIVITIES_NODE_NAME:
                    ShowSimpleList("Activites",
                        () => new ActivityDto(),
                        t.Activities);

                    //current page == rpEntity
                    ribbonControl.SelectedPage = rpEntity;
                    break;
                case FacilityDto t when e.Node.GetDisplayText(0).Trim() == t.Name.Trim():
                    EditFacility(t, e.Node.ParentNode);
                    break;
                case ActivityDto t when e.Node.GetDisplayText(0).Trim() == t.IPCCCode.Trim():
                    EditActivity(t, e.Node.ParentNode);
                    break;
                case ActivityDto t when e.Node.GetDisplayText(0).Trim() == ACTIVITY_DEVICES_NODE_NAME:
                    //current page == rpEntity
                    ribbonControl.SelectedPage = rpEntity;
                    ChangeControl(new Placeholder { Text = string.Empty });
                    break;
                case DeviceDto t when e.Node.GetDisplayText(0).Trim() == t.Name.Trim():
                    //current page == rpEntity
                    ribbonControl.SelectedPage = rpEntity;

                    EditDevice(t, e.Node.ParentNode);
                    break;
                case ReferenceTableTag t:
                    EditTable2(t);
                    break;
                case CompanyYearDto t:
                    EditYearPeriods(t);

                    //current page == rpEntity
                    ribbonControl.SelectedPage = rpEntity;
                    break;
                case PeriodDto t:
                    EditPeriod(t, e.Node.ParentNode);
                    break;
                // Besides opening the year editor, this fills the DA180 selector and may disable
                // it again.
                case YearDto t:
                    EditYear(t, e.Node.ParentNode);
                    PopulateDA180Selection(t);
                    DisableDA180IfThereAreOutDatedReferenceTableValues(t);
                    break;
                default:
                    // A node no case handles gets an empty placeholder, so no stale editor stays
                    // visible.
                    rcHandled = false;
                    break;
            }

            if (!rcHandled)
            {
                ChangeControl(new Placeholder { Text = string.Empty });
            }

            // The data-provider page is shown when GetTagData finds a DataProviderDto for the
            // node, or when the data providers root itself is focused.
            rpDataProvider.Visible = GetTagData<DataProviderDto>(e.Node, true) != null || treeList.FocusedNode == _dataProvidersNode;
            bbiCreateDataProvider.Enabled = e.Node.GetDisplayText(0) == DATA_PROVIDERS_NODE_NAME;
            if (e.Node.GetDisplayText(0) == DATA_PROVIDER_ENTITIES_NODE_NAME)
            {
                // Linking is allowed when the provider has no companies (FirstOrDefault yields
                // null, and ?? gives true) or when its first company is a division. When the first
                // company is a company entity, linking is refused and a hint explains why.
                if (((e.Node.Tag as DataProviderDto)
                    .Companies.FirstOrDefault()?.IsDivision) ?? true)
                {
                    bbiLinkDivision.Enabled = true;
                    bbiLinkDivision.Hint = string.Empty;
                }
                else
                {
                    bbiLinkDivision.Enabled = false;
                    bbiLinkDivision.Hint = "Data provider has a company entity already linked.  Only one company entity can be linked to a data provider.";
                }
            }
            else 
            {
                bbiLinkDivision.Enabled = false;
            }

            // DoesCurrentTagDataMatchType decides unlinking, creating tax periods and deleting
            // periods.
            bbiUnlinkDivision.Enabled = DoesCurrentTagDataMatchType<CompanyDto>(e.Node);
            bbiDeleteDataProvider.Enabled = e.Node.Tag is DataProviderDto;

            rpEntity.Visible = GetTagData<CompanyDto>(e.Node, true) != null;
            // Creating a facility needs a CompanyForListDto tag on the facilities grouping node.
            bbiCreateFacility.Enabled = e.Node.Tag is CompanyForListDto && e.Node.GetDisplayText(0) == ENTITY_FACILITIES_NODE_NAME;
            bbiManageAddressBook.Enabled = bbiCreateFacility.Enabled;
            bbiManageContacts.Enabled = bbiCreateFacility.Enabled;
            // Delete buttons are enabled only on the item node itself. Here the text must equal
            // the name exactly, without the Trim used in the switch above.
            bbiDeleteFacility.Enabled = (e.Node.Tag as FacilityDto) is FacilityDto facility && e.Node.GetDisplayText(0) == facility.Name;

            bbiCreateActivity.Enabled = e.Node.Tag is FacilityDto && e.Node.GetDisplayText(0) == FACILITY_ACTIVITIES_NODE_NAME;
            bbiDeleteActivity.Enabled = (e.Node.Tag as ActivityDto) is ActivityDto activity && e.Node.GetDisplayText(0) == activity.IPCCCode;

            bbiCreateDevice.Enabled = e.Node.Tag is ActivityDto && e.Node.GetDisplayText(0) == ACTIVITY_DEVICES_NODE_NAME;
            bbiDeleteDevice.Enabled = (e.Node.Tag as DeviceDto) is DeviceDto device && e.Node.GetDisplayText(0) == device.Name;

            bbiCreateTaxPeriod.Enabled = DoesCurrentTagDataMatchType<CompanyYearDto>(e.Node);
            bbiDeletePeriod.Enabled = DoesCurrentTagDataMatchType<PeriodDto>(e.Node);

            // Creating a tax year depends only on the node's display text, not on its Tag.
            bbiCreateTaxYear.Enabled = e.Node.GetDisplayText(0) == DATA_PROVIDER_YEARS_NODE_NAME;
            bbiDeleteTaxYear.Enabled = (e.Node.Tag as YearDto) is YearDto year && e.Node.GetDisplayText(0) == year.Description;

            // These two buttons keep the value set here: enabled whenever TryGetTagData finds a
            // CompanyDto for the node.
            bbiManageAddressBook.Enabled = 
            bbiManageContacts.Enabled = TryGetTagData<CompanyDto>(e.Node, out var dpe, true);
        }

        private void bbiCreateFacility_ItemClick(object sender, ItemClickEventArgs e)
        {
            // CreateItem gets a setter that copies the parent's id into the new DTO, the editor to
            // open, and an initializer for defaults.
            CreateItem<FacilityDto, CompanyForListDto>(
                (dto, i) => dto.CompanyId = i,
                EditFacility,
                (dto) => {
                    // New facilities default to a commissioning date of January 1 of the current
                    // year.
                    dto.FacilityCommissioningDate = new DateTime(DateTime.Now.Year, 1, 1);
                });
        }

        private void bbiCreateActivity_ItemClick(object sender, ItemClickEventArgs e)
        {
            CreateItem<ActivityDto, FacilityDto>(
                (dto, i) => dto.FacilityId = i,
                EditActivity,
                (dto) => {
                    // New activities likewise start on January 1 of the current year.
                    dto.ActivityStartDate = new DateTime(DateTime.Now.Year, 1, 1);
                });
        }

        private void bbiCreateDevice_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Devices get no defaults, so null is passed as the initializer.
            CreateItem<DeviceDto, ActivityDto>(
                (dto, i) => dto.ActivityId = i,
                EditDevice,
                null);
        }

        private void bbiCreateTaxYear_ItemClick(object sender, ItemClickEventArgs e)
        {
            CreateItem<YearDto, DataProviderDto>(
                (dto, i) => dto.DataProviderId = i,
                EditYear,
                (dto) => {
                    // EndOfYear gives the last moment of the year, and .Date trims it to midnight.
                    // So any day in a year yields January 1 and December 31 of that year, both at
                    // midnight.
                    dto.StartDate = DateTime.Now.BeginningOfYear().Date;
                    dto.EndDate = DateTime.Now.EndOfYear().Date;
                });
        }

        private void bbiCreateTaxPeriod_ItemClick(object sender, ItemClickEventArgs e)
        {
            CreateItem<PeriodDto, CompanyYearDto>(
                (dto, i) => dto.CompanyYearId = i,
                EditPeriod,
                (dto) => {
                    // A new period covers the current calendar month. For example, a day mid-month
                    // gives the first and last day of that month, both at midnight.
                    dto.StartDate = DateTime.Now.BeginningOfMonth().Date;
                    dto.EndDate = DateTime.Now.EndOfMonth().Date;
                    dto.CalculationStateId = 1;
                });
        }
    }
}
