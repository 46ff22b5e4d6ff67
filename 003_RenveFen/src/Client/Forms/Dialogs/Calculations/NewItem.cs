/*
 * Shows a small modal dialog that asks for an item title and a count, and hands both back through
 * the Description and ItemCount properties. A caller sets those properties before showing the
 * form; NewItem_Load copies them into the controls, turning a zero count into 1. While the dialog
 * is open, txtTitle_Leave trims the title and numCount_Leave copies the count back into ItemCount.
 * btnOK_Click refuses an empty title, otherwise stores both values, sets DialogResult to OK and
 * closes; Cancel or Esc closes with DialogResult.Cancel. Apart from the constructor, each member
 * records trace entry and exit through a shared logger, and records an exception before rethrowing
 * it.
 */
namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    using System;
    using DevExpress.XtraEditors;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog form; the caller reads Description and ItemCount only after the dialog returns
    /// DialogResult.OK, because only btnOK_Click writes both of them.
    /// </summary>
    public class NewItem : Base.AutoCloseBaseForm
    {
        /// <summary>
        /// One logger per type, shared by every NewItem instance; each ShouldTrace call is given
        /// the member's signature text and a traceLevel option, so tracing can be turned on per
        /// member and per level.
        /// </summary>
        private static Tracer.Serilog.Adapters.LoggerAdapter logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(NewItem));

        /// <summary>
        /// Backing value for Description; it stays null until a caller or btnOK_Click sets it, and
        /// NewItem_Load puts whatever it holds into txtTitle.
        /// </summary>
        private string description;
        /// <summary>
        /// Backing value for ItemCount; an int field starts at 0, which NewItem_Load changes to 1
        /// because numCount cannot hold 0.
        /// </summary>
        private int itemCount;
        /// <summary>
        /// Disposed in Dispose only when it is not null and disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.NumericUpDown numCount;

        public string Description
        {
            get
            {
                // Properties pass traceLevel "3" and the form's handlers pass "2", so the logger's
                // configured level can trace the handlers without tracing these plain reads and
                // writes.
                System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                // Stays 0 when entry is not traced, so a later TraceLeave can receive 0 as its
                // start time.
                long startTimestamp = 0;
                // The enter record and the start time are taken only when the logger agrees; the
                // timestamp is read after TraceEnter so the time spent writing the enter record is
                // not counted.
                if (logger.ShouldTrace("get_Description()", traceOptions, null, null))
                {
                    logger.TraceEnter("get_Description()", traceOptions, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                string result;
                string[] parameterNames;
                object[] parameterValues;
                try
                {
                    result = this.description;
                }
                catch (System.Exception exception)
                {
                    // The exception goes to the logger as a parameter named "$exception", the same
                    // name every catch block in this form uses.
                    parameterNames = new string[] {"$exception"};
                    parameterValues = new object[] {exception};
                    traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                    if (logger.ShouldTrace("get_Description()", traceOptions, parameterNames, parameterValues))
                    {
                        logger.TraceLeave("get_Description()", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }

                    // A bare throw rethrows the same exception with its original stack trace, so
                    // tracing does not change what the caller sees.
                    throw;
                }

                // A null name marks the single value as the returned result instead of a named
                // argument.
                parameterNames = new string[] {null};
                parameterValues = new object[] {result};
                // A new options array is built for each check, so the exit check does not depend
                // on anything the logger did with the array used at entry.
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                if (logger.ShouldTrace("get_Description()", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("get_Description()", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }
                return result;
            }

            set
            {
                // The incoming value is captured before assignment, so the enter record shows what
                // the caller passed.
                string[] parameterNames = new System.String[] {"value"};
                object[] parameterValues = new System.Object[] {value};
                System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_Description(String)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_Description(String)", traceOptions, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    this.description = value;
                }
                catch (System.Exception exception)
                {
                    parameterNames = new string[] {"$exception"};
                    parameterValues = new object[] {exception};
                    traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                    if (logger.ShouldTrace("set_Description(String)", traceOptions, parameterNames, parameterValues))
                    {
                        logger.TraceLeave("set_Description(String)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }

                    throw;
                }

                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                // A setter returns nothing, so the exit record passes null names and values.
                if (logger.ShouldTrace("set_Description(String)", traceOptions, null, null))
                {
                    logger.TraceLeave("set_Description(String)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Follows the same trace pattern as Description; numCount_Leave and btnOK_Click both write
        /// to it, and NewItem_Load may raise it from 0 to 1.
        /// </summary>
        public int ItemCount
        {
            get
            {
                System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                long startTimestamp = 0;
                if (logger.ShouldTrace("get_ItemCount()", traceOptions, null, null))
                {
                    logger.TraceEnter("get_ItemCount()", traceOptions, null, null);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                int result;
                string[] parameterNames;
                object[] parameterValues;
                try
                {
                    result = this.itemCount;
                }
                catch (System.Exception exception)
                {
                    parameterNames = new string[] {"$exception"};
                    parameterValues = new object[] {exception};
                    traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                    if (logger.ShouldTrace("get_ItemCount()", traceOptions, parameterNames, parameterValues))
                    {
                        logger.TraceLeave("get_ItemCount()", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }

                    throw;
                }

                parameterNames = new string[] {null};
                parameterValues = new object[] {result};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                if (logger.ShouldTrace("get_ItemCount()", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("get_ItemCount()", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }
                return result;
            }

            set
            {
                string[] parameterNames = new System.String[] {"value"};
                object[] parameterValues = new System.Object[] {value};
                System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                long startTimestamp = 0;
                if (logger.ShouldTrace("set_ItemCount(Int32)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceEnter("set_ItemCount(Int32)", traceOptions, parameterNames, parameterValues);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                try
                {
                    this.itemCount = value;
                }
                catch (System.Exception exception)
                {
                    parameterNames = new string[] {"$exception"};
                    parameterValues = new object[] {exception};
                    traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                    if (logger.ShouldTrace("set_ItemCount(Int32)", traceOptions, parameterNames, parameterValues))
                    {
                        logger.TraceLeave("set_ItemCount(Int32)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                    }

                    throw;
                }

                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "3")};
                if (logger.ShouldTrace("set_ItemCount(Int32)", traceOptions, null, null))
                {
                    logger.TraceLeave("set_ItemCount(Int32)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Only builds the controls and wires their events; values a caller sets on the properties
        /// after construction reach the controls when Load runs as the form is first shown.
        /// </summary>
        public NewItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Copies the caller's values into the controls once, when the form loads.
        /// </summary>
        private void NewItem_Load(object sender, EventArgs e)
        {
            string[] parameterNames = new System.String[] {"sender", "e"};
            object[] parameterValues = new System.Object[] {sender, e};
            System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            long startTimestamp = 0;
            if (logger.ShouldTrace("NewItem_Load(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
            {
                logger.TraceEnter("NewItem_Load(Object, EventArgs)", traceOptions, parameterNames, parameterValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            // The inner catch handles every error in the body, so this outer catch only records
            // exceptions that escape Program.HandleError itself.
            try
            {
                try
                {
                    // A null Description is passed straight to the text box.
                    this.txtTitle.Text = this.Description;

                    // numCount.Minimum is 1, so putting 0 into Value would throw; a caller that
                    // never set ItemCount gets 1 in the control, and ItemCount itself also becomes
                    // 1.
                    if (this.ItemCount == 0)
                    {
                        this.ItemCount = 1;
                    }
                    // A value outside the control's range, for example ItemCount of 150 against
                    // the default Maximum of 100, or -3 against the Minimum of 1, throws here; the
                    // catch below reports it, numCount keeps its value of 1, and ItemCount keeps
                    // 150 or -3 until numCount_Leave or OK overwrites it.
                    this.numCount.Value = this.ItemCount;
                }
                catch (Exception ex)
                {
                    // The error is reported with Medium severity and not rethrown, so the dialog
                    // still opens even if loading fails.
                    Program.HandleError(
                        ex, 
                        Program.Severity.Medium, 
                        null);
                }
            }
            catch (System.Exception exception)
            {
                parameterNames = new string[] {"$exception"};
                parameterValues = new object[] {exception};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
                if (logger.ShouldTrace("NewItem_Load(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("NewItem_Load(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }

                throw;
            }

            traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            if (logger.ShouldTrace("NewItem_Load(Object, EventArgs)", traceOptions, null, null))
            {
                logger.TraceLeave("NewItem_Load(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Runs when focus leaves the title box, for example when the user clicks OK, and strips
        /// spaces from both ends: "  Pump  " becomes "Pump", and a title of only spaces becomes
        /// empty, which btnOK_Click then rejects.
        /// </summary>
        private void txtTitle_Leave(object sender, EventArgs e)
        {
            string[] parameterNames = new System.String[] {"sender", "e"};
            object[] parameterValues = new System.Object[] {sender, e};
            System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            long startTimestamp = 0;
            if (logger.ShouldTrace("txtTitle_Leave(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
            {
                logger.TraceEnter("txtTitle_Leave(Object, EventArgs)", traceOptions, parameterNames, parameterValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    // Setting Text rewrites the box's contents even when nothing was trimmed.
                    this.txtTitle.Text = this.txtTitle.Text.Trim();
                }
                catch (Exception ex)
                {
                    Program.HandleError(
                        ex, 
                        Program.Severity.Medium, 
                        null);
                }
            }
            catch (System.Exception exception)
            {
                parameterNames = new string[] {"$exception"};
                parameterValues = new object[] {exception};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
                if (logger.ShouldTrace("txtTitle_Leave(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("txtTitle_Leave(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }

                throw;
            }

            traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            if (logger.ShouldTrace("txtTitle_Leave(Object, EventArgs)", traceOptions, null, null))
            {
                logger.TraceLeave("txtTitle_Leave(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Copies the count into ItemCount as soon as focus leaves the spinner, so after Cancel
        /// ItemCount can still hold an edited count, while Description keeps its earlier value
        /// because only OK writes it.
        /// </summary>
        private void numCount_Leave(object sender, EventArgs e)
        {
            string[] parameterNames = new System.String[] {"sender", "e"};
            object[] parameterValues = new System.Object[] {sender, e};
            System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            long startTimestamp = 0;
            if (logger.ShouldTrace("numCount_Leave(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
            {
                logger.TraceEnter("numCount_Leave(Object, EventArgs)", traceOptions, parameterNames, parameterValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    // The decimal Value is cast to int, which drops any fraction toward zero.
                    this.ItemCount = (int)numCount.Value;
                }
                catch (Exception ex)
                {
                    Program.HandleError(
                        ex, 
                        Program.Severity.Medium, 
                        null);
                }
            }
            catch (System.Exception exception)
            {
                parameterNames = new string[] {"$exception"};
                parameterValues = new object[] {exception};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
                if (logger.ShouldTrace("numCount_Leave(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("numCount_Leave(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }

                throw;
            }

            traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            if (logger.ShouldTrace("numCount_Leave(Object, EventArgs)", traceOptions, null, null))
            {
                logger.TraceLeave("numCount_Leave(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Closes the dialog only when a title is present; otherwise it leaves the form open with
        /// no DialogResult set.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string[] parameterNames = new System.String[] {"sender", "e"};
            object[] parameterValues = new System.Object[] {sender, e};
            System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            long startTimestamp = 0;
            if (logger.ShouldTrace("btnOK_Click(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
            {
                logger.TraceEnter("btnOK_Click(Object, EventArgs)", traceOptions, parameterNames, parameterValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    // An empty title only shows a message and keeps the dialog open, so the user
                    // can correct it; nothing is written to the properties.
                    if (string.IsNullOrEmpty(this.txtTitle.Text))
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(
                            this, 
                            "Please enter an item title.", 
                            "Item title missing", 
                            System.Windows.Forms.MessageBoxButtons.OK, 
                            System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else
                    {
                        // Both values are read from the controls here, so the results do not
                        // depend on the Leave handlers having run.
                        this.Description = this.txtTitle.Text;
                        this.ItemCount = (int)numCount.Value;

                        // DialogResult is set before Close, so the caller waiting on the dialog
                        // sees OK rather than the result a plain close would give.
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while storing values or closing is reported and swallowed, so
                    // the form stays open.
                    Program.HandleError(
                        ex, 
                        Program.Severity.Medium, 
                        null);
                }
            }
            catch (System.Exception exception)
            {
                parameterNames = new string[] {"$exception"};
                parameterValues = new object[] {exception};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
                if (logger.ShouldTrace("btnOK_Click(Object, EventArgs)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("btnOK_Click(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }

                throw;
            }

            traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            if (logger.ShouldTrace("btnOK_Click(Object, EventArgs)", traceOptions, null, null))
            {
                logger.TraceLeave("btnOK_Click(Object, EventArgs)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The components container is disposed only on an explicit dispose, not when called from a
        /// finalizer; the base call then releases the form and its controls, and it runs even when
        /// there is no container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            string[] parameterNames = new System.String[] {"disposing"};
            object[] parameterValues = new System.Object[] {disposing};
            System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            long startTimestamp = 0;
            if (logger.ShouldTrace("Dispose(Boolean)", traceOptions, parameterNames, parameterValues))
            {
                logger.TraceEnter("Dispose(Boolean)", traceOptions, parameterNames, parameterValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // Guards against a null container, which Dispose would otherwise dereference.
                if (disposing && (this.components != null)) {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (System.Exception exception)
            {
                parameterNames = new string[] {"$exception"};
                parameterValues = new object[] {exception};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
                if (logger.ShouldTrace("Dispose(Boolean)", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("Dispose(Boolean)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }

                throw;
            }

            traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            if (logger.ShouldTrace("Dispose(Boolean)", traceOptions, null, null))
            {
                logger.TraceLeave("Dispose(Boolean)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Creates the two labels, the title box, the OK and Cancel buttons and the count spinner,
        /// with a minimum and a starting value of 1. Cancel carries DialogResult.Cancel and is the
        /// form's CancelButton, so Esc or Cancel closes the dialog without any handler. OK has no
        /// preset result and relies on btnOK_Click. It also wires the Leave and Load handlers, and
        /// brackets the setup with BeginInit/EndInit and SuspendLayout/ResumeLayout so the controls
        /// are laid out once. Size limits allow widths from 473 to 1024 but heights only from 105
        /// to 112, and the anchors let the title box stretch as the width changes.
        /// </summary>
        private void InitializeComponent()
        {
            System.Tuple<System.String, System.String>[] traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            long startTimestamp = 0;
            if (logger.ShouldTrace("InitializeComponent()", traceOptions, null, null))
            {
                logger.TraceEnter("InitializeComponent()", traceOptions, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewItem));
                this.label1 = new System.Windows.Forms.Label();
                this.label2 = new System.Windows.Forms.Label();
                this.txtTitle = new System.Windows.Forms.TextBox();
                this.btnCancel = new System.Windows.Forms.Button();
                this.btnOK = new System.Windows.Forms.Button();
                this.numCount = new System.Windows.Forms.NumericUpDown();
                ((System.ComponentModel.ISupportInitialize)(this.numCount)).BeginInit();
                this.SuspendLayout();
                // label1
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(12, 15);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(34, 13);
                this.label1.TabIndex = 0;
                this.label1.Text = "Title :";
                // label2
                this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                this.label2.AutoSize = true;
                this.label2.Location = new System.Drawing.Point(325, 15);
                this.label2.Name = "label2";
                this.label2.Size = new System.Drawing.Size(74, 13);
                this.label2.TabIndex = 2;
                this.label2.Text = "No. of Items :";
                // txtTitle
                this.txtTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
                this.txtTitle.Location = new System.Drawing.Point(51, 12);
                this.txtTitle.Name = "txtTitle";
                this.txtTitle.Size = new System.Drawing.Size(268, 21);
                this.txtTitle.TabIndex = 1;
                this.txtTitle.Leave += new System.EventHandler(this.txtTitle_Leave);
                // btnCancel
                this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.btnCancel.Location = new System.Drawing.Point(376, 38);
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(75, 23);
                this.btnCancel.TabIndex = 5;
                this.btnCancel.Text = "C&ancel";
                this.btnCancel.UseVisualStyleBackColor = true;
                // btnOK
                this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                this.btnOK.Location = new System.Drawing.Point(295, 38);
                this.btnOK.Name = "btnOK";
                this.btnOK.Size = new System.Drawing.Size(75, 23);
                this.btnOK.TabIndex = 4;
                this.btnOK.Text = "&OK";
                this.btnOK.UseVisualStyleBackColor = true;
                this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
                // numCount
                this.numCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
                this.numCount.Location = new System.Drawing.Point(401, 12);
                this.numCount.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        0});
                this.numCount.Name = "numCount";
                this.numCount.Size = new System.Drawing.Size(50, 21);
                this.numCount.TabIndex = 3;
                this.numCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                this.numCount.Value = new decimal(new int[] {
                        1,
                        0,
                        0,
                        0});
                this.numCount.Leave += new System.EventHandler(this.numCount_Leave);
                // NewItem
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.CancelButton = this.btnCancel;
                this.ClientSize = new System.Drawing.Size(463, 73);
                this.Controls.Add(this.numCount);
                this.Controls.Add(this.btnOK);
                this.Controls.Add(this.btnCancel);
                this.Controls.Add(this.txtTitle);
                this.Controls.Add(this.label2);
                this.Controls.Add(this.label1);
                this.MaximizeBox = false;
                this.MaximumSize = new System.Drawing.Size(1024, 112);
                this.MinimizeBox = false;
                this.MinimumSize = new System.Drawing.Size(473, 105);
                this.Name = "NewItem";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "New Item";
                this.Load += new System.EventHandler(this.NewItem_Load);
                ((System.ComponentModel.ISupportInitialize)(this.numCount)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (System.Exception exception)
            {
                string[] parameterNames = new string[] {"$exception"};
                object[] parameterValues = new object[] {exception};
                traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
                if (logger.ShouldTrace("InitializeComponent()", traceOptions, parameterNames, parameterValues))
                {
                    logger.TraceLeave("InitializeComponent()", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                }

                throw;
            }

            traceOptions = new System.Tuple<string, string>[] { System.Tuple.Create("traceLevel", "2")};
            if (logger.ShouldTrace("InitializeComponent()", traceOptions, null, null))
            {
                logger.TraceLeave("InitializeComponent()", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
