/*
 * Turns a calculation XML document into typed objects and a drawable grid for a base user control.
 * ProcessUpdateLocalData parses the header entities into read-only properties and also records
 * each one under a string key in the dictionary returned to the base class. ParseXML separately
 * builds the Grid model and the style table, passing the row, column and cell hooks as callbacks
 * for per-item data. DrawGrid renders a Grid with those styles into a RedrawingDataGridView and
 * rebuilds the comments address table. Derived controls override the hooks to attach extra data to
 * grid items.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraPdfViewer;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;


using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using Color = System.Drawing.Color;
using DevExpress.Pdf;
using DevExpress.Printing;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.UserControls.Base
{
    public class XmlDataControl : LockControl
    {
        #region Properties

        private Dictionary<string, DataGridViewCellStyle> _styleList = new Dictionary<string, DataGridViewCellStyle>();
        /// <summary>
        /// Style table that ParseXML replaces as a whole; DrawGrid passes it to GridViewHelper
        /// together with the grid data.
        /// </summary>
        protected Dictionary<string, DataGridViewCellStyle> StyleList
        {
            get { return _styleList; }
            set { _styleList = value; }
        }
        private RenveFen.Data.Grid.Grid _grid = new RenveFen.Data.Grid.Grid();
        /// <summary>
        /// Grid model drawn by the first DrawGrid overload; it starts as a new Grid and is replaced
        /// by ParseXML, which writes the backing field directly.
        /// </summary>
        protected RenveFen.Data.Grid.Grid Grid
        {
            get { return _grid; }
            set { _grid = value; }
        }

        #region Local properties

        /// <summary>
        /// The properties below have private setters and are assigned only in
        /// ProcessUpdateLocalData, each from the same navigator; when that method receives null
        /// data they keep their previous values.
        /// </summary>
        private CurrentCalculation _thisCalculation;
        /// <summary>
        /// Hides the property from the designer's property grid; the other parsed properties carry
        /// the same attribute, except CBCGroup.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public CurrentCalculation ThisCalculation
        {
            get { return _thisCalculation; }
            private set { _thisCalculation = value; }
        }
        private CurrentCalculation _nextCalculation;
        [System.ComponentModel.Browsable(false)]
        public CurrentCalculation NextCalculation
        {
            get { return _nextCalculation; }
            private set { _nextCalculation = value; }
        }

        private TaxPeriod _thisTaxPeriod;
        [System.ComponentModel.Browsable(false)]
        public TaxPeriod ThisTaxPeriod
        {
            get { return _thisTaxPeriod; }
            private set { _thisTaxPeriod = value; }
        }

        private TaxYear _thisTaxYear;
        [System.ComponentModel.Browsable(false)]
        public TaxYear ThisTaxYear
        {
            get { return _thisTaxYear; }
            private set { _thisTaxYear = value; }
        }

        private Company _thisCompany;
        [System.ComponentModel.Browsable(false)]
        public Company ThisCompany
        {
            get { return _thisCompany; }
            private set { _thisCompany = value; }
        }

        private Journal _thisJournal;
        [System.ComponentModel.Browsable(false)]
        public Journal ThisJournal
        {
            get { return _thisJournal; }
            private set { _thisJournal = value; }
        }

        private System.Collections.Generic.List<Group> _thisCompanyGroups;
        [System.ComponentModel.Browsable(false)]
        public System.Collections.Generic.List<Group> ThisCompanyGroups
        {
            get { return _thisCompanyGroups; }
            private set { _thisCompanyGroups = value; }
        }

        private CTL _thisCTL;
        [System.ComponentModel.Browsable(false)]
        public CTL ThisCTL
        {
            get { return _thisCTL; }
            private set { _thisCTL = value; }
        }

        private DDT _thisDDT;
        [System.ComponentModel.Browsable(false)]
        public DDT ThisDDT
        {
            get { return _thisDDT; }
            private set { _thisDDT = value; }
        }

        private DISBS _thisDISBS;
        [System.ComponentModel.Browsable(false)]
        public DISBS ThisDISBS
        {
            get { return _thisDISBS; }
            private set { _thisDISBS = value; }
        }

        private GLR _thisGLR;
        [System.ComponentModel.Browsable(false)]
        public GLR ThisGLR
        {
            get { return _thisGLR; }
            private set { _thisGLR = value; }
        }

        private Workbook _thisWorkbook;
        [System.ComponentModel.Browsable(false)]
        public Workbook ThisWorkbook
        {
            get { return _thisWorkbook; }
            private set { _thisWorkbook = value; }
        }
        private RTCHeader _thisRTC;
        [System.ComponentModel.Browsable(false)]
        public RTCHeader ThisRTC
        {
            get { return _thisRTC; }
            private set { _thisRTC = value; }
        }
        /// <summary>
        /// Unlike the other parsed properties, this one can be set by derived classes and is not
        /// hidden from the property grid; ProcessUpdateLocalData assigns it a non-null value
        /// whenever data is present.
        /// </summary>
        private Group _thisCBCGroup;
        public Group CBCGroup
        {
            get { return _thisCBCGroup; }
            protected set { _thisCBCGroup = value; }
        }

        #endregion

        private System.ComponentModel.IContainer components;

        #endregion
        #region Constructor

        /// <summary> constructor </summary>
        public XmlDataControl()
        {
            // Sets font-based scaling, double buffering and a default size of 611 by 583.
            this.InitializeComponent();
        }

        #endregion Constructor
        #region Public Methods

        protected void DrawGrid(Helpers.GridView.RedrawingDataGridView gridView, bool doRedraw, bool useExponentNotation = false)
        {
            // Draws the control's own Grid, then invalidates the view so that it is repainted.
            this.DrawGrid(gridView, doRedraw, this.Grid, useExponentNotation);
            gridView.Invalidate();
        }

        protected void DrawGrid(Helpers.GridView.RedrawingDataGridView gridView, bool doRedraw, RenveFen.Data.Grid.Grid gridData, bool useExponentNotation = false)
        {
            Helpers.GridView.GridViewHelper.DrawGrid(gridView, gridData, this.StyleList, doRedraw, useExponentNotation);
            // Rebuilds the comment address table after drawing so it matches the grid just drawn;
            // the view is passed through an as-cast, so a view that is not a
            // OneClickEditSpanningDataGridView reaches the controller as null.
            CommentsController.RebuildAddressTable(gridView as OneClickEditSpanningDataGridView,
                gridData);
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Starts from the base class dictionary and adds entries to it; any key that repeats a
            // base key overwrites the base value.
            var localData = base.ProcessUpdateLocalData(data);

            if(data != null)
            {
                // Each entity is parsed from the whole navigator by its type; the dictionary key
                // is a fixed string that sometimes differs from the property name, for example
                // ThisCompanyGroups is stored as "Groups".
                this.ThisCalculation = XmlHelpers.ParseAndCreateFromXML<CurrentCalculation>(data);
                localData["CurrentCalculation"] = this.ThisCalculation;

                // The value is parsed as NextCalculation but stored in a CurrentCalculation-typed
                // property, so that type must be assignable to CurrentCalculation for this to
                // compile.
                this.NextCalculation = XmlHelpers.ParseAndCreateFromXML<NextCalculation>(data);
                localData["NextCalculation"] = this.NextCalculation;

                this.ThisTaxPeriod = XmlHelpers.ParseAndCreateFromXML<TaxPeriod>(data);
                localData["TaxPeriod"] = this.ThisTaxPeriod;

                this.ThisTaxYear = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data);
                localData["TaxYear"] = this.ThisTaxYear;

                this.ThisCompany = XmlHelpers.ParseAndCreateFromXML<Company>(data);
                localData["Company"] = this.ThisCompany;

                this.ThisJournal = XmlHelpers.ParseAndCreateFromXML<Journal>(data);
                localData["Journal"] = this.ThisJournal;

                // Groups are read as a list with "gl" as the list argument, unlike the
                // single-object parses around them.
                this.ThisCompanyGroups = XmlHelpers.ParseAndCreateListFromXML<Group>(data, "gl");
                localData["Groups"] = this.ThisCompanyGroups;

                this.ThisCTL = XmlHelpers.ParseAndCreateFromXML<CTL>(data);
                localData["CTL"] = this.ThisCTL;

                this.ThisDDT = XmlHelpers.ParseAndCreateFromXML<DDT>(data);
                localData["DDT"] = this.ThisDDT;

                this.ThisDISBS = XmlHelpers.ParseAndCreateFromXML<DISBS>(data);
                localData["DISBS"] = this.ThisDISBS;

                this.ThisGLR = XmlHelpers.ParseAndCreateFromXML<GLR>(data);
                localData["GLR"] = this.ThisGLR;

                this.ThisWorkbook = XmlHelpers.ParseAndCreateFromXML<Workbook>(data);
                localData["Workbook"] = this.ThisWorkbook;

                this.ThisRTC = XmlHelpers.ParseAndCreateFromXML<RTCHeader>(data);
                localData["RTC"] = this.ThisRTC;

                // Locates the CBC element by the element name that a fresh CBC instance reports,
                // and parses the Group from that node rather than from the root.
                var cbcNode = data.SelectSingleNode((new CBC()).XmlElementName);
                // Falls back to a new Group when the node is absent or parsing yields null, so
                // CBCGroup is never null after an update with data.
                this.CBCGroup = (
                    cbcNode != null ? XmlHelpers.ParseAndCreateFromXML<Group>(cbcNode) : null
                ) ?? new Group();
                localData["CBC Group"] = this.CBCGroup;
            }

            return localData;
        }

        protected override void ParseXML(XPathNavigator root)
        {
            // Parses the grid under the "/u" path, handing the three hooks to the helper as
            // callbacks, and gets back a pair of grid model and style table.
            var gridElements = Helpers.GridView.GridViewHelper.ParseGridXml(root, this.ProcessRowLocalData, this.ProcessColumnLocalData, this.ProcessCellLocalData, "/u");
            // The fields are set directly, discarding any earlier grid and styles.
            this._grid = gridElements.Item1;
            this._styleList = gridElements.Item2;
        }

        /// <summary>
        /// The default column and row hooks return a new empty dictionary; derived controls
        /// override them to attach data.
        /// </summary>
        protected virtual Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            Dictionary<string, object> localData = new Dictionary<string, object>();
            return localData;
        }
        protected virtual Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, object> localData = new Dictionary<string, object>();
            return localData;
        }
        protected virtual Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            Dictionary<string, object> localData = new Dictionary<string, object>();

            if (data != null)
            {
                // A non-null cell navigator gets a CalculationIssues list parsed under that name;
                // a null navigator yields an empty dictionary.
                localData["CalculationIssues"] = XmlHelpers.ParseAndCreateListFromXML<CalculationIssue>(data, "CalculationIssues");
            }

            return localData;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary> cleaning up any resources being used </summary>
        /// <param name="disposing"> true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)  
        { 
            // Managed components are released only on an explicit dispose, not from a finalizer
            // path, and only when the container exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Component Designer generated code

        /// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
        private void InitializeComponent()  
        {
            this.SuspendLayout();
            // 
            // XmlDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            DoubleBuffered = true;
            this.Name = "XmlDataControl";
            this.Size = new System.Drawing.Size(611, 583);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// One logger for this type, created when the type is initialised and shared by all
        /// instances.
        /// </summary>
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(XmlDataControl));
        #endregion Component Designer generated code
    }
}
