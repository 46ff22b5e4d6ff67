namespace RenveFen.Client.Forms.Dialogs.Calculations.Workbook {
  partial class WorkbookReconCellSelector {
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.Button btnSelectSheet;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager((typeof(RenveFen.Client.Forms.Dialogs.Calculations.Workbook.WorkbookReconCellSelector)));
      this.components = new System.ComponentModel.Container();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.btnSelectSheet = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lvItems
      // 
      this.lvItems.Size = new System.Drawing.Size(918, 451);
      this.lvItems.SmallImageList = this.imageList;
      // 
      // lblListTitle
      // 
      this.lblListTitle.Size = new System.Drawing.Size(37, 13);
      this.lblListTitle.Text = "Cells :";
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(855, 482);
      // 
      // btnSelect
      // 
      this.btnSelect.Location = new System.Drawing.Point(726, 482);
      this.btnSelect.Size = new System.Drawing.Size(123, 23);
      this.btnSelect.Text = "&Select Cell";
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // btnSelectSheet
      // 
      this.btnSelectSheet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSelectSheet.Location = new System.Drawing.Point(611, 482);
      this.btnSelectSheet.Name = "btnSelectSheet";
      this.btnSelectSheet.Size = new System.Drawing.Size(109, 23);
      this.btnSelectSheet.TabIndex = 4;
      this.btnSelectSheet.Text = "Select Sheet";
      this.btnSelectSheet.UseVisualStyleBackColor = true;
      this.btnSelectSheet.Click += new System.EventHandler(this.btnSelectSheet_Click);
      // 
      // WorkbookReconCellSelector
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(942, 517);
      this.Controls.Add(this.btnSelectSheet);
      this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("WorkbookReconCellSelector.IconOptions.Icon")));
      this.Name = "WorkbookReconCellSelector";
      this.Text = "Cells that have recon sheets";
      this.Controls.SetChildIndex(this.lvItems, 0);
      this.Controls.SetChildIndex(this.lblListTitle, 0);
      this.Controls.SetChildIndex(this.btnCancel, 0);
      this.Controls.SetChildIndex(this.btnSelect, 0);
      this.Controls.SetChildIndex(this.btnSelectSheet, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
