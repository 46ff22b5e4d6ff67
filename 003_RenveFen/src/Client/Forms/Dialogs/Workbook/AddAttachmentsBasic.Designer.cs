namespace RenveFen.Client.Forms.Dialogs.Workbook;

partial class AddAttachmentsBasic
{
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraEditors.SimpleButton sbClose;
    private DevExpress.XtraLayout.LayoutControlGroup Root;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    private DevExpress.XtraLayout.LayoutControlItem lciClose;
    private DevExpress.XtraEditors.ImageListBoxControl ilbcCellAttachments;
    private DevExpress.XtraLayout.LayoutControlItem lciCellAttachments;
    private DevExpress.XtraEditors.ImageListBoxControl ilbcOtherAttachments;
    private DevExpress.XtraLayout.LayoutControlGroup lcgCellAttachments;
    private DevExpress.XtraLayout.LayoutControlGroup lcgExistingAttachments;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    private DevExpress.XtraLayout.SimpleLabelItem sliOpenAttachment;
    private DevExpress.Utils.ImageCollection icFileExtensions;
    private DevExpress.XtraEditors.XtraOpenFileDialog xtraOpenFileDialog1;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddAttachmentsBasic));
        DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions1 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
        DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions2 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
        DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions buttonImageOptions3 = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions();
        this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        this.ilbcOtherAttachments = new DevExpress.XtraEditors.ImageListBoxControl();
        this.icFileExtensions = new DevExpress.Utils.ImageCollection(this.components);
        this.ilbcCellAttachments = new DevExpress.XtraEditors.ImageListBoxControl();
        this.sbClose = new DevExpress.XtraEditors.SimpleButton();
        this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
        this.lciClose = new DevExpress.XtraLayout.LayoutControlItem();
        this.lcgCellAttachments = new DevExpress.XtraLayout.LayoutControlGroup();
        this.lciCellAttachments = new DevExpress.XtraLayout.LayoutControlItem();
        this.lcgExistingAttachments = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        this.sliOpenAttachment = new DevExpress.XtraLayout.SimpleLabelItem();
        this.xtraOpenFileDialog1 = new DevExpress.XtraEditors.XtraOpenFileDialog(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.ilbcOtherAttachments)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.icFileExtensions)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ilbcCellAttachments)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciClose)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lcgCellAttachments)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciCellAttachments)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lcgExistingAttachments)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.sliOpenAttachment)).BeginInit();
        this.SuspendLayout();
        // 
        // layoutControl1
        // 
        this.layoutControl1.Controls.Add(this.ilbcOtherAttachments);
        this.layoutControl1.Controls.Add(this.ilbcCellAttachments);
        this.layoutControl1.Controls.Add(this.sbClose);
        this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.layoutControl1.Location = new System.Drawing.Point(0, 0);
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1005, 53, 650, 400);
        this.layoutControl1.Root = this.Root;
        this.layoutControl1.Size = new System.Drawing.Size(674, 335);
        this.layoutControl1.TabIndex = 5;
        this.layoutControl1.Text = "layoutControl1";
        // 
        // ilbcOtherAttachments
        // 
        this.ilbcOtherAttachments.ImageList = this.icFileExtensions;
        this.ilbcOtherAttachments.Location = new System.Drawing.Point(351, 49);
        this.ilbcOtherAttachments.Name = "ilbcOtherAttachments";
        this.ilbcOtherAttachments.Size = new System.Drawing.Size(299, 219);
        this.ilbcOtherAttachments.StyleController = this.layoutControl1;
        this.ilbcOtherAttachments.TabIndex = 13;
        this.ilbcOtherAttachments.SelectedIndexChanged += new System.EventHandler(this.ilbcOtherAttachments_SelectedIndexChanged);
        this.ilbcOtherAttachments.DoubleClick += new System.EventHandler(this.ilbcOtherAttachments_DoubleClick);
        // 
        // icFileExtensions
        // 
        this.icFileExtensions.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("icFileExtensions.ImageStream")));
        // 
        // ilbcCellAttachments
        // 
        this.ilbcCellAttachments.ImageList = this.icFileExtensions;
        this.ilbcCellAttachments.Location = new System.Drawing.Point(24, 49);
        this.ilbcCellAttachments.Name = "ilbcCellAttachments";
        this.ilbcCellAttachments.Size = new System.Drawing.Size(299, 219);
        this.ilbcCellAttachments.StyleController = this.layoutControl1;
        this.ilbcCellAttachments.TabIndex = 12;
        this.ilbcCellAttachments.ValueMember = "Id";
        this.ilbcCellAttachments.SelectedIndexChanged += new System.EventHandler(this.ilbcCellAttachments_SelectedIndexChanged);
        this.ilbcCellAttachments.DoubleClick += new System.EventHandler(this.ilbcCellAttachments_DoubleClick);
        // 
        // sbClose
        // 
        this.sbClose.Location = new System.Drawing.Point(562, 301);
        this.sbClose.MaximumSize = new System.Drawing.Size(100, 22);
        this.sbClose.MinimumSize = new System.Drawing.Size(100, 22);
        this.sbClose.Name = "sbClose";
        this.sbClose.Size = new System.Drawing.Size(100, 22);
        this.sbClose.StyleController = this.layoutControl1;
        this.sbClose.TabIndex = 9;
        this.sbClose.Text = "Close";
        this.sbClose.Click += new System.EventHandler(this.sbClose_Click);
        // 
        // Root
        // 
        this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.Root.GroupBordersVisible = false;
        this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.lciClose,
        this.lcgCellAttachments,
        this.lcgExistingAttachments,
        this.emptySpaceItem1,
        this.sliOpenAttachment});
        this.Root.Name = "Root";
        this.Root.Size = new System.Drawing.Size(674, 335);
        this.Root.TextVisible = false;
        // 
        // lciClose
        // 
        this.lciClose.Control = this.sbClose;
        this.lciClose.Location = new System.Drawing.Point(550, 289);
        this.lciClose.Name = "lciClose";
        this.lciClose.Size = new System.Drawing.Size(104, 26);
        this.lciClose.TextSize = new System.Drawing.Size(0, 0);
        this.lciClose.TextVisible = false;
        // 
        // lcgCellAttachments
        // 
        buttonImageOptions1.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonImageOptions1.SvgImage")));
        buttonImageOptions1.SvgImageSize = new System.Drawing.Size(16, 16);
        buttonImageOptions2.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonImageOptions2.SvgImage")));
        buttonImageOptions2.SvgImageSize = new System.Drawing.Size(16, 16);
        this.lcgCellAttachments.CustomHeaderButtons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
        new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Add", false, buttonImageOptions1, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "Add new attachment...", -1, true, null, true, false, true, null, -1),
        new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Delete", false, buttonImageOptions2, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "Delete attachment", -1, true, null, true, false, true, null, -1)});
        this.lcgCellAttachments.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
        this.lcgCellAttachments.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.lciCellAttachments});
        this.lcgCellAttachments.Location = new System.Drawing.Point(0, 0);
        this.lcgCellAttachments.Name = "lcgCellAttachments";
        this.lcgCellAttachments.Size = new System.Drawing.Size(327, 272);
        this.lcgCellAttachments.Text = "Cell Attachments";
        this.lcgCellAttachments.CustomButtonClick += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgCellAttachments_CustomButtonClick);
        // 
        // lciCellAttachments
        // 
        this.lciCellAttachments.Control = this.ilbcCellAttachments;
        this.lciCellAttachments.Location = new System.Drawing.Point(0, 0);
        this.lciCellAttachments.Name = "lciCellAttachments";
        this.lciCellAttachments.Size = new System.Drawing.Size(303, 223);
        this.lciCellAttachments.TextSize = new System.Drawing.Size(0, 0);
        this.lciCellAttachments.TextVisible = false;
        // 
        // lcgExistingAttachments
        // 
        buttonImageOptions3.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonImageOptions3.SvgImage")));
        buttonImageOptions3.SvgImageSize = new System.Drawing.Size(16, 16);
        this.lcgExistingAttachments.CustomHeaderButtons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
        new DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton("Button", false, buttonImageOptions3, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "Copy attachment to this cell...", -1, true, null, true, false, true, null, -1)});
        this.lcgExistingAttachments.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
        this.lcgExistingAttachments.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutControlItem2});
        this.lcgExistingAttachments.Location = new System.Drawing.Point(327, 0);
        this.lcgExistingAttachments.Name = "lcgExistingAttachments";
        this.lcgExistingAttachments.Size = new System.Drawing.Size(327, 272);
        this.lcgExistingAttachments.Text = "Other Attachments on the sheet";
        this.lcgExistingAttachments.CustomButtonClick += new DevExpress.XtraBars.Docking2010.BaseButtonEventHandler(this.lcgExistingAttachments_CustomButtonClick);
        // 
        // layoutControlItem2
        // 
        this.layoutControlItem2.Control = this.ilbcOtherAttachments;
        this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
        this.layoutControlItem2.Name = "layoutControlItem2";
        this.layoutControlItem2.Size = new System.Drawing.Size(303, 223);
        this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
        this.layoutControlItem2.TextVisible = false;
        // 
        // emptySpaceItem1
        // 
        this.emptySpaceItem1.AllowHotTrack = false;
        this.emptySpaceItem1.Location = new System.Drawing.Point(0, 289);
        this.emptySpaceItem1.Name = "emptySpaceItem1";
        this.emptySpaceItem1.Size = new System.Drawing.Size(550, 26);
        this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // sliOpenAttachment
        // 
        this.sliOpenAttachment.AllowHotTrack = false;
        this.sliOpenAttachment.AppearanceItemCaption.Options.UseTextOptions = true;
        this.sliOpenAttachment.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        this.sliOpenAttachment.Location = new System.Drawing.Point(0, 272);
        this.sliOpenAttachment.Name = "sliOpenAttachment";
        this.sliOpenAttachment.Size = new System.Drawing.Size(654, 17);
        this.sliOpenAttachment.Text = "Double-click an attachment in either of the boxes, to open it in the relevant program.";
        this.sliOpenAttachment.TextSize = new System.Drawing.Size(438, 13);
        // 
        // xtraOpenFileDialog1
        // 
        this.xtraOpenFileDialog1.Title = "Select file to attach...";
        // 
        // AddAttachmentsBasic
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(674, 335);
        this.Controls.Add(this.layoutControl1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AddAttachmentsBasic";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Add or View Attachments:";
        this.Load += new System.EventHandler(this.AddAttachmentsBasic_Load);
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.ilbcOtherAttachments)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.icFileExtensions)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ilbcCellAttachments)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciClose)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lcgCellAttachments)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lciCellAttachments)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lcgExistingAttachments)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.sliOpenAttachment)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion
}
