using System.ComponentModel;
using System.Windows.Forms;
using RenveFen.Tracer;

namespace RenveFen.Client.UserControls.Comments
{
	public class MapCellDetail : UserControl
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Holds only a tree view placed by the designer, with no nodes or events set up here.
		/// </summary>
		public MapCellDetail()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			// The components container is only disposed when disposing is true and it was created.
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			this.treeView1.Location = new System.Drawing.Point(39, 62);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(121, 97);
			this.treeView1.TabIndex = 0;
			// 
			// MapCellDetail
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.treeView1);
			this.Name = "MapCellDetail";
			this.Size = new System.Drawing.Size(339, 609);
			this.ResumeLayout(false);

		}

		#endregion

		private TreeView treeView1;
	}
}
