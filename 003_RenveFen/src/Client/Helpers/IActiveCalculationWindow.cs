/*
 * Exposes the company, calculation, tax period and tax year values, lock Guid and groups of a
 * calculation window; as an IWin32Window it can also act as a dialog owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Data;

namespace RenveFen.Client.Helpers
{
    public interface IActiveCalculationWindow : IWin32Window
    {
        int CompanyId { get; }
        int CurrentCalculationHeaderId { get; }
        int CurrentTaxPeriodId { get; }
        DateTime TaxPeriodStartDate { get; }
        Guid LockId { get; }
        List<Group> CompanyGroups { get; }
        DateTime TaxYearStartDate { get; }
        DateTime TaxYearEndDate { get; }

        /// <summary>
        /// Like every member here, these ids are read-only.
        /// </summary>
        int DDTId { get; }
        int DISBSId { get; }
        int GLRId { get; }
        int CTLId { get; }
        int CalculationId { get; }
        bool OpeningBalancesEntered { get; }

    }
}
