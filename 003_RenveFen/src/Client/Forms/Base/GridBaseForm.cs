/*
 * A Windows Forms base class that keeps a parsed grid layout and its cell styles, and exposes
 * calculation, tax, company and journal records read from XML. ProcessUpdateLocalData takes the
 * base class's dictionary, stores each parsed record in a property and adds it to that dictionary
 * under a fixed key. ParseXML passes the root to GridViewHelper along with the row, column and
 * cell hooks, which derived forms override to attach their own local data. DrawGrid then renders
 * the stored Grid and StyleList onto a given view. ParseXML must run first; otherwise DrawGrid
 * draws the Grid created at construction.
 */
using DevExpress.Utils.Behaviors;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;

using System.Net.Http;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms;
using RenveFen.Tracer.Serilog;
using RenveFen.Client.Helpers.GridView;

using DevExpress.XtraPrinting;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Base
{
    public class GridBaseForm : LockBaseForm
    {
        private static LoggerAdapter iTrace = LogManagerAdapter.GetLogger(typeof(RenveFen.Client.Forms.Base.GridBaseForm));

        private System.ComponentModel.IContainer components;

        // Grid Attributes
        private Dictionary<string, DataGridViewCellStyle> _styleList = new Dictionary<string, DataGridViewCellStyle>();
        /// <summary>
        /// Maps style keys to cell styles. ParseXML replaces the whole dictionary, so any reference
        /// taken before parsing still points to the old one.
        /// </summary>
        protected Dictionary<string, DataGridViewCellStyle> StyleList
        {
            get { return _styleList; }
            set { _styleList = value; }
        }
        /// <summary>
        /// Starts as an empty instance so DrawGrid and GetHeaderRows have a Grid before any XML is
        /// parsed.
        /// </summary>
        private Grid _grid = new Grid();
        protected Grid Grid
        {
            get { return _grid; }
            set { _grid = value; }
        }

        /// <summary>
        /// These members hide same-named base members with new. Their setters are private, so only
        /// ProcessUpdateLocalData in this class assigns them. Browsable(false) keeps them out of
        /// the designer's property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        new public CurrentCalculation ThisCalculation { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public CurrentCalculation NextCalculation { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public TaxPeriod ThisTaxPeriod { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public TaxYear ThisTaxYear { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public Company ThisCompany { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public Journal ThisJournal { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public List<Group> ThisCompanyGroups { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public CTL ThisCTL { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public DDT ThisDDT { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public DISBS ThisDISBS { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public GLR ThisGLR { get; private set; }
        [System.ComponentModel.Browsable(false)]
        new public Workbook ThisWorkbook { get; private set; }

        public GridBaseForm()
        {
            // Only suspends layout and sets size, name and caption; the components container is
            // never created here.
            InitializeComponent();
        }

        protected void DrawGrid(
            RedrawingDataGridView gridView,
            bool doRedraw)
        {
            // Draws with this form's current Grid and StyleList. doRedraw is forwarded as given,
            // and the last argument is always false from this wrapper.
            GridViewHelper.DrawGrid(gridView, Grid, StyleList, doRedraw, false);
        }

        /// <summary>
        /// Process returned ADO to retrieved local data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Extends the base result rather than starting fresh, so the base entries survive. The
            // indexer assignments below overwrite any base entry with the same key instead of
            // throwing.
            Dictionary<string, object> d = base.ProcessUpdateLocalData(data);

            // With null data, no property changes and only the base entries are returned, so the
            // properties keep their previous values.
            if (data != null)
            {
                // parse out everything required at this time
                ThisCalculation = XmlHelpers.ParseAndCreateFromXML<CurrentCalculation>(data, null);
                d["CurrentCalculation"] = ThisCalculation;
                // The parsed NextCalculation type must be assignable to the CurrentCalculation
                // property that holds it.
                NextCalculation = XmlHelpers.ParseAndCreateFromXML<RenveFen.Data.NextCalculation>(data, null);
                d["NextCalculation"] = NextCalculation;
                ThisTaxPeriod = XmlHelpers.ParseAndCreateFromXML<TaxPeriod>(data, null);
                d["TaxPeriod"] = ThisTaxPeriod;
                ThisTaxYear = XmlHelpers.ParseAndCreateFromXML<TaxYear>(data, null);
                d["TaxYear"] = ThisTaxYear;
                ThisCompany = XmlHelpers.ParseAndCreateFromXML<Company>(data, null);
                d["Company"] = ThisCompany;
                ThisJournal = XmlHelpers.ParseAndCreateFromXML<Journal>(data, null);
                d["Journal"] = ThisJournal;
                // Unlike the single records, groups are parsed as a list and passed "gl" instead
                // of null.
                ThisCompanyGroups = XmlHelpers.ParseAndCreateListFromXML<Group>(data, "gl");
                d["Groups"] = ThisCompanyGroups;
                ThisCTL = XmlHelpers.ParseAndCreateFromXML<CTL>(data, null);
                d["CTL"] = ThisCTL;
                ThisDDT = XmlHelpers.ParseAndCreateFromXML<DDT>(data, null);
                d["DDT"] = ThisDDT;
                ThisDISBS = XmlHelpers.ParseAndCreateFromXML<DISBS>(data, null);
                d["DISBS"] = ThisDISBS;
                ThisGLR = XmlHelpers.ParseAndCreateFromXML<GLR>(data, null);
                d["GLR"] = ThisGLR;
                ThisWorkbook = XmlHelpers.ParseAndCreateFromXML<Workbook>(data, null);
                d["Workbook"] = ThisWorkbook;
            }

            return d;
        }
        /// <summary>
        /// Assigns the returned tuple straight to the backing fields, replacing both the Grid and
        /// the style dictionary in one step.
        /// </summary>
        protected override void ParseXML(XPathNavigator root)
        {
            (_grid, _styleList) = GridViewHelper.ParseGridXml(root, ProcessRowLocalData, ProcessColumnLocalData, ProcessCellLocalData, "/u");
        }
        /// <summary>
        /// Wrapper shellow fdor derived objects to override ad hoc
        /// </summary>
        /// <param name="data"></param>
        /// <returns>dictionary of local data</returns>
        protected virtual Dictionary<string, object> ProcessColumnLocalData(int colIndex, XPathNavigator data)
        {
            // The default hook adds nothing for any column, so the grid parser gets an empty
            // dictionary unless a derived form overrides this.
            Dictionary<string, object> d = new Dictionary<string, object>();


            return d;
        }
        /// <summary>
        /// Wrapper shellow fdor derived objects to override ad hoc
        /// </summary>
        /// <param name="data"></param>
        /// <returns>dictionary of local data</returns>
        protected virtual Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Called with a row index; the empty default leaves rows without local data.
            Dictionary<string, object> d = new Dictionary<string, object>();


            return d;
        }
        /// <summary>
        /// Wrapper shellow fdor derived objects to override ad hoc
        /// </summary>
        /// <param name="data"></param>
        /// <returns>dictionary of local data</returns>
        protected virtual Dictionary<string, object> ProcessCellLocalData(int rowIndex, int columnIndex, XPathNavigator data)
        {
            // Takes both indices so an override can key data to a single cell; the default returns
            // an empty dictionary.
            Dictionary<string, object> d = new Dictionary<string, object>();

            return d;
        }
        public int GetHeaderRows
        {
            get
            {
                // Reads from whichever Grid ParseXML last set, so before parsing it reports the
                // heading rows of the initial Grid.
                return Grid.PrintData.HeadingRows;
            }
        }

        #region Cleanup
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components can be null because InitializeComponent never creates it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class is disposed whether or not disposing is true.
            base.Dispose(disposing);
        }
        #endregion    
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "GridBaseForm";
            this.Text = "GridBaseForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
