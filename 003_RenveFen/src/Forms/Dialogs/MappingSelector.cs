/*
 * Shows a dialog that lists the workbook cells that can be mapped for one calculation and records
 * the row the user picks. Each row shows how often the cell is already mapped, whether it is
 * invalid, its value and any lookup details. A caller first sets CurrentCalculationType,
 * CurrentCalculationID and CurrentMappings. LoadData then posts to the server for the
 * mappable-cell XML and parses it into CurrentCells, and PopulateList turns each cell into a list
 * row whose Tag carries that cell. DoSelect reads the chosen row back into SelectedCell and
 * SelectedWorkbookTopLeftCell. Every member wraps its body in the same pattern: entry and exit are
 * traced through the static logger when ShouldTrace allows, and exceptions are traced and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Utilities;
using RenveFen.Logic;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;
using System.ComponentModel;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Forms.Base;
using System.IO;

namespace RenveFen.Forms.Dialogs
{
	public partial class MappingSelector : SelectorBaseForm
	{
		/// <summary>
		/// Backing fields for the traced properties below; each property accessor reads or writes
		/// exactly one of them.
		/// </summary>
		private int currentCompanyID;
		private string currentCalculationType;
		private int currentCalculationID;
		/// <summary>
		/// Holds the mappings handed in by the caller; PopulateList compares each mapping's
		/// WorksheetRow against every cell ID.
		/// </summary>
		private List<WorksheetMapping> currentMappings;
		private bool navigateOnly;
		/// <summary>
		/// Assigned only through the private setter of SelectedCell, which DoSelect calls.
		/// </summary>
		private WorksheetCell selectedCell;

		/// <summary>
		/// A stored value wrapped in the tracing pattern; the getter and setter do nothing but read
		/// or write currentCompanyID.
		/// </summary>
		public int CurrentCompanyID
		{
			get
			{
				// Property accessors trace at level 3 while the dialog's methods use level 2; this
				// one pair is passed to every ShouldTrace, TraceEnter and TraceLeave call in the
				// accessor.
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				// Stays 0 when entry tracing is off. A later TraceLeave can still run, because
				// ShouldTrace is asked again with different arguments, and then receives 0 as its
				// start timestamp.
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("get_CurrentCompanyID()", traceParameters))
				{
					logger.TraceEnter("get_CurrentCompanyID()", traceParameters);
					// Taken after TraceEnter returns, so the time spent writing the entry trace is
					// not part of the measured span.
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				int returnValue;
				// The try guards only a field read, but it keeps the shape shared by every member:
				// a failure is traced under the name $exception and then rethrown.
				try
				{
					returnValue = this.currentCompanyID;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					// ShouldTrace is asked again with the exception attached, so the exception can
					// be logged even when the entry was not.
					if (logger.ShouldTrace("get_CurrentCompanyID()", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("get_CurrentCompanyID()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					// A bare throw keeps the original stack trace for the caller.
					throw;
				}
				// A null name marks this entry as the return value rather than a named parameter.
				var returnNames = new string[] { null };
				var returnValues = new object[] { returnValue };
				if (logger.ShouldTrace("get_CurrentCompanyID()", traceParameters, returnNames, returnValues))
				{
					logger.TraceLeave("get_CurrentCompanyID()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
				}
				return returnValue;
			}
			set
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				// The new value is passed as a named argument, so the setter's trace records what
				// was assigned.
				if (logger.ShouldTrace("set_CurrentCompanyID(Int32)", traceParameters, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_CurrentCompanyID(Int32)", traceParameters, new string[] { "value" }, new object[] { value });
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					this.currentCompanyID = value;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("set_CurrentCompanyID(Int32)", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("set_CurrentCompanyID(Int32)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				// The leave trace carries no return values because a setter returns nothing.
				if (logger.ShouldTrace("set_CurrentCompanyID(Int32)", traceParameters))
				{
					logger.TraceLeave("set_CurrentCompanyID(Int32)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
				}
			}

		}

		/// <summary>
		/// Sent to the server as CalculationType when LoadData requests the cell list.
		/// </summary>
		public string CurrentCalculationType
		{
			get
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("get_CurrentCalculationType()", traceParameters))
				{
					logger.TraceEnter("get_CurrentCalculationType()", traceParameters);
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string returnValue;
				try
				{
					returnValue = this.currentCalculationType;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("get_CurrentCalculationType()", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("get_CurrentCalculationType()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnValues = new object[] { returnValue };
				if (logger.ShouldTrace("get_CurrentCalculationType()", traceParameters, returnNames, returnValues))
				{
					logger.TraceLeave("get_CurrentCalculationType()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
				}
				return returnValue;
			}
			set
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("set_CurrentCalculationType(String)", traceParameters, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_CurrentCalculationType(String)", traceParameters, new string[] { "value" }, new object[] { value });
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					this.currentCalculationType = value;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("set_CurrentCalculationType(String)", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("set_CurrentCalculationType(String)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				if (logger.ShouldTrace("set_CurrentCalculationType(String)", traceParameters))
				{
					logger.TraceLeave("set_CurrentCalculationType(String)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
				}
			}
		}

		/// <summary>
		/// Read twice in LoadData: once to ask WorkbookManager whether the workbook has unsaved
		/// changes, and once as the CalculationID posted to the server.
		/// </summary>
		public int CurrentCalculationID
		{
			get
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("get_CurrentCalculationID()", traceParameters))
				{
					logger.TraceEnter("get_CurrentCalculationID()", traceParameters);
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				int returnValue;
				try
				{
					returnValue = this.currentCalculationID;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("get_CurrentCalculationID()", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("get_CurrentCalculationID()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnValues = new object[] { returnValue };
				if (logger.ShouldTrace("get_CurrentCalculationID()", traceParameters, returnNames, returnValues))
				{
					logger.TraceLeave("get_CurrentCalculationID()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
				}
				return returnValue;
			}
			set
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("set_CurrentCalculationID(Int32)", traceParameters, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_CurrentCalculationID(Int32)", traceParameters, new string[] { "value" }, new object[] { value });
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					this.currentCalculationID = value;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("set_CurrentCalculationID(Int32)", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("set_CurrentCalculationID(Int32)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				if (logger.ShouldTrace("set_CurrentCalculationID(Int32)", traceParameters))
				{
					logger.TraceLeave("set_CurrentCalculationID(Int32)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
				}
			}
		}

		/// <summary>
		/// Cells parsed from the server XML in LoadData. PopulateList builds one list row per
		/// entry, so LoadData must have run before it.
		/// </summary>
		List<WorksheetCell> CurrentCells;
		public int WorkbookCalcID;

		/// <summary>
		/// Has a public setter but a private getter, so callers can hand mappings in but cannot
		/// read them back.
		/// </summary>
		public List<WorksheetMapping> CurrentMappings
		{
			private get
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("get_CurrentMappings()", traceParameters))
				{
					logger.TraceEnter("get_CurrentMappings()", traceParameters);
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				List<WorksheetMapping> returnValue;
				try
				{
					returnValue = this.currentMappings;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("get_CurrentMappings()", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("get_CurrentMappings()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnValues = new object[] { returnValue };
				if (logger.ShouldTrace("get_CurrentMappings()", traceParameters, returnNames, returnValues))
				{
					logger.TraceLeave("get_CurrentMappings()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
				}
				return returnValue;
			}
			set
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("set_CurrentMappings(List`1)", traceParameters, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_CurrentMappings(List`1)", traceParameters, new string[] { "value" }, new object[] { value });
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					this.currentMappings = value;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("set_CurrentMappings(List`1)", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("set_CurrentMappings(List`1)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				if (logger.ShouldTrace("set_CurrentMappings(List`1)", traceParameters))
				{
					logger.TraceLeave("set_CurrentMappings(List`1)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
				}
			}
		}

		/// <summary>
		/// Write-only from outside the class; lvItems_SelectedIndexChanged reads it when deciding
		/// how to enable the Select button.
		/// </summary>
		public bool NavigateOnly
		{
			private get
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("get_NavigateOnly()", traceParameters))
				{
					logger.TraceEnter("get_NavigateOnly()", traceParameters);
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				bool returnValue;
				try
				{
					returnValue = this.navigateOnly;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("get_NavigateOnly()", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("get_NavigateOnly()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnValues = new object[] { returnValue };
				if (logger.ShouldTrace("get_NavigateOnly()", traceParameters, returnNames, returnValues))
				{
					logger.TraceLeave("get_NavigateOnly()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
				}
				return returnValue;
			}
			set
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("set_NavigateOnly(Boolean)", traceParameters, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_NavigateOnly(Boolean)", traceParameters, new string[] { "value" }, new object[] { value });
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					this.navigateOnly = value;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("set_NavigateOnly(Boolean)", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("set_NavigateOnly(Boolean)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				if (logger.ShouldTrace("set_NavigateOnly(Boolean)", traceParameters))
				{
					logger.TraceLeave("set_NavigateOnly(Boolean)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
				}
			}
		}

		/// <summary>
		/// Callers can read it after the dialog closes. Only DoSelect assigns it, and it keeps its
		/// default null until a row has been chosen.
		/// </summary>
		public WorksheetCell SelectedCell
		{
			get
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("get_SelectedCell()", traceParameters))
				{
					logger.TraceEnter("get_SelectedCell()", traceParameters);
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				WorksheetCell returnValue;
				try
				{
					returnValue = this.selectedCell;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("get_SelectedCell()", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("get_SelectedCell()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				var returnNames = new string[] { null };
				var returnValues = new object[] { returnValue };
				if (logger.ShouldTrace("get_SelectedCell()", traceParameters, returnNames, returnValues))
				{
					logger.TraceLeave("get_SelectedCell()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
				}
				return returnValue;
			}
			private set
			{
				var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") };
				var traceTimestamp = default(long);
				if (logger.ShouldTrace("set_SelectedCell(WorksheetCell)", traceParameters, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_SelectedCell(WorksheetCell)", traceParameters, new string[] { "value" }, new object[] { value });
					traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					this.selectedCell = value;
				}
				catch (Exception exception)
				{
					var exceptionNames = new string[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (logger.ShouldTrace("set_SelectedCell(WorksheetCell)", traceParameters, exceptionNames, exceptionValues))
					{
						logger.TraceLeave("set_SelectedCell(WorksheetCell)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					}
					throw;
				}
				if (logger.ShouldTrace("set_SelectedCell(WorksheetCell)", traceParameters))
				{
					logger.TraceLeave("set_SelectedCell(WorksheetCell)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
				}
			}
		}

		/// <summary>
		/// One static logger shared by all instances; its ShouldTrace checks decide whether each
		/// member's trace calls run at all.
		/// </summary>
		private static LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(MappingSelector));

		/// <summary>
		/// Empty until DoSelect fills it with the chosen cell's sheet location followed by the
		/// fixed suffix !A1.
		/// </summary>
		public string SelectedWorkbookTopLeftCell = "";

		public MappingSelector() : base()
		{
			// InitializeComponent, at the end of this class, adds the extra columns, image list
			// and status labels on top of the controls the base form provides.
			this.InitializeComponent();
		}

		protected override void LoadData()
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("LoadData()", traceParameters))
			{
				logger.TraceEnter("LoadData()", traceParameters);
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// Exactly one of the two status labels ends up visible, chosen by whether the
				// workbook for this calculation has unsaved changes.
				if (WorkbookManager.IsWorkbookModified(CurrentCalculationID))
				{
					lblWorkbookWarning.Visible = true;
					labelControlWBOk.Visible = false;
				}
				else
				{
					lblWorkbookWarning.Visible = false;
					labelControlWBOk.Visible = true;
				}
				// The server returns the mappable cells as an XML string; the two posted keys are
				// the calculation type and ID the caller set.
				var data = Utils.ServerPostCall<string>("Workbook/GetWorkbookMappableCellListXML", new Dictionary<string, object>() { { "CalculationType", CurrentCalculationType}, { "CalculationID", CurrentCalculationID } });

				// The string is wrapped in a reader so that XPathDocument can parse it in memory;
				// the navigator then gives XmlHelpers the document to search.
				var reader = new StringReader(data);
				var doc = new XPathDocument(reader);
				var navigator = doc.CreateNavigator();

				// Each element named wcl becomes one WorksheetCell. The result replaces any
				// earlier list, so a reload drops cells from the previous load.
				this.CurrentCells = XmlHelpers.ParseAndCreateListFromXML<WorksheetCell>(navigator, "wcl");

				// Runs only after the new cells are stored. An exception from the server call or
				// from parsing skips this step and reaches the caller after being traced.
				base.LoadData();
			}
			catch (Exception exception)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (logger.ShouldTrace("LoadData()", traceParameters, exceptionNames, exceptionValues))
				{
					logger.TraceLeave("LoadData()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (logger.ShouldTrace("LoadData()", traceParameters))
			{
				logger.TraceLeave("LoadData()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		protected override void PopulateList()
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("PopulateList()", traceParameters))
			{
				logger.TraceEnter("PopulateList()", traceParameters);
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// Create the mappings list if it has not been set
				if(this.CurrentMappings == null)
				{
					this.CurrentMappings = new List<WorksheetMapping>();
				}

				// Clearing first means a second call rebuilds the rows instead of appending
				// duplicates.
				this.lvItems.Items.Clear();
				foreach (WorksheetCell wsCell in this.CurrentCells)
				{
					bool isMapped = false;
					int mapCount = 0;

					// Counts every mapping whose WorksheetRow equals this cell's ID, duplicates
					// included. For example, two such mappings make the Mapped text x 2, and none
					// leaves it empty.
					foreach (var mapping in this.CurrentMappings)
						if (mapping.WorksheetRow == wsCell.ID)
						{
							isMapped = true;
							mapCount++;
						}

					// The Tag holds a one-element list rather than the cell itself; DoSelect casts
					// it back and takes element 0.
					var wbCellList = new List<WorksheetCell>();
					wbCellList.Add(wsCell);
					var listItem = new ListViewItem();

					// With a location name the text reads name (location): a cell named Total at
					// location L shows Total (L). Otherwise only the sheet location is shown.
					if (!String.IsNullOrEmpty(wsCell.LocationName))
						listItem.Text = wsCell.LocationName + " (" + wsCell.SheetLocation + ")";
					else
						listItem.Text = wsCell.SheetLocation;

					// Sub-items are added in column order after the row text: mapped count,
					// invalid flag and value, plus two more for lookup cells.
					if (isMapped)
						listItem.SubItems.Add("x " + mapCount.ToString());
					else
						listItem.SubItems.Add(String.Empty);

					if (wsCell.IsInvalid)
						listItem.SubItems.Add("Yes");
					else
						listItem.SubItems.Add(String.Empty);
					
					// Formatted with two decimals in the current culture, so 1234.5 shows as
					// 1234.50.
					listItem.SubItems.Add(wsCell.Value.ToString("0.00"));
					listItem.Tag = wbCellList;
					// Index 0 is the mapped-cell icon in the image list built by
					// InitializeComponent; lookup cells switch to index 3, the lookup icon.
					listItem.ImageIndex = 0;

					// Metadata is read as '|'-separated fields: a tag starting with lookup, then a
					// key, a label and the found value. Fields 1 to 3 are read, so a lookup entry
					// needs at least four fields.
					if (wsCell.Metadata.StartsWith("lookup"))
					{
						listItem.ImageIndex = 3;
						string[] Vals = wsCell.Metadata.Split('|');
						string LookupMD1 = Vals[1];	// Lookup key
						string LookupMD2 = Vals[2];

						// An empty label falls back to Sum: . For example, lookup|K1||42 gives K1
						// as the key and Sum:  [42] as the next column text.
						if (LookupMD2.Length == 0)
						{
							LookupMD2 = "Sum: ";
						}

						string LookupMD3 = Vals[3];	// Actual value it got

						listItem.SubItems.Add(LookupMD1);
						listItem.SubItems.Add(LookupMD2 + " [" + LookupMD3 + "]");

						// A found value containing Not, such as Not found, colours the row light
						// salmon; any other value gives light yellow. The match is case-sensitive.
						if (!LookupMD3.Contains("Not"))
						{
							listItem.BackColor = System.Drawing.Color.LightYellow;
						}
						else
						{
							listItem.BackColor = System.Drawing.Color.LightSalmon;
						}
					}

					this.lvItems.Items.Add(listItem);
				}

				// Runs after every row has been added to the list.
				base.PopulateList();
			}
			catch (Exception exception)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (logger.ShouldTrace("PopulateList()", traceParameters, exceptionNames, exceptionValues))
				{
					logger.TraceLeave("PopulateList()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (logger.ShouldTrace("PopulateList()", traceParameters))
			{
				logger.TraceLeave("PopulateList()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		/// <summary>
		/// Acts only when a row is selected. It stores the cell from that row's Tag and its
		/// top-left address, then lets the base class finish the selection. With nothing selected
		/// it returns without calling the base.
		/// </summary>
		protected override void DoSelect()
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("DoSelect()", traceParameters))
			{
				logger.TraceEnter("DoSelect()", traceParameters);
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				if(this.lvItems.SelectedItems.Count > 0)
				{
					var item = this.lvItems.SelectedItems[0];
					var show = NavigateOnly;
					var args = (List<WorksheetCell>)lvItems.SelectedItems[0].Tag;
					// For a cell whose SheetLocation is Recon, the address becomes Recon!A1.
					this.SelectedWorkbookTopLeftCell = args[0].SheetLocation + "!A1";
					// Set before base.DoSelect, so the chosen cell is already in place when the
					// base selection step runs.
					this.SelectedCell = args[0];
					base.DoSelect();
				}
			}
			catch (Exception exception)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (logger.ShouldTrace("DoSelect()", traceParameters, exceptionNames, exceptionValues))
				{
					logger.TraceLeave("DoSelect()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (logger.ShouldTrace("DoSelect()", traceParameters))
			{
				logger.TraceLeave("DoSelect()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		/// <summary>
		/// Errors in the body go to Program.HandleError with medium severity and are not rethrown.
		/// The outer trace catch therefore sees only exceptions that come from that reporting call
		/// itself.
		/// </summary>
		private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("lvItems_SelectedIndexChanged(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e }))
			{
				logger.TraceEnter("lvItems_SelectedIndexChanged(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e });
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				try
				{
					// With no row selected, the Select button keeps whatever enabled state it
					// already had.
					if (lvItems.SelectedItems.Count > 0)
					{
						if (NavigateOnly)
						{
							btnSelect.Enabled = true;
						}
						else
						{
							// SubItems[1] is the Mapped column text, which PopulateList leaves
							// empty for cells with no mappings.
							if (String.IsNullOrEmpty(lvItems.SelectedItems[0].SubItems[1].Text))
								btnSelect.Enabled = true;
							else
								btnSelect.Enabled = true;
						}
					}
				}
				catch (Exception x)
				{
					Program.HandleError(x, Program.Severity.Medium, null);
				}
			}
			catch (Exception exception)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (logger.ShouldTrace("lvItems_SelectedIndexChanged(Object, EventArgs)", traceParameters, exceptionNames, exceptionValues))
				{
					logger.TraceLeave("lvItems_SelectedIndexChanged(Object, EventArgs)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (logger.ShouldTrace("lvItems_SelectedIndexChanged(Object, EventArgs)", traceParameters))
			{
				logger.TraceLeave("lvItems_SelectedIndexChanged(Object, EventArgs)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		private void btnSelect_Click(object sender, EventArgs e)
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("btnSelect_Click(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e }))
			{
				logger.TraceEnter("btnSelect_Click(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e });
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			if (logger.ShouldTrace("btnSelect_Click(Object, EventArgs)", traceParameters))
			{
				logger.TraceLeave("btnSelect_Click(Object, EventArgs)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		private void btnRename_Click(object sender, EventArgs e)
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("btnRename_Click(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e }))
			{
				logger.TraceEnter("btnRename_Click(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e });
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			if (logger.ShouldTrace("btnRename_Click(Object, EventArgs)", traceParameters))
			{
				logger.TraceLeave("btnRename_Click(Object, EventArgs)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		private void MappingSelector_Load(object sender, EventArgs e)
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("MappingSelector_Load(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e }))
			{
				logger.TraceEnter("MappingSelector_Load(Object, EventArgs)", traceParameters, new string[] { "sender", "e" }, new object[] { sender, e });
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			if (logger.ShouldTrace("MappingSelector_Load(Object, EventArgs)", traceParameters))
			{
				logger.TraceLeave("MappingSelector_Load(Object, EventArgs)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		/// <summary>
		/// Disposes the components container, which owns the image list, before handing off to the
		/// base form. When disposing is false, only the base Dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("Dispose(Boolean)", traceParameters, new string[] { "disposing" }, new object[] { disposing }))
			{
				logger.TraceEnter("Dispose(Boolean)", traceParameters, new string[] { "disposing" }, new object[] { disposing });
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			catch (Exception exception)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (logger.ShouldTrace("Dispose(Boolean)", traceParameters, exceptionNames, exceptionValues))
				{
					logger.TraceLeave("Dispose(Boolean)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (logger.ShouldTrace("Dispose(Boolean)", traceParameters))
			{
				logger.TraceLeave("Dispose(Boolean)", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}

		/// <summary>
		/// Passed to the ImageList constructor, so disposing this container in Dispose also
		/// releases the image list.
		/// </summary>
		private IContainer components;
		private ColumnHeader colMapped;
		private ColumnHeader colInvalid;
		private ImageList imageList;
		private ColumnHeader colAmount;
		private ColumnHeader colSheetName;
		private ColumnHeader ColLookupKey;
		/// <summary>
		/// Two status labels placed at almost the same spot in the lower left. Both start hidden,
		/// and LoadData shows exactly one of them.
		/// </summary>
		private DevExpress.XtraEditors.LabelControl lblWorkbookWarning;
		private DevExpress.XtraEditors.LabelControl labelControlWBOk;

		/// <summary>
		/// Adds five columns after the base list's own and hooks the selection, click and load
		/// events. It loads the icon strip whose indices 0 and 3 PopulateList uses, and sets up the
		/// two hidden status labels. Layout is suspended while properties change and resumed at the
		/// end. SetChildIndex moves each control to index 0 in turn, so the last one moved,
		/// labelControlWBOk, ends up at the front.
		/// </summary>
		private void InitializeComponent()
		{
			var traceParameters = new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") };
			var traceTimestamp = default(long);
			if (logger.ShouldTrace("InitializeComponent()", traceParameters))
			{
				logger.TraceEnter("InitializeComponent()", traceParameters);
				traceTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				this.components = new System.ComponentModel.Container();
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingSelector));
				this.colMapped = new ColumnHeader();
				this.colInvalid = new ColumnHeader();
				this.imageList = new ImageList(this.components);
				this.colAmount = new ColumnHeader();
				this.colSheetName = new ColumnHeader();
				this.ColLookupKey = new ColumnHeader();
				this.lblWorkbookWarning = new DevExpress.XtraEditors.LabelControl();
				this.labelControlWBOk = new DevExpress.XtraEditors.LabelControl();
				this.SuspendLayout();
				this.lvItems.Columns.AddRange(new ColumnHeader[] {this.colMapped, this.colInvalid, this.colAmount, this.colSheetName, this.ColLookupKey});
				this.lvItems.GridLines = true;
				this.lvItems.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
				this.lvItems.Size = new System.Drawing.Size(901, 521);
				this.lvItems.SmallImageList = this.imageList;
				this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
				this.lblListTitle.Size = new System.Drawing.Size(86, 13);
				this.lblListTitle.Text = "Available Cells :";
				this.btnCancel.Location = new System.Drawing.Point(838, 552);
				this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
				this.btnSelect.Location = new System.Drawing.Point(757, 552);
				this.btnSelect.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
				this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
				this.colName.Width = 397;
				this.colMapped.Text = "Mapped";
				this.colMapped.Width = 70;
				this.colInvalid.Text = "Invalid";
				this.colInvalid.Width = 47;
				this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
				this.imageList.TransparentColor = System.Drawing.Color.Transparent;
				this.imageList.Images.SetKeyName(0, "MappedCell_ListIcon.png");
				this.imageList.Images.SetKeyName(1, "BalanceGroupingOpen_ListIcon.png");
				this.imageList.Images.SetKeyName(2, "BalanceGroupingClose_ListIcon.png");
				this.imageList.Images.SetKeyName(3, "LookupCell_ListIcon.png");
				this.colAmount.Text = "Value";
				this.colAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
				this.colAmount.Width = 147;
				this.colSheetName.Text = "Recon/Datasheet";
				this.colSheetName.Width = 146;
				this.ColLookupKey.Text = "Lookup Key";
				this.ColLookupKey.Width = 162;
				this.lblWorkbookWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.lblWorkbookWarning.Appearance.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
				this.lblWorkbookWarning.Appearance.ForeColor = System.Drawing.Color.Red;
				this.lblWorkbookWarning.Appearance.Options.UseFont = true;
				this.lblWorkbookWarning.Appearance.Options.UseForeColor = true;
				this.lblWorkbookWarning.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
				this.lblWorkbookWarning.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("lblWorkbookWarning.ImageOptions.SvgImage")));
				this.lblWorkbookWarning.IndentBetweenImageAndText = 10;
				this.lblWorkbookWarning.Location = new System.Drawing.Point(12, 546);
				this.lblWorkbookWarning.Name = "lblWorkbookWarning";
				this.lblWorkbookWarning.Size = new System.Drawing.Size(270, 36);
				this.lblWorkbookWarning.TabIndex = 4;
				this.lblWorkbookWarning.Text = "The workbook has unsaved changes.";
				this.lblWorkbookWarning.Visible = false;
				this.labelControlWBOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
				this.labelControlWBOk.Appearance.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
				this.labelControlWBOk.Appearance.ForeColor = System.Drawing.Color.ForestGreen;
				this.labelControlWBOk.Appearance.Options.UseFont = true;
				this.labelControlWBOk.Appearance.Options.UseForeColor = true;
				this.labelControlWBOk.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
				this.labelControlWBOk.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
				this.labelControlWBOk.IndentBetweenImageAndText = 10;
				this.labelControlWBOk.Location = new System.Drawing.Point(15, 546);
				this.labelControlWBOk.Name = "labelControlWBOk";
				this.labelControlWBOk.Size = new System.Drawing.Size(267, 29);
				this.labelControlWBOk.TabIndex = 5;
				this.labelControlWBOk.Text = "Workbook is up to date.";
				this.labelControlWBOk.Visible = false;
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.ClientSize = new System.Drawing.Size(925, 587);
				this.Controls.Add(this.labelControlWBOk);
				this.Controls.Add(this.lblWorkbookWarning);
				this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("MappingSelector.IconOptions.Icon")));
				this.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
				this.MinimumSize = new System.Drawing.Size(492, 500);
				this.Name = "MappingSelector";
				this.Text = "Select cell to map to";
				this.Load += new System.EventHandler(this.MappingSelector_Load);
				this.Controls.SetChildIndex(this.lvItems, 0);
				this.Controls.SetChildIndex(this.lblListTitle, 0);
				this.Controls.SetChildIndex(this.btnCancel, 0);
				this.Controls.SetChildIndex(this.btnSelect, 0);
				this.Controls.SetChildIndex(this.lblWorkbookWarning, 0);
				this.Controls.SetChildIndex(this.labelControlWBOk, 0);
				this.ResumeLayout(false);
				this.PerformLayout();
			}
			catch (Exception exception)
			{
				var exceptionNames = new string[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (logger.ShouldTrace("InitializeComponent()", traceParameters, exceptionNames, exceptionValues))
				{
					logger.TraceLeave("InitializeComponent()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			if (logger.ShouldTrace("InitializeComponent()", traceParameters))
			{
				logger.TraceLeave("InitializeComponent()", traceParameters, traceTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}
	}
}
