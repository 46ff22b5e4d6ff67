namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.CTC
{
    partial class TRAllAttachments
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TRAllAttachments));
            lvDocuments = new System.Windows.Forms.ListView();
            chName = new System.Windows.Forms.ColumnHeader();
            smallImageList = new System.Windows.Forms.ImageList(components);
            tsMain = new System.Windows.Forms.ToolStrip();
            btnAddNew = new System.Windows.Forms.ToolStripButton();
            btnDelete = new System.Windows.Forms.ToolStripButton();
            btnDone = new System.Windows.Forms.Button();
            ofd = new System.Windows.Forms.OpenFileDialog();
            pMain = new System.Windows.Forms.Panel();
            tsMain.SuspendLayout();
            pMain.SuspendLayout();
            SuspendLayout();
            // 
            // lvDocuments
            // 
            lvDocuments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { chName });
            lvDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            lvDocuments.Location = new System.Drawing.Point(0, 25);
            lvDocuments.Name = "lvDocuments";
            lvDocuments.Size = new System.Drawing.Size(420, 257);
            lvDocuments.SmallImageList = smallImageList;
            lvDocuments.TabIndex = 1;
            lvDocuments.UseCompatibleStateImageBehavior = false;
            lvDocuments.View = System.Windows.Forms.View.Details;
            lvDocuments.ItemActivate += lvDocuments_ItemActivate;
            lvDocuments.ItemSelectionChanged += lvDocuments_ItemSelectionChanged;
            // 
            // chName
            // 
            chName.Text = "Name";
            chName.Width = 360;
            // 
            // smallImageList
            // 
            smallImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("smallImageList.ImageStream");
            smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            smallImageList.Images.SetKeyName(0, "icon-excel.gif");
            // 
            // tsMain
            // 
            tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { btnAddNew, btnDelete });
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(420, 25);
            tsMain.TabIndex = 0;
            tsMain.Text = "toolStrip1";
            // 
            // btnAddNew
            // 
            btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnAddNew.Image = Client.Properties.Resources.add;
            btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnAddNew.Name = "btnAddNew";
            btnAddNew.Size = new System.Drawing.Size(23, 22);
            btnAddNew.Text = "Add New";
            btnAddNew.Click += btnAddNew_Click;
            // 
            // btnDelete
            // 
            btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnDelete.Enabled = false;
            btnDelete.Image = Client.Properties.Resources.delete;
            btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(23, 22);
            btnDelete.Text = "Delete";
            btnDelete.Click += btnDelete_Click;
            // 
            // btnDone
            // 
            btnDone.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnDone.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnDone.Location = new System.Drawing.Point(357, 300);
            btnDone.Name = "btnDone";
            btnDone.Size = new System.Drawing.Size(75, 23);
            btnDone.TabIndex = 1;
            btnDone.Text = "&Done";
            btnDone.UseVisualStyleBackColor = true;
            btnDone.Click += btnCancel_Click;
            // 
            // ofd
            // 
            ofd.RestoreDirectory = true;
            ofd.SupportMultiDottedExtensions = true;
            // 
            // pMain
            // 
            pMain.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pMain.Controls.Add(lvDocuments);
            pMain.Controls.Add(tsMain);
            pMain.Location = new System.Drawing.Point(12, 12);
            pMain.Name = "pMain";
            pMain.Size = new System.Drawing.Size(420, 282);
            pMain.TabIndex = 0;
            // 
            // TRAllAttachments
            // 
            AcceptButton = btnDone;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnDone;
            ClientSize = new System.Drawing.Size(444, 335);
            Controls.Add(pMain);
            Controls.Add(btnDone);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TRAllAttachments";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "All Calculation Attachments";
            Load += TRAllAttachments_Load;
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            pMain.ResumeLayout(false);
            pMain.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListView lvDocuments;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.Button btnDone;
        private System.Windows.Forms.OpenFileDialog ofd;
        private System.Windows.Forms.ImageList smallImageList;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.Panel pMain;
    }
}
