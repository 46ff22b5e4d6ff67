using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX
{
    public partial class CarbonxManagerControl : XtraUserControl, RenveFen.Client.UserControls.Base.IDocumentControl
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter CarbonxManagerControlTracer; // set by the static constructor (CarbonxManagerControl.DataCallsAndTagTypes.cs)

        /// <summary>
        /// Adds or refreshes the tree node for a device year values record under parentNode,
        /// labelled by DeviceName. These records have no child nodes, so no child factory is
        /// passed.
        /// </summary>
        private void CreateOrUpdateDeviceYearValuesNode(RenveFen.Data.DTO.CarbonX.DeviceYearValuesDto dto,
TreeListNode parentNode)
        {
            string[] parameterNames = new string[] {"dto", "parentNode"};
            object[] parameterValues = new object[] {dto, parentNode};
            long startTimestamp = 0;
            // Tracing is optional. The start time is taken only when ShouldTrace allows it, and
            // otherwise stays 0. Any TraceLeave duration worked out from a start of 0 is
            // meaningless, but TraceLeave is gated by the same check.
            if (CarbonxManagerControlTracer.ShouldTrace("CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto, TreeListNode)",
                new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues))
            {
                CarbonxManagerControlTracer.TraceEnter("CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                {
                    this.CreateOrUpdateItemNode<RenveFen.Data.DTO.CarbonX.DeviceYearValuesDto>(
                        dto: dto,
                        itemName: "Device Values",
                        parentNode: parentNode,
                        displayValue:
                        delegate(RenveFen.Data.DTO.CarbonX.DeviceYearValuesDto x)
                        {
                            return x.DeviceName;
                        });
                }
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[] {"$exception"};
                object[] exceptionValues = new object[] {caughtException};
                if (CarbonxManagerControlTracer.ShouldTrace("CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, exceptionNames, exceptionValues))
                {
                    CarbonxManagerControlTracer.TraceLeave("CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto, TreeListNode)",
                        new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            if (CarbonxManagerControlTracer.ShouldTrace("CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto, TreeListNode)",
                new[] {Tuple.Create("traceLevel", "2")}, null, null))
            {
                CarbonxManagerControlTracer.TraceLeave("CreateOrUpdateDeviceYearValuesNode(DeviceYearValuesDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }

        }
        
        /// <summary>
        /// Opens an editor tab for one record of type T. A record whose Id is still the default 0
        /// counts as new: it gets a tree node at once and its tab reads "New ..." rather than "Edit
        /// ...". The tree is then kept in step as the editor saves or deletes.
        /// </summary>
        private void EditDto<T>(T dto, string itemName, TreeListNode parentNode,
            Action<T, TreeListNode> createOrUpdateNodeMethod,
            Func<T, System.Threading.Tasks.Task<T>> saveObject,
            Func<T, System.Threading.Tasks.Task<RenveFen.Data.DeleteObjectResult?>> deleteObject,
            System.Collections.Generic.IEnumerable<RenveFen.Client.UserControls.Generic.GenericLookupInfo<T>> lookups,
            bool shouldUseGenericDelete = false)
           where T : RenveFen.Data.DTO.CarbonX.DtoBase, new()
        {
            string[] parameterNames = new string[] {"dto", "itemName", "parentNode", "createOrUpdateNodeMethod", "saveObject", "deleteObject", "lookups", "shouldUseGenericDelete"};
            object[] parameterValues = new object[] {dto, itemName, parentNode, createOrUpdateNodeMethod, saveObject, deleteObject, lookups, shouldUseGenericDelete};
            long startTimestamp = 0;
            if (CarbonxManagerControlTracer.ShouldTrace("EditDto(T, String, TreeListNode, Action`2, Func`2, Func`2, IEnumerable`1, Boolean)",
                new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues))
            {
                CarbonxManagerControlTracer.TraceEnter("EditDto(T, String, TreeListNode, Action`2, Func`2, Func`2, IEnumerable`1, Boolean)",
                    new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                string tab = $"Edit {itemName}...";
                if (dto.Id == default(int))
                {
                    tab = $"New {itemName}...";
                    // The node is added before the editor opens, so a new record shows in the tree
                    // even if the user never saves it. A later save calls the same method again
                    // with the returned record, and that call updates or replaces this node.
                    createOrUpdateNodeMethod.Invoke(dto, parentNode);
                }

                RenveFen.Client.UserControls.Generic.GenericItemEditorControl genericEditorControl = new RenveFen.Client.UserControls.Generic.GenericItemEditorControl(shouldUseGenericDelete)
                  {
                      EditorParameters =
                          new RenveFen.Client.UserControls.Generic.GenericEditorParameters<T>(dto,
                              () => new T(), saveObject, deleteObject, lookups)
                              {
                                  ConfirmDeletions = true
                              },
                      Text = tab
                  };
                // The saved item comes from the editor as a base type and is cast back to T. The
                // save delegate returns a T, so the cast holds as long as the editor reports what
                // the delegate returned.
                genericEditorControl.ItemSaved += (s, e) =>
                  {
                      createOrUpdateNodeMethod((T)e.TargetItem, parentNode);
                  };
                // One delete can report several items, some of another type. Only items of type T
                // are matched here, and only among the direct children of parentNode. Without a
                // parent node nothing is removed from the tree.
                genericEditorControl.ItemDeleted += (s, e) =>
                {
                    foreach (RenveFen.Data.DTO.CarbonX.DtoBase item in new[] { e.Item })
                    {
                        if (item is T && parentNode != null)
                        {
                            int indexToDelete = -1;
                            // Records are matched by Id, not by reference, because the deleted
                            // item the editor reports may be a different instance from the one
                            // stored in the node's Tag. The scan stops at the first match, so only
                            // one node per deleted Id is removed.
                            for (int i = 0; i < parentNode.Nodes.Count; i++)
                            {
                                if (parentNode.Nodes[i].Tag is T deletedItem)
                                {
                                    if (deletedItem.Id.Equals(item.Id))
                                    {
                                        indexToDelete = i;
                                        break;
                                    }
                                }
                            }

                            if (indexToDelete >= 0)
                            {
                                // The removal happens after the loop ends, so the Nodes collection
                                // is never changed while it is being walked.
                                parentNode.Nodes.Remove(parentNode.Nodes[indexToDelete]);
                            }
                        }

                    }
                };
                this.ChangeControl(genericEditorControl);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[] {"$exception"};
                object[] exceptionValues = new object[] {caughtException};
                if (CarbonxManagerControlTracer.ShouldTrace("EditDto(T, String, TreeListNode, Action`2, Func`2, Func`2, IEnumerable`1, Boolean)",
                    new[] {Tuple.Create("traceLevel", "2")}, exceptionNames, exceptionValues))
                {
                    CarbonxManagerControlTracer.TraceLeave("EditDto(T, String, TreeListNode, Action`2, Func`2, Func`2, IEnumerable`1, Boolean)",
                        new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            if (CarbonxManagerControlTracer.ShouldTrace("EditDto(T, String, TreeListNode, Action`2, Func`2, Func`2, IEnumerable`1, Boolean)",
                new[] {Tuple.Create("traceLevel", "2")}, null, null))
            {
                CarbonxManagerControlTracer.TraceLeave("EditDto(T, String, TreeListNode, Action`2, Func`2, Func`2, IEnumerable`1, Boolean)",
                    new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Shows a read-only or editable list in the main area. If no double-click action is given,
        /// double-clicking a row finds the matching entry in the tree and focuses it.
        /// </summary>
        private void ShowGenericList<T>(string title,
    RenveFen.Client.UserControls.Generic.GenericCollectionEditorParameters parameters,
    Action<T> rowDoubleClickAction = null)
    where T : RenveFen.Data.DTO.CarbonX.DtoBase
        {
            string[] parameterNames = new string[] {"title", "parameters", "rowDoubleClickAction"};
            object[] parameterValues = new object[] {title, parameters, rowDoubleClickAction};
            long startTimestamp = 0;
            if (CarbonxManagerControlTracer.ShouldTrace("ShowGenericList(String, GenericCollectionEditorParameters, Action`1)",
                new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues))
            {
                CarbonxManagerControlTracer.TraceEnter("ShowGenericList(String, GenericCollectionEditorParameters, Action`1)",
                    new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                if (rowDoubleClickAction == null)
                {
                    rowDoubleClickAction = delegate(T dto)
                        {
                            // A row that has not been stored yet has no tree entry, so there is
                            // nothing to focus.
#if RENVEFEN_OTHER_VERSION // this lookup uses DtoBase.IsNew, DtoType, CarbonXTreeViewFilter, IToStringFindable, AllNodes and _treeList, which exist in no part; the #else branch finds the node by the record's Id
                            if (dto.IsNew)
                            {
                                return;
                            }
                            // The tree root to search depends on the current filter. Both facility
                            // filters search the Facility branch. Every other filter falls back to
                            // the AppAllowance branch.
                            RenveFen.Data.DTO.CarbonX.DtoType type = RenveFen.Data.DTO.CarbonX.DtoType.AppAllowance;
                            switch (this.filterType)
                            {
                                case CarbonXTreeViewFilter.ByFacilitiesFrom:
                                case CarbonXTreeViewFilter.ByFacilitiesTo:
                                    type = RenveFen.Data.DTO.CarbonX.DtoType.Facility;
                                    break;

                            }
                            {
                                // AllNodes must hold an entry for the chosen type, or the indexer
                                // throws. Both the row object and every Tag under that root must
                                // implement IToStringFindable, or the casts throw. Matching
                                // compares Findstring values, so the first node with an equal
                                // string wins.
                                TreeListNode searchNode = this.AllNodes[type];
                                RenveFen.Data.DTO.CarbonX.IToStringFindable checkDto = (RenveFen.Data.DTO.CarbonX.IToStringFindable)dto;
                                foreach (TreeListNode node in searchNode.Nodes)
                                {
                                    RenveFen.Data.DTO.CarbonX.IToStringFindable dtoNode =
    (RenveFen.Data.DTO.CarbonX.IToStringFindable)node.Tag;
                                    if (dtoNode.Findstring == checkDto.Findstring)
                                    {
                                        _treeList.SetFocusedNode(node);
                                        break;
                                    }
                                }
                            }
#else
                            // A row not stored yet (Id 0) has no tree entry. Otherwise the first tree node whose tag is
                            // the same kind of record with the same Id is focused.
                            if (dto.Id == default(int))
                            {
                                return;
                            }
                            foreach (TreeListNode node in this.treeList.GetNodeList())
                            {
                                if (node.Tag is T nodeDto && nodeDto.Id == dto.Id)
                                {
                                    this.treeList.SetFocusedNode(node);
                                    break;
                                }
                            }
#endif
                        };
                }
                RenveFen.Client.UserControls.Generic.GenericListControl genericEditorListControl = new RenveFen.Client.UserControls.Generic.GenericListControl
                {
                    CollectionEditorParameters = parameters,
                    Text = title
                };
                genericEditorListControl.RowDoubleClick += (s, e) =>
                {
                    // The row object is cast to T. It must be the list's element type, which
                    // ShowSimpleList ensures by building the list from a sequence of TDto.
                    rowDoubleClickAction((T)e);
                };
                this.ChangeControl(genericEditorListControl);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[] {"$exception"};
                object[] exceptionValues = new object[] {caughtException};
                if (CarbonxManagerControlTracer.ShouldTrace("ShowGenericList(String, GenericCollectionEditorParameters, Action`1)",
                    new[] {Tuple.Create("traceLevel", "2")}, exceptionNames, exceptionValues))
                {
                    CarbonxManagerControlTracer.TraceLeave("ShowGenericList(String, GenericCollectionEditorParameters, Action`1)",
                        new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            if (CarbonxManagerControlTracer.ShouldTrace("ShowGenericList(String, GenericCollectionEditorParameters, Action`1)",
                new[] {Tuple.Create("traceLevel", "2")}, null, null))
            {
                CarbonxManagerControlTracer.TraceLeave("ShowGenericList(String, GenericCollectionEditorParameters, Action`1)",
                    new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Lists an in-memory sequence as a read-only grid with display columns. The sequence is
        /// wrapped in a completed task and is not copied, so the grid reads whatever dtos yields at
        /// the time of the call. No double-click action is passed, so rows use the default
        /// jump-to-tree behaviour.
        /// </summary>
        private void ShowSimpleList<TDto>(string title, Func<TDto> initNewObject, System.Collections.Generic.IEnumerable<TDto> dtos)
            where TDto : RenveFen.Data.DTO.CarbonX.DtoBase
        {
            string[] parameterNames = new string[] {"title", "initNewObject", "dtos"};
            object[] parameterValues = new object[] {title, initNewObject, dtos};
            long startTimestamp = 0;
            if (CarbonxManagerControlTracer.ShouldTrace("ShowSimpleList(String, Func`1, IEnumerable`1)",
                new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues))
            {
                CarbonxManagerControlTracer.TraceEnter("ShowSimpleList(String, Func`1, IEnumerable`1)",
                    new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                RenveFen.Client.UserControls.Generic.GenericCollectionEditorParameters modeParameters =
        new RenveFen.Client.UserControls.Generic.GenericCollectionEditorParameters(getDataAsync: () => System.Threading.Tasks.Task.FromResult<System.Collections.Generic.IEnumerable<RenveFen.Data.DTO.CarbonX.DtoBase>>(dtos),
                                                                                  initNewObject: (Func<RenveFen.Data.DTO.CarbonX.DtoBase>)initNewObject,
listMode: RenveFen.Client.UserControls.Generic.ListMode.ReadOnly)
        {
            UseDisplayColumns = true,
            DisplayColumnsLabel = "SimpleList",
        };
                this.ShowGenericList<TDto>(title,
                    modeParameters);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[] {"$exception"};
                object[] exceptionValues = new object[] {caughtException};
                if (CarbonxManagerControlTracer.ShouldTrace("ShowSimpleList(String, Func`1, IEnumerable`1)",
                    new[] {Tuple.Create("traceLevel", "2")}, exceptionNames, exceptionValues))
                {
                    CarbonxManagerControlTracer.TraceLeave("ShowSimpleList(String, Func`1, IEnumerable`1)",
                        new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            if (CarbonxManagerControlTracer.ShouldTrace("ShowSimpleList(String, Func`1, IEnumerable`1)",
                new[] {Tuple.Create("traceLevel", "2")}, null, null))
            {
                CarbonxManagerControlTracer.TraceLeave("ShowSimpleList(String, Func`1, IEnumerable`1)",
                    new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Opens the data provider editor with generic delete and connection-backed save and
        /// delete. The tree node is refreshed through CreateOrUpdateDataProviderNode.
        /// </summary>
        private void EditDataProvider(RenveFen.Data.DTO.CarbonX.DataProviderDto dataProviderDto, TreeListNode parentNode)
        {
            string[] parameterNames = new string[] {"dataProviderDto", "parentNode"};
            object[] parameterValues = new object[] {dataProviderDto, parentNode};
            long startTimestamp = 0;
            if (CarbonxManagerControlTracer.ShouldTrace("EditDataProvider(DataProviderDto, TreeListNode)",
                new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues))
            {
                CarbonxManagerControlTracer.TraceEnter("EditDataProvider(DataProviderDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                this.EditDto<RenveFen.Data.DTO.CarbonX.DataProviderDto>(
                    dto: dataProviderDto,
                    itemName: "Data Provider",
                    parentNode: parentNode,
                    createOrUpdateNodeMethod: this.CreateOrUpdateDataProviderNode,
                    saveObject:
async delegate(RenveFen.Data.DTO.CarbonX.DataProviderDto dto)
                    {
                        return await this.SaveDataProviderAsync(dto);
                    },
deleteObject:
async delegate(RenveFen.Data.DTO.CarbonX.DataProviderDto dto)
                    {
                        return await this.DeleteDataProviderAsync(dto);
                    },
                    lookups: new System.Collections.Generic.List<RenveFen.Client.UserControls.Generic.GenericLookupInfo<RenveFen.Data.DTO.CarbonX.DataProviderDto>>
                    {
                            new RenveFen.Client.UserControls.Generic.GenericLookupInfo<RenveFen.Data.DTO.CarbonX.DataProviderDto>(new System.Collections.Generic.List<Expression<System.Func<RenveFen.Data.DTO.CarbonX.DataProviderDto, object>>>
                                {
                                    ((RenveFen.Data.DTO.CarbonX.DataProviderDto dto) =>dto.GeneralContactId),
                                    ((RenveFen.Data.DTO.CarbonX.DataProviderDto dto) =>dto.ACOContactId)
                                },
                                async delegate
                                {
                                    return (await System.Threading.Tasks.Task.WhenAll(dataProviderDto.Companies.Select(c => this._contactsClient.GetContactsAsync(c.Id)))).SelectMany(x => x);
                                },
                                displayMember: "Name",
                                valueMember: "Id",
                                keyMember: "Id")
                    },
                    shouldUseGenericDelete: true);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[] {"$exception"};
                object[] exceptionValues = new object[] {caughtException};
                if (CarbonxManagerControlTracer.ShouldTrace("EditDataProvider(DataProviderDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, exceptionNames, exceptionValues))
                {
                    CarbonxManagerControlTracer.TraceLeave("EditDataProvider(DataProviderDto, TreeListNode)",
                        new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            if (CarbonxManagerControlTracer.ShouldTrace("EditDataProvider(DataProviderDto, TreeListNode)",
                new[] {Tuple.Create("traceLevel", "2")}, null, null))
            {
                CarbonxManagerControlTracer.TraceLeave("EditDataProvider(DataProviderDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }

        }

        /// <summary>
        /// Opens the facility editor. It has three separate lookups, one each for company, address
        /// and contact. Each lookup loads its full list from the connection, shows Name and stores
        /// Id.
        /// </summary>
        private void EditFacility(RenveFen.Data.DTO.CarbonX.FacilityDto facilityDto, TreeListNode parentNode)
        {
            string[] parameterNames = new string[] {"facilityDto", "parentNode"};
            object[] parameterValues = new object[] {facilityDto, parentNode};
            long startTimestamp = 0;
            if (CarbonxManagerControlTracer.ShouldTrace("EditFacility(FacilityDto, TreeListNode)",
                new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues))
            {
                CarbonxManagerControlTracer.TraceEnter("EditFacility(FacilityDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                this.EditDto<RenveFen.Data.DTO.CarbonX.FacilityDto>(
                    dto: facilityDto,
                    itemName: "Facility",
                    parentNode: parentNode,
                    createOrUpdateNodeMethod: this.CreateOrUpdateFacilityNode,
                    saveObject:
async delegate(RenveFen.Data.DTO.CarbonX.FacilityDto dto)
                    {
                        return await this._facilityClient.AddOrUpdateFacilityAsync(dto);
                    },
deleteObject:
async delegate(RenveFen.Data.DTO.CarbonX.FacilityDto dto)
                    {
                        return await this._facilityClient.DeleteFacilityAsync(dto);
                    },
                    lookups: new System.Collections.Generic.List<RenveFen.Client.UserControls.Generic.GenericLookupInfo<RenveFen.Data.DTO.CarbonX.FacilityDto>>
                        {
              new RenveFen.Client.UserControls.Generic.GenericLookupInfo<RenveFen.Data.DTO.CarbonX.FacilityDto>(new System.Collections.Generic.List<Expression<System.Func<RenveFen.Data.DTO.CarbonX.FacilityDto, object>>> { ((RenveFen.Data.DTO.CarbonX.FacilityDto dto) =>dto.CompanyId) }, async delegate
                  {
                      return GetTagData<RenveFen.Data.DTO.CarbonX.DataProviderDto>(parentNode, true).Companies;
                  },
"Name", "Id", "Id", null),
              new RenveFen.Client.UserControls.Generic.GenericLookupInfo<RenveFen.Data.DTO.CarbonX.FacilityDto>(new System.Collections.Generic.List<Expression<System.Func<RenveFen.Data.DTO.CarbonX.FacilityDto, object>>> { ((RenveFen.Data.DTO.CarbonX.FacilityDto dto) =>dto.AddressId) }, async delegate
                  {
                      return await this._addressBookClient.GetAddressBookEntriesAsync(GetTagData<RenveFen.Data.DTO.CarbonX.DataProviderDto>(parentNode, true).Companies.Select(c => c.Id));
                  },
"Name", "Id", "Id", null),
              new RenveFen.Client.UserControls.Generic.GenericLookupInfo<RenveFen.Data.DTO.CarbonX.FacilityDto>(new System.Collections.Generic.List<Expression<System.Func<RenveFen.Data.DTO.CarbonX.FacilityDto, object>>> { ((RenveFen.Data.DTO.CarbonX.FacilityDto dto) =>dto.ContactId) }, async delegate
                  {
                      return (await System.Threading.Tasks.Task.WhenAll(GetTagData<RenveFen.Data.DTO.CarbonX.DataProviderDto>(parentNode, true).Companies.Select(c => this._contactsClient.GetContactsAsync(c.Id)))).SelectMany(x => x);
                  },
"Name", "Id", "Id", null)
                        },
                    shouldUseGenericDelete: true);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[] {"$exception"};
                object[] exceptionValues = new object[] {caughtException};
                if (CarbonxManagerControlTracer.ShouldTrace("EditFacility(FacilityDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, exceptionNames, exceptionValues))
                {
                    CarbonxManagerControlTracer.TraceLeave("EditFacility(FacilityDto, TreeListNode)",
                        new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }
            if (CarbonxManagerControlTracer.ShouldTrace("EditFacility(FacilityDto, TreeListNode)",
                new[] {Tuple.Create("traceLevel", "2")}, null, null))
            {
                CarbonxManagerControlTracer.TraceLeave("EditFacility(FacilityDto, TreeListNode)",
                    new[] {Tuple.Create("traceLevel", "2")}, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

    }

}
