/*
 * Hosts a DevExpress tree used to browse CarbonX data, with web API clients that all share one
 * HttpClient built from the current server URL and instance token. At construction it adds two
 * root nodes and a fixed hierarchy of reference-table nodes under the second root. Generic helpers
 * keep a parent node's children in step with a list of DTOs: stale children are pruned, then a
 * per-item callback adds or updates each node, and CreateOrUpdateItemNode can serve as that step
 * by matching nodes by Id or by a pending-new placeholder. Each node's Tag holds a DTO, a caption
 * string, the NewNode marker, an enum value or a ReferenceTableTag, and the helpers depend on that
 * mix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EnumsNET;
using Newtonsoft.Json;
using Serilog;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Objects;
using RenveFen.Framework;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.WebApiClient;

namespace RenveFen.CarbonX
{
    public partial class CarbonxManagerControl : DevExpress.XtraEditors.XtraUserControl, UserControls.Base.IDocumentControl
    {
        /// <summary>
        /// One client per CarbonX resource. The constructor creates them all against the same
        /// server URL and HttpClient.
        /// </summary>
        private readonly CarbonXDataProviderClient _dataProviderClient;
        private readonly CarbonXCompanyClient _companyClient;
        private readonly AddressBookClient _addressBookClient;
        private readonly CarbonXFacilityClient _facilityClient;
        private readonly CarbonXReferenceTableClient _referenceTableClient;
        private readonly CarbonXActivityClient _activityClient;
        private readonly ContactsClient _contactsClient;
        private readonly CarbonXDeviceClient _devicesClient;
        private readonly CarbonXYearClient _yearsClient;
        private readonly CarbonXPeriodClient _periodsClient;
        
        
        /// <summary>
        /// Root nodes saved by CreateDefaultNodes. The reference-tables root must exist before
        /// CreateReferenceTablesNodes appends under it.
        /// </summary>
        private DevExpress.XtraTreeList.Nodes.TreeListNode _dataProvidersNode;
        private DevExpress.XtraTreeList.Nodes.TreeListNode _referenceTablesNode;
        
        private bool _ignoreSelectionChange;

        // ReSharper disable once InconsistentNaming
        private const string DATA_PROVIDER_ENTITIES_NODE_NAME = "Linked Company/Divisions";
        private const string DATA_PROVIDERS_NODE_NAME = "Data Providers";
        private const string REFERENCE_TABLES_NODE_NAME = "Reference Tables";
        /// <summary>
        /// Tag for a placeholder row that shows an unsaved item. Tags are compared through
        /// ToString, so this marker must not equal the text of any other tag that sits among the
        /// same children.
        /// </summary>
        private const string NEW_NODE_TAG = "NewNode";
        /// <summary>
        /// Captions for container nodes. CreateOrUpdateContainerNode finds an existing container by
        /// comparing its first cell with the caption, so changing a caption changes which node is
        /// matched.
        /// </summary>
        private const string ENTITY_FACILITIES_NODE_NAME = "Entity Facilities";
        private const string ENTITY_YEARS_NODE_NAME = "Entity Carbon Calculations";
        private const string ALL_FACILITIES_NODE_NAME = "All Facilities";
        private const string FACILITY_ACTIVITIES_NODE_NAME = "Activities";
        private const string ACTIVITY_DEVICES_NODE_NAME = "Devices";
        private const string DATA_PROVIDER_YEARS_NODE_NAME = "Tax Years";
        private const string YEARS_PERIODS_NODE_NAME = "Calculation Periods";
        private const string YEARS_ENTITIES_NODE_NAME = "Company/Divisions";
        private const string DEVICE_VALUES_NODE_NAME = "Device Settings";

        private readonly Guid _instanceId;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage rpView;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgAppearance;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
        private DevExpress.XtraBars.SkinRibbonGalleryBarItem skinRibbonGalleryBarItem;
        private DevExpress.XtraBars.BarButtonItem customersBarButtonItem;
        private DevExpress.XtraBars.SkinDropDownButtonItem skinDropDownButtonItem;
        private DevExpress.XtraBars.SkinPaletteRibbonGalleryBarItem skinPaletteRibbonGalleryBarItem;
        private DevExpress.XtraBars.BarButtonItem bbiCreateDataProvider;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgManageDataProviders;
        private DevExpress.XtraBars.BarButtonItem bbiLinkDivision;
        private DevExpress.XtraBars.Navigation.AccordionControlElement mainAccordionGroup;
        private DevExpress.XtraLayout.LayoutControl lcRoot;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.SplitterItem splitterItem1;
        private System.Windows.Forms.BindingSource bindingSource1;
        private DevExpress.XtraBars.BarButtonItem bbiUnlinkDivision;
        private DevExpress.XtraBars.BarButtonItem bbiCreateFacility;
        private DevExpress.XtraBars.Ribbon.RibbonPage rpDataProvider;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgManageFacilties;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgDivisions;
        private DevExpress.XtraTreeList.TreeList treeList;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcName;
        private DevExpress.XtraBars.Navigation.NavigationFrame nfContent;
        private DevExpress.XtraBars.Navigation.NavigationPage npDefault;
        private DevExpress.XtraLayout.LayoutControlItem lciNavigation;
        private DevExpress.XtraBars.BarButtonItem bbiManageAddressBook;
        private DevExpress.XtraBars.BarButtonItem bbiManageContacts;
        private Placeholder placeholderControl;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgManageActivities;
        private DevExpress.XtraBars.BarButtonItem bbiCreateActivity;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgManageDevices;
        private DevExpress.XtraBars.BarButtonItem bbiCreateDevice;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgMangeTaxYears;
        private DevExpress.XtraBars.BarButtonItem bbiCreateTaxYear;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgPeriod;
        private DevExpress.XtraBars.BarButtonItem bbiCreateTaxPeriod;
        private DevExpress.XtraBars.BarButtonItem bbiDeleteDataProvider;
        private DevExpress.XtraBars.BarButtonItem bbiDeleteFacility;
        private DevExpress.XtraBars.BarButtonItem bbiDeleteActivity;
        private DevExpress.XtraBars.BarButtonItem bbiDeleteDevice;
        private DevExpress.XtraBars.BarButtonItem bbiDeletePeriod;
        private DevExpress.XtraBars.BarButtonItem bbiDeleteTaxYear;
        private DevExpress.XtraBars.BarButtonItem bbiRefreshTree;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgMisc;
        private DevExpress.XtraBars.BarButtonItem barButtonViewPDFSample;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgPDF;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgFuture;
        private DevExpress.XtraBars.Ribbon.RibbonPage rpEntity;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        /// <summary>
        /// Its editor is used as a checked combo box, which PopulateDA180Selection clears and
        /// refills for each year.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem DA180Selection;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit2;

        public CarbonxManagerControl()
        {
            InitializeComponent();
            // One HttpClient carries the instance token for every client below, so they all share
            // its connection and authentication settings.
            var httpClient = ConnectionUtils.BuildHttpClient(Program.InstanceToken, ConnectionUtils.CurrentServerUrl);
            _dataProviderClient = new CarbonXDataProviderClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _companyClient = new CarbonXCompanyClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _addressBookClient = new AddressBookClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _facilityClient = new CarbonXFacilityClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _referenceTableClient = new CarbonXReferenceTableClient(ConnectionUtils.CurrentServerUrl, httpClient)
            {
                JsonSerializerSettings = { TypeNameHandling = TypeNameHandling.Auto }
            };
            _contactsClient = new ContactsClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _activityClient = new CarbonXActivityClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _devicesClient = new CarbonXDeviceClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _yearsClient = new CarbonXYearClient(ConnectionUtils.CurrentServerUrl, httpClient);
            _periodsClient = new CarbonXPeriodClient(ConnectionUtils.CurrentServerUrl, httpClient);
            Text = "CarbonX Manager";
            // This runs after InitializeComponent because treeList must already exist. The default
            // nodes come before the reference-table nodes because those nodes are appended under
            // _referenceTablesNode.
            CreateDefaultNodes();
            CreateReferenceTablesNodes();
            _instanceId = Guid.NewGuid();
        }
        
        void PopulateDA180Selection(YearDto yearDto)
        {
            try
            {
                (DA180Selection.Edit as DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit).Items.Clear();
                // Gets the form list for the year's output choice. An ArgumentException here means
                // no forms are mapped for that choice, and the catch below handles it.
                var optionForms = DA180FormNameExtensions.GetDA180FormNamesForOutputChoice(yearDto.CarbonTaxOutputChoice);
                foreach (var form in optionForms)
                {
                    (DA180Selection.Edit as DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit).Items.Add(form, form.ToActualName(), CheckState.Checked, true);

                }
                
                // Sets the edit value to the comma-joined forms so the editor shows every added
                // item as selected, matching the Checked state given above.
                DA180Selection.EditValue = string.Join(",", optionForms);
            }
            catch (ArgumentException)
            {
                // The year from StartDate names the year in the message. The combo box has already
                // been cleared, so it stays empty.
                DevExpress.XtraEditors.XtraMessageBox.Show(
                    $"DA180 Forms for {yearDto.CarbonTaxOutputChoice} option on Year {yearDto.StartDate.Year} has not been specified yet");
            }
        }

        static void CreateOrUpdateChildNodes<TDtoBase>(IEnumerable<TDtoBase> childObjects, DevExpress.XtraTreeList.Nodes.TreeListNode parentNode, Action<TDtoBase, DevExpress.XtraTreeList.Nodes.TreeListNode> createOrUpdateChildNode)
            where TDtoBase : DtoBase

        {
            // Keeps the placeholder row and removes every child whose DTO Id is missing from
            // childObjects. For example, with children tagged Ids 1, 2 and 3 and childObjects
            // holding 1 and 3, only the node for Id 2 is removed. ToList copies the matches first
            // so the Nodes collection is not changed while it is being enumerated.
            foreach (var cn in parentNode.Nodes.Where(x => x.Tag.ToString() != NEW_NODE_TAG).Where(obj => childObjects.All(x => x.Id != ((DtoBase)obj.Tag).Id)).ToList()) //Remove any nodes for obsolete sites
            {
                cn.Remove();
            }

            // After pruning, the callback is called once for every current object, in list order,
            // to add a node or update an existing one.
            foreach (var childObject in childObjects)
            {
                createOrUpdateChildNode(childObject, parentNode);
            }
        }

        private void barButtonNavigation_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {

        }
        void CreateDefaultNodes()
        {
            // Root nodes are tagged with their own caption strings, which separates them from
            // DTO-tagged nodes.
            _dataProvidersNode = treeList.AppendNode(new object []{DATA_PROVIDERS_NODE_NAME}, null,DATA_PROVIDERS_NODE_NAME);
            _referenceTablesNode = treeList.AppendNode(new object[] { REFERENCE_TABLES_NODE_NAME}, null, REFERENCE_TABLES_NODE_NAME);
            
        }
 
        void CreateReferenceTablesNodes()
        {
            // Two parallel branches each get the same table types and years. Only the
            // CalculationLabel in the leaf tag differs between them.
            var sagersTablesNode = treeList.AppendNode(new object[] { "SAGERS" }, _referenceTablesNode);
            var carbonTaxsTablesNode = treeList.AppendNode(new object[] { "Carbon Tax" }, _referenceTablesNode);
            
            foreach (var tableType in Enums.GetMembers<ReferenceTable>())
            {
                // Table-type nodes show the enum's Description and are tagged with the enum value.
                var sagersNode = treeList.AppendNode(new object[]{tableType.AsString(EnumFormat.Description)}, sagersTablesNode, tableType.Value);
                var carbonTaxNode = treeList.AppendNode(new object[]{tableType.AsString(EnumFormat.Description)}, carbonTaxsTablesNode, tableType.Value);
                // Adds one leaf per year from 2019 up to and including four years after the
                // current year. The number of leaves per table type is therefore the current year
                // minus 2014, and the list grows each calendar year.
                for (var year = 2019; year < DateTime.Now.Year + 5; year++)
                {
                    // Each leaf tag bundles the year, the calculation label and the table type,
                    // which is enough to tell which table and year the leaf stands for.
                    treeList.AppendNode(new object[]{year.ToString()}, sagersNode, new ReferenceTableTag(year, CalculationLabel.Sagers, tableType.Value));
                    treeList.AppendNode(new object[]{year.ToString()}, carbonTaxNode, new ReferenceTableTag(year, CalculationLabel.CarbonTax, tableType.Value));
                }
            }
        }
        
        DevExpress.XtraTreeList.Nodes.TreeListNode CreateOrUpdateItemNode<TDto>(TDto dto, string itemName,
            DevExpress.XtraTreeList.Nodes.TreeListNode parentNode, Func<TDto,string> displayValue) where TDto : DtoBase
        {

            // An Id of 0 marks a DTO the server has not yet saved. It gets a placeholder row, and
            // the parent is expanded so the row is visible. The row is selected through
            // SelectNodeWithoutEvent rather than by setting the selection directly.
            if (dto.Id == 0)
            {
                var addingNode = treeList.AppendNode(new object[] {$"New {itemName}..."}, parentNode,NEW_NODE_TAG);
                parentNode.Expand();
                SelectNodeWithoutEvent(addingNode);
                return addingNode;
            }
            // Matches first by the Id of the DTO already bound to the node. Failing that, it
            // reuses the placeholder row, so a newly saved item takes over its "New ..." row
            // instead of getting a second node.
            var node = parentNode.Nodes.FirstOrDefault(x => // Find node that is already bound to DTO
                (x.Tag as TDto)?.Id == dto.Id) ?? parentNode.Nodes.FirstOrDefault(x => x.Tag.ToString() == NEW_NODE_TAG);
            if (node != null)
            {
                // Refreshes the caption and rebinds the Tag to the new DTO instance, so the Tag
                // holds the DTO passed in on the most recent call.
                node[0] = displayValue(dto);
                node.Tag = dto;
                return node;
            }

            // A DTO with no matching node and no placeholder gets a new child appended at the end
            // of the parent.
            return treeList.AppendNode(new object[] { displayValue(dto)}, parentNode, dto); //Not found, create a new one
            
        }
 
        DevExpress.XtraTreeList.Nodes.TreeListNode CreateOrUpdateContainerNode<TDto>(DevExpress.XtraTreeList.Nodes.TreeListNode parentNode, TDto dto, string name)
        {

            // Finds the container by its caption in the first cell. SingleOrDefault throws if two
            // siblings share that caption. The DTO becomes the Tag only when a new node is
            // created, and an existing container keeps its current Tag.
            var containerNode = parentNode.Nodes.SingleOrDefault(x => (string)x[0] == name ) ??
                                               treeList.AppendNode(new object[] { name }, parentNode, dto); //Not found, create a new one

            return containerNode;
        }
    
    }
}
