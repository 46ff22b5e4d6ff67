/*
 * Loads and sets up a CTC calculation screen, names its export files and gates the toolbar by role
 * and workflow state. LoadLists posts the calculation header, lock and roles to the server and
 * parses the reply. It then reads typed values out of LocalData into the control's fields and
 * calls Workflow, which needs ThisCTCCalcOptions to be set first. Workflow hides nearly every
 * button, then turns buttons on for each role the user holds, then applies the rolled-back
 * override. PopulateGrid redraws the grid and rebinds comment indicators, and LaunchCommentDialog
 * opens comments for the grid's current row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Forms.Dialogs;
using RenveFen.Helpers;
using RenveFen.Helpers.Comments;
using RenveFen.UserControls.Base;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.UserControls.Calculations.Standard {
  public partial class CTCControl : MappableControl {
    #region Export

    /// <summary>
    /// Royalty and CBC choices are offered only when the loaded calc options report them available,
    /// while the workbook choice is always offered; any dialog result other than OK yields
    /// CalculationSelection.None.
    /// </summary>
    protected override CalculationSelection GetSelectExportCalculations() {
      var control = new AccCalculationSelector { AllowRoyalty = ThisCTCCalcOptions.RoyaltyAvailable, AllowCBC = ThisCTCCalcOptions.CBCAvailable, AllowWorkbook = true };
      return control.ShowDialog(this) != DialogResult.OK
        ? CalculationSelection.None
        : control.SelectedCalculations;
    }

    protected override string GetIndividualExportFileName() {
      // Underscores in the calculation type become spaces, so a type value "A_B" yields "<company>
      // - A B - <period description>.xlsx".
      return $"{ThisCompany.Name} - {ThisCalculationType.Value.Replace("_", " ")} - {ThisTaxPeriod.Description}.xlsx";
    }

    protected override string GetWorkbookExportFileName() {
      return $"{ThisCompany.Name} - Workbook - {ThisTaxPeriod.Description}.xlsx";
    }

    protected override string GetCombinedExportFileName() {
      return $"{ThisCompany.Name} - {ThisTaxPeriod.Description}.xlsx";
    }

    #endregion

    /// <summary>
    /// Returns false only when MaybeShow returns Cancel; any other result lets the caller continue.
    /// </summary>
    public bool CanShow(IWin32Window parent) {
      var dialog = new MissingExchangeRates {
                  CurrentCalculationType = ERCalculationSelection.CTCalcCompanyEl,

                  CurrentCalculationID = CurrentCalcHeaderID,
                  CurrentCompanyID = CurrentCompanyID};
      if(dialog.MaybeShow(parent) == DialogResult.Cancel)
        return false;
      return true;
    }

    /// <summary>
    /// returnCapexBreakdown is passed to the server as ReturnCapexBreakdown, and the Workbook entry
    /// read back from LocalData is stored in capexBreakdown.
    /// </summary>
    private void LoadLists(bool returnCapexBreakdown = false) {
      try {
        ParseReceivedXML(Utils.ServerPostCall<string>("CTC/GetCTXML", new Dictionary<string, object> {
          {
            "CalcHeaderID",
            CurrentCalcHeaderID},
          {
            "ShowFC",
            _showFC},
          {
            "LockInfo",
            LockInfo},
          {
            "Roles",
            Program.Roles},
          {
            "ReturnCapexBreakdown",
            returnCapexBreakdown}
        }));
      }
      catch(Exception exception) {
        // Lock override exceptions are passed up to the caller instead of being shown here.
        if(exception is LockOverrideException lockOverrideException) {
          throw lockOverrideException;
        }
        // Any other failure shows the message, closes this screen's window and sets CloseControl,
        // then returns before LocalData is read, so the fields keep their old values and Workflow
        // does not run.
        MessageBox.Show(exception.Message, "Data Setup Error:");
        Program.MainTCForm.CloseWindowByID(ScreenId);
        CloseControl = true;
        return;
      }
      // These assignments sit outside the try, so a missing lock or tax period, or a failed cast
      // below, propagates to the caller instead of closing the window.
      LockInfo.LockID = ThisLock.ID;
      CalculationID = ThisTaxPeriod.ID;
      Program.MainTCForm.ThisCalculation = ThisCalculation;
      ThisCTCCalcOptions = (CTCCalcOptions) LocalData["CalcOptions"];
      // Comment bindings are refreshed with the new options only after ThisCTCCalcOptions has been
      // replaced and CalculationID set to the tax period ID.
      CommentsController.RebindCalcOptions(CalculationID, ThisCTCCalcOptions);
      ThisLC = (Currency) LocalData["LocalCurrency"];
      ThisFC = (Currency) LocalData["FunctionalCurrency"];
      ThisICs = (List<CompanyIncomeCategory>) LocalData["CompanyIncomeCategories"];
      ThisFixedRebate = (FixedRebate) LocalData["FixedRebate"];
      ThisTaskHeader = (TaskHeader) LocalData["TaskHeader"];
      ThisTaskMessage = (TaskMessage) LocalData["TaskMessage"];
      ThisCBC = (CBC) LocalData["CBC"];
      ThisCBCGroup = (Group) LocalData["CBC Group"];
      capexBreakdown = (Workbook) LocalData["Workbook"];
      // Workflow runs last because it reads ThisCTCCalcOptions and Editable state taken from the
      // data just loaded.
      Workflow();
    }

    private void Workflow() {
      try {
        // Layout is suspended while dozens of items change and resumed in the finally block, so
        // the strip recovers even if a step throws.
        tsMain.SuspendLayout();
        // visibility
        btnUploadWorkbook.Visible = false;
        btnDownloadworkbook.Visible = false;
        glReconToolStripMenuItem.Enabled = ThisCTCCalcOptions.GLRAvailable;
        cbcToolStripMenuItem.Visible = ThisCTCCalcOptions.CBCAvailable;
        groupCBCToolStripMenuItem.Visible = ThisCTCCalcOptions.GroupCBCAvailable;
        trialBalanceToolStripMenuItem.Visible = ThisCTCCalcOptions.TBAvailable;
        royaltiesToolStripMenuItem.Visible = ThisCTCCalcOptions.RoyaltyAvailable;
        combinedRTCToolStripMenuItem.Visible = ThisCTCCalcOptions.RoyaltyAvailable;
        groupToolStripMenuItem.Enabled = ThisCTCCalcOptions.GroupsAvailable;
        txtState.Text = ThisCTCCalcOptions.State;
        btnAddNew.Visible = false;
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
        tssPrepare.Visible = false;
        btnSubmitReview.Visible = false;
        btnSubmitReview.Enabled = false;
        btnSubmitApproval.Visible = false;
        btnSubmitApproval.Enabled = false;
        tssReview.Visible = false;
        btnReviewComments.Visible = false;
        tssApprove.Visible = false;
        btnReviewed.Visible = false;
        btnReviewed.Enabled = false;
        btnApprove.Visible = false;
        btnApprove.Enabled = false;
        btnReject.Visible = false;
        btnReject.Enabled = false;
        tssTaxRate.Visible = false;
        btnChange.Visible = false;
        btnChange.Enabled = false;
        btnRate.Visible = false;
        btnRate.Enabled = false;
        btnIncomeCategories.Visible = false;
        btnIncomeCategories.Enabled = false;
        btnFC.Enabled = ThisCTCCalcOptions.AllowFC;
        tssClone.Visible = false;
        btnClone.Visible = false;
        btnClone.Enabled = false;
        tsbTryDeCalc.Visible = ThisCTCCalcOptions.IsDesignatedEntity;
        var finalised = new List<string> {
          "Approved",
          "Audited",
          "Locked",
          "Reviewed"
        };
        // The try-calc button is disabled once the state is in the finalised list, for example
        // "Reviewed" or "Locked", and enabled for states such as "New".
        tsbTryDeCalc.Enabled = !finalised.Contains(ThisCTCCalcOptions.State);
        // editability
        Editable = ThisCTCCalcOptions.Editable;
        var includeReviewStage = ThisCTCCalcOptions.IncludeReviewStage;
        if(Program.Roles.Contains("Preparer (Capture Only)")) {
          // With a review stage, a "New" or "Needs Adjustments" calculation shows Submit Review
          // and hides Submit Approval; without one, the same states show Submit Approval directly.
          btnSubmitReview.Visible = btnSubmitReview.Enabled = (includeReviewStage &&
                                                               (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments"));
          btnSubmitApproval.Visible = btnSubmitApproval.Enabled = (includeReviewStage && ThisCTCCalcOptions.State == "Reviewed") ||
                                                                  (!includeReviewStage && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments"));
          tssReview.Visible = true;
          if(Editable) {
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;
            if(ThisCTCCalcOptions.AllowReviewComments) {
              tssReview.Visible = true;
              btnReviewComments.Visible = true;
            }
          }
        }
        // These submit assignments overwrite rather than combine with the capture-only block, but
        // both use the same expressions, so the result is unchanged.
        if(Program.Roles.Contains("Preparer")) {
          btnSubmitReview.Visible = btnSubmitReview.Enabled = (includeReviewStage &&
                                                               (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments"));
          btnSubmitApproval.Visible = btnSubmitApproval.Enabled = (includeReviewStage && ThisCTCCalcOptions.State == "Reviewed") ||
                                                                  (!includeReviewStage && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments"));
          tssReview.Visible = true;
          // Only the full preparer gets row editing, tax rate, income category and clone controls;
          // the capture-only role gets comments and attachments.
          if(Editable) {
            btnAddNew.Visible = true;
            btnDelete.Visible = true;
            btnUp.Visible = true;
            btnDown.Visible = true;
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;
            tssTaxRate.Visible = true;
            btnChange.Visible = true;
            btnChange.Enabled = true;
            btnRate.Visible = true;
            btnRate.Enabled = true;
            btnIncomeCategories.Visible = true;
            btnIncomeCategories.Enabled = true;
            tssClone.Visible = true;
            btnClone.Visible = true;
            btnClone.Enabled = true;
            if(ThisCTCCalcOptions.AllowReviewComments) {
              tssReview.Visible = true;
              btnReviewComments.Visible = true;
            }
          }
        }
        if(Program.Roles.Contains("Reviewer")) {
          btnSubmitApproval.Visible = btnSubmitApproval.Enabled = (includeReviewStage && ThisCTCCalcOptions.State == "Reviewed") ||
                                                                  (!includeReviewStage && (ThisCTCCalcOptions.State == "New" || ThisCTCCalcOptions.State == "Needs Adjustments"));
          // Mark Reviewed is offered only while the state is "Review Requested".
          btnReviewed.Visible = btnReviewed.Enabled = ThisCTCCalcOptions.State == "Review Requested";
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
          tssApprove.Visible = true;
          // Reject is available to a reviewer both before and after the calculation has been
          // marked reviewed.
          btnReject.Visible = btnReject.Enabled = (ThisCTCCalcOptions.State == "Review Requested" || ThisCTCCalcOptions.State == "Reviewed");
          if(Editable) {
            btnAddNew.Visible = true;
            btnDelete.Visible = true; ;
            btnUp.Visible = true;
            btnDown.Visible = true;
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;
            tssTaxRate.Visible = true;
            btnChange.Visible = true;
            btnChange.Enabled = true;
            btnRate.Visible = true;
            btnRate.Enabled = true;
            btnIncomeCategories.Visible = true;
            btnIncomeCategories.Enabled = true;
            tssClone.Visible = true;
            btnClone.Visible = true;
            btnClone.Enabled = true;
          }
        }
        if(Program.Roles.Contains("Approver")) {
          tssApprove.Visible = true;
          btnApprove.Visible = btnApprove.Enabled = (ThisCTCCalcOptions.State == "Approval Requested" || ThisCTCCalcOptions.State == "Reviewed");
          // This overwrites the reviewer's Reject setting, so a user with both roles on a "Review
          // Requested" calculation ends with Reject hidden.
          btnReject.Visible = btnReject.Enabled = (ThisCTCCalcOptions.State == "Approval Requested" || ThisCTCCalcOptions.State == "Reviewed");
          // An editable approver also gets the review comment controls that an editable reviewer
          // gets unconditionally.
          if(Editable) {
            btnAddNew.Visible = true;
            btnDelete.Visible = true; ;
            btnUp.Visible = true;
            btnDown.Visible = true;
            btnAddComment.Visible = true;
            btnAttachFile.Visible = true;
            btnCalculationDocuments.Visible = true;
            tssPrepare.Visible = true;
            tssReview.Visible = true;
            btnReviewComments.Visible = true;
            tssApprove.Visible = true;
            tssTaxRate.Visible = true;
            btnChange.Visible = true;
            btnChange.Enabled = true;
            btnRate.Visible = true;
            btnRate.Enabled = true;
            btnIncomeCategories.Visible = true;
            btnIncomeCategories.Enabled = true;
            tssClone.Visible = true;
            btnClone.Visible = true;
            btnClone.Enabled = true;
          }
        }
        // the external reviewer can leave comments and submit approval
        if(Program.Roles.Contains("External Reviewer") && ThisCTCCalcOptions.State == "Approved") {
          btnAddComment.Visible = true;
          btnAttachFile.Visible = true;
          btnCalculationDocuments.Visible = true;
          tssReview.Visible = true;
          btnReviewComments.Visible = true;
          btnSubmitApproval.Visible = true;
          btnSubmitApproval.Enabled = true;
        }
        // rolling back hides all the add and delete stuff
        if(ThisCTCCalcOptions.RolledBack) {
          btnAddNew.Visible = false;
          btnDelete.Visible = false;
          btnUp.Visible = false;
          btnDown.Visible = false;
        }
      }
      finally {
        tsMain.ResumeLayout();
      }
    }

    private void PopulateGrid(bool doRedraw) {
      // After a full redraw the row-editing buttons are disabled, while their visibility from
      // Workflow is left as it is; without a redraw their enabled state is kept.
      DrawGrid(dgvCTC, doRedraw, false);
      if(doRedraw) {
        btnAddNew.Enabled = false;
        btnDelete.Enabled = false;
        btnUp.Enabled = false;
        btnDown.Enabled = false;
      }
      // Comment indicators are rebound for CalculationID, which LoadLists sets to the tax period
      // ID.
      CommentsController.RebindUIsForPeriod(CalculationID);
    }

    private void LaunchCommentDialog() {
      // The grid needs a current row whose Tag is a Row with a CalculationGroup value; otherwise
      // reading the row or its group throws.
      var row = dgvCTC.CurrentRow.Tag as Row;
      var dialog = new AccComments {
        CurrentCompanyID = CurrentCompanyID,
        CurrentTaxPeriodID = ThisTaxPeriod.ID,
        CurrentCalculationType = "CTC",
        CurrentCalculationGroupID = row.CalculationGroup.Value,
        CurrentCalculationItemID = row.CalculationItem};
      // The dialog is modal, so this returns only after the user closes the comments dialog.
      dialog.ShowDialog(this);
    }
  }
}
