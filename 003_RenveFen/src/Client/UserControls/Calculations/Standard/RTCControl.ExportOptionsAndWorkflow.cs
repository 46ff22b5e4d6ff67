/*
 * Builds the RTC calculation screen's local data from server XML, sets toolbar and button state
 * from the calculation options and the user's roles, and supplies the print and export choices and
 * the export file names. LoadLists posts the calculation ID, lock info and roles to the server and
 * passes the reply to ParseReceivedXML. It then reads the options and the CBC group back out of
 * LocalData and calls Workflow, which uses those options to decide visibility. PopulateGrid
 * redraws the grid, and the two dialog launchers key their dialogs on the current grid row's
 * calculation group and item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual;
using System.Xml.XPath;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Dialogs.Calculations;
using RenveFen.Client.UserControls.Base;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class RTCControl : MappableControl
    {
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // The base entries come first, and this override adds its own keys to the same
            // dictionary.
            var localData = base.ProcessUpdateLocalData(data);

            // With null data only the base entries are returned, so none of the keys below exist;
            // code that reads them must allow for that.
            if (data is null)
                return localData;

            localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
            // The income category list is built from the "cicl" elements of the same XML.
            localData["CompanyIncomeCategories"] = XmlHelpers.ParseAndCreateListFromXML<RenveFen.Data.CompanyIncomeCategory>(data, "cicl");
            // The element name comes from a throwaway CBC instance read through its XmlObject
            // base. The selected node is then turned into the CBC entry.
            XPathNavigator cbcXml = data.SelectSingleNode(((RenveFen.Utilities.XmlObject)new RenveFen.Data.CBC()).XmlElementName);
            localData["CBC"] = XmlHelpers.CreateFromXML<RenveFen.Data.CBC>(cbcXml);

            return localData;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var localData = base.ProcessRowLocalData(rowIndex, data);

            if (data is null)
                return localData;

            // The same row XML is parsed four times, once per type, and each result is stored
            // under its own fixed key.
            localData["Annotation"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.Annotation>(data);
            localData["Move"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.Move>(data);
            localData["AddDelete"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.AddDelete>(data);
            localData["Validate"] = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.Validate>(data);

            return localData;
        }

        protected override object GetPrintExportOptions()
        {
            // Returns an empty map, so no per-selection export options are supplied.
            return new Dictionary<CalculationSelection, string>();
        }

        protected override CalculationSelection GetSelectPrintCalculations()
        {
            AccCalculationSelector ACSelector = new AccCalculationSelector()
            {
                AllowRoyalty = true,
                AllowCBC = ThisCalcOptions.CBCAvailable
            };
            // A cancelled dialog returns the zero value of CalculationSelection, meaning nothing
            // is selected.
            if (ACSelector.ShowDialog(this) != DialogResult.OK)
                return 0;

            return ACSelector.SelectedCalculations;
        }

        protected override CalculationSelection GetSelectExportCalculations()
        {
            // This differs from the print selector only in allowing the workbook; royalty is
            // always allowed, and CBC depends on the options.
            AccCalculationSelector ACSelector = new AccCalculationSelector()
            {
                AllowRoyalty = true,
                AllowWorkbook = true,
                AllowCBC = ThisCalcOptions.CBCAvailable
            };
            if (ACSelector.ShowDialog(this) != DialogResult.OK)
                return 0;

            return ACSelector.SelectedCalculations;
        }

        protected override string GetIndividualExportFileName()
        {
            // Underscores in the calculation type become spaces; for example, company "Acme", type
            // "Royalty_Tax" and period "Q1" give "Acme - Royalty Tax - Q1.xlsx".
            return ThisCompany.Name + " - " + ThisCalculationType.Value.Replace("_", " ") + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetWorkbookExportFileName()
        {
            return ThisCompany.Name + " - Workbook - " + ThisTaxPeriod.Description + ".xlsx";
        }

        protected override string GetCombinedExportFileName()
        {
            return ThisCompany.Name + " - " + ThisTaxPeriod.Description + ".xlsx";
        }

        void LoadLists()
        {
            // The request carries the calculation ID as TaxPeriodID plus the current lock info and
            // roles, and the reply feeds LocalData.
            ParseReceivedXML(Utils.ServerPostCall<string>("RTC/GetRTCXML", new Dictionary<string, dynamic> { { "TaxPeriodID", CalculationID }, { "LockInfo", LockInfo }, { "Roles", Program.Roles } }));
            // The lock ID is copied back after parsing, so the next server call sends ThisLock's
            // ID.
            LockInfo.LockID = ThisLock.ID;
            // ThisCalcOptions must be set before Workflow runs, because every visibility decision
            // there reads it.
            ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
            ThisCBCGroup = (RenveFen.Data.Group)LocalData["CBC Group"];
            Workflow();
        }

        void Workflow()
        {
            try
            {
                // Layout is suspended so the many visibility changes apply as one batch; the
                // finally block resumes it even if a step throws.
                tsMain.SuspendLayout();
                groupToolStripMenuItem.Enabled = ThisCalcOptions.GroupsAvailable;
                glReconToolStripMenuItem.Enabled = ThisCalcOptions.GLRAvailable;
                cbcToolStripMenuItem.Visible = ThisCalcOptions.CBCAvailable;
                groupCBCToolStripMenuItem.Visible = (ThisCalcOptions.CBCAvailable && ThisCalcOptions.GroupCBCAvailable);
                trialBalanceToolStripMenuItem.Visible = ThisCalcOptions.TBAvailable;
                txtState.Text = ((BaseCalcOptions)ThisCalcOptions).State;

                // Every role-controlled button starts hidden. The role blocks below only switch
                // things on, so a user with several roles gets the union of what each role allows.
                btnAddNew.Visible = false;
                // The add, delete and move buttons are disabled here, and the role blocks change
                // only their visibility, so they can show while still disabled.
                btnAddNew.Enabled = false;
                btnDelete.Visible = false;
                btnDelete.Enabled = false;
                btnUp.Visible = false;
                btnUp.Enabled = false;
                btnDown.Visible = false;
                btnDown.Enabled = false;
                btnAddComment.Visible = false;
                btnAttachFile.Visible = false;
                btnCalculationDocuments.Visible = false;
                tssReview.Visible = false;
                btnReviewComments.Visible = false;
                tsbTryDeCalc.Visible = ThisCalcOptions.IsDesignatedEntity;
                Editable = ((BaseCalcOptions)ThisCalcOptions).Editable;

                // Capture-only preparers get comments, attachments and documents but never add,
                // delete or move; review comments also need AllowReviewComments.
                if (Program.Roles.Contains("Preparer (Capture Only)") && Editable)
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComments.Visible = true;
                    }
                }
                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    if (ThisCalcOptions.AllowReviewComments)
                    {
                        tssReview.Visible = true;
                        btnReviewComments.Visible = true;
                    }
                }
                // Unlike the preparer roles, reviewers see review comments whether or not
                // AllowReviewComments is set.
                if (Program.Roles.Contains("Reviewer") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }
                // Approvers see review comments on a "Reviewed" calculation even when it is not
                // editable.
                if (Program.Roles.Contains("Approver") && ((BaseCalcOptions)ThisCalcOptions).State == "Reviewed")
                {
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }
                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAddNew.Visible = true;
                    btnDelete.Visible = true;
                    btnUp.Visible = true;
                    btnDown.Visible = true;
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }
                // External reviewers get comment, attachment and review tools only in the
                // "Approved" state, regardless of Editable.
                if (Program.Roles.Contains("External Reviewer") && ((BaseCalcOptions)ThisCalcOptions).State == "Approved")
                {
                    btnAddComment.Visible = true;
                    btnAttachFile.Visible = true;
                    btnCalculationDocuments.Visible = true;
                    tssReview.Visible = true;
                    btnReviewComments.Visible = true;
                }
                // This runs last, so a rolled-back calculation hides the row-edit buttons whatever
                // the roles allowed, while comment and attachment tools stay as set.
                if (ThisCalcOptions.RolledBack)
                {
                    btnAddNew.Visible = false;
                    btnDelete.Visible = false;
                    btnUp.Visible = false;
                    btnDown.Visible = false;
                }
            }
            finally { tsMain.ResumeLayout(); }
        }

        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvRTC, doRedraw);

            // Only a full redraw disables the row-edit buttons; a refresh without redraw leaves
            // their enabled state unchanged.
            if (doRedraw)
            {
                btnAddNew.Enabled = false;
                btnDelete.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
            }
        }

        private void LaunchCommentDialog()
        {
            // The dialog is keyed by the current row's group and item. CalculationGroup.Value
            // needs the group to be set, or reading it throws.
            RenveFen.Data.Grid.Row row = dgvRTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
            new Forms.Dialogs.Calculations.Accrual.AccReviewComments()
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentTaxPeriodID = CalculationID,
                CalculationType = "RTC",
                CalculationGroupID = row.CalculationGroup.Value,
                CalculationItemID = row.CalculationItem
            }.ShowDialog(this);
        }

        private void LaunchAttachmentDialog()
        {
            RenveFen.Data.Grid.Row row = dgvRTC.CurrentRow.Tag as RenveFen.Data.Grid.Row;
            // This dialog uses the same company, tax period, type and row keys as the comment
            // dialog, with null passed to its constructor.
            new AccAttachments(null)
            {
                CurrentCompanyID = CurrentCompanyID,
                CurrentTaxPeriodID = CalculationID,
                CurrentCalculationType = "RTC",
                CurrentCalculationGroupID = row.CalculationGroup.Value,
                CurrentCalculationItemID = row.CalculationItem
            }.ShowDialog(this);
        }
    }
}
