/*
 * Lets the user choose a datasheet design from any company and workbook and copy its columns into
 * the integration definition passed to the constructor. The choice cascades: loading fills a
 * sorted company list, a chosen company fetches its workbooks as ID to "Type;Name" strings, the
 * distinct types fill the calculation-type list, a type fills the workbook list, a workbook
 * fetches its definitions, and a chosen definition fills the column preview. Before each list is
 * refilled, the *ChangingClear helpers empty every control below the one that changed, so nothing
 * from an earlier upstream choice is left. Copy Definition rebuilds the target's columns with new
 * IDs, relinks source columns through an old-to-new ID map and closes with DialogResult.OK, while
 * Cancel closes with DialogResult.Cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using System.IO;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;

namespace RenveFen.Client.Forms.Integration
{
    public partial class CloneDatasheetDesign : DevExpress.XtraEditors.XtraForm
    {

        /// <summary>
        /// Companies parsed from the server XML and sorted by Name. They are added to
        /// CompanyDropdownList in this same order, so an index into this list is also an index into
        /// the dropdown.
        /// </summary>
        List<Company> ThisCompanies;

        /// <summary>
        /// Workbook to preselect. It is matched by dictionary key each time a calculation type
        /// lists its workbooks, so it is selected only when the chosen type includes it.
        /// </summary>
        int InitialWorkbookID;
        /// <summary>
        /// Company to preselect when the company list is built. If no loaded company has this ID,
        /// nothing is selected and every list below stays empty.
        /// </summary>
        int InitialCompanyID;
        /// <summary>
        /// Target of the copy. Its IsReconSheet sets the title and decides which definitions are
        /// offered, and its ID keeps it from being offered as its own source. The OK handler
        /// changes this same object in place, and the caller reads it after DialogResult.OK.
        /// </summary>
        IntegrationDefinition CopyToDefinition;

        /// <summary>
        /// Replaced from the server on every company change. Each value splits on ';' into [0] the
        /// calculation type and [1] the workbook name, for example {12: "Forecast;North"} gives
        /// type "Forecast" and name "North".
        /// </summary>
        Dictionary<int, string> WorkbookSavedList;
        //Key is ID, Value is Type;Name
        List<IntegrationDefinition> DefinitionsSavedList;

        bool refreshingTypeList;

        /// <summary>
        /// Empties all four dropdowns and the column preview, including the company list.
        /// BuildCompanyList calls it before repopulating, so reloading does not append companies to
        /// an old list.
        /// </summary>
        private void ClearAll()
        {
            // Every method follows this tracing pattern: enter and leave are logged through CloneDatasheetDesignTracer
            // only when ShouldTrace allows it, the elapsed time comes from Stopwatch timestamps,
            // and an exception is logged and then rethrown with "throw;" so the caller still sees
            // the original stack trace.
            const string __trace_method = nameof(ClearAll) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                ClearDropdownList(CompanyDropdownList);
                ClearDropdownList(CalcTypeList);
                ClearDropdownList(WorkbookDropDown);
                ClearDropdownList(PreviousDefinitionsDropDown);
                ColumnsListView.Items.Clear();
            }
            catch (Exception __tracer_logger_exception)
            {
                // On failure the exception itself goes to the tracer under the name "$exception",
                // together with the start timestamp, so the log shows how long the method ran
                // before it threw.
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            // ShouldTrace is asked again on the way out. If it allowed the leave but not the
            // enter, the leave is logged with a start value of 0.
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Runs when the company changes. It clears everything that depends on the company: types,
        /// workbooks, definitions and the column preview. The company list itself is kept.
        /// </summary>
        private void CompanyChangingClear()
        {
            const string __trace_method = nameof(CompanyChangingClear) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                ClearDropdownList(CalcTypeList);
                ClearDropdownList(WorkbookDropDown);
                ClearDropdownList(PreviousDefinitionsDropDown);
                ColumnsListView.Items.Clear();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Runs when the calculation type changes. It clears the workbooks, definitions and preview
        /// and keeps the company and type lists.
        /// </summary>
        private void TypeChangingClear()
        {
            const string __trace_method = nameof(TypeChangingClear) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                ClearDropdownList(WorkbookDropDown);
                ClearDropdownList(PreviousDefinitionsDropDown);
                ColumnsListView.Items.Clear();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }
        /// <summary>
        /// Clears only the definitions and the preview. RefreshWorkbookTypesCombo also uses it,
        /// which depends on CalcTypeList having already been cleared by CompanyChangingClear.
        /// </summary>
        private void WorkbookChangingClear()
        {
            const string __trace_method = nameof(WorkbookChangingClear) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                ClearDropdownList(PreviousDefinitionsDropDown);
                ColumnsListView.Items.Clear();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }


        /// <summary>
        /// Removes all items and also resets Text. Later lookups compare the combo's Text (workbook
        /// key, definition name), so this leaves no text from an earlier selection for them to
        /// match.
        /// </summary>
        private void ClearDropdownList(ComboBox comboBox)
        {
            const string __trace_method = nameof(ClearDropdownList) + "(ComboBox)";
            string[] __function_logger_parameter_names = new string[] { "comboBox" };
            object[] __function_logger_parameter_values = new object[] { comboBox };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                comboBox.Items.Clear();
                comboBox.Text = string.Empty;
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Distinct calculation types, the first ';' segment of each WorkbookSavedList value, kept
        /// in first-seen order. RefreshTypesList rebuilds it and RefreshWorkbookTypesCombo copies
        /// it into CalcTypeList.
        /// </summary>
        List<string> WorkbookTypesAvailable = new List<string>();

        /// <summary>
        /// Only stores the starting IDs and the target here. The lists are filled later from the
        /// Load event, which InitializeComponent wires up.
        /// </summary>
        public CloneDatasheetDesign(int companyID, int workbookID, IntegrationDefinition definition)
        {
            InitializeComponent();
            InitialCompanyID = companyID;
            InitialWorkbookID = workbookID;
            CopyToDefinition = definition;
        }

        /// <summary>
        /// Runs once when the form loads. It adjusts the title for recon targets and then starts
        /// the selection cascade.
        /// </summary>
        void CloneDatasheetDesign_Load(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(CloneDatasheetDesign_Load) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                // The target's recon flag changes only the caption here. The same flag later
                // filters the offered definitions.
                if (CopyToDefinition.IsReconSheet) {
                    this.Text = "Copy An Existing Recon-Datasheet Design:";
                }

                // Filling the company list and preselecting InitialCompanyID triggers the company,
                // type and workbook handlers in turn. By the time Load returns, the lists can
                // already be filled down to the preselected workbook's definitions.
                BuildCompanyList();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Fetches the company list from the server as an XML string, parses it into Company
        /// objects, sorts them by Name and tries to select InitialCompanyID.
        /// </summary>
        private void BuildCompanyList()
        {
            const string __trace_method = nameof(BuildCompanyList) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                ClearAll();
                // The company call takes no parameters, so a null dictionary is passed. The
                // null-forgiving operator only quiets the nullable warning.
                Dictionary<string, object>? parameters = null;
                var companyListXML = new XPathDocument(new StringReader(Helpers.Utils.ServerPostCall<string>("Company/GetCompanyListXML", parameters!)));
                var xNav = companyListXML.CreateNavigator();
                ThisCompanies = Utilities.Xml.XmlHelpers.ParseAndCreateListFromXML<Company>(xNav, "cl");
                // Sorting by Name gives an alphabetical dropdown. ThisCompanies keeps the sorted
                // order so it stays aligned with the dropdown items.
                ThisCompanies = ThisCompanies.ToList().OrderBy(x => x.Name).ToList();
                CompanyDropdownList.Items.AddRange(ThisCompanies.ToArray());

                // Linear search for the starting company's position in the sorted list. For
                // example, sorted IDs [8, 3, 5] with InitialCompanyID 5 give foundIndex 2. The
                // loop stops at the first match.
                int foundIndex = -1;
                int count = 0;
                foreach (var comp in ThisCompanies)
                {
                    if (comp.ID == InitialCompanyID)
                    {
                        foundIndex = count;
                        break;
                    }
                    count++;
                }
                if (foundIndex != -1)
                {
                    // Setting SelectedIndex from code raises SelectedIndexChanged, which runs
                    // CompanyDropdownList_SelectedIndexChanged and starts the rest of the cascade
                    // without user input.
                    CompanyDropdownList.SelectedIndex = foundIndex;
                }
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Reloads everything below the company. It clears dependent controls, fetches this
        /// company's workbooks that have datasheets, derives the distinct types and lists them.
        /// </summary>
        private void CompanyDropdownList_SelectedIndexChanged(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(CompanyDropdownList_SelectedIndexChanged) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                CompanyChangingClear();

                // SelectedItem holds the Company object itself, because AddRange added Company
                // instances, so its ID can be read directly.
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "CompanyID", (CompanyDropdownList.SelectedItem as Company).ID}
                };
                WorkbookSavedList = Helpers.Utils.ServerPostCall<Dictionary<int, string>>("Workbook/GetAllWorkbooksForCompanyWithDataSheets", parameters);

                // Order matters here. RefreshTypesList must rebuild WorkbookTypesAvailable from
                // the new WorkbookSavedList before RefreshWorkbookTypesCombo copies it into
                // CalcTypeList.
                RefreshTypesList();
                RefreshWorkbookTypesCombo();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Copies the distinct types into CalcTypeList and selects the first one. CalcTypeList is
        /// not cleared here, so callers must clear it first, as CompanyChangingClear does.
        /// </summary>
        private void RefreshWorkbookTypesCombo()
        {
            const string __trace_method = nameof(RefreshWorkbookTypesCombo) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                refreshingTypeList = true;

                WorkbookChangingClear();
                foreach (var item in WorkbookTypesAvailable)
                {
                    CalcTypeList.Items.Add(item);
                }
                refreshingTypeList = false;

                // With at least one type, selecting index 0 raises
                // CalcTypeList_SelectedIndexChanged, which fills the workbook list. With no types,
                // nothing is selected and the lists below stay empty.
                if (CalcTypeList.Items.Count > 0)
                {
                    CalcTypeList.SelectedIndex = 0;
                }
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Rebuilds WorkbookTypesAvailable from the first ';' segment of each workbook value and
        /// skips repeats. For example, {1:"Forecast;North", 2:"Actual;East", 3:"Forecast;South"}
        /// gives ["Forecast", "Actual"]. A value without ';' becomes a type in full.
        /// </summary>
        private void RefreshTypesList() {
            const string __trace_method = nameof(RefreshTypesList) + "()";
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, null, null);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                WorkbookTypesAvailable.Clear();
                foreach (var workbookKVPair in WorkbookSavedList)
                {
                    var newArr = workbookKVPair.Value.Split(';');
                    var type = newArr[0];
                    if(WorkbookTypesAvailable.Contains(type) == false)
                    {
                        WorkbookTypesAvailable.Add(type);
                    }
                }
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Finds the chosen workbook's ID, fetches its integration definitions and offers the ones
        /// that can be copied onto the target.
        /// </summary>
        private void WorkbookDropDown_SelectedIndexChanged(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(WorkbookDropDown_SelectedIndexChanged) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                WorkbookChangingClear();

                // Rebuilds the stored "Type;Name" string from the two combo texts to find its key.
                // For example, type "Forecast" and workbook "South" give "Forecast;South", which
                // is key 3 above. If nothing matches, FirstOrDefault returns a default pair whose
                // Key is 0, and that 0 is still sent to the server.
                var workbookID = WorkbookSavedList.FirstOrDefault(x => x.Value == $"{CalcTypeList.Text};{WorkbookDropDown.Text}").Key;

                List<IntegrationDefinition> ints = Helpers.Utils.ServerPostCall<List<IntegrationDefinition>>("DataIntegration/RetrieveIntegrationDefinitionsForWorkbook", workbookID);

                // Keeps the full returned list, including definitions that are not shown. Later
                // lookups search this list by SheetName.
                DefinitionsSavedList = ints;
                foreach (var def in ints)
                {
                    // Offers only definitions of the same kind as the target, both recon or both
                    // not, and leaves out the target's own ID so a definition is never offered as
                    // its own source.
                    if (CopyToDefinition.IsReconSheet == def.IsReconSheet && CopyToDefinition.ID != def.ID)
                    {
                        PreviousDefinitionsDropDown.Items.Add(def.SheetName);
                    }
                }
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Shows the columns of the definition whose SheetName matches the chosen text. If names
        /// repeat, the first match wins. If there is no match, null is passed and the preview is
        /// left empty.
        /// </summary>
        private void PreviousDefinitionsDropDown_SelectedIndexChanged(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(PreviousDefinitionsDropDown_SelectedIndexChanged) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                BuildColumnsList(DefinitionsSavedList.FirstOrDefault(x => x.SheetName == PreviousDefinitionsDropDown.Text));
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }


        /// <summary>
        /// Lists each column with its type, adding markers for key and recon columns. The preview
        /// is cleared first, so a null definition leaves it empty.
        /// </summary>
        private void BuildColumnsList(IntegrationDefinition definition)
        {
            const string __trace_method = nameof(BuildColumnsList) + "(IntegrationDefinition)";
            string[] __function_logger_parameter_names = new string[] { "definition" };
            object[] __function_logger_parameter_values = new object[] { definition };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                ColumnsListView.Items.Clear();
                if (definition != null)
                {
                    foreach (var col in definition.Columns)
                    {
                        var colName = col.Name;
                        if (col.IsPartOfUniqueKey)
                        {
                            // Columns that are part of the unique key are labelled "[Primary
                            // Key]", for example "Amount [Primary Key]".
                            colName = colName + " [Primary Key]";
                        }
                        if (definition.IsReconSheet)
                        {
                            // The recon column is recognised either by the settings' ReconColumnID
                            // or by the ReconColumn reference's UniqueID. The ?. lets a missing
                            // ReconColumn fall back to the settings check alone. A key column that
                            // is also the recon column shows as "Amount [Primary Key] (recon)".
                            if (definition.Settings.ReconColumnID == col.UniqueID || definition.ReconColumn?.UniqueID == col.UniqueID)
                            {
                                colName = colName + " (recon)";
                            }
                        }
                        // Items.Add returns the new row. Its added sub-item fills the second,
                        // "Type", column with the column type's text.
                        ColumnsListView.Items.Add(colName).SubItems.Add(col.Type.ToString());
                    }
                }
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Closes without changing CopyToDefinition and reports Cancel to the caller.
        /// </summary>
        private void button2_Click(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(button2_Click) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Copies the chosen definition's columns into CopyToDefinition, gives the copies their own
        /// IDs, carries over recon settings and links, and closes with OK.
        /// </summary>
        private void btnOK_Click(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(btnOK_Click) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                // DefinitionsSavedList is null until a workbook has been chosen, so ?. covers that
                // case. If no definition matches, the method returns and the dialog stays open
                // with the target unchanged.
                var cp = DefinitionsSavedList?.FirstOrDefault(x => x.SheetName == PreviousDefinitionsDropDown.Text);
                if (cp == null)
                {
                    return;
                }

                // Existing target columns are replaced, not merged, and the recon flag follows the
                // source definition.
                CopyToDefinition.Columns.Clear();
                CopyToDefinition.IsReconSheet = cp.IsReconSheet;
                var tAddress = "";
                // Only when the target has settings and is now a recon sheet: it takes the
                // source's settings but keeps its own ReconTargetAddress, so the copy does not
                // redirect where the target writes.
                if (CopyToDefinition.Settings != null && CopyToDefinition.IsReconSheet)
                {
                    tAddress = CopyToDefinition.Settings.ReconTargetAddress;
                    CopyToDefinition.Settings = cp.Settings;
                    CopyToDefinition.Settings.ReconTargetAddress = tAddress;
                }

                // Maps each source column's UniqueID to its copy's UniqueID. The second loop uses
                // it to relink references that point inside the copied set.
                Dictionary<Guid, Guid> remap = new Dictionary<Guid, Guid>();

                foreach(var col in cp.Columns)
                {
                    var newCol = new IntegrationColumn();
                    // Each source column is copied into a new IntegrationColumn, which is then
                    // appended in source order.
                    col.CopyDefinitionTo(newCol);
                    CopyToDefinition.Columns.Add(newCol);
                    if (cp.IsReconSheet)
                    {
                        // If the source's recon column is this one, the target's ReconColumn is
                        // set to the copy, not to the source column.
                        if(cp.ReconColumn != null && cp.ReconColumn.UniqueID == col.UniqueID)
                        {
                            CopyToDefinition.ReconColumn = newCol;
                        }
                    }
                    // The settings' recon column ID is moved to the copy's ID, so the target's
                    // settings name a column that exists in the target.
                    if(cp.Settings.ReconColumnID == col.UniqueID)
                    {
                        CopyToDefinition.Settings.ReconColumnID = newCol.UniqueID;
                    }

                    // Dictionary.Add throws on a repeated key, so two source columns with the same
                    // UniqueID abort the copy with an exception.
                    remap.Add(col.UniqueID, newCol.UniqueID);
                }

                //Ensure that source columns are set correctly
                foreach (var col in cp.Columns)
                {
                    // A separate second pass is needed because a column's source may appear later
                    // in the list, and its new ID is known only after the first loop finishes. For
                    // example, A(g1) and B(g2, source A) give remap {g1→n1, g2→n2}, so B's copy is
                    // linked to the column with ID n1.
                    if(col.SourceColumn != null)
                    {
                        var newcolguid = remap[col.UniqueID];
                        var thisColumn = CopyToDefinition.Columns.FirstOrDefault(x => x.UniqueID == newcolguid);
                        // The source's old ID is translated through remap. The indexer throws
                        // KeyNotFoundException if a source column is not one of the copied
                        // columns.
                        var remapID = remap[thisColumn.SourceColumn.UniqueID];
                        var remapedCol = CopyToDefinition.Columns.FirstOrDefault(x => x.UniqueID == remapID);
                        thisColumn.SourceColumn = remapedCol;
                    }
                }

                // The caller sees OK only after the columns and links have been rebuilt. Any
                // exception above leaves the dialog open and rethrows.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Fills the workbook list with the workbooks of the chosen type and preselects
        /// InitialWorkbookID if that workbook is among them.
        /// </summary>
        private void CalcTypeList_SelectedIndexChanged(object? sender, EventArgs e)
        {
            const string __trace_method = nameof(CalcTypeList_SelectedIndexChanged) + "(Object, EventArgs)";
            string[] __function_logger_parameter_names = new string[] { "sender", "e" };
            object[] __function_logger_parameter_values = new object[] { sender, e };
            var __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            long __trace_start = 0;
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values))
            {
                CloneDatasheetDesignTracer.TraceEnter(__trace_method, __trace_parameters, __function_logger_parameter_names, __function_logger_parameter_values);
                __trace_start = Stopwatch.GetTimestamp();
            }
            try
            {
                TypeChangingClear();
                // Items in CalcTypeList are the type strings themselves, so ToString returns the
                // chosen type.
                var text = CalcTypeList.SelectedItem.ToString();
                int foundIndex = -1;
                int count = 0;
                foreach (var w in WorkbookSavedList)
                {
                    // A value is counted when it starts with the type text. count goes up only for
                    // values that are added, so it stays equal to the new item's index in
                    // WorkbookDropDown. For example, {5:"A;X", 7:"B;Y", 9:"A;Z"} with type A and
                    // InitialWorkbookID 9 adds X at 0 and Z at 1, so foundIndex is 1.
                    if (w.Value.StartsWith(text))
                    {
                        var arr = w.Value.Split(';');
                        WorkbookDropDown.Items.Add(arr[1]);//[0] is the calc type
                        if (InitialWorkbookID == w.Key)
                        {
                            foundIndex = count;
                        }
                        count++;
                    }
                }
                // Setting SelectedIndex raises WorkbookDropDown_SelectedIndexChanged, which loads
                // that workbook's definitions. Without a match, the user has to pick a workbook.
                if (foundIndex != -1)
                {
                    WorkbookDropDown.SelectedIndex = foundIndex;
                }
            }
            catch (Exception __tracer_logger_exception)
            {
                string[] __exception_logger_names = new string[] { "$exception" };
                object[] __exception_logger_attributes = new object[] { __tracer_logger_exception };
                __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, __exception_logger_names, __exception_logger_attributes))
                    CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), __exception_logger_names, __exception_logger_attributes);
                throw;
            }
            __trace_parameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CloneDatasheetDesignTracer.ShouldTrace(__trace_method, __trace_parameters, null, null))
                CloneDatasheetDesignTracer.TraceLeave(__trace_method, __trace_parameters, __trace_start, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
