/*
 * Holds the state of a multi-step wizard form built on AutoCloseBaseForm. Context values (company,
 * calculation type and ID, filter sheet names, right report file) sit in readonly fields set only
 * by a constructor of this class and exposed through getters, so they stay the same for the form's
 * lifetime. The left report file and original report can be replaced, but only by this class,
 * through private setters. Derived forms may read and overwrite the three working strings. Private
 * fields carry the current step, merge data, grid tables and the classifier tree.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Utilities;
using Label = System.Windows.Forms.Label;

namespace RenveFen.Client.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        public Company CurrentCompany => _currentCompany;

        public string CalculationType => _calculationType;
        public int CalculationID => _calculationID;

        public string ColumnFilterSheetName => _columnFilterSheetName;

        public string RowFilterSheetName => _rowFilterSheetName;

        /// <summary>
        /// The backing field is not readonly, unlike the right file's, so the private setter can
        /// replace the left file after construction while outside callers can only read it.
        /// </summary>
        public byte[] LeftReportFile
        {
            get => _leftReportFile;
            private set => _leftReportFile = value;
        }

        public byte[] RightReportFile => _rightReportFile;

        /// <summary>
        /// Derived forms can read the original report, but only this class can assign it.
        /// </summary>
        protected MergedReport OriginalReport
        {
            get => _originalReport;
            private set => _originalReport = value;
        }

        /// <summary>
        /// The three Working* strings can be read and replaced by derived forms. Each accessor
        /// passes straight through to its backing field with no checks, so null or empty values are
        /// stored as given.
        /// </summary>
        protected string WorkingSelectedColumns
        {
            get => _workingSelectedColumns;
            set => _workingSelectedColumns = value;
        }

        protected string WorkingColumnTypes
        {
            get => _workingColumnTypes;
            set => _workingColumnTypes = value;
        }

        protected string WorkingDesignators
        {
            get => _workingDesignators;
            set => _workingDesignators = value;
        }

        #region Localized

        /// <summary>
        /// Readonly fields in this region can only be assigned in a constructor or field
        /// initializer of this class. The initial columns and range bounds are not readonly, so
        /// they can change later.
        /// </summary>
        private readonly Company _currentCompany;
        private readonly string _calculationType;
        private readonly int _calculationID;
        private readonly string _columnFilterSheetName;
        private readonly string _rowFilterSheetName;
        private byte[] _leftReportFile;
        private readonly byte[] _rightReportFile;
        private MergedReport _originalReport;
        private string _workingSelectedColumns;
        private string _workingColumnTypes;
        private string _workingDesignators;
        private string _initialSelectedColumns;
        private int _rangeStart;
        private int _rangeEnd;
        #endregion

        private WizardStep _currentStep;

        /// <summary>
        /// Each file is held as a list of string arrays, the same element type as the Merger's
        /// first type argument.
        /// </summary>
        private Merger<string[], string> _merger;
        private List<string[]> _leftFileLines;
        private List<string[]> _rightFileLines;
        private List<string[]> _newRightFileLines;
        private DataTable _columnSelectData;
        private DataTable _deletedSelectData;
        private List<RowTag> _deletedRowTags;
        private DataTable _rowSelectData;
        private DataTable _confirmData;
        private CalcType _calcType;
        private DataTable _classifyData;

        private List<Classifier> _allClassifiers;
        private ClassifierTree _root;
        private List<ClassifierTree> _firstBranches;
        private Dictionary<int, List<int>> _descendantClassifiers;
        private DataTable _classifierTreeData;

        /// <summary>
        /// As const values, these are fixed at compile time and inlined wherever they are used.
        /// </summary>
        private const int FullPreviewBestFitThreshold = 200;
        private const int FastPreviewColumnWidth = 120;

        /// <summary>
        /// Group boxes, buttons, labels and panels are protected so derived forms can reach them.
        /// Each grid control, view and repository editor stays private to this class.
        /// </summary>
        private IContainer components;
        protected GroupBox grpStep1;
        protected Button btnFinish;
        protected Button btnCancel;
        protected Button btnBack;
        protected GroupBox grpStep3;
        protected GroupBox grpStep4;
        protected GroupBox grpStep2;
        protected Label lblDeleted;
        protected Label lblInserted;
        protected Panel pDeleted;
        protected Panel pInserted;
        private GridControl gridSelectColumns;
        private GridView gridSelectColumnsView;
        private RepositoryItemComboBox repositoryItemComboBoxTypes;
        private RepositoryItemCheckEdit repositoryItemCheckEdit;
        private RepositoryItemComboBox repositoryItemComboBoxDesignators;
        private GridControl gridSelectInsDelRows;
        private GridView gridSelectInsDelRowsView;
        private RepositoryItemCheckEdit repositoryItemSelectRow;
        private GridControl gridSelectRows;
        private GridView gridSelectRowsView;
        private RepositoryItemCheckEdit repositoryItemSelectRows;
        private GridControl gridConfirm;
        private GridView gridConfirmView;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        protected GroupBox grpStep5;
        private GridControl gridClassify;
        private GridView gridClassifyView;
        private RepositoryItemCheckEdit repositoryItemClassifierSelect;
        private RepositoryItemTreeListLookUpEdit repositoryItemClassifierLookup;
        protected Label label1;
        protected Panel panel1;
        protected Panel pDuplicate;
        protected Label lblDuplicate;
        protected Panel pReImported;
        protected Label lblReImported;
        protected Button btnUntick;
    }
}
