namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.GLR
{
    partial class GLRMapping
    {
        private System.ComponentModel.IContainer components = null;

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
            this.btnClose = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.scItems = new System.Windows.Forms.SplitContainer();
            this.lvItems = new System.Windows.Forms.ListView();
            this.Item = new System.Windows.Forms.ColumnHeader();
            this.Mapped = new System.Windows.Forms.ColumnHeader();
            this.tlpMap = new System.Windows.Forms.TableLayoutPanel();
            this.lvMapped = new System.Windows.Forms.ListView();
            this.CTMappedItem = new System.Windows.Forms.ColumnHeader();
            this.lvAvailable = new System.Windows.Forms.ListView();
            this.CTItem = new System.Windows.Forms.ColumnHeader();
            this.btnRight = new System.Windows.Forms.Button();
            this.btnLeft = new System.Windows.Forms.Button();
            this.mainPanel.SuspendLayout();
            this.scItems.Panel1.SuspendLayout();
            this.scItems.Panel2.SuspendLayout();
            this.scItems.SuspendLayout();
            this.tlpMap.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(601, 288);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainPanel.Controls.Add(this.scItems);
            this.mainPanel.Location = new System.Drawing.Point(12, 12);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(668, 270);
            this.mainPanel.TabIndex = 3;
            // 
            // scItems
            // 
            this.scItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scItems.Location = new System.Drawing.Point(0, 0);
            this.scItems.Name = "scItems";
            // 
            // scItems.Panel1
            // 
            this.scItems.Panel1.Controls.Add(this.lvItems);
            // 
            // scItems.Panel2
            // 
            this.scItems.Panel2.Controls.Add(this.tlpMap);
            this.scItems.Panel2.Enabled = false;
            this.scItems.Size = new System.Drawing.Size(668, 270);
            this.scItems.SplitterDistance = 226;
            this.scItems.TabIndex = 0;
            // 
            // lvItems
            // 
            this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Item,
            this.Mapped});
            this.lvItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvItems.FullRowSelect = true;
            this.lvItems.HideSelection = false;
            this.lvItems.Location = new System.Drawing.Point(0, 0);
            this.lvItems.MultiSelect = false;
            this.lvItems.Name = "lvItems";
            this.lvItems.Size = new System.Drawing.Size(226, 270);
            this.lvItems.TabIndex = 0;
            this.lvItems.UseCompatibleStateImageBehavior = false;
            this.lvItems.View = System.Windows.Forms.View.Details;
            this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
            // 
            // Item
            // 
            this.Item.Text = "Item";
            this.Item.Width = 150;
            // 
            // Mapped
            // 
            this.Mapped.Text = "Mapped";
            // 
            // tlpMap
            // 
            this.tlpMap.ColumnCount = 3;
            this.tlpMap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpMap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tlpMap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpMap.Controls.Add(this.lvMapped, 2, 0);
            this.tlpMap.Controls.Add(this.lvAvailable, 0, 0);
            this.tlpMap.Controls.Add(this.btnRight, 1, 1);
            this.tlpMap.Controls.Add(this.btnLeft, 1, 2);
            this.tlpMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMap.Location = new System.Drawing.Point(0, 0);
            this.tlpMap.Name = "tlpMap";
            this.tlpMap.RowCount = 4;
            this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMap.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpMap.Size = new System.Drawing.Size(438, 270);
            this.tlpMap.TabIndex = 0;
            // 
            // lvMapped
            // 
            this.lvMapped.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CTMappedItem});
            this.lvMapped.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvMapped.FullRowSelect = true;
            this.lvMapped.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvMapped.HideSelection = false;
            this.lvMapped.Location = new System.Drawing.Point(247, 3);
            this.lvMapped.Name = "lvMapped";
            this.tlpMap.SetRowSpan(this.lvMapped, 4);
            this.lvMapped.Size = new System.Drawing.Size(188, 264);
            this.lvMapped.TabIndex = 3;
            this.lvMapped.UseCompatibleStateImageBehavior = false;
            this.lvMapped.View = System.Windows.Forms.View.Details;
            this.lvMapped.ItemActivate += new System.EventHandler(this.lvMapped_ItemActivate);
            this.lvMapped.SelectedIndexChanged += new System.EventHandler(this.lvMapped_SelectedIndexChanged);
            // 
            // CTMappedItem
            // 
            this.CTMappedItem.Text = "Mapped";
            this.CTMappedItem.Width = 170;
            // 
            // lvAvailable
            // 
            this.lvAvailable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CTItem});
            this.lvAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvAvailable.FullRowSelect = true;
            this.lvAvailable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvAvailable.HideSelection = false;
            this.lvAvailable.Location = new System.Drawing.Point(3, 3);
            this.lvAvailable.Name = "lvAvailable";
            this.tlpMap.SetRowSpan(this.lvAvailable, 4);
            this.lvAvailable.Size = new System.Drawing.Size(188, 264);
            this.lvAvailable.TabIndex = 0;
            this.lvAvailable.UseCompatibleStateImageBehavior = false;
            this.lvAvailable.View = System.Windows.Forms.View.Details;
            this.lvAvailable.ItemActivate += new System.EventHandler(this.lvAvailable_ItemActivate);
            this.lvAvailable.SelectedIndexChanged += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
            // 
            // CTItem
            // 
            this.CTItem.Text = "Available";
            this.CTItem.Width = 170;
            // 
            // btnRight
            // 
            this.btnRight.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnRight.Enabled = false;
            this.btnRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRight.Location = new System.Drawing.Point(199, 107);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(40, 25);
            this.btnRight.TabIndex = 1;
            this.btnRight.Text = "&>";
            this.btnRight.UseVisualStyleBackColor = true;
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnLeft.Enabled = false;
            this.btnLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLeft.Location = new System.Drawing.Point(199, 138);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(40, 25);
            this.btnLeft.TabIndex = 2;
            this.btnLeft.Text = "&<";
            this.btnLeft.UseVisualStyleBackColor = true;
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
            // 
            // GLRMapping
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 323);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 350);
            this.Name = "DISBSMapping";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Map Current Tax Calculation Items";
            this.Load += new System.EventHandler(this.GLRMapping_Load);
            this.mainPanel.ResumeLayout(false);
            this.scItems.Panel1.ResumeLayout(false);
            this.scItems.Panel2.ResumeLayout(false);
            this.scItems.ResumeLayout(false);
            this.tlpMap.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.SplitContainer scItems;
        private System.Windows.Forms.Button btnLeft;
        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.TableLayoutPanel tlpMap;
        private System.Windows.Forms.ListView lvItems;
        private System.Windows.Forms.ColumnHeader Item;
        private System.Windows.Forms.ColumnHeader Mapped;
        private System.Windows.Forms.ListView lvMapped;
        private System.Windows.Forms.ListView lvAvailable;
        private System.Windows.Forms.ColumnHeader CTMappedItem;
        private System.Windows.Forms.ColumnHeader CTItem;
    }
}
