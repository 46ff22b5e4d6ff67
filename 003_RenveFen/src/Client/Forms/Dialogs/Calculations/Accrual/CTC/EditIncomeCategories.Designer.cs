namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.CTC
{
	partial class EditIncomeCategories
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( EditIncomeCategories ) );
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.bmMain = new DevExpress.XtraBars.BarManager( this.components );
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.btnAdd = new DevExpress.XtraBars.BarButtonItem();
            this.btnDelete = new DevExpress.XtraBars.BarButtonItem();
            this.btnEdit = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.pCICs = new DevExpress.XtraEditors.PanelControl();
            this.lvIncomeCategories = new System.Windows.Forms.ListView();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colSequence = new System.Windows.Forms.ColumnHeader();
            this.colMineInfo = new System.Windows.Forms.ColumnHeader();
            this.colIsolated = new System.Windows.Forms.ColumnHeader();
            this.colRoyalty = new System.Windows.Forms.ColumnHeader();
            this.pOrder = new DevExpress.XtraEditors.PanelControl();
            this.btnBottom = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnTop = new System.Windows.Forms.Button();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            ( ( System.ComponentModel.ISupportInitialize ) ( this.bmMain ) ).BeginInit();
            ( ( System.ComponentModel.ISupportInitialize ) ( this.pCICs ) ).BeginInit();
            this.pCICs.SuspendLayout();
            ( ( System.ComponentModel.ISupportInitialize ) ( this.pOrder ) ).BeginInit();
            this.pOrder.SuspendLayout();
            this.SuspendLayout();
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point( 0, 28 );
            this.barDockControlLeft.Manager = this.bmMain;
            this.barDockControlLeft.Size = new System.Drawing.Size( 0, 220 );
            // 
            // bmMain
            // 
            this.bmMain.Bars.AddRange( new DevExpress.XtraBars.Bar[] {
            this.bar1} );
            this.bmMain.DockControls.Add( this.barDockControlTop );
            this.bmMain.DockControls.Add( this.barDockControlBottom );
            this.bmMain.DockControls.Add( this.barDockControlLeft );
            this.bmMain.DockControls.Add( this.barDockControlRight );
            this.bmMain.Form = this.pCICs;
            this.bmMain.Items.AddRange( new DevExpress.XtraBars.BarItem[] {
            this.btnAdd,
            this.btnDelete,
            this.btnEdit} );
            this.bmMain.MaxItemId = 9;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Left;
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Left;
            this.bar1.LinksPersistInfo.AddRange( new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo( this.btnAdd ),
            new DevExpress.XtraBars.LinkPersistInfo( this.btnDelete ),
            new DevExpress.XtraBars.LinkPersistInfo( this.btnEdit )} );
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // btnAdd
            // 
            this.btnAdd.Caption = "Add";
            this.btnAdd.Id = 0;
            this.btnAdd.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.btnAdd_ItemClick );
            // 
            // btnDelete
            // 
            this.btnDelete.Caption = "Delete";
            this.btnDelete.Id = 1;
            this.btnDelete.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.btnDelete_ItemClick );
            // 
            // btnEdit
            // 
            this.btnEdit.Caption = "Edit";
            this.btnEdit.Id = 8;
            this.btnEdit.ImageOptions.Image = global::RenveFen.Client.Properties.Resources.edit;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.btnEdit_ItemClick );
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point( 0, 0 );
            this.barDockControlTop.Manager = this.bmMain;
            this.barDockControlTop.Size = new System.Drawing.Size( 481, 28 );
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point( 0, 248 );
            this.barDockControlBottom.Manager = this.bmMain;
            this.barDockControlBottom.Size = new System.Drawing.Size( 481, 0 );
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point( 481, 28 );
            this.barDockControlRight.Manager = this.bmMain;
            this.barDockControlRight.Size = new System.Drawing.Size( 0, 220 );
            // 
            // pCICs
            // 
            this.pCICs.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.pCICs.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pCICs.Controls.Add( this.lvIncomeCategories );
            this.pCICs.Controls.Add( this.pOrder );
            this.pCICs.Controls.Add( this.barDockControlLeft );
            this.pCICs.Controls.Add( this.barDockControlRight );
            this.pCICs.Controls.Add( this.barDockControlBottom );
            this.pCICs.Controls.Add( this.barDockControlTop );
            this.pCICs.Location = new System.Drawing.Point( 13, 13 );
            this.pCICs.Name = "pCICs";
            this.pCICs.Size = new System.Drawing.Size( 481, 248 );
            this.pCICs.TabIndex = 0;
            // 
            // lvIncomeCategories
            // 
            this.lvIncomeCategories.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.colDescription,
            this.colSequence,
            this.colMineInfo,
            this.colIsolated,
            this.colRoyalty} );
            this.lvIncomeCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvIncomeCategories.FullRowSelect = true;
            this.lvIncomeCategories.GridLines = true;
            this.lvIncomeCategories.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvIncomeCategories.HideSelection = false;
            this.lvIncomeCategories.Location = new System.Drawing.Point( 0, 28 );
            this.lvIncomeCategories.MultiSelect = false;
            this.lvIncomeCategories.Name = "lvIncomeCategories";
            this.lvIncomeCategories.ShowGroups = false;
            this.lvIncomeCategories.ShowItemToolTips = true;
            this.lvIncomeCategories.Size = new System.Drawing.Size( 444, 220 );
            this.lvIncomeCategories.TabIndex = 0;
            this.lvIncomeCategories.UseCompatibleStateImageBehavior = false;
            this.lvIncomeCategories.View = System.Windows.Forms.View.Details;
            this.lvIncomeCategories.ItemActivate += new System.EventHandler( this.lvIncomeCategories_ItemActivate );
            this.lvIncomeCategories.SelectedIndexChanged += new System.EventHandler( this.lvIncomeCategories_SelectedIndexChanged );
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 200;
            // 
            // colSequence
            // 
            this.colSequence.Text = "Sequence";
            // 
            // colMineInfo
            // 
            this.colMineInfo.Text = "Mine Info";
            // 
            // colIsolated
            // 
            this.colIsolated.Text = "Isolated";
            // 
            // colRoyalty
            // 
            this.colRoyalty.Text = "Royalty";
            // 
            // pOrder
            // 
            this.pOrder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pOrder.Controls.Add( this.btnBottom );
            this.pOrder.Controls.Add( this.btnDown );
            this.pOrder.Controls.Add( this.btnUp );
            this.pOrder.Controls.Add( this.btnTop );
            this.pOrder.Dock = System.Windows.Forms.DockStyle.Right;
            this.pOrder.Location = new System.Drawing.Point( 444, 28 );
            this.pOrder.Name = "pOrder";
            this.pOrder.Size = new System.Drawing.Size( 37, 220 );
            this.pOrder.TabIndex = 1;
            // 
            // btnBottom
            // 
            this.btnBottom.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnBottom.Image = global::RenveFen.Client.Properties.Resources.triangle_bar_down;
            this.btnBottom.Location = new System.Drawing.Point( 6, 96 );
            this.btnBottom.Name = "btnBottom";
            this.btnBottom.Size = new System.Drawing.Size( 26, 26 );
            this.btnBottom.TabIndex = 3;
            this.btnBottom.UseVisualStyleBackColor = true;
            this.btnBottom.Click += new System.EventHandler( this.btnBottom_Click );
            // 
            // btnDown
            // 
            this.btnDown.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnDown.Image = global::RenveFen.Client.Properties.Resources.triangle_down;
            this.btnDown.Location = new System.Drawing.Point( 6, 64 );
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size( 26, 26 );
            this.btnDown.TabIndex = 2;
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler( this.btnDown_Click );
            // 
            // btnUp
            // 
            this.btnUp.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnUp.Image = global::RenveFen.Client.Properties.Resources.triangle_up;
            this.btnUp.Location = new System.Drawing.Point( 6, 32 );
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size( 26, 26 );
            this.btnUp.TabIndex = 1;
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler( this.btnUp_Click );
            // 
            // btnTop
            // 
            this.btnTop.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnTop.Image = global::RenveFen.Client.Properties.Resources.triangle_bar_up;
            this.btnTop.Location = new System.Drawing.Point( 6, 0 );
            this.btnTop.Name = "btnTop";
            this.btnTop.Size = new System.Drawing.Size( 26, 26 );
            this.btnTop.TabIndex = 0;
            this.btnTop.UseVisualStyleBackColor = true;
            this.btnTop.Click += new System.EventHandler( this.btnTop_Click );
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point( 419, 267 );
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size( 75, 23 );
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler( this.btnClose_Click );
            // 
            // EditIncomeCategories
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size( 506, 302 );
            this.Controls.Add( this.pCICs );
            this.Controls.Add( this.btnClose );
            this.DoubleBuffered = true;
            this.IconOptions.Icon = ( ( System.Drawing.Icon ) ( resources.GetObject( "EditIncomeCategories.IconOptions.Icon" ) ) );
            this.Margin = new System.Windows.Forms.Padding( 4 );
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size( 506, 332 );
            this.Name = "EditIncomeCategories";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Income Categories";
            this.Load += new System.EventHandler( this.EditIncomeCategories_Load );
            ( ( System.ComponentModel.ISupportInitialize ) ( this.bmMain ) ).EndInit();
            ( ( System.ComponentModel.ISupportInitialize ) ( this.pCICs ) ).EndInit();
            this.pCICs.ResumeLayout( false );
            this.pCICs.PerformLayout();
            ( ( System.ComponentModel.ISupportInitialize ) ( this.pOrder ) ).EndInit();
            this.pOrder.ResumeLayout( false );
            this.ResumeLayout( false );

		}

		#endregion
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraBars.BarManager bmMain;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem btnAdd;
        private DevExpress.XtraBars.BarButtonItem btnDelete;
        private DevExpress.XtraBars.BarButtonItem btnEdit;
        private DevExpress.XtraEditors.PanelControl pCICs;
        private DevExpress.XtraEditors.PanelControl pOrder;
        private System.Windows.Forms.Button btnBottom;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnTop;
        private System.Windows.Forms.ListView lvIncomeCategories;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ColumnHeader colSequence;
        private System.Windows.Forms.ColumnHeader colMineInfo;
        private System.Windows.Forms.ColumnHeader colIsolated;
        private System.Windows.Forms.ColumnHeader colRoyalty;
    }
}
