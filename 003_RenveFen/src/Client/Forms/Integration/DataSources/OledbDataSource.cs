/*
 * A WinForms control that takes an OLE DB connection string and a parameterised query, runs the
 * query and returns the rows as a DataTable. GetData substitutes parameters into the query text
 * using the parent form's data objects. LoadDataFromOLE then opens a fresh connection through
 * GetOpenOleConnection, fills a table and closes the connection. The Connect button and the
 * connection-string builder use the same opening path, and connection failures are reported in
 * message boxes. Settings are saved and loaded as JSON through OleDataSourceSettings.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    /// <summary>
    /// Host-facing data source: the base class surface is GetData, LoadSettings, SaveSettings and
    /// the title and icon properties.
    /// </summary>
    public class OledbDataSource : DataSourceUserControlBase
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Shared registry instance used only to resolve parameter placeholders in the query text
        /// before it is run.
        /// </summary>
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;

        public OledbDataSource()
        {
            InitializeComponent();
        }

        public override string DataSourceSummaryTitle
        {
            get { return "Data source"; }
        }

        public override string Title
        {
            get { return "Data source"; }
        }

        public override Image Icon
        {
            get { return Properties.Resources.datasource; }
        }

        public override DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController)
        {
            // Parameter values come from the parent form's data objects, so the control must sit
            // on a form implementing IIntegrationDataObjectProvider.
            var sql = _integrationSystemParameterRegistry.ResolveParameters(parameterTextUserControl.CurrentValue, true, (ParentForm as IIntegrationDataObjectProvider).DataObjects);
            // Returns null when no connection could be opened.
            return LoadDataFromOLE(sql);
        }

        private void connStringBuilder_Click(object sender, EventArgs e)
        {
            // The TextBox itself, not its text, is handed to the dialog as ResultString.
            new ConnectionStringMaker()
            {
                ResultString = OleConnStr
            }.ShowDialog();
            
            // Skipping the test on empty text avoids the "no connection string" prompt after the
            // dialog closes with nothing entered.
            if (OleConnStr.Text.Length > 0)
            {
                TryConnectToOledb();
            }
        }


        #region DBConnect and load data
        /// <summary>
        /// Attempts to connect to an Oledb source and verifies the connection seems valid. 
        /// Uses the connection string stored in OleConnStr.Text. 
        /// </summary>
        /// <returns></returns>
        private bool TryConnectToOledb()
        {
            // Delegates with an empty schema name.
            return TryConnectToOledb("");
        }

        /// <summary>
        /// Attempts to connect to an Oldedb source and verifies the connection seems valid. 
        /// Uses the connection string stored in OleConnStr.Text.
        /// </summary>
        /// <param name="schema"> The schema to connect to.</param>
        /// <returns></returns>
        private bool TryConnectToOledb(string schema)
        {
            // The schema list is cleared before every attempt, including failed ones.
            OLESelectSchemaList.Items.Clear();

            var conn = GetOpenOleConnection();
            if (conn != null)
            {
                // The connection is opened only to prove it works, then closed straight away, so
                // the result is just true or false.
                conn.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates and opens a Oldedb connection if the user has filled out all the necessary information. 
        /// If the user has not filled out everything this function prompts a message telling them to do so.
        /// </summary>
        /// <returns></returns>
        private OleDbConnection GetOpenOleConnection()
        {
            // Checked before building OleDbConnection; an empty string produces the prompt and
            // null rather than an exception.
            if (this.OleConnStr.Text.Length == 0)
            {
                MessageBox.Show("There is no connection string. Please fill out the connection parameters.");
                return null;
            }

            OleDbConnection conn = null;
            bool connectionSucceeded = true;

            // Any exception, from a malformed string in the constructor or from Open, is caught
            // and turned into a message plus null. Callers treat null as failure.
            try
            {
                conn = new OleDbConnection(OleConnStr.Text);
                conn.Open();
            }
            catch
            {
                MessageBox.Show(
                    "Could not establish a connection to the source. Please check your connection string and make sure you can access the source.");
                connectionSucceeded = false;
            }

            if (connectionSucceeded)
            {
                return conn;
            }

            return null;
        }


        private void btnConnect_Click(object sender, EventArgs e)
        {
            TryConnectToOledb();
        }

        private void OLESelectSchemaList_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs the string in SQLString against the Oldedb source 
        /// and returns the results in a DataTable.
        /// </summary>
        /// <param name="SQLString"></param>
        /// <returns></returns>
        private DataTable LoadDataFromOLE(string SQLString)
        {
            // Each query opens its own connection instead of reusing one from an earlier Connect
            // click.
            OleDbConnection conn = GetOpenOleConnection();
            if (conn != null)
            {
                OleDbDataAdapter query = new OleDbDataAdapter(new OleDbCommand(SQLString, conn));
                System.Data.DataTable dataTable = new System.Data.DataTable();
                // Fill leaves an already open connection open, so the explicit Close below is what
                // releases it.
                query.Fill(dataTable);
                conn.Close();
                return dataTable;
            }

            // The user also sees the specific message already shown by GetOpenOleConnection, so a
            // failed run shows two message boxes.
            MessageBox.Show("Failed to connect to the data source");
            return null;
        }
        #endregion

        private void btnFetchData_Click(object sender, EventArgs e)
        {
            // Does not query here; it raises the parameters-updated event, leaving the owner to
            // call GetData.
            OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        public override void LoadSettings(string settings)
        {
            // Expects the JSON shape produced by SaveSettings.
            var settingsObj = JsonConvert.DeserializeObject<OleDataSourceSettings>(settings);

            // A missing filter leaves the current text of txtFilterString as it is.
            if (settingsObj.FilterString != null)
            {
                txtFilterString.Text = settingsObj.FilterString;
            }
            // A missing query leaves the current text of parameterTextUserControl as it is.
            if (settingsObj.QueryString != null)
            {
                parameterTextUserControl.CurrentValue = ParameterisedInputValue.CreateFromSingleStringSaveValue(settingsObj.QueryString);
            }
            // An empty saved connection string leaves the current text unchanged.
            if(settingsObj.ConnectionString.Length > 0)
            {
                OleConnStr.Text = settingsObj.ConnectionString;
            }
        }

        public override string SaveSettings()
        {
            var savedSettings = new OleDataSourceSettings()
            {
                ConnectionString = OleConnStr.Text,
            };

            // SchemaName is written only when a list item is selected, and otherwise stays null in
            // the JSON.
            if (OLESelectSchemaList.SelectedItem != null)
            {
                savedSettings.SchemaName = OLESelectSchemaList.SelectedItem.ToString();
            }

            savedSettings.FilterString = txtFilterString.Text;
            // Stored as a single string; LoadSettings turns it back with
            // CreateFromSingleStringSaveValue.
            savedSettings.QueryString = parameterTextUserControl.CurrentValue.GetSingleStringForSaving();
            return JsonConvert.SerializeObject(savedSettings);
        }

        private void buttonEditQuery_Click(object sender, EventArgs e)
        {
            // The query editor opens modally and its result is not copied into this control.
            var queryForm = new OleDbQueryEditor();
            queryForm.ShowDialog();
            if (queryForm.SaveQuery) { }
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not during
            // finalisation.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lcSourceDataSource = new DevExpress.XtraLayout.LayoutControl();
            this.connStringBuilder = new System.Windows.Forms.Button();
            this.buttonEditQuery = new DevExpress.XtraEditors.SimpleButton();
            this.OLESelectSchemaList = new System.Windows.Forms.ListBox();
            this.OleConnStr = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnFetchData = new DevExpress.XtraEditors.SimpleButton();
            this.txtFilterString = new DevExpress.XtraEditors.MemoEdit();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup5 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.parameterTextUserControl = new RenveFen.Client.UserControls.ParameterTextEdit();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.lcSourceDataSource)).BeginInit();
            this.lcSourceDataSource.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtFilterString.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            this.SuspendLayout();
            // 
            // lcSourceDataSource
            // 
            this.lcSourceDataSource.Controls.Add(this.parameterTextUserControl);
            this.lcSourceDataSource.Controls.Add(this.connStringBuilder);
            this.lcSourceDataSource.Controls.Add(this.buttonEditQuery);
            this.lcSourceDataSource.Controls.Add(this.OLESelectSchemaList);
            this.lcSourceDataSource.Controls.Add(this.OleConnStr);
            this.lcSourceDataSource.Controls.Add(this.btnConnect);
            this.lcSourceDataSource.Controls.Add(this.btnFetchData);
            this.lcSourceDataSource.Controls.Add(this.txtFilterString);
            this.lcSourceDataSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcSourceDataSource.HiddenItems.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem13,
            this.layoutControlItem2,
            this.layoutControlItem1});
            this.lcSourceDataSource.Location = new System.Drawing.Point(0, 0);
            this.lcSourceDataSource.Margin = new System.Windows.Forms.Padding(4);
            this.lcSourceDataSource.Name = "lcSourceDataSource";
            this.lcSourceDataSource.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1149, 119, 812, 500);
            this.lcSourceDataSource.Root = this.layoutControlGroup5;
            this.lcSourceDataSource.Size = new System.Drawing.Size(520, 1280);
            this.lcSourceDataSource.TabIndex = 1;
            this.lcSourceDataSource.Text = "lcSourceDataSource";
            // 
            // connStringBuilder
            // 
            this.connStringBuilder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.connStringBuilder.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.connStringBuilder.Location = new System.Drawing.Point(12, 12);
            this.connStringBuilder.Margin = new System.Windows.Forms.Padding(4);
            this.connStringBuilder.Name = "connStringBuilder";
            this.connStringBuilder.Size = new System.Drawing.Size(496, 26);
            this.connStringBuilder.TabIndex = 13;
            this.connStringBuilder.Text = "Connection String Builder";
            this.connStringBuilder.UseVisualStyleBackColor = false;
            this.connStringBuilder.Click += new System.EventHandler(this.connStringBuilder_Click);
            // 
            // buttonEditQuery
            // 
            this.buttonEditQuery.Location = new System.Drawing.Point(15, 961);
            this.buttonEditQuery.Margin = new System.Windows.Forms.Padding(4);
            this.buttonEditQuery.Name = "buttonEditQuery";
            this.buttonEditQuery.Size = new System.Drawing.Size(496, 30);
            this.buttonEditQuery.StyleController = this.lcSourceDataSource;
            this.buttonEditQuery.TabIndex = 16;
            this.buttonEditQuery.Text = "Edit Query ...";
            this.buttonEditQuery.Click += new System.EventHandler(this.buttonEditQuery_Click);
            // 
            // OLESelectSchemaList
            // 
            this.OLESelectSchemaList.FormattingEnabled = true;
            this.OLESelectSchemaList.ItemHeight = 16;
            this.OLESelectSchemaList.Location = new System.Drawing.Point(12, 121);
            this.OLESelectSchemaList.Margin = new System.Windows.Forms.Padding(4);
            this.OLESelectSchemaList.Name = "OLESelectSchemaList";
            this.OLESelectSchemaList.Size = new System.Drawing.Size(589, 196);
            this.OLESelectSchemaList.TabIndex = 11;
            this.OLESelectSchemaList.SelectedIndexChanged += new System.EventHandler(this.OLESelectSchemaList_SelectedIndexChanged);
            // 
            // OleConnStr
            // 
            this.OleConnStr.Location = new System.Drawing.Point(12, 61);
            this.OleConnStr.Margin = new System.Windows.Forms.Padding(4);
            this.OleConnStr.MaxLength = 250;
            this.OleConnStr.Name = "OleConnStr";
            this.OleConnStr.Size = new System.Drawing.Size(496, 131);
            this.OleConnStr.TabIndex = 9;
            // 
            // btnConnect
            // 
            this.btnConnect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnConnect.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnConnect.Location = new System.Drawing.Point(12, 196);
            this.btnConnect.Margin = new System.Windows.Forms.Padding(4);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(496, 28);
            this.btnConnect.TabIndex = 6;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = false;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnFetchData
            // 
            this.btnFetchData.Location = new System.Drawing.Point(16, 373);
            this.btnFetchData.Margin = new System.Windows.Forms.Padding(4);
            this.btnFetchData.Name = "btnFetchData";
            this.btnFetchData.Size = new System.Drawing.Size(387, 27);
            this.btnFetchData.StyleController = this.lcSourceDataSource;
            this.btnFetchData.TabIndex = 15;
            this.btnFetchData.Text = "Run Query";
            this.btnFetchData.Click += new System.EventHandler(this.btnFetchData_Click);
            // 
            // txtFilterString
            // 
            this.txtFilterString.Location = new System.Drawing.Point(16, 173);
            this.txtFilterString.Margin = new System.Windows.Forms.Padding(4);
            this.txtFilterString.Name = "txtFilterString";
            this.txtFilterString.Size = new System.Drawing.Size(387, 163);
            this.txtFilterString.StyleController = this.lcSourceDataSource;
            this.txtFilterString.TabIndex = 14;
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.OLESelectSchemaList;
            this.layoutControlItem13.Location = new System.Drawing.Point(0, 108);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(593, 211);
            this.layoutControlItem13.Text = "Select Table To Be Imported:";
            this.layoutControlItem13.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem13.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.btnFetchData;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 291);
            this.layoutControlItem2.MaxSize = new System.Drawing.Size(0, 32);
            this.layoutControlItem2.MinSize = new System.Drawing.Size(103, 32);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(294, 26);
            this.layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.txtFilterString;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 139);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 187);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(124, 187);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(393, 187);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.Text = "Query:";
            this.layoutControlItem1.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(119, 16);
            // 
            // layoutControlGroup5
            // 
            this.layoutControlGroup5.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup5.GroupBordersVisible = false;
            this.layoutControlGroup5.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem10,
            this.layoutControlItem12,
            this.layoutControlItem11,
            this.layoutControlItem3,
            this.layoutControlItem4,
            this.emptySpaceItem1});
            this.layoutControlGroup5.Name = "Root";
            this.layoutControlGroup5.Size = new System.Drawing.Size(520, 1280);
            this.layoutControlGroup5.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.connStringBuilder;
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem10.MaxSize = new System.Drawing.Size(0, 30);
            this.layoutControlItem10.MinSize = new System.Drawing.Size(29, 30);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(500, 30);
            this.layoutControlItem10.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.OleConnStr;
            this.layoutControlItem12.Location = new System.Drawing.Point(0, 30);
            this.layoutControlItem12.MaxSize = new System.Drawing.Size(0, 154);
            this.layoutControlItem12.MinSize = new System.Drawing.Size(110, 154);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(500, 154);
            this.layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem12.Text = "Connection String:";
            this.layoutControlItem12.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem12.TextSize = new System.Drawing.Size(106, 16);
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.btnConnect;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 184);
            this.layoutControlItem11.MaxSize = new System.Drawing.Size(0, 32);
            this.layoutControlItem11.MinSize = new System.Drawing.Size(29, 32);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(500, 32);
            this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.buttonEditQuery;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 757);
            this.layoutControlItem3.MaxSize = new System.Drawing.Size(0, 34);
            this.layoutControlItem3.MinSize = new System.Drawing.Size(86, 34);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(500, 34);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 791);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(500, 469);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // parameterTextUserControl
            // 
            this.parameterTextUserControl.Location = new System.Drawing.Point(12, 228);
            this.parameterTextUserControl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.parameterTextUserControl.Name = "parameterTextUserControl";
            this.parameterTextUserControl.Size = new System.Drawing.Size(496, 537);
            this.parameterTextUserControl.TabIndex = 17;
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.parameterTextUserControl;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 216);
            this.layoutControlItem4.MinSize = new System.Drawing.Size(251, 106);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(500, 541);
            this.layoutControlItem4.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // OledbDataSource
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lcSourceDataSource);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "OledbDataSource";
            this.Size = new System.Drawing.Size(813, 2000);
            ((System.ComponentModel.ISupportInitialize)(this.lcSourceDataSource)).EndInit();
            this.lcSourceDataSource.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtFilterString.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl lcSourceDataSource;
        private System.Windows.Forms.Button connStringBuilder;
        /// <summary>
        /// Its layout item is in the layout's hidden items, so the list is not shown, but it is
        /// still cleared and read by the code above.
        /// </summary>
        private System.Windows.Forms.ListBox OLESelectSchemaList;
        /// <summary>
        /// MaxLength is 250, so longer connection strings cannot be typed into the box.
        /// </summary>
        private System.Windows.Forms.TextBox OleConnStr;
        private System.Windows.Forms.Button btnConnect;
        private LayoutControlGroup layoutControlGroup5;
        private LayoutControlItem layoutControlItem10;
        private LayoutControlItem layoutControlItem12;
        private LayoutControlItem layoutControlItem13;
        private LayoutControlItem layoutControlItem11;
        private LayoutControlItem layoutControlItem1;
        private SimpleButton btnFetchData;
        private LayoutControlItem layoutControlItem2;
        private SimpleButton buttonEditQuery;
        private LayoutControlItem layoutControlItem3;
        /// <summary>
        /// Also hidden in the layout; its text is still saved and loaded as FilterString.
        /// </summary>
        private DevExpress.XtraEditors.MemoEdit txtFilterString;
        /// <summary>
        /// Holds the query text whose saved form becomes QueryString.
        /// </summary>
        private UserControls.ParameterTextEdit parameterTextUserControl;
        private LayoutControlItem layoutControlItem4;
        private EmptySpaceItem emptySpaceItem1;

        /// <summary>
        /// Serialised by Json.NET, so the property names become the JSON keys; renaming one breaks
        /// loading of previously saved settings.
        /// </summary>
        public class OleDataSourceSettings
        {
            public string ConnectionString { get; set; }
            public string SchemaName { get; set; }
            public string FilterString { get; set; }
            public string QueryString { get; set; }
        }
    }
}
