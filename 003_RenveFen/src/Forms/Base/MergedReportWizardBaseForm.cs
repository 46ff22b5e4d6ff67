  /*
   * Holds the shared state and controls for a multi-step wizard form that works with a pair of
   * report files and tracks the current step. Identity values and the right report file are
   * read-only. The left report file and the original report can be replaced only inside this
   * class. Derived forms reach the data mainly through accessors, and can read and write the
   * working strings freely. Five step group boxes, and the grids with their repository editors,
   * are declared here for the wizard's pages.
   */
  using DevExpress.XtraEditors.Repository;
  using DevExpress.XtraGrid;
  using DevExpress.XtraGrid.Views.Grid;
  using System.Windows.Forms;
  using System.Data;
  using RenveFen.Utilities;
  using SpreadsheetGear;
  using System.Collections.Generic;
  using DevExpress.XtraSpreadsheet;
  using RenveFen.Forms.Misc;
  using DevExpress.Spreadsheet;
  using RenveFen.Data;
  using RenveFen.Tracer.Serilog.Attributes;

  namespace RenveFen.Forms.Base;
  // ReSharper disable LocalizableElement
  // ReSharper disable StringLiteralTypo

  [Trace]
  public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
  {
      #region Data

      /// <summary>
      /// Readonly, so these can be assigned only in a constructor or initializer and stay fixed for
      /// the form's lifetime.
      /// </summary>
      private readonly Company _currentCompany;
      private readonly string _calculationType;
      private readonly int _calculationID;
      private readonly string _columnFilterSheetName;
      private readonly string _rowFilterSheetName;
      /// <summary>
      /// Not readonly, unlike the right file, because the private setter of LeftReportFile may
      /// replace it after construction.
      /// </summary>
      private byte[] _leftReportFile;
      private readonly byte[] _rightReportFile;

      private MergedReport _originalReport;

      /// <summary>
      /// Scratch values edited during the wizard; they start null until something assigns them.
      /// </summary>
      private string _workingSelectedColumns;
      private string _workingColumnTypes;
      private string _workingDesignators;
      private string _workingExtra;

      private int _firstIndex;
      private int _secondIndex;

      /// <summary>
      /// Begins at WizardStep.Null, so no step is current until the wizard moves to one.
      /// </summary>
      private MergedReportWizardBaseForm.WizardStep _currentStep = WizardStep.Null;

      private Merger<string[], string> _merger;

      /// <summary>
      /// Each line is held as an array of cell strings; the right side keeps separate original and
      /// new line lists.
      /// </summary>
      private List<string[]> _leftFileLines;
      private List<string[]> _rightFileLines;
      private List<string[]> _newRightFileLines;

      private DataTable _columnSelectData;

      /// <summary>
      /// Deleted rows are held in their own table alongside a parallel list of row tags.
      /// </summary>
      private DataTable _deletedSelectData;
      private List<RowTag> _deletedRowTags;
      private DataTable _rowSelectData;

      private DataTable _confirmData;
      private CalcType _calcType;

      private DataTable _classifyData;
      private List<Classifier> _allClassifiers;

      /// <summary>
      /// Root and first-level branches of the classifier hierarchy, with a map from an integer key
      /// to its descendant classifier keys.
      /// </summary>
      private ClassifierTree _root;
      private List<ClassifierTree> _firstBranches;
      private Dictionary<int, List<int>> _descendantClassifiers;
      private DataTable _classifierTreeData;
      #endregion Data

      #region Controls

      private System.ComponentModel.IContainer components;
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
      /// <summary>
      /// Each grid pairs with a GridView and repository editors (check boxes, combo boxes, tree
      /// lookup) used as in-cell editors.
      /// </summary>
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
      protected Button btnUntick;
      #endregion Controls

      public Company CurrentCompany => _currentCompany;
      public string CalculationType => _calculationType;
      public int CalculationID => _calculationID;
      public string ColumnFilterSheetName => _columnFilterSheetName;
      public string RowFilterSheetName => _rowFilterSheetName;

      /// <summary>
      /// Readable by any caller, but only this class can swap in a different byte array.
      /// </summary>
      public byte[] LeftReportFile
      {
          get => _leftReportFile;
          private set => _leftReportFile = value;
      }

      public byte[] RightReportFile => _rightReportFile;

      /// <summary>
      /// Derived forms can read the original report but cannot replace it.
      /// </summary>
      protected MergedReport OriginalReport
      {
          get => _originalReport;
          private set => _originalReport = value;
      }

      /// <summary>
      /// No validation in the setter, so derived forms may store any string, including null.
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
  }
