/*
 * Lets the user edit two settings: the workbook auto-save interval and whether comments appear in
 * tooltips. On load, it reads the current interval from the main form's workbook manager and
 * selects the matching combo entry, and it reads the tooltip flag from the shared user-settings
 * singleton. On save, it turns the combo text back into minutes, pushes them to both the settings
 * and the main form, stores the tooltip flag, and closes.
 */
using System;
using System.Windows.Forms;

using RenveFen.Tracer.Serilog.Adapters;

using RenveFen.Utilities.Configuration;

using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Base.Dialogs
{
public class UserSettingsEditDialog : XtraForm
{
    static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(UserSettingsEditDialog));

	private RenveFenUserSettingsManager _renveFenUserSettingsManager;

	private System.ComponentModel.IContainer components;
	private Label labelAutoSaveOptions;
	private ComboBox comboBoxAutoSave;
	private Button buttonSave;
	private Label label1;
	private CheckBox checkBoxDisplayCommentsInToolTips;

	public UserSettingsEditDialog()
	{
		InitializeComponent();
		_renveFenUserSettingsManager = RenveFenUserSettingsManager.Instance;
	}

	/// <summary>
	/// Matches the combo text exactly against the item strings added in InitializeComponent, so
	/// renaming an item breaks its mapping; unmatched text (the default combo style allows typing)
	/// returns 0, meaning no autosave.
	/// </summary>
	private int getAutoSaveMinutes()
	{
        int autoSaveMinutes = 0;
        switch(comboBoxAutoSave.Text)
        {
			case "Dont Autosave Workbooks":
				autoSaveMinutes = 0;
				break;
			case "Every 1 Minute":
				autoSaveMinutes = 1;
				break;
			case "Every 5 Minutes":
				autoSaveMinutes = 5;
				break;
			case "Every 10 Minutes":
				autoSaveMinutes = 10;
				break;
			case "Every 15 Minutes":
				autoSaveMinutes = 15;
				break;
			case "Every 20 Minutes":
				autoSaveMinutes = 20;
				break;

			case "Every 30 Minutes":
				autoSaveMinutes = 30;
				break;

			case "Every 45 Minutes":
				autoSaveMinutes = 45;
				break;

			case "Every 60 Minutes":
				autoSaveMinutes = 60;
				break;

        }
        return autoSaveMinutes;
    }

	private void buttonSave_Click(object sender, EventArgs e)
	{
        int autoSaveMinutes = getAutoSaveMinutes();
        // The interval is stored in the settings and applied to the live workbook manager, so both
        // stay in step.
        _renveFenUserSettingsManager.CurrentSettings.UserAutoSaveInterval = autoSaveMinutes;
        Program.MainTCForm.SetWorkbookManagerAutoSaveSettings(autoSaveMinutes);

        // Display Options
        if(checkBoxDisplayCommentsInToolTips.Checked)
        	_renveFenUserSettingsManager.CurrentSettings.SetDisplayCommentsInTooltips(true);
        else
        	_renveFenUserSettingsManager.CurrentSettings.SetDisplayCommentsInTooltips(false);

        Close();
    }

	private void UserSettingsEditDialog_Load(object sender, EventArgs e)
	{
        int autoSaveInterval = Program.MainTCForm.GetWorkbookManagerAutoSaveInterval();

        // Index 4 is the fallback for intervals not listed, e.g. 7 shows "Every 15 Minutes"; each
        // index must match the item order in InitializeComponent.
        comboBoxAutoSave.SelectedIndex = 4; // Default - 15 minutes
        switch(autoSaveInterval)
        {
			case 0:
				comboBoxAutoSave.SelectedIndex = 0;
				break;
			case 1:
				comboBoxAutoSave.SelectedIndex = 1;
				break;
			case 5:
				comboBoxAutoSave.SelectedIndex = 2;
				break;
			case 10:
				comboBoxAutoSave.SelectedIndex = 3;
				break;
			case 15:
				comboBoxAutoSave.SelectedIndex = 4;
				break;
			case 20:
				comboBoxAutoSave.SelectedIndex = 5;
				break;
			case 30:
				comboBoxAutoSave.SelectedIndex = 6;
				break;
			case 45:
				comboBoxAutoSave.SelectedIndex = 7;
				break;
			case 60:
				comboBoxAutoSave.SelectedIndex = 8;
				break;
        }

        // The tooltip flag comes from the settings object, unlike the interval, which is read from
        // the main form.
        checkBoxDisplayCommentsInToolTips.Checked = _renveFenUserSettingsManager.CurrentSettings.DisplayCommentsInTooltips;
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
		labelAutoSaveOptions = new Label();
		comboBoxAutoSave = new ComboBox();
		buttonSave = new Button();
		label1 = new Label();
		checkBoxDisplayCommentsInToolTips = new CheckBox();
		SuspendLayout();
		//
		// labelAutoSaveOptions
		//
		labelAutoSaveOptions.AutoSize = true;
		labelAutoSaveOptions.Location = new System.Drawing.Point(17, 56);
		labelAutoSaveOptions.Name = "labelAutoSaveOptions";
		labelAutoSaveOptions.Size = new System.Drawing.Size(164, 13);
		labelAutoSaveOptions.TabIndex = 0;
		labelAutoSaveOptions.Text = "Workbook Auto Save Settings:";
		//
		// comboBoxAutoSave
		//
		comboBoxAutoSave.FormattingEnabled = true;
		comboBoxAutoSave.Items.AddRange(new object[] {
			"Dont Autosave Workbooks",
			"Every 1 Minute",
			"Every 5 Minutes",
			"Every 10 Minutes",
			"Every 15 Minutes",
			"Every 20 Minutes",
			"Every 30 Minutes",
			"Every 45 Minutes",
			"Every 60 Minutes"});
		comboBoxAutoSave.Location = new System.Drawing.Point(202, 53);
		comboBoxAutoSave.Name = "comboBoxAutoSave";
		comboBoxAutoSave.Size = new System.Drawing.Size(227, 21);
		comboBoxAutoSave.TabIndex = 1;
		//
		// buttonSave
		//
		buttonSave.Location = new System.Drawing.Point(354, 90);
		buttonSave.Name = "buttonSave";
		buttonSave.Size = new System.Drawing.Size(75, 23);
		buttonSave.TabIndex = 2;
		buttonSave.Text = "Save Changes";
		buttonSave.UseVisualStyleBackColor = true;
		buttonSave.Click += new EventHandler(buttonSave_Click);
		//
		// label1
		//
		label1.AutoSize = true;
		label1.Location = new System.Drawing.Point(17, 24);
		label1.Name = "label1";
		label1.Size = new System.Drawing.Size(167, 13);
		label1.TabIndex = 0;
		label1.Text = "Display Comments On Tooltips:";
		//
		// checkBoxDisplayCommentsInToolTips
		//
		checkBoxDisplayCommentsInToolTips.AutoSize = true;
		checkBoxDisplayCommentsInToolTips.Location = new System.Drawing.Point(202, 23);
		checkBoxDisplayCommentsInToolTips.Name = "checkBoxDisplayCommentsInToolTips";
		checkBoxDisplayCommentsInToolTips.Size = new System.Drawing.Size(15, 14);
		checkBoxDisplayCommentsInToolTips.TabIndex = 3;
		checkBoxDisplayCommentsInToolTips.UseVisualStyleBackColor = true;
		//
		// UserSettingsEditDialog
		//
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(441, 132);
		Controls.Add(checkBoxDisplayCommentsInToolTips);
		Controls.Add(buttonSave);
		Controls.Add(comboBoxAutoSave);
		Controls.Add(label1);
		Controls.Add(labelAutoSaveOptions);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = "UserSettingsEditDialog";
		Text = "User Settings:";
		Load += new EventHandler(UserSettingsEditDialog_Load);
		ResumeLayout(false);
		PerformLayout();
	}
}
}
