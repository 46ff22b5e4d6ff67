/*
 * Handles the overview grid's right-click menu, the start and end year combo boxes, and lookup of
 * the tax year that contains a company's tax period. Menu handlers act only while _rightClickTag
 * is set: they either switch the quick view through SetQuickViewProps or open a delete dialog and
 * call DoRefresh after a successful delete. Both year combos go through ValidateDatesSelection,
 * which keeps the start year no later than the end year and stores the range in _displayYearStart
 * and _displayYearEnd. GetTaxYearDescription searches _taxYears for the company and falls back to
 * the period's start year.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reactive;
using System.Reactive.Linq;


using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Core.Files;
using RenveFen.Logic.Core.Base;

using RenveFen.Logic.Core.Calculations;
using RenveFen.Data.Calculations;

using RenveFen.Logic.Core.Templates;

using RenveFen.Data.ImportedTrails;
using RenveFen.Logic.Core.ImportedTrails;


using RenveFen.Data.TransferPricings;
using RenveFen.Logic.Core.TransferPricings;

using RenveFen.UserControls.Base;
using RenveFen.Forms.Dialogs.Calculations;
using RenveFen.Utilities;
using RenveFen.Logic.Core.Users;
using RenveFen.Data.Users;
using RenveFen.Logic.Core.Companies;
using RenveFen.Data.Companies;
using RenveFen.Logic.Core.Blobs;
using RenveFen.Logic.Core.BlobExports;
using RenveFen.Logic.Core.CountryByCbs;
using RenveFen.Logic.Core.CountryByCbsEntities;
using RenveFen.Logic.Core.Entities;
using RenveFen.Logic.Core.EntityShareOwners;
using RenveFen.Forms.SpecialForms;
using RenveFen.Data.Views;
using RenveFen.Logic.Core.Relationships;
using RenveFen.Data.Relationships;
using RenveFen.Logic.Core.DisclosedTransactions;
using RenveFen.Data.DisclosedTransactions;
using RenveFen.Logic.Core.FormCoreAdapter;
using RenveFen.Forms.Dialogs.LinkedCalculations;
using RenveFen.Logic.Core.LinkedCalculations;
using RenveFen.Data.LinkedCalculations;
using RenveFen.Logic.Core.PartnerShares;
using RenveFen.Data.PartnerShares;
using RenveFen.Logic.Core.RelationshipDistributionPolicies;
using RenveFen.Logic.Core.RelationshipContributionPolicies;
using RenveFen.Logic.Core.PartnershipInterests;
using RenveFen.Data.PartnershipInterests;
using RenveFen.UserControls.LinkedCalculations;
using RenveFen.Logic.Core.Modules;

namespace RenveFen.UserControls.Calculations
{
public partial class OverviewControl : RefreshControl, IMessageFilter
{
   void gOverview_RangePaint(SourceGrid.GridVirtual sender,
      SourceGrid.RangePaintEventArgs e)
   {
   }

   #region Event Handlers

   void combinedRTCToolStripMenuItem_Click(object sender, EventArgs e)
   {
      // Each quick-view command needs a right-clicked cell and does nothing when none is recorded.
      if(_rightClickTag != null)
         SetQuickViewProps("group>RTC");
   }

   private void rTLToolStripMenuItem_Click_1(object sender, EventArgs e)
   {
      if(_rightClickTag != null)
         SetQuickViewProps("RTL");
   }

   private void rTCToolStripMenuItem_Click_1(object sender, EventArgs e)
   {
      if(_rightClickTag != null)
         SetQuickViewProps("RTC");
   }

   private void bntRefreshOverview_Click(object sender, EventArgs e)
   {
      DoRefresh();
   }

   void ValidateDatesSelection()
   {
      // Setting cmbStartYear.SelectedItem below raises SelectedIndexChanged and calls this method
      // again, so the flag makes that nested call return at once.
      if(_checkingDates)
         return;
      _checkingDates = true;
      int oldStartYear = Convert.ToInt32(cmbStartYear.SelectedItem);
      int oldToYear = Convert.ToInt32(cmbToYear.SelectedItem);
      // The start year is pulled down to the end year and the end year is never changed. For
      // example, start 2021 and end 2019 become 2019–2019.
      if(oldStartYear > oldToYear)
         { oldStartYear = oldToYear; cmbStartYear.SelectedItem = oldStartYear.ToString(); }
      _displayYearStart = oldStartYear;
      _displayYearEnd = oldToYear;
      _checkingDates = false;
   }

   private void cmbStartYear_SelectedIndexChanged(object sender, EventArgs e)
   {
      ValidateDatesSelection();
   }

   private void cmbToYear_SelectedIndexChanged(object sender, EventArgs e)
   {
      ValidateDatesSelection();
   }

   private void gOverview_LocationChanged(object sender, EventArgs e)
   {
   }

   private void gOverview_RegionChanged(object sender, EventArgs e)
   {
   }
   #endregion Event Handlers

   #region Properties

   TaxYear GetTaxYearFromPeriod(TaxPeriod taxPeriod, int CompanyID)
   {
      // The first tax year whose dates fully contain the period wins, with inclusive bounds. For
      // example, a period from 1 April to 30 June matches a year from 1 January to 31 December.
      foreach(TaxYear taxYear in _taxYears[CompanyID])
      {
         if(taxPeriod.StartDate >= taxYear.StartDate && taxPeriod.EndDate <= taxYear.EndDate)
            return(taxYear);
      }

      // Null is returned when no tax year contains the whole period, including a period that
      // straddles two years.
      return(null);
   }

   public string GetTaxYearDescription(TaxPeriod taxPeriod, int CompanyID)
   {
      // A missing period gives an empty description, so the delete dialog can be filled before the
      // period is checked.
      if(taxPeriod == null)
         return("");

      TaxYear ty = GetTaxYearFromPeriod(taxPeriod, CompanyID);
      // With no matching tax year the period's start year is used, so a period starting in 2020 is
      // described as "2020".
      if(ty == null)
         return(taxPeriod.StartDate.ToString("yyyy"));

      return(ty.Description);
   }
   #endregion Properties

   #region Helper Methods

   private void deleteCalculationToolStripMenuItem_Click(object sender, EventArgs e)
   {
      if(_rightClickTag != null)
      {
         DeleteTaxPeriod form = new DeleteTaxPeriod
            {
               CalculationID = _rightClickTag.Calculation.ID,
               CompanyName = _rightClickTag.Company.Name,
               TaxYearName = GetTaxYearDescription(_rightClickTag.TaxPeriod, _rightClickTag.Company.ID),
            };

         // Without a tax period the form is built but never shown, and nothing is deleted.
         if(_rightClickTag.TaxPeriod == null)
            return;
         form.PeriodName = _rightClickTag.TaxPeriod.Description;
         form.TaxPeriodID = _rightClickTag.TaxPeriod.ID;
         form.Init();
         form.ShowDialog();
         // The grid is refreshed only after a confirmed delete, so cancelling leaves the view
         // unchanged.
         if(form.DeleteSuccessful)
            DoRefresh();
      }
   }
   #endregion Helper Methods

   protected override void Dispose(bool disposing)
   {
      // Designer components are released only on an explicit dispose, not during finalization.
      if(disposing && (components != null))
         components.Dispose();
      base.Dispose(disposing);
   }
}

}
