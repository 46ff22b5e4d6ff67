/*
 * Runs the main window's sign-in, licence gate, logout and closing flow. MainForm_Load clears the
 * login state, builds the menu and calls DisplaySignIn. DisplaySignIn checks the server URL,
 * fetches system info under a blocking wait, checks for updates, warns about tracing, fetches the
 * licence and shows the Login dialog. After login it shows either a licencing page, whose Licenced
 * event runs DisplaySignIn again, or the full menu and an optional start page. Logout closes every
 * window and also returns to DisplaySignIn. LoadedCalcWindows counts open documents per
 * calculation ID: RegisterCommentDocumentCount adds to it, and tvMain_DocumentClosing takes away
 * and closes the comments manager window when the count reaches zero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Security;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.Utils.Win.Hook;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraPivotGrid;
using SpreadsheetGear;
using RenveFen.BaseTables.Managers;
using RenveFen.Data;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.Integration.Parameters;
using RenveFen.Helpers.IO;
using RenveFen.Helpers.NewWorkbookUtils;
using RenveFen.Logic.Licencing;
using RenveFen.Managers;
using RenveFen.Misc;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UserControls;
using RenveFen.UserControls.Base;
using RenveFen.UserControls.Calcs;
using RenveFen.UserControls.Managers;
using RenveFen.UserControls.NewCalc;
using RenveFen.UserControls.Reports;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using SchemeRelationshipControl = RenveFen.UserControls.NewCalc.SchemeRelationshipControl;

namespace RenveFen.Forms;

public partial class MainForm : XtraForm
{
	private void MenuItemOnItemClick_UserGroups(object sender, ItemClickEventArgs e)
	{
		try
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string> { 
			{
				"RequestedWindowType",
				"UserGroupManager"
			} };
			// An existing window matching the "RequestedWindowType" entry is brought forward; a
			// new UserGroupControl is only added when none is found.
			if (!BringWindowToFront(dictionary))
			{
				UserGroupControl userGroupControl = new UserGroupControl();
				AddDocument(userGroupControl);
			}
		}
		catch (Exception ex)
		{
			Program.HandleError(ex, Program.Severity.Medium, null);
		}
	}

	public void DisplaySignIn()
	{
		XtraMessageBox.SmartTextWrap = true;
		// With no server URL the change-server dialog opens and sign-in stops here, so nothing
		// further runs until DisplaySignIn is called again.
		if (!EnsureServerUrlConfigured())
		{
			return;
		}
		if (!WaitOperationManager.Instance.StartBlockingWaitOperation<bool>(this, new IndeterminateWaitOperationTask("Initialising RenveFen", "Attempting to contact " + RenveFenUserSettings.CurrentSettings.CurrentServerUrl), (WaitOperationManager.BlockingWaitOperationController controller) =>
		{
			try
			{
				Program.SystemInfo = Utils.ServerGetCall<SystemInfo>("Access/GetSystemInfo");
				UseAD = Program.SystemInfo.UseAD;
			}
			catch (ServerException ex)
			{
				// A ServerException whose message starts with "Invalid object name" is swallowed
				// and the wait returns true, so sign-in carries on and Program.SystemInfo and
				// UseAD keep their earlier values; any other ServerException is logged, shown, and
				// returns false to stop sign-in.
				if (!ex.Message.StartsWith("Invalid object name", StringComparison.OrdinalIgnoreCase))
				{
					Log.Error($"{MethodBase.GetCurrentMethod().Name}", ex);
					controller.ShowMessageBox(ex.Message, (ex != null) ? "Server error" : "Database error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
			}
			return true;
		}))
		{
			return;
		}
		// UpdateInstallNeeded closes the application; any other non-zero result stops sign-in;
		// only a result of zero continues.
		UpdateCheckResult updateCheckResult = CheckForUpdates(false);
		if (updateCheckResult == UpdateCheckResult.UpdateInstallNeeded)
		{
			Application.DoEvents();
			// ForceClose is set before Close so MainForm_FormClosing skips the "Close RenveFen?"
			// prompt and only cleans up attachment files.
			ForceClose = true;
			CloseAllWindows();
			Close();
			return;
		}
		if (updateCheckResult != 0)
		{
			return;
		}
		// The client level is nullable, and a null level fails the "> 0" test, so no client
		// warning appears. With client 2 and server 0 the text ends "enabled on the client"; with
		// both above zero it reads "on the client and on the RenveFen server".
		int? configuredTracingLevel = LoggerAdapter.ConfiguredTracingLevel;
		if (configuredTracingLevel > 0 || Program.SystemInfo.SeverTracingLevel > 0)
		{
			string text = "Warning!" + Environment.NewLine + "Diagnostic tracing is enabled";
			if (configuredTracingLevel > 0)
			{
				text += " on the client";
			}
			if (Program.SystemInfo.SeverTracingLevel > 0)
			{
				if (configuredTracingLevel > 0)
				{
					text += " and";
				}
				text += " on the RenveFen server";
			}
			text = text + Environment.NewLine + Environment.NewLine + "Diagnostic tracing can severely impact performance of the software, and should not be enabled in normal circumstances.  If you have not been alerted to the possibility of this message, please contact your RenveFen administrator or IT department, and inform them of this message.";
			XtraMessageBox.Show(text, "Warning - Diagnostic Tracing enabled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		_licence = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicence");
		Login login = new Login
		{
			UseAD = UseAD,
			Licence = _licence
		};
		if (login.ShowDialog(this) != DialogResult.OK)
		{
			return;
		}
		// A non-blank licence error or an expired grace period shows only the licencing page
		// instead of the full menu; its Licenced event rebuilds the menu and runs DisplaySignIn
		// again.
		if (!string.IsNullOrWhiteSpace(_licence.LicenceErrorMessage) || _licence.IsGraceExpired)
		{
			LicencingControl newControl = new LicencingControl();
			newControl.Licenced += Licenced;
			AddDocument(newControl);
		}
		else
		{
			MenuStripHelper.PopulateMenuStrip(barMain, this);
			// Aggregate needs at least one role; roles "A" and "B" appear in the title as "(A,
			// B)", followed by the instance ID in upper case.
			string arg = Program.Roles.Aggregate((string role, string next) => role + ", " + next);
			Guid instanceID = Program.InstanceToken.InstanceID;
			HtmlText = _ClientTitle + " : " + Program.CurrentUser.FirstName + " " + Program.CurrentUser.LastName + " <size=-1><i>(" + arg + ") (" + instanceID.ToString().ToUpperInvariant() + ")</i></size>";
			// Each distinct specific culture name is tried as a RegionInfo, and names that throw
			// are skipped. Display entries such as symbol, two spaces and English name are
			// de-duplicated and sorted first. ISO codes with a trailing space are de-duplicated,
			// sorted separately and appended after them.
			IEnumerable<string> enumerable = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select((CultureInfo ci) => ci.Name).Distinct();
			List<string> list = new List<string>();
			List<string> list2 = new List<string>();
			foreach (string item in enumerable)
			{
				RegionInfo regionInfo = null;
				try
				{
					regionInfo = new RegionInfo(item);
				}
				catch
				{
				}
				if (regionInfo != null)
				{
					list.Add(regionInfo.CurrencySymbol + "  " + regionInfo.CurrencyEnglishName);
					list2.Add(regionInfo.ISOCurrencySymbol + " ");
				}
			}
			list = list.Distinct().OrderBy((string tl) => tl).ToList();
			list.AddRange(list2.Distinct().OrderBy((string bl) => bl));
			Program.CurrencyList = list.ToArray();
			IntegrationSystemParameterRegistry.Instance.LoadJsonSchemasFromServer();
			string autoOpenTarget = login.AutoOpenTarget;
			// Only "RenveFen Overview" and "CarbonX Manager" open a page; any other target opens
			// nothing.
			if (!(autoOpenTarget == "RenveFen Overview"))
			{
				if (autoOpenTarget == "CarbonX Manager")
				{
					// Users without the "CarbonX User" role get the overview instead of the
					// CarbonX manager.
					if (Program.Roles.Contains("CarbonX User"))
					{
						MenuItemOnItemClick_CarbonX(this, new ItemClickEventArgs(null, null));
					}
					else
					{
						ShowOverview();
					}
				}
			}
			else
			{
				ShowOverview();
			}
		}
	}

	private bool EnsureServerUrlConfigured()
	{
		if (string.IsNullOrWhiteSpace(ConnectionUtils.CurrentServerUrl))
		{
			MenuItemOnItemClick_ChangeServer(this, new ItemClickEventArgs(null, null));
			return false;
		}
		return true;
	}

	/// <summary>
	/// IsLoggedIn and Roles are reset before the menu is built, so this first build runs with no
	/// roles.
	/// </summary>
	private void MainForm_Load(object sender, EventArgs e)
	{
		try
		{
			dockMan.ForceInitialize();
			Text = _ClientTitle;
			Program.IsLoggedIn = false;
			Program.Roles = new string[0];
			MenuStripHelper.PopulateMenuStrip(barMain, this);
			DisplaySignIn();
		}
		catch (Exception ex)
		{
			Program.HandleError(ex, Program.Severity.Medium, null);
		}
	}

	private void Licenced(EventArgs e)
	{
		try
		{
			MenuStripHelper.PopulateMenuStrip(barMain, this);
			DisplaySignIn();
		}
		catch (Exception ex)
		{
			Program.HandleError(ex, Program.Severity.Medium, null);
		}
	}

	private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		// Cancel starts false; only a "No" or Cancel answer below sets it back to true.
		e.Cancel = false;
		if (ForceClose)
		{
			WorkbookAttachmentUtils.AttemptCleanupAttachmentProcessFiles();
		}
		else
		{
			if (XtraMessageBox.Show(this, "Close RenveFen?", "Close RenveFen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
			{
				e.Cancel = true;
				return;
			}
			// Open attachment files are checked first; when any are reported, the unsaved-workbook
			// check is not reached on this close.
			IReadOnlyList<string> readOnlyList = WorkbookAttachmentUtils.QueryRunningAttachmentProcesses();
			if (readOnlyList.Any())
			{
				if (XtraMessageBox.Show(this, "The following temporary files were created when viewing workbook attached files, and are reported as still being in use:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, readOnlyList.Select((string x) => Path.GetFileName(x))) + Environment.NewLine + Environment.NewLine + "If you choose to still close the program, RenveFen will attempt to clean and remove any files it can.", "Temporary files still open...", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				{
					WorkbookAttachmentUtils.AttemptCleanupAttachmentProcessFiles();
				}
				else
				{
					e.Cancel = true;
				}
			}
			else if (ThisCalculation != null && WorkbookManager.IsWorkbookModifiedReview(ThisCalculation.ID))
			{
				// Only OK saves; Cancel keeps the form open.
				if (XtraMessageBox.Show("Your workbook has unsaved changes.\n Do you want to save changes?", "Unsaved Changes In Workbook:", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
				{
					WorkbookManager.SaveWorkbookFromCTCControl(ThisCalculation.ID);
				}
				else
				{
					e.Cancel = true;
				}
			}
		}
	}

	private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
	{
		try
		{
			// The server logout runs after the form has closed, and its errors are passed to
			// HandleError instead of being thrown.
			Utils.LogoutUser();
		}
		catch (Exception ex)
		{
			Program.HandleError(ex, Program.Severity.Medium, null);
		}
	}

	private void tvMain_DocumentClosing(object sender, DocumentCancelEventArgs e)
	{
		try
		{
			// Documents whose control does not implement ICustomQuery close without any question.
			ICustomQuery customQuery = e.Document.Control as ICustomQuery;
			if (customQuery == null)
			{
				e.Cancel = false;
			}
			else
			{
				e.Cancel = customQuery.CancelClose();
				// OnClose and the window count change only happen when CancelClose allowed the
				// close.
				if (!e.Cancel)
				{
					customQuery.OnClose();
					RefreshControl refreshControl = e.Document.Control as RefreshControl;
					// Only RefreshControl documents with a registered calculation ID are counted.
					// For example, two windows for calculation 7 give a count of 2; closing one
					// leaves 1, and closing the second reaches 0 and closes that calculation's
					// comments manager window. A count that drops below zero is reset to 0.
					if (refreshControl != null && LoadedCalcWindows.ContainsKey(refreshControl.CalculationID))
					{
						LoadedCalcWindows[refreshControl.CalculationID]--;
						if (LoadedCalcWindows[refreshControl.CalculationID] <= 0)
						{
							LoadedCalcWindows[refreshControl.CalculationID] = 0;
							CommentsController.CloseManagerUIWindow(refreshControl.CalculationID);
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			Program.HandleError(ex, Program.Severity.Medium, null);
		}
	}

	/// <summary>
	/// The first call for an ID stores 1 and later calls add one, so each opened calculation
	/// document must call this once for the count to match the closings in tvMain_DocumentClosing.
	/// </summary>
	public void RegisterCommentDocumentCount(int calculationId)
	{
		if (!LoadedCalcWindows.ContainsKey(calculationId))
		{
			LoadedCalcWindows[calculationId] = 1;
		}
		else
		{
			LoadedCalcWindows[calculationId]++;
		}
	}

	internal void Logout()
	{
		try
		{
			CloseAllWindows();
			// The server logout is skipped while ServerUnavailable is set, but the menu and title
			// are still reset and the sign-in dialog is shown again on this same form.
			if (!ServerUnavailable)
			{
				Utils.LogoutUser();
			}
			MenuStripHelper.PopulateMenuStrip(barMain, this);
			Text = _ClientTitle;
			DisplaySignIn();
		}
		catch (Exception ex)
		{
			Program.HandleError(ex, Program.Severity.Medium, null);
		}
	}
}
