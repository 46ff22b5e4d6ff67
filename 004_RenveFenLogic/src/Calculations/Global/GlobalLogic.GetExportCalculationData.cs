/*
 * Gathers the results of a caller-selected set of calculations for export, as a list of GridResult
 * objects plus the same results nested in one "renvefen" XML container. The group method runs
 * group-level and combined calculations for one group and date range. The taxpayer method runs
 * per-calculation schedules and picks a client file extension from the calculation type. It can
 * also cache a roll-forward workbook and attach its ID, timings and comments. Both methods report
 * progress through one MeasuredWaitOperationTask whose step total is the number of selected flags.
 * Each clears that task before it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EnumsNET;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Data.DTO;
using System.IO;
using RenveFen.Utilities;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Cache;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Logic.Services;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// Runs each selected group-level calculation in a fixed order and returns the raw results
        /// together with the same results nested in one "renvefen" XML container.
        /// </summary>
        public static async Task<Tuple<List<GridResult>, XmlList>> GetExportGroupCalculationData(IRenveFenDbContext db, CalculationSelection calculations, IReadOnlyDictionary<CalculationSelection, string> options, int groupId, DateTime startDate, DateTime endDate, int currentUserId, string[] roles)
        {
            // Use MeasuredWaitOperation to display proper progress. 
            var waitOperationUpdateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // GetFlagCount counts the set flags, so the step total equals the number of selected
            // calculations. For example, GroupDISBS | GroupCTL gives 2, and the blocks below
            // report steps 1 and then 2.
            var measuredWaitOperationTask = new MeasuredWaitOperationTask("Gathering group calculation data...", "Gathering group calculation data...", calculations.GetFlagCount());
            await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask);
            // Post-increment passes the current step number to UpdateTask and then advances it.
            // Each selected block therefore reports the next number in turn.
            int taskIndex = 1;
            // Results are appended in the fixed order of the blocks below. The "u" elements in the
            // returned container keep that same order.
            List<GridResult> calculatedData = new List<GridResult>();

            // The masked test is true when any bit of the flag is set in the selection.
            if ((calculations & CalculationSelection.GroupDISBS) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering group DISBS data...", taskIndex++));

                bool useDepreciationElection = false;
                bool excludeZeroItems = false;
                DISBSType aggregationType = default;

                // The option string has three pipe-separated fields: the depreciation-election
                // flag, the exclude-zero flag and the aggregation type. bool.Parse accepts only
                // "True" or "False", ignoring case and surrounding whitespace. Fewer than three
                // fields throws IndexOutOfRangeException. Without an entry, both flags stay false
                // and the aggregation type stays at its default value.
                if (options.TryGetValue(CalculationSelection.GroupDISBS, out string optionsString)) {
                    var args = optionsString.Split('|');
                    useDepreciationElection = bool.Parse(args[0]);
                    excludeZeroItems = bool.Parse(args[1]);
                    aggregationType = MiscUtils.ParseAsEnum<DISBSType>(args[2]);
                }

                calculatedData.Add(await GroupLogic.CreateGroupDISBSXML(
                    db, groupId, startDate, endDate,
                    useDepreciationElection, excludeZeroItems, aggregationType, currentUserId
                ));
            }

            if ((calculations & CalculationSelection.GroupDDT) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering group DDT data...", taskIndex++));

                // The DDT type stays 0 unless an option is given for GroupDDT.
                DDTType DDTtype = 0;

                if (options.ContainsKey(CalculationSelection.GroupDDT))
                {
                    DDTtype = MiscUtils.ParseAsEnum<DDTType>(options[CalculationSelection.GroupDDT]);
                }

                calculatedData.Add(await GroupLogic.CreateGroupDDTXML(db, groupId, startDate, endDate, DDTtype, currentUserId, roles));
            }

            if ((calculations & CalculationSelection.GroupCTL) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering group CTL data...", taskIndex++));
                calculatedData.Add(await GroupLogic.CreateGroupCTLXML(db, groupId, startDate, endDate, currentUserId, roles));
            }

            if ((calculations & CalculationSelection.CombinedCTC) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering Combined CTC data...", taskIndex++));

                int decimalPlaces = 0;
                bool showNegatives = false;
                // The option string has the form "decimals|showNegatives". For example, "2|true"
                // gives 2 decimal places with negatives shown. A non-numeric first field makes
                // int.Parse throw FormatException.
                if (options.TryGetValue(CalculationSelection.CombinedCTC, out var optionString))
                {
                    var args = optionString.Split('|');
                    decimalPlaces = int.Parse(args[0]);
                    showNegatives = bool.Parse(args[1]);
                }

                // None of the combined calculations receives startDate or endDate; they work from
                // the group and the formatting options only.
                calculatedData.Add(await GroupLogic.CreateCombinedCTCXML(db, groupId, decimalPlaces, showNegatives, currentUserId, false));
            }

            if ((calculations & CalculationSelection.CombinedRTC) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering Combined RTC data...", taskIndex++));
                int decimalPlaces = 0;
                if (options.TryGetValue(CalculationSelection.CombinedRTC, out var optionString))
                {
                    // The option is a single integer string, such as "3". Without an entry, 0
                    // decimal places are used.
                    decimalPlaces = int.Parse(optionString);
                }

                calculatedData.Add(await GroupLogic.CreateCombinedRTCXML(db, groupId, decimalPlaces, currentUserId));
            }

            if ((calculations & CalculationSelection.CombinedCTL) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering Combined CTL data...", taskIndex++));
                int decimalPlaces = 0;
                if (options.TryGetValue(CalculationSelection.CombinedCTL, out var optionString))
                {
                    decimalPlaces = int.Parse(optionString);
                }

                calculatedData.Add(await GroupLogic.CreateCombinedCTLXML(db, groupId, decimalPlaces, currentUserId));
            }

            if ((calculations & CalculationSelection.GroupCBC) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering group CBC data...", taskIndex++));
                CBCType CBCType = 0;

                if (options.ContainsKey(CalculationSelection.GroupCBC))
                {
                    CBCType = MiscUtils.ParseAsEnum<CBCType>(options[CalculationSelection.GroupCBC]);
                }

                // The group for CBC comes from the database selector, not from the groupId
                // argument.
                var groupForCBC = DatabaseSelector.SelectGroupForCBC(db);
                calculatedData.Add(await GroupLogic.CreateGroupCBCXML(db, groupForCBC.GroupID, startDate, endDate, CBCType, currentUserId, roles));
            }

            if ((calculations & CalculationSelection.CombinedTRCTC) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering Tax Return Combined CTC data...", taskIndex++));
                int decimalPlaces = 0;
                if (options.TryGetValue(CalculationSelection.CombinedTRCTC, out var optionString))
                {
                    decimalPlaces = int.Parse(optionString);
                }

                calculatedData.Add(await GroupLogic.CreateCombinedTRCTCXMLNew(db, groupId, decimalPlaces, currentUserId));
            }

            if ((calculations & CalculationSelection.CombinedTRRTC) != 0)
            {
                // This is the last counted block, so the step number is read here without being
                // advanced.
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Gathering Tax Return Combined RTC data...", taskIndex));
                int decimalPlaces = 0;
                if (options.TryGetValue(CalculationSelection.CombinedTRRTC, out var optionString))
                {
                    decimalPlaces = int.Parse(optionString);
                }

                calculatedData.Add(await GroupLogic.CreateCombinedTRRTCXML(db, groupId, decimalPlaces, currentUserId));
            }

            // Nest them inside of one xml.
            var xmlContainer = new XmlList("renvefen");

            // Each result becomes one "u" element that holds its LocalData and its Grid, in that
            // order.
            foreach (var cd in calculatedData)
            {
                xmlContainer.Add(new XmlList("u") {
                    cd.LocalData,
                    cd.Grid
                });
            }

            // The progress task is cleared only after every selected calculation has finished. An
            // exception thrown above skips this line.
            await waitOperationUpdateChannel.ClearTaskAsync(measuredWaitOperationTask);

            return Tuple.Create(calculatedData, xmlContainer);
        }

        /// <summary>
        /// Runs the selected taxpayer-level calculations for one calculation ID and wraps the
        /// results for the client. It may also set a file-extension override and roll-forward cache
        /// info. An ImpactResearch calculation type returns early with its own container.
        /// </summary>
        public static async Task<ExportedWorkbookData> GetExportCalculationData(IRenveFenDbContext db, int calculationId, CalculationSelection calculations, string calculationType, IServerVersionInfoService serverVersionInfoService, Dictionary<CalculationSelection, string> options, LockInfo lockInfo, string[] roles)
        {
            // Use MeasuredWaitOperation to display proper progress. 
            var waitOperationUpdateChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The step total is again the number of set flags in the selection.
            var measuredWaitOperationTask = new MeasuredWaitOperationTask("Gathering taxpayer calculation data...", "Gathering taxpayer calculation data...", calculations.GetFlagCount());
            await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask);

            int taskIndex = 1;

            List<GridResult> calculatedData = new List<GridResult>();

            // Create a date to capture roll-forward runtime
            var startDate = DateTime.Now;

            // Capture a roll-forward workbook for each calculations
            IWorkbook rollForwardWorkbook = null;
            // This and commentHistory stay null unless the roll-forward block gets a workbook
            // back. Only then is RollForwardInfo attached at the end.
            List<CommentStoreItems> commentStoreItems = null;
            Dictionary<int, string> commentHistory = null;

            // Build the exported workbook data object that we will return to the client
            var exportedWorkbookData = new ExportedWorkbookData
            {
                ClientFileTypeExtensionOverride = calculationType.Equals("CBC", StringComparison.OrdinalIgnoreCase) ? "xlsx" : null
            };

            // HasFlag is true only when every bit of the CBC value is set. The masked tests used
            // elsewhere in this method need only one bit.
            if (calculations.HasFlag(CalculationSelection.CBC))
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating CBC...", taskIndex));
                // The role check decides the export scope. That scope then drives both the
                // database selection and the country filter.
                var scope = PermissionsGuard.Enforce(roles, (acc, ex) => acc.CanAccessCBC<CBCExportScope>(ex));

                // Each known scope maps to a selection of group and entity type. Any other scope
                // throws, so a new scope value must get its own arm here.
                var dbSelectionResult = scope switch
                {
                    CBCExportScope.Global              => DatabaseSelector.SelectGroupForCBC(db),
                    CBCExportScope.CurrentProvisionGroup => DatabaseSelector.SelectGroupForCalculation(db, calculationId),
                    _ => throw new InvalidOperationException($"Unknown CBC export scope: {scope}. This export scope needs to be handled in GlobalLogic.GetExportCalculationData.")
                };

                // The CBC period and country come from the selected entity type. A missing year
                // stops the export with an exception.
                var expectedYear = dbSelectionResult.EntityType.Year;
                if (expectedYear == null)
                    throw new InvalidOperationException("Tax period does not contain a linked tax year.");

                var countryFilter = CountryFilter.Resolve(
                    scope, dbSelectionResult.ProvisionGroupID, expectedYear.Country);

                // The step counter is advanced before the CBC calculation is awaited.
                taskIndex++;

                // AllProjects is the CBC type used unless an option names another one.
                var cbcType = CBCType.AllProjects;

                if (options.ContainsKey(CalculationSelection.CBC))
                {
                    cbcType = MiscUtils.ParseAsEnum<CBCType>(options[CalculationSelection.CBC]);
                }

                // The period start and end dates come from the selected entity type, not from any
                // argument of this method.
                calculatedData.Add(await CBCLogic.CreateCBCXML(
                    db, dbSelectionResult.GroupID, dbSelectionResult.EntityType.StartDate, dbSelectionResult.EntityType.Date,
                    cbcType, countryFilter, CBCSubmissionTime.PreExport, calculationId, roles
                ));
            }

            // With no lock info, the user ID is 0. It is computed after the CBC block, so only the
            // blocks that follow use it.
            int currentUserId = lockInfo?.LockedByUserID ?? 0;

            // Prior-year federal return calculations
            if (calculations.HasFlag(CalculationSelection.BSCorporateTax_PriorYear1) ||
                calculations.HasFlag(CalculationSelection.BSCorporateTax_PriorYear2))
            {
                // Prior-year updates go through a separately fetched channel variable. They still
                // advance the same task object and the same step counter.
                var waitOperationUpdateChannelPriorYear = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();

                if (calculations.HasFlag(CalculationSelection.BSCorporateTax_PriorYear1))
                {
                    await waitOperationUpdateChannelPriorYear.SendUpdateAsync(
                        measuredWaitOperationTask.UpdateTask(
                            "Calculating Prior Year 1 US Federal BSCorporateTax...",
                            taskIndex));
                    taskIndex++; // start at new index for next item to be processed

                    // The two prior-year calls differ only in the DDT12Type argument, PriorYear1
                    // or PriorYear2. When both are selected, PriorYear1 is added first.
                    calculatedData.Add(await DDTLogic.CreateDDTXML(
                        true,
                        db, calculationId, null,
                        BSCorporateTaxType.USTaxReturnFederal,
                        DDT12Type.PriorYear1,
                        false, currentUserId, roles));
                }

                if (calculations.HasFlag(CalculationSelection.BSCorporateTax_PriorYear2))
                {
                    await waitOperationUpdateChannelPriorYear.SendUpdateAsync(
                        measuredWaitOperationTask.UpdateTask(
                            "Calculating Prior Year 2 US Federal BSCorporateTax...",
                            taskIndex));
                    taskIndex++; // start at new index for next item to be processed

                    calculatedData.Add(await DDTLogic.CreateDDTXML(
                        true,
                        db, calculationId, null,
                        BSCorporateTaxType.USTaxReturnFederal,
                        DDT12Type.PriorYear2,
                        false, currentUserId, roles));
                }
            }
            
            // Notepad pulls keep their own counter, which starts at 1 and advances independently
            // of taskIndex.
            int notepadIndex = 1;
            // Enum.GetValues returns the items sorted by their underlying value, and results are
            // appended in that order. Each item can add two results: its regular calculation
            // first, then its notepad pull.
            foreach (GlobalCalculationItem calc in Enum.GetValues(typeof(GlobalCalculationItem)))
            {
                if ((calculations & calc.ToCalculationSelection()) != 0)
                {
                    await waitOperationUpdateChannel
                        .SendUpdateAsync(measuredWaitOperationTask.UpdateTask($"Calculating {Enum.GetName(typeof(GlobalCalculationItem), calc)}...", taskIndex));

                    taskIndex++;
                    // ConfigureAwait(false) lets the code after this await resume without the
                    // captured synchronization context.
                    calculatedData.Add(await calc.Calculate(db, calculationId).ConfigureAwait(false));
                }

                if ((calculations & calc.ToCalculationNotepadSelection()) != 0) // Notepad pull
                {
                    await waitOperationUpdateChannel
                        .SendUpdateAsync(measuredWaitOperationTask.UpdateTask($"Calculating Notepad Item {Enum.GetName(typeof(GlobalCalculationItem), calc)}...", notepadIndex));
                    
                    notepadIndex++;
                    calculatedData.Add(await calc.CalculateNotepad(db, calculationId).ConfigureAwait(false));
                }

            }

            if ((calculations & CalculationSelection.NSCAnalysis) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating NSC Analysis...", taskIndex));
                var scope = PermissionsGuard.Enforce(roles, (acc, ex) => acc.CanAccessNSC<NSCExportScope>(ex));
                // First throws InvalidOperationException when no tax period has this calculation
                // ID. A found period with no linked year throws the message below.
                var expectedYear = db.Fetch<TaxPeriod>().First(tp => tp.CalculationID == calculationId).Year
                    ?? throw new InvalidOperationException("Tax period does not contain a linked tax year.");

                // The country filter here is resolved from calculationId. The CBC block passes the
                // selected provision group ID instead.
                var countryFilter = CountryFilter.Resolve(scope, calculationId, expectedYear.Country);

                taskIndex++;

                calculatedData.Add(await NSCLogic.CreateNSCXML(db, calculationId, countryFilter, roles));
            }

            if ((calculations & CalculationSelection.RolloverDeferredTaxDisc_DISBSGroup) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating DISBS for groups...", taskIndex));

                taskIndex++;

                // AddRange is used because one call can return several group-linked DISBS results,
                // or none.
                calculatedData.AddRange(await DISBSLogic.CreateGroupLinkedDISBSXML(db, calculationId));
            }

            if ((calculations & CalculationSelection.NotePad) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask($"Running Notepad for all schedules...", taskIndex));

                taskIndex++;

                // The Schedule entry holds the NotePad enum value itself.
                var valueTable = new ValueTable()
                {
                    { "CalculationID", calculationId },
                    { "Schedule", CalculationSelection.NotePad }
                };
                
                calculatedData.Add(await NotepadLogic.CalculateNotepadItems(db, valueTable, userEdit: false));
            } 

            if ((calculations & CalculationSelection.RollForward) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Running Notepad for Roll Forward...", taskIndex));

                taskIndex++;
                
                // Here Schedule is an int: the sum of the NotePad and RollForward values. When the
                // two are distinct single bits, that sum equals their bitwise OR.
                var valueTable = new ValueTable()
                {
                    { "CalculationID", calculationId },
                    { "Schedule", (int)CalculationSelection.NotePad + (int)CalculationSelection.RollForward }
                };
                
                var data = await NotepadLogic.CalculateNotepadItems(db, valueTable, false);

                // Only a successful result carries the workbook, the comments to save and the
                // comment history. These are kept in locals and cached at the end.
                if (data is OperationCompletedWithMessage rollForward)
                {
                    rollForwardWorkbook = rollForward.Value.Workbook;
                    commentStoreItems = rollForward.Value.UniqueCommentsToSave.ToList();
                    // Each comment-history entry is turned into its full history string, keyed by
                    // the same integer.
                    commentHistory = rollForward.Value.CommentHistory.ToDictionary(kvp => kvp.Key, kvp => new CommentHistory(kvp.Value).GetFullHistory());
                }
                else
                {
                    var context = $"GetExportCalculationData: Rollforward for Calc {calculationId}";
                    var exMessage = "Calculated Data did not return a roll forwarded book";

                    // The failure is logged, and a placeholder result is added instead of
                    // throwing. The export then carries the message in place of roll-forward data.
                    Logger.Log(new RollForwardException(context + Environment.NewLine + exMessage));
                    calculatedData.Add(new GridResult() {
                        LocalData = new XmlString(exMessage),
                        Grid = new XmlString("Failure")
                    });
                } 
            }

            if ((calculations & CalculationSelection.OtherTaxReturn_NYC451Sched) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating NYC 451 Schedule...", taskIndex));
                taskIndex++;

                // Get the correct group for saving NYC locations iterating with the schedule...
                var groupId =  DatabaseSelector.SelectGroupForNYCTaxReturn(db).GroupID;

                // Grab the NYC data, store it to be pulled later for rendering the workbook into a combined spreadsheet
                calculatedData.Add(await OtherTaxReturnLogic.CreateNYC451SchedXML(
                    db, 
                    scope: Exporting.ExportScope.ProvisionGroup,
                    calculationId, 
                    groupId,
                    saveNYCProvision: true, 
                    roles,
                    userEdit: false
                ));
            }

            if ((calculations & CalculationSelection.OtherTaxReturn_CA3YMitigationSched) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating CA 3Y Mitigation Schedule...", taskIndex));
                taskIndex++;

                // The mitigation schedule uses its own group selector. It is called with the same
                // scope and flags as the NYC schedule above.
                var groupId =  DatabaseSelector.SelectGroupForMitigationTaxReturn(db).GroupID;

                calculatedData.Add(await OtherTaxReturnLogic.CreateCA3YMitigationSchedXML(
                    db, 
                    scope: Exporting.ExportScope.ProvisionGroup,
                    calculationId, 
                    groupId,
                    saveNYCProvision: true, 
                    roles,
                    userEdit: false
                ));
            }

            #region Values only set with CalculationSelection.AllSchedules

            // Calculate and save the prov header so the data can be pulled from the prov header and provision rows.
            ProvHeader provHeader = null;

            // The prov header is created before the provision XML so that the provision rows can
            // be built from it.
            if ((calculations & CalculationSelection.ProvHeader) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating Prov Header...", taskIndex));
                taskIndex++;

                var provHeaderResult = await ProvHeaderLogic.CreateProvHeader(db, calculationId, roles);

                // The header counts as a success only when the result is an
                // OperationCompletedWithMessage whose Value is a ProvHeader.
                if (provHeaderResult is OperationCompletedWithMessage success && success.Value is ProvHeader ph) {
                    provHeader = ph;
                }
                else
                {
                    Logger.Log(new ApplicationException($"There was an issue with provHeader {Environment.NewLine}{provHeaderResult}"));
                }

                // The provision XML is added whether or not the header succeeded; a failed header
                // is only logged.
                calculatedData.Add(await ProvisionLogic.CreateProvisionXML(db, calculationId, roles, false));
            }

            if ((calculations & CalculationSelection.ProvAllAdjustmentsRow) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask("Calculating Provision rollup rows...", taskIndex));
                taskIndex++;

                calculatedData.Add(await ProvisionLogic.AutoCalculateProvisionRows(db, calculationId, roles, autoCalculateProvision: false, trimProvisionRows: true));
            }

            if ((calculations & CalculationSelection.TaxAssessment) != 0)
            {
                await waitOperationUpdateChannel.SendUpdateAsync(measuredWaitOperationTask.UpdateTask($"Calculating Tax Assessment...", taskIndex));

                taskIndex++;

                // First throws when no tax period has this calculation ID.
                var taxPeriod = db.Fetch<TaxPeriod>().First(e => e.CalculationID == calculationId);

                // Without a cross-referenced calculation, the failure is logged and a placeholder
                // result is added, and the export goes on. Otherwise the assessment is built from
                // the cross-referenced ID.
                if (!taxPeriod.AutoCrossReferenceID.HasValue)
                {
                    var msg = $"No cross refereced calculation";
                    Logger.Log(new InvalidCastException(msg));
                    calculatedData.Add(new GridResult() {
                        LocalData = new XmlString(msg),
                        Grid = new XmlString("No Tax Assessment Created")
                    });
                }
                else calculatedData.Add(
                    await AutoCalculatedScheduleWorkbooks.CreateTaxAssessmentXML(
                        db, 
                        taxPeriod.AutoCrossReferenceID.Value, 
                        createTaxAssessment: false,
                        roles
                    )
                );
            }


            // The branches are tried in order and the first prefix match wins. If none matches,
            // the value set at construction stays: "xlsx" for "CBC" in any case, otherwise null.
            // String.StartsWith(string) compares case-sensitively using the current culture.
            if (calculationType.StartsWith(CBCMilestoneType.CalculationType)) {

                exportedWorkbookData.ClientFileTypeExtensionOverride = "xlsx";

            } else if (calculationType.StartsWith(USDDTMilestoneType.CalculationType) ||
                       calculationType.StartsWith(LocalDDTMilestoneType.CalculationType))
            {
                exportedWorkbookData.ClientFileTypeExtensionOverride = "xlsm";

            } else if (calculationType.StartsWith(CalculationMilestoneType.AlternateCalculationType))
            {

                // First throws if no calculation row matches calculationId.
                var calcType = await db.FetchAsync<Calculation>(c => c.CalculationID == calculationId);
                // The calculation's stored Type name is resolved by reflection in the RenveFen.Data
                // assembly. Type.GetType returns null for an unknown name, and then no override is
                // set.
                var type = Type.GetType($"RenveFen.Data.{calcType.First().Type},RenveFen.Data");

                // The checks use exact type equality, so a name that resolves to a derived type
                // matches none of these branches.
                if (type != null)
                {
                    // Like a switch statement, this checks the type with the proper instance of the object.
                    if (type == typeof(DTFR_Base))
                    {
                        exportedWorkbookData.ClientFileTypeExtensionOverride = "docx"; // Needed to export Word documents instead of .(x)lsx(m)
                    }
                    else if (type == typeof(VAT_Base))
                    {
                        exportedWorkbookData.ClientFileTypeExtensionOverride = "xls"; // Needed to export Excel documents
                    }
                    else if (type == typeof(ImpactResearch))
                    {
                        var userEdit = lockInfo?.LockedByUserID != default && OtherTaxReturnLogic.IsImpactResearchUserEdited(db, model: new OtherTaxReturn_Model() { OtherID = calculationId }, lockInfo.LockedByUserID);

                        var calc = new ImpactResearch(db, calculationId, userEdit);

                        // The data-entry values are cleared before the updated edited and unedited
                        // entries are read below.
                        calc.ClearDataEntryValues();

                        // This path builds its own container with a single "u" element. The
                        // per-result nesting at the end of the method is never reached.
                        var xmlContainerImpactResearch = new XmlList("renvefen");

                        xmlContainerImpactResearch.Add(new XmlList("u") {
                            calc.ImpactResearchData.XmlString,
                            // Taking xml from Grid element to overwrite get-data's initialized Data Entry.
                            Tuple<List<List<XmlForm>>, Dictionary<string, List<List<XmlFormInfo>>>>.Create(calc.GetUpdatedUneditedDataEntries(), calc.GetUpdatedEditedDataEntries()) 
                                .ToGridXml(
                                    ExportType.Xlsx, 
                                    serverVersionInfoService.ApplicationVersion, 
                                    calculationId, 
                                    drivingCalculationID: 0)
                        });

                        // Returning here skips the combined container.
                        exportedWorkbookData.RenderedWorkbook = new RenderedWorkbook(calculatedData, xmlContainerImpactResearch);

                        // This cleanup and the roll-forward caching repeat the end of the method.
                        // A change to either copy has to be made in both.
                        await waitOperationUpdateChannel.ClearTaskAsync(measuredWaitOperationTask);

                        if (rollForwardWorkbook != null)
                        {
                            // The workbook is cached under this calculation ID, the calculation
                            // type and the "RollForward" name.
                            var rollForwardExportId = RenderedWorkbookCache.GetInstance().AddCachedWorkbook(calculationId, calculationType, "RollForward", rollForwardWorkbook);
                            exportedWorkbookData.RollForwardInfo = (rollForwardExportId.OnSuccess("Roll Forward Workbook does not exist"), ("Start", startDate),("End", DateTime.Now), commentStoreItems, commentHistory);
                        }

                        return exportedWorkbookData;
                    }
                }
            }

            #endregion

            // Nest them inside of one xml.
            var xmlContainer = new XmlList("renvefen");

            // Results are nested in the order they were appended above.
            foreach (var cd in calculatedData)
            {
                xmlContainer.Add(new XmlList("u") {
                    cd.LocalData,
                    cd.Grid
                });
            }

            // The progress task is cleared before the rendered workbook is assembled and returned.
            await waitOperationUpdateChannel.ClearTaskAsync(measuredWaitOperationTask);

            // The rendered workbook keeps both the raw results and the nested XML container.
            exportedWorkbookData.RenderedWorkbook = new RenderedWorkbook(calculatedData, xmlContainer);

            if (rollForwardWorkbook != null)
            {
                // The roll-forward workbook is cached only after the main results have been
                // assembled, and only when it exists.
                var rollForwardExportId = RenderedWorkbookCache.GetInstance().AddCachedWorkbook(calculationId, calculationType, "RollForward", rollForwardWorkbook);

                // OnSuccess gives the cache ID, or the given message when no workbook exists.
                // "Start" is the time captured when the method began and "End" is the time now.
                // The comments to save and the comment history go along with it.
                exportedWorkbookData.RollForwardInfo = (rollForwardExportId.OnSuccess("Roll Forward Workbook does not exist"), ("Start", startDate),("End", DateTime.Now), commentStoreItems, commentHistory);
            }

            return exportedWorkbookData;
        }
    }
}
