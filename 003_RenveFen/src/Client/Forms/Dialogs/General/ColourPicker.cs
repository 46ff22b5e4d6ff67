/*
 * Shows a fixed-size dialog where the user picks a colour in a DevExpress ColorPickEdit, and
 * returns the choice through SelectedColour. The constructor stores the starting colour as both
 * the original and the selected colour, then seeds the editor once InitializeComponent has created
 * it. "Set" copies the editor's colour into SelectedColour and closes the dialog. "Cancel"
 * restores the original colour and closes it. Each accessor and method except the constructor
 * repeats its body in a traced and an untraced branch, so any edit must go into both.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using RenveFen.Tracer.Serilog.Adapters;

// ReSharper disable once CheckNamespace

namespace RenveFen.Client.Forms.Dialogs.General
{
	public class ColourPicker : Form
	{
		private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ColourPicker));

		private Color _color;
		private Color originalColor;

		private IContainer components;
		private ColorPickEdit colorPickEdit1;
		private Button cmdOK;
		private Button cmdCancel;

		public Color SelectedColour
		{
			get
			{
				// When tracing is on, the timestamp taken after TraceEnter is handed to TraceLeave
				// along with either the result or the exception, and the exception is then
				// rethrown.
				if (Logger.ShouldTrace())
				{
					Logger.TraceEnter();
					long cToken = Stopwatch.GetTimestamp();
					Color result;
					try
					{
						result = this._color;
					}
					catch (Exception e)
					{
						Logger.TraceLeave(cToken, e);
						throw;
					}
					Logger.TraceLeave(cToken, result);
					return result;
				}
				else
				{
					return this._color;
				}
			}
			set
			{
				if (Logger.ShouldTrace())
				{
					Logger.TraceEnter(value);
					long cToken = Stopwatch.GetTimestamp();
					try
					{
						this._color = value;
					}
					catch (Exception e)
					{
						Logger.TraceLeave(cToken, e);
						throw;
					}
					Logger.TraceLeave(cToken);
				}
				else
				{
					this._color = value;
				}
			}
		}

		public ColourPicker(Color OriginalColor)
		{
			this.originalColor = OriginalColor;
			// Set before the controls exist, so closing the window without pressing a button
			// leaves SelectedColour at the starting colour.
			this.SelectedColour = OriginalColor;

			InitializeComponent();

			// This must follow InitializeComponent, because colorPickEdit1 is null until that
			// method creates it.
			colorPickEdit1.Color = this.originalColor;
		}
		void cmdOK_Click(object sender, EventArgs e)
		{
			if (Logger.ShouldTrace(sender, e))
			{
				Logger.TraceEnter(sender, e);
				long cToken = Stopwatch.GetTimestamp();
				try
				{
					this.SelectedColour = colorPickEdit1.Color;
					Close();
				}
				catch (Exception exception)
				{
					Logger.TraceLeave(cToken, exception);
					throw;
				}
				Logger.TraceLeave(cToken);
			}
			else
			{
				this.SelectedColour = colorPickEdit1.Color;
				Close();
			}
		}
		void cmdCancel_Click(object sender, EventArgs e)
		{
			if (Logger.ShouldTrace(sender, e))
			{
				Logger.TraceEnter(sender, e);
				long cToken = Stopwatch.GetTimestamp();
				try
				{
					// The editor's current value is ignored here, so any colour the user picked is
					// discarded.
					this.SelectedColour = originalColor;
					Close();
				}
				catch (Exception exception)
				{
					Logger.TraceLeave(cToken, exception);
					throw;
				}
				Logger.TraceLeave(cToken);
			}
			else
			{
				this.SelectedColour = originalColor;
				Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (Logger.ShouldTrace(disposing))
			{
				Logger.TraceEnter(disposing);
				long cToken = Stopwatch.GetTimestamp();
				try
				{
					if (disposing && (components != null))
					{
						components.Dispose();
					}
					base.Dispose(disposing);
				}
				catch (Exception e)
				{
					Logger.TraceLeave(cToken, e);
					throw;
				}
				Logger.TraceLeave(cToken);
			}
			else
			{
				if (disposing && (components != null))
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Neither button sets DialogResult, so callers learn the outcome from SelectedColour.
		/// </summary>
		private void InitializeComponent()
		{
			if (Logger.ShouldTrace())
			{
				Logger.TraceEnter();
				long cToken = Stopwatch.GetTimestamp();
				try
				{
					this.colorPickEdit1 = new ColorPickEdit();
					this.cmdOK = new Button();
					this.cmdCancel = new Button();
					((ISupportInitialize)(this.colorPickEdit1.Properties)).BeginInit();
					this.SuspendLayout();
					// 
					// colorPickEdit1
					// 
					this.colorPickEdit1.EditValue = Color.Empty;
					this.colorPickEdit1.Location = new Point(12, 12);
					this.colorPickEdit1.Name = "colorPickEdit1";
					this.colorPickEdit1.Properties.AutomaticColor = Color.Black;
					this.colorPickEdit1.Properties.Buttons.AddRange(new EditorButton[] {
						new EditorButton(ButtonPredefines.Combo)});
					this.colorPickEdit1.Properties.NullColor = Color.Empty;
					this.colorPickEdit1.Size = new Size(290, 20);
					this.colorPickEdit1.TabIndex = 0;
					// 
					// cmdOK
					// 
					this.cmdOK.Location = new Point(12, 54);
					this.cmdOK.Name = "cmdOK";
					this.cmdOK.Size = new Size(75, 23);
					this.cmdOK.TabIndex = 2;
					this.cmdOK.Text = "Set";
					this.cmdOK.UseVisualStyleBackColor = true;
					this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
					// 
					// cmdCancel
					// 
					this.cmdCancel.Location = new Point(227, 54);
					this.cmdCancel.Name = "cmdCancel";
					this.cmdCancel.Size = new Size(75, 23);
					this.cmdCancel.TabIndex = 2;
					this.cmdCancel.Text = "Cancel";
					this.cmdCancel.UseVisualStyleBackColor = true;
					this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
					// 
					// ColourPicker
					// 
					this.AutoScaleDimensions = new SizeF(6F, 13F);
					this.AutoScaleMode = AutoScaleMode.Font;
					this.ClientSize = new Size(314, 96);
					this.Controls.Add(this.cmdCancel);
					this.Controls.Add(this.cmdOK);
					this.Controls.Add(this.colorPickEdit1);
					this.FormBorderStyle = FormBorderStyle.FixedDialog;
					this.MaximizeBox = false;
					this.MinimizeBox = false;
					this.Name = "ColourPicker";
					this.ShowIcon = false;
					this.ShowInTaskbar = false;
					this.StartPosition = FormStartPosition.CenterParent;
					this.Text = "Set Colour:";
					((ISupportInitialize)(this.colorPickEdit1.Properties)).EndInit();
					this.ResumeLayout(false);
				}
				catch (Exception e)
				{
					Logger.TraceLeave(cToken, e);
					throw;
				}
				Logger.TraceLeave(cToken);
			}
			else
			{
				this.colorPickEdit1 = new ColorPickEdit();
				this.cmdOK = new Button();
				this.cmdCancel = new Button();
				((ISupportInitialize)(this.colorPickEdit1.Properties)).BeginInit();
				this.SuspendLayout();
				// 
				// colorPickEdit1
				// 
				this.colorPickEdit1.EditValue = Color.Empty;
				this.colorPickEdit1.Location = new Point(12, 12);
				this.colorPickEdit1.Name = "colorPickEdit1";
				this.colorPickEdit1.Properties.AutomaticColor = Color.Black;
				this.colorPickEdit1.Properties.Buttons.AddRange(new EditorButton[] {
					new EditorButton(ButtonPredefines.Combo)});
				this.colorPickEdit1.Properties.NullColor = Color.Empty;
				this.colorPickEdit1.Size = new Size(290, 20);
				this.colorPickEdit1.TabIndex = 0;
				// 
				// cmdOK
				// 
				this.cmdOK.Location = new Point(12, 54);
				this.cmdOK.Name = "cmdOK";
				this.cmdOK.Size = new Size(75, 23);
				this.cmdOK.TabIndex = 2;
				this.cmdOK.Text = "Set";
				this.cmdOK.UseVisualStyleBackColor = true;
				this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
				// 
				// cmdCancel
				// 
				this.cmdCancel.Location = new Point(227, 54);
				this.cmdCancel.Name = "cmdCancel";
				this.cmdCancel.Size = new Size(75, 23);
				this.cmdCancel.TabIndex = 2;
				this.cmdCancel.Text = "Cancel";
				this.cmdCancel.UseVisualStyleBackColor = true;
				this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
				// 
				// ColourPicker
				// 
				this.AutoScaleDimensions = new SizeF(6F, 13F);
				this.AutoScaleMode = AutoScaleMode.Font;
				this.ClientSize = new Size(314, 96);
				this.Controls.Add(this.cmdCancel);
				this.Controls.Add(this.cmdOK);
				this.Controls.Add(this.colorPickEdit1);
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "ColourPicker";
				this.ShowIcon = false;
				this.ShowInTaskbar = false;
				this.StartPosition = FormStartPosition.CenterParent;
				this.Text = "Set Colour:";
				((ISupportInitialize)(this.colorPickEdit1.Properties)).EndInit();
				this.ResumeLayout(false);
			}
		}
	}
}
