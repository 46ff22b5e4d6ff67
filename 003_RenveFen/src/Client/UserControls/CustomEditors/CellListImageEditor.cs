using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Office;
using DevExpress.XtraEditors;
using RenveFen.Logic;
using RenveFen.Tracer;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.CustomEditors
{
	/// <summary>
	/// This user control lets you build a list of cells in a spreadsheet that makes
	/// up a range in an EXCEL file.
	/// </summary>
	public class CellListImageEditor : DevExpress.XtraEditors.XtraUserControl
	{
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
		private DevExpress.XtraEditors.XtraScrollableControl ScrollPanel;
		private int gridSizeX = 60;
		private int itemWidth = 35;
		private int deleteButtonWidth = 10;
		private char delimiter = ';';
		public Color GroupColour = Color.Gray;
		public event EventHandler<CellActionEvent> CellClicked;
		public event EventHandler<CellActionEvent> CellMoved;
		public event EventHandler<CellActionEvent> CellRemoved;
		private List<string> CellAddresses = new List<string>();
		public List<SimpleButton> CellButtons = new List<SimpleButton>();
		public List<SimpleButton> DeleteButtons = new List<SimpleButton>();
		public string RangeDelimitedString = "";

		public CellListImageEditor()
		{
			InitializeComponent();
		}

		public char Delimiter
		{
			get
			{
				return this.delimiter;
			}
			set
			{
				this.delimiter = value;
			}
		}

		/// <summary>
		/// Clears all children.
		/// </summary>
		private void Clear()
		{
			// The button lists are not emptied here, so a later Reset appends to lists still
			// holding disposed buttons.
			foreach ( var button in this.CellButtons )
			{
				button.Click -= this.Button_Click;
				button.Dispose();
			}

			foreach ( var button in this.DeleteButtons )
			{
				button.Click -= this.Deletebutton_Click;
				button.Dispose();
			}

			this.CellAddresses.Clear();
		}

		/// <summary>
		/// Resets the entire ranges editor.
		/// </summary>
		public void Reset()
		{
			this.Clear();

			// An empty string leaves the editor empty, since Split would otherwise yield one blank
			// entry that fails the '!' lookup.
			if ( this.RangeDelimitedString.Length < 1 )
			{
				return;
			}

			var ranges = this.RangeDelimitedString.Split(this.Delimiter);

			// Layout is suspended while buttons are added, then resumed once after the loop.
			this.ScrollPanel.SuspendLayout();
			var index = 0;

			foreach ( var r in ranges )
			{
				// Only leading spaces are trimmed, so "a; b" splits into "a" and "b", but trailing
				// spaces stay in the stored address.
				var rngCalc = r.TrimStart();
				if ( rngCalc.Length < 1 )
				{
					continue;
				}
				this.CellAddresses.Add(rngCalc);
				// An entry without '!' shows its whole text; for "Sheet1!$A$1" the text
				// after it is "$A$1", shown as "[:A:1]".
				var rangeParts = rngCalc.Split('!');
				var formattedRangeName = rangeParts[rangeParts.Length - 1];
				formattedRangeName = $"[{formattedRangeName.Replace('$', ':')}]";

				var button = new SimpleButton();
				ScrollPanel.Controls.Add(button);
				// Each cell takes a 60-pixel slot: the delete button sits at the slot start and
				// the cell button 10 pixels right, so cell 2 starts at 120 and its cell button at
				// 130.
				button.Location = new Point(index * this.gridSizeX, 2);
				button.Width = this.deleteButtonWidth;
				button.Height = 10;
				button.Appearance.BackColor = Color.FromArgb(255, 200, 200);
				button.Appearance.Options.UseBackColor = true;
				button.Text = "X";
				button.Tag = rngCalc;
				button.ToolTip = $"Delete cell {formattedRangeName} from range.";

				button.Click += this.Deletebutton_Click;
				this.DeleteButtons.Add(button);

				var childButton = new SimpleButton();
				ScrollPanel.Controls.Add(childButton);
				childButton.Location = new Point(index * this.gridSizeX + this.deleteButtonWidth, 2);
				childButton.Width = this.itemWidth;
				childButton.Height = 20;
				childButton.Appearance.BackColor = this.GroupColour;
				childButton.Text = formattedRangeName;
				childButton.Tag = rngCalc;

				childButton.Click += this.Button_Click;
				this.CellButtons.Add(childButton);
				index++;
			}

			this.ScrollPanel.ResumeLayout();
		}

		private void Deletebutton_Click(object sender, EventArgs e)
		{
			var calc = ( sender as SimpleButton).Tag as string;
			CellActionEvent ae = new CellActionEvent() { CellAddress = calc };

			// Does nothing if no handler is attached to CellRemoved; the control removes nothing itself,
			// so a handler must update RangeDelimitedString and call Reset.
			this.CellRemoved?.Invoke(this, ae);
		}

		private void Button_Click(object sender, EventArgs e)
		{
			var calc = ( sender as SimpleButton ).Tag as string;
			CellActionEvent ae = new CellActionEvent() { CellAddress = calc };
			// Does nothing if no handler is attached to CellClicked.
			this.CellClicked?.Invoke(this, ae );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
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
			this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
			this.ScrollPanel = new DevExpress.XtraEditors.XtraScrollableControl();
			this.SuspendLayout();
			// 
			// xtraScrollableControl1
			// 
			this.xtraScrollableControl1.Location = new System.Drawing.Point(0, 0);
			this.xtraScrollableControl1.Name = "xtraScrollableControl1";
			this.xtraScrollableControl1.Size = new System.Drawing.Size(75, 23);
			this.xtraScrollableControl1.TabIndex = 0;
			// 
			// ScrollPanel
			// 
			this.ScrollPanel.AllowTouchScroll = true;
			this.ScrollPanel.Appearance.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.ScrollPanel.Appearance.Options.UseBackColor = true;
			this.ScrollPanel.AutoScrollMinSize = new System.Drawing.Size(0, 25);
			this.ScrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ScrollPanel.Location = new System.Drawing.Point(0, 0);
			this.ScrollPanel.Name = "ScrollPanel";
			this.ScrollPanel.Size = new System.Drawing.Size(254, 56);
			this.ScrollPanel.TabIndex = 1;
			// 
			// CellListImageEditor
			// 
			this.Appearance.BackColor = System.Drawing.Color.Silver;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.ScrollPanel);
			this.Controls.Add(this.xtraScrollableControl1);
			this.Name = "CellListImageEditor";
			this.Size = new System.Drawing.Size(254, 56);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Structure to hold arguments of the event.
		/// </summary>
		public class CellActionEvent : EventArgs
		{
			public string CellAddress;
			public int NewIndex = -1;
		}
	}
}
