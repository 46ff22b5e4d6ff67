/*
 * Shows a DevExpress dialog where the user picks a group, a company and a month, then creates a
 * new accrual calculation period on the server. When the current tax year has no free months left,
 * it first creates a new tax year. In normal use the Load handler fetches the wizard data for the
 * current user and fills the group combo. Choosing a group fills the company combo, and choosing a
 * company loads its latest complete tax year and periods, from which PopulateUnusedMonths builds
 * the months still open. A caller can instead call CreateNewTaxPeriod before showing the form to
 * fix the company, year and month; PreSelectedWindow routes only the first fill through that data.
 * The Create button validates the choice, posts AddTaxYear and/or CreateCalculations, refreshes,
 * and returns NewCalculationID and NewCalculationCompanyID with an OK or Cancel result.
 */
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Utilities.WaitOperations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Exceptionless.DateTimeExtensions;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Wizards
{
    public class NewTaxCalculationWizard : XtraForm
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(NewTaxCalculationWizard));

        public NewTaxCalculationWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Server data for the wizard: companies, groups, company-group links, tax periods, the
        /// current Period and calculation state. In normal use it comes from
        /// Global/GetNewTaxCalcWizard for the current user. When CreateNewTaxPeriod runs first it
        /// comes from Global/GetNewTaxCalcTaxPeriod for one company and year, and the Load handler
        /// keeps it.
        /// </summary>
        public TaxCalcWizardDto CompanyCalcdetails
        {
            get;
            set;
        }

        List<TaxCalcWizardDto.CompanyDto> companies = new List<TaxCalcWizardDto.CompanyDto>();
        /// <summary>
        /// Tax year the new period goes into. Its TaxRate is copied onto each new TaxPeriod, and
        /// its StartDate and EndDate bound the checks in btnCreateTaxPeriod_Click. It is replaced
        /// on each company change outside the preselected path.
        /// </summary>
        public TaxCalcWizardDto.TaxYearDto TaxYear = new TaxCalcWizardDto.TaxYearDto();
        /// <summary>
        /// Company passed to CreateNewTaxPeriod. When set, LoadAllCompanies selects the entry with
        /// the same ID and leaves the combo unselected if that ID is absent; when null, the first
        /// company is selected.
        /// </summary>
        Company pre_SelectedCompany;
        /// <summary>
        /// ID of the company chosen in the company combo; it is sent with each server call and lock
        /// descriptor in btnCreateTaxPeriod_Click.
        /// </summary>
        int companyID;
        /// <summary>
        /// ID of the tax year passed to Calculation/CreateCalculations; it is overwritten with the
        /// ID returned by Manager/AddTaxYear when a new year is created first.
        /// </summary>
        int TaxYearId;
        /// <summary>
        /// Set by PopulateUnusedMonths when every month of the tax year is taken. The Create button
        /// then adds a new tax year before creating the calculation and skips the range checks.
        /// </summary>
        bool CreateTaxYear = false;
        /// <summary>
        /// True only between CreateNewTaxPeriod and the end of the first PopulateUnusedMonths run.
        /// While true, the handlers use the caller's company, year and periods instead of fetching
        /// or filtering them.
        /// </summary>
        bool PreSelectedWindow;
        /// <summary>
        /// Month chosen in the month combo, parsed back from its 'MMMM yyyy' text, so it holds the
        /// first day of that month, for example 1 July 2023.
        /// </summary>
        DateTime selectedDate = DateTime.MinValue;
        /// <summary>
        /// Results for the caller after the dialog closes: the new calculation header ID and its
        /// company, or a null ID when creation failed.
        /// </summary>
        public int? NewCalculationID { get; private set; }
        public int? NewCalculationCompanyID { get; private set; }
        /// <summary>
        /// End dates of the selected year's existing periods. PopulateUnusedMonths also adds filler
        /// dates for earlier months, so gaps before the latest period count as used.
        /// </summary>
        List<DateTime> Dateused = new List<DateTime>();
        /// <summary>
        /// Optional callback from CreateNewTaxPeriod; when set, it runs instead of
        /// Program.DoRefresh after a Create.
        /// </summary>
        Action _customRefresh;
        /// <summary>
        /// First and last day of the tax year being filled; each month index and month list in this
        /// class is measured from startDateofTaxYear up to endDateofTaxYear.
        /// </summary>
        DateTime startDateofTaxYear = DateTime.MinValue;
        DateTime startDateofTaxPreriod = DateTime.MinValue;
        DateTime endDateofTaxYear = DateTime.MinValue;
        /// <summary>
        /// Companies shown under the 'All' group, kept so that LoadList can pick a group's members
        /// from them without another server call.
        /// </summary>
        List<TaxCalcWizardDto.CompanyDto> CompaniesToLoad = new List<TaxCalcWizardDto.CompanyDto>();
        /// <summary>
        /// Last day of each month of the tax year that no period covers yet, in year order.
        /// </summary>
        List<DateTime> unusedMonths = new List<DateTime>();
        /// <summary>
        /// Day before the next period starts. The new period's StartDate is this plus one day, and
        /// a new tax year, when needed, runs from that day for twelve months.
        /// </summary>
        DateTime lastUsedMonthDate = DateTime.MinValue;


        bool isLoaded;

        /// <summary>
        /// Set once the wizard data has been fetched for the current user, so the Load handler and
        /// company changes do not fetch it again.
        /// </summary>
        bool isAllCompaniesLoaded;

        /// <summary>
        /// Fills the company combo. Outside the preselected path it sends every company from
        /// CompanyCalcdetails to Global/GetCompanyWithLockState and shows the list returned; in the
        /// preselected path it shows CompanyCalcdetails.Companies as they are. An empty list leaves
        /// the combo empty with nothing selected.
        /// </summary>
        public void LoadAllCompanies()
        {   
            CompaniesToLoad = new List<TaxCalcWizardDto.CompanyDto>();

            if (!PreSelectedWindow)
            {
                List<TaxCalcWizardDto.CompanyDto> companies = CompanyCalcdetails.GetAllCompanies();
                CompaniesToLoad = Utils.ServerPostCall<List<TaxCalcWizardDto.CompanyDto>>("Global/GetCompanyWithLockState", new Dictionary<string, object>
                {
                    { "Companies", companies }
                });
            }
            else
            {
                CompaniesToLoad = CompanyCalcdetails.Companies;
            }




            companies = new List<TaxCalcWizardDto.CompanyDto>();

  
            // clear existing items in the ComboBox
            cmbCompanies.Properties.Items.Clear();
            cmbCompanies.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;

            // Add the companies to the combo box Items property

            

            cmbCompanies.Properties.Items.AddRange(CompaniesToLoad);


            if (CompaniesToLoad.Count > 0)
            {
                if (pre_SelectedCompany != null)
                {
                    // select the current company and financial year at startup
                    int index = CompaniesToLoad.FindIndex(x => x.CompanyId == pre_SelectedCompany.ID);
                    if (index >= 0) // make sure the selected company is in the list of companies to select
                    {
                        // When this changes the edit value it raises
                        // cmbCompanies_EditValueChanged, which loads that company's tax year and
                        // months.
                        cmbCompanies.SelectedIndex = index;
                    }
                }
                else // use the first item by default
                {
                    cmbCompanies.SelectedIndex = 0;
                }
            }
        }

        // create a method to load all groups associated with the company
        public void LoadAllGroups()
        {           
            // Fills the group combo with an 'All' entry followed by every group from
            // CompanyCalcdetails, then selects 'All'.
            List<TaxCalcWizardDto.Group> listOfGroups = new List<TaxCalcWizardDto.Group>();


            // clear existing items in the CheckCombobox
            checkcmbGroups.Properties.Items.Clear();
            checkcmbGroups.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;

            // get all groups
            var listOfAllGroups= CompanyCalcdetails.GetAllGroups();
            // GroupId 0 is the marker that checkcmbGroups_EditValueChanged treats as 'show every
            // company'; real group IDs come from the server records.
            listOfGroups.Add(new TaxCalcWizardDto.Group() { GroupId = 0, GroupName = "All" });
            foreach (var company in listOfAllGroups)
            {
                listOfGroups.Add(new TaxCalcWizardDto.Group() { GroupId = company.ID, GroupName = company.Name });

            }

            // Add the groups to the check combo box Items property
            checkcmbGroups.Properties.Items.AddRange(listOfGroups);

            if (listOfGroups.Count > 0)
            {
                // Selecting 'All' starts the chain: group change, LoadAllCompanies, company
                // change, LoadCompanyTaxDetails, PopulateUnusedMonths, so the form opens with a
                // company and month chosen. The list always holds at least the 'All' entry, so
                // this branch always runs.
                checkcmbGroups.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Shows only the companies of one group. Each CompanyGroups record is matched by ID
        /// against CompaniesToLoad, the list from the last LoadAllCompanies call, and records with
        /// no match are dropped; the copies carry just the ID and name. When no member matches, the
        /// user is told and the whole form closes.
        /// </summary>
        public void LoadList(List<CompanyGroups> CompanyGroupRecords)
        {

            cmbCompanies.Properties.Items.Clear();
            List<TaxCalcWizardDto.CompanyDto> listOfCompanyGroup = new List<TaxCalcWizardDto.CompanyDto>();
            foreach (var company in CompanyGroupRecords)
            {
                var companies = CompaniesToLoad.Where(x => x.CompanyId == company.ID).FirstOrDefault();
                if (companies != null)
                {
                    listOfCompanyGroup.Add(new TaxCalcWizardDto.CompanyDto
                    {
                        CompanyId = companies.CompanyId,
                        CompanyName = companies.CompanyName
                    });
                }
            }

            if (listOfCompanyGroup.Count > 0)
            {
                // Add the companies to the combo box Items property
                cmbCompanies.Properties.Items.AddRange(listOfCompanyGroup);
            }
            else
            {
                // Show a message box to the user indicating that the selected group does not have any companies
                XtraMessageBox.Show("The selected group do not have any companies.", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                // Close the form
                this.Close();
            }

            if (listOfCompanyGroup.Count > 0)
            {
                // Select the first company
                cmbCompanies.SelectedIndex = 0;
            }
        }



        /// <summary>
        /// Loads the periods of the company's tax year into Dateused and rebuilds the month list.
        /// Outside the preselected path it takes the latest complete tax year from
        /// CompanyCalcdetails, sets the year bounds and TaxYearId from it, and keeps only that
        /// year's periods. In the preselected path the bounds were set by CreateNewTaxPeriod and
        /// every period in ListOfPeriod is used. The parameter hides the companyID field.
        /// </summary>
        public void LoadCompanyTaxDetails(int companyID)
        {
           
            //company Id is mapped to ID not CompanyID
            UnsedfananciallyMonths.Enabled = true;
            List<TaxPeriod> listOfTaxPeriod = new List<TaxPeriod>();
            Dateused = new List<DateTime>();

            if (!PreSelectedWindow)
            {
                TaxYear = CompanyCalcdetails.GetLatestCompleteTaxYear(companyID);


                startDateofTaxYear = TaxYear.StartDate;
                endDateofTaxYear = TaxYear.EndDate;
                TaxYearId = TaxYear.YearId;

                listOfTaxPeriod = CompanyCalcdetails.ListOfPeriod.Where(x => x.TaxYearID == TaxYear.YearId).ToList();

            }
            else
            {
                listOfTaxPeriod = CompanyCalcdetails.ListOfPeriod;

            }

            if (listOfTaxPeriod.Count > 0)
            {
                foreach (var item in listOfTaxPeriod)
                {
                    // Only end dates matter: PopulateUnusedMonths turns each into a month index,
                    // so a period ending 30 June in a year starting in April marks month 3 as
                    // used.
                    Dateused.Add(item.EndDate);
                }
            }

            PopulateUnusedMonths();
        }

        /// <summary>
        /// On open, fetches the wizard data for the current user, unless CreateNewTaxPeriod already
        /// loaded it or it was fetched before. It then fills the groups, which cascades into the
        /// company and month combos. The work runs in a blocking wait operation, and an
        /// InvalidOperationException from it is shown as a warning instead of being thrown.
        /// </summary>
        private void NewTaxCalculationWizard_Load(object sender, EventArgs e)
        {
            try
            {
                CheckLicenceDTO chechlincence = new CheckLicenceDTO();

                if (chechlincence.CheckLicenceCount() == false)
                {
                    this.Close();
                }
              
                WaitOperationManager.Instance.StartBlockingWaitOperation(FindForm(), new IndeterminateWaitOperationTask("Opening the Tax Calculation Wizzard...", "Updating values..."),
                    controller =>
                    {
                        try
                        {
                            if (!PreSelectedWindow && !isAllCompaniesLoaded)
                            { 
                                CompanyCalcdetails = Utils.ServerPostCall<TaxCalcWizardDto>("Global/GetNewTaxCalcWizard", Program.CurrentUser.ID);
                                isAllCompaniesLoaded = true;
                            }

                            LoadAllGroups();
                        }
                        catch (InvalidOperationException c)
                        {
                            controller.ShowMessageBox(c.Message, "New Tax Calculation Wizzard", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    });
            }
            catch (Exception ex)
            {
                throw;
            }



        }

        /// <summary>
        /// Reacts to a new company: looks it up again in CompanyCalcdetails.Companies by ID, stores
        /// its ID and reloads its tax details. Outside the preselected path it first fetches the
        /// wizard data if that has not happened yet. That is the case when the form was opened
        /// through CreateNewTaxPeriod and a different company is chosen later.
        /// </summary>
        private void cmbCompanies_EditValueChanged(object sender, EventArgs e)
        {
            var comboCompany = cmbCompanies.SelectedItem as TaxCalcWizardDto.CompanyDto;

            // GetSelectedCompanyByID returns null when the ID is not in
            // CompanyCalcdetails.Companies, so the combo items must be found in that list.
            TaxCalcWizardDto.CompanyDto selectedCompany = GetSelectedCompanyByID(comboCompany.CompanyId);

            companyID = selectedCompany.CompanyId;

            if (!PreSelectedWindow)
            {
                // add company ID where we are creating the new tax calculation. 
                if (!isAllCompaniesLoaded)
                { 
                    CompanyCalcdetails = Utils.ServerPostCall<TaxCalcWizardDto>("Global/GetNewTaxCalcWizard", Program.CurrentUser.ID);
                    isAllCompaniesLoaded = true;
                }
                LoadCompanyTaxDetails(selectedCompany.CompanyId);
            }
            else
            {
                LoadCompanyTaxDetails(selectedCompany.CompanyId);
            }

        }

        private TaxCalcWizardDto.CompanyDto GetSelectedCompanyByID(int id)
        {
            var commpany = CompanyCalcdetails.Companies.FirstOrDefault(p => p.CompanyId == id);
            return commpany;
        }

        /// <summary>
        /// Rebuilds the month combo for the current tax year. It maps each used end date to its
        /// 1-based month index, marks every month up to the highest used index as taken, and offers
        /// the rest as end-of-month dates. When none remain, it switches the form to creating a new
        /// tax year and offers the twelve months after the current year's end.
        /// </summary>
        private void PopulateUnusedMonths()
        {
            UnsedfananciallyMonths.Properties.Items.Clear();
            UnsedfananciallyMonths.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            // The notice label and the new-year end date row start hidden and are shown again only
            // in the branch where no month is free.
            lblNewTaxTearNotification.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            lycEndDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // Get the months in the financial year.
            List<DateTime> monthsInFinancialYear = GetMonthsInFinancialYear(startDateofTaxYear);
            // The highest index, not the count of periods, decides which months are taken, so a
            // gap before the latest period cannot be chosen.
            List<int> usedMonthNumbers = Dateused.Select(date => GetFinancialYearMonthIndex(date)).ToList();

            // Determine the highest month number used
            int highestUsedMonthNumber = usedMonthNumbers.Any() ? usedMonthNumbers.Max() : 0;

            // Check if highestUsedMonthNumber is greater than 0
            if (highestUsedMonthNumber > 0)
            {
                // Example for a year from 1 April 2023 to 31 March 2024 with one period ending 30
                // June 2023: the index is 3, this loop adds 1 April and 1 May, and July to March
                // (indices 4 to 12) stay free.
                for (int i = 0; i < highestUsedMonthNumber; i++)
                {
                    // Calculate the month date  at the current index i away from the financial year starting date
                    var monthDate = startDateofTaxYear.AddMonths(i);

                    // Check if monthDate is already in the used month dates
                    if (!Dateused.Any(dt => dt.Year == monthDate.Year && dt.Month == monthDate.Month))
                    {
                        // Add the unused monthDate to the used month dates
                        Dateused.Add(monthDate);
                    }
                }

            }

            // This choice sets the day before the next period's start: with periods, the latest
            // date used; with none, the end of CompanyCalcdetails.Period; otherwise the day
            // before the first day of the tax year.
            if (Dateused.Count != 0)
            {
                lastUsedMonthDate = Dateused.OrderByDescending(dt => dt).FirstOrDefault();
            }
            else if (CompanyCalcdetails.Period != null)
            {
                lastUsedMonthDate = CompanyCalcdetails.Period.EndDate;
            }
            else
            {
                lastUsedMonthDate = startDateofTaxYear.AddDays(-1);
            }

            // Calculate the indices of used months based on the updated Dateused list.
            var usedMonthNumbersAfterUpdate = Dateused.Select(date => GetFinancialYearMonthIndex(date)).ToList();

            // Generate a list of unused months by filtering out the used months.
            unusedMonths = monthsInFinancialYear
                .Where((month, index) =>
                {
                    // Calculate the index for the month within the financial year starting from the startDateofTaxYear
                    int monthIndex = GetFinancialYearMonthIndex(startDateofTaxYear.AddMonths(index));
                    // Check if the monthIndex is not found in the usedMonthNumbersAfterUpdate list
                    return !usedMonthNumbersAfterUpdate.Contains(monthIndex);

                })
                .Select(month => new DateTime(month.Year, month.Month, DateTime.DaysInMonth(month.Year, month.Month)))
                .ToList();

            // Items are month names as text, such as 'July 2023'; the choice is read back by
            // parsing that text in UnsedfananciallyMonths_EditValueChanged.
            if (unusedMonths.Count > 0)
            {
                // Unused months are available. Proceed to add them to UnsedfananciallyMonths.
                // Add the unused months to the UnsedfananciallyMonths ComboBox.
                UnsedfananciallyMonths.Properties.Items.AddRange(unusedMonths.Select(date => date.ToString("MMMM yyyy")).ToArray());


                // Automatically select the first item from the list of unused months
                if (UnsedfananciallyMonths.Properties.Items.Count > 0)
                {
                    // Changing the index also raises UnsedfananciallyMonths_SelectedIndexChanged,
                    // which on the preselected path moves the selection to the caller's month;
                    // PreSelectedWindow is still true at this point.
                    UnsedfananciallyMonths.SelectedIndex = 0;
                    // The label names the tax year's first month, for example 'New accrual
                    // calculation from the start of April 2023 to the end of'.
                    lciPeriod.Text = string.Format(FormLabel_TaxPeriodRange, startDateofTaxYear.ToString("MMMM yyy"));
                }


                CreateTaxYear = false;
            }
            else
            {
                if (TaxYear == null)
                {
                    Console.WriteLine();
                }

                // No unused months are available.
                CreateTaxYear = true;

                // Show the new TaxYear
                lycEndDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                lblNewTaxTearNotification.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                lblNewTaxTearNotification.Text = string.Format(TaxYearAdjustmentInfo, Array.Empty<object>());

                // Example: with the last period ending 31 March 2024, the label reads from the
                // start of April 2024 and the read-only end date shows March 2025, twelve months
                // after that last date.
                lycEndDate.Text = String.Format(FinancialYearNoticeTemplate, lastUsedMonthDate.AddDays(1).Date.ToString("MMMM yyy"));
                txtEndDate.Text = String.Format("{0:MMMM yyy}", lastUsedMonthDate.AddMonths(Convert.ToInt32(12)).Date);
                txtEndDate.Enabled = false;

                this.Text = string.Format(FormTitle_CreateFinancialYearAndAccrual, Array.Empty<object>());
                // The offered months run from the day after the current year's end, for example
                // April 2024 to March 2025 for a year ending 31 March 2024.
                List<DateTime> next12Months = GetNext12Months(endDateofTaxYear);
                UnsedfananciallyMonths.Properties.Items.AddRange(next12Months.Select(date => date.ToString("MMMM yyyy")).ToArray());


                // Automatically select the first item from the list of unused months
                if (UnsedfananciallyMonths.Properties.Items.Count > 0)
                {
                    UnsedfananciallyMonths.SelectedIndex = 0;
                    lciPeriod.Text = string.Format(FormLabel_TaxPeriodNotice, endDateofTaxYear.AddDays(1).ToString("MMMM yyy"));
                }
            }
            // Clearing the flag here makes each later group, company or month change take the
            // normal path that fetches and filters data, so the caller's preselection applies only
            // to the first fill.
            PreSelectedWindow = false;
        }

        /// <summary>
        /// Returns the end of each of the twelve months that begin on the day after startDate; a
        /// year end of 31 March 2024 gives the end of April 2024 up to the end of March 2025.
        /// </summary>
        static List<DateTime> GetNext12Months(DateTime startDate)
        {
            DateTime newStartDate = startDate.AddDays(1);

            // Create a list of the next 12 months, starting from the specified start date.
            List<DateTime> next12Months = new List<DateTime>();
            for (int i = 0; i < 12; i++)
            {
                next12Months.Add(newStartDate.AddMonths(i).EndOfMonth());
            }

            return next12Months;
        }

        // Get only the month index relative to the financial year start date
        private int GetFinancialYearMonthIndex(DateTime date)
        {
            // num is the inclusive length of the tax year in months: April 2023 to March 2024
            // gives (2024-2023)*12 + 3 - 4 + 1 = 12. num2 counts calendar months from the year
            // start to date, so June 2023 gives 2.
            int num = (endDateofTaxYear.Year - startDateofTaxYear.Year) * 12 + endDateofTaxYear.Month - startDateofTaxYear.Month + 1;
            int num2 = (date.Year - startDateofTaxYear.Year) * 12 + date.Month - startDateofTaxYear.Month;
            // The remainder wraps dates from later years onto the same month, so June 2024 also
            // gives 3. C#'s remainder keeps the sign, so March 2023, one month before the start,
            // gives -1 % 12 + 1 = 0.
            return num2 % num + 1;
        }

        // Get all moths within the Financial year we are creating a new calculation or Tax Period for.
        private List<DateTime> GetMonthsInFinancialYear(DateTime startDate)
        {
            List<DateTime> list = new List<DateTime>();
            // Adds whole months to startDate up to endDateofTaxYear inclusive: a year of 1 April
            // 2023 to 31 March 2024 gives 12 dates from 1 April to 1 March, and an end before the
            // start gives an empty list.
            int num = (endDateofTaxYear.Year - startDate.Year) * 12 + (endDateofTaxYear.Month - startDate.Month) + 1;
            for (int i = 0; i < num; i++)
            {
                DateTime item = startDate.AddMonths(i);
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Group 0 ('All') reloads every company through LoadAllCompanies; any other group shows
        /// only its members, taken from CompaniesToLoad.
        /// </summary>
        private void checkcmbGroups_EditValueChanged(object sender, EventArgs e)
        {
            var comboGroup = checkcmbGroups.SelectedItem as TaxCalcWizardDto.Group;

            // Check if the selected check combo box is "All"
            if (comboGroup.GroupId == 0)
            {
                // Load all companies
                LoadAllCompanies();
            }
            else
            {
                // Retrieve the company associated with the selected group
                var listOfCompanyGroup = GetAllCompaniesInTheGroup(comboGroup.GroupId);

                // Load the list of companies
                LoadList(listOfCompanyGroup);
            }
        }
        /// <summary>
        /// Returns the company-group link records of one group; LoadList matches each record's ID
        /// against the company IDs.
        /// </summary>
        public List<CompanyGroups> GetAllCompaniesInTheGroup(int GroupId)
        {

           var listOfCompanyGroup = CompanyCalcdetails.CompanyGroups.Where(x => x.GroupID == GroupId).ToList();


            return listOfCompanyGroup;
        }

        private void UnsedfananciallyMonths_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is DevExpress.XtraEditors.ComboBoxEdit comboBox)
                {
                    // DateTime.TryParse reads the 'MMMM yyyy' text under the current culture as
                    // the first day of that month, so 'July 2023' becomes 1 July 2023. On failure,
                    // TryParse sets selectedDate to DateTime.MinValue.
                    if (comboBox != null && comboBox.EditValue != null && DateTime.TryParse(comboBox.EditValue.ToString(), out selectedDate))
                    {
                        selectedDate = selectedDate.Date;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public void CreateNewTaxYearAndTAxPeriod()
        {

            try
            {

            }
            catch (Exception)
            {

                throw;
            }

        }


        /// <summary>
        /// Creates the calculation for the chosen month. The new period starts the day after
        /// lastUsedMonthDate and ends on the last day of the chosen month. When CreateTaxYear is
        /// set, a tax year is added first and the range checks are skipped; otherwise the dates are
        /// checked against TaxYear. The creation runs in a blocking wait operation, then data is
        /// refreshed and the form closes.
        /// </summary>
        private void btnCreateTaxPeriod_Click(object sender, EventArgs e)
        {


            try
            {
                if (UnsedfananciallyMonths.EditValue == null)
                {
                    XtraMessageBox.Show("Please select a valid date.", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var startdate = new DateTime();
                var headerID = -1;

                // Two lock descriptors for the same company: the 'TaxYrMan' one goes with
                // AddTaxYear and the 'CalcWiz' one with CreateCalculations.
                var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", companyID, "TaxYrMan", true);
                var TaxperiodlockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", companyID, "CalcWiz", true);

                // startdate is the day before the new period, not its first day; the checks and
                // the StartDate below add one day to it.
                startdate = lastUsedMonthDate;

                // The period's description is the chosen month's text, such as 'July 2023'.
                var tempTaxPeriodName = selectedDate.ToString("MMMM yyyy");

                if (CreateTaxYear)
                {
                    var newTaxPeriod = new TaxPeriod
                    {
                        Description = tempTaxPeriodName,
                        StartDate = startdate.AddDays(1),
                        EndDate = selectedDate.EndOfMonth().Date,
                        TaxRate = TaxYear.TaxRate
                    };
                    // The new year runs from the day after the last used date for twelve months,
                    // for example 1 April 2024 to 31 March 2025 after a last date of 31 March
                    // 2024, and its description is the end year, '2025'.
                    var newyear = new TaxYear
                    {
                        ID = TaxYearId,
                        Description = lastUsedMonthDate.AddMonths(Convert.ToInt32(12)).ToString("yyyy"),
                        StartDate = lastUsedMonthDate.AddDays(1),
                        EndDate = lastUsedMonthDate.AddMonths(Convert.ToInt32(12))
                    };
                    // The returned NewTaxYearID replaces TaxYearId, so the calculation below is
                    // created in the new year. If the server sends no ID, reading Value throws
                    // InvalidOperationException here, outside the wait operation's handler.
                    TaxYearId = Utils.ServerPostCall<TaxYearFeedback>("Manager/AddTaxYear", new Dictionary<string, object>
                            {
                                { "CompanyID", companyID },
                                { "TaxYear", newyear },
                                { "LockInfo", lockInfo }
                            }
                           ).NewTaxYearID.Value;

                    // An error shown through the controller leaves headerID at -1, which the check
                    // after the refresh turns into a Cancel result.
                    WaitOperationManager.Instance.StartBlockingWaitOperation(FindForm(), new IndeterminateWaitOperationTask("Creating the Tax Calculation Wizzard...", "Updating values..."),
                    controller =>
                    {
                        try
                        {
                            headerID =
              Utils.ServerPostCall<int>("Calculation/CreateCalculations", new Dictionary<string, object>
                            {
                                { "CompanyID", companyID },
                                { "TaxYearID", TaxYearId },
                                { "TaxPeriod", newTaxPeriod },
                                { "LockInfo", TaxperiodlockInfo }
                            }
                           );
                        }
                        catch (InvalidOperationException c)
                        {
                            controller.ShowMessageBox(c.Message, "New Tax Calculation Wizzard", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    });

                    NewCalculationCompanyID = companyID;
                    NewCalculationID = headerID;

                }
                else
                {
               
                    // Example: the last period ended 30 June 2023 and July 2023 is chosen, so
                    // selectedDate is 1 July and startdate is 30 June, and all four checks pass
                    // for a year from April 2023 to March 2024. selectedDate is the first of its
                    // month, so the end checks compare that day, not the month end.
                    if (selectedDate < startdate)
                    {
                        XtraMessageBox.Show("The end date of the new tax period cannot be before the start date of the new tax period.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (startdate > TaxYear.EndDate.Date)
                    {
                        XtraMessageBox.Show("The new period cannot fall outside the tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (startdate.AddDays(1) < TaxYear.StartDate.Date)
                    {
                        XtraMessageBox.Show("The new period cannot begin before the start date of the tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (selectedDate > TaxYear.EndDate.Date)
                    {
                        XtraMessageBox.Show("The new period cannot end after the end date of the tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    var newTaxPeriod = new TaxPeriod
                    {
                        Description = tempTaxPeriodName,
                        StartDate = startdate.AddDays(1),
                        EndDate = selectedDate.EndOfMonth().Date,
                        TaxRate = TaxYear.TaxRate
                    };

                    WaitOperationManager.Instance.StartBlockingWaitOperation(FindForm(), new IndeterminateWaitOperationTask("Creating the Tax Calculation Wizzard...", "Updating values..."),
                    controller =>
                    {
                        try
                        {
                            headerID =
          Utils.ServerPostCall<int>("Calculation/CreateCalculations", new Dictionary<string, object>
            {
                                { "CompanyID", companyID },
                                { "TaxYearID", TaxYearId },
                                { "TaxPeriod", newTaxPeriod },
                                { "LockInfo", TaxperiodlockInfo }
                            }
           );
                        }
                        catch (InvalidOperationException c)
                        {
                            controller.ShowMessageBox(c.Message, "New Tax Calculation Wizzard", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    });
                }

                // The refresh runs before the success check, so it happens whether or not the
                // calculation was created.
                var refreshData = new RefreshData("TaxCalculationWizard-NewCalculation")
                {
                    "NEW-CALCULATION"
                };

                // A callback passed to CreateNewTaxPeriod takes the place of the program-wide
                // refresh.
                if (_customRefresh is null)
                {

                    RenveFen.Client.Program.DoRefresh(refreshData);
                }
                else
                {
                    _customRefresh();
                }

                if (headerID == -1)
                {
                    NewCalculationID = null;
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

                // headerID stays at -1 when CreateCalculations raised an
                // InvalidOperationException, since that error is only shown and not rethrown, and
                // the form then closes with Cancel above.
                NewCalculationCompanyID = companyID;
                NewCalculationID = headerID;
                Close();

                // on successful tax period creation, set to false
                CreateTaxYear = false;
                PreSelectedWindow = false;
                DialogResult = DialogResult.OK;
            }
            catch (Exception)
            {

                throw;
            }

        }


        /// <summary>
        /// Posts the company ID and tax period ID to Global/IsLastTaxYearFinished and returns the
        /// server's boolean answer.
        /// </summary>
        public bool isTaxYearFinised(int companyID, int taxPeriodID)
        {
            var newTaxyear = Utils.ServerPostCall<bool>(
                             "Global/IsLastTaxYearFinished",
                             new Dictionary<string, object>
                             {
                                    { "CompanyID", companyID },
                                { "TaxPeriod", taxPeriodID }
                             });
            return newTaxyear;
        }

        /// <summary>
        /// Prepares the form for one company and tax year before it is shown. It stores the refresh
        /// callback, the company, the month to preselect and the year bounds, sets
        /// PreSelectedWindow, and loads that year's wizard data from the server. It returns false,
        /// after warning the user, when the company already has calculations and CalculationState
        /// is not LockedByState; the fields are set before this check either way.
        /// </summary>
        public bool CreateNewTaxPeriod(Company company, TaxYear taxYear, DateTime _SelectedDate, Action customRefresh = null)
        {
            _customRefresh = customRefresh;
            pre_SelectedCompany = new Company();
            this.pre_SelectedCompany = company;
            // Only the month of this date matters, because
            // UnsedfananciallyMonths_SelectedIndexChanged matches it by its 'MMMM yyyy' text.
            pre_SelectedPeriodDatetime = _SelectedDate.EndOfMonth().Date;
            var newtaxyear = new TaxCalcWizardDto.TaxYearDto
            {
                StartDate = taxYear.StartDate,
                EndDate = taxYear.EndDate,
                TaxRate = taxYear.TaxRate
            };
            TaxYearId = taxYear.ID;
            TaxYear = newtaxyear;
            this.PreSelectedWindow = true;
            this.startDateofTaxYear = taxYear.StartDate;
            this.endDateofTaxYear = taxYear.EndDate;

            CompanyCalcdetails = Utils.ServerPostCall<TaxCalcWizardDto>("Global/GetNewTaxCalcTaxPeriod", new Dictionary<string, object>
                {
                    { "TaxYearID", taxYear.ID },
                    { "CompanyID", company.ID }
                });

            if (!CompanyCalcdetails.IsFirstCalcForCompany && !CompanyCalcdetails.CalculationState.LockedByState)
            {
                XtraMessageBox.Show("The last accrual calculation in the previous Financial Tax Year must be approved, before the next accrual calculation can be created.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false; //return from processing
            }


            return true;
        }




        private void SelectDateIndatecombobox(DateTime incomingDate)
        {
            try
            {
                var selectedDatein = GetMonthsInFinancialYear(startDateofTaxYear).FirstOrDefault(x => x.Date == incomingDate.Date);
                if (selectedDatein != default(DateTime))
                {
                    incomingDate.EndOfMonth();
                }
                else
                {
                    MessageBox.Show("The provided date is not within the financial year.", "Invalid Date", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {

                throw;
            }


        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewTaxCalculationWizard));
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.repositoryItemDateEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.btnCreateTaxPeriod = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.txtEndDate = new System.Windows.Forms.TextBox();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.checkcmbGroups = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cmbCompanies = new DevExpress.XtraEditors.ComboBoxEdit();
            this.UnsedfananciallyMonths = new DevExpress.XtraEditors.ComboBoxEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciGroup = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciEntity = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciPeriod = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciCancel = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciCreate = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lblNewTaxTearNotification = new DevExpress.XtraLayout.SimpleLabelItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lycEndDate = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkcmbGroups.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCompanies.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UnsedfananciallyMonths.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEntity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCreate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblNewTaxTearNotification)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lycEndDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // repositoryItemDateEdit1
            // 
            this.repositoryItemDateEdit1.AutoHeight = false;
            this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // repositoryItemDateEdit2
            // 
            this.repositoryItemDateEdit2.AutoHeight = false;
            this.repositoryItemDateEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit2.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemDateEdit2.Name = "repositoryItemDateEdit2";
            // 
            // btnCreateTaxPeriod
            // 
            this.btnCreateTaxPeriod.Location = new System.Drawing.Point(774, 207);
            this.btnCreateTaxPeriod.MaximumSize = new System.Drawing.Size(150, 36);
            this.btnCreateTaxPeriod.MinimumSize = new System.Drawing.Size(150, 36);
            this.btnCreateTaxPeriod.Name = "btnCreateTaxPeriod";
            this.btnCreateTaxPeriod.Size = new System.Drawing.Size(150, 36);
            this.btnCreateTaxPeriod.StyleController = this.layoutControl1;
            this.btnCreateTaxPeriod.TabIndex = 11;
            this.btnCreateTaxPeriod.Text = "Create";
            this.btnCreateTaxPeriod.Click += new System.EventHandler(this.btnCreateTaxPeriod_Click);
            // 
            // layoutControl1
            // 
            this.layoutControl1.AutoScroll = false;
            this.layoutControl1.Controls.Add(this.txtEndDate);
            this.layoutControl1.Controls.Add(this.btnCancel);
            this.layoutControl1.Controls.Add(this.checkcmbGroups);
            this.layoutControl1.Controls.Add(this.btnCreateTaxPeriod);
            this.layoutControl1.Controls.Add(this.cmbCompanies);
            this.layoutControl1.Controls.Add(this.UnsedfananciallyMonths);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1457, 0, 975, 600);
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(1100, 255);
            this.layoutControl1.TabIndex = 13;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // txtEndDate
            // 
            this.txtEndDate.Location = new System.Drawing.Point(395, 76);
            this.txtEndDate.Name = "txtEndDate";
            this.txtEndDate.ReadOnly = true;
            this.txtEndDate.Size = new System.Drawing.Size(693, 30);
            this.txtEndDate.TabIndex = 14;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(938, 207);
            this.btnCancel.MaximumSize = new System.Drawing.Size(150, 36);
            this.btnCancel.MinimumSize = new System.Drawing.Size(150, 36);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(150, 36);
            this.btnCancel.StyleController = this.layoutControl1;
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // checkcmbGroups
            // 
            this.checkcmbGroups.EditValue = "";
            this.checkcmbGroups.Location = new System.Drawing.Point(395, 12);
            this.checkcmbGroups.MinimumSize = new System.Drawing.Size(300, 28);
            this.checkcmbGroups.Name = "checkcmbGroups";
            this.checkcmbGroups.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.checkcmbGroups.Size = new System.Drawing.Size(693, 28);
            this.checkcmbGroups.StyleController = this.layoutControl1;
            this.checkcmbGroups.TabIndex = 10;
            this.checkcmbGroups.EditValueChanged += new System.EventHandler(this.checkcmbGroups_EditValueChanged);
            // 
            // cmbCompanies
            // 
            this.cmbCompanies.EditValue = "";
            this.cmbCompanies.Location = new System.Drawing.Point(395, 44);
            this.cmbCompanies.MinimumSize = new System.Drawing.Size(300, 28);
            this.cmbCompanies.Name = "cmbCompanies";
            this.cmbCompanies.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbCompanies.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbCompanies.Size = new System.Drawing.Size(693, 28);
            this.cmbCompanies.StyleController = this.layoutControl1;
            this.cmbCompanies.TabIndex = 5;
            this.cmbCompanies.EditValueChanged += new System.EventHandler(this.cmbCompanies_EditValueChanged);
            // 
            // UnsedfananciallyMonths
            // 
            this.UnsedfananciallyMonths.Location = new System.Drawing.Point(395, 110);
            this.UnsedfananciallyMonths.MinimumSize = new System.Drawing.Size(300, 28);
            this.UnsedfananciallyMonths.Name = "UnsedfananciallyMonths";
            this.UnsedfananciallyMonths.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.UnsedfananciallyMonths.Properties.DisplayFormat.FormatString = "d";
            this.UnsedfananciallyMonths.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.UnsedfananciallyMonths.Properties.EditFormat.FormatString = "d";
            this.UnsedfananciallyMonths.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.UnsedfananciallyMonths.Size = new System.Drawing.Size(693, 28);
            this.UnsedfananciallyMonths.StyleController = this.layoutControl1;
            this.UnsedfananciallyMonths.TabIndex = 9;
            this.UnsedfananciallyMonths.SelectedIndexChanged += new System.EventHandler(this.UnsedfananciallyMonths_SelectedIndexChanged);
            this.UnsedfananciallyMonths.EditValueChanged += new System.EventHandler(this.UnsedfananciallyMonths_EditValueChanged);
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciGroup,
            this.lciEntity,
            this.lciPeriod,
            this.lciCancel,
            this.lciCreate,
            this.emptySpaceItem2,
            this.lblNewTaxTearNotification,
            this.emptySpaceItem1,
            this.lycEndDate,
            this.emptySpaceItem3});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(1100, 255);
            this.Root.TextVisible = false;
            // 
            // lciGroup
            // 
            this.lciGroup.Control = this.checkcmbGroups;
            this.lciGroup.Location = new System.Drawing.Point(0, 0);
            this.lciGroup.Name = "lciGroup";
            this.lciGroup.Size = new System.Drawing.Size(1080, 32);
            this.lciGroup.Text = "Group:";
            this.lciGroup.TextSize = new System.Drawing.Size(371, 21);
            // 
            // lciEntity
            // 
            this.lciEntity.Control = this.cmbCompanies;
            this.lciEntity.Location = new System.Drawing.Point(0, 32);
            this.lciEntity.Name = "lciEntity";
            this.lciEntity.Size = new System.Drawing.Size(1080, 32);
            this.lciEntity.Text = "Entity:";
            this.lciEntity.TextSize = new System.Drawing.Size(371, 21);
            // 
            // lciPeriod
            // 
            this.lciPeriod.Control = this.UnsedfananciallyMonths;
            this.lciPeriod.Location = new System.Drawing.Point(0, 98);
            this.lciPeriod.Name = "lciPeriod";
            this.lciPeriod.Size = new System.Drawing.Size(1080, 32);
            this.lciPeriod.Text = "New tax period from the start of ____ to the end of ___";
            this.lciPeriod.TextSize = new System.Drawing.Size(371, 21);
            // 
            // lciCancel
            // 
            this.lciCancel.Control = this.btnCancel;
            this.lciCancel.Location = new System.Drawing.Point(916, 195);
            this.lciCancel.Name = "lciCancel";
            this.lciCancel.Size = new System.Drawing.Size(164, 40);
            this.lciCancel.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 0, 0, 0);
            this.lciCancel.TextSize = new System.Drawing.Size(0, 0);
            this.lciCancel.TextVisible = false;
            // 
            // lciCreate
            // 
            this.lciCreate.Control = this.btnCreateTaxPeriod;
            this.lciCreate.Location = new System.Drawing.Point(762, 195);
            this.lciCreate.Name = "lciCreate";
            this.lciCreate.Size = new System.Drawing.Size(154, 40);
            this.lciCreate.TextSize = new System.Drawing.Size(0, 0);
            this.lciCreate.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 195);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(762, 40);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lblNewTaxTearNotification
            // 
            this.lblNewTaxTearNotification.AllowHotTrack = false;
            this.lblNewTaxTearNotification.Location = new System.Drawing.Point(0, 144);
            this.lblNewTaxTearNotification.Name = "lblNewTaxTearNotification";
            this.lblNewTaxTearNotification.Size = new System.Drawing.Size(1080, 25);
            this.lblNewTaxTearNotification.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.lblNewTaxTearNotification.TextSize = new System.Drawing.Size(371, 21);
            this.lblNewTaxTearNotification.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 169);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(1080, 26);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lycEndDate
            // 
            this.lycEndDate.Control = this.txtEndDate;
            this.lycEndDate.Location = new System.Drawing.Point(0, 64);
            this.lycEndDate.Name = "lycEndDate";
            this.lycEndDate.Size = new System.Drawing.Size(1080, 34);
            this.lycEndDate.TextSize = new System.Drawing.Size(371, 21);
            this.lycEndDate.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 130);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(1080, 14);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // gridColumn4
            // 
            this.gridColumn4.Name = "gridColumn4";
            // 
            // NewTaxCalculationWizard
            // 
            this.AcceptButton = this.btnCreateTaxPeriod;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1100, 255);
            this.Controls.Add(this.layoutControl1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("NewTaxCalculationWizard.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1100, 350);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 264);
            this.Name = "NewTaxCalculationWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Create Accrual Calculation";
            this.Load += new System.EventHandler(this.NewTaxCalculationWizard_Load);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkcmbGroups.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCompanies.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UnsedfananciallyMonths.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciEntity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciCreate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblNewTaxTearNotification)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lycEndDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraEditors.SimpleButton btnCreateTaxPeriod;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.ComboBoxEdit checkcmbGroups;
        private DevExpress.XtraEditors.ComboBoxEdit cmbCompanies;
        private DevExpress.XtraEditors.ComboBoxEdit UnsedfananciallyMonths;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem lciGroup;
        private DevExpress.XtraLayout.LayoutControlItem lciEntity;
        private DevExpress.XtraLayout.LayoutControlItem lciPeriod;
        private DevExpress.XtraLayout.LayoutControlItem lciCancel;
        private DevExpress.XtraLayout.LayoutControlItem lciCreate;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.SimpleLabelItem lblNewTaxTearNotification;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private TextBox txtEndDate;
        private DevExpress.XtraLayout.LayoutControlItem lycEndDate;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        /// <summary>
        /// Month chosen by the caller of CreateNewTaxPeriod, held as the last day of that month and
        /// used only while PreSelectedWindow is true.
        /// </summary>
        DateTime pre_SelectedPeriodDatetime = DateTime.MinValue;
        #region Localizable Label Text
        /// <summary>
        /// Label for the new-year row: {0} is the month after the last used date, and the end month
        /// is shown in txtEndDate beside it.
        /// </summary>
        const string FinancialYearNoticeTemplate = "New financial tax year from the start of {0} to the end of";
        const string FormTitle_CreateFinancialYearAndAccrual = "Create new financial tax year and accrual calculation";
        /// <summary>
        /// Both period labels share this text: {0} is the first month of the current tax year or,
        /// when a new year is made, the month after the current year's end.
        /// </summary>
        const string FormLabel_TaxPeriodRange = "New accrual calculation from the start of {0} to the end of";
        const string FormLabel_TaxPeriodNotice = "New accrual calculation from the start of {0} to the end of";
        const string TaxYearAdjustmentInfo = "The financial tax year length can be adjusted afterwards in the Financial Tax Years management screen";
        #endregion


        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Keeps the month combo on a fixed month: on the preselected path the caller's month,
        /// otherwise the month last stored in selectedDate. A month not among the items gives -1,
        /// and the selection is then left as it is.
        /// </summary>
        private void UnsedfananciallyMonths_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItemIndex = -1; // Default value
            if (PreSelectedWindow)
            {
                // Get the index of the item in the ComboBox
                selectedItemIndex = UnsedfananciallyMonths.Properties.Items.IndexOf(pre_SelectedPeriodDatetime.ToString("MMMM yyyy"));
            }
            else
            {
                selectedItemIndex = UnsedfananciallyMonths.Properties.Items.IndexOf(selectedDate.ToString("MMMM yyyy"));
            }



            if (selectedItemIndex != -1)
            {
                // Set the selected index of the ComboBox to the index of the desired item
                UnsedfananciallyMonths.SelectedIndex = selectedItemIndex;
            }
        }
    }
}
