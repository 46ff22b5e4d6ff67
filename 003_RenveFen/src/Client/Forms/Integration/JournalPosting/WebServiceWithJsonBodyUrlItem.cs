/*
 * A Windows Forms user control that stacks two parameter text editors in a DevExpress layout
 * control: the url editor on top and the JSON body editor below, split by a one-pixel separator.
 * The constructor builds the whole layout through InitializeComponent, and Dispose releases the
 * component container before the base control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    /// <summary>
    /// Window interface for editing the url and JSON body templates
    /// of a web service call.
    /// </summary>
    public class WebServiceWithJsonBodyUrlItem : UserControl
    {
        /// <summary>
        /// Gets or sets the url template.
        /// </summary>
        public string UrlTemplate
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the body template.
        /// </summary>
        public string BodyTemplate
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the url template parameter identifier.
        /// </summary>
        public string UrlTemplateParameterIdentifier
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the body template parameter identifier.
        /// </summary>
        public string BodyTemplateParameterIdentifier
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Determines if the body template is valid.
        /// Currently we are not validating it.
        /// </summary>
        public bool IsBodyTemplateValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Determines if the url template is valid.
        /// Currently we are not validating it.
        /// </summary>
        public bool IsUrlTemplateValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WebServiceWithJsonBodyUrlItem()
        {
            // InitializeComponent creates every child control and layout item, so code that
            // touches those fields must run after this call, because they are null before it.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // The components field can be null, and managed objects are released only when
            // disposing is true, not on the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call runs last, so the child controls, including layoutControl1, are
            // released after the container.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            lcgWebServiceJSON = new DevExpress.XtraLayout.LayoutControlGroup();
            simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
            jsonParameterTextUserControl = new RenveFen.Client.UserControls.ParameterTextEdit();
            urlParameterTextUserControl = new RenveFen.Client.UserControls.ParameterTextEdit();
            lciUrlParameterTextUserControl = new DevExpress.XtraLayout.LayoutControlItem();
            lciJsonParameterTextUserControl = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lcgWebServiceJSON).BeginInit();
            ((System.ComponentModel.ISupportInitialize)simpleSeparator1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)jsonParameterTextUserControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)urlParameterTextUserControl.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciUrlParameterTextUserControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lciJsonParameterTextUserControl).BeginInit();
            SuspendLayout();
            //
            // layoutControl1
            //
            layoutControl1.Controls.Add(jsonParameterTextUserControl);
            layoutControl1.Controls.Add(urlParameterTextUserControl);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.Location = new System.Drawing.Point(0, 0);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1270, 139, 650, 400);
            layoutControl1.Root = lcgWebServiceJSON;
            layoutControl1.Size = new System.Drawing.Size(861, 595);
            layoutControl1.TabIndex = 0;
            layoutControl1.Text = "layoutControl1";
            //
            // lcgWebServiceJSON
            //
            lcgWebServiceJSON.GroupBordersVisible = false;
            lcgWebServiceJSON.Items.AddRange(
                new DevExpress.XtraLayout.BaseLayoutItem[]
                {
                    lciUrlParameterTextUserControl,
                    lciJsonParameterTextUserControl,
                    simpleSeparator1
                }
            );
            lcgWebServiceJSON.Name = "Root";
            lcgWebServiceJSON.Size = new System.Drawing.Size(861, 595);
            lcgWebServiceJSON.TextVisible = false;
            //
            // simpleSeparator1
            //
            simpleSeparator1.AllowHotTrack = false;
            simpleSeparator1.Location = new System.Drawing.Point(0, 143);
            simpleSeparator1.Name = "simpleSeparator1";
            simpleSeparator1.Size = new System.Drawing.Size(861, 1);
            //
            // jsonParameterTextUserControl
            //
            jsonParameterTextUserControl.AllowEmptyValue = true;
            jsonParameterTextUserControl.Location = new System.Drawing.Point(2, 146);
            jsonParameterTextUserControl.Multiline = false ;
            jsonParameterTextUserControl.Name = "jsonParameterTextUserControl";
            jsonParameterTextUserControl.Properties.AllowEmptyValue = true;
            jsonParameterTextUserControl.Properties.MultiLine = false;
            jsonParameterTextUserControl.Size = new System.Drawing.Size(857, 447);
            jsonParameterTextUserControl.StyleController = layoutControl1;
            jsonParameterTextUserControl.TabIndex = 5;
            //
            // urlParameterTextUserControl
            //
            urlParameterTextUserControl.AllowEmptyValue = true;
            urlParameterTextUserControl.Location = new System.Drawing.Point(2, 2);
            urlParameterTextUserControl.Multiline = false;
            urlParameterTextUserControl.Name = "urlParameterTextUserControl";
            urlParameterTextUserControl.Properties.AllowEmptyValue = true;
            urlParameterTextUserControl.Properties.MultiLine = false;
            urlParameterTextUserControl.Size = new System.Drawing.Size(857, 139);
            urlParameterTextUserControl.StyleController = layoutControl1;
            urlParameterTextUserControl.TabIndex = 4;
            //
            // lciUrlParameterTextUserControl
            //
            lciUrlParameterTextUserControl.Control = urlParameterTextUserControl;
            lciUrlParameterTextUserControl.Location = new System.Drawing.Point(0, 0);
            lciUrlParameterTextUserControl.Name = "lciUrlParameterTextUserControl";
            lciUrlParameterTextUserControl.Size = new System.Drawing.Size(861, 143);
            lciUrlParameterTextUserControl.TextSize = new System.Drawing.Size(0, 0);
            lciUrlParameterTextUserControl.TextVisible = false;
            //
            // lciJsonParameterTextUserControl
            //
            lciJsonParameterTextUserControl.Control = jsonParameterTextUserControl;
            lciJsonParameterTextUserControl.Location = new System.Drawing.Point(0, 144);
            lciJsonParameterTextUserControl.Name = "lciJsonParameterTextUserControl";
            lciJsonParameterTextUserControl.Size = new System.Drawing.Size(861, 451);
            lciJsonParameterTextUserControl.TextSize = new System.Drawing.Size(0, 0);
            lciJsonParameterTextUserControl.TextVisible = false;
            //
            // WebServiceWithJsonBodyUrlItem
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(layoutControl1);
            Name = "WebServiceWithJsonBodyUrlItem";
            Size = new System.Drawing.Size(861, 595);
            ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)lcgWebServiceJSON).EndInit();
            ((System.ComponentModel.ISupportInitialize)simpleSeparator1).EndInit();
            ((System.ComponentModel.ISupportInitialize)jsonParameterTextUserControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)urlParameterTextUserControl.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciUrlParameterTextUserControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)lciJsonParameterTextUserControl).EndInit();
            ResumeLayout(false);
        }

        #region DevExpress Designer Generated Code
        // DevExpress Controls Declarations
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        /// <summary>
        /// The root group stacks the url item at y 0 with height 143, the separator at y 143 with
        /// height 1, and the body item at y 144 with height 451, which sums to the control's 595
        /// height.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup lcgWebServiceJSON;
        /// <summary>
        /// With TabIndex 4 against the body editor's 5, the Tab key reaches the url editor first.
        /// </summary>
        private UserControls.ParameterTextEdit urlParameterTextUserControl;
        private DevExpress.XtraLayout.LayoutControlItem lciUrlParameterTextUserControl;
        private UserControls.ParameterTextEdit jsonParameterTextUserControl;
        private DevExpress.XtraLayout.LayoutControlItem lciJsonParameterTextUserControl;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;
        /// <summary>
        /// This container is handled by Dispose and is skipped when it is null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
