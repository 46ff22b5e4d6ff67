/*
 * Shows a dialog that splits a total adjustment amount across income statement, equity and
 * goodwill boxes, plus an optional VA box. The caller sets the amount properties, whose setters
 * write formatted text into the boxes, then shows the form and reads the properties back after OK.
 * Each numeric box is reparsed, reformatted and stored on both Enter and Leave, and the three
 * allocation boxes then recheck their sum against the total. That check colours the total box and
 * turns OK on or off. The number format and the decimal places come from server calls in the
 * constructor.
 */
using System;
using RenveFen.Utilities.Extensions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    public class DTCFCADetails : RenveFen.Client.Forms.Base.AutoCloseBaseForm
    {
        /// <summary>
        /// One static logger serves every instance; each member wraps its body in a TraceMethod
        /// scope, at level 3 for properties and level 2 for methods and handlers.
        /// </summary>
        private static LoggerAdapter DTCFCADetailsTracer = LogManagerAdapter.GetLogger(typeof(DTCFCADetails));

        #region properties
        /// <summary>
        /// Target total that CheckMismatch compares the rounded allocation sum against; it is
        /// itself compared unrounded.
        /// </summary>
        private decimal _fcaamount;

        public decimal FCAAmount
        {
            get
            {
                using (DTCFCADetailsTracer.TraceMethod(traceLevel: 3))
                {
                    return _fcaamount;
                }
            }
            set
            {
                using (DTCFCADetailsTracer.TraceMethod(new { value }, traceLevel: 3))
                {
                    _fcaamount = value;
                    // The setter only writes text and does not call CheckMismatch, so the colour
                    // and the OK state refresh at Load or on the next Enter or Leave of an
                    // allocation box.
                    txtTotal.Text = _fcaamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private decimal _isamount;

        public decimal ISAmount
        {
            get
            {
                using (DTCFCADetailsTracer.TraceMethod(traceLevel: 3))
                {
                    return _isamount;
                }
            }
            set
            {
                using (DTCFCADetailsTracer.TraceMethod(new { value }, traceLevel: 3))
                {
                    _isamount = value;

                    // InvariantCulture always gives "." as the decimal separator, whatever the
                    // user's locale; with format "0.00", 1234.5 becomes "1234.50".
                    txtIS.Text = _isamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private decimal _equityamount;

        public decimal EquityAmount
        {
            get
            {
                using (DTCFCADetailsTracer.TraceMethod(traceLevel: 3))
                {
                    return _equityamount;
                }
            }
            set
            {
                using (DTCFCADetailsTracer.TraceMethod(new { value }, traceLevel: 3))
                {
                    _equityamount = value;
                    txtEquity.Text = _equityamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private decimal _goodwillamount;

        public decimal GoodwillAmount
        {
            get
            {
                using (DTCFCADetailsTracer.TraceMethod(traceLevel: 3))
                {
                    return _goodwillamount;
                }
            }
            set
            {
                using (DTCFCADetailsTracer.TraceMethod(new { value }, traceLevel: 3))
                {
                    _goodwillamount = value;
                    txtGoodwill.Text = _goodwillamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Controls only whether the VA box is enabled; the VA amount never enters the mismatch
        /// sum.
        /// </summary>
        private bool _hasva;

        public decimal VAAmount
        {
            get
            {
                using (DTCFCADetailsTracer.TraceMethod(traceLevel: 3))
                {
                    return _vaamount;
                }
            }
            set
            {
                using (DTCFCADetailsTracer.TraceMethod(new { value }, traceLevel: 3))
                {
                    _vaamount = value;

                    txtVA.Text = _vaamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private decimal _vaamount;

        public bool HasVA
        {
            get
            {
                using (DTCFCADetailsTracer.TraceMethod(traceLevel: 3))
                {
                    return _hasva;
                }
            }
            set
            {
                using (DTCFCADetailsTracer.TraceMethod(new { value }, traceLevel: 3))
                {
                    _hasva = value;
                    // A disabled box cannot take focus, so the Enter-key chain from goodwill skips
                    // to the income statement box while this is false.
                    txtVA.Enabled = _hasva;
                }
            }
        }
        #endregion properties

        /// <summary>
        /// Fallback values kept in design mode or when a server call throws: if the first call
        /// fails both stay at their defaults, and if only the second fails the format comes from
        /// the server but the places stay 2.
        /// </summary>
        private int _decimalPlaces = 2;
        private string NumberFormat = "0.00";

        public DTCFCADetails()
        {
            try
            {
                InitializeComponent();

                // Server lookups run only outside DesignMode, so the designer can create the form
                // without a server.
                if (!DesignMode)
                {
                    NumberFormat = Helpers.Utils.ServerGetCall<string>("Global/CreateNumberFormat");
                    _decimalPlaces = Helpers.Utils.ServerGetCall<int>("Global/GetDecimalPlaces");
                }
            }
            catch (Exception syserr)
            {
                // The exception goes to Program.HandleError and construction still completes, so
                // the form is still created even if a server call failed.
                Program.HandleError(syserr);
            }
        }

        /// <summary>
        /// Rounds IS + equity + goodwill to _decimalPlaces with Math.Round's default to-even
        /// rounding and compares the result exactly to _fcaamount. Example with 2 places: 33.333 +
        /// 33.333 + 33.334 = 100.000 rounds to 100.00, which equals a total of 100, so the box goes
        /// green; 0.125 rounds to 0.12, not 0.13.
        /// </summary>
        private void CheckMismatch()
        {
            using (DTCFCADetailsTracer.TraceMethod(traceLevel: 2))
            {
                bool contrainer = false;

                if (Math.Round(_isamount + _equityamount + _goodwillamount, _decimalPlaces) != _fcaamount)
                {
                    contrainer = true;
                }

                if (contrainer)
                {
                    txtTotal.BackColor = System.Drawing.Color.Orange;
                }
                else
                {
                    txtTotal.BackColor = System.Drawing.Color.LightGreen;
                }

                // OK stays disabled while the sum mismatches; Cancel is always available and also
                // answers Esc through CancelButton.
                btnOK.Enabled = !contrainer;
            }
        }

        /// <summary>
        /// Reformats the three allocation boxes with the server format, then runs the first
        /// mismatch check, so the opening colour and OK state match whatever the caller set before
        /// showing the form.
        /// </summary>
        private void DTCFCADetails_Load(object sender, EventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                txtIS.Text = _isamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                txtEquity.Text = _equityamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                txtGoodwill.Text = _goodwillamount.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                CheckMismatch();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                try
                {
                    // DialogResult is set before Close so that ShowDialog returns OK to the
                    // caller, who then reads the amount properties.
                    DialogResult = System.Windows.Forms.DialogResult.OK;

                    Close();
                }
                catch (Exception syserr)
                {
                    Program.HandleError(syserr);
                }
            }
        }

        /// <summary>
        /// Wired to both Enter and Leave of the box. Text that CompleteTryParse rejects becomes 0,
        /// so "abc" turns into "0.00", while "12.5" turns into "12.50" and is stored as 12.5.
        /// </summary>
        private void txtIS_ProcessValue(object sender, EventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                try
                {
                    decimal? container;

                    if (!txtIS.Text.ToString().CompleteTryParse(out container))
                    {
                        decimal val = 0;
                        container = val;
                    }

                    // The field keeps the full parsed value while the text shows only
                    // NumberFormat's digits; the next Enter reparses that displayed text, so
                    // refocusing the box replaces the stored value with the displayed, shortened
                    // one.
                    txtIS.Text = ((decimal)container).ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    _isamount = (decimal)container;

                    CheckMismatch();
                }
                catch (Exception syserr)
                {
                    Program.HandleError(syserr);
                }
            }
        }

        /// <summary>
        /// Same parse, format, store and recheck sequence as the income statement box, for the
        /// equity amount.
        /// </summary>
        private void txtEquity_ProcessValue(object sender, EventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                try
                {
                    decimal? container;

                    if (!txtEquity.Text.ToString().CompleteTryParse(out container))
                    {
                        decimal val = 0;
                        container = val;
                    }

                    txtEquity.Text = ((decimal)container).ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    _equityamount = (decimal)container;

                    CheckMismatch();
                }
                catch (Exception syserr)
                {
                    Program.HandleError(syserr);
                }
            }
        }

        /// <summary>
        /// Same sequence again, for the goodwill amount.
        /// </summary>
        private void txtGoodwill_ProcessValue(object sender, EventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                try
                {
                    decimal? container;
                    if (!txtGoodwill.Text.ToString().CompleteTryParse(out container))
                    {
                        decimal val = 0;
                        container = val;
                    }

                    txtGoodwill.Text = ((decimal)container).ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    _goodwillamount = (decimal)container;

                    CheckMismatch();
                }
                catch (Exception syserr)
                {
                    Program.HandleError(syserr);
                }
            }
        }

        /// <summary>
        /// Same parse and format as the other boxes, but no CheckMismatch call, because VA is not
        /// part of the compared sum.
        /// </summary>
        private void txtVA_ProcessValue(object sender, EventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                try
                {
                    decimal? container;
                    if (!txtVA.Text.ToString().CompleteTryParse(out container))
                    {
                        decimal val = 0;
                        container = val;
                    }

                    txtVA.Text = ((decimal)container).ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    _vaamount = (decimal)container;
                }
                catch (Exception syserr)
                {
                    Program.HandleError(syserr);
                }
            }
        }
        /// <summary>
        /// The Enter key steps focus IS → equity → goodwill → VA (if enabled) → IS, a loop separate
        /// from the TabIndex order. Leaving a box this way raises its Leave handler, which
        /// reformats and rechecks it.
        /// </summary>
        private void txtIS_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                {
                    txtEquity.Focus();
                }
            }
        }
        private void txtEquity_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                {
                    txtGoodwill.Focus();
                }
            }
        }
        private void txtGoodwill_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                {
                    // When HasVA is false the VA box is disabled, so focus wraps straight back to
                    // the income statement box.
                    if (txtVA.Enabled)
                    {
                        txtVA.Focus();
                    }
                    else
                    {
                        txtIS.Focus();
                    }
                }
            }
        }
        private void txtVA_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                sender,
                e
            }, traceLevel: 2))
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                {
                    txtIS.Focus();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            using (DTCFCADetailsTracer.TraceMethod(new
            {
                disposing
            }, traceLevel: 2))
            {
                // The components container is disposed only when disposing managed state and when
                // it exists; the base form then releases its own resources.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates and lays out every control, wires Enter and Leave of each numeric box to its
        /// ProcessValue handler, and hooks Load; the constructor calls it before the server
        /// lookups.
        /// </summary>
        private void InitializeComponent()
        {
            using (DTCFCADetailsTracer.TraceMethod(traceLevel: 2))
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DTCFCADetails));
                lblIS = new System.Windows.Forms.Label();
                btnOK = new System.Windows.Forms.Button();
                txtTotal = new System.Windows.Forms.TextBox();
                lblTotal = new System.Windows.Forms.Label();
                txtIS = new RenveFen.Client.Helpers.Components.NumericTextBox();
                gbAllocation = new System.Windows.Forms.GroupBox();
                panel1 = new System.Windows.Forms.Panel();
                lblVA = new System.Windows.Forms.Label();
                txtVA = new RenveFen.Client.Helpers.Components.NumericTextBox();
                lblEquity = new System.Windows.Forms.Label();
                txtEquity = new RenveFen.Client.Helpers.Components.NumericTextBox();
                lblGoodwill = new System.Windows.Forms.Label();
                txtGoodwill = new RenveFen.Client.Helpers.Components.NumericTextBox();
                btnCancel = new System.Windows.Forms.Button();
                gbAllocation.SuspendLayout();
                SuspendLayout();
                // 
                // lblIS
                // 
                lblIS.AutoSize = true;
                lblIS.Location = new System.Drawing.Point(6, 22);
                lblIS.Name = "lblIS";
                lblIS.Size = new System.Drawing.Size(97, 13);
                lblIS.TabIndex = 0;
                lblIS.Text = "Income statement :";
                // 
                // btnOK
                // 
                btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
                btnOK.Location = new System.Drawing.Point(181, 191);
                btnOK.Name = "btnOK";
                btnOK.Size = new System.Drawing.Size(75, 23);
                btnOK.TabIndex = 1;
                btnOK.Text = "OK";
                btnOK.UseVisualStyleBackColor = true;
                btnOK.Click += new System.EventHandler(btnOK_Click);
                // 
                // txtTotal
                // 
                txtTotal.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
                txtTotal.BackColor = System.Drawing.SystemColors.Window;
                txtTotal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                txtTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                txtTotal.Location = new System.Drawing.Point(147, 12);
                txtTotal.Name = "txtTotal";
                txtTotal.ReadOnly = true;
                txtTotal.Size = new System.Drawing.Size(185, 20);
                txtTotal.TabIndex = 4;
                txtTotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                // 
                // lblTotal
                // 
                lblTotal.AutoSize = true;
                lblTotal.Location = new System.Drawing.Point(12, 14);
                lblTotal.Name = "lblTotal";
                lblTotal.Size = new System.Drawing.Size(129, 13);
                lblTotal.TabIndex = 3;
                lblTotal.Text = "Total adjustment amount :";
                // 
                // txtIS
                // 
                txtIS.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
                txtIS.Location = new System.Drawing.Point(135, 19);
                txtIS.Name = "txtIS";
                txtIS.Size = new System.Drawing.Size(184, 20);
                txtIS.TabIndex = 1;
                txtIS.Enter += new System.EventHandler(this.txtIS_ProcessValue);
                txtIS.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtIS_KeyDown);
                txtIS.Leave += new System.EventHandler(this.txtIS_ProcessValue);
                // 
                // gbAllocation
                // 
                gbAllocation.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
                gbAllocation.Controls.Add(panel1);
                gbAllocation.Controls.Add(lblVA);
                gbAllocation.Controls.Add(txtVA);
                gbAllocation.Controls.Add(lblIS);
                gbAllocation.Controls.Add(txtIS);
                gbAllocation.Controls.Add(lblEquity);
                gbAllocation.Controls.Add(txtEquity);
                gbAllocation.Controls.Add(lblGoodwill);
                gbAllocation.Controls.Add(txtGoodwill);
                gbAllocation.Location = new System.Drawing.Point(12, 38);
                gbAllocation.Name = "gbAllocation";
                gbAllocation.Size = new System.Drawing.Size(325, 147);
                gbAllocation.TabIndex = 0;
                gbAllocation.TabStop = false;
                gbAllocation.Text = "Allocated to :";
                // 
                // panel1
                // 
                panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                panel1.Location = new System.Drawing.Point(9, 105);
                panel1.Name = "panel1";
                panel1.Size = new System.Drawing.Size(310, 1);
                panel1.TabIndex = 6;
                // 
                // lblVA
                // 
                lblVA.AutoSize = true;
                lblVA.Location = new System.Drawing.Point(6, 115);
                lblVA.Name = "lblVA";
                lblVA.Size = new System.Drawing.Size(109, 13);
                lblVA.TabIndex = 7;
                lblVA.Text = "Valuation Allowance :";
                // 
                // txtVA
                // 
                txtVA.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
                txtVA.Location = new System.Drawing.Point(135, 112);
                txtVA.Name = "txtVA";
                txtVA.Size = new System.Drawing.Size(184, 20);
                txtVA.TabIndex = 8;
                txtVA.Enter += new System.EventHandler(this.txtVA_ProcessValue);
                txtVA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtVA_KeyDown);
                txtVA.Leave += new System.EventHandler(this.txtVA_ProcessValue);
                // 
                // lblEquity
                // 
                lblEquity.AutoSize = true;
                lblEquity.Location = new System.Drawing.Point(6, 52);
                lblEquity.Name = "lblEquity";
                lblEquity.Size = new System.Drawing.Size(42, 13);
                lblEquity.TabIndex = 2;
                lblEquity.Text = "Equity :";
                // 
                // txtEquity
                // 
                txtEquity.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
                txtEquity.Location = new System.Drawing.Point(135, 49);
                txtEquity.Name = "txtEquity";
                txtEquity.Size = new System.Drawing.Size(184, 20);
                txtEquity.TabIndex = 3;
                txtEquity.Enter += new System.EventHandler(this.txtEquity_ProcessValue);
                txtEquity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtEquity_KeyDown);
                txtEquity.Leave += new System.EventHandler(this.txtEquity_ProcessValue);
                // 
                // lblGoodwill
                // 
                lblGoodwill.AutoSize = true;
                lblGoodwill.Location = new System.Drawing.Point(6, 82);
                lblGoodwill.Name = "lblGoodwill";
                lblGoodwill.Size = new System.Drawing.Size(53, 13);
                lblGoodwill.TabIndex = 4;
                lblGoodwill.Text = "Goodwill :";
                // 
                // txtGoodwill
                // 
                txtGoodwill.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
                txtGoodwill.Location = new System.Drawing.Point(135, 79);
                txtGoodwill.Name = "txtGoodwill";
                txtGoodwill.Size = new System.Drawing.Size(184, 20);
                txtGoodwill.TabIndex = 5;
                txtGoodwill.Enter += new System.EventHandler(this.txtGoodwill_ProcessValue);
                txtGoodwill.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtGoodwill_KeyDown);
                txtGoodwill.Leave += new System.EventHandler(this.txtGoodwill_ProcessValue);
                // 
                // btnCancel
                // 
                btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
                btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                btnCancel.Location = new System.Drawing.Point(262, 191);
                btnCancel.Name = "btnCancel";
                btnCancel.Size = new System.Drawing.Size(75, 23);
                btnCancel.TabIndex = 2;
                btnCancel.Text = "C&ancel";
                btnCancel.UseVisualStyleBackColor = true;
                // 
                // DTCFCADetails
                // 
                AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                CancelButton = btnCancel;
                ClientSize = new System.Drawing.Size(349, 226);
                Controls.Add(lblTotal);
                Controls.Add(txtTotal);
                Controls.Add(gbAllocation);
                Controls.Add(btnOK);
                Controls.Add(btnCancel);
                MaximizeBox = false;
                MaximumSize = new System.Drawing.Size(500, 265);
                MinimizeBox = false;
                MinimumSize = new System.Drawing.Size(365, 265);
                Name = "DTCFCADetails";
                StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                Text = "Allocate Foreign Currency Adjustment";
                Load += new System.EventHandler(DTCFCADetails_Load);
                gbAllocation.ResumeLayout(false);
                gbAllocation.PerformLayout();
                ResumeLayout(false);
                PerformLayout();
            }
        }

        /// <summary>
        /// Container disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblIS;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// Read-only display of FCAAmount; CheckMismatch sets its back colour to orange on a
        /// mismatch and to light green on a match.
        /// </summary>
        private System.Windows.Forms.TextBox txtTotal;
        private System.Windows.Forms.Label lblTotal;
        /// <summary>
        /// Numeric input box; its text is still reparsed and reformatted by its ProcessValue
        /// handler on Enter and Leave.
        /// </summary>
        private RenveFen.Client.Helpers.Components.NumericTextBox txtIS;
        private System.Windows.Forms.GroupBox gbAllocation;
        private RenveFen.Client.Helpers.Components.NumericTextBox txtGoodwill;
        private System.Windows.Forms.Label lblGoodwill;
        private RenveFen.Client.Helpers.Components.NumericTextBox txtEquity;
        private System.Windows.Forms.Label lblEquity;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblVA;
        private RenveFen.Client.Helpers.Components.NumericTextBox txtVA;
    }
}
