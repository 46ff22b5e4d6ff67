/*
 * Runs the last two steps of a five-step merge wizard and its navigation buttons. Next/Finish
 * dispatches on _currentStep to an AfterStep method. AfterStep4 reads the classification XML,
 * builds a classifier tree for a lookup editor and a grid table of the selected right-file rows
 * with per-branch flags and totals, then shows step 5. AfterStep5 reads that table back into a
 * key-to-classifier map, fills a MergedReport from the working fields, passes everything through
 * the overridable SetupReportForMerge and DoMerge, then closes with OK. Every method here shares
 * the same drv enter/leave tracing, which logs an exception and rethrows it.
 */
#pragma warning disable CS0618 // Type or member is obsolete
#pragma warning disable CS0612 // Type or member is obsolete
#pragma warning disable CS0162  // Disable unreachable code warning

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using AutoMapper;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Utilities;
using RenveFen.Framework;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;

namespace RenveFen.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        #region Instance Methods
        /// <summary>
        /// Builds the step 5 classification grid from _selectedRowList and _newRightFileLines, so
        /// both must already be filled by earlier steps. It also sets _calcType, _allClassifiers,
        /// _classifierTreeData, _root, _firstBranches, _descendantClassifiers and _classifyData,
        /// which AfterStep5 and the grid depend on.
        /// </summary>
        private void AfterStep4()
        {
            // Every traced method passes this same trace level to drv, along with its own
            // signature string.
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            // If entry tracing is skipped, startTicks stays 0, yet the leave calls below still
            // pass it whenever their own ShouldTrace check succeeds.
            if (drv.ShouldTrace("AfterStep4()", traceConfig, null, null))
            {
                drv.TraceEnter("AfterStep4()", traceConfig, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {

                // One XML document holds four parts, read by path below: "r" for the calc
                // settings, "r/ctrl" for the tree nodes, "r/clsl" for the classifiers and "r/mrcl"
                // for the key-to-classifier entries.
                var classificationXML = GetClassificationXML(CurrentCompany, OriginalReport);
                XPathDocument xPathDoc = new XPathDocument(new StringReader(classificationXML));
                XPathNavigator navigator = xPathDoc.CreateNavigator();
                // _calcType supplies NumberFormat, which formats the total row further down.
                _calcType = XmlHelpers.ParseAndCreateFromXML<CalcType>(navigator, "r");
                var classifierTrees = XmlHelpers.ParseAndCreateListFromXML<ClassifierTree>(navigator, "r/ctrl");
                _allClassifiers = XmlHelpers.ParseAndCreateListFromXML<Classifier>(navigator, "r/clsl");
                var mrcList = XmlHelpers.ParseAndCreateListFromXML<MCInfo>(navigator, "r/mrcl");

                // Flat ID/ParentID/Name table the tree lookup uses to nest the classifiers; each
                // row is one classifier tree node.
                _classifierTreeData = new DataTable();
                _classifierTreeData.Columns.Add("ID");
                _classifierTreeData.Columns.Add("ParentID");
                _classifierTreeData.Columns.Add("Name");
                foreach (var item in classifierTrees)
                {
                    var dr = _classifierTreeData.NewRow();
                    dr["ID"] = item.ID;
                    dr["ParentID"] = item.ParentClassifierTreeID;
                    dr["Name"] = item.Classifier;
                    _classifierTreeData.Rows.Add(dr);
                }
                // ValueMember is Name, not ID, so the lookup stores the classifier's name as the
                // cell value.
                repositoryItemClassifierLookup.DataSource = _classifierTreeData;
                repositoryItemClassifierLookup.DisplayMember = "Name";
                // The options below hide the column headers, menus, grid lines and tree lines, so
                // the dropdown shows only the nested names.
                repositoryItemClassifierLookup.ValueMember = "Name";
                repositoryItemClassifierLookup.TreeList.OptionsMenu.EnableColumnMenu = false;
                repositoryItemClassifierLookup.TreeList.OptionsMenu.EnableFooterMenu = false;
                repositoryItemClassifierLookup.TreeList.OptionsMenu.ShowAutoFilterRowItem = false;
                repositoryItemClassifierLookup.TreeList.OptionsView.ShowCaption = false;
                repositoryItemClassifierLookup.TreeList.OptionsView.ShowColumns = false;
                repositoryItemClassifierLookup.TreeList.OptionsView.ShowHorzLines = false;
                repositoryItemClassifierLookup.TreeList.OptionsView.ShowVertLines = false;
                repositoryItemClassifierLookup.TreeList.OptionsView.ShowIndicator = false;
                repositoryItemClassifierLookup.TreeList.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.None;

                // The root is the first node with no parent; the top-level branches are its direct
                // children, and each branch gets its own grid column.
                _root = classifierTrees.FilterByParent(null).FirstOrDefault();
                _firstBranches = classifierTrees.FilterByParent(_root.ID);
                // Keyed by each branch's ClassifierID (not its tree node ID), holding the
                // classifier IDs found under that branch by FilterDescendantClassifiers.
                _descendantClassifiers = new Dictionary<int, List<int>>();

                foreach (var item in _firstBranches)
                {
                    // This map decides whether a row's classifier rolls up into a branch total,
                    // even when it is not the branch itself.
                    var refClassifierIDs = classifierTrees.FilterDescendantClassifiers(item.ID);
                    _descendantClassifiers[item.ClassifierID] = refClassifierIDs;
                }

                // Column order matters: Account Number, Amount, one flag per branch, Classify,
                // ClassifierID, then one "-Total" flag per branch. The grid setup further down
                // hides everything from ClassifierID onward.
                _classifyData = new DataTable();
                _classifyData.Columns.Add("Account Number");
                _classifyData.Columns.Add("Amount");
                foreach (var item in _firstBranches)
                {
                    _classifyData.Columns.Add(item.Classifier);
                }
                _classifyData.Columns.Add("Classify");
                _classifyData.Columns.Add("ClassifierID");
                foreach (var item in _firstBranches)
                {
                    // A branch's "-Total" flag marks rows whose amount counts toward that branch's
                    // total, covering both the branch itself and its descendants.
                    _classifyData.Columns.Add(item.Classifier + "-Total");
                }

                // Running sum per branch name, started at zero so the += below always finds a key.
                var totals = new Dictionary<string, decimal>();
                foreach (var item in _firstBranches)
                {
                    totals[item.Classifier] = 0;
                }

                // Each entry of _selectedRowList is an index into _newRightFileLines, and each one
                // becomes one grid row in list order.
                for (int idx = 0; idx < _selectedRowList.Count; idx++)
                {
                    var dr = _classifyData.NewRow();

                    var rightIndex = _selectedRowList[idx];
                    var orig = _newRightFileLines[rightIndex];

                    var key = orig[WorkingKeyColumn];
                    dr["Account Number"] = key;
                    // A negative WorkingAmountColumn means there is no amount column. Amount is
                    // then 0, and no total row is added later.
                    if (WorkingAmountColumn >= 0)
                        dr["Amount"] = orig[WorkingAmountColumn];
                    else
                        dr["Amount"] = 0;

                    // Find returns the first entry whose MappedEntryKey equals the account key, so
                    // if a key is listed twice, only its first classifier is used.
                    var keyMrc = mrcList.Find(x => x.MappedEntryKey == key);
                    if (keyMrc != null)
                    {
                        // For a mapped key, each branch flag and its "-Total" flag start true only
                        // for the branch that is the classifier itself.
                        var classifier = _allClassifiers.FilterItem(keyMrc.ClassifierID);
                        foreach (var item in _firstBranches)
                        {
                            if (classifier.ID == item.ClassifierID)
                            {
                                dr[item.Classifier] = true;
                                dr[item.Classifier + "-Total"] = true;
                            }
                            else
                            {
                                dr[item.Classifier] = false;
                                dr[item.Classifier + "-Total"] = false;
                            }
                        }
                        dr["Classify"] = classifier.Name;
                        dr["ClassifierID"] = classifier.ID;

                        // Descendant check: a classifier nested under branch A sets A-Total to
                        // true while the A column stays false, so its amount counts toward A but
                        // it is not shown as A itself.
                        foreach (var item in _firstBranches)
                        {
                            if (_descendantClassifiers[item.ClassifierID].Contains(classifier.ID))
                            {
                                dr[item.Classifier + "-Total"] = true;
                            }
                        }

                    }
                    else
                    {
                        // An unmapped key gets all flags false and an empty Classify. ClassifierID
                        // is left unset, so AfterStep5 skips the row.
                        foreach (var item in _firstBranches)
                        {
                            dr[item.Classifier] = false;
                            dr[item.Classifier + "-Total"] = false;
                        }
                        dr["Classify"] = string.Empty;


                    }

                    // If Amount does not parse (for example, empty text), TryParse leaves amount
                    // at 0, so the row adds nothing to any total.
                    decimal.TryParse(dr["Amount"].ToString(), out var amount);
                    foreach (var item in _firstBranches)
                    {
                        var ciTotal = item.Classifier + "-Total";
                        // Both branches above set every "-Total" cell to true or false, so
                        // bool.Parse sees only those values here.
                        if (bool.Parse(dr[ciTotal].ToString()))
                        {
                            totals[item.Classifier] += amount;
                        }
                    }
                    _classifyData.Rows.Add(dr);
                }

                // Example: with branches A and B, a row of 100 classified under a descendant of A
                // and a row of 40 classified as B, the totals are A=100 and B=40, and the total
                // row's Amount is 140. An unclassified row adds to neither.
                if (WorkingAmountColumn >= 0)
                {
                    DataRow totalDr = _classifyData.NewRow();
                    totalDr["Account Number"] = "Total";
                    // AfterStep5 skips the -1 ClassifierID, so the total row never enters the
                    // allocation.
                    totalDr["ClassifierID"] = -1;
                    foreach (var item in _firstBranches)
                    {
                        // In this row, the branch columns hold formatted totals instead of
                        // true/false, formatted with the culture-independent NumberFormat from the
                        // XML.
                        totalDr[item.Classifier] = totals[item.Classifier].ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    totalDr["Amount"] = totals.Values.Sum().ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    _classifyData.Rows.Add(totalDr);
                }


                // Binding must come before the loop below, because the view's columns exist only
                // once a data source is set.
                gridClassify.DataSource = _classifyData;

                bool hideAfter = false;
                // Hides ClassifierID and every column after it in the view's column collection.
                // With columns in table order, that hides the "-Total" flags while Account Number,
                // Amount, the branch flags and Classify stay visible.
                foreach (GridColumn col in gridClassifyView.Columns)
                {
                    if (col.FieldName == "ClassifierID")
                        hideAfter = true;

                    col.Visible = !hideAfter;
                    col.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                    col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    col.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                    col.BestFit();
                }

                // Shows only the step 5 group. "&Finish" makes the next press of that button run
                // AfterStep5 through btnFinish_Click.
                _currentStep = WizardStep.Step5;
                btnBack.Enabled = true;
                btnFinish.Text = "&Finish";
                grpStep1.Visible = false;
                grpStep2.Visible = false;
                grpStep3.Visible = false;
                grpStep4.Visible = false;
                grpStep5.Visible = true;
            }
            catch (Exception exception)
            {
                // Trace-on-failure pattern: record the exception and timing, then rethrow it
                // unchanged to the caller.
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("AfterStep4()", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("AfterStep4()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            // Leave trace on success only; the catch above has already traced the failure path.
            if (drv.ShouldTrace("AfterStep4()", traceConfig, null, null))
            {
                drv.TraceLeave("AfterStep4()", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Overridable hook that AfterStep5 calls after filling the report and before DoMerge. This
        /// version returns the same report instance, and AfterStep5 continues with whatever an
        /// override returns.
        /// </summary>
        protected virtual MergedReport SetupReportForMerge(MergedReport report)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { "report" };
            var argumentValues = new object[] { report };
            long startTicks = 0;
            if (drv.ShouldTrace("SetupReportForMerge(MergedReport)", traceConfig, argumentNames, argumentValues))
            {
                drv.TraceEnter("SetupReportForMerge(MergedReport)", traceConfig, argumentNames, argumentValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            MergedReport result;
            try
            {
                result = report;
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("SetupReportForMerge(MergedReport)", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("SetupReportForMerge(MergedReport)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            // A null return name marks the traced value as the return value, not a named argument.
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (drv.ShouldTrace("SetupReportForMerge(MergedReport)", traceConfig, returnNames, returnValues))
            {
                drv.TraceLeave("SetupReportForMerge(MergedReport)", traceConfig, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return result;
        }

        /// <summary>
        /// Overridable merge step, called once from AfterStep5 with the sheet filter names, the
        /// prepared report, the selected row indices as a sequence string, both file line lists,
        /// the key values of deleted rows and the account-to-classifier map.
        /// </summary>
        protected virtual void DoMerge(string rowFilterSheetName, string columnFilterSheetName, MergedReport mergedReport,
                                       string selectedRows, List<string[]> leftFileLines, List<string[]> rightFileLines,
                                       List<string> deletedKeysToKeep, Dictionary<string, int> classifierAllocation)
        {
            // The signature string is kept in one constant because every trace call in this method
            // repeats it.
            const string methodName = "DoMerge(String, String, MergedReport, String, List`1, List`1, List`1, Dictionary`2)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[]
            {
                "rowFilterSheetName", "columnFilterSheetName", "mergedReport", "selectedRows", "leftFileLines",
                "rightFileLines", "deletedKeysToKeep", "classifierAllocation"
            };
            var argumentValues = new object[]
            {
                rowFilterSheetName, columnFilterSheetName, mergedReport, selectedRows, leftFileLines,
                rightFileLines, deletedKeysToKeep, classifierAllocation
            };
            long startTicks = 0;
            if (drv.ShouldTrace(methodName, traceConfig, argumentNames, argumentValues))
            {
                drv.TraceEnter(methodName, traceConfig, argumentNames, argumentValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (drv.ShouldTrace(methodName, traceConfig, null, null))
            {
                drv.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// Final step. It turns the step 5 grid into a classifier allocation, builds a MergedReport
        /// from the working selections, runs the merge hooks, then closes the wizard with OK. Any
        /// exception is traced and rethrown to btnFinish_Click, which passes it to
        /// Program.HandleError and leaves the form open.
        /// </summary>
        private void AfterStep5()
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long startTicks = 0;
            if (drv.ShouldTrace("AfterStep5()", traceConfig, null, null))
            {
                drv.TraceEnter("AfterStep5()", traceConfig, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                var classifierAllocation = new Dictionary<string, int>();
                // The allocation is filled only when the company has a classifier template;
                // otherwise DoMerge gets an empty map.
                if (CurrentCompany.ClassifierTemplateID.HasValue)
                {
                    foreach (DataRow dr in _classifyData.Rows)
                    {
                        var cid = dr["ClassifierID"].ToString();
                        // Rows with no ClassifierID (unclassified keys) and the total row (-1) are
                        // skipped. If an account number appears twice, the later row's classifier
                        // wins, and int.Parse throws on any non-numeric ID.
                        if (!string.IsNullOrEmpty(cid) && cid != "-1")
                        {
                            var key = dr["Account Number"].ToString();
                            var classificationID = int.Parse(cid);
                            classifierAllocation[key] = classificationID;

                        }
                    }
                }

                // Takes the key-column value of each deleted row. Going back from step 4, or from
                // step 5 to step 2, resets _deletedRows to _originalDeletedRows.
                var deletedKeysToKeep = _deletedRows.Select(x => x.Value[WorkingKeyColumn]).ToList();

                var mergedReport = new MergedReport();
                // The report keeps OriginalReport's ID only when there is no RightReportFile;
                // otherwise its ID is left at the MergedReport default.
                if (RightReportFile == null)
                {
                    mergedReport.ID = OriginalReport.ID;
                }

                // The edited right-file lines are written out as CSV and stored as the report's
                // original file, so the report carries the rows as changed in the wizard.
                var orignalFile = FileUtils.WriteCSV(_newRightFileLines);
                mergedReport.SetOriginalFile(orignalFile);
                mergedReport.SelectedColumns = WorkingSelectedColumns;
                mergedReport.ColumnTypes = WorkingColumnTypes;
                mergedReport.Designators = WorkingDesignators;
                mergedReport.KeyColumn = WorkingKeyColumn;
                mergedReport.SelectedRows = WorkingSelectedRows;
                // The return value replaces mergedReport, so an override may hand back a different
                // instance, and that is what DoMerge receives.
                mergedReport = SetupReportForMerge(mergedReport);

                // _selectedRowList is passed as a sequence string made by
                // GenerateIntSequenceString, not as the list itself.
                DoMerge(RowFilterSheetName, ColumnFilterSheetName, mergedReport,
                        _selectedRowList.GenerateIntSequenceString(), _leftFileLines, _newRightFileLines,
                        deletedKeysToKeep, classifierAllocation);

                // OK is set only after DoMerge returns. If it fails, the exception skips these
                // lines and the form stays open.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("AfterStep5()", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("AfterStep5()", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (drv.ShouldTrace("AfterStep5()", traceConfig, null, null))
            {
                drv.TraceLeave("AfterStep5()", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Clears the Include cell in every data row of the insert/delete selection grid; nothing
        /// happens if that column is missing.
        /// </summary>
        private void btnUntick_Click(object sender, EventArgs e)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { "sender", "e" };
            var argumentValues = new object[] { sender, e };
            long startTicks = 0;
            if (drv.ShouldTrace("btnUntick_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues))
            {
                drv.TraceEnter("btnUntick_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                var gvArgs = gridSelectInsDelRowsView;
                var column = gvArgs.Columns["Include"];
                if (column != null)
                {
                    // Sorting is suspended while editing so rows do not re-sort between edits. The
                    // finally block ensures EndSort runs even if an edit throws.
                    gvArgs.BeginSort();
                    try
                    {
                        // Data row handles run from 0 to DataRowCount - 1, so the loop visits each
                        // data row once by handle.
                        var count = gvArgs.DataRowCount;
                        for (int loop = 0; loop < count; loop++)
                        {
                            gvArgs.SetRowCellValue(loop, column, false);
                        }
                    }
                    finally
                    {
                        gvArgs.EndSort();
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("btnUntick_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("btnUntick_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (drv.ShouldTrace("btnUntick_Click(Object, EventArgs)", traceConfig, null, null))
            {
                drv.TraceLeave("btnUntick_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Closes the wizard without setting DialogResult, so unlike the path through AfterStep5,
        /// the caller does not receive OK.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { "sender", "e" };
            var argumentValues = new object[] { sender, e };
            long startTicks = 0;
            if (drv.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues))
            {
                drv.TraceEnter("btnCancel_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                Close();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("btnCancel_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (drv.ShouldTrace("btnCancel_Click(Object, EventArgs)", traceConfig, null, null))
            {
                drv.TraceLeave("btnCancel_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Moves one step back by showing only that step's group and restoring the button states
        /// that step expects. Pressing it on step 1 does nothing, because no case matches.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { "sender", "e" };
            var argumentValues = new object[] { sender, e };
            long startTicks = 0;
            if (drv.ShouldTrace("btnBack_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues))
            {
                drv.TraceEnter("btnBack_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                // The inner catch hands any error to Program.HandleError, so the outer trace catch
                // only sees an exception that HandleError itself throws.
                try
                {
                    switch (_currentStep)
                    {
                        // Step 1 has nothing before it, so Back is disabled and the Untick button
                        // is hidden.
                        case WizardStep.Step2:
                            _currentStep = WizardStep.Step1;
                            grpStep1.Visible = true;
                            grpStep2.Visible = false;
                            grpStep3.Visible = false;
                            grpStep4.Visible = false;
                            grpStep5.Visible = false;
                            btnUntick.Visible = false;
                            btnFinish.Text = "&Next";
                            btnBack.Enabled = false;
                            break;
                        case WizardStep.Step3:
                            _currentStep = WizardStep.Step2;
                            grpStep1.Visible = false;
                            grpStep2.Visible = true;
                            grpStep3.Visible = false;
                            grpStep4.Visible = false;
                            grpStep5.Visible = false;
                            btnUntick.Visible = true;
                            btnFinish.Text = "&Next";
                            btnBack.Enabled = true;
                            break;
                        case WizardStep.Step4:
                            _currentStep = WizardStep.Step3;
                            // Leaving step 4 restores the deleted-row set from
                            // _originalDeletedRows, so changes to _deletedRows made while moving
                            // past step 3 are dropped.
                            _deletedRows = _originalDeletedRows;
                            grpStep1.Visible = false;
                            grpStep2.Visible = false;
                            // Only the Step 3 group is shown for Step 3.
                            grpStep3.Visible = true;
                            grpStep4.Visible = false;
                            grpStep5.Visible = false;
                            btnFinish.Text = "&Next";
                            btnBack.Enabled = true;
                            break;
                        case WizardStep.Step5:
                            // Without a classifier template the forward path skips steps 3 and 4,
                            // so Back from step 5 returns to step 2 and restores _deletedRows the
                            // same way.
                            if (CurrentCompany.ClassifierTemplateID.HasValue)
                            {
                                _currentStep = WizardStep.Step4;
                                grpStep1.Visible = false;
                                grpStep2.Visible = false;
                                grpStep3.Visible = false;
                                grpStep4.Visible = true;
                                grpStep5.Visible = false;
                            }
                            else
                            {
                                _currentStep = WizardStep.Step2;
                                _deletedRows = _originalDeletedRows;
                                grpStep1.Visible = false;
                                grpStep2.Visible = true;
                                grpStep3.Visible = false;
                                grpStep4.Visible = false;
                                grpStep5.Visible = false;
                                btnUntick.Visible = true;
                            }
                            btnFinish.Text = "&Next";
                            btnBack.Enabled = true;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported here instead of propagating out of the click handler,
                    // and the current step stays as it was before the failure.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("btnBack_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("btnBack_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (drv.ShouldTrace("btnBack_Click(Object, EventArgs)", traceConfig, null, null))
            {
                drv.TraceLeave("btnBack_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The Next/Finish button runs the handler for the current step; AfterStep4 and AfterStep5
        /// are the ones shown here.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var argumentNames = new[] { "sender", "e" };
            var argumentValues = new object[] { sender, e };
            long startTicks = 0;
            if (drv.ShouldTrace("btnFinish_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues))
            {
                drv.TraceEnter("btnFinish_Click(Object, EventArgs)", traceConfig, argumentNames, argumentValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                try
                {
                    // The Untick visibility is set before the step handler runs, so it has already
                    // changed even if that handler throws.
                    switch (_currentStep)
                    {
                        case WizardStep.Step1:
                            btnUntick.Visible = false;
                            AfterStep1();
                            break;
                        case WizardStep.Step2:
                            btnUntick.Visible = true;
                            AfterStep2();
                            break;
                        case WizardStep.Step3:
                            AfterStep3();
                            break;
                        case WizardStep.Step4:
                            btnUntick.Visible = false;
                            AfterStep4();
                            break;
                        case WizardStep.Step5:
                            btnUntick.Visible = false;
                            AfterStep5();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failing step is reported and the wizard stays on the same step, so the
                    // user can correct input and press again.
                    Program.HandleError(ex);
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (drv.ShouldTrace("btnFinish_Click(Object, EventArgs)", traceConfig, exceptionNames, exceptionValues))
                {
                    drv.TraceLeave("btnFinish_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (drv.ShouldTrace("btnFinish_Click(Object, EventArgs)", traceConfig, null, null))
            {
                drv.TraceLeave("btnFinish_Click(Object, EventArgs)", traceConfig, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion
    }
}
