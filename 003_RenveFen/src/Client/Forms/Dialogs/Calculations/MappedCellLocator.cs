/*
 * A dialog lists mapped worksheet cells by location name and hands the chosen cell and its mapping
 * back to the owning MappingLister. The caller fills CellsMapped and MappingList, sets baseForm,
 * then calls BuildListNew before showing the form. Each list row remembers its index in those
 * lists, so Select can pass both matching entries to baseForm.extraSelect and close. Where methods
 * catch exceptions, they log them against the open trace and rethrow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Layout;

using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;

using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    using Tracer = RenveFen.Tracer.Serilog.Tracer;
    public class MappedCellLocator : XtraForm
    {

        #region Fields

        /// <summary>
        /// Static, so every instance of the dialog writes to one shared logger.
        /// </summary>
        private static LoggerAdapter MappedCellLocatorTracer = LogManagerAdapter.GetLogger(typeof(MappedCellLocator));

        private System.ComponentModel.IContainer components = null;
        private Button btn_Cancel;
        private Button btnSelect;
        private ListView listView1;
        private ColumnHeader columnHeader1;

        /// <summary>
        /// CellsMapped and MappingList are read as parallel lists: entry n of each is passed
        /// together on Select, so they must line up by index.
        /// </summary>
        public List<WorksheetCell> CellsMapped = new List<WorksheetCell>();
        public List<WorksheetMapping> MappingList = new List<WorksheetMapping>();
        public List<String> DestDescriptions = new List<String>();

        /// <summary>
        /// This must be set before Select is clicked, or the handler's call on it fails.
        /// </summary>
        public MappingLister baseForm;                                                   // Reference to the Base Form so I can  Call;

        #endregion Fields

        #region Constructors

        public MappedCellLocator()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// This appends one row per CellsMapped entry without clearing existing rows, so a second
        /// call lists every cell twice.
        /// </summary>
        public void BuildListNew()
        {
            using (Tracer _tracer = MappedCellLocatorTracer.StartTrace())
            {
                try
                {
                    for (int n = 0; n < CellsMapped.Count; n++)
                    {
                        WorksheetCell c = CellsMapped[n];
                        // Tag stores the index, not the cell. For example, the third row gets Tag
                        // 2, and Select then reads CellsMapped[2] and MappingList[2].
                        ListViewItem newItem = new ListViewItem() { Text = c.LocationName, Tag = n };
                        listView1.Items.Add(newItem);
                    }
                }
                catch (Exception ex)
                {
                    MappedCellLocatorTracer.TraceException(ex, _tracer);
                    // A bare throw keeps the original stack trace after logging.
                    throw;
                }
            }
        }

        private void MappedCellLocator_Load(object sender, EventArgs e)
        {
            using (Tracer _tracer = MappedCellLocatorTracer.StartTrace(__arglist(sender, e)))
            {
            }
        }

        private void BtnSelect_Click(object sender, EventArgs e)
        {
            using (Tracer _tracer = MappedCellLocatorTracer.StartTrace(__arglist(sender, e)))
            {
                try
                {
                    // With nothing selected, Select does nothing and the dialog stays open.
                    if (listView1.SelectedItems.Count > 0)
                    {
                        // This unboxes the int set in BuildListNew. If MappingList is shorter than
                        // CellsMapped, the next indexing throws and is logged.
                        int n = (int)listView1.SelectedItems[0].Tag;
                        baseForm.extraSelect(CellsMapped[n], MappingList[n]);
                        // The form closes only after baseForm has received the selection.
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    MappedCellLocatorTracer.TraceException(ex, _tracer);
                    throw;
                }
            }
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            using (Tracer _tracer = MappedCellLocatorTracer.StartTrace(__arglist(sender, e)))
            {
                try
                {
                    Close();
                }
                catch (Exception ex)
                {
                    MappedCellLocatorTracer.TraceException(ex, _tracer);
                    throw;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            using (Tracer _tracer = MappedCellLocatorTracer.StartTrace(__arglist(disposing)))
            {
                try
                {
                    // components is null unless designer components were added to it.
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
                catch (Exception ex)
                {
                    MappedCellLocatorTracer.TraceException(ex, _tracer);
                    throw;
                }
            }
        }

        /// <summary>
        /// Details view with a single 350-pixel column, where full-row select makes a click
        /// anywhere on a row choose it.
        /// </summary>
        private void InitializeComponent()
        {
            using (Tracer _tracer = MappedCellLocatorTracer.StartTrace())
            {
                try
                {
                    btn_Cancel = new Button();
                    btnSelect = new Button();
                    listView1 = new ListView();
                    columnHeader1 = new ColumnHeader();
                    SuspendLayout();
                    // 
                    // btn_Cancel
                    // 
                    btn_Cancel.Location = new System.Drawing.Point(277, 558);
                    btn_Cancel.Name = "btn_Cancel";
                    btn_Cancel.Size = new Size(118, 33);
                    btn_Cancel.TabIndex = 1;
                    btn_Cancel.Text = "Cancel";
                    btn_Cancel.UseVisualStyleBackColor = true;
                    btn_Cancel.Click += new System.EventHandler(Btn_Cancel_Click);
                    // 
                    // btnSelect
                    // 
                    btnSelect.Location = new System.Drawing.Point(31, 558);
                    btnSelect.Name = "btnSelect";
                    btnSelect.Size = new Size(118, 33);
                    btnSelect.TabIndex = 2;
                    btnSelect.Text = "Select";
                    btnSelect.UseVisualStyleBackColor = true;
                    btnSelect.Click += new System.EventHandler(BtnSelect_Click);
                    // 
                    // listView1
                    // 
                    listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
                    listView1.FullRowSelect = true;
                    listView1.GridLines = true;
                    listView1.Location = new System.Drawing.Point(15, 11);
                    listView1.Name = "listView1";
                    listView1.Size = new Size(403, 524);
                    listView1.TabIndex = 3;
                    listView1.UseCompatibleStateImageBehavior = false;
                    listView1.View = View.Details;
                    // 
                    // columnHeader1
                    // 
                    columnHeader1.Text = "Item";
                    columnHeader1.Width = 350;
                    // 
                    // MappedCellLocator
                    // 
                    AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
                    AutoScaleMode = AutoScaleMode.Font;
                    ClientSize = new Size(433, 619);
                    Controls.Add(listView1);
                    Controls.Add(btnSelect);
                    Controls.Add(btn_Cancel);
                    Margin = new Padding(4, 4, 4, 4);
                    MaximizeBox = false;                                        // Turn off the Maximize and Minimize functions
                    MinimizeBox = false;
                    Name = "MappedCellLocator";
                    StartPosition = FormStartPosition.CenterScreen;
                    Text = "MappedCellLocator";
                    Load += new System.EventHandler(MappedCellLocator_Load);
                    ResumeLayout(false);
                }
                catch (Exception ex)
                {
                    MappedCellLocatorTracer.TraceException(ex, _tracer);
                    throw;
                }
            }
        }

        #endregion Methods

    }
}
