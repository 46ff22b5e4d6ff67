/*
 * Menu click handlers that open related views through Program.MainTCForm for the calculation this
 * control shows. Each handler reads the control's current state when clicked (company ID, tax
 * period or calculation ID, and lock ID) and passes it to a matching Show method on the main form,
 * so the opened view uses the same company, period and lock. Any exception, including one raised
 * while reading that state, goes to Program.HandleError instead of leaving the handler. The two
 * group handlers pass the company groups and a date range instead of a single tax period ID.
 */
using System;
using RenveFen.Client.UserControls.Base;
using RenveFen.Logic;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        #region EVENTS

        private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The property reads sit inside the try, so a null ThisTaxPeriod, ThisCalculation or
            // ThisLock is reported through Program.HandleError like any failure from ShowDTC
            // itself.
            try
            {
                // Only this call also forwards ThisCalculation.OpeningBalancesEntered, so the
                // opened view learns whether opening balances have been entered for this
                // calculation.
                Program.MainTCForm.ShowDTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisCalculation.OpeningBalancesEntered,
                    ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void rtcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRTC(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void itlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The itl menu item is wired to ShowCTL, with the same three arguments as the
                // neighbouring handlers.
                Program.MainTCForm.ShowCTL(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other single-company handlers, this one passes CalculationID where
                // the others pass ThisTaxPeriod.ID, so ShowRTL is keyed to the calculation rather
                // than the tax period.
                Program.MainTCForm.ShowRTL(CurrentCompanyID, CalculationID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void reconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowRecon(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowGLR(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void journalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowJournal(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowWorkbook(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void cbcToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowCBC(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDDT(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void incomeStatementToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            try
            {
                Program.MainTCForm.ShowDISBS(CurrentCompanyID, ThisTaxPeriod.ID, ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }


        private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The range runs from the start of the tax year to the end of the current tax
                // period, and .Date drops any time part from both ends, so a period ending at
                // 17:30 on its last day is passed as midnight of that day.
                Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups,  ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date,
                    ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void groupISToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Takes the same group list and tax-year-start to period-end range as the group
                // deferred tax handler above, but routes them to ShowGroupDISBS.
                Program.MainTCForm.ShowGroupDISBS(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date,
                    ThisLock.ID);
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #endregion
    }
}
