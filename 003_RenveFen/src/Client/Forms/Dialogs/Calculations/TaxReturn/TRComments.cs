/*
 * A Windows Forms dialog that shows and edits the general comment for one tax return year. On load
 * it sets lock details and a refresh identity, then DoRefresh calls LoadLists, which posts the
 * year, calculation keys, lock info and roles to the server and reads the lock, calc options and
 * comment from the parsed reply. Workflow then decides whether the text box and Save are usable,
 * and PopulateItems fills in the text. Save adds, updates or deletes the comment, then requests a
 * refresh for the identity and closes. The Current properties must be set before the form loads,
 * because loading reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn
{
    public partial class TRComments : Forms.Base.GridBaseForm
    {
        #region Properties

        /// <summary>
        /// Used only on load, as the lock's ItemID.
        /// </summary>
        public int CurrentCompanyID
        {
            get => _CompanyID;
            set => _CompanyID = value;
        }

        public int CurrentCalculationID
        {
            get => _CurrentCalculationID;
            set => _CurrentCalculationID = value;
        }

        public string CurrentCalculationType
        {
            get => _CurrentCalculationType;
            set => _CurrentCalculationType = value;
        }

        public int CurrentCalculationGroupID
        {
            get => _CurrentCalculationGroupID;
            set => _CurrentCalculationGroupID = value;
        }
        
        public long? CurrentCalculationItemID
        {
            get => _CurrentCalculationItemID;
            set => _CurrentCalculationItemID = value;
        }

        #endregion

        #region Construction
        
        public TRComments()
        {
            InitializeComponent();
        }

        #endregion
        
        #region Event Handlers

        private void CalculationComments_Load(object sender, EventArgs e)
        {
            try
            {
                // The lock is keyed on the company, with CalculationType "Company" and ItemID the
                // company ID, not on the tax return year.
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRCmt";

                // The year is stored as a string under the same "TRYearID" key that RefreshForm
                // compares.
                _identity = new Dictionary<string, string>() { { "TRYearID", CurrentCalculationID.ToString() }, { "Window", "TRGeneralComments" } };
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                // A reload happens only when the event carries "TRYearID" equal to this form's
                // year as a string, e.g. year 42 matches "42". Null Objects or a missing key skip
                // the reload, but the base refresh has already run.
                bool refresh = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("TRYearID"))
                    {
                        if (e.Objects["TRYearID"] == CurrentCalculationID.ToString())
                        {
                            refresh = true;
                        }
                    }                    
                }

                if (refresh)
                {
                    DoRefresh();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// LoadLists must run first because it sets ThisComment, which PopulateItems reads.
        /// </summary>
        public override void DoRefresh()
        {
            base.DoRefresh();

            LoadLists();
            PopulateItems();
        }

        #endregion

        #region Data Methods

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var returnObjects = base.ProcessUpdateLocalData(data);

            // With null data only the base entries are returned. Otherwise both objects are built
            // from the same navigator and stored under the keys LoadLists reads.
            if (data != null)
            {
                returnObjects["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<Data.CalcOptions.GeneralCalcOptions>(data);
                returnObjects["Comment"] = XmlHelpers.ParseAndCreateFromXML<Comment>(data);
            }

            return returnObjects;
        }

        private void LoadLists()
        {
            var dict = new Dictionary<string, object>
            {
                { "TRYearID", CurrentCalculationID },
                { "CalculationType", CurrentCalculationType },
                { "CalculationGroupID", CurrentCalculationGroupID },
                { "CalculationItemID", CurrentCalculationItemID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            };
            
            // The reply is parsed into LocalData, from which the Lock, CalcOptions and Comment
            // entries are cast below.
            ParseReceivedXML(Utils.ServerPostCall<string>("TRCalculation/GetCommentXML", dict));

            ThisLock = (RenveFen.Data.Lock)LocalData["Lock"];
            // The server's lock ID is copied into LockInfo so the save calls send it back.
            LockInfo.LockID = ThisLock.ID;

            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisComment = (Comment)LocalData["Comment"];
            // Workflow needs ThisCalcOptions, so it runs only after the cast above.
            Workflow();
        }

        private void Workflow()
        {
            // The controls start hidden and disabled and are switched on only when the options are
            // editable and the user holds at least one of the four listed roles. Each of the three
            // checks has the same effect, so any single role is enough.
            btnSave.Visible = false;
            txtComments.Enabled = false;

            Editable = ThisCalcOptions.Editable;

            if (Editable)
            {
                if (Program.Roles.Contains("Preparer (Capture Only)"))
                {
                    btnSave.Visible = true;
                    txtComments.Enabled = true;
                }

                if (Program.Roles.Contains("Reviewer"))
                {
                    btnSave.Visible = true;
                    txtComments.Enabled = true;
                }

                if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
                {
                    btnSave.Visible = true;
                    txtComments.Enabled = true;
                }
            }
        }

        private void PopulateItems()
        {
            // A null Comments value leaves the text box empty.
            txtComments.Text = ThisComment.Comments;
        }

        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // When the options are not editable, no server call is made, but the refresh and
                // close below still run.
                if (Editable)
                {
                    // An ID of 0 means no stored comment. In that case non-empty text is added and
                    // empty text sends nothing. For an existing comment, e.g. ID 7, clearing the
                    // text sends DeleteGeneralComment with CommentID 7, and any other text sends
                    // UpdateGeneralComment.
                    if (ThisComment.ID == 0)
                    {
                        // IsNullOrEmpty treats whitespace-only text as non-empty, so it is still
                        // added.
                        if (string.IsNullOrEmpty(txtComments.Text).Equals(false))
                        {
                            var dict = new Dictionary<string, object>
                            {
                                { "TRYearID", CurrentCalculationID },
                                { "CalculationType", CurrentCalculationType },
                                { "CalculationGroupID", CurrentCalculationGroupID },
                                { "CalculationItemID", CurrentCalculationItemID },
                                { "Comment", txtComments.Text },
                                { "LockInfo", LockInfo },
                            };

                            Utils.ServerPostCall<string>("TRCalculation/AddGeneralComment", dict);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(txtComments.Text))
                        {
                            var dict = new Dictionary<string, object>
                            {
                                { "CommentID", ThisComment.ID },
                                { "LockInfo", LockInfo },
                            };

                            Utils.ServerPostCall<string>("TRCalculation/DeleteGeneralComment", dict);
                        }
                        else
                        {
                            var dict = new Dictionary<string, object>
                            {
                                { "CommentID", ThisComment.ID },
                                { "Comment", txtComments.Text },
                                { "LockInfo", LockInfo },
                            };

                            Utils.ServerPostCall<string>("TRCalculation/UpdateGeneralComment", dict);
                        }
                    }
                }

                // The refresh is requested after the server call and before the form closes.
                Program.DoRefresh(Identity);
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion
        
        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on the managed path, before the base form's own cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnSave = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            pMain = new System.Windows.Forms.Panel();
            txtComments = new System.Windows.Forms.TextBox();
            pMain.SuspendLayout();
            SuspendLayout();
            // 
            // btnSave
            // 
            btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnSave.Location = new System.Drawing.Point(316, 226);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(75, 23);
            btnSave.TabIndex = 1;
            btnSave.Text = "&Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(397, 226);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "&Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // pMain
            // 
            pMain.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pMain.Controls.Add(txtComments);
            pMain.Location = new System.Drawing.Point(12, 12);
            pMain.Name = "pMain";
            pMain.Size = new System.Drawing.Size(460, 208);
            pMain.TabIndex = 0;
            // 
            // txtComments
            // 
            txtComments.Dock = System.Windows.Forms.DockStyle.Fill;
            txtComments.Location = new System.Drawing.Point(0, 0);
            txtComments.Multiline = true;
            txtComments.Name = "txtComments";
            txtComments.Size = new System.Drawing.Size(460, 208);
            txtComments.TabIndex = 0;
            // 
            // TRComments
            // 
            AcceptButton = btnSave;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(484, 261);
            Controls.Add(pMain);
            Controls.Add(btnCancel);
            Controls.Add(btnSave);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TRComments";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Comments";
            Load += CalculationComments_Load;
            pMain.ResumeLayout(false);
            pMain.PerformLayout();
            ResumeLayout(false);

        }

        #endregion

        #region Member Variables
        
        /// <summary>
        /// One logger is shared by all instances, named after this form type.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(TRComments));

        private int _CompanyID;
        private int _CurrentCalculationID;
        private string _CurrentCalculationType;
        private int _CurrentCalculationGroupID;
        private long? _CurrentCalculationItemID;

        /// <summary>
        /// Set by LoadLists on every refresh; Workflow reads its Editable flag.
        /// </summary>
        private GeneralCalcOptions ThisCalcOptions;
        /// <summary>
        /// Holds the loaded comment; its ID decides between add, update and delete on save.
        /// </summary>
        private Comment ThisComment;

        /// <summary>
        /// Set by Workflow from the calc options and checked again by Save, so a stale enabled
        /// button cannot write when the options say otherwise.
        /// </summary>
        bool Editable;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pMain;
        private System.Windows.Forms.TextBox txtComments;
        #endregion
    }
}
