/*
 * A modal dialog that collects a start and end date, which callers read through StartDate and
 * EndDate after it closes with OK. Select closes it only when the start day is strictly before the
 * end day; otherwise it shows an error and stays open. While the month-end box is checked, each
 * end date picked snaps to the last day of its month.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Group;

public class GroupDatesSelector : Base.AutoCloseBaseForm
{
	private IContainer components;
	private Label label1;
	private Button btnCancel;
	private Button btnSelect;
	private DateTimePicker dtpStartDate;
	private DateTimePicker dtpEndDate;
	private Label label2;
	private CheckBox chkMonthEnd;

	public DateTime StartDate
	{
		get
		{
			// Time of day is dropped, so the checks in btnSelect_Click compare whole days.
			return dtpStartDate.Value.Date;
		}
		set
		{
			dtpStartDate.Value = value;
		}
	}

	public DateTime EndDate
	{
		get
		{
			return dtpEndDate.Value.Date;
		}
		set
		{
			dtpEndDate.Value = value;
		}
	}

	public GroupDatesSelector()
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

	private void dtpEndDate_ValueChanged(object sender, EventArgs e)
	{
		if (chkMonthEnd.Checked)
		{
			DateTime date = dtpEndDate.Value.Date;
			// For example, the 10th of February in a leap year becomes the 29th. Setting Value can
			// raise this handler again, but that pass computes the same date.
			dtpEndDate.Value = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
		}
	}

	private void btnSelect_Click(object sender, EventArgs e)
	{
		if (StartDate > EndDate)
		{
			XtraMessageBox.Show(this, "The start date cannot be after the end date.", "Invalid date selection", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		else if (StartDate == EndDate)
		{
			// Equal days are rejected, so a valid range spans at least two calendar days.
			XtraMessageBox.Show(this, "The end date cannot be the same as the start date.", "Invalid date selection", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		else
		{
			base.DialogResult = DialogResult.OK;
			Close();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(GroupDatesSelector));
		label1 = new Label();
		btnCancel = new Button();
		btnSelect = new Button();
		dtpStartDate = new DateTimePicker();
		dtpEndDate = new DateTimePicker();
		label2 = new Label();
		chkMonthEnd = new CheckBox();
		SuspendLayout();
		label1.AutoSize = true;
		label1.Location = new System.Drawing.Point(10, 12);
		label1.Name = "label1";
		label1.Size = new System.Drawing.Size(38, 13);
		label1.TabIndex = 0;
		label1.Text = "Start :";
		btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btnCancel.DialogResult = DialogResult.Cancel;
		btnCancel.Location = new System.Drawing.Point(177, 91);
		btnCancel.Name = "btnCancel";
		btnCancel.Size = new System.Drawing.Size(75, 23);
		btnCancel.TabIndex = 6;
		btnCancel.Text = "Cancel";
		btnCancel.UseVisualStyleBackColor = true;
		btnSelect.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btnSelect.Location = new System.Drawing.Point(96, 91);
		btnSelect.Name = "btnSelect";
		btnSelect.Size = new System.Drawing.Size(75, 23);
		btnSelect.TabIndex = 5;
		btnSelect.Text = "&Select";
		btnSelect.UseVisualStyleBackColor = true;
		btnSelect.Click += btnSelect_Click;
		dtpStartDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		dtpStartDate.Location = new System.Drawing.Point(51, 12);
		dtpStartDate.Name = "dtpStartDate";
		dtpStartDate.Size = new System.Drawing.Size(201, 21);
		dtpStartDate.TabIndex = 1;
		dtpEndDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		dtpEndDate.Location = new System.Drawing.Point(51, 42);
		dtpEndDate.Name = "dtpEndDate";
		dtpEndDate.Size = new System.Drawing.Size(201, 21);
		dtpEndDate.TabIndex = 3;
		dtpEndDate.ValueChanged += dtpEndDate_ValueChanged;
		label2.AutoSize = true;
		label2.Location = new System.Drawing.Point(10, 42);
		label2.Name = "label2";
		label2.Size = new System.Drawing.Size(32, 13);
		label2.TabIndex = 2;
		label2.Text = "End :";
		chkMonthEnd.AutoSize = true;
		chkMonthEnd.Checked = true;
		chkMonthEnd.CheckState = CheckState.Checked;
		chkMonthEnd.Location = new System.Drawing.Point(51, 68);
		chkMonthEnd.Name = "chkMonthEnd";
		chkMonthEnd.Size = new System.Drawing.Size(181, 17);
		chkMonthEnd.TabIndex = 4;
		chkMonthEnd.Text = "End of period falls on month end";
		chkMonthEnd.UseVisualStyleBackColor = true;
		base.AcceptButton = btnSelect;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.CancelButton = btnCancel;
		base.ClientSize = new System.Drawing.Size(264, 126);
		base.Controls.Add(chkMonthEnd);
		base.Controls.Add(dtpEndDate);
		base.Controls.Add(label2);
		base.Controls.Add(dtpStartDate);
		base.Controls.Add(btnSelect);
		base.Controls.Add(btnCancel);
		base.Controls.Add(label1);
		base.MaximizeBox = false;
		MaximumSize = new System.Drawing.Size(400, 165);
		MinimumSize = new System.Drawing.Size(274, 158);
		base.Name = "GroupDatesSelector";
		base.StartPosition = FormStartPosition.CenterParent;
		Text = "Select Group Disclosure Dates";
		ResumeLayout(false);
		PerformLayout();
	}
}
