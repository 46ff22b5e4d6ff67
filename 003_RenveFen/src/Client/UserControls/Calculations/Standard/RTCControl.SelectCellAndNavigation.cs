/*
 * Finds and selects one cell in the dgvRTC grid by item ID and cell-type text, and handles menu
 * clicks that open related views through Program.MainTCForm. SelectCell pauses grid redrawing,
 * clears the current selection, then scans row by row for the first cell whose CellTag matches,
 * selects it and scrolls to it. Each menu handler passes IDs from this control's state (company,
 * calculation, lock) to a Show method. Any exception is passed to Program.HandleError at medium
 * severity, so errors never leave the click event.
 */
using System;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
  public partial class RTCControl : MappableControl
  {
    private void SelectCell(long itemID, string qualifier)
    {
      // If a redraw is already under way the call does nothing, so this method never nests
      // BeginRedraw/EndRedraw pairs.
      if (dgvRTC.Redrawing)
      return;

      dgvRTC.BeginRedraw();
      // The finally block runs EndRedraw on every exit: the early return on a match, a scan with
      // no match, or an exception.
      try
      {
        if (String.IsNullOrEmpty(qualifier)) 
        {
          // A null or empty qualifier becomes "Input", so callers that pass only an item ID reach
          // that cell type.
          qualifier = "Input";
        }
        // The selection is cleared before the search, so if nothing matches the grid is left with
        // no cell selected, while CurrentCell stays as it was.
        foreach (DataGridViewCell cell in dgvRTC.SelectedCells)
        {
          cell.Selected = false;
        }
        // The scan runs row by row, left to right, and stops at the first match. Later cells with
        // the same item ID and type are never reached.
        for (int i = 0; i < dgvRTC.Rows.Count; i++)
        {
          for (int j = 0; j < dgvRTC.Columns.Count; j++)
          {
            DataGridViewCell cell = dgvRTC.Rows[i].Cells[j];
            if (cell != null && cell.Tag != null)
            {
              CellTag ct = (cell.Tag as CellTag);
              CellType ctype = ct.CellType;
              // The type is compared by its ToString text with ordinal, case-sensitive ==. The
              // default qualifier "Input" matches only a type whose text is exactly "Input".
              if (ctype.ToString() == qualifier && ct.ItemID == itemID)
              {
                cell.Selected = true;
                dgvRTC.CurrentCell = cell;
                // Setting FirstDisplayedCell scrolls the grid so the matched cell is the first one
                // shown.
                dgvRTC.FirstDisplayedCell = cell;
                return;
              }
            }
          }
        }
      }
      finally
      {
        dgvRTC.EndRedraw();
      }
    }

    private void ctcToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // Unlike the other handlers, this one passes ThisCalculation.ID instead of CalculationID
        // and passes no lock ID.
        Program.MainTCForm.ShowCTC(CurrentCompanyID, ThisCalculation.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void dtcToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // This is the only handler that also passes whether opening balances have been entered.
        Program.MainTCForm.ShowDTC(CurrentCompanyID, CalculationID, ThisCalculation.OpeningBalancesEntered, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void itlToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // This calls ShowCTL with the same company, calculation and lock arguments as the handlers
        // that follow.
        Program.MainTCForm.ShowCTL(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void rtlToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowRTL(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void reconToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowRecon(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void glReconToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowGLR(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void journalToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowJournal(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void trialBalanceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowTrialBalance(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void workbookToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowWorkbook(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void cbcToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowCBC(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void deferredTaxToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Program.MainTCForm.ShowDDT(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void incomeStatementToolStripMenuItem_Click_1(object sender, EventArgs e)
    {
      try
      {
        // This handler opens the view through ShowDISBS.
        Program.MainTCForm.ShowDISBS(CurrentCompanyID, CalculationID, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }

    private void groupDTToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        // It passes the company groups and a date range from the tax year's start to the tax
        // period's end. .Date drops the time of day from both ends.
        Program.MainTCForm.ShowGroupDDT(CurrentCompanyID, ThisCompanyGroups, ThisTaxYear.StartDate.Date, ThisTaxPeriod.EndDate.Date, ThisLock.ID, false);
      }
      catch (Exception ex)
      {
        Program.HandleError(ex, Program.Severity.Medium, (Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>) null);
      }
    }
  }
}
