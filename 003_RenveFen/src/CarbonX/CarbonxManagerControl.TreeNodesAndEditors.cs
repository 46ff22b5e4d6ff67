/*
 * Builds and refreshes the CarbonX tree in this control, and opens editor or list controls for its
 * items. Each CreateOrUpdate*Node method creates or updates the node for one DTO through
 * CreateOrUpdateItemNode. When the DTO has a positive Id, it then adds folder nodes with
 * CreateOrUpdateContainerNode and fills child collections through CreateOrUpdateChildNodes,
 * passing the next level's method as a delegate. The levels run from data provider to companies
 * and years, then company facilities and company years, then activities, devices and periods.
 * EditDto and ShowGenericList build a generic editor or list, wire its events back to these node
 * methods or to ShowDocument, and hand it to ChangeControl.
 */
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Generic;
using RenveFen.Utilities;
using static RenveFen.CarbonX.CarbonXLocalisationMapper;

namespace RenveFen.CarbonX
{
    public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, IDocumentControl
    {
        #region Private Methods

        /// <summary>
        /// Top of the recursion: the provider node is made under parentNode, then its two folders,
        /// then every company's subtree, and finally the provider-level years.
        /// </summary>
        private void CreateOrUpdateDataProviderNode(DataProviderDto dto, TreeListNode parentNode)
        {
            // The using block disposes the object returned by gov.TraceWithLevel on every exit
            // from the body, including the early return below.
            using (gov.TraceWithLevel())
            {
                // Create data provider node
                TreeListNode providerNode = CreateOrUpdateItemNode(dto, "Data Provider", parentNode,
                    providerDto => providerDto.TradingAs);

                // If we don't have an Id, it means the root node was just created and it won't have any children yet
                if (dto.Id <= 0)
                    return;

                // Both folders are created before the company loop, so they exist even when
                // Companies or Years is empty.
                TreeListNode companyFolderNode = CreateOrUpdateContainerNode(providerNode, dto, DATA_PROVIDER_ENTITIES_NODE_NAME);
                TreeListNode yearsFolderNode = CreateOrUpdateContainerNode(providerNode, dto, DATA_PROVIDER_YEARS_NODE_NAME);

                // Create entity nodes
                foreach (CompanyDto companyDto in dto.Companies)
                {
                    // Each company gets its own container under the entities folder, with a
                    // facilities folder and a years folder beneath it, before any of its children
                    // are added.
                    TreeListNode companyNode = CreateOrUpdateContainerNode(companyFolderNode, companyDto, companyDto.Name);

                    TreeListNode entityFacilityNode = CreateOrUpdateContainerNode(companyNode, companyDto, ENTITY_FACILITIES_NODE_NAME);
                    TreeListNode entityYearsNode = CreateOrUpdateContainerNode(companyNode, companyDto, ENTITY_YEARS_NODE_NAME);

                    // The method groups convert to the per-item delegate, so
                    // CreateOrUpdateChildNodes drives the next level down for each facility and
                    // each company year.
                    CreateOrUpdateChildNodes(companyDto.Facilities, entityFacilityNode, CreateOrUpdateFacilityNode);
                    CreateOrUpdateChildNodes(companyDto.CompanyYears, entityYearsNode, CreateOrUpdateCompanyYearNode);
                }

                // Create year nodes
                // Provider is root node - all non-company years go there
                CreateOrUpdateChildNodes(dto.Years, yearsFolderNode, CreateOrUpdateYearNode);
            }
        }

        /// <summary>
        /// Second level under a company: shows the facility Name, and only a saved facility (Id
        /// &gt; 0) gets an activities folder with its activities.
        /// </summary>
        private void CreateOrUpdateFacilityNode(FacilityDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Facility node
                TreeListNode facilityNode = CreateOrUpdateItemNode(dto, "Facility", parentNode,
                    facilityDto => facilityDto.Name);

                // If we don't have an Id, it means the facility was just created
                if (dto.Id <= 0)
                    return;

                TreeListNode facilityFolderNode = CreateOrUpdateContainerNode(facilityNode, dto, FACILITY_ACTIVITIES_NODE_NAME);

                // Activity nodes
                CreateOrUpdateChildNodes(dto.Activities, facilityFolderNode, CreateOrUpdateActivityNode);
            }
        }

        /// <summary>
        /// Activity node labelled by IPCCCode; devices are added only once the activity has a
        /// positive Id.
        /// </summary>
        private void CreateOrUpdateActivityNode(ActivityDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Activity node
                TreeListNode activityNode = CreateOrUpdateItemNode(dto, "Activity", parentNode,
                    activityDto => activityDto.IPCCCode);

                // If we don't have an Id, it means the activity was just created
                if (dto.Id <= 0)
                    return;

                TreeListNode devicesNode = CreateOrUpdateContainerNode(activityNode, dto, ACTIVITY_DEVICES_NODE_NAME);

                // Device nodes
                CreateOrUpdateChildNodes(dto.Devices, devicesNode, CreateOrUpdateDeviceNode);
            }
        }

        /// <summary>
        /// Leaf node for a provider-level year. Nothing follows the Id check, so the method ends
        /// the same way whatever the Id is.
        /// </summary>
        private void CreateOrUpdateYearNode(YearDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Year node
                TreeListNode yearFolderNode = CreateOrUpdateItemNode(dto, "Tax Year", parentNode,
                    yearDto => yearDto.Description);

                // If we don't have an Id, it means the year was just created
                if (dto.Id <= 0)
                    return;
            }
        }

        /// <summary>
        /// Company year node labelled by Description; its periods are added directly under it, with
        /// no folder, once the Id is positive.
        /// </summary>
        private void CreateOrUpdateCompanyYearNode(CompanyYearDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Year node
                TreeListNode yearFolderNode = CreateOrUpdateItemNode(dto, "Company Year", parentNode,
                    x => x.Description);

                // If we don't have an Id, it means the year was just created
                if (dto.Id <= 0)
                    return;

                // Period nodes
                CreateOrUpdateChildNodes(dto.Periods, yearFolderNode, CreateOrUpdatePeriodNode);
            }
        }

        /// <summary>
        /// Leaf node for a device, labelled by Name.
        /// </summary>
        private void CreateOrUpdateDeviceNode(DeviceDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Device node
                TreeListNode deviceNode = CreateOrUpdateItemNode(dto, "Device", parentNode,
                    deviceDto => deviceDto.Name);

                // If we don't have an Id, it means the device was just created
                if (dto.Id <= 0)
                    return;
            }
        }

        /// <summary>
        /// Leaf node for a calculation period, labelled by Description.
        /// </summary>
        private void CreateOrUpdatePeriodNode(PeriodDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Period node
                TreeListNode periodNode = CreateOrUpdateItemNode(dto, "Calculation Period", parentNode,
                    periodDto => periodDto.Description);

                // If we don't have an Id, it means the period was just created
                if (dto.Id <= 0)
                    return;
            }
        }

        /// <summary>
        /// Leaf node for device year values, labelled by DeviceName.
        /// </summary>
        private void CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto dto, TreeListNode parentNode)
        {
            using (gov.TraceWithLevel())
            {
                // Device year values node
                TreeListNode devicesYearValuesNode = CreateOrUpdateItemNode(dto, "Device Values", parentNode,
                    x => x.DeviceName);

                // If we don't have an Id, it means the dto was just created
                if (dto.Id <= 0)
                    return;
            }
        }

        /// <summary>
        /// Opens a generic editor for one DTO and keeps the tree in step with it.
        /// createOrUpdateNodeMethod is the same per-type node method used above, so a saved item is
        /// placed under the same parentNode.
        /// </summary>
        private void EditDto<T>(T dto, string itemName, TreeListNode parentNode,
            Action<T, TreeListNode> createOrUpdateNodeMethod,
            Func<T, Task<T>> saveObject, Func<T, Task<DeleteObjectResult?>> deleteObject, IEnumerable<GenericLookupInfo<T>> lookups,
            bool shouldUseGenericDelete = false)
                where T : DtoBase, new()
        {
            using (gov.TraceWithLevel())
            {
                // With itemName "Facility", an existing item gives "Edit Facility..." and Id 0
                // gives "New Facility...".
                string genericItemEditorControlTitle = "Edit " + itemName + "...";

                // Only an Id of exactly 0 counts as new here, while the node methods treat any Id
                // <= 0 as not yet saved.
                if (dto.Id == 0)
                {
                    genericItemEditorControlTitle = "New " + itemName + "...";
                    // Called before the editor opens, so a new item already has a node in the
                    // tree. Its Id is 0, so the node method stops after the item node and adds no
                    // child folders.
                    createOrUpdateNodeMethod(dto, parentNode);
                }

                // The factory () => new T() depends on the new() constraint. Deletions go through
                // deleteObject, and the editor is set to ask for confirmation first.
                GenericItemEditorControl genericEditorControl =
                    new(shouldUseGenericDelete)
                    {
                        EditorParameters = new GenericEditorParameters<T>(dto,
                            () => new T(),
                            saveObject,
                            deleteObject,
                            lookups)
                        {
                            ConfirmDeletions = true,
                        },
                        Text = genericItemEditorControlTitle
                    };

                // The saved object is cast back to T and passed through the node method again.
                // Once saving gives it a positive Id, that call also builds its child folders.
                genericEditorControl.ItemSaved += (sender, args) =>
                {
                    // Update data node
                    createOrUpdateNodeMethod((T)args.SavedObject, parentNode);
                };
                genericEditorControl.ItemDeleted += (sender, args) =>
                {
                };

                // Replaces the current content of the control with the editor.
                ChangeControl(genericEditorControl);
            }
        }

        /// <summary>
        /// Shows a generic list of T. When no double-click action is given, a default one is used.
        /// </summary>
        private void ShowGenericList<T>(string title, GenericCollectionEditorParameters parameters, Action<T> rowDoubleClickAction = null)
            where T : DtoBase
        {
            using (gov.TraceWithLevel())
            {
                if (rowDoubleClickAction == null)
                {
                    // The default opens an item as a CarbonX document only when it is a
                    // ListItemDtoBase, and does nothing for any other row.
                    rowDoubleClickAction = listItem => { if (listItem is ListItemDtoBase item) ShowDocument(Module.CarbonX, item); };
                }

                GenericListControl genericListControl = new()
                {
                    CollectionEditorParameters = parameters,
                    Text = title,
                };

                // The event argument itself is cast to T, so it must be the row's item. Any other
                // type throws InvalidCastException.
                genericListControl.RowDoubleClick += (sender, args) => rowDoubleClickAction((T)args);

                ChangeControl(genericListControl);
            }
        }

        #endregion
    }
}
