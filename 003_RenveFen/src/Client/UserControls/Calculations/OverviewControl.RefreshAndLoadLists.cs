using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout.Drawing;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.WebApiClient;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.Extensions;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using Group = RenveFen.Data.Group;

namespace RenveFen.Client.UserControls.Calculations
{
    public partial class OverviewControl : RefreshControl, IMessageFilter
    {
#if RENVEFEN_OTHER_VERSION // second declaration of these fields; the built copies are in OverviewControl.cs
        private readonly CarbonXDataProviderClient _dataProviderClient;
        private int _unreadMessageCount;
        private int _displayYearStart;
        private int _displayYearEnd;
        public int _displayDefaultYearEnd;
        private List<DataProviderDto> _dataProviderData;
        private Position? _lastSelectedCellPosition;
#endif

        public override void OnClose()
        {
            // The group filter drop-down is unlinked from the main form before closing so the main
            // form no longer refers to this control's drop-down.
            Program.MainTCForm.RemoveLinkedGroupFilter(FilterGroupDropDown);
            System.Windows.Forms.Application.RemoveMessageFilter(this);

            base.OnClose();
        }

        public override string Title => "Group Overview";

        public override void DoRefresh()
        {
            LoadLists();
            CalculateBounds();
            // The current group selection is read after the lists are reloaded and reapplied so
            // the user's chosen group is kept across a refresh.
            var index = Helpers.DevXControlHelper.ComboBoxHelper.GetSelectedIndex(FilterGroupDropDown);
            PopulateGroupsDevX(index);
            LoadOverviewSettings();

            base.DoRefresh();
        }

        private void DoRefreshAndKeepFocus()
        {
            // The position is captured before DoRefresh because the refresh rebuilds the grid and
            // can change or clear the current selection.
            var activeCell = _lastSelectedCellPosition ?? Position.Empty;

            DoRefresh();

            if (activeCell.IsEmpty()) return;

            // The grid may have fewer rows or columns after reloading, so a saved position outside
            // the new bounds is dropped instead of being focused.
            if (activeCell.Row >= gOverview.RowsCount || activeCell.Column >= gOverview.ColumnsCount) return;
            if (activeCell.Row < 0 || activeCell.Column < 0) return;

            // Clearing the old selection first leaves only the restored cell selected, rather than
            // adding it to whatever the rebuilt grid selected.
            gOverview.Selection.ResetSelection(false);
            gOverview.Selection.Focus(activeCell, true);
            gOverview.Selection.SelectCell(activeCell, true);
            gOverview.ShowCell(activeCell, true);
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // The base rules are checked first; this override only adds the case where the
            // Overview window type is requested explicitly.
            if (base.CanBringToFront(matchList)) return true;

            if (matchList == null) return false;

            try
            {
                // Both checks are needed: the key must exist before the indexer is read, otherwise
                // the lookup throws.
                return matchList.ContainsKey("RequestedWindowType") && (matchList["RequestedWindowType"] == "Overview");
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }

            return false;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F5)
            {
                // F5 is consumed here and returns true so it does not reach the base handler or
                // child controls.
                DoRefreshAndKeepFocus();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                base.RefreshForm(sender, e);

                //Refresh the data if a company, tax year (or tax period) has been updated, deleted
                var refreshOverview = false;
                var updateUnreadCount = false;
                if (e.Objects != null)
                {
                    // Any one of these change keys triggers a full reload; the unread count is
                    // checked separately, so a notification carrying both keys reloads and then
                    // updates the count again.
                    if (e.Objects.ContainsKey("COMPANY-UPDATED") ||
                        e.Objects.ContainsKey("REVIEW-COMMENT-UPDATED") ||
                        e.Objects.ContainsKey("NEW-CALCULATION") ||
                        e.Objects.ContainsKey("TAX-YEAR-CHANGED") ||
                        e.Objects.ContainsKey("TAX-PERIOD-CHANGED") ||
                        e.Objects.ContainsKey("CALCULATION-STATE-CHANGED") ||
                        e.Objects.ContainsKey("PROVISIONAL-TAX-YEAR-CHANGED") ||
                        e.Objects.ContainsKey("PROVISIONAL-STATE-CHANGED") ||
                        e.Objects.ContainsKey("TAX-RETURN-YEAR-CHANGED") ||
                        e.Objects.ContainsKey("TAX-RETURN-STATE-CHANGED") ||
                        e.Objects.ContainsKey("REFRESH-OVERVIEW"))
                    {
                        refreshOverview = true;
                    }

                    if (e.Objects.ContainsKey("UPDATE-UNREAD-COUNT"))
                        updateUnreadCount = true;
                }

                if (refreshOverview)
                {
                    DoRefreshAndKeepFocus();
                }

                if (updateUnreadCount)
                    UpdateUnreadMessageCount();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void UpdateUnreadMessageCount()
        {
            _unreadMessageCount = Utils.ServerPostCall<int>("Message/GetUnreadMessageCount", null);

            // With zero unread messages the button is hidden; otherwise the caption uses singular
            // wording for exactly one, for example "1 new message" and "3 new messages".
            if (_unreadMessageCount == 0)
                taskMessagesBtn.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            else
            {
                taskMessagesBtn.Caption = _unreadMessageCount == 1 ? "1 new message" : string.Format("{0} new messages", _unreadMessageCount);

                taskMessagesBtn.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            }
        }

        private void LoadLists()
        {
            SetUpDateRanges();

            // The start year comes from SetUpDateRanges, which must run first; the range always
            // covers whole calendar years, from 1 January to 31 December.
            var startDate = new DateTime(_displayYearStart, 1, 1);
            // When no end year is set, the default end year is used, so a range such as 2019 to 0
            // is sent as 1 January 2019 to 31 December of the default year.
            var endDate = _displayYearEnd == 0 ? new DateTime(_displayDefaultYearEnd, 12, 31) : new DateTime(_displayYearEnd, 12, 31);

            var parameters = new Dictionary<string, object>
            {
                { "StartDate", startDate },
                { "EndDate", endDate },
            };
            var xmlDoc = new XPathDocument(new System.IO.StringReader(Utils.ServerPostCall<string>("Global/GetOverviewXML", parameters)));
            var xmlNav = xmlDoc.CreateNavigator();

            _loadedGroups = new List<Group>();
            _companiesPerGroup = new Dictionary<int, List<Company>>();
            _companyGroups = new Dictionary<int, List<Group>>();
            _taxYears = new Dictionary<int, List<TaxYear>>();
            _taxPeriods = new Dictionary<int, List<TaxPeriod>>();
            _provTaxYears = new Dictionary<int, List<ProvTaxYear>>();
            _provTaxPeriods = new Dictionary<int, List<ProvTaxPeriod>>();
            _trYears = new Dictionary<int, List<TRYear>>();

            var settings = xmlNav.ParseAndCreateFromXML<UserSetting>("ov"); //load the user settings for the overview form
            // The previous mode is reset to the loaded mode on every reload, so the two only
            // differ after a later change in the session.
            _displayMode = settings.CalculationDisplayMode;
            _prevDisplayMode = _displayMode;

            var obj = new Group();
            // Key -1 collects every company except those in at least one group flagged
            // ExcludeFromAllCompaniesList; key 0 holds only companies with no group at all. A
            // company in no group lands in both lists.
            _companiesPerGroup[-1] = new List<Company>(); //ungrouped ignoring flag ExcludeFromAllCompaniesList
            _companiesPerGroup[0] = new List<Company>(); //ungrouped

            foreach (XPathNavigator groupNav in xmlNav.Select($"ov/gl/{obj.XmlElementName}"))
            {
                obj = groupNav.CreateFromXML<Group>();
                _loadedGroups.Add(obj);
                _companiesPerGroup[obj.ID] = new List<Company>();
            }
            Program.MainTCForm.Groups = _loadedGroups;

            var company = new Company();

            foreach (XPathNavigator companyNav in xmlNav.Select($"ov/col/{company.XmlElementName}"))
            {
                company = companyNav.CreateFromXML<Company>();

                // Each company gets fresh lists keyed by its ID; if the same company ID appears
                // twice, the later entry replaces the earlier lists.
                _companyGroups[company.ID] = new List<Group>();
                _taxYears[company.ID] = new List<TaxYear>();
                _provTaxYears[company.ID] = new List<ProvTaxYear>();
                _trYears[company.ID] = new List<TRYear>();

                var isUngrouped = true;
                var shouldBeIgnored = false;

                obj = new Group();
                foreach (XPathNavigator groupNav in companyNav.Select($"gl/{obj.XmlElementName}"))
                {
                    isUngrouped = false;
                    obj = groupNav.CreateFromXML<Group>();
                    // This assumes every group listed under a company was also listed in the
                    // top-level group list; a group ID seen only here has no entry and the indexer
                    // throws.
                    _companiesPerGroup[obj.ID].Add(company);

                    if (obj.ExcludeFromAllCompaniesList)
                        shouldBeIgnored = true;

                    // A company can list the same group more than once, so duplicates are skipped
                    // here, while the per-group company list above still receives each occurrence.
                    if (!_companyGroups[company.ID].Contains(obj))
                        _companyGroups[company.ID].Add(obj);
                }

                //ungrouped ignoring flag ExcludeFromAllCompaniesList
                if (!shouldBeIgnored)
                    _companiesPerGroup[-1].Add(company);

                //ungrouped
                if (isUngrouped)
                    _companiesPerGroup[0].Add(company);

                var taxYear = new TaxYear();
                foreach (XPathNavigator taxYearNav in companyNav.Select($"tyl/{taxYear.XmlElementName}"))
                {
                    taxYear = taxYearNav.CreateFromXML<TaxYear>();
                    _taxYears[company.ID].Add(taxYear);

                    _taxPeriods[taxYear.ID] = new List<TaxPeriod>();
                    var taxPeriod = new TaxPeriod();
                    foreach (XPathNavigator taxPeriodNav in taxYearNav.Select($"tpl/{taxPeriod.XmlElementName}"))
                    {
                        taxPeriod = taxPeriodNav.CreateFromXML<TaxPeriod>();
                        _taxPeriods[taxYear.ID].Add(taxPeriod);

                        _calculations[taxPeriod.ID] = taxPeriodNav.ParseAndCreateFromXML<CurrentCalculation>();
                    }
                    // Periods are sorted by end date after loading so they are shown in date order
                    // whatever order the server returns them in.
                    _taxPeriods[taxYear.ID] = _taxPeriods[taxYear.ID].OrderBy(txp => txp.EndDate).ToList();
                }

                var provTaxYear = new ProvTaxYear();
                foreach (XPathNavigator provTaxYearNav in companyNav.Select($"ptyl/{provTaxYear.XmlElementName}"))
                {
                    provTaxYear = provTaxYearNav.CreateFromXML<ProvTaxYear>();
                    _provTaxYears[company.ID].Add(provTaxYear);

                    _provTaxPeriods[provTaxYear.ID] = new List<ProvTaxPeriod>();
                    var provTaxPeriod = new ProvTaxPeriod();
                    foreach (XPathNavigator provTaxPeriodNav in provTaxYearNav.Select($"ptpl/{provTaxPeriod.XmlElementName}"))
                    {
                        provTaxPeriod = provTaxPeriodNav.CreateFromXML<ProvTaxPeriod>();
                        _provTaxPeriods[provTaxYear.ID].Add(provTaxPeriod);

                        _provHeaders[provTaxPeriod.ID] = provTaxPeriodNav.ParseAndCreateFromXML<ProvHeader>();
                    }
                    // Provisional periods are ordered by display date rather than end date.
                    _provTaxPeriods[provTaxYear.ID] = _provTaxPeriods[provTaxYear.ID].OrderBy(txp => txp.DisplayDate).ToList();
                }

                //Fetch TR Year List
                _trYears[company.ID].AddRange(companyNav.ParseAndCreateListFromXML<TRYear>("tryl"));
            }

            var userHasCarbonXRole = Utils.ServerPostCall<bool>("Manager/CheckIfUserHasCarbonXRole", new Dictionary<string, object> { { "UserID", Program.CurrentUser.ID } });

            // Data providers are loaded only for a mode containing "G" or equal to "A", and only
            // when the user has the CarbonX role; otherwise the field is set to null, so readers
            // must handle null.
            if ((_displayMode.Contains("G") || _displayMode == "A") && userHasCarbonXRole)
                _dataProviderData = _dataProviderClient.GetDataProvidersWithHierarchyAsync().Result.ToList();
            else
                _dataProviderData = null;

            UpdateUnreadMessageCount();

            Workflow();
        }

        private void Workflow()
        {
            // With no groups loaded the grid is disabled, so users cannot interact with an empty
            // overview.
            gOverview.Enabled = _loadedGroups.Count > 0;
        }
    }
}
