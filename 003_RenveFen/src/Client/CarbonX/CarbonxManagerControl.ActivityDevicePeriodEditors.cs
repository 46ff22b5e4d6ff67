#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using FluentDateTime;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;
using UserControl = DevExpress.XtraEditors.XtraUserControl;

#endregion

namespace RenveFen.Client.CarbonX

{
    public partial class CarbonxManagerControl : UserControl, IDocumentControl
    {
        private void EditActivity(ActivityDto activityDto, TreeListNode parentNode)
        {
            Proc.TraceIn(new object[] { $"{nameof(activityDto)}", activityDto,$"{nameof(parentNode)}", parentNode });
            try
            {
                // The final true is passed on to EditDto as for the other item kinds; the lookups
                // fill the IPCC code and facility lists.
                EditDto(
                activityDto,
                "Activity",
                parentNode,
                CreateOrUpdateActivityNode,
                async dto =>
                {
                    return (await _activityClient.AddOrUpdateItemAsync(dto));
                },
                async dto => await _activityClient.DeleteItemAsync(dto),
                new List<GenericLookupInfo<ActivityDto>>()
                {
                new GenericLookupInfo<ActivityDto>(
                new List<Expression<Func<ActivityDto, object>>>{ dto=>dto.IPCCCode },
                LoadIpccCodesAsync,
                "DisplayIPCCCode","IPCCCode","Id",new Dictionary<string, string>(){ {"IPCCCode",null} }
                ),
                new GenericLookupInfo<ActivityDto>(
                new List<Expression<Func<ActivityDto, object>>>{ dto=>dto.FacilityId },
                LoadFacilitiesAsync,
                "Name","Id","Id" ,null)
                 },
                 true
                );
            }
            catch(Exception exception)
            {
                // The exception is traced and rethrown unchanged, so callers still see the
                // original stack.
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.LoadAndYearEditing.cs (it fits the CarbonX v2 clients and the Data.DeleteObjectResult enum)
        /// <summary>
        /// Declared async void, so any exception rethrown here goes to the UI thread's handler
        /// instead of the caller.
        /// </summary>
        private async void EditYear(YearDto yearDto, TreeListNode parentNode)
        {
            Proc.TraceIn(new object[] { $"{nameof(yearDto)}", yearDto,$"{nameof(parentNode)}", parentNode });
            try
            {
                EditDto(
                    yearDto,
                    "Year",
                    parentNode,
                    CreateOrUpdateYearNode,
                    async dto =>
                {
                    return (await _yearsClient.AddOrUpdateItemAsync(dto));
                },
                async dto => await _yearsClient.DeleteItemAsync(dto),
                new List<GenericLookupInfo<YearDto>>()
                ,true
            );
            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }
#endif

        private void EditDevice(DeviceDto deviceDto, TreeListNode parentNode)
        {
            Proc.TraceIn(new object[] { $"{nameof(deviceDto)}", deviceDto, $"{nameof(parentNode)}", parentNode });
            try
            {
                EditDto(
                 deviceDto,
                 "Device",
                 parentNode,
                 CreateOrUpdateDeviceNode,
                 async dto =>
                 {
                     return (await _devicesClient.AddOrUpdateItemAsync(dto));
                 },
                 async dto => await _devicesClient.DeleteItemAsync(dto),
                 new List<GenericLookupInfo<DeviceDto>>()
                 {
                     new GenericLookupInfo<DeviceDto>(
                 new List<Expression<Func<DeviceDto, object>>>{ dto=>dto.ActivityId },
                LoadActivitiesAsync,
                "IPCCCode","Id","Id" ,new Dictionary<string, string>(){ {"IPCCCode",null} })
                 },
                 true
                );
            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }

        private void EditPeriod(PeriodDto periodDto, TreeListNode parentNode)
        {
            Proc.TraceIn(new object[] { $"{nameof(periodDto)}", periodDto, $"{nameof(parentNode)}", parentNode });
            try
            {
                string itemName = "Calculation Period";
                string text = $"Edit {itemName}...";
                CompanyYearDto companyYearDto = GetTagData<CompanyYearDto>(parentNode);
                DataProviderDto dataProvider = GetTagData<DataProviderDto>(parentNode,true);
                // The provider tagged on the tree may have no companies; the one with no tenant
                // provider is used instead, and First throws if none exists.
                if (dataProvider.Companies.Any() == false)
                {
                    // Blocks the UI thread on the call until the hierarchy is returned.
                    dataProvider = _dataProviderClient.GetDataProvidersWithHierarchyAsync(null).GetAwaiter().GetResult().Where(dp =>
        dp.TenantDataProvider == null
        ).First();
                    if (dataProvider.Companies.Any() == false)
                    {
                        XtraMessageBox.Show("Please link a company to DataProvider", "No Companies found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Proc.TraceOut();
                        return;
                    }
                }
                // Periods are taken in the order the client returns them, and the last one decides
                // where the next period starts.
                var periods = _periodsClient.GetItemsAsync(periodDto.CompanyYearId).Result.ToList();
                // The year is matched by its external id to the company year's import identifier;
                // if none matches, no new period is created.
                YearDto currentSelectedYearDto = _yearsClient.GetItemsAsync(dataProvider.Id).GetAwaiter().GetResult().FirstOrDefault(y => y.ExternalId == companyYearDto.ImportIdentifier);
                if (periodDto.Id == 0)
                {
                    text = $"New {itemName}...";
                    if (currentSelectedYearDto == null)
                    {
                        XtraMessageBox.Show("No year found for the selected company year", "Year not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Proc.TraceOut();
                        return;
                    }
                    PeriodDto lastPeriod = periods.LastOrDefault();
                    // A new period starts the month after the last existing one ends, or at the
                    // start of the year's calendar year when none exist yet. Example: last period
                    // ending 31 Mar gives 1 Apr to 30 Apr.
                    DateTime startDate = lastPeriod != null ? lastPeriod.EndDate.NextMonth().BeginningOfMonth() : currentSelectedYearDto.StartDate.BeginningOfYear();
                    DateTime endDate = startDate.EndOfMonth();
                    // Once the next month starts after the year's end date every month is taken,
                    // so nothing is created.
                    if (startDate > currentSelectedYearDto.EndDate)
                    {
                        XtraMessageBox.Show("Can't Create anymore periods", "Can't create any more periods", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Proc.TraceOut();
                        return;
                    }

                    // Only for years that started before the current calendar year, the end date
                    // is stretched to a financial year end instead of the single month.
                    if (currentSelectedYearDto.StartDate.Year < DateTime.Now.Year)
                    {
                        //Need to check if they are setup for more than one period
                        List<DateTime> preventviousFinancialYearEnds = dataProvider.Companies.First().FinancialYearEndDates.Where(d => d < currentSelectedYearDto.StartDate).ToList();
                        // Without a financial year end before this year's start there is no
                        // boundary to end the period on, so creation stops here.
                        if (preventviousFinancialYearEnds.Any() == false)
                        {
                            XtraMessageBox.Show($"{dataProvider.Companies.First().Name} requires a Financial Year End for {currentSelectedYearDto.Description} before a carbon tax calculation can be created", "Financial Tax Year end does not yet exist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Proc.TraceOut();
                            return;
                        }
                        // If the start month is on or after the first earlier financial year end's
                        // month, the period runs to the year's end date; otherwise it stops at
                        // the end of that month in the start date's year. Example: year end in February and start in
                        // April gives the year's end date.
                        endDate = startDate.Month >= preventviousFinancialYearEnds.First().Month ? currentSelectedYearDto.EndDate : startDate.AddMonths(preventviousFinancialYearEnds.First().Month - startDate.Month).EndOfMonth();
                    }

                    periodDto.StartDate = startDate;
                    periodDto.EndDate = endDate;
                    // The node is added before saving so the draft period shows in the tree
                    // straight away.
                    CreateOrUpdatePeriodNode(periodDto, parentNode);

                }
                var genericEditorControl = new GenericItemEditorControl(true)
                {
                    EditorParameters = new GenericEditorParameters<PeriodDto>(periodDto,
                        () => new PeriodDto(),
                        async dto =>
                        {
                            return (await _periodsClient.AddOrUpdateItemAsync(dto));
                        },
                        async dto => await _periodsClient.DeleteItemAsync(dto))
                    {
                       // Deleting a period is done without a confirmation prompt.
                       ConfirmDeletions = false
                    },
                    Text = text
                };
                genericEditorControl.ItemSaving += (sender, args) =>
                {

                };
                genericEditorControl.ItemSaved += (sender, args) =>
                {
                    CreateOrUpdatePeriodNode((PeriodDto)args.TargetItem, parentNode);
                    // Monthly provider periods are added only on insert, one per calendar month
                    // between the saved start and end dates, each filled from the active
                    // facilities for that month.
#if RENVEFEN_OTHER_VERSION // ItemSavedEventArgs.PerformActionResult, DataProviderDto.AddPeriod/ActiveFacilities, DataProviderPeriodDto, DataProviderPeriodType, GetDevicePeriodOutputs and Linq.GetMonths exist in no part (another generation of the CarbonX data model); the saved period is stored by the server and the tree node is updated above
                    if(args.PerformActionResult == PerformActionResult.RecordInserted)
                    {
                        if(currentSelectedYearDto != null)
                        {
                            CompanyDto companyDto = dataProvider.Companies.First();
                            // Dates are read from the captured periodDto, not from the saved item
                            // in the event arguments.
                            List<DateTime> monthDates = Linq.GetMonths((DateTime)periodDto.StartDate, (DateTime)periodDto.EndDate).ToList();
                            foreach (var period in (IEnumerable<DateTime>)monthDates)
                                dataProvider.AddPeriod(new DataProviderPeriodDto()
                                {
                                    CompanyId = companyDto.Id,
                                    DevicePeriodOutputs =
                                        GetDevicePeriodOutputs(dataProvider.ActiveFacilities, period)
                                            .ToList(),
                                    YearDescription = currentSelectedYearDto.Description,
                                    MonthDescription = $"{period: MMM yyyy}",
                                    StartDate = period.BeginningOfMonth(),
                                    EndDate = period.EndOfMonth(),
                                    PeriodType = DataProviderPeriodType.Month
                                });
                        }
               
                    }
#endif
             

                };
                genericEditorControl.ItemDeleted += (sender, args) =>
                {

                };
                ChangeControl(genericEditorControl);
            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }

        private void EditYearPeriods(CompanyYearDto tag)
        {
            Proc.TraceIn(new object[] { $"{nameof(tag)}", tag });
            try
            {
                var editControl = new GenericListControl()
                {
                    CollectionEditorParameters =
                        new GenericCollectionEditorParameters(async () =>
                            (await _periodsClient.SearchAsync(filterText: tag.Id.ToString())).Cast<DtoBase>() , () => new PeriodDto(),ListMode.Editable,(gcep) =>
                           {
                               if (gcep.ListMode == ListMode.Editable)
                               {
                                   CompanyYearDto ct = (CompanyYearDto)gcep.Tag;
                                   // Every row in an editable list is tied to the parent company
                                   // year before saving, so new rows are not left unassigned.
                                   for (int index = 0; index < gcep.Items.Count; ++index)
                                   {
                                       PeriodDto Category = (PeriodDto)gcep.Items[index];
                                       Category.CompanyYearId = ct.Id;
                                   }
                               }
                               return true;
                           },tag),
                    Text = tag.ToString()
                };
                editControl.CollectionEditorParameters.UseDisplayColumns = true;

                ChangeControl(editControl);
            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }

        private void bbiCreateDataProvider_ItemClick(object sender, ItemClickEventArgs e)
        {
            Proc.TraceIn(new object[] { $"{nameof(sender)}", sender, $"{nameof(e)}", e });
            try
            {
                EditDataProvider(new DataProviderDto(), treeList.FocusedNode);
            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }

        private bool ChangeControl(System.Windows.Forms.UserControl control)
        {
            Proc.TraceIn(new object[] { $"{nameof(control)}", control });
            try
            {
                // Only one content page is kept: a new editor is skipped if an editor for the same
                // target, or a placeholder, is already shown.
                NavigationPage selectedPage = nfContent.SelectedPage;
                // Check if hosting X and X is already open for editing 

                PageHostControl pageHost = selectedPage.Controls.Count > 0 ? selectedPage.Controls[0] as PageHostControl : null;
                IEditorControl existingEditor = pageHost?.Content as IEditorControl;
                if (existingEditor != null)
                {
                    var layout = control as IEditorControl;
                    if (layout != null && existingEditor.HasSameTarget(layout))
                    {
                        Proc.TraceOut((object)true);
                        return true;
                    }
                }
                else if ((pageHost?.Content is Placeholder) && (control is Placeholder))
                {
                    Proc.TraceOut((object)true);
                    return true;
                }
                // The previous editor's ribbon is unmerged before its page is swapped out, so
                // ribbons never stack.
                if (ribbonControl.MergedRibbon != null)
                    ribbonControl.UnMergeRibbon();

                PageHostControl phc = new PageHostControl()
                {
                    Content = control
                };

                var page = nfContent.AddPage(phc) as NavigationPage;
                nfContent.SelectedPage = page;
                // The new page is selected first and the older page removed and disposed after, so
                // the frame is never left without a selected page.
                if (nfContent.Pages.Count > 1)
                {
                    // Remove the other page
                    var numberPage = nfContent.Pages.First();
                    nfContent.Pages.Remove(numberPage);
                    numberPage.Dispose();
                }

                var editor = control as IEditorControl;
                if (editor != null)
                {
                    // Only editors bring a ribbon to merge; other controls leave the screen's
                    // ribbon as it is.
                    ribbonControl.MergeRibbon(editor.RibbonControl);
                }

                Proc.TraceOut((object)true);
                return true;
            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
        }

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.LoadAndYearEditing.cs (it fits the CarbonX v2 clients and the Data.DeleteObjectResult enum)
        private async void CarbonxManagerControl_Load(object sender, EventArgs e)
        {
            Proc.TraceIn(new object[] { $"{nameof(sender)}", sender, $"{nameof(e)}", e });
            try
            {

            }
            catch (Exception exception)
            {
                Proc.TraceOut("$exception", exception);
                throw;
            }
            Proc.TraceOut();
        }
#endif
    }
}
