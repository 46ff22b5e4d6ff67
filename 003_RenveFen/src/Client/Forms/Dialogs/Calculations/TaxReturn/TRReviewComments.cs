/*
 * Shows one review-comment thread for a tax-return calculation as a chat-style conversation, and
 * lets the user add, edit, delete, close or re-open it. On load the form sets its lock details and
 * calls DoRefresh. DoRefresh posts to the server for the thread's XML, which
 * ProcessUpdateLocalData turns into a ReviewComment and its items. LoadLists then builds a
 * DataTable for the conversation control and runs Workflow to set the toolbar. Every action posts
 * to a TRCalculation endpoint, then reloads the form and refreshes by identity. The year, type,
 * group and item properties must be set before the form loads, because most calls send them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers.ConversationCtrl;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn
{
    /// <summary>
    /// Dialog form built on GridBaseForm that holds the thread's state between server round-trips.
    /// </summary>
    public class TRReviewComments : GridBaseForm
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(TRReviewComments));

        private int currentCompanyID;
        /// <summary>
        /// Used only on load, as the ItemID of the company lock.
        /// </summary>
        public int CurrentCompanyID
        {
            get => currentCompanyID;
            set => currentCompanyID = value;
        }

        private int currentTRYearID;
        /// <summary>
        /// Sent with most server calls and stored in the window identity built on load.
        /// </summary>
        public int CurrentTRYearID
        {
            get => currentTRYearID;
            set => currentTRYearID = value;
        }

        /// <summary>
        /// Sent with most server calls, and also used as a key in the window identity.
        /// </summary>
        private string calculationType;
        public string CalculationType
        {
            get => calculationType;
            set => calculationType = value;
        }

        /// <summary>
        /// Together with the year, type and item, identifies which thread the server returns or
        /// changes.
        /// </summary>
        private int calculationGroupID;
        public int CalculationGroupID
        {
            get => calculationGroupID;
            set => calculationGroupID = value;
        }

        /// <summary>
        /// Nullable, and sent to the server as-is, so a null item ID is passed through unchanged.
        /// </summary>
        private long? calculationItemID;
        public long? CalculationItemID
        {
            get => calculationItemID;
            set => calculationItemID = value;
        }

        /// <summary>
        /// Thread header from the latest load, replaced on every LoadLists; an ID of 0 means the
        /// thread does not exist yet.
        /// </summary>
        private ReviewComment ThisReviewComment;

        /// <summary>
        /// Items in server order. The first item's author decides which side each balloon goes on,
        /// and the last item's author decides whether edit and delete are enabled.
        /// </summary>
        private List<ReviewCommentItem> ThisReviewCommentItems;

        /// <summary>
        /// Copied from ThisCalculation.Editable in Workflow; also makes the edit dialog read-only
        /// when false.
        /// </summary>
        private bool Editable;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Errors during designer setup are passed to Program.HandleError rather than thrown to the
        /// caller.
        /// </summary>
        public TRReviewComments()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// LockInfo is filled in before DoRefresh because LoadLists sends LockInfo to the server.
        /// The identity dictionary is built only after the first load has succeeded.
        /// </summary>
        private void ReviewComments_Load(object sender, EventArgs e)
        {
            try
            {
                //Lock company
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRRevCmt";
                DoRefresh();
                _identity = new Dictionary<string, string> {
                    { "TRYearID", CurrentTRYearID.ToString() },
                    { "CalculationType", this.CalculationType },
                    { "Window", "TRReviewComment" }
                };

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Shown fires after Load, so ThisReviewComment is already populated here. When no thread
        /// exists, the user must enter a first comment; cancelling that dialog closes the whole
        /// form.
        /// </summary>
        private void TRReviewComments_Shown(object sender, EventArgs e)
        {
            try
            {
                if (ThisReviewComment.ID == 0)
                {
                    var newReviewCommentDlg = new ReviewCommentText();
                    if (newReviewCommentDlg.ShowDialog(this) != DialogResult.OK)
                    {
                        Close();
                        return;
                    }
                    var dd = new Dictionary<string, object> {
                        { "TRYearID", this.CurrentTRYearID },
                        { "CalculationType", this.CalculationType },
                        { "CalculationGroupID", this.CalculationGroupID },
                        { "CalculationItemID", this.CalculationItemID },
                        { "Comment", newReviewCommentDlg.Comment },
                        { "LockInfo", LockInfo }
                    };
                    // Order after posting: broadcast REVIEW-COMMENT-UPDATED to other windows,
                    // reload this form, then refresh everything registered under this form's
                    // identity.
                    Utils.ServerPostCall<string>("TRCalculation/AddReviewComment", dd);
                    Program.DoRefresh(new RefreshData("TR-Review-Comment-Add") { "REVIEW-COMMENT-UPDATED" });
                    DoRefresh();
                    Program.DoRefresh(this.Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Rethrows, so the caller's handler (Load, Shown or a button click) reports the error.
        /// </summary>
        public override void DoRefresh()
        {
            try
            {
                LoadLists();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Extends the base result with two entries read from the node named by ReviewComment's
        /// XmlElementName. The header becomes "ReviewComment", and the children under "rcl" become
        /// "ReviewCommentItems". With null data the base dictionary is returned without those keys.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var dd = base.ProcessUpdateLocalData(data);
            if (data == null)
                return dd;

            var dataT = data.SelectSingleNode(new ReviewComment().XmlElementName);

            dd["ReviewComment"] = XmlHelpers.CreateFromXML<ReviewComment>(dataT);
            dd["ReviewCommentItems"] = XmlHelpers.ParseAndCreateListFromXML<ReviewCommentItem>(dataT, "rcl");

            return dd;
        }

        /// <summary>
        /// Fetches the thread, copies the lock ID, rebuilds the conversation table and reapplies
        /// toolbar rules; all actions funnel through here via DoRefresh.
        /// </summary>
        private void LoadLists()
        {

            var dd = new Dictionary<string, object> {
                { "TRYearID", this.CurrentTRYearID },
                { "CalculationType", this.CalculationType },
                { "CalculationGroupID", this.CalculationGroupID },
                { "CalculationItemID", this.CalculationItemID },
                { "LockInfo", LockInfo },
                { "Roles", Program.Roles }
            };

            // Roles are sent along with the identifying keys and LockInfo.
            var reviewCommentXML = Utils.ServerPostCall<string>("TRCalculation/GetReviewCommentXML", dd);
            ParseReceivedXML(reviewCommentXML);
            // ThisLock is read only after ParseReceivedXML has run, so later posts carry the lock
            // ID obtained by this load.
            this.LockInfo.LockID = ThisLock.ID;

            ThisReviewComment = (ReviewComment)LocalData["ReviewComment"];
            ThisReviewCommentItems = (List<ReviewCommentItem>)LocalData["ReviewCommentItems"];

            // Despite its name, this holds the author of the first item, which anchors the left
            // side of the conversation.
            int lastUserID = 0;
            var lastReviewCommentItem = ThisReviewCommentItems.FirstOrDefault();
            if (lastReviewCommentItem != null)
                lastUserID = lastReviewCommentItem.UserID;

            // Invariant culture keeps the table's formatting and comparisons independent of the
            // user's locale.
            var tbl = new DataTable() { Locale = System.Globalization.CultureInfo.InvariantCulture };
            // These column names must match the column-name properties set on ccReviewComments in
            // InitializeComponent, or the control will not find its data.
            tbl.Columns.Add("ID", typeof(long));
            tbl.Columns.Add("Date", typeof(DateTime));
            tbl.Columns.Add("Incoming", typeof(bool));
            tbl.Columns.Add("Comment", typeof(string));
            tbl.Columns.Add("LeftUser", typeof(string));
            tbl.Columns.Add("RightUser", typeof(string));
            foreach (var reviewCommentItem in ThisReviewCommentItems)
            {
                var newRow = tbl.NewRow();
                newRow["ID"] = reviewCommentItem.ID;
                newRow["Date"] = reviewCommentItem.CommentTime;
                newRow["Comment"] = reviewCommentItem.Comment;

                // Example: items by users 5, 8, 5 give a first author of 5. Rows 1 and 3 get
                // Incoming false with the name in LeftUser, and row 2 gets Incoming true with the
                // name in RightUser. An empty list leaves the ID at 0 and adds no rows.
                if (reviewCommentItem.UserID == lastUserID)
                {
                    newRow["Incoming"] = false;
                    newRow["LeftUser"] = reviewCommentItem.UserName;
                    newRow["RightUser"] = string.Empty;
                }
                else
                {
                    newRow["Incoming"] = true;
                    newRow["LeftUser"] = string.Empty;
                    newRow["RightUser"] = reviewCommentItem.UserName;
                }

                tbl.Rows.Add(newRow);
            }
            // Rebind is called after setting DataSource so the control redraws from the new table.
            ccReviewComments.DataSource = tbl;
            ccReviewComments.Rebind();

            Workflow();
        }

        /// <summary>
        /// Hides every action first, then each role rule can only turn controls on, so a user
        /// holding several roles gets the union of their permissions. The open/close state block at
        /// the end can still hide open/close again.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();
                btnAddNew.Visible = false;
                btnDelete.Visible = false;
                btnEdit.Visible = false;
                tssOC.Visible = false;
                btnOpenClose.Visible = false;

                // Preparer roles and Reviewer need an editable calculation. Approver also
                // qualifies when the state is "Reviewed", and External Reviewer only when the
                // state is "Approved". Only Reviewer, Approver and External Reviewer get the
                // open/close button.
                Editable = ThisCalculation.Editable;
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)   //Roles: 'Approver', 'External Reviewer', 'Preparer (Capture Only)', 'Reviewer'
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnEdit.Visible = true;
                }

                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnEdit.Visible = true;
                }

                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnEdit.Visible = true;
                    tssOC.Visible = true;
                    btnOpenClose.Visible = true;
                }

                if (Program.Roles.Contains("Approver") && ThisCalculation.StateName == "Reviewed")
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnEdit.Visible = true;
                    tssOC.Visible = true;
                    btnOpenClose.Visible = true;
                }

                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnEdit.Visible = true;
                    tssOC.Visible = true;
                    btnOpenClose.Visible = true;
                }

                if (Program.Roles.Contains("External Reviewer") && ThisCalculation.StateName == "Approved")
                {
                    btnAddNew.Visible = true;
                    btnAddNew.Enabled = true;
                    btnDelete.Visible = true;
                    btnEdit.Visible = true;
                    tssOC.Visible = true;
                    btnOpenClose.Visible = true;
                }

                // Visibility comes from role, but edit and delete are enabled only when the newest
                // item was written by the current user; an empty thread leaves both disabled.
                btnDelete.Enabled = false;
                btnEdit.Enabled = false;
                var lastReviewCommentItem = ThisReviewCommentItems.LastOrDefault();
                if (lastReviewCommentItem != null && lastReviewCommentItem.UserID == Program.InstanceToken.CurrentUserID)
                {
                    btnDelete.Enabled = true;
                    btnEdit.Enabled = true;
                }

                // For an existing thread, the button shows the opposite action: a closed thread
                // gets a cross and "Re-Open" with the Closed label, and an open thread gets a tick
                // and "Close" with the Open label.
                if (ThisReviewComment.ID != 0)
                {
                    btnOpenClose.Enabled = true;
                    if (ThisReviewComment.IsClosed)
                    {
                        btnOpenClose.Image = Resources.cross;
                        btnOpenClose.Text = "Re-Open";
                        tsslOpen.Visible = false;
                        tsslClosed.Visible = true;
                    }
                    else
                    {
                        btnOpenClose.Image = Resources.tick;
                        btnOpenClose.Text = "Close";
                        tsslOpen.Visible = true;
                        tsslClosed.Visible = false;
                    }
                }
                else
                {
                    // With no thread yet, open/close and both state labels are hidden, overriding
                    // anything the role rules turned on.
                    tssOC.Visible = false;
                    btnOpenClose.Visible = false;
                    btnOpenClose.Enabled = false;
                    tsslOpen.Visible = false;
                    tsslClosed.Visible = false;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // ResumeLayout is in finally so the toolbar is never left suspended when a step
                // above throws.
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// The designer also assigns this button as both AcceptButton and CancelButton with
        /// DialogResult Cancel, so Enter and Escape close the form too.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same add sequence as the first-comment prompt in Shown, but cancelling only skips the
        /// post and leaves the form open.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                var newReviewCommentDlg = new ReviewCommentText();
                if (newReviewCommentDlg.ShowDialog(this) == DialogResult.OK)
                {
                    var dd = new Dictionary<string, object> {
                        { "TRYearID", this.CurrentTRYearID },
                        { "CalculationType", this.CalculationType },
                        { "CalculationGroupID", this.CalculationGroupID },
                        { "CalculationItemID", this.CalculationItemID },
                        { "Comment", newReviewCommentDlg.Comment },
                        { "LockInfo", LockInfo }
                    };
                    Utils.ServerPostCall<string>("TRCalculation/AddReviewComment", dd);
                    Program.DoRefresh(new RefreshData("TR-Review-Comment-Add") { "REVIEW-COMMENT-UPDATED" });
                    DoRefresh();
                    Program.DoRefresh(this.Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Answering No returns without any server call. The server endpoint removes the last item;
        /// the client-side ownership check is only through the button's enabled state.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (XtraMessageBox.Show("Delete your last comment?", "Delete Last Comment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                var dd = new Dictionary<string, object> {
                    { "TRYearID", this.CurrentTRYearID },
                    { "CalculationType", this.CalculationType },
                    { "CalculationGroupID", this.CalculationGroupID },
                    { "CalculationItemID", this.CalculationItemID },
                    { "LockInfo", LockInfo }
                };
                Utils.ServerPostCall<string>("TRCalculation/DeleteLastReviewComment", dd);
                Program.DoRefresh(new RefreshData("TR-Review-Comment-Delete") { "REVIEW-COMMENT-UPDATED" });
                DoRefresh();
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Rechecks that the newest item belongs to the current user, because the click handler can
        /// be reached independently of Workflow's enabling.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                var lastReviewCommentItem = ThisReviewCommentItems.LastOrDefault();
                if (lastReviewCommentItem == null || lastReviewCommentItem.UserID != Program.InstanceToken.CurrentUserID)
                    return;
                var editReviewCommentDlg = new ReviewCommentText {
                    ReadOnly = !Editable,
                    Comment = lastReviewCommentItem.Comment
                };
                if (editReviewCommentDlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Identifies the item by its own ID rather than by year, type, group and item
                    // keys.
                    var dd = new Dictionary<string, object> {
                        { "TRReviewCommentItemID", lastReviewCommentItem.ID },
                        { "Comment", editReviewCommentDlg.Comment },
                        { "LockInfo", LockInfo }
                    };
                    Utils.ServerPostCall<string>("TRCalculation/UpdateReviewComment", dd);
                    // Unlike add, delete and state change, no REVIEW-COMMENT-UPDATED refresh is
                    // broadcast here; only this form and its identity are refreshed.
                    DoRefresh();
                    Program.DoRefresh(this.Identity);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void btnOpenClose_Click(object sender, EventArgs e)
        {
            try
            {
                // State is the negation of the current IsClosed: a closed thread sends false
                // (re-open), and an open thread sends true (close).
                var dd = new Dictionary<string, object> {
                    { "TRYearID", this.CurrentTRYearID },
                    { "CalculationType", this.CalculationType },
                    { "CalculationGroupID", this.CalculationGroupID },
                    { "CalculationItemID", this.CalculationItemID },
                    { "State", !ThisReviewComment.IsClosed },
                    { "LockInfo", LockInfo }
                };
                Utils.ServerPostCall<string>("TRCalculation/SetReviewCommentState", dd);
                Program.DoRefresh(new RefreshData("TR-Review-Comment-State-Change") { "REVIEW-COMMENT-UPDATED" });
                DoRefresh();
                Program.DoRefresh(this.Identity);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ccReviewComments = new ConversationCtrl();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnEdit = new System.Windows.Forms.ToolStripButton();
            this.tssOC = new System.Windows.Forms.ToolStripSeparator();
            this.btnOpenClose = new System.Windows.Forms.ToolStripButton();
            this.tsslClosed = new System.Windows.Forms.ToolStripLabel();
            this.tsslOpen = new System.Windows.Forms.ToolStripLabel();
            this.panel1.SuspendLayout();
            this.tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(351, 438);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.ccReviewComments);
            this.panel1.Controls.Add(this.tsMain);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(418, 420);
            this.panel1.TabIndex = 3;
            // 
            // ccReviewComments
            // 
            this.ccReviewComments.BackColor = System.Drawing.Color.Transparent;
            this.ccReviewComments.BalloonTextPadding = new System.Windows.Forms.Padding(3);
            this.ccReviewComments.ConversationBackgroundColor = System.Drawing.Color.White;
            this.ccReviewComments.DataSource = null;
            this.ccReviewComments.DateColumnName = "Date";
            this.ccReviewComments.DateTimeRegionHeight = ((uint)(15u));
            this.ccReviewComments.DateTimeTextColor = System.Drawing.Color.DarkSlateGray;
            this.ccReviewComments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ccReviewComments.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccReviewComments.IdColumnName = "ID";
            this.ccReviewComments.IsIncomingColumnName = "Incoming";
            this.ccReviewComments.LeftBalloonBackColor = System.Drawing.Color.DarkKhaki;
            this.ccReviewComments.LeftUserBalloonPadding = new System.Windows.Forms.Padding(10);
            this.ccReviewComments.LeftUserCellPadding = new System.Windows.Forms.Padding(10);
            this.ccReviewComments.LeftUserColumnName = "LeftUser";
            this.ccReviewComments.Location = new System.Drawing.Point(0, 25);
            this.ccReviewComments.Margin = new System.Windows.Forms.Padding(4);
            this.ccReviewComments.MessageColumnName = "Comment";
            this.ccReviewComments.MessageTextColor = System.Drawing.Color.Black;
            this.ccReviewComments.MessageToDateTimeVerticalIndent = 5;
            this.ccReviewComments.MinimalBalloonWidth = 200;
            this.ccReviewComments.Name = "ccReviewComments";
            this.ccReviewComments.RightBalloonBackColor = System.Drawing.Color.Khaki;
            this.ccReviewComments.RightUserBalloonPadding = new System.Windows.Forms.Padding(10);
            this.ccReviewComments.RightUserCellPadding = new System.Windows.Forms.Padding(10);
            this.ccReviewComments.RightUserColumnName = "RightUser";
            this.ccReviewComments.Size = new System.Drawing.Size(418, 395);
            this.ccReviewComments.TabIndex = 4;
            this.ccReviewComments.UserFont = new System.Drawing.Font("Arial", 9F);
            this.ccReviewComments.UserTextColor = System.Drawing.Color.DimGray;
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAddNew,
            this.btnDelete,
            this.btnEdit,
            this.tssOC,
            this.btnOpenClose,
            this.tsslClosed,
            this.tsslOpen});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(418, 25);
            this.tsMain.TabIndex = 1;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Client.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnEdit.Enabled = false;
            this.btnEdit.Image = global::RenveFen.Client.Properties.Resources.edit;
            this.btnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(23, 22);
            this.btnEdit.Text = "Edit last comment...";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // tssOC
            // 
            this.tssOC.Name = "tssOC";
            this.tssOC.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOpenClose
            // 
            this.btnOpenClose.Image = global::RenveFen.Client.Properties.Resources.tick;
            this.btnOpenClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenClose.Margin = new System.Windows.Forms.Padding(0, 1, 5, 2);
            this.btnOpenClose.Name = "btnOpenClose";
            this.btnOpenClose.Size = new System.Drawing.Size(53, 22);
            this.btnOpenClose.Text = "Close";
            this.btnOpenClose.Click += new System.EventHandler(this.btnOpenClose_Click);
            // 
            // tsslClosed
            // 
            this.tsslClosed.BackColor = System.Drawing.Color.Green;
            this.tsslClosed.BackgroundImage = global::RenveFen.Client.Properties.Resources.green;
            this.tsslClosed.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tsslClosed.ForeColor = System.Drawing.Color.Black;
            this.tsslClosed.Name = "tsslClosed";
            this.tsslClosed.Size = new System.Drawing.Size(104, 22);
            this.tsslClosed.Text = "          Closed          ";
            // 
            // tsslOpen
            // 
            this.tsslOpen.ActiveLinkColor = System.Drawing.Color.Red;
            this.tsslOpen.BackColor = System.Drawing.Color.Red;
            this.tsslOpen.BackgroundImage = global::RenveFen.Client.Properties.Resources.orange;
            this.tsslOpen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.tsslOpen.ForeColor = System.Drawing.Color.Black;
            this.tsslOpen.Name = "tsslOpen";
            this.tsslOpen.Size = new System.Drawing.Size(96, 22);
            this.tsslOpen.Text = "          Open          ";
            this.tsslOpen.Visible = false;
            // 
            // TRReviewComments
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(442, 473);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.Name = "TRReviewComments";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Review Comments";
            this.Load += new System.EventHandler(this.ReviewComments_Load);
            this.Shown += new System.EventHandler(this.TRReviewComments_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Button btnClose;
        private Panel panel1;
        private ToolStrip tsMain;
        private ToolStripButton btnAddNew;
        private ToolStripButton btnDelete;
        /// <summary>
        /// Configured in InitializeComponent to read the ID, Date, Incoming, Comment, LeftUser and
        /// RightUser columns that LoadLists creates.
        /// </summary>
        private ConversationCtrl ccReviewComments;
        private ToolStripButton btnEdit;
        private ToolStripSeparator tssOC;
        private ToolStripButton btnOpenClose;
        private ToolStripLabel tsslClosed;
        private ToolStripLabel tsslOpen;
    }
}
