namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    partial class WebServiceWithJsonBody
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.jsonParameterTextUserControl = new RenveFen.Client.UserControls.ParameterTextEdit();
            this.urlParameterTextUserControl = new RenveFen.Client.UserControls.ParameterTextEdit();
            this.btnAdvEdit = new DevExpress.XtraEditors.SimpleButton();
            this.lcgWebServiceJSON = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciUrlParameterTextUserControl = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciJsonParameterTextUserControl = new DevExpress.XtraLayout.LayoutControlItem();
            this.simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.jsonParameterTextUserControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.urlParameterTextUserControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgWebServiceJSON)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUrlParameterTextUserControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciJsonParameterTextUserControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.jsonParameterTextUserControl);
            this.layoutControl1.Controls.Add(this.urlParameterTextUserControl);
            this.layoutControl1.Controls.Add(this.btnAdvEdit);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1270, 139, 650, 400);
            this.layoutControl1.Root = this.lcgWebServiceJSON;
            this.layoutControl1.Size = new System.Drawing.Size(861, 595);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // jsonParameterTextUserControl
            // 
            this.jsonParameterTextUserControl.AllowEmptyValue = true;
            
            this.jsonParameterTextUserControl.Location = new System.Drawing.Point(2, 174);
            this.jsonParameterTextUserControl.Multiline = false;
            this.jsonParameterTextUserControl.Name = "jsonParameterTextUserControl";
            
            this.jsonParameterTextUserControl.Properties.AllowEmptyValue = true;
            
            this.jsonParameterTextUserControl.Properties.MultiLine = true;
            this.jsonParameterTextUserControl.Properties.OptionsVerticalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Visible;
            this.jsonParameterTextUserControl.Size = new System.Drawing.Size(857, 419);
            this.jsonParameterTextUserControl.StyleController = this.layoutControl1;
            this.jsonParameterTextUserControl.TabIndex = 5;
            // 
            // urlParameterTextUserControl
            // 
            this.urlParameterTextUserControl.AllowEmptyValue = true;
            
            this.urlParameterTextUserControl.Location = new System.Drawing.Point(2, 44);
            this.urlParameterTextUserControl.Multiline = false;
            this.urlParameterTextUserControl.Name = "urlParameterTextUserControl";
            
            this.urlParameterTextUserControl.Properties.AllowEmptyValue = true;
            
            this.urlParameterTextUserControl.Properties.MultiLine = false;
            this.urlParameterTextUserControl.Size = new System.Drawing.Size(857, 109);
            this.urlParameterTextUserControl.StyleController = this.layoutControl1;
            this.urlParameterTextUserControl.TabIndex = 4;
            // 
            // btnAdvEdit
            // 
            this.btnAdvEdit.Location = new System.Drawing.Point(2, 2);
            this.btnAdvEdit.Margin = new System.Windows.Forms.Padding(2);
            this.btnAdvEdit.Name = "btnAdvEdit";
            this.btnAdvEdit.Size = new System.Drawing.Size(857, 22);
            this.btnAdvEdit.StyleController = this.layoutControl1;
            this.btnAdvEdit.TabIndex = 33;
            this.btnAdvEdit.Text = "Advanced Settings...";
            this.btnAdvEdit.Click += new System.EventHandler(this.btnAdvEdit_Click);
            // 
            // lcgWebServiceJSON
            // 
            this.lcgWebServiceJSON.GroupBordersVisible = false;
            this.lcgWebServiceJSON.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciUrlParameterTextUserControl,
            this.lciJsonParameterTextUserControl,
            this.simpleSeparator1,
            this.layoutControlItem1});
            this.lcgWebServiceJSON.Name = "Root";
            this.lcgWebServiceJSON.Size = new System.Drawing.Size(861, 595);
            this.lcgWebServiceJSON.TextVisible = false;
            // 
            // lciUrlParameterTextUserControl
            // 
            this.lciUrlParameterTextUserControl.Control = this.urlParameterTextUserControl;
            this.lciUrlParameterTextUserControl.Location = new System.Drawing.Point(0, 26);
            this.lciUrlParameterTextUserControl.Name = "lciUrlParameterTextUserControl";
            this.lciUrlParameterTextUserControl.Size = new System.Drawing.Size(861, 129);
            this.lciUrlParameterTextUserControl.Text = "URL: ";
            this.lciUrlParameterTextUserControl.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciUrlParameterTextUserControl.TextSize = new System.Drawing.Size(58, 13);
            // 
            // lciJsonParameterTextUserControl
            // 
            this.lciJsonParameterTextUserControl.Control = this.jsonParameterTextUserControl;
            this.lciJsonParameterTextUserControl.Location = new System.Drawing.Point(0, 156);
            this.lciJsonParameterTextUserControl.Name = "lciJsonParameterTextUserControl";
            this.lciJsonParameterTextUserControl.Size = new System.Drawing.Size(861, 439);
            this.lciJsonParameterTextUserControl.Text = "JSON Body:";
            this.lciJsonParameterTextUserControl.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciJsonParameterTextUserControl.TextSize = new System.Drawing.Size(58, 13);
            // 
            // simpleSeparator1
            // 
            this.simpleSeparator1.AllowHotTrack = false;
            this.simpleSeparator1.Location = new System.Drawing.Point(0, 155);
            this.simpleSeparator1.Name = "simpleSeparator1";
            this.simpleSeparator1.Size = new System.Drawing.Size(861, 1);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnAdvEdit;
            this.layoutControlItem1.ControlAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(861, 26);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // WebServiceWithJsonBody
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.layoutControl1);
            this.Name = "WebServiceWithJsonBody";
            this.Size = new System.Drawing.Size(861, 595);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.jsonParameterTextUserControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.urlParameterTextUserControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgWebServiceJSON)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUrlParameterTextUserControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciJsonParameterTextUserControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparator1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup lcgWebServiceJSON;
        private RenveFen.Client.UserControls.ParameterTextEdit urlParameterTextUserControl;
        private DevExpress.XtraLayout.LayoutControlItem lciUrlParameterTextUserControl;
        private RenveFen.Client.UserControls.ParameterTextEdit jsonParameterTextUserControl;
        private DevExpress.XtraLayout.LayoutControlItem lciJsonParameterTextUserControl;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;
        private DevExpress.XtraEditors.SimpleButton btnAdvEdit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    }
}
