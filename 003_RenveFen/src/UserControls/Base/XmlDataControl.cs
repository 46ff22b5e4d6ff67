using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Helpers.Comments;
using RenveFen.Helpers.GridView;

using RenveFen.Utilities.Xml;
using Data = RenveFen.Data;

namespace RenveFen.UserControls.Base
{
    /// <summary>
    /// Base control for screens fed by XML: it caches the calculation, period, year, company,
    /// journal, groups and related records from each update, and holds the grid data and cell
    /// styles parsed from the same XML.
    /// </summary>
    public class XmlDataControl : LockControl
    {
        #region Class Fields Variables
        private Data.CurrentCalculation _ThisCalculation;
        private Data.CurrentCalculation _NextCalculation;
        private Data.TaxPeriod _ThisTaxPeriod;
        private Data.TaxYear _ThisTaxYear;
        private Data.Company _ThisCompany;
        private Data.Journal _ThisJournal;
        private List<Data.Group> _ThisCompanyGroups;
        private Data.ITL _ThisITL;
        private Data.DDT _ThisDDT;
        private Data.DISBS _ThisDISBS;
        private Data.GLR _ThisGLR;
        private Data.Workbook _ThisWorkbook;
        private Data.RTCHeader _ThisRTC;
        private IContainer components = null;
        #endregion

        #region Protected Properties
        /// <summary>
        /// 
        /// </summary>
        protected Dictionary<string, DataGridViewCellStyle> StyleList { get; set; }        

        #endregion

        #region Class Properties
        /// <summary>
        /// 
        /// </summary>
        protected Data.Grid.Grid Grid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.CurrentCalculation ThisCalculation
        {
            get
            {
                return _ThisCalculation;
            }
            private set
            {
                _ThisCalculation = value;
            }
        }

        /// <summary>
        /// Gets the next calculation.
        /// </summary>
        [Browsable(false)]
        public Data.CurrentCalculation NextCalculation
        {
            get
            {
                return _NextCalculation;
            }
            private set
            {
                _NextCalculation = value;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.TaxPeriod ThisTaxPeriod { get => _ThisTaxPeriod; private set => _ThisTaxPeriod = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.TaxYear ThisTaxYear { get => _ThisTaxYear; private set => _ThisTaxYear = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.Company ThisCompany { get => _ThisCompany; private set => _ThisCompany = value; }

        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.Journal ThisJournal { get => _ThisJournal; private set => _ThisJournal = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public List<Data.Group> ThisCompanyGroups { get => _ThisCompanyGroups; private set => _ThisCompanyGroups = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.ITL ThisITL { get => _ThisITL; private set => _ThisITL = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.DDT ThisDDT { get => _ThisDDT; private set => _ThisDDT = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.DISBS ThisDISBS { get => _ThisDISBS; private set => _ThisDISBS = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.GLR ThisGLR { get => _ThisGLR; private set => _ThisGLR = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public Data.Workbook ThisWorkbook { get => _ThisWorkbook; private set => _ThisWorkbook = value; }
        /// <summary>
        /// 
        /// </summary>
        [Browsable(false)]
        public new Data.RTCHeader ThisRTC { get => _ThisRTC; private set => _ThisRTC = value; }
        #endregion

        /// <summary>
        /// StyleList and Grid start empty so DrawGrid can run before any XML has been parsed.
        /// </summary>
        public XmlDataControl()
        {
            StyleList = new Dictionary<string, DataGridViewCellStyle>();
            Grid = new Data.Grid.Grid();

            InitializeComponent();
        }

        /// <summary>
        /// Draws a GridView based on the TCFS <seealso cref="Data.Grid.Grid"/> dataset held by this control,
        /// using the parsed style list, and then invalidates <paramref name="gridView"/>.
        /// </summary>
        /// <param name="gridView">The gridview to populate the grid into</param>
        /// <param name="doRedraw">Will freeze the window if window shouldn't update.</param>
        /// <param name="useExponentNotation"><see langword="true"/> will draw numbers in scientific notion</param>
        protected void DrawGrid(RedrawingDataGridView gridView, bool doRedraw, bool useExponentNotation = false)
        {
            // Always draws the cached Grid; call ParseXML first, or the grid drawn is the empty
            // one made in the constructor.
            DrawGrid(gridView, doRedraw, Grid, useExponentNotation);
            gridView.Invalidate();
        }

        /// <summary>
        /// Draws a GridView based on a TCFS <seealso cref="Data.Grid.Grid"/> dataset,
        /// using the parsed style list, and rebuilds the comment address table for it.
        /// </summary>
        /// <param name="gridView">The gridview to populate the grid into</param>
        /// <param name="doRedraw">Will freeze the window if window shouldn't update.</param>
        /// <param name="gridData">The grid data to use.</param>
        /// <param name="useExponentNotation"><see langword="true"/> will draw numbers in scientific notion</param>
        protected void DrawGrid(RedrawingDataGridView gridView, bool doRedraw, Data.Grid.Grid gridData, bool useExponentNotation = false)
        {
            // Drawing comes before the address table rebuild so the table is built against the
            // cells just drawn.
            GridViewHelper.DrawGrid(gridView, gridData, StyleList, doRedraw, useExponentNotation);
            // The as cast yields null when gridView is a RedrawingDataGridView but not a
            // OneClickEditSpanningDataGridView, and RebuildAddressTable then receives null.
            CommentsController.RebuildAddressTable(gridView as Helpers.GridView.OneClickEditSpanningDataGridView, gridData);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // The base result is extended in place, so these keys are added to or overwrite
            // whatever the base class put there. Subclasses reading the dictionary depend on these
            // exact key names.
            Dictionary<string, object> result = base.ProcessUpdateLocalData(data);
            // With no data, every cached record keeps its value from the previous update and only
            // the base result is returned.
            if (data != null)
            {
                ThisCalculation = XmlHelpers.ParseAndCreateFromXML<Data.CurrentCalculation>(data);
                result["CurrentCalculation"] = ThisCalculation;
                // NextCalculation is parsed as Data.NextCalculation but stored in a
                // CurrentCalculation-typed property, so the NextCalculation type must remain
                // assignable to CurrentCalculation.
                NextCalculation = XmlHelpers.ParseAndCreateFromXML<Data.NextCalculation>(data);
                result["NextCalculation"] = NextCalculation;
                ThisTaxPeriod = XmlHelpers.ParseAndCreateFromXML<Data.TaxPeriod>(data);
                result["TaxPeriod"] = ThisTaxPeriod;
                ThisTaxYear = XmlHelpers.ParseAndCreateFromXML<Data.TaxYear>(data);
                result["TaxYear"] = ThisTaxYear;
                ThisCompany = XmlHelpers.ParseAndCreateFromXML<Data.Company>(data);
                result["Company"] = ThisCompany;
                ThisJournal = XmlHelpers.ParseAndCreateFromXML<Data.Journal>(data);
                result["Journal"] = ThisJournal;
                // Groups are read as a list from the "gl" elements, unlike the single records
                // around it.
                ThisCompanyGroups = XmlHelpers.ParseAndCreateListFromXML<Data.Group>(data, "gl");
                result["Groups"] = ThisCompanyGroups;
                ThisITL = XmlHelpers.ParseAndCreateFromXML<Data.ITL>(data);
                result["ITL"] = ThisITL;
                ThisDDT = XmlHelpers.ParseAndCreateFromXML<Data.DDT>(data);
                result["DDT"] = ThisDDT;
                ThisDISBS = XmlHelpers.ParseAndCreateFromXML<Data.DISBS>(data);
                result["DISBS"] = ThisDISBS;
                ThisGLR = XmlHelpers.ParseAndCreateFromXML<Data.GLR>(data);
                result["GLR"] = ThisGLR;
                ThisWorkbook = XmlHelpers.ParseAndCreateFromXML<Data.Workbook>(data);
                result["Workbook"] = ThisWorkbook;
                // ThisRTC hides a member of the same name on LockControl (it is declared with
                // new), so code holding this control as a LockControl reads the base member, not
                // this value.
                ThisRTC = XmlHelpers.ParseAndCreateFromXML<Data.RTCHeader>(data);
                result["RTC"] = ThisRTC;
            }
            return result;
        }

        /// <summary>
        /// This needs to parse the grid data out of XML data. In this case
        /// the Grid consists XML data used to build the Grid. This is contained
        /// within different elements, but a seettaed data structure, so we can
        /// parse it.
        /// </summary>
        /// <param name="root"></param>
        protected override void ParseXML(XPathNavigator root)
        {
            (Data.Grid.Grid grid, Dictionary<string, DataGridViewCellStyle> styleList) = GridViewHelper.ParseGridXML(root, ProcessRowLocalData, ProcessColumnLocalData, ProcessCellLocalData, @"/u");
            // Grid and StyleList are replaced together, so the styles drawn always come from the
            // same parse as the grid data.
            Grid = grid;
            StyleList = styleList;
        }

        /// <summary>
        /// Subclasses can override this function to process and
        /// cache columns specific data in the grid.
        /// </summary>
        /// <param name="colIndex"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            // Default supplies no column data; an empty dictionary is returned rather than null.
            Dictionary<string, object> result = new Dictionary<string, object>();
            return result;
        }

        /// <summary>
        /// Subclasses can override this function to process and
        /// cache row specific data in the grid.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Default supplies no row data; an empty dictionary is returned rather than null.
            Dictionary<string, object> result = new Dictionary<string, object>();
            return result;
        }
        
        /// <summary>
        /// Subclasses can override this function to process and
        /// cache cell specific data in the grid.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // A cell without XML gets an empty dictionary, so callers must not assume the
            // "CalculationIssues" key exists.
            if (data is null)
                return result;

            // Overrides that add their own entries should call this base so each cell keeps its
            // calculation issues under this key.
            result["CalculationIssues"] = XmlHelpers.ParseAndCreateListFromXML<Data.CalculationIssue>(data, "CalculationIssues");
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so this only disposes something if it is
            // set elsewhere.
            if (disposing && this.components != null)
                this.components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // XmlDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = nameof(XmlDataControl);
            this.Size = new System.Drawing.Size(611, 583);
            this.ResumeLayout(false);
        }
    }
}
