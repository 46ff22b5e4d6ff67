/*
 * Lets the user pick one journal push destination for a tax period and edit its settings. When the
 * form is shown, it builds one navigation page per control returned by
 * JournalPushDestinationsUserControlBase.GetImplementingControls and tags each page with that
 * control's type name. It then fetches the saved definition from the server, selects the page
 * whose tag matches the stored template type, and loads the stored settings into that page's
 * control. Done validates the selected control, copies its type name and settings into the
 * definition, and posts it back. The selected page's first child control is the single point
 * through which settings are read and written.
 */
#region Using Directives

using DevExpress.Utils;
using DevExpress.Utils.Animation;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Integration.JournalPosting;
using RenveFen.Client.Helpers;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities.WaitOperations;

#endregion

namespace RenveFen.Client.Forms.Integration;

public class JournalPushingTemplate : AutoCloseBaseForm, IIntegrationDataObjectProvider
{
	#region Private Fields

	/// <summary>
	/// Starts null. It is filled by LoadDefinitionData during Shown, and btnDone_Click writes into
	/// it, so saving relies on that load having run first.
	/// </summary>
	private JournalPushingDefinition _currentDefinition;
	private readonly int _currentTaxPeriodId;

	private IContainer components;
	private LayoutControl layoutControl1;
	private LayoutControlGroup layoutControlGroup1;
	private NavigationPane navigationPaneSource;
	private LayoutControlItem layoutControlItem1;
	private SimpleButton btnCancel;
	private SimpleButton btnDone;
	private LayoutControlItem layoutControlItem2;
	private LayoutControlItem layoutControlItem3;
	private EmptySpaceItem emptySpaceItem1;

	/// <summary>
	/// Gets the records that were provided from the previous form on constructor instantiation
	/// </summary>
	public object[] DataObjects { get; }

	#endregion

	#region Construction / Destruction

	public JournalPushingTemplate(int currentTaxPeriodId, object[] dataObjects) : this()
	{
		// The period id is used to fetch the definition and is also stamped onto it when saving.
		_currentTaxPeriodId = currentTaxPeriodId;
		DataObjects = dataObjects;
	}
	private JournalPushingTemplate()
	{
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	#endregion

	#region Private Methods

	private void DataSheetPushing_Shown(object sender, EventArgs e)
	{
		WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Loading data sources...", string.Empty), controller =>
		{
			LoadDataSources();
			LoadDefinitionData();
		});

		// This runs after the blocking load, so the page chosen by a saved template type is shown,
		// and the first page is shown when none was chosen.
		if (navigationPaneSource.SelectedPage is NavigationPage selectedPage)
			selectedPage.Show();
		else
			navigationPaneSource.Pages[0].Show();
	}

	private void LoadDefinitionData()
	{
		// A null server reply falls back to a fresh definition, so a period with nothing saved
		// opens with no template type chosen.
		_currentDefinition = Utils.ServerPostCall<JournalPushingDefinition>("JournalPushing/RetrieveJournalPushDefinition", _currentTaxPeriodId) ?? new JournalPushingDefinition();

		if (!string.IsNullOrWhiteSpace(_currentDefinition.TemplateType))
		{
			// This runs after LoadDataSources, so the pages already exist. Single throws if the
			// stored name matches no page tag or matches more than one.
			navigationPaneSource.SelectedPage = navigationPaneSource.Pages.Single(x => x.Tag.ToString() == _currentDefinition.TemplateType) as NavigationPage;
		}

		// Finally, load the settings related to the users selection.
		LoadSettings(_currentDefinition);
	}

	private void LoadDataSources()
	{
		navigationPaneSource.SuspendLayout();

		// Each page's Tag is set to the control's type name, the same string btnDone_Click saves
		// as TemplateType. The lookup in LoadDefinitionData depends on these staying equal.
		foreach (JournalPushDestinationsUserControlBase userControlInstance in JournalPushDestinationsUserControlBase.GetImplementingControls())
		{
			var pageTemplate = new NavigationPage
			{
				Caption = userControlInstance.Title,
				Image = userControlInstance.Icon
			};

			userControlInstance.Dock = DockStyle.Fill;

			pageTemplate.Controls.Add(userControlInstance);
			pageTemplate.Tag = userControlInstance.GetType().Name;

			pageTemplate.VerticalScroll.Enabled = true;
			pageTemplate.VerticalScroll.Visible = true;

			navigationPaneSource.Pages.Add(pageTemplate);
		}

		navigationPaneSource.ResumeLayout(true);
	}

	private JournalPushDestinationsUserControlBase GetCurrentDataSourceUserControl()
	{
		// Treats the page's first child as its destination control. Returns null when no page is
		// selected.
		return navigationPaneSource.SelectedPage?.Controls[0] as JournalPushDestinationsUserControlBase;
	}

	private void SaveSettings(JournalPushingDefinition journalPushingDefinition)
	{
		journalPushingDefinition.Settings = GetCurrentDataSourceUserControl().SaveSettings();
	}

	private void LoadSettings(JournalPushingDefinition journalPushingDefinition)
	{
		try
		{
			// Any exception from the control's own settings parsing becomes a warning instead of
			// closing the form, so the user can re-enter values and save.
			GetCurrentDataSourceUserControl().LoadSettings(journalPushingDefinition.Settings);
		}
		catch (Exception)
		{
			XtraMessageBox.Show("There was an error loading the settings for the journal pushing definition.  Please check your settings as some or all of them may have reset.", "Load settings...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}

	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(JournalPushingTemplate));
		this.layoutControl1 = new LayoutControl();
		this.btnCancel = new SimpleButton();
		this.btnDone = new SimpleButton();
		this.navigationPaneSource = new NavigationPane();
		this.layoutControlGroup1 = new LayoutControlGroup();
		this.layoutControlItem1 = new LayoutControlItem();
		this.layoutControlItem2 = new LayoutControlItem();
		this.layoutControlItem3 = new LayoutControlItem();
		this.emptySpaceItem1 = new EmptySpaceItem();
		((ISupportInitialize)this.layoutControl1).BeginInit();
		this.layoutControl1.SuspendLayout();
		((ISupportInitialize)this.navigationPaneSource).BeginInit();
		((ISupportInitialize)this.layoutControlGroup1).BeginInit();
		((ISupportInitialize)this.layoutControlItem1).BeginInit();
		((ISupportInitialize)this.layoutControlItem2).BeginInit();
		((ISupportInitialize)this.layoutControlItem3).BeginInit();
		((ISupportInitialize)this.emptySpaceItem1).BeginInit();
		this.SuspendLayout();
		// 
		// layoutControl1
		// 
		this.layoutControl1.Controls.Add(this.btnCancel);
		this.layoutControl1.Controls.Add(this.btnDone);
		this.layoutControl1.Controls.Add(this.navigationPaneSource);
		this.layoutControl1.Dock = DockStyle.Fill;
		this.layoutControl1.Location = new Point(0, 0);
		this.layoutControl1.Name = "layoutControl1";
		this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(1102, 202, 650, 400);
		this.layoutControl1.Root = this.layoutControlGroup1;
		this.layoutControl1.Size = new Size(1123, 705);
		this.layoutControl1.TabIndex = 0;
		this.layoutControl1.Text = "layoutControl1";
		// 
		// btnCancel
		// 
		this.btnCancel.CausesValidation = false;
		this.btnCancel.ImageOptions.Image = RenveFen.Client.Properties.Resources.cancel_16x16;
		this.btnCancel.Location = new Point(1031, 671);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new Size(80, 22);
		this.btnCancel.StyleController = this.layoutControl1;
		this.btnCancel.TabIndex = 6;
		this.btnCancel.Text = "Cancel";
		this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
		// 
		// btnDone
		// 
		this.btnDone.ImageOptions.Image = RenveFen.Client.Properties.Resources.accept;
		this.btnDone.Location = new Point(936, 671);
		this.btnDone.Name = "btnDone";
		this.btnDone.Size = new Size(91, 22);
		this.btnDone.StyleController = this.layoutControl1;
		this.btnDone.TabIndex = 5;
		this.btnDone.Text = "Done";
		this.btnDone.Click += new EventHandler(this.btnDone_Click);
		// 
		// navigationPaneSource
		// 
		this.navigationPaneSource.AllowTransitionAnimation = DefaultBoolean.False;
		this.navigationPaneSource.Location = new Point(12, 12);
		this.navigationPaneSource.Name = "navigationPaneSource";
		this.navigationPaneSource.PageProperties.ShowCollapseButton = false;
		this.navigationPaneSource.PageProperties.ShowExpandButton = false;
		this.navigationPaneSource.RegularSize = new Size(776, 426);
		this.navigationPaneSource.SelectedPage = null;
		this.navigationPaneSource.Size = new Size(1099, 655);
		this.navigationPaneSource.TabIndex = 4;
		this.navigationPaneSource.Text = "navigationPane1";
		this.navigationPaneSource.TransitionType = Transitions.Dissolve;
		this.navigationPaneSource.PageAdded += new NavigationPageEventHandler(this.navigationPaneSource_PageAdded);
		// 
		// layoutControlGroup1
		// 
		this.layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
		this.layoutControlGroup1.GroupBordersVisible = false;
		this.layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
			this.layoutControlItem1,
			this.layoutControlItem2,
			this.layoutControlItem3,
			this.emptySpaceItem1});
		this.layoutControlGroup1.Name = "Root";
		this.layoutControlGroup1.Size = new Size(1123, 705);
		this.layoutControlGroup1.TextVisible = false;
		// 
		// layoutControlItem1
		// 
		this.layoutControlItem1.Control = this.navigationPaneSource;
		this.layoutControlItem1.Location = new Point(0, 0);
		this.layoutControlItem1.Name = "layoutControlItem1";
		this.layoutControlItem1.Size = new Size(1103, 659);
		this.layoutControlItem1.TextSize = new Size(0, 0);
		this.layoutControlItem1.TextVisible = false;
		// 
		// layoutControlItem2
		// 
		this.layoutControlItem2.Control = this.btnDone;
		this.layoutControlItem2.Location = new Point(924, 659);
		this.layoutControlItem2.Name = "layoutControlItem2";
		this.layoutControlItem2.Size = new Size(95, 26);
		this.layoutControlItem2.TextSize = new Size(0, 0);
		this.layoutControlItem2.TextVisible = false;
		// 
		// layoutControlItem3
		// 
		this.layoutControlItem3.Control = this.btnCancel;
		this.layoutControlItem3.Location = new Point(1019, 659);
		this.layoutControlItem3.Name = "layoutControlItem3";
		this.layoutControlItem3.Size = new Size(84, 26);
		this.layoutControlItem3.TextSize = new Size(0, 0);
		this.layoutControlItem3.TextVisible = false;
		// 
		// emptySpaceItem1
		// 
		this.emptySpaceItem1.AllowHotTrack = false;
		this.emptySpaceItem1.Location = new Point(0, 659);
		this.emptySpaceItem1.Name = "emptySpaceItem1";
		this.emptySpaceItem1.Size = new Size(924, 26);
		this.emptySpaceItem1.TextSize = new Size(0, 0);
		// 
		// JournalPushingTemplate
		// 
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(1123, 705);
		this.Controls.Add(this.layoutControl1);
		this.Name = "JournalPushingTemplate";
		this.StartPosition = FormStartPosition.CenterScreen;
		this.Text = "Journal Pushing Template";
		this.Shown += new EventHandler(this.DataSheetPushing_Shown);
		((ISupportInitialize)this.layoutControl1).EndInit();
		this.layoutControl1.ResumeLayout(false);
		((ISupportInitialize)this.navigationPaneSource).EndInit();
		((ISupportInitialize)this.layoutControlGroup1).EndInit();
		((ISupportInitialize)this.layoutControlItem1).EndInit();
		((ISupportInitialize)this.layoutControlItem2).EndInit();
		((ISupportInitialize)this.layoutControlItem3).EndInit();
		((ISupportInitialize)this.emptySpaceItem1).EndInit();
		this.ResumeLayout(false);
	}

	#endregion

	#region Event Handling

	private void btnDone_Click(object sender, EventArgs e)
	{
		// If the control reports invalid input, the dialog stays open and nothing is sent.
		if (GetCurrentDataSourceUserControl().IsValid())
		{
			WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Saving journal pushing details...", string.Empty), controller =>
			{
				_currentDefinition.TaxPeriodID = _currentTaxPeriodId;
				// The stored type name is what later reselects this page when the definition is
				// loaded again.
				_currentDefinition.TemplateType = GetCurrentDataSourceUserControl().GetType().Name;

				SaveSettings(_currentDefinition);

				// The bool reply is not checked, so the dialog closes with OK whatever the server
				// returns.
				Utils.ServerPostCall<bool>("JournalPushing/SaveJournalPushingDefinition", _currentDefinition);

				DialogResult = DialogResult.OK;

				Close();
			});
		}
	}

	private void btnCancel_Click(object sender, EventArgs e)
	{
		// Nothing is posted on cancel, so the server keeps its previous definition.
		DialogResult = DialogResult.Cancel;
		Dispose(true);
		Close();
	}

	private void navigationPaneSource_PageAdded(object sender, NavigationPageEventArgs e)
	{

	}

	#endregion
}
