/*
 * Runs a two-step dialog that either opens an existing tax calculation or creates a new tax period
 * with its calculations on the server. On load, one XML snapshot from the server is turned into an
 * in-memory TreeItem hierarchy and a map from group ID to companies. Three cascading drop-downs
 * (group, company, tax year) then fill the calculation history list. Each Populate method detaches
 * the next combo's SelectedIndexChanged handler while rebinding it and calls the next Populate
 * method itself, so one change cascades exactly once. Step1 checks templates and the previous
 * period and prefills the dates; Step2 validates them and posts the new period, whose start date
 * travels in dtpStartDate.Tag rather than in its Value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Forms.Dialogs.General;
using RenveFen.Helpers;
using RenveFen.Helpers.Objects;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities.Xml;
using System.IO;
using RenveFen.Data.Interfaces;

namespace RenveFen.Forms.Wizards;

public partial class TaxCalculationWizard : AutoCloseBaseForm
{
    /// <summary>
    /// Format string fetched from the server in LoadLists and used, with the invariant culture,
    /// whenever a tax rate is written into txtTaxRate.
    /// </summary>
    private string NumberFormat = string.Empty;
    /// <summary>
    /// Hierarchy built by CreateObjectTree: ROOT holds "ALL GROUPS" and "ALL COMPANIES"; each
    /// company holds GROUPS, CALC TEMPLATES, JNL TEMPLATES and TAX YEARS; each year holds TAX
    /// PERIODS; each period holds CALCULATIONS. The methods below find objects by searching this
    /// tree and climb it with Parent.
    /// </summary>
    private TreeItem DataTree;
    /// <summary>
    /// Maps a group ID to its companies; key -1 backs the "All" entry and key 0 the "Ungrouped"
    /// entry of ddlCompanyGroup.
    /// </summary>
    private Dictionary<int, List<Company>> CompanyGroupHash;

    /// <summary>
    /// Only builds the controls; all data loading waits for the Load event.
    /// </summary>
    public TaxCalculationWizard()
    {
        InitializeComponent();
    }
        
    /// <summary>
    /// Decides whether btnFinish runs Step1 or Step2, and whether btnBack does anything.
    /// </summary>
    private WizardStep CurrentStep { get; set; }
    /// <summary>
    /// Period the new one must follow; a TaxPeriod with ID 0 means there is none, and Step2 then
    /// measures its limits against the tax year start instead.
    /// </summary>
    private TaxPeriod CurrentTaxPeriod { get; set; }
    /// <summary>
    /// Set in Step1 from the first calculation of the period being followed, and used only for the
    /// approved-or-audited check there.
    /// </summary>
    private CurrentCalculation PreviousCalculation { get; set; }
    /// <summary>
    /// Left null unless Step2 completes; then holds the company of the calculation just created,
    /// for whoever opened this form.
    /// </summary>
    public int? NewCalculationCompanyID { get; private set; }
    public int? NewCalculationID { get; private set; }
    /// <summary>
    /// Company passed to PresetWizardChoices; PopulateCompanyList selects it by matching names
    /// whenever the company list is rebound.
    /// </summary>
    private Company preload_company;

    /// <summary>
    /// Wizard pages; Step1 shows grpStep1 and Step2 shows grpStep2.
    /// </summary>
    private enum WizardStep
    {
        Step1 = 1,
        Step2 = 2
    }

    #region Events

    #pragma warning disable IDE1006
    /// <summary>
    /// Runs once when the form loads; any failure while loading is reported and the form closes
    /// instead of showing empty lists.
    /// </summary>
    private void TCWizard_Load(object sender, EventArgs e)
    {
        try
        {
            Program.CursorWait();
                
            // Set before the lists load so that btnFinish starts on the first page.
            CurrentStep = WizardStep.Step1;

            LoadLists();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
            Close();
        }
        finally
        {
            Program.CursorNormal();
        }
    }
    #pragma warning restore IDE1006

    #endregion
    #region Data Loading

    /// <summary>
    /// Builds DataTree from the wizard XML. Groups come from tc/gl and companies from tc/col; under
    /// each company the ctl, cjl, gl and tyl child lists become the template, journal, group and
    /// tax year nodes, and under each year tpl and ccl supply the periods and their calculations.
    /// The labelled placeholder nodes are what FindNodes looks up later by string.
    /// </summary>
    private TreeItem CreateObjectTree(XPathNavigator xmlTree)
    {
        TreeItem dataTree, allGroups, allCompanies;
        Group tmp;
        Company coTmp;

        dataTree = new TreeItem("ROOT");
        allGroups = dataTree.AppendChild("ALL GROUPS");
        allCompanies = dataTree.AppendChild("ALL COMPANIES");

        // A throwaway instance is created only to read XmlElementName for the XPath; inside the
        // loop the variable is replaced by each parsed object.
        tmp = new Group();
        foreach (XPathNavigator node in xmlTree.Select("tc/gl/" + tmp.XmlElementName))
        {
            tmp = node.CreateFromXML<Group>();
            allGroups.AppendChild(tmp);
        }

        coTmp = new Company();
        foreach (XPathNavigator cnode in xmlTree.Select("tc/col/" + coTmp.XmlElementName))
        {
            coTmp = cnode.CreateFromXML<Company>();
            var co_tree_item = allCompanies.AppendChild(coTmp);

            // All four placeholders are added even when their XML lists are empty, so later
            // FindNodes calls on these labels always find a node and only FirstChild can be null.
            var groupSubNode = co_tree_item.AppendChild("GROUPS");
            var calcSubNode = co_tree_item.AppendChild("CALC TEMPLATES");
            var jnlSubNode = co_tree_item.AppendChild("JNL TEMPLATES");
            var taxSubNode = co_tree_item.AppendChild("TAX YEARS");

            var ctmp = new CalculationTemplate();
            foreach (XPathNavigator csnode in cnode.Select("ctl/" + ctmp.XmlElementName))
            {
                ctmp = csnode.CreateFromXML<CalculationTemplate>();
                calcSubNode.AppendChild(ctmp);
            }

            var cjtmp = new CompanyJournal();
            foreach (XPathNavigator csnode in cnode.Select("cjl/" + cjtmp.XmlElementName))
            {
                cjtmp = csnode.CreateFromXML<CompanyJournal>();
                jnlSubNode.AppendChild(cjtmp);
            }

            tmp = new Group();
            foreach (XPathNavigator gnode in cnode.Select("gl/" + tmp.XmlElementName))
            {
                tmp = gnode.CreateFromXML<Group>();
                groupSubNode.AppendChild(tmp);
            }

            var taxtmp = new TaxYear();
            foreach (XPathNavigator taxnode in cnode.Select("tyl/" + taxtmp.XmlElementName))
            {
                taxtmp = taxnode.CreateFromXML<TaxYear>();
                var taxRoot = taxSubNode.AppendChild(taxtmp);
                // Each year always gets a TAX PERIODS node, and each period a CALCULATIONS node,
                // so PopulateList and Step1 can call First() on them.
                var periodSubNode = taxRoot.AppendChild("TAX PERIODS");
                    
                var tptmp = new TaxPeriod();
                foreach (XPathNavigator tnode in taxnode.Select("tpl/" + tptmp.XmlElementName))
                {
                    tptmp = tnode.CreateFromXML<TaxPeriod>();
                    var periodRoot = periodSubNode.AppendChild(tptmp);
                    var calculationSubNode = periodRoot.AppendChild("CALCULATIONS");
                        
                    var caltmp = new CurrentCalculation();
                    foreach (XPathNavigator cnod in tnode.Select("ccl/" + caltmp.XmlElementName))
                    {
                        caltmp = cnod.CreateFromXML<CurrentCalculation>();
                        calculationSubNode.AppendChild(caltmp);
                    }
                }
            }
        }

        return dataTree;
    }

    /// <summary>
    /// Fills the group map. A company with no groups goes under key 0. A company goes under each of
    /// its group IDs, and also under -1 unless at least one of its groups has
    /// ExcludeFromAllCompaniesList set. Example: a company in groups 5 and 7, where 7 excludes,
    /// lands in lists 5 and 7 but not -1; a company with no groups lands in 0 and -1.
    /// </summary>
    private static Dictionary<int, List<Company>> CreateCompanyGroupHash(TreeItem data)
    {
        // Keys -1 and 0 always exist, so the "All" and "Ungrouped" entries work even when their
        // lists stay empty.
        var retval =
            new Dictionary<int, List<Company>> { { -1, new List<Company>() }, { 0, new List<Company>() } };

        var allNode = data.FindNodes("ALL COMPANIES").First();
        if (allNode.FirstChild != null)
        {
            // The loop starts at the first company node and visits the company entries under ALL
            // COMPANIES.
            foreach (var coNode in allNode.FirstChild)
            {
                var co = coNode.Data as Company;
                var foundGroup = false;

                var groupNode = coNode.FindNodes("GROUPS").First();
                if (groupNode.FirstChild == null)
                    retval[0].Add(co);
                else
                {
                    foreach (var groupItem in groupNode.FirstChild)
                    {
                        var group = groupItem.Data as Group;

                        // Group lists are created the first time a group ID is seen, so groups
                        // that have no companies get no key; PopulateCompanyList treats a missing
                        // key as an empty list.
                        if (!retval.ContainsKey(group.ID))
                            retval[group.ID] = new List<Company>();

                        retval[group.ID].Add(co);
                        if (group.ExcludeFromAllCompaniesList)
                            foundGroup = true;
                    }
                }

                if (!foundGroup)
                    retval[-1].Add(co);
            }
        }

        return retval;
    }

    /// <summary>
    /// Loads everything from the server and binds the group list, which cascades down through the
    /// company, tax year and history lists. Also called again after Edit Details to reload all
    /// data.
    /// </summary>
    private void LoadLists()
    {
        var doc = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Global/GetTaxCalcWizardXML")));
        var data = doc.CreateNavigator();

        DataTree = CreateObjectTree(data);
        CompanyGroupHash = CreateCompanyGroupHash(DataTree);

        NumberFormat = Utils.ServerGetCall<string>("Global/CreateNumberFormat");

        // The first two entries stand for the keys -1 and 0 of CompanyGroupHash; real groups
        // follow with their own IDs.
        var tempGroups = new List<object> { new { GroupID = -1, GroupName = "All" }, new { GroupID = 0, GroupName = "Ungrouped" } };

        var allGroups = DataTree.FindNodes("ALL GROUPS").First().FirstChild;
        var nodes = allGroups != null ? allGroups.Select(n => n.Data) : new List<Group>();
        foreach (Group group in nodes)
            tempGroups.Add(new { GroupID = group.ID, GroupName = group.Name });

        // Detached so that setting DataSource and Text does not fire PopulateCompanyList; it is
        // called once, explicitly, after binding instead.
        ddlCompanyGroup.SelectedIndexChanged -= ddlCompanyGroup_SelectedIndexChanged;
        try
        {
            var currentGroup = Program.MainTCForm.CurrentGroupFilter;
            ddlCompanyGroup.BeginUpdate();
            ddlCompanyGroup.DisplayMember = "GroupName";
            ddlCompanyGroup.ValueMember = "GroupID";
            ddlCompanyGroup.DataSource = tempGroups;
            // Preselects the group whose display name matches the main form's current group
            // filter.
            ddlCompanyGroup.Text = currentGroup;
            ddlCompanyGroup.EndUpdate();
            PopulateCompanyList();
        }
        finally
        {
            // Reattached in finally so a failed load does not leave the group drop-down inert.
            ddlCompanyGroup.SelectedIndexChanged += ddlCompanyGroup_SelectedIndexChanged;
        }
    }

    #pragma warning disable IDE1006
    private void ddlCompanyGroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            PopulateCompanyList();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    /// Rebinds the company list for the selected group and then refreshes the tax years.
    /// SelectedValue holds the group ID; it is parsed from its text because the list is bound to
    /// anonymous objects.
    /// </summary>
    private void PopulateCompanyList()
    {
        if (ddlCompanyGroup.SelectedValue != null)
        {
            var groupID = int.Parse(ddlCompanyGroup.SelectedValue.ToString()!);

            var coList = new List<Company>();
            if (CompanyGroupHash.ContainsKey(groupID))
                coList = CompanyGroupHash[groupID];

            // Each entry keeps the Company object itself as ValueMember, so the later code can
            // cast SelectedValue straight to Company.
            var tempCompanies = coList.Select(co => new { Name = co.Name, Company = co }).ToList();

            ddlCompany.SelectedIndexChanged -= ddlCompany_SelectedIndexChanged;
            try
            {
                ddlCompany.BeginUpdate();
                ddlCompany.DisplayMember = "Name";
                ddlCompany.ValueMember = "Company";
                ddlCompany.DataSource = tempCompanies;
                ddlCompany.EndUpdate();

                // With no companies, the step-two dates and last-period label are reset, so values
                // left from another company are not shown.
                if (ddlCompany.Items.Count == 0)
                {
                    dtpEndDate.Value = DateTime.Now;
                    dtpStartDate.Value = DateTime.Now;
                    lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";
                }

                // Called explicitly because the company handler is detached while the list is
                // bound.
                PopulateTaxYearList();
            }
            finally
            {
                ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged;
            }

            // Runs after the handler is reattached, so changing SelectedIndex fires
            // ddlCompany_SelectedIndexChanged and reloads the years for the preset company. If the
            // match is already the selected entry, no event fires, but the years were already
            // loaded above.
            if (preload_company != null)
            {
                for (var i = 0; i < tempCompanies.Count; i++)
                    if (tempCompanies[i].Name == preload_company.Name)
                    {
                        ddlCompany.SelectedIndex = i;
                        break;
                    }
            }
        }
    }

    private void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            PopulateTaxYearList();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }
    #pragma warning restore IDE1006

    /// <summary>
    /// Binds the tax years of the selected company, then refreshes the history list. A null company
    /// gives an empty year list.
    /// </summary>
    private void PopulateTaxYearList()
    {
        var targetCompany = (Company) ddlCompany.SelectedValue;
        var yearsList = new List<TaxYear>();
        if (targetCompany != null)
        {
            var co_tree = DataTree
                .FindNodes(targetCompany)
                .First();

            var years_root = co_tree
                .FindNodes("TAX YEARS")
                .First();

            // FirstOrDefault finds the first TAX PERIODS node anywhere under the company; when it
            // is missing or has no periods, the licence counts are checked before the years are
            // shown.
            var periods_root = co_tree
                .FindNodes("TAX PERIODS")
                .FirstOrDefault();

            if (periods_root?.FirstChild == null)
            {
                var licenseInformation = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicenceDetail");

                // Only the licence entry named "RenveFen User" is checked; when its available
                // count is 0 a message is shown and the method returns before ddlTaxYear is
                // rebound.
                foreach (var licence in licenseInformation.LicenceCounts)
                    if (licence.Name == "RenveFen User" && licence.AvailableLicenceCount == 0)
                    {
                        XtraMessageBox.Show("It look like your licence space has been used up.",
                            "Licence Information", MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        return;
                    }
            }

            var yearsNode = years_root.FirstChild;
            if (yearsNode != null)
                yearsList = new List<TaxYear>(yearsNode
                    .Select(n => n.Data)
                    .Cast<TaxYear>());
        }

        // Entries pair the year's description with the TaxYear object, so SelectedValue can be
        // cast to TaxYear in PopulateList, Step1 and Step2.
        var tempTaxYears = yearsList.Select(ty => new { Name = ty.Description, TaxYear = ty }).ToList();

        ddlTaxYear.SelectedIndexChanged -= ddlTaxYear_SelectedIndexChanged;
        try
        {
            ddlTaxYear.BeginUpdate();
            ddlTaxYear.DisplayMember = "Name";
            ddlTaxYear.ValueMember = "TaxYear";
            ddlTaxYear.DataSource = tempTaxYears;
            ddlTaxYear.EndUpdate();
            PopulateList();
        }
        finally
        {
            ddlTaxYear.SelectedIndexChanged += ddlTaxYear_SelectedIndexChanged;
        }
    }

    #pragma warning disable IDE1006
    private void ddlTaxYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            PopulateList();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }
    #pragma warning restore IDE1006

    /// <summary>
    /// Rebuilds the history list for the selected year. Users with the Preparer, Reviewer or
    /// Approver role may get a first row with no Tag; that row stands for a new calculation. Every
    /// existing calculation is then listed, tagged with its CurrentCalculation.
    /// </summary>
    private void PopulateList()
    {
        lvCalculations.Items.Clear();

        var targetYear = (TaxYear) ddlTaxYear.SelectedValue;
        if (targetYear != null)
        {
            var period_root = DataTree
                .FindNodes(targetYear)
                .First()
                .FindNodes("TAX PERIODS")
                .First();

            var periodsNode = period_root.FirstChild;
            // Disabled first, so users without one of the three roles cannot press it until a row
            // is selected.
            btnFinish.Enabled = false;
            if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") ||
                Program.Roles.Contains("Approver"))
            {
                btnFinish.Enabled = true;

                // A blank TaxPeriod stands in when the year has no periods; its default EndDate
                // differs from the year end, so the no-periods branch below runs.
                var period = new TaxPeriod();
                if (periodsNode != null) period = periodsNode.Data as TaxPeriod;

                // The add-new row is offered only while the first period does not end on the tax
                // year end. When there are periods, it also needs that period to have
                // calculations, none of them in the "Locked" state. Example: if the first period
                // ends 31-Mar and the year ends 31-Mar, no row is added.
                if (!period.EndDate.Equals(targetYear.EndDate))
                    if (periodsNode != null)
                    {
                        var child = periodsNode.FindNodes("CALCULATIONS").First().FirstChild;
                        if (child != null)
                        {
                            var foundLock = false;

                            foreach (var cNode in child)
                                if ((cNode.Data as CurrentCalculation)!.StateName == "Locked")
                                {
                                    foundLock = true;
                                    break;
                                }

                            if (!foundLock)
                            {
                                var lv = new ListViewItem
                                {
                                    Text = "Double click to Add New Calculation.",
                                    Font = new(FontFamily.GenericSansSerif, 8F, FontStyle.Italic)
                                };
                                lvCalculations.Items.Add(lv);
                            }
                        }
                    }
                    else
                    {
                        var lv = new ListViewItem
                        {
                            Text = "Double click to Add New Calculation.",
                            Font = new(FontFamily.GenericSansSerif, 8F, FontStyle.Italic)
                        };
                        lvCalculations.Items.Add(lv);
                    }
            }

            // Iterates from the first period node through its sibling periods, adding one row per
            // calculation.
            if (periodsNode != null)
                foreach (var pNode in periodsNode)
                {
                    var tp = pNode.Data as TaxPeriod;
                    var callRoot = pNode.FindNodes("CALCULATIONS").First().FirstChild;
                    if (callRoot != null)
                        foreach (var cNode in callRoot)
                        {
                            var calc = cNode.Data as CurrentCalculation;
                            var lv = new ListViewItem { Text = tp.Description };
                            lv.SubItems.Add(calc!.StateName);
                            // The Start column shows the tax year start for every row, not the
                            // period start, as lblLastTaxPeriod does in Step1.
                            lv.SubItems.Add(targetYear.StartDate.ToString("d-MMM-yyyy"));
                            lv.SubItems.Add(tp.EndDate.ToString("d-MMM-yyyy"));
                            lv.Tag = calc;
                            lvCalculations.Items.Add(lv);
                        }
                }

            // Users without one of the roles can only open existing calculations, so the button is
            // relabelled when there is something to open.
            if (!(Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") ||
                  Program.Roles.Contains("Approver")) && lvCalculations.Items.Count > 0)
                btnFinish.Text = "Open";
        }
        else
            btnFinish.Enabled = false;
    }

    #pragma warning disable IDE1006
    /// <summary>
    /// Enabled only while a tagged row is selected, so the Tag cast below has a calculation. It
    /// climbs two Parent levels at a time (past each CALCULATIONS, TAX PERIODS and TAX YEARS label
    /// node) to reach the period, the year and the company.
    /// </summary>
    private void btnEditDetails_Click(object sender, EventArgs e)
    {
        var selectedCalc = (CurrentCalculation) lvCalculations.SelectedItems[0].Tag;

        var taxPeriodNode = DataTree.FindNodes(selectedCalc).First().Parent.Parent;
        var taxYearNode = taxPeriodNode.Parent.Parent;
        var companyNode = taxYearNode.Parent.Parent;

        var targetYear = taxYearNode.Data as TaxYear;
        var targetPeriod = taxPeriodNode.Data as TaxPeriod;
        var targetCompany = companyNode.Data as Company;

        var dialog = new Forms.Dialogs.CalculationDetails();
        // The end date may be edited only when the year and the period both have no earlier
        // sibling node; the dialog then caps it at the tax year end.
        if (taxYearNode.Previous == null &&
            taxPeriodNode.Previous == null)
        {
            dialog.DateEditable = true;
            dialog.MaxDate = targetYear.EndDate;
        }

        dialog.SelectedTaxPeriod = targetPeriod;
        if (dialog.ShowDialog(this) != DialogResult.OK) return;

        try
        {
            Program.CursorWait();

            // The update is sent with a lock on the company, in the same form as the template and
            // create calls.
            var taxPeriodLock = Utils
                .CreateLockInfo(Guid.Empty, nameof(Company), targetCompany.ID, "CalcWiz", true);

            Utils.ServerPostCall<string>("Company/UpdateTaxPeriod",
                new()
                {
                    { "TaxPeriodID", targetPeriod.ID },
                    { "Description", dialog.NewDescription },
                    { "EndDate", dialog.NewEndDate },
                    { "LockInfo", taxPeriodLock }
                });

            Program.DoRefresh(new RefreshData("TaxCalculationWizard-EditDetails") { "TAX-PERIOD-CHANGED" });

            lvCalculations.BeginUpdate();
            lvCalculations.Items.Clear();
            lvCalculations.EndUpdate();

            // The child lists are cleared before their parents. Any SelectedIndexChanged handler
            // that fires on the way then finds a null selection, which each Populate method
            // tolerates. LoadLists then fetches a fresh tree with the edited period.
            ddlTaxYear.DataSource = null;
            ddlCompany.DataSource = null;
            ddlCompanyGroup.DataSource = null;
            LoadLists();
        }
        finally
        {
            Program.CursorNormal();
        }
    }

    /// <summary>
    /// A tagged selection means an existing calculation and opens it. Otherwise, including when the
    /// untagged add-new row is selected, the current wizard step runs. Exceptions from either step
    /// are reported here.
    /// </summary>
    private void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            if (lvCalculations.SelectedItems.Count > 0 &&
                lvCalculations.SelectedItems[0].Tag != null)
                Open();
            else if (CurrentStep == WizardStep.Step1)
                Step1();
            else if (CurrentStep == WizardStep.Step2)
                Step2();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }
    #pragma warning restore IDE1006

    /// <summary>
    /// Validates the company and gets its templates in place, then finds the period the new one
    /// must follow and prefills the step-two controls. It returns early, staying on page one,
    /// whenever a check fails.
    /// </summary>
    private void Step1()
    {
        if (ddlCompany.SelectedValue == null)
        {
            XtraMessageBox.Show("You must select a company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return;
        }

        var company = (Company) ddlCompany.SelectedValue;
        var coNode = DataTree.FindNodes(company).First();
        #region Ensure templates exist

        // Journal templates are checked only when calculation templates already exist. When both
        // are missing, the first branch handles both: its messages name calculation and journal
        // templates.
        var first = coNode.FindNodes("CALC TEMPLATES").First();
        if (first.FirstChild == null)
        {
            // A Company with ID 0 means no source company was chosen; the server call below then
            // imports defaults instead of copying.
            var copyCompany = new Company();

            if (XtraMessageBox.Show("Calculation and journal templates have not been created.\nWould you like to copy then from another company?",
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                var cos = new CompanySelector(0);
                if (cos.ShowDialog(this) == DialogResult.OK)
                    copyCompany = cos.SelectedCompany;
                else
                {
                    XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.",
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
            }
            else if (XtraMessageBox.Show("Would you like to create default calculation and journal templates for this company?",
                         Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.",
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            Program.CursorWait();

            try
            {
                var companyLock = Utils
                    .CreateLockInfo(Guid.Empty, nameof(Company), company.ID, "CalcWiz", true);

                // ID 0 means the user agreed to default templates; otherwise the selected
                // company's templates are copied.
                if (copyCompany.ID == 0)
                {
                    Utils.ServerPostCall<string>("Template/ImportCalculationTemplates",
                        new()
                        {
                            { "CompanyID", company.ID },
                            { "LockInfo", companyLock }
                        });
                }
                else
                {
                    Utils.ServerPostCall<string>("Template/CopyCalculationTemplates",
                        new()
                        {
                            { "CompanyID", company.ID },
                            { "CopyCompanyID", copyCompany.ID },
                            { "LockInfo", companyLock }
                        });
                }
            }
            finally
            {
                Program.CursorNormal();
            }
        }
        else
        {
            first = coNode.FindNodes("JNL TEMPLATES").First();
            if (first.FirstChild == null)
            {
                var copyCompany = new Company();

                if (XtraMessageBox.Show("Journal templates have not been created.\nWould you like to copy then from another company?",
                        Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var cos = new CompanySelector(0);
                    if (cos.ShowDialog(this) == DialogResult.OK)
                        copyCompany = cos.SelectedCompany;
                    else
                    {
                        XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.",
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                }
                else if (XtraMessageBox.Show("Would you like to create default journal templates for this company?",
                             Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.",
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                Program.CursorWait();

                try
                {
                    var companyLock = Utils
                        .CreateLockInfo(Guid.Empty, nameof(Company), company.ID, "CalcWiz", true);

                    if (copyCompany.ID == 0)
                    {
                        Utils.ServerPostCall<string>("Template/ImportJournalTemplates",
                            new()
                            {
                                { "CompanyID", company.ID },
                                { "LockInfo", companyLock }
                            });
                    }
                    else
                    {
                        Utils.ServerPostCall<string>("Template/CopyJournalTemplates",
                            new()
                            {
                                { "CompanyID", company.ID },
                                { "CopyCompanyID", copyCompany.ID },
                                { "LockInfo", companyLock }
                            });
                    }
                }
                finally
                {
                    Program.CursorNormal();
                }
            }
        }
        #endregion

        // Setting the end date runs the month-end snap. Setting the start date then fires
        // dtpStartDate_ValueChanged, which moves the end to the last day of that month. The Tag
        // holds the real start date because the start picker is disabled.
        dtpEndDate.Value = DateTime.Now.Date;
        dtpStartDate.Value = dtpEndDate.Value;
        dtpStartDate.Tag = dtpStartDate.Value;

        var targetYear = (TaxYear) ddlTaxYear.SelectedValue;
        var tyNode = DataTree.FindNodes(targetYear).First();
        // The first period node of the selected year is treated as the period to follow.
        var periodsNode = tyNode.FindNodes("TAX PERIODS").First().FirstChild;

        var thisPeriod = new TaxPeriod();
        if (periodsNode != null)
            thisPeriod = periodsNode.Data as TaxPeriod;

        CurrentTaxPeriod = thisPeriod;
        // No period in this year yet: the following sibling year node is inspected, which the
        // message treats as the previous tax year. If it has periods, its first period must end on
        // that year's end date; that period is then the one to follow.
        if (thisPeriod.ID == 0)
        {
            var nextTaxYear = tyNode.Next;
            var nextYear = new TaxYear();
            if (nextTaxYear != null) nextYear = nextTaxYear.Data as TaxYear;

            if (nextYear.ID != 0)
            {
                var nextTaxPeriodNode = nextTaxYear!.FindNodes("TAX PERIODS").First().FirstChild;
                if (nextTaxPeriodNode != null)
                    thisPeriod = nextTaxPeriodNode.Data as TaxPeriod;

                if (thisPeriod.ID != 0)
                {
                    if (!thisPeriod.EndDate.Equals(nextYear.EndDate))
                    {
                        XtraMessageBox.Show("You cannot create a new tax calculation until you have completed all tax calculations for the previous tax year.",
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }

                    CurrentTaxPeriod = thisPeriod;
                }
                else
                {
                    lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";

                    txtTaxRate.Text = targetYear.TaxRate.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);

                    dtpStartDate.Value = targetYear.StartDate.Date;
                    dtpStartDate.Tag = dtpStartDate.Value;

                    // A start on the 1st gives the last day of its month. Example: 1-Mar plus 31
                    // days is 1-Apr, minus one is 31-Mar.
                    var days = DateTime.DaysInMonth(dtpStartDate.Value.Year, dtpStartDate.Value.Month);
                    dtpEndDate.Value = dtpStartDate.Value.AddDays(days).AddDays(-1);
                }
            }
            else
            {
                lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";

                txtTaxRate.Text = targetYear.TaxRate.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);

                dtpStartDate.Value = targetYear.StartDate.Date;
                dtpStartDate.Tag = dtpStartDate.Value;

                var days = DateTime.DaysInMonth(dtpStartDate.Value.Year, dtpStartDate.Value.Month);
                dtpEndDate.Value = dtpStartDate.Value.AddDays(days).AddDays(-1);
            }
        }
        else if (thisPeriod.EndDate.Date.Equals(targetYear.EndDate.Date))
        {
            XtraMessageBox.Show("No more calculations can be created for the current tax year.",
                Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return;
        }

        if (thisPeriod.ID != 0)
        {
            // Only the first calculation of the period is checked; a missing calculation node lets
            // the wizard continue.
            var calcNode = DataTree.FindNodes(thisPeriod).First().FindNodes("CALCULATIONS").First().FirstChild;

            if (calcNode != null)
            {
                PreviousCalculation = calcNode.Data as CurrentCalculation;
                if (PreviousCalculation != null && PreviousCalculation.StateName is not ("Approved" or "Audited"))
                {
                    XtraMessageBox.Show("You cannot create a new tax calculation until the previous one has been approved or audited.",
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
            }

            lblLastTaxPeriod.Text = thisPeriod.Description + " (" +
                                    targetYear.StartDate.ToString("dd-MM-yyyy") +
                                    " to " + thisPeriod.EndDate.ToString("dd-MM-yyyy") + ")";

            // Setting the start picker fires its ValueChanged handler and moves the end date; the
            // end is recomputed below, so this order matters.
            dtpStartDate.Value = targetYear.StartDate.Date;

            // The new period starts the day after the last one ends. Example: last end 31-Mar-2023
            // gives 1-Apr-2023 and an end of 1-May-2023 minus one day, 30-Apr-2023; with
            // chkMonthEnd checked, any other end date is then snapped to its month end.
            var newDate = thisPeriod.EndDate.Date.AddDays(1);
            dtpStartDate.Tag = newDate;

            var days = DateTime.DaysInMonth(newDate.Year, newDate.Month);
            var newDT = newDate.AddDays(days);
            dtpEndDate.Value = newDT.AddDays(-1);

            txtTaxRate.Text = thisPeriod.TaxRate.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        CurrentStep = WizardStep.Step2;

        btnBack.Enabled = true;
        btnFinish.Text = "&Finish";
        grpStep1.Visible = false;
        grpStep2.Visible = true;

        // Proposes a description from the end month, for example "Apr 2023", selected so typing
        // replaces it.
        txtDescription.Text = dtpEndDate.Value.ToString("MMM yyyy");
        txtDescription.SelectAll();
        txtDescription.Focus();
    }

    /// <summary>
    /// Validates the second page, then creates the period and its calculations on the server. After
    /// each failed check it shows a message, puts back a usable date and returns without creating
    /// anything.
    /// </summary>
    private void Step2()
    {
        if (string.IsNullOrEmpty(txtDescription.Text))
        {
            XtraMessageBox.Show("You must specify a tax period description.", Text,
                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            txtDescription.Focus();
            return;
        }

        if (string.IsNullOrEmpty(txtTaxRate.Text))
        {
            XtraMessageBox.Show("You must specify a tax rate.", Text, MessageBoxButtons.OK,
                MessageBoxIcon.Stop);
            txtTaxRate.Focus();
            return;
        }

        // The real start date is the Tag set in Step1 or in an earlier failed check; the disabled
        // picker may show a different date.
        var startDT = (DateTime) dtpStartDate.Tag;

        // Used to reset a bad end date to the last day of the start month. Example: a start of
        // 1-Feb-2024 gives 29 days and an end of 29-Feb-2024.
        var maxDays = DateTime.DaysInMonth(startDT.Year, startDT.Month);

        if (dtpEndDate.Value < startDT)
        {
            XtraMessageBox.Show("The end date of the new tax period cannot be before the start date of the new tax period.",
                Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            dtpEndDate.Value = startDT.AddDays(maxDays - 1);
            return;
        }

        var targetTaxYear = (TaxYear) ddlTaxYear.SelectedValue;

        if (startDT > targetTaxYear.EndDate)
        {
            XtraMessageBox.Show("The new period cannot fall outside the tax year.", Text,
                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            // Resets the start to the day after the last period, or to the year start when there
            // is none, and copies it into Tag so the next attempt uses it.
            if (CurrentTaxPeriod.ID != 0)
                dtpStartDate.Value = CurrentTaxPeriod.EndDate.Date.AddDays(1);
            else
                dtpStartDate.Value = targetTaxYear.StartDate.Date;

            dtpStartDate.Tag = dtpStartDate.Value;
            return;
        }

        if (startDT < targetTaxYear.StartDate.Date)
        {
            XtraMessageBox.Show("The new period cannot begin before the start date of the tax year.",
                Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            if (CurrentTaxPeriod.ID != 0)
                dtpStartDate.Value = CurrentTaxPeriod.EndDate.Date.AddDays(1);
            else
                dtpStartDate.Value = targetTaxYear.StartDate.Date;

            dtpStartDate.Tag = dtpStartDate.Value;
            return;
        }

        if (dtpEndDate.Value.Date > targetTaxYear.EndDate.Date)
        {
            XtraMessageBox.Show("The new period cannot end after the end date of the tax year.", Text,
                MessageBoxButtons.OK, MessageBoxIcon.Stop);
            dtpEndDate.Value = startDT.Date.AddDays(maxDays - 1);
            return;
        }

        // Rejects a start on or before the last period's end; this check applies only when a
        // previous period exists.
        if (CurrentTaxPeriod.ID != 0 && startDT.Date <= CurrentTaxPeriod.EndDate.Date)
        {
            XtraMessageBox.Show("The start date of the new tax period cannot be before the end date of the last tax period.",
                Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            dtpStartDate.Value = CurrentTaxPeriod.EndDate.Date.AddDays(1);
            dtpStartDate.Tag = dtpStartDate.Value;
            return;
        }

        var tpDesc = txtDescription.Text;
        var tpDate = dtpEndDate.Value.Date;
        // Parsed with the invariant culture, as the rate was formatted in Step1. Text that does
        // not parse throws, and btnFinish_Click reports the error.
        var tpTaxRate = decimal.Parse(txtTaxRate.Text, System.Globalization.CultureInfo.InvariantCulture);

        var targetCompany = (Company) ddlCompany.SelectedValue;
        var lockInfo = Utils
            .CreateLockInfo(Guid.Empty, nameof(Company), targetCompany.ID, "CalcWiz", true);

        var newTaxPeriod = new TaxPeriod
        {
            Description = tpDesc,
            StartDate = startDT,
            EndDate = tpDate,
            TaxRate = tpTaxRate
        };

        // The server returns the new calculation's ID, which is kept below before the form closes.
        var newCalcID = Utils.ServerPostCall<int>("Calculation/CreateCalculations",
            new()
            {
                { "CompanyID", targetCompany.ID },
                { "TaxYearID", targetTaxYear.ID },
                { "TaxPeriod", newTaxPeriod },
                { "LockInfo", lockInfo }
            });

        Program.DoRefresh(new RefreshData("TaxCalculationWizard-NewCalculation") { "NEW-CALCULATION" });
        NewCalculationCompanyID = targetCompany.ID;
        NewCalculationID = newCalcID;
        Close();
    }

    #pragma warning disable IDE1006
    /// <summary>
    /// Only does something on page two. It returns to page one without clearing the step-two
    /// values, which Step1 prefills again on the next Next.
    /// </summary>
    private void btnBack_Click(object sender, EventArgs e)
    {
        try
        {
            if (CurrentStep == WizardStep.Step2)
            {
                CurrentStep = WizardStep.Step1;
                grpStep1.Visible = true;
                grpStep2.Visible = false;
                btnFinish.Text = "&Next";
                btnBack.Enabled = false;
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Keeps the button labels and states in line with the selection. A tagged row allows Edit
    /// Details and Open; the untagged add-new row means Next for users with one of the roles. Users
    /// without a role can only Open, and with nothing selected their button is disabled.
    /// </summary>
    private void lvCalculations_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            btnEditDetails.Enabled = false;
            if (lvCalculations.SelectedItems.Count > 0)
            {
                btnFinish.Enabled = true;
                if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") ||
                    Program.Roles.Contains("Approver"))
                {
                    if (lvCalculations.SelectedItems[0].Tag != null)
                    {
                        btnEditDetails.Enabled = true;
                        btnFinish.Text = "Open";
                    }
                    else
                        btnFinish.Text = "Next";
                }
                else
                    btnFinish.Text = "Open";
            }
            else
            {
                if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") ||
                    Program.Roles.Contains("Approver"))
                    btnFinish.Text = "Next";
                else
                    btnFinish.Enabled = false;
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }
    #pragma warning restore IDE1006

    /// <summary>
    /// Shows the selected calculation in the main form and closes the wizard. Both callers check
    /// first that the selected row has a Tag.
    /// </summary>
    private void Open()
    {
        if (lvCalculations.Items.Count == 0)
            return;

        if (lvCalculations.SelectedItems[0] == null)
        {
            XtraMessageBox.Show("You must select a calculation.", Text, MessageBoxButtons.OK,
                MessageBoxIcon.Stop);
            return;
        }

        var selectedCalc = (CurrentCalculation) lvCalculations.SelectedItems[0].Tag;

        // Six Parent steps climb from the calculation through CALCULATIONS, the period, TAX
        // PERIODS, the year and TAX YEARS up to the company node.
        var currentCompany = DataTree
            .FindNodes(selectedCalc)
            .First()
            .Parent!
            .Parent!
            .Parent!
            .Parent!
            .Parent!
            .Parent!
            .Data as Company;

        Program.MainTCForm.ShowCTC(currentCompany.ID, selectedCalc.ID);
        Close();
    }

    #pragma warning disable IDE1006
    /// <summary>
    /// Double-clicking a tagged row opens it; double-clicking the add-new row runs Step1.
    /// </summary>
    private void lvCalculations_ItemActivate(object sender, EventArgs e)
    {
        try
        {
            if (lvCalculations.SelectedItems[0].Tag != null)
                Open();
            else
                Step1();
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    /// Moves the end date to the last day of the start date's month by taking the first of the next
    /// month minus one day. Example: 15-Dec-2023 wraps to 1-Jan-2024, giving 31-Dec-2023.
    /// </summary>
    private void dtpStartDate_ValueChanged(object sender, EventArgs e)
    {
        try
        {
            var origDate = dtpStartDate.Value;
            var month = origDate.Month;
            var year = origDate.Year;
            var nextMonth = month + 1;
            if (nextMonth == 13)
            {
                nextMonth = 1;
                year++;
            }

            // Setting the end date here also triggers dtpEndDate_ValueChanged.
            dtpEndDate.Value = new DateTime(year, nextMonth, 1).AddDays(-1);
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    /// While chkMonthEnd is checked, any end date is moved to the last day of its month. Example:
    /// 14-Feb-2024 becomes 29-Feb-2024. The assignment re-enters this handler, which computes the
    /// same date.
    /// </summary>
    private void dtpEndDate_ValueChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkMonthEnd.Checked)
            {
                var d1 = dtpEndDate.Value.Date;
                dtpEndDate.Value = new DateTime(d1.Year, d1.Month, DateTime.DaysInMonth(d1.Year, d1.Month));
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }

    /// <summary>
    /// Checking the box snaps the current end date to its month end at once; unchecking leaves the
    /// date as it is.
    /// </summary>
    private void chkMonthEnd_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkMonthEnd.Checked)
            {
                var d1 = dtpEndDate.Value.Date;
                dtpEndDate.Value = new DateTime(d1.Year, d1.Month, DateTime.DaysInMonth(d1.Year, d1.Month));
            }
        }
        catch (Exception ex)
        {
            Program.HandleError(ex);
        }
    }
    #pragma warning restore IDE1006

    /// <summary>
    /// Only the company is stored. It must be called before the form loads for the company to be
    /// preselected on the first fill; later group changes also reapply it.
    /// </summary>
    public void PresetWizardChoices(Company company, CurrentCalculation calculation, ProvTaxYear provTaxYear, TRYear trYear)
    {
        preload_company = company;
    }

    #endregion

    /// <summary>
    /// Disposes the designer's component container when there is one, then the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
            components.Dispose();
        
        base.Dispose(disposing);
    }
}
