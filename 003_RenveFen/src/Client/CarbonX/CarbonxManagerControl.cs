/*
 * Drives a DevExpress tree-and-ribbon screen for CarbonX data. The constructor builds one
 * authenticated HttpClient, gives it to a web API client for each CarbonX resource, and then fills
 * the tree with two root nodes and a fixed reference-table hierarchy. Each node's Tag carries a
 * typed object (TagWithTooltip, ReferenceTableTag, YearDto, a DtoBase or a plain string). The
 * tooltip handler and the child-node sync helper both branch on that Tag. Every method except the
 * constructor wraps its body in the same trace pattern: a trace on enter, a trace on leave with
 * timestamps, and an exception that is logged and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using EnumsNET;
using Newtonsoft.Json;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Objects;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using Timer = System.Windows.Forms.Timer;

namespace RenveFen.Client.CarbonX
{
	public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
	{
		/// <summary>
		/// Static expression-bodied property that forwards to the tracer, so the static
		/// CreateOrUpdateChildNodes can also log through it.
		/// </summary>
		private static LoggerAdapter _logger => CarbonxManagerControlTracer;

		/// <summary>
		/// All ten clients are assigned once in the constructor and share the same HttpClient and
		/// server URL.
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

		private readonly ToolTipController _toolTipController;

		/// <summary>
		/// Root nodes set by CreateDefaultNodes; CreateReferenceTablesNodes appends under
		/// _referenceTablesNode, so it must run afterwards.
		/// </summary>
		private TreeListNode _dataProvidersNode, _referenceTablesNode;

		private const string DATA_PROVIDER_ENTITIES_NODE_NAME = "Linked Company/Divisions";
		private const string DATA_PROVIDERS_NODE_NAME = "Data Providers";
		private const string REFERENCE_TABLES_NODE_NAME = "Reference Tables";
		private bool _ignoreSelectionChange = false;

		public CarbonxManagerControl()
		{
			// The handler decides what to show by hit-testing treeList, so it only gives results
			// once InitializeComponent has created the tree.
			_toolTipController = new ToolTipController();
			_toolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;

			InitializeComponent();

			// Built from the instance token and current server URL; passing the same instance to
			// every client means each request carries the same connection settings.
			var httpClient = Utilities.ConnectionUtils.BuildHttpClient(Program.InstanceToken, Utilities.ConnectionUtils.CurrentServerUrl);
			_dataProviderClient = new CarbonXDataProviderClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_companyClient = new CarbonXCompanyClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_addressBookClient = new AddressBookClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_facilityClient = new CarbonXFacilityClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			// With TypeNameHandling.Auto, Newtonsoft writes and reads "$type" metadata whenever
			// the runtime type differs from the declared type. This lets polymorphic
			// reference-table payloads deserialize into their concrete classes. It applies only to
			// this client.
			_referenceTableClient = new CarbonXReferenceTableClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient)
			{
				JsonSerializerSettings =
				{
					TypeNameHandling = TypeNameHandling.Auto
				}
			};
			_contactsClient = new ContactsClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_activityClient = new CarbonXActivityClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_devicesClient = new CarbonXDeviceClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_yearsClient = new CarbonXYearClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);
			_periodsClient = new CarbonXPeriodClient(Utilities.ConnectionUtils.CurrentServerUrl, httpClient);

			Text = "CarbonX Manager";

			// add default nodes
			CreateDefaultNodes();

			// add Reference tables
			CreateReferenceTablesNodes();
			// Assigned last, so it is unique per control instance, unlike the static fields
			// further down, which all instances share.
			_instanceId = Guid.NewGuid();
		}

		/// <summary>
		/// Supplies a tooltip only when no other source has set e.Info. It hit-tests the node under
		/// the mouse. A non-blank TagWithTooltip message wins; failing that, a YearDto tag with
		/// HasOutOfDateValues gets a fixed warning. Any other node leaves e.Info null, so no
		/// tooltip appears.
		/// </summary>
		private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			const string methodName = "ToolTipController_GetActiveObjectInfo(Object, ToolTipControllerGetActiveObjectInfoEventArgs)";
			var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
			var paramNames = new[] { "sender", "e" };
			var paramValues = new object[] { sender, e };
			// Stays 0 when the enter trace is skipped, so a later leave trace then measures from
			// timestamp 0 rather than from the real start.
			long methodStart = 0;
			if (_logger.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
			{
				_logger.TraceEnter(methodName, traceConfig, paramNames, paramValues);
				methodStart = Stopwatch.GetTimestamp();
			}
			try
			{
				if (e.Info == null)
				{
					var info = treeList.CalcHitInfo(e.ControlMousePosition);
					if (info.Node != null)
					{
						if (info.Node.Tag is TagWithTooltip tag && !string.IsNullOrWhiteSpace(tag.TooltipMessage))
						{
							e.Info = new ToolTipControlInfo(info.Node, tag.TooltipMessage ?? "");
						}
					}

					// Checked only after the TagWithTooltip branch, so a node whose tag has a
					// message never shows the out-of-date warning.
					if (e.Info == null && info.Node != null)
					{
						if (info.Node.Tag is YearDto yearDto && yearDto.HasOutOfDateValues)
						{
							e.Info = new ToolTipControlInfo(info.Node, "There are outdated reference table values selected. Please update your selection");
						}
					}
				}
			}
			catch (Exception ex)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { ex };
				if (_logger.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
				{
					_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				// A bare throw keeps the original stack trace; the leave trace above has already
				// recorded the exception.
				throw;
			}
			// Reached only on normal completion, because the catch block always rethrows.
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Replaces the ribbon's checked combo items with the DA180 forms that the year's
		/// CarbonTaxOutputChoice makes mandatory. Each form is added as Checked and enabled, keyed
		/// by its name and shown by ToActualName(). EditValue is then set to the comma-joined
		/// names, so for forms A and B it becomes "A,B" and both show as ticked. An
		/// ArgumentException raised while listing the forms is handled by a message box and is not
		/// rethrown.
		/// </summary>
		private void PopulateDA180Selection(YearDto yearDto)
		{
			const string methodName = "PopulateDA180Selection(YearDto)";
			var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
			var paramNames = new[] { "yearDto" };
			var paramValues = new object[] { yearDto };
			long methodStart = 0;
			if (_logger.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
			{
				_logger.TraceEnter(methodName, traceConfig, paramNames, paramValues);
				methodStart = Stopwatch.GetTimestamp();
			}
			try
			{
				// add the list of DA180 forms to be checked or not
				try
				{
					(DA180Selection.Edit as RepositoryItemCheckedComboBoxEdit).Items.Clear();
					// Items were already cleared above, so if this call throws, the combo is left
					// empty while the message box is shown.
					var mandatoryForms = yearDto.CarbonTaxOutputChoice.GetDA180FormNamesForOutputChoice();
					foreach (var formName in mandatoryForms)
					{
						(DA180Selection.Edit as RepositoryItemCheckedComboBoxEdit).Items.Add(formName, formName.ToActualName(), CheckState.Checked, true);
					}
					DA180Selection.EditValue = string.Join(",", mandatoryForms);
				}
				catch (ArgumentException)
				{
					// Reports the output choice and the year of StartDate so the user can see
					// which combination has no forms defined.
					XtraMessageBox.Show(string.Format("DA180 Forms for {0} option on Year {1} has not been specified yet", yearDto.CarbonTaxOutputChoice, yearDto.StartDate.Year));
				}
			}
			catch (Exception ex)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { ex };
				if (_logger.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
				{
					_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Reconciles a parent's children with a fresh list of DTOs. Child nodes whose DtoBase Id
		/// is not in childObjects are removed, but any node whose Tag.ToString() equals
		/// NEW_NODE_TAG is kept. The callback then runs for every object and must update an
		/// existing node or add a new one. Example: children with Ids 1, 2 and 3 plus a new node,
		/// and childObjects with Ids 2 and 4, leave 2 and the new node, then call the callback for
		/// 2 and 4.
		/// </summary>
		private static void CreateOrUpdateChildNodes<TDtoBase>(IEnumerable<TDtoBase> childObjects, TreeListNode parentNode, Action<TDtoBase, TreeListNode> createOrUpdateChildNode)
			where TDtoBase : DtoBase
		{
			const string methodName = "CreateOrUpdateChildNodes(IEnumerable`1, TreeListNode, Action`2)";
			var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
			var paramNames = new[] { "childObjects", "parentNode", "createOrUpdateChildNode" };
			var paramValues = new object[] { childObjects, parentNode, createOrUpdateChildNode };
			long methodStart = 0;
			if (_logger.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
			{
				_logger.TraceEnter(methodName, traceConfig, paramNames, paramValues);
				methodStart = Stopwatch.GetTimestamp();
			}
			try
			{
				var childObjectsList = childObjects;

				// Every child Tag must be non-null, and every non-new Tag must be a DtoBase;
				// otherwise ToString or the cast throws. childObjects is enumerated again for each
				// child node and once more in the loop below, so a lazy sequence runs several
				// times.
				var nodesToDelete = parentNode.Nodes
					.Where(x => x.Tag.ToString() != NEW_NODE_TAG) // leave new nodes alone
					.Where(x => !childObjectsList.Select(y => y.Id).Contains(((DtoBase)x.Tag).Id))
					.ToList();
				// ToList above takes a snapshot first, so removing nodes does not change the
				// collection while it is being enumerated.
				foreach (var nodeToDelete in nodesToDelete)
				{
					nodeToDelete.Remove();
				}

				foreach (var childObject in childObjects)
				{
					createOrUpdateChildNode(childObject, parentNode);
				}
			}
			catch (Exception ex)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { ex };
				if (_logger.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
				{
					_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), null, null);
			}
		}

		private void barButtonNavigation_ItemClick(object sender, ItemClickEventArgs e)
		{
			const string methodName = "barButtonNavigation_ItemClick(Object, ItemClickEventArgs)";
			var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
			var paramNames = new[] { "sender", "e" };
			var paramValues = new object[] { sender, e };
			long methodStart = 0;
			if (_logger.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
			{
				_logger.TraceEnter(methodName, traceConfig, paramNames, paramValues);
				methodStart = Stopwatch.GetTimestamp();
			}
			try
			{
			}
			catch (Exception ex)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { ex };
				if (_logger.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
				{
					_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}

				throw;
			}
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Appends the two root nodes with a null parent and uses their display names as string
		/// tags.
		/// </summary>
		private void CreateDefaultNodes()
		{
			const string methodName = "CreateDefaultNodes()";
			var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
			long methodStart = 0;
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceEnter(methodName, traceConfig, null, null);
				methodStart = Stopwatch.GetTimestamp();
			}

			try
			{
				_dataProvidersNode = treeList.AppendNode(new object[] { DATA_PROVIDERS_NODE_NAME }, null, DATA_PROVIDERS_NODE_NAME);
				_referenceTablesNode = treeList.AppendNode(new object[] { REFERENCE_TABLES_NODE_NAME }, null, REFERENCE_TABLES_NODE_NAME);
			}
			catch (Exception ex)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { ex };
				if (_logger.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
				{
					_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Builds two section nodes under Reference Tables, each tagged with a tooltip message that
		/// the tooltip handler shows. Under each section it adds one group per ReferenceTable enum
		/// member, labelled with the member's Description and tagged with its value. Under each
		/// group it adds one year node, tagged with a ReferenceTableTag that pairs the year with
		/// its section's CalculationLabel and the enum value.
		/// </summary>
		private void CreateReferenceTablesNodes()
		{
			const string methodName = "CreateReferenceTablesNodes()";
			var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
			long methodStart = 0;
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceEnter(methodName, traceConfig, null, null);
				methodStart = Stopwatch.GetTimestamp();
			}

			try
			{
				var section4_1 = treeList.AppendNode(new object[] { "Section 4(1)" }, _referenceTablesNode, new TagWithTooltip("DFFE Methodological Guidelines Tables"));
				var section4_2 = treeList.AppendNode(new object[] { "Section 4(2)" }, _referenceTablesNode, new TagWithTooltip("Carbon Tax Act Tables"));

				foreach (var referenceTableEnum in Enums.GetMembers<ReferenceTable>())
				{
					var section4_1Group = treeList.AppendNode(new object[] { referenceTableEnum.AsString(EnumFormat.Description) }, section4_1, referenceTableEnum.Value);
					var section4_2Group = treeList.AppendNode(new object[] { referenceTableEnum.AsString(EnumFormat.Description) }, section4_2, referenceTableEnum.Value);

					// The upper bound is exclusive, so each group gets (current year − 2019) + 5
					// year nodes, ending four years ahead. The set is fixed when the control is
					// constructed.
					for (var year = 2019; year < (DateTime.Now.Year + 5); year++)
					{
						treeList.AppendNode(new object[] { year.ToString() }, section4_1Group, new ReferenceTableTag(year, CalculationLabel.DFFE_Methodological_Guidelines_Table, referenceTableEnum.Value));
						treeList.AppendNode(new object[] { year.ToString() }, section4_2Group, new ReferenceTableTag(year, CalculationLabel.Carbon_Tax_Act_Table, referenceTableEnum.Value));
					}
				}
			}
			catch (Exception ex)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { ex };
				if (_logger.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
				{
					_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (_logger.ShouldTrace(methodName, traceConfig, null, null))
			{
				_logger.TraceLeave(methodName, traceConfig, methodStart, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Compared against Tag.ToString() in CreateOrUpdateChildNodes, so the sync keeps nodes
		/// tagged with this string instead of removing them.
		/// </summary>
		private const string NEW_NODE_TAG = "NewNode";
		private const string ENTITY_FACILITIES_NODE_NAME = "Entity Facilities";
		private const string ENTITY_YEARS_NODE_NAME = "Entity Carbon Calculations";
		private const string ALL_FACILITIES_NODE_NAME = "All Facilities";
		private const string FACILITY_ACTIVITIES_NODE_NAME = "Activities";
		private const string ACTIVITY_DEVICES_NODE_NAME = "Devices";
		private const string DATA_PROVIDER_YEARS_NODE_NAME = "Tax Years";
		private const string YEARS_PERIODS_NODE_NAME = "Calculation Periods";
		private const string YEARS_ENTITIES_NODE_NAME = "Company/Divisions";
		private const string DEVICE_VALUES_NODE_NAME = "Device Settings";
		/// <summary>
		/// Static, so its value is shared by every CarbonxManagerControl instance, not held per
		/// control.
		/// </summary>
		private static bool _refreshed = false;
		private static string _previousNodeDescription;

		private readonly Guid _instanceId;

		private IContainer components;
		private RibbonControl ribbonControl;
		private RibbonPage rpView;
		private RibbonPageGroup rpgAppearance;
		private RibbonStatusBar ribbonStatusBar;
		private SkinRibbonGalleryBarItem skinRibbonGalleryBarItem;
		private BarButtonItem customersBarButtonItem;
		private SkinDropDownButtonItem skinDropDownButtonItem;
		private SkinPaletteRibbonGalleryBarItem skinPaletteRibbonGalleryBarItem;
		private BarButtonItem bbiCreateDataProvider;
		private RibbonPageGroup rpgManageDataProviders;
		private BarButtonItem bbiLinkDivision;
		private AccordionControlElement mainAccordionGroup;
		private LayoutControl lcRoot;
		private LayoutControlGroup Root;
		private SplitterItem splitterItem1;
		private BindingSource bindingSource1;
		private BarButtonItem bbiUnlinkDivision;
		private BarButtonItem bbiCreateFacility;
		private RibbonPage rpDataProvider;
		private RibbonPageGroup rpgManageFacilties;
		private RibbonPageGroup rpgDivisions;
		/// <summary>
		/// Hosts every node created here and is the hit-test target for the tooltip handler.
		/// </summary>
		private TreeList treeList;
		private LayoutControlItem layoutControlItem5;
		private TreeListColumn tlcName;
		private NavigationFrame nfContent;
		private NavigationPage npDefault;
		private LayoutControlItem lciNavigation;
		private BarButtonItem bbiManageAddressBook;
		private BarButtonItem bbiManageContacts;
		private Placeholder placeholderControl;
		private RibbonPageGroup rpgManageActivities;
		private BarButtonItem bbiCreateActivity;
		private RibbonPageGroup rpgManageDevices;
		private BarButtonItem bbiCreateDevice;
		private RibbonPageGroup rpgMangeTaxYears;
		private BarButtonItem bbiCreateTaxYear;
		private RibbonPageGroup rpgPeriod;
		private BarButtonItem bbiCreateTaxPeriod;
		private BarButtonItem bbiDeleteDataProvider;
		private BarButtonItem bbiDeleteFacility;
		private BarButtonItem bbiDeleteActivity;
		private BarButtonItem bbiDeleteDevice;
		private BarButtonItem bbiDeletePeriod;
		private BarButtonItem bbiDeleteTaxYear;
		private BarButtonItem bbiRefreshTree;
		private RibbonPageGroup rpgMisc;
		private BarButtonItem barButtonViewPDFSample;
		private RibbonPageGroup rpgPDF;
		private BarButtonItem barButtonItem1;
		private RibbonPageGroup rpgFuture;
		private RibbonPage rpEntity;
		private RibbonPageGroup ribbonPageGroup1;
		private BarButtonItem barButtonItem2;
		private BarButtonItem barButtonItem3;
		/// <summary>
		/// PopulateDA180Selection casts this item's Edit to RepositoryItemCheckedComboBoxEdit; with
		/// another repository type, the as-cast yields null and the item calls there throw.
		/// </summary>
		private BarEditItem DA180Selection;
		private RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit1;
		private RepositoryItemComboBox repositoryItemComboBox1;
		private RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit2;
	}
}
