/*
 * A WinForms base control that keeps a lock parsed from refreshed XML and asks the server to
 * release a screen lock when it closes. ProcessUpdateLocalData stores the parsed lock in ThisLock
 * and in the returned state. OnClose later reads ThisLock, posts LockInfo, then clears it before
 * the base close runs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.UserControls.Base
{
    public class LockControl : RefreshControl
    {
        public RefreshData Identity
        {
            get
            {
                TraceTL(TraceLevel.TL3);
                // Each read builds a new RefreshData from the current _identity entries.
                return new RefreshData(_identity);
            }
        }

        protected Lock ThisLock
        {
            get
            {
                TraceTL(TraceLevel.TL3);
                return lockData;
            }
            set
            {
                TraceTL(TraceLevel.TL3);
                lockData = value;
            }
        }

        protected Dictionary<string, string> _identity = new Dictionary<string, string>();
        protected string _lastStatus = string.Empty;
        #region Constructor
        public LockControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        public override void OnClose()
        {
            TraceTL(TraceLevel.TL1);
            if (DesignMode)
                return;
            // A failing server post lands in the catch, so base.OnClose is skipped in that case.
            try
            {
                // No post happens unless a lock was received. Because ThisLock is cleared
                // afterwards, a second close sends nothing.
                if (ThisLock != null)
                {
                    // The post is also skipped when the server is flagged unavailable or
                    // LockInfo.Screen is null or empty, yet the lock is still cleared.
                    if (!Program.MainTCForm.ServerUnavailable && !string.IsNullOrEmpty(LockInfo.Screen))
                        Utils.ServerPostCall<string>("Lock/RemoveScreenLock", new Dictionary<string, object>
                            {
                                { "LockInfo", LockInfo }
                            });
                    ThisLock = null;
                }

                base.OnClose();
            }
            catch (System.Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }
        #endregion

        #region Protected Methods
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            TraceTL(TraceLevel.TL2, data);
            var state = base.ProcessUpdateLocalData(data);
            // With null data the base state is returned and ThisLock keeps its earlier value.
            if (data == null)
                return state;
            ThisLock = XmlHelpers.ParseAndCreateFromXML<Lock>(data);
            // This overwrites any "Lock" entry the base state already held.
            state["Lock"] = ThisLock;
            return state;
        }
        #endregion

        #region Control Methods
        protected override void Dispose(bool disposing)
        {
            TraceTL(TraceLevel.TL2, disposing);
            // Designer components are released only on explicit disposal, not from a finalizer.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            TraceTL(TraceLevel.TL2);
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "LockControl";
            this.Size = new System.Drawing.Size(504, 419);
            this.ResumeLayout(false);
        }
        private IContainer components;
        private static readonly LoggerAdapter TL = LogManagerAdapter.GetLogger(typeof(LockControl));
        #endregion

        private Lock lockData;
    }
}
