/*
 * Hosts a grid-based calculation screen for one company and tax period, built on MappableControl.
 * The constructor builds the designer controls, sets the base CalculationType and binds dgvCTL.
 * The owner must set CurrentLockID, CurrentCompanyID and CurrentTaxPeriodID before load, because
 * OnLoad copies them into LockInfo and the window identity. OnLoad then refreshes the data through
 * DoRefresh, adds mapping and audit items to the grid's context menu, and registers comments once
 * the calculation is accepted. CanBringToFront lets a request for the same company and period
 * reuse this window. Every property and method except the constructor wraps its body in
 * enter/leave tracing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.DTO;
using RenveFen.Utilities;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
#endregion

namespace RenveFen.Client.UserControls.Calculations.Standard
{
	public partial class CTLControl : MappableControl
	{
		/// <summary>
		/// Shared by every traced member. Each member calls ShouldTrace with a traceLevel attribute
		/// before TraceEnter or TraceLeave: 3 for accessors, 2 for load and menu handlers, 1 for
		/// DoRefresh and CanBringToFront.
		/// </summary>
		private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter CTLControlTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CTLControl));
		/// <summary>
		/// Backing value of CurrentLockID; OnLoad copies it into LockInfo.LockID, so it has to be
		/// set before the control loads.
		/// </summary>
		private Guid _currentLockID;

		/// <summary>
		/// Backing value of CurrentCompanyID; used for LockInfo.ItemID, the CompanyID identity
		/// entry and the CanBringToFront match.
		/// </summary>
		private int _currentCompanyID;

		/// <summary>
		/// Backing value of CurrentTaxPeriodID; feeds the TaxPeriodID identity entry and the
		/// CanBringToFront match.
		/// </summary>
		private int _currentTaxPeriodID;

		/// <summary>
		/// Options whose Title becomes this control's Title and which are passed to
		/// CommentsController.RegisterGrid; reading Title while this is null throws
		/// NullReferenceException.
		/// </summary>
		private GeneralCalcOptions ThisCalcOptions;

		public TaxYear ThisLastAcceptedYear;

		private Currency ThisLC;

		private Currency ThisFC;

		private bool _showFC;

		private bool Editable;

		/// <summary>
		/// The menu items from here to _viewAuditLog are created by CreateMappingMenu, which OnLoad
		/// calls after the data refresh.
		/// </summary>
		private ToolStripMenuItem _MapItem;

		private ToolStripMenuItem _UnmapItem;

		private ToolStripMenuItem _SwapSign;

		private ToolStripMenuItem _SetPercentage;

		/// <summary>
		/// Unlike the four mapping items, which go to the top of the context menu, this item is
		/// appended at the bottom; its click opens the audit log for the current cell's item.
		/// </summary>
		private ToolStripMenuItem _viewAuditLog;

		/// <summary>
		/// Designer container; the fields that follow are the toolbar, menu and grid controls set
		/// up by InitializeComponent.
		/// </summary>
		private IContainer components;

		private DevExpress.XtraBars.BarDockControl barDockControlTop;

		private DevExpress.XtraBars.BarDockControl barDockControlBottom;

		private DevExpress.XtraBars.BarDockControl barDockControlLeft;

		private DevExpress.XtraBars.BarDockControl barDockControlRight;

		private ToolStrip tsMain;

		private ToolStripDropDownButton btnGo;

		private ToolStripMenuItem ctcToolStripMenuItem;

		private ToolStripMenuItem dtcToolStripMenuItem;

		private ToolStripMenuItem combinedCTLToolStripMenuItem;

		private ToolStripMenuItem reconToolStripMenuItem;

		private ToolStripMenuItem glReconToolStripMenuItem;

		private ToolStripMenuItem disclosureToolStripMenuItem;

		private ToolStripMenuItem incomeStatementToolStripMenuItem;

		private ToolStripMenuItem deferredTaxToolStripMenuItem;

		private ToolStripMenuItem groupToolStripMenuItem;

		private ToolStripMenuItem groupISToolStripMenuItem;

		private ToolStripMenuItem groupDTToolStripMenuItem;

		private ToolStripMenuItem groupCTLToolStripMenuItem;

		private ToolStripMenuItem journalToolStripMenuItem;

		private ToolStripMenuItem workbookToolStripMenuItem;

		private ToolStripSeparator tssGo;

		private ToolStripDropDownButton btnAdd;

		private ToolStripMenuItem btnAddTaxYear;

		private ToolStripSeparator tssAddTaxYear;

		private ToolStripMenuItem btnAddItem;

		private ToolStripDropDownButton btnDelete;

		private ToolStripMenuItem btnDeleteTaxYear;

		private ToolStripSeparator tssDeleteTaxYear;

		private ToolStripMenuItem btnDeleteItem;

		private ToolStripSplitButton btnPrint;

		private ToolStripMenuItem selectPrintCalculationsToolStripMenuItem;

		private ToolStripSplitButton btnExport;

		private ToolStripMenuItem selectCalculationsToolStripMenuItem;

		private ToolStripSeparator tssReview;

		private ToolStripButton btnReviewComment;

		private ToolStripSeparator tssState;

		private ToolStripLabel tslState;

		private ToolStripTextBox txtState;

		private ToolStripSeparator tssAccept;

		private ToolStripButton btnAccept;

		private ToolStripSeparator tssFC;

		private CheckedToolstripButton btnFC;

		/// <summary>
		/// The grid bound in the constructor; its context menu receives the mapping items, and it
		/// is registered with CommentsController when the calculation is accepted.
		/// </summary>
		private OneClickEditSpanningDataGridView dgvCTL;

		private ToolStripMenuItem royaltiesToolStripMenuItem;

		private ToolStripMenuItem rtcToolStripMenuItem;

		private ToolStripMenuItem rtlToolStripMenuItem;

		private ToolStripMenuItem trialBalanceToolStripMenuItem;

		public Guid CurrentLockID
		{
			get
			{
				// The same traceLevel attribute array is rebuilt before each ShouldTrace call
				// rather than reused.
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("get_CurrentLockID()", traceAttributes, null, null))
				{
					CTLControlTracer.TraceEnter("get_CurrentLockID()", traceAttributes, null, null);
					// The start timestamp is taken only when entry tracing is on; otherwise
					// TraceLeave receives 0 as the start.
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				Guid result;
				try
				{
					result = _currentLockID;
				}
				catch (Exception ex)
				{
					// The exception is traced under the name "$exception" and rethrown with a bare
					// throw, so its original stack trace is kept.
					object exitValue = ex;
					string[] argumentNames = new string[1] { "$exception" };
					object[] argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("get_CurrentLockID()", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("get_CurrentLockID()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				// The return value is traced with a single null argument name, since a result has
				// no parameter name.
				string[] argumentNames2 = new string[1];
				object[] argumentValues2 = new object[1] { result };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("get_CurrentLockID()", traceAttributes, argumentNames2, argumentValues2))
				{
					CTLControlTracer.TraceLeave("get_CurrentLockID()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames2, argumentValues2);
				}
				return result;
			}
			set
			{
				// The incoming value is traced under its parameter name "value" on both entry and
				// failure.
				string[] argumentNames = new string[1] { "value" };
				object[] argumentValues = new object[1] { value };
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("set_CurrentLockID(Guid)", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceEnter("set_CurrentLockID(Guid)", traceAttributes, argumentNames, argumentValues);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				try
				{
					_currentLockID = value;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					argumentNames = new string[1] { "$exception" };
					argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("set_CurrentLockID(Guid)", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("set_CurrentLockID(Guid)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				// A setter has no return value, so the exit trace passes no names or values.
				if (CTLControlTracer.ShouldTrace("set_CurrentLockID(Guid)", traceAttributes, null, null))
				{
					CTLControlTracer.TraceLeave("set_CurrentLockID(Guid)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
				}
			}
		}

		/// <summary>
		/// Company shown by this screen; read when filling LockInfo and the identity in OnLoad and
		/// when matching requests in CanBringToFront. Tracing follows the same pattern as
		/// CurrentLockID.
		/// </summary>
		public int CurrentCompanyID
		{
			get
			{
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("get_CurrentCompanyID()", traceAttributes, null, null))
				{
					CTLControlTracer.TraceEnter("get_CurrentCompanyID()", traceAttributes, null, null);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				int result;
				try
				{
					result = _currentCompanyID;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					string[] argumentNames = new string[1] { "$exception" };
					object[] argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("get_CurrentCompanyID()", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("get_CurrentCompanyID()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				string[] argumentNames2 = new string[1];
				object[] argumentValues2 = new object[1] { result };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("get_CurrentCompanyID()", traceAttributes, argumentNames2, argumentValues2))
				{
					CTLControlTracer.TraceLeave("get_CurrentCompanyID()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames2, argumentValues2);
				}
				return result;
			}
			set
			{
				string[] argumentNames = new string[1] { "value" };
				object[] argumentValues = new object[1] { value };
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("set_CurrentCompanyID(Int32)", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceEnter("set_CurrentCompanyID(Int32)", traceAttributes, argumentNames, argumentValues);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				try
				{
					_currentCompanyID = value;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					argumentNames = new string[1] { "$exception" };
					argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("set_CurrentCompanyID(Int32)", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("set_CurrentCompanyID(Int32)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("set_CurrentCompanyID(Int32)", traceAttributes, null, null))
				{
					CTLControlTracer.TraceLeave("set_CurrentCompanyID(Int32)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
				}
			}
		}

		/// <summary>
		/// Tax period shown by this screen; used with CurrentCompanyID to build the identity and to
		/// match CanBringToFront requests.
		/// </summary>
		public int CurrentTaxPeriodID
		{
			get
			{
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("get_CurrentTaxPeriodID()", traceAttributes, null, null))
				{
					CTLControlTracer.TraceEnter("get_CurrentTaxPeriodID()", traceAttributes, null, null);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				int result;
				try
				{
					result = _currentTaxPeriodID;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					string[] argumentNames = new string[1] { "$exception" };
					object[] argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("get_CurrentTaxPeriodID()", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("get_CurrentTaxPeriodID()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				string[] argumentNames2 = new string[1];
				object[] argumentValues2 = new object[1] { result };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("get_CurrentTaxPeriodID()", traceAttributes, argumentNames2, argumentValues2))
				{
					CTLControlTracer.TraceLeave("get_CurrentTaxPeriodID()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames2, argumentValues2);
				}
				return result;
			}
			set
			{
				string[] argumentNames = new string[1] { "value" };
				object[] argumentValues = new object[1] { value };
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("set_CurrentTaxPeriodID(Int32)", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceEnter("set_CurrentTaxPeriodID(Int32)", traceAttributes, argumentNames, argumentValues);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				try
				{
					_currentTaxPeriodID = value;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					argumentNames = new string[1] { "$exception" };
					argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("set_CurrentTaxPeriodID(Int32)", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("set_CurrentTaxPeriodID(Int32)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("set_CurrentTaxPeriodID(Int32)", traceAttributes, null, null))
				{
					CTLControlTracer.TraceLeave("set_CurrentTaxPeriodID(Int32)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
				}
			}
		}

		/// <summary>
		/// Fixed to CalculationSelection.CTL for the base class; the getter traces like the other
		/// accessors even though the value never changes.
		/// </summary>
		protected override CalculationSelection CurrentCalculationType
		{
			get
			{
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("get_CurrentCalculationType()", traceAttributes, null, null))
				{
					CTLControlTracer.TraceEnter("get_CurrentCalculationType()", traceAttributes, null, null);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				CalculationSelection result;
				try
				{
					result = CalculationSelection.CTL;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					string[] argumentNames = new string[1] { "$exception" };
					object[] argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("get_CurrentCalculationType()", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("get_CurrentCalculationType()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				string[] argumentNames2 = new string[1];
				object[] argumentValues2 = new object[1] { result };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("get_CurrentCalculationType()", traceAttributes, argumentNames2, argumentValues2))
				{
					CTLControlTracer.TraceLeave("get_CurrentCalculationType()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames2, argumentValues2);
				}
				return result;
			}
		}

		/// <summary>
		/// InitializeComponent must run first so dgvCTL exists before BindToDataGridView receives
		/// it; the constructor itself is not traced.
		/// </summary>
		public CTLControl()
		{
			InitializeComponent();
			base.CalculationType = "TP";
			BindToDataGridView(dgvCTL);
		}

		/// <summary>
		/// Adds the mapping items and the audit-log item to dgvCTL's existing context menu and
		/// hooks its Opening event. It relies on the grid already having a ContextMenuStrip; if
		/// there is none, the first Insert throws, and the exception is traced and rethrown into
		/// OnLoad's handler. Each call adds another set of items and handlers, so it should run
		/// once per load.
		/// </summary>
		private void CreateMappingMenu()
		{
			Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "2")
			};
			long timestampBeforeExecution = 0L;
			if (CTLControlTracer.ShouldTrace("CreateMappingMenu()", traceAttributes, null, null))
			{
				CTLControlTracer.TraceEnter("CreateMappingMenu()", traceAttributes, null, null);
				timestampBeforeExecution = Stopwatch.GetTimestamp();
			}
			try
			{
				_MapItem = new ToolStripMenuItem("Map Workbook Cell...");
				_MapItem.Click += MapItem_Click;
				_UnmapItem = new ToolStripMenuItem("Un-map Workbook Cell...");
				_UnmapItem.Click += UnmapItem_Click;
				_SwapSign = new ToolStripMenuItem("Swap Sign");
				_SwapSign.Click += SwapSign_Click;
				_SetPercentage = new ToolStripMenuItem("Set Mapping Percentage...");
				_SetPercentage.Click += SetPercentage_Click;
				_viewAuditLog = new ToolStripMenuItem("View item audit log...");
				_viewAuditLog.Click += _viewAuditLog_Click;
				// Each insert goes to index 0, so the items are added in reverse: after the four
				// inserts, the top of the menu reads Map, Un-map, Swap Sign, Set Mapping
				// Percentage, followed by the menu's existing items.
				dgvCTL.ContextMenuStrip.Items.Insert(0, _SetPercentage);
				dgvCTL.ContextMenuStrip.Items.Insert(0, _SwapSign);
				dgvCTL.ContextMenuStrip.Items.Insert(0, _UnmapItem);
				dgvCTL.ContextMenuStrip.Items.Insert(0, _MapItem);
				// Add appends, so the audit-log item ends up last, after any items the menu
				// already had.
				dgvCTL.ContextMenuStrip.Items.Add(_viewAuditLog);
				// Hooked last, once all five new items are in the menu.
				dgvCTL.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
			}
			catch (Exception ex)
			{
				object exitValue = ex;
				string[] argumentNames = new string[1] { "$exception" };
				object[] argumentValues = new object[1] { exitValue };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "2")
				};
				if (CTLControlTracer.ShouldTrace("CreateMappingMenu()", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceLeave("CreateMappingMenu()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
				}
				throw;
			}
			traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "2")
			};
			if (CTLControlTracer.ShouldTrace("CreateMappingMenu()", traceAttributes, null, null))
			{
				CTLControlTracer.TraceLeave("CreateMappingMenu()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Opens the audit viewer modally, owned by this control, filtered to the "CTLItem" entity
		/// and to the CTLItemId of the item behind the focused grid cell.
		/// </summary>
		private void _viewAuditLog_Click(object sender, EventArgs e)
		{
			string[] argumentNames = new string[2] { "sender", "e" };
			object[] argumentValues = new object[2] { sender, e };
			Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "2")
			};
			long timestampBeforeExecution = 0L;
			if (CTLControlTracer.ShouldTrace("_viewAuditLog_Click(Object, EventArgs)", traceAttributes, argumentNames, argumentValues))
			{
				CTLControlTracer.TraceEnter("_viewAuditLog_Click(Object, EventArgs)", traceAttributes, argumentNames, argumentValues);
				timestampBeforeExecution = Stopwatch.GetTimestamp();
			}
			try
			{
				// If there is no current cell, or its Tag is not a CellTag, the as cast or the
				// cell access yields null and reading ItemID throws NullReferenceException. That
				// exception is traced and rethrown out of the handler.
				new AuditViewer(new AuditLogSearchParameters(null, null, new List<string>
				{
					"CTLItem"
				}, null, new Dictionary<string, object>
				{
					{
						"CTLItemId",
						(dgvCTL.CurrentCell.Tag as CellTag).ItemID
					}
				})).ShowDialog(this);
			}
			catch (Exception ex)
			{
				object exitValue = ex;
				argumentNames = new string[1] { "$exception" };
				argumentValues = new object[1] { exitValue };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "2")
				};
				if (CTLControlTracer.ShouldTrace("_viewAuditLog_Click(Object, EventArgs)", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceLeave("_viewAuditLog_Click(Object, EventArgs)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
				}
				throw;
			}
			traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "2")
			};
			if (CTLControlTracer.ShouldTrace("_viewAuditLog_Click(Object, EventArgs)", traceAttributes, null, null))
			{
				CTLControlTracer.TraceLeave("_viewAuditLog_Click(Object, EventArgs)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Read from ThisCalcOptions on every access, so it follows any change to those options'
		/// Title.
		/// </summary>
		public override string Title
		{
			get
			{
				Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				long timestampBeforeExecution = 0L;
				if (CTLControlTracer.ShouldTrace("get_Title()", traceAttributes, null, null))
				{
					CTLControlTracer.TraceEnter("get_Title()", traceAttributes, null, null);
					timestampBeforeExecution = Stopwatch.GetTimestamp();
				}
				string result;
				try
				{
					result = ThisCalcOptions.Title;
				}
				catch (Exception ex)
				{
					object exitValue = ex;
					string[] argumentNames = new string[1] { "$exception" };
					object[] argumentValues = new object[1] { exitValue };
					traceAttributes = new Tuple<string, string>[1]
					{
						Tuple.Create("traceLevel", "3")
					};
					if (CTLControlTracer.ShouldTrace("get_Title()", traceAttributes, argumentNames, argumentValues))
					{
						CTLControlTracer.TraceLeave("get_Title()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
					}
					throw;
				}
				string[] argumentNames2 = new string[1];
				object[] argumentValues2 = new object[1] { result };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "3")
				};
				if (CTLControlTracer.ShouldTrace("get_Title()", traceAttributes, argumentNames2, argumentValues2))
				{
					CTLControlTracer.TraceLeave("get_Title()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames2, argumentValues2);
				}
				return result;
			}
		}

		/// <summary>
		/// Loads the screen in this order: base loading, lock details, data refresh, window
		/// identity, menu and comments. Every step sits in an inner try whose catch hands the error
		/// to Program.HandleError at Medium severity, so a failing step ends loading without
		/// propagating. The outer trace catch sees only an exception thrown by HandleError itself.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			string[] argumentNames = new string[1] { "e" };
			object[] argumentValues = new object[1] { e };
			Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "2")
			};
			long timestampBeforeExecution = 0L;
			if (CTLControlTracer.ShouldTrace("OnLoad(EventArgs)", traceAttributes, argumentNames, argumentValues))
			{
				CTLControlTracer.TraceEnter("OnLoad(EventArgs)", traceAttributes, argumentNames, argumentValues);
				timestampBeforeExecution = Stopwatch.GetTimestamp();
			}
			try
			{
				try
				{
					base.OnLoad(e);
					// The lock is described from the current properties: the lock ID, calculation
					// type "Company", the company ID as the item, and screen "CTL".
					LockInfo.LockID = CurrentLockID;
					LockInfo.CalculationType = "Company";
					LockInfo.ItemID = CurrentCompanyID;
					LockInfo.Screen = "CTL";
					// If DoRefresh throws, the later steps are skipped, so the window gets no
					// identity, no mapping menu and no comments registration.
					DoRefresh();
					string input = string.Empty;
					// Group IDs are joined with commas, so groups 4 and 17 give "4,17". The query
					// is lazy, so ThisCompanyGroups is enumerated by both Any and Aggregate, after
					// DoRefresh has run.
					IEnumerable<string> groupIds = from g in ThisCompanyGroups
						select g.ID.ToString();
					// Aggregate without a seed throws InvalidOperationException on an empty
					// sequence, so the join runs only when at least one group exists; otherwise
					// input stays as initialised.
					if (groupIds.Any())
					{
						input = groupIds.Aggregate((string current, string next) => current + "," + next);
					}
					// The identity maps GroupID, CompanyID, TaxPeriodID and Window to strings, for
					// example CompanyID "12", TaxPeriodID "3" and Window "CTL". It is stored in
					// _identity once all four entries are added.
					Dictionary<string, string> identity = new Dictionary<string, string>
					{
						{
							"GroupID",
							input
						}
					};
					identity.Add("CompanyID", CurrentCompanyID.ToString());
					identity.Add("TaxPeriodID", CurrentTaxPeriodID.ToString());
					identity.Add("Window", "CTL");
					_identity = identity;
					// Built after the refresh and the identity, and only once per OnLoad run,
					// because each call adds another set of menu items.
					CreateMappingMenu();
					// Comments are wired to the grid only for an accepted calculation; otherwise
					// RegisterGrid is not called during load.
					if (ThisCTL.IsAccepted)
					{
						CommentsController.RegisterGrid(CalculationID, ThisCalcOptions, dgvCTL, "CTL", "Template", Grid, this);
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex, Program.Severity.Medium, null);
				}
			}
			catch (Exception ex)
			{
				object exitValue = ex;
				argumentNames = new string[1] { "$exception" };
				argumentValues = new object[1] { exitValue };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "2")
				};
				if (CTLControlTracer.ShouldTrace("OnLoad(EventArgs)", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceLeave("OnLoad(EventArgs)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
				}
				throw;
			}
			traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "2")
			};
			if (CTLControlTracer.ShouldTrace("OnLoad(EventArgs)", traceAttributes, null, null))
			{
				CTLControlTracer.TraceLeave("OnLoad(EventArgs)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Reloads lists, repopulates the grid with true passed to PopulateGrid, then lets the base
		/// class finish its refresh. Unlike OnLoad, this method does not absorb errors: they are
		/// traced at level 1 and rethrown to the caller.
		/// </summary>
		public override void DoRefresh()
		{
			Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "1")
			};
			long timestampBeforeExecution = 0L;
			if (CTLControlTracer.ShouldTrace("DoRefresh()", traceAttributes, null, null))
			{
				CTLControlTracer.TraceEnter("DoRefresh()", traceAttributes, null, null);
				timestampBeforeExecution = Stopwatch.GetTimestamp();
			}
			try
			{
				// Lists load before the grid is filled, and the base refresh runs last, after the
				// grid holds the new data.
				LoadLists();
				PopulateGrid(true);
				base.DoRefresh();
			}
			catch (Exception ex)
			{
				object exitValue = ex;
				string[] argumentNames = new string[1] { "$exception" };
				object[] argumentValues = new object[1] { exitValue };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "1")
				};
				if (CTLControlTracer.ShouldTrace("DoRefresh()", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceLeave("DoRefresh()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
				}
				throw;
			}
			traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "1")
			};
			if (CTLControlTracer.ShouldTrace("DoRefresh()", traceAttributes, null, null))
			{
				CTLControlTracer.TraceLeave("DoRefresh()", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Decides whether this open window answers a request. A true base decision is returned
		/// unchanged; otherwise a request of type "CTL" for this same company and tax period also
		/// matches.
		/// </summary>
		public override bool CanBringToFront(Dictionary<string, string> matchList)
		{
			string[] argumentNames = new string[1] { "matchList" };
			object[] argumentValues = new object[1] { matchList };
			Tuple<string, string>[] traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "1")
			};
			long timestampBeforeExecution = 0L;
			if (CTLControlTracer.ShouldTrace("CanBringToFront(Dictionary`2)", traceAttributes, argumentNames, argumentValues))
			{
				CTLControlTracer.TraceEnter("CanBringToFront(Dictionary`2)", traceAttributes, argumentNames, argumentValues);
				timestampBeforeExecution = Stopwatch.GetTimestamp();
			}
			bool result;
			try
			{
				bool canBringToFront = base.CanBringToFront(matchList);
				try
				{
					// The && chain checks for null and for each key before any indexer reads it,
					// so a missing key gives false rather than KeyNotFoundException.
					if (!canBringToFront && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CTL" && matchList.ContainsKey("CompanyID") && matchList.ContainsKey("TaxPeriodID"))
					{
						// For example, RequestedWindowType "CTL", CompanyID "12" and TaxPeriodID
						// "3" match a window showing company 12 in period 3. A non-numeric ID
						// makes int.Parse throw FormatException; the inner catch reports it
						// through HandleError and the method returns the base result.
						int companyID = int.Parse(matchList["CompanyID"]);
						int taxPeriodID = int.Parse(matchList["TaxPeriodID"]);
						if (CurrentCompanyID == companyID && CurrentTaxPeriodID == taxPeriodID)
						{
							canBringToFront = true;
						}
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex, Program.Severity.Medium, null);
				}
				result = canBringToFront;
			}
			catch (Exception ex)
			{
				object exitValue = ex;
				argumentNames = new string[1] { "$exception" };
				argumentValues = new object[1] { exitValue };
				traceAttributes = new Tuple<string, string>[1]
				{
					Tuple.Create("traceLevel", "1")
				};
				if (CTLControlTracer.ShouldTrace("CanBringToFront(Dictionary`2)", traceAttributes, argumentNames, argumentValues))
				{
					CTLControlTracer.TraceLeave("CanBringToFront(Dictionary`2)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
				}
				throw;
			}
			// The return value is traced with a null argument name, matching the accessors' exit
			// traces.
			argumentNames = new string[1] { null };
			argumentValues = new object[1] { result };
			traceAttributes = new Tuple<string, string>[1]
			{
				Tuple.Create("traceLevel", "1")
			};
			if (CTLControlTracer.ShouldTrace("CanBringToFront(Dictionary`2)", traceAttributes, argumentNames, argumentValues))
			{
				CTLControlTracer.TraceLeave("CanBringToFront(Dictionary`2)", traceAttributes, timestampBeforeExecution, Stopwatch.GetTimestamp(), argumentNames, argumentValues);
			}
			return result;
		}
	}
}
