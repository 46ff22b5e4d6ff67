/*
 * Lets the user move the end month of one tax period within its tax year. A caller first runs
 * PresetWizardChoices. It records the period and tax year and asks the server whether the
 * calculation is locked. When it is not locked, LoadCompanyTaxDetails and PopulateUnusedMonths
 * fill the combo box with month names. Picking a month makes EditValueChanged store that month's
 * last day in selectedDate, while SelectedIndexChanged blocks the period's current end month. The
 * Change button posts selectedDate to the server, broadcasts a refresh and closes the form.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using UnitsNet.Serialization.JsonNet;
using static RenveFen.Data.TaxCalcWizardDto;
using Exceptionless.DateTimeExtensions;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Extensions;

namespace RenveFen.Client.Forms.Wizards
{
    public partial class EditTaxPeriodDates : Client.Forms.Base.AutoCloseBaseForm
    {
        static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(EditTaxPeriodDates));

        public RenveFen.Data.TaxCalcWizardDto CompanyCalcdetails { get; set; }

        private Company preload_company = new Company();
        /// <summary>
        /// LoadCompanyTaxDetails replaces this with the tax year whose StartDate equals _TaxYear.
        /// Its StartDate and EndDate bound all the month arithmetic below.
        /// </summary>
        public TaxCalcWizardDto.TaxYearDto TaxYear = new TaxCalcWizardDto.TaxYearDto();
        /// <summary>
        /// End dates of periods that have calculations, added once per calculation, so a period
        /// with two calculations appears twice. PopulateUnusedMonths later adds the gap months as
        /// well.
        /// </summary>
        List<DateTime> Dateused = new List<DateTime>();

        DateTime startDateofTaxYear = DateTime.MinValue;
        DateTime EndDateofTaxYear = DateTime.MinValue;

        public int? NewCalculationCompanyID { get; private set; }

        public int? NewCalculationID { get; private set; }

        DateTime _lastUsedMonthDate = DateTime.MinValue;

        public int? taxPeriodId;

        /// <summary>
        /// Start date of the tax year. It picks the tax year in LoadCompanyTaxDetails by exact
        /// DateTime equality and fills the label texts.
        /// </summary>
        DateTime _TaxYear = DateTime.MinValue;
        const string LockedTaxPeriodMessageTemplate = "Current accrual calculation {0} to {1}. This calculation is locked and cannot be edited.";
        const string TaxPeriodStartMessageTemplate = "Current accrual calculation from the start of {0} to the end of";
        const string UpdateTaxPeriodMessageTemplate = "Update accrual calculation from the start of {0} to the end of";

        public EditTaxPeriodDates()
        {
            InitializeComponent();
        }

        private void EditTaxPeriodDates_Load(object sender, EventArgs e)
        {
            try
            {
                // The year-month mask, used as the display format, shows items as month and year,
                // overriding the designer's short date format.
                PeriodDateToBeSelected.Properties.Mask.EditMask = "y";
                PeriodDateToBeSelected.Properties.Mask.UseMaskAsDisplayFormat = true;
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace kept; the same pattern
                // recurs in every handler below and adds no handling.
                throw;
            }
        }

        /// <summary>
        /// Bounds of the period being edited. PresetWizardChoices must set them before
        /// PopulateUnusedMonths turns them into the months the period currently covers.
        /// </summary>
        DateTime periodStartDate = DateTime.MinValue;
        DateTime periodEndDate = DateTime.MaxValue;

        public void PresetWizardChoices(Company company, TaxPeriod taxPeriod, CurrentCalculation calculation, ProvTaxYear provTaxYear, TaxYear trYear)
        {
            try
            {
                this.preload_company = company;
                this.periodStartDate = taxPeriod.StartDate;
                this.periodEndDate = taxPeriod.EndDate;
                this.txtCompany.Text = company.Name;
                this.taxPeriodId = taxPeriod.ID;
                this._TaxYear = trYear.StartDate;
                this.CompanyCalcdetails = Utils.ServerPostCall<TaxCalcWizardDto>("Global/GetNewTaxCalcWizard");
                this.CompanyCalcdetails.GetAlltheTaxYear(company.ID);
                // The lock state is looked up for this tax period and the current user. A locked
                // calculation only shows its dates: both editors are disabled and Cancel reads Ok,
                // so the dialog can just be closed.
                var lockState = Utils.ServerPostCall<CalculationEditableState>("Global/GetCalculationLockState", new Dictionary<string, object> { { "TaxPeriodID", taxPeriod.ID }, { "UserID", Program.CurrentUser.ID } });

                if (lockState.LockedByState)
                {
                    Currentperioddates.Text = string.Format(LockedTaxPeriodMessageTemplate, _TaxYear.ToString("MMMM yyyy"), periodEndDate.ToString("MMMM yyyy"));
                    PeriodDateToBeSelected.Enabled = false;
                    btnChangeTaxPeriodDate.Enabled = false;
                    btnCancel.Text = "Ok";
                }
                else
                {
                    PeriodDateToBeSelected.Enabled = true;
                    btnChangeTaxPeriodDate.Enabled = true;
                    LoadCompanyTaxDetails(company.ID);
                }

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public void LoadCompanyTaxDetails(int companyID)
        {
            try
            {
                // First throws InvalidOperationException when no tax year of the company starts
                // exactly at _TaxYear.
                TaxYear = CompanyCalcdetails.GetAlltheTaxYear(companyID).Where(x => x.StartDate == _TaxYear).First();
                this.Dateused = new List<DateTime>();
                this.startDateofTaxYear = TaxYear.StartDate;
                this.EndDateofTaxYear = TaxYear.EndDate;
                foreach (var period in TaxYear.TaxPeriods)
                {

                    foreach (var calculation in period.Calculations)
                    {
                        Dateused.Add(period.EndDate);
                    }
                }

                Currentperioddates.Text = string.Format(TaxPeriodStartMessageTemplate, _TaxYear.ToString("MMMM yyyy"));
                txtDate.Text = periodEndDate.ToString("MMMM yyyy");
                lblPeriodDate.Text = string.Format(UpdateTaxPeriodMessageTemplate, _TaxYear.ToString("MMMM yyyy"));

                PopulateUnusedMonths();
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        private void PopulateUnusedMonths()
        {
            try
            {
                PeriodDateToBeSelected.Properties.Items.Clear();
                var monthsInFinancialYear = GetMonthsInFinancialYear(startDateofTaxYear);

                var usedMonthNumbers = Dateused
                    .Select(date => GetFinancialYearMonthIndex(date))
                    .ToList();

                // With no used dates the maximum is 0, so no gap months are added.
                var maxUsedMonthNumber = usedMonthNumbers.Any() ? usedMonthNumbers.Max() : 0;

                if (maxUsedMonthNumber > 0)
                {
                    // Every month from the tax year start up to the latest used month counts as
                    // used, even if no calculation ends there. Example: for April 2023 to March
                    // 2024, a calculation ending June 2023 has index 3, so April and May are added
                    // and June is already present.
                    for (int i = 0; i < maxUsedMonthNumber; i++)
                    {
                        var monthDate = startDateofTaxYear.AddMonths(i);
                        if (!Dateused.Any(dt => dt.Year == monthDate.Year && dt.Month == monthDate.Month))
                        {
                            Dateused.Add(monthDate);
                        }
                    }
                }

                _lastUsedMonthDate = Dateused.Count > 0 ? Dateused.OrderByDescending(dt => dt).FirstOrDefault() : startDateofTaxYear;
                var usedMonthNumbersAfterUpdate = Dateused
                    .Select(date => GetFinancialYearMonthIndex(date))
                    .ToList();

                // Keeps the tax year months whose 1-based index is unused; in the example these
                // are July 2023 through March 2024.
                var availableMonthsAfterUpdate = monthsInFinancialYear
                    .Where((month, index) =>
                    {
                        var monthNumber = GetFinancialYearMonthIndex(startDateofTaxYear.AddMonths(index));
                        return !usedMonthNumbersAfterUpdate.Contains(monthNumber);
                    })
                    .ToList();

                // Months the edited period covers, inclusive: April to June 2023 gives (6 - 4 + 1)
                // + 12 * 0 = 3 dates. They come first, so the period's own months stay selectable
                // even though they count as used.
                var monthsSequentially = Enumerable.Range(0, ((periodEndDate.Month - periodStartDate.Month + 1) + (12 * (periodEndDate.Year - periodStartDate.Year))))
                .Select(offset => periodStartDate.AddMonths(offset))
                .ToList();
                monthsSequentially.AddRange(availableMonthsAfterUpdate);
                // Distinct drops only identical DateTime values. Period months keep
                // periodStartDate's day, and available months keep the tax year start's day.
                monthsSequentially = monthsSequentially.Distinct().ToList();

                if (monthsSequentially .Count > 0)
                {

                    this.PeriodDateToBeSelected.Properties.Items.AddRange(monthsSequentially.Select(date => date.ToString("MMMM yyyy")).ToArray());
                    // Setting index 0 raises SelectedIndexChanged before disabledItems is assigned
                    // below, so that first check uses whatever list an earlier load left.
                    PeriodDateToBeSelected.SelectedIndex = 0;
                    if (PeriodDateToBeSelected.Properties.Items.Contains(periodEndDate.ToString("MMMM yyyy")))
                    {
                        // The period's current end month is blocked, so picking it disables
                        // Change.
                        disabledItems = new List<string> { periodEndDate.ToString("MMMM yyyy") };
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns the 1-based position of a date's month in the tax year. For April 2023 to March
        /// 2024 the count is 12 + 3 - 4 + 1 = 12, and June 2023 gives (0 * 12 + 2) % 12 + 1 = 3.
        /// </summary>
        private int GetFinancialYearMonthIndex(DateTime date)
        {
         
            try
            {
                var financialYearMonthCount = ((EndDateofTaxYear.Year - startDateofTaxYear.Year) * 12) +
                                    EndDateofTaxYear.Month - startDateofTaxYear.Month + 1;
                // C# remainder keeps the sign, so a month before the tax year start gives 0 or
                // less, e.g. March 2023 gives -1 % 12 + 1 = 0. A count of zero throws
                // DivideByZeroException.
                var monthNumber = (((date.Year - startDateofTaxYear.Year) * 12 + (date.Month - startDateofTaxYear.Month)) % financialYearMonthCount) + 1;
                return monthNumber;
            }
            catch (Exception ex)
            {
                throw;
            }

        }


        /// <summary>
        /// Returns one date per month from startDate's month to the tax year's end month inclusive,
        /// so April 2023 to March 2024 gives 12 dates. If the end is before startDate the list is
        /// empty.
        /// </summary>
        private List<DateTime> GetMonthsInFinancialYear(DateTime startDate)
        {
            try
            {
                var monthsInFinancialYear = new List<DateTime>();

                for (int i = 0; i <= ((EndDateofTaxYear.Year - startDate.Year) * 12) +
                    EndDateofTaxYear.Month - startDate.Month; i++)
                {
                    var monthDate = startDate.AddMonths(i);
                    monthsInFinancialYear.Add(monthDate);
                }
                return monthsInFinancialYear;
            }
            catch (Exception ex)
            {
                throw;
            }


        }

        private void btnChangeTaxPeriodDate_Click(object sender, EventArgs e)
        {
            try
            {
  

                // Lock info for this company under the CalcWiz key travels with the update
                // request.
                var lockInfo = Utils.CreateLockInfo(
                        Guid.Empty, "Company", (long)preload_company.ID, "CalcWiz", true);


                // Description is selectedDate as month and year, and EndDate is the value
                // EditValueChanged set. If no month was ever parsed, it is still
                // DateTime.MinValue.
                Utils.ServerPostCall<string>("Company/UpdateTaxPeriod", new Dictionary<string, object>
                {
                    { "TaxPeriodID", taxPeriodId},
                    { "Description", selectedDate.ToString("MMMM yyyy") },
                    { "EndDate", this.selectedDate },
                    { "LockInfo", lockInfo }
                });

                // Open views get the TAX-PERIOD-CHANGED refresh before the form closes. An
                // exception from either server call skips Close.
                Program.DoRefresh(new RefreshData("TaxCalculationWizard-EditDetails") {
                        {"TAX-PERIOD-CHANGED" }
                    });

            }
            catch (Exception ex)
            {
                throw;
            }
             
            this.Close();
        }

        DateTime selectedDate = DateTime.MinValue;
        private void PeriodDateToBeSelected_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                var comboBox = sender as ComboBoxEdit;
                if (comboBox != null && comboBox.EditValue != null)
                {

                    // TryParse reads the month-and-year item text with the current culture. On
                    // failure it sets selectedDate to DateTime.MinValue.
                    if (DateTime.TryParse(comboBox.EditValue.ToString(), out selectedDate))
                    {
                        // Moves to the month's last day at midnight: "June 2023" parses as 1 June
                        // 2023 and becomes 30 June 2023.
                        selectedDate  = selectedDate.EndOfMonth().Date; 
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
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

        List<string> disabledItems = new List<string>();
        private void PeriodDateToBeSelected_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                // Enabled is reset first, so leaving a blocked month re-enables Change. Choosing
                // the blocked month disables it and clears the selection, which raises this
                // handler again with a null item.
                btnChangeTaxPeriodDate.Enabled = true;

                if (disabledItems.Contains(PeriodDateToBeSelected.SelectedItem?.ToString()))
                {
                    btnChangeTaxPeriodDate.Enabled = false;
                    PeriodDateToBeSelected.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void groupControl1_Paint(object sender, PaintEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void groupControl2_Paint(object sender, PaintEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
