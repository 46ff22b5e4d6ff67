using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Base
{
    public class LockBaseForm : ForceCloseBaseForm
    {
        #region Properties

        public Helpers.Objects.RefreshData Identity
        {
            get
            {
                return new Helpers.Objects.RefreshData(_identity);
            }
        }

        protected Data.Lock ThisLock {get; set;} = null;

        #endregion

        #region Fields
        
        protected Dictionary<string, string> _identity = new Dictionary<string, string>();
        protected string _lastStatus = string.Empty;

        private System.ComponentModel.IContainer components = null;

        #endregion 
        public LockBaseForm()
        {
            InitializeComponent();
        }


        #region Event Handling

        private void LockBaseForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (ThisLock != null)
                {
                    if (!Program.MainTCForm.ServerUnavailable && !string.IsNullOrEmpty(LockInfo.Screen))
                        Helpers.Utils.ServerPostCall<string>("Lock/RemoveScreenLock"
                            , new Dictionary<string, object>()
                                {
                                    { "LockInfo", LockInfo }
                                    
                                }
                        );

                    ThisLock = null;
                }

            }
            catch (Exception eX)
            {
                Program.HandleError(eX, Program.Severity.Medium, null);
            }
        } 

        #endregion

        #region Methods

        protected override Dictionary<string, object> ProcessUpdateLocalData(System.Xml.XPath.XPathNavigator data)
        {
            Dictionary<string, object> _res = base.ProcessUpdateLocalData(data);

            if(data == null)
                return _res;

            ThisLock = XmlHelpers.ParseAndCreateFromXML<Data.Lock>(data, null);

            _res["Lock"] = ThisLock;

            return _res;
        }


        #endregion

        #region Cleanup
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LockBaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "LockBaseForm";
            this.Text = "LockBaseForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LockBaseForm_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
