/*
 * Shows a small modal dialog where the user ticks which group calculations to run, and exposes the
 * ticks as one combined CalculationSelection flag value. When the form loads, the
 * Country-by-Country checkbox is enabled and ticked according to AllowGroupCBC, and then
 * UpdateSelection rebuilds the flags from all four checkboxes. Every later checkbox change calls
 * UpdateSelection again, so SelectedCalculations follows the ticks and OK is disabled while
 * nothing is ticked. AllowGroupCBC must be set before the form loads, because only the Load
 * handler reads it. Every member except the constructor runs its body inside the same enter/leave
 * trace wrapper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Group
{
	/// <summary>
	/// The caller sets AllowGroupCBC, shows the dialog, and reads SelectedCalculations after it
	/// closes with OK or Cancel.
	/// </summary>
	public class GroupCalculationSelector : RenveFen.Client.Forms.Base.AutoCloseBaseForm
	{
		/// <summary>
		/// One logger is shared by all instances of this form and is keyed to this type; every
		/// trace call below goes through it.
		/// </summary>
		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Forms.Dialogs.Calculations.Group.GroupCalculationSelector));
		/// <summary>
		/// Defaults to false, so if the caller never sets AllowGroupCBC, the Country-by-Country box
		/// is unticked and disabled on load.
		/// </summary>
		private bool _allowGroupCBC;
		/// <summary>
		/// Holds the OR of the ticked calculations; it stays zero until the Load handler first runs
		/// UpdateSelection.
		/// </summary>
		private RenveFen.Data.CalculationSelection _groupCalculation;
		/// <summary>
		/// The designer container, disposed in Dispose only when it is non-null.
		/// </summary>
		private IContainer components;
		private Button btnCancel;
		private Button btnOK;
		private GroupBox gbSelect;
		private CheckBox cbGCTL;
		private CheckBox cbGDDT;
		private CheckBox cbGDISBS;
		private CheckBox cbGCBC;
		/// <summary>
		/// Anyone can write this property, but only this form can read it, and the Load handler is
		/// its only reader.
		/// </summary>
		public bool AllowGroupCBC
		{
			private get
			{
				// The start timestamp stays 0 unless the entry trace is enabled, and that value is
				// what the leave traces then receive.
				long __methodStart = 0;
				// Each trace call is preceded by a ShouldTrace check for the same method name,
				// level and arguments, so the logger is asked each time.
				if (logger.ShouldTrace("get_AllowGroupCBC()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, (string[])null, (object[])null))
				{
					logger.TraceEnter("get_AllowGroupCBC()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, (string[])null, (object[])null);
					__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				bool result;
				try
				{
					result = _allowGroupCBC;
				}
				catch (Exception ex)
				{
					if (logger.ShouldTrace("get_AllowGroupCBC()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "$exception" }, new object[] { ex }))
					{
						logger.TraceLeave("get_AllowGroupCBC()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
					}
					// A bare throw rethrows the original exception with its stack intact after the
					// failure has been traced.
					throw;
				}
				// The return value is passed with a null name, which marks it as the result rather
				// than a named argument.
				if (logger.ShouldTrace("get_AllowGroupCBC()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { null }, new object[] { result }))
				{
					logger.TraceLeave("get_AllowGroupCBC()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
				}
				return result;
			}

			set
			{
				long __methodStart = 0;
				if (logger.ShouldTrace("set_AllowGroupCBC(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_AllowGroupCBC(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new object[] { value });
					__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					_allowGroupCBC = value;
				}
				catch (Exception ex)
				{
					if (logger.ShouldTrace("set_AllowGroupCBC(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "$exception" }, new object[] { ex }))
					{
						logger.TraceLeave("set_AllowGroupCBC(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("set_AllowGroupCBC(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, (string[])null, (object[])null))
				{
					logger.TraceLeave("set_AllowGroupCBC(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
				}
			}
		}

		/// <summary>
		/// Publicly readable, privately written; UpdateSelection is the only writer, and each |=
		/// there runs the traced getter and setter once.
		/// </summary>
		public RenveFen.Data.CalculationSelection SelectedCalculations
		{
			get
			{
				long __methodStart = 0;
				if (logger.ShouldTrace("get_SelectedCalculations()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, (string[])null, (object[])null))
				{
					logger.TraceEnter("get_SelectedCalculations()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, (string[])null, (object[])null);
					__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				RenveFen.Data.CalculationSelection result;
				try
				{
					result = _groupCalculation;
				}
				catch (Exception ex)
				{
					if (logger.ShouldTrace("get_SelectedCalculations()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "$exception" }, new object[] { ex }))
					{
						logger.TraceLeave("get_SelectedCalculations()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("get_SelectedCalculations()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { null }, new object[] { result }))
				{
					logger.TraceLeave("get_SelectedCalculations()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
				}
				return result;
			}

			private set
			{
				long __methodStart = 0;
				if (logger.ShouldTrace("set_SelectedCalculations(CalculationSelection)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new object[] { value }))
				{
					logger.TraceEnter("set_SelectedCalculations(CalculationSelection)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "value" }, new object[] { value });
					__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				try
				{
					_groupCalculation = value;
				}
				catch (Exception ex)
				{
					if (logger.ShouldTrace("set_SelectedCalculations(CalculationSelection)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, new string[] { "$exception" }, new object[] { ex }))
					{
						logger.TraceLeave("set_SelectedCalculations(CalculationSelection)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
					}
					throw;
				}
				if (logger.ShouldTrace("set_SelectedCalculations(CalculationSelection)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, (string[])null, (object[])null))
				{
					logger.TraceLeave("set_SelectedCalculations(CalculationSelection)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "3") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
				}
			}
		}

		/// <summary>
		/// Any failure in InitializeComponent is passed to Program.HandleError and not rethrown, so
		/// construction finishes even if some controls were never created.
		/// </summary>
		public GroupCalculationSelector()
		{
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium, null);
			}
		}

		/// <summary>
		/// Runs once, when the form first loads, and applies AllowGroupCBC to the
		/// Country-by-Country box before the first flag rebuild.
		/// </summary>
		private void GroupCalculationSelector_Load(object sender, EventArgs e)
		{
			long __methodStart = 0;
			if (logger.ShouldTrace("GroupCalculationSelector_Load(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new object[] { sender, e }))
			{
				logger.TraceEnter("GroupCalculationSelector_Load(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new object[] { sender, e });
				__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// This inner catch handles every error from the setup, so the outer catch and
				// rethrow only run if HandleError itself throws.
				try
				{
					// The designer leaves the box ticked, so when AllowGroupCBC is false, setting
					// Checked to false raises CheckedChanged and already rebuilds the flags. When
					// it is true, Checked does not change, and the explicit call below is what
					// fills SelectedCalculations.
					cbGCBC.Enabled = this.AllowGroupCBC;
					cbGCBC.Checked = this.AllowGroupCBC;
					this.UpdateSelection();
				}
				catch (Exception loadError)
				{
					Program.HandleError(loadError, Program.Severity.Medium, null);
				}
			}
			catch (Exception ex)
			{
				if (logger.ShouldTrace("GroupCalculationSelector_Load(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new object[] { ex }))
				{
					logger.TraceLeave("GroupCalculationSelector_Load(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace("GroupCalculationSelector_Load(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceLeave("GroupCalculationSelector_Load(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		/// <summary>
		/// Rebuilds the flag value from scratch out of the four checkbox states, then enables OK
		/// only if at least one flag is set.
		/// </summary>
		private void UpdateSelection()
		{
			long __methodStart = 0;
			if (logger.ShouldTrace("UpdateSelection()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceEnter("UpdateSelection()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null);
				__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// The value is reset first; without this, the bit of a box that was just unticked
				// would stay set from the previous rebuild.
				SelectedCalculations = 0;
				if (cbGDISBS.Checked)
				{
					SelectedCalculations |= CalculationSelection.GroupDisclosureIncomeStatement;
				}
				if (cbGDDT.Checked)
				{
					SelectedCalculations |= CalculationSelection.GroupDisclosureDeferredTax;
				}
				if (cbGCTL.Checked)
				{
					SelectedCalculations |= CalculationSelection.GroupCurrentTaxLiability;
				}
				if (cbGCBC.Checked)
				{
					SelectedCalculations |= CalculationSelection.GroupCountryByCountryReport;
				}
				// The flags are widened to long, reinterpreted as ulong and compared with zero.
				// With only the Country-by-Country box unticked, three bits remain and OK stays
				// enabled; with all four unticked, the value is 0 and OK is disabled.
				btnOK.Enabled = (ulong)((long)SelectedCalculations) != 0ul;
			}
			catch (Exception ex)
			{
				if (logger.ShouldTrace("UpdateSelection()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new object[] { ex }))
				{
					logger.TraceLeave("UpdateSelection()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace("UpdateSelection()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceLeave("UpdateSelection()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		/// <summary>
		/// One handler serves all four checkboxes, because each change needs the same full rebuild
		/// regardless of which box fired.
		/// </summary>
		private void cb_CheckedChanged(object sender, EventArgs e)
		{
			long __methodStart = 0;
			if (logger.ShouldTrace("cb_CheckedChanged(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new object[] { sender, e }))
			{
				logger.TraceEnter("cb_CheckedChanged(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "sender", "e" }, new object[] { sender, e });
				__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				this.UpdateSelection();
			}
			catch (Exception ex)
			{
				if (logger.ShouldTrace("cb_CheckedChanged(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new object[] { ex }))
				{
					logger.TraceLeave("cb_CheckedChanged(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace("cb_CheckedChanged(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceLeave("cb_CheckedChanged(Object, EventArgs)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		/// <summary>
		/// Disposes the designer container when called from Dispose() with a non-null container,
		/// then always hands off to the base form, all inside the usual trace wrapper.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			long __methodStart = 0;
			if (logger.ShouldTrace("Dispose(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "disposing" }, new object[] { disposing }))
			{
				logger.TraceEnter("Dispose(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "disposing" }, new object[] { disposing });
				__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			catch (Exception ex)
			{
				if (logger.ShouldTrace("Dispose(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new object[] { ex }))
				{
					logger.TraceLeave("Dispose(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace("Dispose(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceLeave("Dispose(Boolean)", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}

		/// <summary>
		/// Builds and lays out the controls with layout suspended, and creates all four boxes
		/// ticked. Each box is ticked before its CheckedChanged handler is attached, so no rebuild
		/// runs during construction. OK and Cancel carry DialogResult values and are the form's
		/// Accept and Cancel buttons, so Enter and Escape close the dialog with those results. The
		/// Load handler is attached last.
		/// </summary>
		private void InitializeComponent()
		{
			long __methodStart = 0;
			if (logger.ShouldTrace("InitializeComponent()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceEnter("InitializeComponent()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null);
				__methodStart = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenveFen.Client.Forms.Dialogs.Calculations.Group.GroupCalculationSelector));
				this.btnCancel = new System.Windows.Forms.Button();
				this.btnOK = new System.Windows.Forms.Button();
				this.gbSelect = new System.Windows.Forms.GroupBox();
				this.cbGCBC = new System.Windows.Forms.CheckBox();
				this.cbGCTL = new System.Windows.Forms.CheckBox();
				this.cbGDDT = new System.Windows.Forms.CheckBox();
				this.cbGDISBS = new System.Windows.Forms.CheckBox();
				this.gbSelect.SuspendLayout();
				this.SuspendLayout();
				this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
				this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.btnCancel.Location = new System.Drawing.Point(205, 137);
				this.btnCancel.Name = "btnCancel";
				this.btnCancel.Size = new System.Drawing.Size(75, 23);
				this.btnCancel.TabIndex = 2;
				this.btnCancel.Text = "Cancel";
				this.btnCancel.UseVisualStyleBackColor = true;
				this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
				this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.btnOK.Location = new System.Drawing.Point(124, 137);
				this.btnOK.Name = "btnOK";
				this.btnOK.Size = new System.Drawing.Size(75, 23);
				this.btnOK.TabIndex = 1;
				this.btnOK.Text = "&OK";
				this.btnOK.UseVisualStyleBackColor = true;
				this.gbSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
				this.gbSelect.Controls.Add(this.cbGCBC);
				this.gbSelect.Controls.Add(this.cbGCTL);
				this.gbSelect.Controls.Add(this.cbGDDT);
				this.gbSelect.Controls.Add(this.cbGDISBS);
				this.gbSelect.Location = new System.Drawing.Point(12, 12);
				this.gbSelect.Name = "gbSelect";
				this.gbSelect.Size = new System.Drawing.Size(268, 119);
				this.gbSelect.TabIndex = 0;
				this.gbSelect.TabStop = false;
				this.cbGCBC.AutoSize = true;
				this.cbGCBC.Checked = true;
				this.cbGCBC.CheckState = System.Windows.Forms.CheckState.Checked;
				this.cbGCBC.Location = new System.Drawing.Point(6, 88);
				this.cbGCBC.Name = "cbGCBC";
				this.cbGCBC.Size = new System.Drawing.Size(192, 17);
				this.cbGCBC.TabIndex = 3;
				this.cbGCBC.Text = "Group Country-by-Country Report";
				this.cbGCBC.UseVisualStyleBackColor = true;
				this.cbGCBC.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
				this.cbGCTL.AutoSize = true;
				this.cbGCTL.Checked = true;
				this.cbGCTL.CheckState = System.Windows.Forms.CheckState.Checked;
				this.cbGCTL.Location = new System.Drawing.Point(6, 65);
				this.cbGCTL.Name = "cbGCTL";
				this.cbGCTL.Size = new System.Drawing.Size(203, 17);
				this.cbGCTL.TabIndex = 2;
				this.cbGCTL.Text = "Group Disclosure Current Tax Liability";
				this.cbGCTL.UseVisualStyleBackColor = true;
				this.cbGCTL.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
				this.cbGDDT.AutoSize = true;
				this.cbGDDT.Checked = true;
				this.cbGDDT.CheckState = System.Windows.Forms.CheckState.Checked;
				this.cbGDDT.Location = new System.Drawing.Point(6, 42);
				this.cbGDDT.Name = "cbGDDT";
				this.cbGDDT.Size = new System.Drawing.Size(173, 17);
				this.cbGDDT.TabIndex = 1;
				this.cbGDDT.Text = "Group Disclosure Deferred Tax";
				this.cbGDDT.UseVisualStyleBackColor = true;
				this.cbGDDT.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
				this.cbGDISBS.AutoSize = true;
				this.cbGDISBS.Checked = true;
				this.cbGDISBS.CheckState = System.Windows.Forms.CheckState.Checked;
				this.cbGDISBS.Location = new System.Drawing.Point(6, 19);
				this.cbGDISBS.Name = "cbGDISBS";
				this.cbGDISBS.Size = new System.Drawing.Size(197, 17);
				this.cbGDISBS.TabIndex = 0;
				this.cbGDISBS.Text = "Group Disclosure Income Statement";
				this.cbGDISBS.UseVisualStyleBackColor = true;
				this.cbGDISBS.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
				this.AcceptButton = this.btnOK;
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.CancelButton = this.btnCancel;
				this.ClientSize = new System.Drawing.Size(292, 172);
				this.Controls.Add(this.gbSelect);
				this.Controls.Add(this.btnOK);
				this.Controls.Add(this.btnCancel);
				this.MaximizeBox = false;
				this.Name = "GroupCalculationSelector";
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				this.Text = "Select Group Calculations...";
				this.Load += new System.EventHandler(this.GroupCalculationSelector_Load);
				this.gbSelect.ResumeLayout(false);
				this.gbSelect.PerformLayout();
				this.ResumeLayout(false);
			}
			catch (Exception ex)
			{
				if (logger.ShouldTrace("InitializeComponent()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, new string[] { "$exception" }, new object[] { ex }))
				{
					logger.TraceLeave("InitializeComponent()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace("InitializeComponent()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, (string[])null, (object[])null))
			{
				logger.TraceLeave("InitializeComponent()", new Tuple<string, string>[] { Tuple.Create("traceLevel", "2") }, __methodStart, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
			}
		}
	}
}
