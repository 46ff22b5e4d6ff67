/*
 * Shows the review comment thread for one calculation item as a conversation of balloons, and lets
 * the user add, edit, delete or open and close comments by posting to the server. Load sets the
 * lock scope and calls DoRefresh. DoRefresh asks the server for the comment XML, which
 * ProcessUpdateLocalData turns into a ReviewComment and its item list. LoadLists builds a
 * DataTable for the conversation control, and Workflow then sets the toolbar from the user's
 * roles, the calculation state and who wrote the last comment. If no thread exists when the form
 * is shown, the user is asked for a first comment, and the form closes on cancel. After each
 * server action the form reloads locally and calls Program.DoRefresh with Identity.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;

using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Helpers.Objects;
using ClientUtils = RenveFen.Client.Helpers.Utils;

using static RenveFen.Client.Program;

using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
    /// <summary>
    /// Dialog form built on GridBaseForm. Its lock, roles, local data and refresh plumbing come
    /// from the base class.
    /// </summary>
    public class AccReviewComments : GridBaseForm
    {
        /// <summary>
        /// Shared by all instances. Every accessor and handler below wraps its body in a
        /// TraceMethod scope from this logger.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(AccReviewComments));

        /// <summary>
        /// These six values identify the calculation the thread belongs to. The caller sets them
        /// through the public properties before the form loads. Most server calls send them
        /// unchanged, including the nullable ones when they are null.
        /// </summary>
        private int _calculationCompanyID;
        private int _calculationTaxPeriodID;
        private string _calctype;
        private int _calcgroup;
        private int? _calcHeaderId;
        private long? _calcitem;

        /// <summary>
        /// Replaced on every LoadLists. An ID of 0 means the server has no thread yet, which drives
        /// the first-comment prompt in Shown and hides the open/close controls in Workflow.
        /// </summary>
        private ReviewComment ThisReviewComment;
        /// <summary>
        /// Comment items as returned by the server. The code treats the last item as the most
        /// recent comment, the one edit and delete act on.
        /// </summary>
        private List<ReviewCommentItem> ThisReviewCommentItems;
        /// <summary>
        /// Copied from ThisCalculation.Editable in Workflow. btnEdit_Click also uses it to open the
        /// text dialog read-only.
        /// </summary>
        private bool Editable;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private RenveFen.Client.Helpers.ConversationCtrl.ConversationCtrl ccReviewComments;
        private System.Windows.Forms.ToolStripButton btnEdit;
        private System.Windows.Forms.ToolStripLabel tsslClosed;
        private System.Windows.Forms.ToolStripLabel tsslOpen;
        private System.Windows.Forms.ToolStripSeparator tssOC;
        private System.Windows.Forms.ToolStripButton btnOpenClose;

        /// <summary>
        /// Each of these properties only logs and reads or writes its backing field. No validation
        /// is done, so callers must set them before Load runs.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                using (logger.TraceMethod())
                {
                    int __result = _calculationCompanyID;
                    return logger.TraceExitSame(__result);
                }
            }
            set
            {
                using (logger.TraceMethod())
                {
                    logger.TraceParameters(new { value });
                    _calculationCompanyID = value;
                }
            }
        }
        public int CurrentTaxPeriodID
        {
            get
            {
                using (logger.TraceMethod())
                {
                    int __result = _calculationTaxPeriodID;
                    return logger.TraceExitSame(__result);
                }
            }
            set
            {
                using (logger.TraceMethod())
                {
                    logger.TraceParameters(new { value });
                    _calculationTaxPeriodID = value;
                }
            }
        }
        public string CalculationType
        {
            get
            {
                using (logger.TraceMethod())
                {
                    string __result = _calctype;
                    return logger.TraceExitSame(__result);
                }
            }
            set
            {
                using (logger.TraceMethod())
                {
                    logger.TraceParameters(new { value });
                    _calctype = value;
                }
            }
        }
        public int CalculationGroupID
        {
            get
            {
                using (logger.TraceMethod())
                {
                    int __result = _calcgroup;
                    return logger.TraceExitSame(__result);
                }
            }
            set
            {
                using (logger.TraceMethod())
                {
                    logger.TraceParameters(new { value });
                    _calcgroup = value;
                }
            }
        }
        public int? CalcHeaderId
        {
            get
            {
                using (logger.TraceMethod())
                {
                    int? __result = _calcHeaderId;
                    return logger.TraceExitSame(__result);
                }
            }
            set
            {
                using (logger.TraceMethod())
                {
                    logger.TraceParameters(new { value });
                    _calcHeaderId = value;
                }
            }
        }
        public long? CalculationItemID
        {
            get
            {
                using (logger.TraceMethod())
                {
                    long? __result = _calcitem;
                    return logger.TraceExitSame(__result);
                }
            }
            set
            {
                using (logger.TraceMethod())
                {
                    logger.TraceParameters(new { value });
                    _calcitem = value;
                }
            }
        }

        /// <summary>
        /// Errors from InitializeComponent go to HandleError instead of propagating, so
        /// construction itself does not throw.
        /// </summary>
        public AccReviewComments()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                HandleError(e);
            }
        }

        /// <summary>
        /// Runs before Shown. It must leave ThisReviewComment loaded, because Shown checks its ID.
        /// </summary>
        private void AccReviewComments_Load(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                try
                {
                    // The lock is scoped to the company, not to the calculation item. LoadLists
                    // sends LockInfo and then fills in its LockID, so these fields must be set
                    // before DoRefresh.
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "AccRevCmt";

                    DoRefresh();

                    // Built after the first load from the tax period and calculation type. The
                    // action handlers later pass Identity to Program.DoRefresh.
                    _identity = new Dictionary<string, string>
                    {
                        {"CalculationID", CurrentTaxPeriodID.ToString()},
                        {"CalculationType", CalculationType},
                        {"Window", "AccReviewComments"}
                    };
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Fires after Load, so the first server load has already run. When there is no thread yet,
        /// the user is asked for its first comment instead of seeing an empty conversation.
        /// </summary>
        private void AccReviewComments_Shown(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                try
                {
                    if (ThisReviewComment.ID == 0)
                    {
                        var dlg = new ReviewCommentText();

                        // Cancelling the first comment closes the whole dialog. An empty thread is
                        // never left open.
                        if (dlg.ShowDialog(this) != DialogResult.OK)
                        {
                            Close();
                            return;
                        }

                        // Same request as btnAddNew_Click. The server creates the thread from
                        // these identifiers along with the first comment.
                        ClientUtils.ServerPostCall<string>("Calculation/AddReviewComment", new Dictionary<string, object>
                        {
                            {"TaxPeriodID", CurrentTaxPeriodID},
                            {"CalculationType", CalculationType},
                            {"CalculationGroupID", CalculationGroupID},
                            {"CalculationItemID", CalculationItemID },
                            {"CalcHeaderId", CalcHeaderId },
                            {"Comment", dlg.Comment},
                            {"LockInfo", LockInfo}
                        });

                        // Broadcasts a "REVIEW-COMMENT-UPDATED" notice so other open screens can
                        // react to the new comment.
                        Program.DoRefresh(new RenveFen.Client.Helpers.Objects.RefreshData("Review-Comment-Add") { "REVIEW-COMMENT-UPDATED" });

                        // The local reload comes first so this form shows the new comment. The
                        // refresh keyed by Identity follows.
                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }

        /// <summary>
        /// A refresh here only reloads the thread, which also reruns Workflow.
        /// </summary>
        public override void DoRefresh()
        {
            using (logger.TraceMethod())
            {
                LoadLists();
            }
        }

        /// <summary>
        /// Adds two entries to the base result: "ReviewComment" and "ReviewCommentItems". When data
        /// is null, neither key is added.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (logger.TraceMethod(new { data }))
            {
                var result = base.ProcessUpdateLocalData(data);

                if (data is not null)
                {
                    // The node is found using the element name of a fresh ReviewComment. The
                    // header and its items are then read from that same node.
                    var node = data.SelectSingleNode(((XmlObject)new ReviewComment()).XmlElementName);

                    result["ReviewComment"] = XmlHelpers.CreateFromXML<ReviewComment>(node);
                    // Items are parsed from the "rcl" children of the comment node.
                    result["ReviewCommentItems"] = XmlHelpers.ParseAndCreateListFromXML<ReviewCommentItem>(node, "rcl");
                }

                return logger.TraceExit(result);
            }
        }

        /// <summary>
        /// Loads the thread from the server, fills the conversation control and then updates the
        /// toolbar. Workflow runs last so the buttons reflect the data just loaded.
        /// </summary>
        private void LoadLists()
        {
            using (logger.TraceMethod())
            {
                // Roles are sent along with the identifiers and lock info. The parsed result is
                // read back below through the LocalData keys that ProcessUpdateLocalData writes.
                ParseReceivedXML(ClientUtils.ServerPostCall<string>("Calculation/GetReviewCommentXML", new Dictionary<string, object>
                    {
                        {"TaxPeriodID", CurrentTaxPeriodID},
                        {"CalculationType", CalculationType},
                        {"CalculationGroupID", CalculationGroupID},
                        {"CalculationItemID", CalculationItemID },
                        {"CalcHeaderId", CalcHeaderId },
                        {"LockInfo", LockInfo },
                        {"Roles", Roles }
                    }));

                // Copies the lock ID from ThisLock into LockInfo. Every later server call then
                // sends the lock obtained by this load.
                LockInfo.LockID = ThisLock.ID;

                ThisReviewComment = (ReviewComment)LocalData["ReviewComment"];
                ThisReviewCommentItems = ((List<ReviewCommentItem>)LocalData["ReviewCommentItems"]);

                // This ID is the author of the first comment, not the logged-in user. With no
                // items it stays 0 and no rows are built.
                var currentuserid = 0;
                var firstitem = ThisReviewCommentItems.FirstOrDefault();
                if (firstitem is not null)
                {
                    currentuserid = firstitem.UserID;
                }

                // The column names match those set on ccReviewComments in InitializeComponent: ID,
                // Date, Incoming, Comment, LeftUser and RightUser.
                var dt = new DataTable { Locale = CultureInfo.InvariantCulture };
                dt.Columns.Add("ID", typeof(long));
                dt.Columns.Add("Date", typeof(DateTime));
                dt.Columns.Add("Incoming", typeof(bool));
                dt.Columns.Add("Comment", typeof(string));
                dt.Columns.Add("LeftUser", typeof(string));
                dt.Columns.Add("RightUser", typeof(string));

                foreach (var item in ThisReviewCommentItems)
                {
                    var dr = dt.NewRow();

                    dr["ID"] = item.ID;
                    dr["Date"] = item.CommentTime;
                    dr["Comment"] = item.Comment;
                    // The first author's comments appear as outgoing with their name in LeftUser;
                    // everyone else's appear as incoming with their name in RightUser. For authors
                    // 7, 9, 7, rows 1 and 3 are outgoing and row 2 is incoming.
                    if (item.UserID == currentuserid)
                    {
                        dr["Incoming"] = false;
                        dr["LeftUser"] = item.UserName;
                        dr["RightUser"] = string.Empty;
                    }
                    else
                    {
                        dr["Incoming"] = true;
                        dr["LeftUser"] = string.Empty;
                        dr["RightUser"] = item.UserName;
                    }
                    dt.Rows.Add(dr);
                }

                // Replacing DataSource alone is not followed by a redraw here; Rebind makes the
                // control rebuild its balloons from the new table.
                ccReviewComments.DataSource = dt;
                ccReviewComments.Rebind();

                Workflow();
            }
        }

        /// <summary>
        /// First hides every action, then each role check can only switch actions on. A user with
        /// several roles gets the union of what those roles allow. Layout is suspended while the
        /// buttons change and resumed in finally, even if a check throws.
        /// </summary>
        private void Workflow()
        {
            using (logger.TraceMethod())
            {
                try
                {
                    tsMain.SuspendLayout();

                    btnAddNew.Visible = false;
                    btnDelete.Visible = false;
                    btnEdit.Visible = false;

                    tssOC.Visible = false;
                    btnOpenClose.Visible = false;

                    Editable = ThisCalculation.Editable;

                    // Both preparer roles may add, edit and delete while the calculation is
                    // editable, but they never get the open/close control.
                    if (Roles.Contains("Preparer (Capture Only)") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;

                        btnDelete.Visible = true;
                        btnEdit.Visible = true;
                    }

                    if (Roles.Contains("Preparer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;

                        btnDelete.Visible = true;
                        btnEdit.Visible = true;
                    }

                    // Reviewers get the same actions as preparers plus open/close, but only while
                    // the calculation is editable.
                    if (Roles.Contains("Reviewer") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;

                        btnDelete.Visible = true;
                        btnEdit.Visible = true;

                        tssOC.Visible = true;
                        btnOpenClose.Visible = true;
                    }

                    // Approvers can still comment on a calculation in the "Reviewed" state even
                    // when it is not editable.
                    if (Roles.Contains("Approver") && ThisCalculation.StateName == "Reviewed")
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;

                        btnDelete.Visible = true;
                        btnEdit.Visible = true;

                        tssOC.Visible = true;
                        btnOpenClose.Visible = true;
                    }

                    if (Roles.Contains("Approver") && Editable)
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;

                        btnDelete.Visible = true;
                        btnEdit.Visible = true;

                        tssOC.Visible = true;
                        btnOpenClose.Visible = true;
                    }

                    // External reviewers get actions only in the "Approved" state, and Editable is
                    // not checked.
                    if (Roles.Contains("External Reviewer") && ThisCalculation.StateName == "Approved")
                    {
                        btnAddNew.Visible = true;
                        btnAddNew.Enabled = true;

                        btnDelete.Visible = true;
                        btnEdit.Visible = true;

                        tssOC.Visible = true;
                        btnOpenClose.Visible = true;
                    }

                    // Roles decide whether Delete and Edit are visible; authorship decides whether
                    // they are enabled. Only the author of the last comment may change it. For
                    // example, a reviewer sees Delete greyed out when the last comment belongs to
                    // someone else.
                    btnDelete.Enabled = false;
                    btnEdit.Enabled = false;

                    var i = ThisReviewCommentItems.LastOrDefault();
                    if (i is not null)
                    {
                        if (i.UserID == Program.InstanceToken.CurrentUserID)
                        {
                            btnDelete.Enabled = true;
                            btnEdit.Enabled = true;
                        }
                    }

                    // Open/close needs an existing thread. The button shows the action a click
                    // will take, while the labels show the current state: a closed thread shows
                    // "Re-Open" with the cross image and the Closed label.
                    if (ThisReviewComment.ID != 0)
                    {
                        btnOpenClose.Enabled = true;

                        if (ThisReviewComment.IsClosed)
                        {
                            btnOpenClose.Image = Properties.Resources.cross;
                            btnOpenClose.Text = "Re-Open";

                            tsslOpen.Visible = false;
                            tsslClosed.Visible = true;
                        }
                        else
                        {
                            btnOpenClose.Image = Properties.Resources.tick;
                            btnOpenClose.Text = "Close";

                            tsslOpen.Visible = true;
                            tsslClosed.Visible = false;
                        }
                    }
                    else
                    {
                        // With no thread, these controls are hidden even if a role check above
                        // made them visible.
                        tssOC.Visible = false;
                        btnOpenClose.Visible = false;
                        btnOpenClose.Enabled = false;

                        tsslOpen.Visible = false;
                        tsslClosed.Visible = false;
                    }

                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// btnClose is both AcceptButton and CancelButton, so Enter and Escape also reach this
        /// handler.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                Close();
            }
        }

        /// <summary>
        /// Appends a comment to the thread. Cancelling the text dialog skips the server call and
        /// the refreshes.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                try
                {
                    var dlg = new ReviewCommentText();

                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        ClientUtils.ServerPostCall<string>("Calculation/AddReviewComment", new Dictionary<string, object>
                        {
                            {"TaxPeriodID", CurrentTaxPeriodID},
                            {"CalculationType", CalculationType},
                            {"CalculationGroupID", CalculationGroupID},
                            {"CalcHeaderId", CalcHeaderId },
                            {"CalculationItemID", CalculationItemID },
                            {"Comment", dlg.Comment},
                            {"LockInfo", LockInfo}
                        });

                        Program.DoRefresh(new RenveFen.Client.Helpers.Objects.RefreshData("Review-Comment-Add") { "REVIEW-COMMENT-UPDATED" });

                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }


        /// <summary>
        /// Only an explicit No answer aborts. The request carries no item ID; the server works out
        /// the last comment from the calculation identifiers.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                try
                {
                    if (XtraMessageBox.Show("Delete your last comment?", "Delete Last Comment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return;

                    ClientUtils.ServerPostCall<string>("Calculation/DeleteLastReviewComment", new Dictionary<string, object>
                    {
                        {"TaxPeriodID", CurrentTaxPeriodID},
                        {"CalculationType", CalculationType},
                        {"CalculationGroupID", CalculationGroupID},
                        {"CalcHeaderId", CalcHeaderId },
                        {"CalculationItemID", CalculationItemID },
                        {"LockInfo", LockInfo}
                    });

                    // Same broadcast as the add path, tagged as a delete.
                    Program.DoRefresh(new RenveFen.Client.Helpers.Objects.RefreshData("Review-Comment-Delete") { "REVIEW-COMMENT-UPDATED" });

                    DoRefresh();
                    Program.DoRefresh(Identity);

                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Repeats the authorship test Workflow uses to enable the button, and returns quietly if
        /// the last comment is missing or belongs to another user.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                try
                {
                    var i = ThisReviewCommentItems.LastOrDefault();
                    if (i is null || i.UserID != Program.InstanceToken.CurrentUserID)
                    {
                        return;
                    }

                    // Opens the dialog prefilled with the existing text. It is read-only when the
                    // calculation is not editable.
                    var dlg = new ReviewCommentText
                    {
                        ReadOnly = !Editable,
                        Comment = i.Comment
                    };

                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Identifies the comment only by item ID, not by the calculation
                        // identifiers. Unlike add, delete and state change, no
                        // "REVIEW-COMMENT-UPDATED" notice is broadcast afterwards.
                        ClientUtils.ServerPostCall<string>("Calculation/UpdateReviewComment", new Dictionary<string, object>
                        {
                            {"CalcReviewCommentItemID", i.ID},
                            {"Comment", dlg.Comment},
                            {"LockInfo", LockInfo}
                        });

                        DoRefresh();
                        Program.DoRefresh(Identity);
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Toggles the thread between open and closed. The new state comes from the last load, not
        /// from a fresh server read.
        /// </summary>
        private void btnOpenClose_Click(object sender, EventArgs e)
        {
            using (logger.TraceMethod(new { sender, e }))
            {
                try
                {
                    // State is the opposite of IsClosed: an open thread (IsClosed false) sends
                    // true to close it, and a closed one sends false to reopen it.
                    ClientUtils.ServerPostCall<string>("Calculation/SetReviewCommentState", new Dictionary<string, object>
                    {
                        {"TaxPeriodID", CurrentTaxPeriodID},
                        {"CalculationType", CalculationType},
                        {"CalculationGroupID", CalculationGroupID},
                        {"CalculationItemID", CalculationItemID },
                        {"CalcHeaderId", CalcHeaderId },
                        {"State", !ThisReviewComment.IsClosed},
                        {"LockInfo", LockInfo}
                    });

                    Program.DoRefresh(new RenveFen.Client.Helpers.Objects.RefreshData("Review-Comment-State-Change") { "REVIEW-COMMENT-UPDATED" });

                    DoRefresh();
                    Program.DoRefresh(Identity);

                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Disposes the designer components container, when present, before the base form disposes
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (logger.TraceMethod(new { disposing }))
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            using (logger.TraceMethod())
            {
                this.btnClose = new System.Windows.Forms.Button();
                this.panel1 = new System.Windows.Forms.Panel();
                this.ccReviewComments = new RenveFen.Client.Helpers.ConversationCtrl.ConversationCtrl();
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
                // AccReviewComments
                // 
                this.AcceptButton = this.btnClose;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.CancelButton = this.btnClose;
                this.ClientSize = new System.Drawing.Size(442, 473);
                this.Controls.Add(this.panel1);
                this.Controls.Add(this.btnClose);
                this.MinimizeBox = false;
                this.Name = "AccReviewComments";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Review Comments";
                this.Load += new System.EventHandler(this.AccReviewComments_Load);
                this.Shown += new System.EventHandler(this.AccReviewComments_Shown);
                this.panel1.ResumeLayout(false);
                this.panel1.PerformLayout();
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                this.ResumeLayout(false);
            }
        }

        #endregion
    }
}
