/*
 * A DevExpress base form that closes itself as soon as it is shown if the main form asks for a
 * forced close. When it closes, it asks the server to release the screen lock it holds. The
 * constructor builds the layout, sets the icon and creates the lock info only outside design mode.
 * InitializeComponent wires the Shown and FormClosed handlers that do this work.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Serilog.Events;
using RenveFen.Client.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Forms.Base
{
	public class AutoCloseBaseForm : DevExpress.XtraEditors.XtraForm
	{
		private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(AutoCloseBaseForm));

		private IContainer components = null;
		/// <summary>
		/// Public so derived forms can read or fill it; its Screen value decides whether closing
		/// posts a lock removal.
		/// </summary>
		public RenveFen.Data.LockInfo LockInfo;

		public AutoCloseBaseForm()
		{
			this.InitializeComponent();
			this.Icon = Program.ApplicationIcon;
			if (!this.IsDesignModeDoubleCheck())
			{
				this.LockInfo = Utils.CreateLockInfo();
			}
		}

		private void AutoCloseBaseForm_Shown(object sender, EventArgs e)
		{
			using var methodScope = logger.BeginMemberMethodScope((nameof(sender), sender), (nameof(e), e));
			if (!this.DesignMode)
			{
				// Shown fires after display, so a pending force-close shuts each new form at once;
				// with no main form nothing is checked.
				if (Program.MainTCForm != null && Program.MainTCForm.ForceClose)
				{
					this.Close();
				}
			}
		}

		private void AutoCloseBaseForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			using var methodScope = logger.BeginMemberMethodScope((nameof(sender), sender), (nameof(e), e));
			if (Program.MainTCForm != null)
			{
				try
				{
					// An unavailable server or an empty Screen skips the post; any failure goes to
					// HandleError at Medium severity instead of escaping the close event.
					if (!Program.MainTCForm.ServerUnavailable && !string.IsNullOrEmpty(this.LockInfo.Screen))
					{
						Utils.ServerPostCall<string>("Lock/RemoveScreenLock", new System.Collections.Generic.Dictionary<string, object> { { "LockInfo", this.LockInfo } });
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex, Program.Severity.Medium, null);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			using var methodScope = logger.BeginMemberMethodScope((nameof(disposing), disposing));
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			using var methodScope = logger.BeginMemberMethodScope();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoCloseBaseForm));
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "AutoCloseBaseForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AutoCloseBaseForm_FormClosed);
			this.Shown += new System.EventHandler(this.AutoCloseBaseForm_Shown);
			this.ResumeLayout(false);
		}
	}
}
