/*
 * A dialog for creating or editing one IntegrationColumn against the columns already in
 * IntegrationDefinition. On Load it fills the type, source and grouping lookups from that
 * definition and hides the formula detail rows. In edit mode it then copies CurrentColumn into the
 * editors. Changing the column type decides which rows are visible and rebuilds the source list
 * without columns that would form a dependency loop. On Done it checks for loops and missing
 * fields, writes the editor values back into the CurrentColumn object itself (never into the
 * definition's column list) and closes with OK. Because Load reads IntegrationDefinition,
 * CurrentColumn and EditMode, callers set them before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RenveFen.Client.Forms.Base;
using RenveFen.Data.DataIntegration;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace RenveFen.Client.Forms.Integration
{
    public partial class DataIntegrationColumnDesigner : AutoCloseBaseForm
    {
        #region Fields

        /// <summary>
        /// Supplies the existing columns used for the lookups, the duplicate-name check and the
        /// loop check; this form only reads it.
        /// </summary>
        private IntegrationDefinition integrationDefinition;
        /// <summary>
        /// The column being designed; BtnDone_Click changes this instance in place, and only once
        /// every check has passed.
        /// </summary>
        private IntegrationColumn currentColumn;
        /// <summary>
        /// When true, PopulateFromColumn copies CurrentColumn into the editors; when false, the
        /// form starts empty with the DataColumn type.
        /// </summary>
        private bool editMode;
        /// <summary>
        /// Load binds this list to both the source and grouping lookups; a later switch to Formula
        /// rebinds only the source lookup to a new list, so the grouping lookup keeps the list
        /// built in Load.
        /// </summary>
        private BindingList<IntegrationColumn> sourceColumns;

        #endregion

        #region Instance Properties

        internal IntegrationDefinition IntegrationDefinition
        {
            get
            {
                return this.integrationDefinition;
            }

            set
            {
                this.integrationDefinition = value;
            }
        }

        internal IntegrationColumn CurrentColumn
        {
            get
            {
                return this.currentColumn;
            }

            set
            {
                this.currentColumn = value;
            }
        }

        internal bool EditMode
        {
            get
            {
                return this.editMode;
            }

            set
            {
                this.editMode = value;
            }
        }

        private BindingList<IntegrationColumn> SourceColumns
        {
            get
            {
                return this.sourceColumns;
            }

            set
            {
                this.sourceColumns = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults keep Load and the handlers from meeting null objects if a caller sets none of
        /// the properties; assigning the properties later replaces these instances.
        /// </summary>
        public DataIntegrationColumnDesigner()
        {
            InitializeComponent();
            CurrentColumn = new IntegrationColumn();
            IntegrationDefinition = new IntegrationDefinition();
        }

        /// <summary>
        /// Returns true when selected already depends on current through its source or grouping
        /// links, so letting current depend on selected would close a loop. Example: C's source is
        /// B and B's source is A; while editing A, picking C walks C to B, and B's source is A, so
        /// the answer is true. A null on either side gives false.
        /// </summary>
        private bool WouldCreateCircularReference(IntegrationColumn current, IntegrationColumn selected)
        {
            if (current == null || selected == null) return false;
            return HasDependencyPath(selected, current.UniqueID, this.IntegrationDefinition.Columns, new HashSet<Guid>());
        }

        /// <summary>
        /// Depth-first search along source and grouping links. Each link is resolved by UniqueID
        /// against allColumns, so the search uses the list's instances. The visited set is shared
        /// by both branches, so each column is expanded at most once and loops already in the data
        /// still end.
        /// </summary>
        private bool HasDependencyPath(IntegrationColumn start, Guid targetId, IEnumerable<IntegrationColumn> allColumns, HashSet<Guid> visited)
        {
            // HashSet.Add returns false for an ID seen before, which ends this branch without a
            // match.
            if (!visited.Add(start.UniqueID))
            {
                return false; // Avoid infinite loops
            }
            // Check if Source points to the target
            if (start.SourceColumn != null && start.SourceColumn.UniqueID == targetId)
            {
                return true;
            }
            // Check if Grouping points to the target
            if (start.Settings != null && start.Settings.GroupFormula != null &&
                start.Settings.GroupFormula.GroupColumnUniqueID == targetId)
            {
                return true;
            }
            // Recur for Source
            if (start.SourceColumn != null)
            {
                // If no column in the list has the referenced ID, this branch stops here.
                var nextSource = allColumns.FirstOrDefault(c => c.UniqueID == start.SourceColumn.UniqueID);
                if (nextSource != null && HasDependencyPath(nextSource, targetId, allColumns, visited))
                {
                    return true;
                }
            }
            // Recur for Grouping
            if (start.Settings?.GroupFormula != null)
            {
                var nextGroup = allColumns.FirstOrDefault(c => c.UniqueID == start.Settings.GroupFormula.GroupColumnUniqueID);
                if (nextGroup != null && HasDependencyPath(nextGroup, targetId, allColumns, visited))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Event Handlers

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Loop checks run only for Formula columns and come before the required-field check, so
        /// the user sees the loop message first.
        /// </summary>
        private void BtnDone_Click(object sender, EventArgs e)
        {
            // Validate configuration before saving
            if (Equals(lueColumnType.EditValue, IntegrationColumnType.Formula))
            {
                // Check if the selected source column would create a circular reference
                if (WouldCreateCircularReference(CurrentColumn, lueSourceColumn.EditValue as IntegrationColumn))
                {
                    XtraMessageBox.Show(
                        "This column configuration creates a circular reference.",
                        "Invalid Configuration",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // Also check grouping column if applicable
                if (cbePreDefinedFormula.EditValue is GroupCondition)
                {
                    var groupColumn = lueGroupingColumn.EditValue as IntegrationColumn;

                    if (WouldCreateCircularReference(CurrentColumn, groupColumn))
                    {
                        XtraMessageBox.Show(
                            "The selected grouping column creates a circular reference.",
                            "Invalid Configuration",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }
                }
            }

            // Required: a name and a type; for Formula, a source column; and for Formula with a
            // predefined formula chosen, an operator and a grouping column. The operator value is
            // not checked because it resets to 0. Picking "None" counts as no formula, since the
            // selection handler turns it into a null EditValue.
            if (string.IsNullOrEmpty(txtColumnName.Text) || lueColumnType.EditValue == null ||
                ((IntegrationColumnType)lueColumnType.EditValue == IntegrationColumnType.Formula &&
                  lueSourceColumn.EditValue == null) ||
                ((IntegrationColumnType)lueColumnType.EditValue == IntegrationColumnType.Formula &&
                  cbePreDefinedFormula.EditValue != null &&
                  (cbeOperator.EditValue == null || lueGroupingColumn.EditValue == null)))
            {
                XtraMessageBox.Show("Please ensure that you have completed all relevant fields.",
                                    "Some fields are not valid",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // SourceColumn is written for every type. For types other than Formula it is null,
            // because the type handler clears the lookup whenever the source row is hidden.
            CurrentColumn.Name = txtColumnName.Text;
            CurrentColumn.Type = (IntegrationColumnType)lueColumnType.EditValue;
            CurrentColumn.SourceColumn = (IntegrationColumn)lueSourceColumn.EditValue;

            if (CurrentColumn.Type == IntegrationColumnType.Tag)
            {
                // Non-empty rows are joined with commas, for example "a" and "b" give "a,b". An
                // empty cell in the middle leaves an empty entry, so "a", empty, "b" give "a,,b".
                var tagInput = new StringBuilder();

                foreach (DataGridViewRow item in grdTagValues.Rows)
                {
                    if (!item.IsNewRow)
                        tagInput.Append(string.IsNullOrEmpty(tagInput.ToString()) ? $"{item.Cells[0].Value}" : $",{item.Cells[0].Value}");
                }

                CurrentColumn.TagValues = tagInput.ToString();

            }

            if (CurrentColumn.Type == IntegrationColumnType.Formula)
            {
                if (cbePreDefinedFormula.EditValue is GroupCondition)
                {
                    // Each column gets its own copy of the shared PreDefinedFormula.GroupConditionFormula,
                    // so its operator, value and grouping column are its own.
                    CurrentColumn.Settings.GroupFormula = new GroupCondition(PreDefinedFormula.GroupConditionFormula.Value, PreDefinedFormula.GroupConditionFormula.DisplayName, PreDefinedFormula.GroupConditionFormula.ComparisonOperator, PreDefinedFormula.GroupConditionFormula.ComparisonValue);
                    CurrentColumn.Settings.GroupFormula.ComparisonOperator = (PreDefinedFormulaComparisonOperators)cbeOperator.EditValue;
                    CurrentColumn.Settings.GroupFormula.ComparisonValue = seOperatorValue.Value;
                    // Only the grouping column's ID is stored. The required-field check above
                    // guarantees a grouping column was chosen.
                    CurrentColumn.Settings.GroupFormula.GroupColumnUniqueID = ((IntegrationColumn)lueGroupingColumn.EditValue).UniqueID;
                }
                else
                    CurrentColumn.Settings.GroupFormula = null;
            }

            // Setting DialogResult before Close tells the caller of ShowDialog that CurrentColumn
            // now holds the new values.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The type is set first because its change handler rebinds and clears the source lookup.
        /// The source, tag and formula values set after it are therefore not wiped.
        /// </summary>
        private void PopulateFromColumn()
        {
            if (EditMode)
            {
                btnDone.Text = "Update";
                lueColumnType.EditValue = CurrentColumn.Type;
                txtColumnName.Text = CurrentColumn.Name;
                // The stored source is swapped for the definition's instance with the same
                // UniqueID, since the lookup matches EditValue against items in its data source.
                // First throws when no column matches, and Load's catch receives that exception.
                lueSourceColumn.EditValue = CurrentColumn.SourceColumn != null ? IntegrationDefinition.Columns.First(c => c.UniqueID == CurrentColumn.SourceColumn.UniqueID) : null;

                if (CurrentColumn.Type == IntegrationColumnType.Tag)
                {
                    // Reverses the comma join done in BtnDone_Click, giving one grid row per
                    // value.
                    foreach (var item in CurrentColumn.TagValues.Split(','))
                        grdTagValues.Rows.Add(item);
                }

                if (CurrentColumn.Type == IntegrationColumnType.Formula
                    && CurrentColumn.Settings.GroupFormula != null)
                {
                    // The formula is chosen before the grouping column, operator and value are
                    // filled.
                    cbePreDefinedFormula.EditValue = PreDefinedFormula.GroupConditionFormula;
                    lueGroupingColumn.EditValue = IntegrationDefinition.Columns
                                                                       .FirstOrDefault(c =>
                                                                       c.UniqueID == CurrentColumn.Settings.GroupFormula.GroupColumnUniqueID);
                    cbeOperator.SelectedItem = CurrentColumn.Settings.GroupFormula.ComparisonOperator;
                    seOperatorValue.Value = CurrentColumn.Settings.GroupFormula.ComparisonValue;
                }
            }
        }

        /// <summary>
        /// Order matters: the data sources are bound before the default type is set, because
        /// setting the type fires the type handler, which reads the definition's columns. Edit
        /// values are copied last, so they overwrite the defaults.
        /// </summary>
        private void DataIntegrationColumnDesigner_Load(object sender, EventArgs e)
        {
            try
            {
                //Populate column types
                var columnTypes = typeof(IntegrationColumnType)
                                    .GetEnumValues()
                                    .OfType<IntegrationColumnType>()
                                    .ToList();

                // Exclude constant columns
                columnTypes = columnTypes.Except(new List<IntegrationColumnType> { IntegrationColumnType.Constant }).ToList();

                // The type handler always names a RowNumber column "@", so an existing "@" column
                // removes RowNumber from the choices.
                if (IntegrationDefinition.Columns.Any(x => x.Name == "@"))
                {
                    columnTypes = columnTypes.Except(new List<IntegrationColumnType> { IntegrationColumnType.RowNumber }).ToList();
                }

                lueColumnType.Properties.DataSource = new BindingList<IntegrationColumnType>(columnTypes);

                //Populate source columns
                var lInputColumns = IntegrationDefinition.Columns;
                // Constant columns are never offered as sources.
                lInputColumns = lInputColumns.Where(c => c.Type != IntegrationColumnType.Constant).ToList();

                // Exclude current column being edited to prevent self-references
                if (CurrentColumn != null)
                {
                    // Unlike the Formula branch of the type handler, which filters by UniqueID,
                    // this filter uses Except with IntegrationColumn's own equality.
                    lInputColumns = lInputColumns.Except(new List<IntegrationColumn> { CurrentColumn }).ToList();
                }

                // One list serves both lookups here, so both offer the same columns until the type
                // becomes Formula.
                SourceColumns = new BindingList<IntegrationColumn>(lInputColumns);

                lueSourceColumn.Properties.DataSource = this.SourceColumns;
                lueSourceColumn.Properties.DisplayMember = "Name";

                lueGroupingColumn.Properties.DataSource = this.SourceColumns;
                lueGroupingColumn.Properties.DisplayMember = "Name";


                //Default column type
                lueColumnType.EditValue = IntegrationColumnType.DataColumn;

                // Populate the comparison operators
                var operators = typeof(PreDefinedFormulaComparisonOperators)
                                    .GetEnumValues()
                                    .OfType<PreDefinedFormulaComparisonOperators>()
                                    .ToList();
                // Every value of the operator enum is offered, in enum order.
                cbeOperator.Properties.Items.AddRange(operators);

                //Populate pre defined formulas
                cbePreDefinedFormula.Properties.Items.Add("None");
                // "None" is a plain string, not a PreDefinedFormula, so choosing it sends the
                // selection handler down its reset path.
                cbePreDefinedFormula.Properties.Items.Add(PreDefinedFormula.GroupConditionFormula);

                cbePreDefinedFormula.SelectedItem = null;

                // These rows stay hidden until a GroupCondition formula is chosen for a Formula
                // column.
                lciOperator.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                lciOperatorValue.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                lciGroupingColumn.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;



                //Populate properties from column if edit mode
                btnDone.Text = "Save";
                // The button reads "Save" by default; PopulateFromColumn changes it to "Update" in
                // edit mode.
                PopulateFromColumn();

            }
            catch (Exception err)
            {
                // Any failure while loading is reported at low severity. The form still opens with
                // whatever was filled before the failure.
                Program.HandleError(err, Program.Severity.Low, null);
            }
        }

        /// <summary>
        /// Keeps focus in the name box while another column, matched by UniqueID, already uses the
        /// typed name; the InvalidValue handler below supplies the message.
        /// </summary>
        private void txtColumnName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsAnyColumnWithSameNamePresent)
            {
                e.Cancel = true;
            }
        }

        private void txtColumnName_InvalidValue(object sender, InvalidValueExceptionEventArgs e)
        {
            if (IsAnyColumnWithSameNamePresent)
            {
                e.ErrorText = "There is already a column with the name: " + txtColumnName.Text + ".";
            }
        }

        /// <summary>
        /// Excludes CurrentColumn by UniqueID, so a column may keep its own name. The == comparison
        /// is case-sensitive, so "Total" and "total" count as different names.
        /// </summary>
        private bool IsAnyColumnWithSameNamePresent
        {
            get
            {
                var retVal = IntegrationDefinition.Columns
                                                  .Any(x => x.UniqueID != CurrentColumn.UniqueID
                                                       && x.Name == txtColumnName.Text);
                return retVal;
            }
        }

        /// <summary>
        /// Layout is suspended so the rows are hidden and shown as one change rather than redrawn
        /// one at a time.
        /// </summary>
        private void lueColumnType_EditValueChanged(object sender, EventArgs e)
        {
            layoutControl1.SuspendLayout();

            lciSourceColumn.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            lciTaggingValues.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            lciPreDefinedFormulas.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            // Called directly to reset the formula rows whenever the type changes. It passes null
            // EventArgs, which that handler never reads.
            this.cbePreDefinedFormula_SelectedValueChanged(this, null);



            lciColumnName.Enabled = true;

            // Clears the "@" left behind by a previous RowNumber choice, so a later type does not
            // inherit it.
            if (txtColumnName.Text == "@")
                txtColumnName.Text = string.Empty;

            switch ((IntegrationColumnType)lueColumnType.EditValue)
            {
                case IntegrationColumnType.Formula:
                    lueSourceColumn.Properties.DataSource = null;
                    lciSourceColumn.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    lciPreDefinedFormulas.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

                    //Populate source columns
                    var lInputColumns = IntegrationDefinition.Columns;
                    // A new source list is built on each switch to Formula. It leaves out this
                    // column (by UniqueID), Constant columns, and any column that already depends
                    // on this one, so the user cannot pick a source that would form a loop.
                    lInputColumns = lInputColumns
                                        .Where(c => c.UniqueID != CurrentColumn.UniqueID)
                                        .Where(c => c.Type != IntegrationColumnType.Constant)
                                        .Where(c => !WouldCreateCircularReference(CurrentColumn, c))
                                        .ToList();

                    this.SourceColumns = new BindingList<IntegrationColumn>(lInputColumns);

                    lueSourceColumn.Properties.DataSource = this.SourceColumns;
                    lueSourceColumn.Properties.DisplayMember = "Name";
                    break;
                case IntegrationColumnType.Tag:
                    lciTaggingValues.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

                    break;
                case IntegrationColumnType.RowNumber:
                    lciColumnName.Enabled = false;
                    // RowNumber columns always get the fixed name "@", and the name row is
                    // disabled so the user cannot change it.
                    txtColumnName.Text = "@";
                    break;
            }

            // Values in hidden rows are cleared so BtnDone_Click never saves data from a type that
            // is no longer selected.
            if (lciSourceColumn.Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Never)
            {
                lueSourceColumn.EditValue = null;
            }
            if (lciTaggingValues.Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Never)
            {
                grdTagValues.DataSource = null;
            }

            layoutControl1.ResumeLayout();
        }

        /// <summary>
        /// Takes the reset path and returns unless a PreDefinedFormula is selected and the type is
        /// Formula. The reset hides the detail rows, clears the operator, sets the value to 0 and
        /// sets the selection to null.
        /// </summary>
        private void cbePreDefinedFormula_SelectedValueChanged(object sender, EventArgs e)
        {
            var formula = cbePreDefinedFormula.SelectedItem as PreDefinedFormula;

            if ((formula == null) || ((IntegrationColumnType)lueColumnType.EditValue != IntegrationColumnType.Formula))
            {
                cbePreDefinedFormula.SelectedItem = null;
                lciOperator.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                lciOperatorValue.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                lciGroupingColumn.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                cbeOperator.SelectedItem = null;
                seOperatorValue.EditValue = 0;
                cbePreDefinedFormula.EditValue = null;
                return;
            }

            // Only GroupCondition has detail rows: the operator, the value and the grouping
            // column.
            if (formula is GroupCondition)
            {
                lciOperator.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                lciOperatorValue.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                lciGroupingColumn.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            }
        }

        /// <summary>
        /// Commas separate values in TagValues, so they are removed from each edited cell; for
        /// example "a,b" becomes "ab" and then stays one value.
        /// </summary>
        private void grdTagValues_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var cell = grdTagValues[e.ColumnIndex, e.RowIndex];

            if (cell.Value != null && cell.Value.ToString().Contains(','))
            {
                cell.Value = cell.Value.ToString().Replace(",", "");
            }
        }


        #endregion

    }
}
