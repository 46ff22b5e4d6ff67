/*
 * Shows a dialog that edits a caller-supplied ProxyInformation object in place, using DevExpress
 * editors. The constructor copies the object's values into the editors. Two radio pairs
 * (RadioGroupIndex 1 for proxy, 2 for authentication) enable or disable their layout groups
 * through CheckedChanged handlers. Pressing OK writes every editor value back into the same object
 * and closes; Cancel closes through its DialogResult without writing anything. Each method is
 * wrapped in the same tracing pattern: a ShouldTrace gate, TraceEnter plus a start timestamp, then
 * TraceLeave with either the result or the exception before it is rethrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// The form changes nothing beyond the ProxyInformation reference it was given, so the caller
    /// reads the edits through its own reference after the dialog closes.
    /// </summary>
    public class ProxyInfo : XtraForm            
    {
        /// <summary>
        /// This logger is static, so every ProxyInfo instance shares it; the method-name strings
        /// passed to it must match the method they sit in.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProxyInfo));
        /// <summary>
        /// This holds the caller's object, not a copy, which is why btnOK_Click's assignments reach
        /// the caller directly.
        /// </summary>
        private readonly ProxyInformation proxyInformation;
        /// <summary>
        /// Each read of this property runs its own trace gate, so the constructor and btnOK_Click
        /// produce one getter trace per access.
        /// </summary>
        public ProxyInformation ProxyInformation
        {
            get
            {
                // The getter passes traceLevel "3", while every other method in this form passes
                // "2".
                System.Tuple<string, string>[] traceSettings = new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "3")};
                // traceStartTime stays 0 when entry is not traced, so a later TraceLeave can receive 0 as its
                // start timestamp.
                long traceStartTime = 0;
                // ShouldTrace is consulted before any logging, so tracing costs only this check
                // when it is off.
                if (logger.ShouldTrace("get_ProxyInformation()", traceSettings, null, null))
                {
                    logger.TraceEnter("get_ProxyInformation()", traceSettings, null, null);
                    traceStartTime = Stopwatch.GetTimestamp();
                }
                ProxyInformation returnValue;
                try
                {
                    // A plain field read cannot throw in practice, but the catch is kept so the
                    // getter follows the same enter and leave pattern as the other methods.
                    returnValue = this.proxyInformation;
                }
                catch (Exception caughtException)
                {
                    // "$exception" names the thrown exception in the trace, so a failed call is
                    // logged with it instead of a return value.
                    string[] exceptionNames = new string[]{"$exception"};
                    object[] exceptionValues = new object[]{caughtException};
                    if (logger.ShouldTrace("get_ProxyInformation()", traceSettings, exceptionNames, exceptionValues))
                        logger.TraceLeave("get_ProxyInformation()", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    // The bare throw rethrows the exception with its original stack trace after it
                    // has been logged.
                    throw;
                }
                // A null name is paired with the return value, which marks the traced value as the
                // result rather than a named parameter.
                string[] returnNames = new string[]{null};
                object[] returnValues = new object[]{returnValue};
                if (logger.ShouldTrace("get_ProxyInformation()", traceSettings, returnNames, returnValues))
                    logger.TraceLeave("get_ProxyInformation()", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), returnNames, returnValues);
                return returnValue;
            }
        }

        /// <summary>
        /// Creates a dialog to edit the proxy settings.
        /// </summary>
        public ProxyInfo(ProxyInformation proxyInformation)
        {
            // This must run first: the editor fields are null until InitializeComponent creates
            // them, and the lines below write to them.
            InitializeComponent();

            this.proxyInformation = proxyInformation;

            // Setting Checked raises CheckedChanged only when the value actually changes, and
            // rbProxy_CheckedChanged then updates gbProxyitem.Enabled.
            this.ceUseProxy.Checked = this.ProxyInformation.UseProxy;
            // Null or whitespace values leave the editor at its initial text. For example, an
            // Address of three spaces is not shown, so pressing OK stores the editor's text in
            // place of the spaces.
            if (!string.IsNullOrWhiteSpace(this.ProxyInformation.Address))
                this.teAddress.Text = this.ProxyInformation.Address;
            // The only writes are to ceUseProxy and ceUseAuth; the "no" radios in each group are
            // set by the editor itself through the shared RadioGroupIndex.
            this.ceUseAuth.Checked = this.ProxyInformation.UseAuthentication;
            if (!string.IsNullOrWhiteSpace(this.ProxyInformation.Domain))
                this.teDomain.Text = this.ProxyInformation.Domain;
            if (!string.IsNullOrWhiteSpace(this.ProxyInformation.Username))
                this.teUsername.Text = this.ProxyInformation.Username;
            if (!string.IsNullOrWhiteSpace(this.ProxyInformation.Password))
                this.tePassword.Text = this.ProxyInformation.Password;
        }

        /// <summary>
        /// ceNoProxy and ceUseProxy both raise this handler. It reads ceUseProxy.Checked instead of
        /// the sender, so a change on either radio gives the same result.
        /// </summary>
        private void rbProxy_CheckedChanged(object sender, EventArgs e)
        {
            string[] parameterNames = new string[]{"sender", "e"};
            object[] parameterValues = new object[]{sender, e};
            System.Tuple<string, string>[] traceSettings = new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "2")};
            long traceStartTime = 0;
            if (logger.ShouldTrace("rbProxy_CheckedChanged(Object, EventArgs)", traceSettings, parameterNames, parameterValues))
            {
                logger.TraceEnter("rbProxy_CheckedChanged(Object, EventArgs)", traceSettings, parameterNames, parameterValues);
                traceStartTime = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // Enabling or disabling gbProxyitem covers the address field and the nested
                    // authentication group placed inside it.
                    this.gbProxyitem.Enabled = this.ceUseProxy.Checked;
                }
                catch (Exception exception)
                {
                    // An exception here is passed to Program.HandleError with Medium severity and
                    // is not rethrown, so the outer catch sees only exceptions thrown by
                    // HandleError itself.
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[]{"$exception"};
                object[] exceptionValues = new object[]{caughtException};
                if (logger.ShouldTrace("rbProxy_CheckedChanged(Object, EventArgs)", traceSettings, exceptionNames, exceptionValues))
                    logger.TraceLeave("rbProxy_CheckedChanged(Object, EventArgs)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            if (logger.ShouldTrace("rbProxy_CheckedChanged(Object, EventArgs)", traceSettings, null, null))
                logger.TraceLeave("rbProxy_CheckedChanged(Object, EventArgs)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// This handler follows the same pattern as rbProxy_CheckedChanged, but for the
        /// authentication pair (RadioGroupIndex 2) and gbAuthitem.
        /// </summary>
        private void rbAuth_CheckedChanged(object sender, EventArgs e)
        {
            string[] parameterNames = new string[]{"sender", "e"};
            object[] parameterValues = new object[]{sender, e};
            System.Tuple<string, string>[] traceSettings = new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "2")};
            long traceStartTime = 0;
            if (logger.ShouldTrace("rbAuth_CheckedChanged(Object, EventArgs)", traceSettings, parameterNames, parameterValues))
            {
                logger.TraceEnter("rbAuth_CheckedChanged(Object, EventArgs)", traceSettings, parameterNames, parameterValues);
                traceStartTime = Stopwatch.GetTimestamp();
            }
            try
            {
                try
                {
                    // gbAuthitem holds the domain, username and password rows, so these three
                    // enable and disable together.
                    this.gbAuthitem.Enabled = this.ceUseAuth.Checked;
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[]{"$exception"};
                object[] exceptionValues = new object[]{caughtException};
                if (logger.ShouldTrace("rbAuth_CheckedChanged(Object, EventArgs)", traceSettings, exceptionNames, exceptionValues))
                    logger.TraceLeave("rbAuth_CheckedChanged(Object, EventArgs)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            if (logger.ShouldTrace("rbAuth_CheckedChanged(Object, EventArgs)", traceSettings, null, null))
                logger.TraceLeave("rbAuth_CheckedChanged(Object, EventArgs)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// The values are stored whatever the radio states are: with "No proxy" selected, the typed
        /// address is still written back alongside UseProxy = false.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string[] parameterNames = new string[]{"sender", "e"};
            object[] parameterValues = new object[]{sender, e};
            System.Tuple<string, string>[] traceSettings = new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "2")};
            long traceStartTime = 0;
            if (logger.ShouldTrace("btnOK_Click(Object, EventArgs)", traceSettings, parameterNames, parameterValues))
            {
                logger.TraceEnter("btnOK_Click(Object, EventArgs)", traceSettings, parameterNames, parameterValues);
                traceStartTime = Stopwatch.GetTimestamp();
            }
            try
            {
                // Each line goes through the traced getter. If an assignment throws, the earlier
                // fields are already changed and the dialog stays open.
                this.ProxyInformation.Address = this.teAddress.Text;
                this.ProxyInformation.Domain = this.teDomain.Text;
                // This copies the password text as typed, although the editor displays it masked.
                this.ProxyInformation.Password = this.tePassword.Text;
                this.ProxyInformation.UseAuthentication = this.ceUseAuth.Checked;
                this.ProxyInformation.UseProxy = this.ceUseProxy.Checked;
                this.ProxyInformation.Username = this.teUsername.Text;
                // btnOK also carries DialogResult.OK, so a modal caller sees OK as the result once
                // the form closes.
                this.Close();
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[]{"$exception"};
                object[] exceptionValues = new object[]{caughtException};
                if (logger.ShouldTrace("btnOK_Click(Object, EventArgs)", traceSettings, exceptionNames, exceptionValues))
                    logger.TraceLeave("btnOK_Click(Object, EventArgs)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            if (logger.ShouldTrace("btnOK_Click(Object, EventArgs)", traceSettings, null, null))
                logger.TraceLeave("btnOK_Click(Object, EventArgs)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Dispose follows the standard designer pattern and wraps it in the same tracing used by
        /// the other methods.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            string[] parameterNames = new string[]{"disposing"};
            object[] parameterValues = new object[]{disposing};
            System.Tuple<string, string>[] traceSettings = new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "2")};
            long traceStartTime = 0;
            if (logger.ShouldTrace("Dispose(Boolean)", traceSettings, parameterNames, parameterValues))
            {
                logger.TraceEnter("Dispose(Boolean)", traceSettings, parameterNames, parameterValues);
                traceStartTime = Stopwatch.GetTimestamp();
            }
            try
            {
                // The components container is released only on an explicit dispose (disposing
                // true), never from a finalizer path.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // base.Dispose runs inside the try, so an exception from it is traced with its
                // timestamps before being rethrown.
                base.Dispose(disposing);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[]{"$exception"};
                object[] exceptionValues = new object[]{caughtException};
                if (logger.ShouldTrace("Dispose(Boolean)", traceSettings, exceptionNames, exceptionValues))
                    logger.TraceLeave("Dispose(Boolean)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            if (logger.ShouldTrace("Dispose(Boolean)", traceSettings, null, null))
                logger.TraceLeave("Dispose(Boolean)", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), null, null);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.Tuple<string, string>[] traceSettings = new System.Tuple<string, string>[]{System.Tuple.Create<string, string>("traceLevel", "2")};
            long traceStartTime = 0;
            if (logger.ShouldTrace("InitializeComponent()", traceSettings, null, null))
            {
                logger.TraceEnter("InitializeComponent()", traceSettings, null, null);
                traceStartTime = Stopwatch.GetTimestamp();
            }
            try
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxyInfo));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout = new DevExpress.XtraLayout.LayoutControl();
            this.ceNoProxy = new DevExpress.XtraEditors.CheckEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.gbProxyitem = new DevExpress.XtraLayout.LayoutControlGroup();
            this.gbAuthitem = new DevExpress.XtraLayout.LayoutControlGroup();
            this.btnOKitem = new DevExpress.XtraLayout.LayoutControlItem();
            this.btnCancelitem = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciNoProxy = new DevExpress.XtraLayout.LayoutControlItem();
            this.ceUseProxy = new DevExpress.XtraEditors.CheckEdit();
            this.lciUseProxy = new DevExpress.XtraLayout.LayoutControlItem();
            this.teAddress = new DevExpress.XtraEditors.TextEdit();
            this.lciAddress = new DevExpress.XtraLayout.LayoutControlItem();
            this.ceNoAuth = new DevExpress.XtraEditors.CheckEdit();
            this.lciNoAuth = new DevExpress.XtraLayout.LayoutControlItem();
            this.ceUseAuth = new DevExpress.XtraEditors.CheckEdit();
            this.lciUseAuth = new DevExpress.XtraLayout.LayoutControlItem();
            this.teDomain = new DevExpress.XtraEditors.TextEdit();
            this.lciDomain = new DevExpress.XtraLayout.LayoutControlItem();
            this.teUsername = new DevExpress.XtraEditors.TextEdit();
            this.lciUsername = new DevExpress.XtraLayout.LayoutControlItem();
            this.tePassword = new DevExpress.XtraEditors.TextEdit();
            this.lciPassword = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.AutoCloseBaseFormlayoutControl1ConvertedLayout)).BeginInit();
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceNoProxy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbProxyitem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbAuthitem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOKitem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancelitem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciNoProxy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseProxy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUseProxy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceNoAuth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciNoAuth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseAuth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUseAuth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDomain.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDomain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teUsername.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUsername)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(328, 361);
            this.btnCancel.MaximumSize = new System.Drawing.Size(100, 22);
            this.btnCancel.MinimumSize = new System.Drawing.Size(100, 22);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 22);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "C&ancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(224, 361);
            this.btnOK.MaximumSize = new System.Drawing.Size(100, 22);
            this.btnOK.MinimumSize = new System.Drawing.Size(100, 22);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 22);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // AutoCloseBaseFormlayoutControl1ConvertedLayout
            // 
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.tePassword);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.teUsername);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.teDomain);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.ceUseAuth);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.ceNoAuth);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.teAddress);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.ceUseProxy);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.ceNoProxy);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.btnOK);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Controls.Add(this.btnCancel);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Location = new System.Drawing.Point(0, 0);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Name = "AutoCloseBaseFormlayoutControl1ConvertedLayout";
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Root = this.layoutControlGroup1;
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.Size = new System.Drawing.Size(440, 395);
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.TabIndex = 9;
            // 
            // ceNoProxy
            // 
            this.ceNoProxy.Location = new System.Drawing.Point(12, 12);
            this.ceNoProxy.Name = "ceNoProxy";
            this.ceNoProxy.Properties.Caption = "No proxy";
            this.ceNoProxy.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadio1;
            this.ceNoProxy.Properties.RadioGroupIndex = 1;
            this.ceNoProxy.Size = new System.Drawing.Size(416, 20);
            this.ceNoProxy.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.ceNoProxy.TabIndex = 9;
            this.ceNoProxy.CheckedChanged += new System.EventHandler(this.rbProxy_CheckedChanged);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.gbProxyitem,
            this.btnOKitem,
            this.btnCancelitem,
            this.lciNoProxy,
            this.lciUseProxy,
            this.emptySpaceItem1,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(440, 395);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // gbProxyitem
            // 
            this.gbProxyitem.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.gbAuthitem,
            this.lciAddress,
            this.lciNoAuth,
            this.lciUseAuth});
            this.gbProxyitem.Location = new System.Drawing.Point(0, 48);
            this.gbProxyitem.Name = "gbProxyitem";
            this.gbProxyitem.Size = new System.Drawing.Size(420, 242);
            this.gbProxyitem.Text = " ";
            // 
            // gbAuthitem
            // 
            this.gbAuthitem.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciDomain,
            this.lciUsername,
            this.lciPassword});
            this.gbAuthitem.Location = new System.Drawing.Point(0, 72);
            this.gbAuthitem.Name = "gbAuthitem";
            this.gbAuthitem.Size = new System.Drawing.Size(396, 121);
            this.gbAuthitem.Text = " ";
            // 
            // btnOKitem
            // 
            this.btnOKitem.Control = this.btnOK;
            this.btnOKitem.Location = new System.Drawing.Point(212, 349);
            this.btnOKitem.Name = "btnOKitem";
            this.btnOKitem.Size = new System.Drawing.Size(104, 26);
            this.btnOKitem.TextSize = new System.Drawing.Size(0, 0);
            this.btnOKitem.TextVisible = false;
            // 
            // btnCancelitem
            // 
            this.btnCancelitem.Control = this.btnCancel;
            this.btnCancelitem.Location = new System.Drawing.Point(316, 349);
            this.btnCancelitem.Name = "btnCancelitem";
            this.btnCancelitem.Size = new System.Drawing.Size(104, 26);
            this.btnCancelitem.TextSize = new System.Drawing.Size(0, 0);
            this.btnCancelitem.TextVisible = false;
            // 
            // lciNoProxy
            // 
            this.lciNoProxy.Control = this.ceNoProxy;
            this.lciNoProxy.Location = new System.Drawing.Point(0, 0);
            this.lciNoProxy.Name = "lciNoProxy";
            this.lciNoProxy.Size = new System.Drawing.Size(420, 24);
            this.lciNoProxy.TextSize = new System.Drawing.Size(0, 0);
            this.lciNoProxy.TextVisible = false;
            // 
            // ceUseProxy
            // 
            this.ceUseProxy.Location = new System.Drawing.Point(12, 36);
            this.ceUseProxy.Name = "ceUseProxy";
            this.ceUseProxy.Properties.Caption = "Use the following proxy:";
            this.ceUseProxy.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadio1;
            this.ceUseProxy.Properties.RadioGroupIndex = 1;
            this.ceUseProxy.Size = new System.Drawing.Size(416, 20);
            this.ceUseProxy.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.ceUseProxy.TabIndex = 10;
            this.ceUseProxy.CheckedChanged += new System.EventHandler(this.rbProxy_CheckedChanged);
            // 
            // lciUseProxy
            // 
            this.lciUseProxy.Control = this.ceUseProxy;
            this.lciUseProxy.Location = new System.Drawing.Point(0, 24);
            this.lciUseProxy.Name = "lciUseProxy";
            this.lciUseProxy.Size = new System.Drawing.Size(420, 24);
            this.lciUseProxy.TextSize = new System.Drawing.Size(0, 0);
            this.lciUseProxy.TextVisible = false;
            // 
            // teAddress
            // 
            this.teAddress.Location = new System.Drawing.Point(81, 97);
            this.teAddress.Name = "teAddress";
            this.teAddress.Size = new System.Drawing.Size(335, 20);
            this.teAddress.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.teAddress.TabIndex = 11;
            // 
            // lciAddress
            // 
            this.lciAddress.Control = this.teAddress;
            this.lciAddress.Location = new System.Drawing.Point(0, 0);
            this.lciAddress.Name = "lciAddress";
            this.lciAddress.Size = new System.Drawing.Size(396, 24);
            this.lciAddress.Text = "Address:";
            this.lciAddress.TextSize = new System.Drawing.Size(54, 13);
            // 
            // ceNoAuth
            // 
            this.ceNoAuth.Location = new System.Drawing.Point(24, 121);
            this.ceNoAuth.Name = "ceNoAuth";
            this.ceNoAuth.Properties.Caption = "No authentication";
            this.ceNoAuth.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadio1;
            this.ceNoAuth.Properties.RadioGroupIndex = 2;
            this.ceNoAuth.Size = new System.Drawing.Size(392, 20);
            this.ceNoAuth.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.ceNoAuth.TabIndex = 12;
            this.ceNoAuth.CheckedChanged += new System.EventHandler(this.rbAuth_CheckedChanged);
            // 
            // lciNoAuth
            // 
            this.lciNoAuth.Control = this.ceNoAuth;
            this.lciNoAuth.Location = new System.Drawing.Point(0, 24);
            this.lciNoAuth.Name = "lciNoAuth";
            this.lciNoAuth.Size = new System.Drawing.Size(396, 24);
            this.lciNoAuth.TextSize = new System.Drawing.Size(0, 0);
            this.lciNoAuth.TextVisible = false;
            // 
            // ceUseAuth
            // 
            this.ceUseAuth.Location = new System.Drawing.Point(24, 145);
            this.ceUseAuth.Name = "ceUseAuth";
            this.ceUseAuth.Properties.Caption = "Use the following authentication details:";
            this.ceUseAuth.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadio1;
            this.ceUseAuth.Properties.RadioGroupIndex = 2;
            this.ceUseAuth.Size = new System.Drawing.Size(392, 20);
            this.ceUseAuth.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.ceUseAuth.TabIndex = 13;
            this.ceUseAuth.CheckedChanged += new System.EventHandler(this.rbAuth_CheckedChanged);
            // 
            // lciUseAuth
            // 
            this.lciUseAuth.Control = this.ceUseAuth;
            this.lciUseAuth.Location = new System.Drawing.Point(0, 48);
            this.lciUseAuth.Name = "lciUseAuth";
            this.lciUseAuth.Size = new System.Drawing.Size(396, 24);
            this.lciUseAuth.TextSize = new System.Drawing.Size(0, 0);
            this.lciUseAuth.TextVisible = false;
            // 
            // teDomain
            // 
            this.teDomain.Location = new System.Drawing.Point(93, 206);
            this.teDomain.Name = "teDomain";
            this.teDomain.Size = new System.Drawing.Size(311, 20);
            this.teDomain.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.teDomain.TabIndex = 14;
            // 
            // lciDomain
            // 
            this.lciDomain.Control = this.teDomain;
            this.lciDomain.Location = new System.Drawing.Point(0, 0);
            this.lciDomain.Name = "lciDomain";
            this.lciDomain.Size = new System.Drawing.Size(372, 24);
            this.lciDomain.Text = "Domain:";
            this.lciDomain.TextSize = new System.Drawing.Size(54, 13);
            // 
            // teUsername
            // 
            this.teUsername.Location = new System.Drawing.Point(93, 230);
            this.teUsername.Name = "teUsername";
            this.teUsername.Size = new System.Drawing.Size(311, 20);
            this.teUsername.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.teUsername.TabIndex = 15;
            // 
            // lciUsername
            // 
            this.lciUsername.Control = this.teUsername;
            this.lciUsername.Location = new System.Drawing.Point(0, 24);
            this.lciUsername.Name = "lciUsername";
            this.lciUsername.Size = new System.Drawing.Size(372, 24);
            this.lciUsername.Text = "Username:";
            this.lciUsername.TextSize = new System.Drawing.Size(54, 13);
            // 
            // tePassword
            // 
            this.tePassword.Location = new System.Drawing.Point(93, 254);
            this.tePassword.Name = "tePassword";
            this.tePassword.Properties.UseSystemPasswordChar = true;
            this.tePassword.Size = new System.Drawing.Size(311, 20);
            this.tePassword.StyleController = this.AutoCloseBaseFormlayoutControl1ConvertedLayout;
            this.tePassword.TabIndex = 16;
            // 
            // lciPassword
            // 
            this.lciPassword.Control = this.tePassword;
            this.lciPassword.Location = new System.Drawing.Point(0, 48);
            this.lciPassword.Name = "lciPassword";
            this.lciPassword.Size = new System.Drawing.Size(372, 24);
            this.lciPassword.Text = "Password:";
            this.lciPassword.TextSize = new System.Drawing.Size(54, 13);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 349);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(212, 26);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 290);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(420, 59);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // ProxyInfo
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(440, 395);
            this.Controls.Add(this.AutoCloseBaseFormlayoutControl1ConvertedLayout);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("ProxyInfo.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(0, 378);
            this.Name = "ProxyInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Proxy Information";
            ((System.ComponentModel.ISupportInitialize)(this.AutoCloseBaseFormlayoutControl1ConvertedLayout)).EndInit();
            this.AutoCloseBaseFormlayoutControl1ConvertedLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ceNoProxy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbProxyitem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbAuthitem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOKitem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancelitem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciNoProxy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseProxy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUseProxy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceNoAuth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciNoAuth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseAuth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUseAuth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDomain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDomain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teUsername.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciUsername)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            this.ResumeLayout(false);
            }
            catch (Exception caughtException)
            {
                string[] exceptionNames = new string[]{"$exception"};
                object[] exceptionValues = new object[]{caughtException};
                if (logger.ShouldTrace("InitializeComponent()", traceSettings, exceptionNames, exceptionValues))
                    logger.TraceLeave("InitializeComponent()", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                throw;
            }
            if (logger.ShouldTrace("InitializeComponent()", traceSettings, null, null))
                logger.TraceLeave("InitializeComponent()", traceSettings, traceStartTime, Stopwatch.GetTimestamp(), null, null);
        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// This is the designer container that Dispose releases when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// This layout control hosts every editor and both buttons, and the form docks it to fill
        /// the client area.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControl AutoCloseBaseFormlayoutControl1ConvertedLayout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        /// <summary>
        /// This group is toggled by rbProxy_CheckedChanged and contains gbAuthitem, the address row
        /// and the authentication radios.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup gbProxyitem;
        /// <summary>
        /// This group is toggled by rbAuth_CheckedChanged and sits nested inside gbProxyitem.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup gbAuthitem;
        private DevExpress.XtraLayout.LayoutControlItem btnOKitem;
        private DevExpress.XtraLayout.LayoutControlItem btnCancelitem;
        /// <summary>
        /// ceNoProxy shares RadioGroupIndex 1 with ceUseProxy, so checking one clears the other.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit ceNoProxy;
        private DevExpress.XtraLayout.LayoutControlItem lciNoProxy;
        private DevExpress.XtraEditors.TextEdit teAddress;
        private DevExpress.XtraEditors.CheckEdit ceUseProxy;
        private DevExpress.XtraLayout.LayoutControlItem lciAddress;
        private DevExpress.XtraLayout.LayoutControlItem lciUseProxy;
        /// <summary>
        /// tePassword uses the system password character, which masks its display only; Text still
        /// returns the plain value.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit tePassword;
        private DevExpress.XtraEditors.TextEdit teUsername;
        private DevExpress.XtraEditors.TextEdit teDomain;
        private DevExpress.XtraEditors.CheckEdit ceUseAuth;
        /// <summary>
        /// ceNoAuth shares RadioGroupIndex 2 with ceUseAuth, and only ceUseAuth's state is ever
        /// read or saved.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit ceNoAuth;
        private DevExpress.XtraLayout.LayoutControlItem lciDomain;
        private DevExpress.XtraLayout.LayoutControlItem lciUsername;
        private DevExpress.XtraLayout.LayoutControlItem lciPassword;
        private DevExpress.XtraLayout.LayoutControlItem lciNoAuth;
        private DevExpress.XtraLayout.LayoutControlItem lciUseAuth;
        /// <summary>
        /// These two spacer items push the OK and Cancel buttons to the bottom right of the layout.
        /// </summary>
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
    }
}
