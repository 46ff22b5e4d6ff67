/*
 * Builds the grid and data set for a tax rate change view of one deferred tax item in a
 * calculation. It first loads the calculation, its company, tax period and related headers, and
 * tries to take the lock that decides whether the rate can be edited. Those entities are copied
 * into XML data objects, and a fixed layout of 13 columns is defined. Rows follow: a title,
 * balance captions, column headers, then one group heading and one item row for each group holding
 * the item. Each item row shows closing and opening balances, with deferred tax recomputed at the
 * supplied rate, and the data list and grid are returned together as a GridResult.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
  public static partial class DTCLogic
  {
    /// <summary>
    /// Shared by every method of the partial class; here it records entry and exit with the same
    /// trace arguments.
    /// </summary>
    private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DTCLogic));
    /// <summary>
    /// itemID selects the single item shown, and rate always replaces its closing rate. currentYear
    /// picks the heading text and which rate column can be edited, and when it is false the rate
    /// replaces the opening rate as well.
    /// </summary>
    public static async Task<GridResult> CreateRateChangeXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, params string[] roles)
    {
      var traceArgs = new[] { Tuple.Create("traceLevel", "2")  };
      Log.TraceEnter(new System.Diagnostics.StackTrace(), traceArgs );
      // Amount precision, used only to round the displayed temporary difference and deferred tax
      // values.
      var precision = await GlobalLogic.GetDecimalPlaces(db); //Decimal places!

      // Percentage precision, used to round the incoming rate and the displayed rate cells.
      int ppct = await GlobalLogic.GetPercentageDecimalPlaces(db);

      var calculation = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
      // currentCalculation and calculation refer to the same object, as do taxPeriod and period
      // below.
      var currentCalculation = calculation;
      var company = await DatabaseSelector.SelectCompany(db, currentCalculation.CompanyId);
      var period = await DatabaseSelector.SelectTaxPeriod(db, currentCalculation.TaxPeriodId);
      var taxPeriod = period;

      var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
      var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db,taxPeriod.TaxPeriodID);
      var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db,currentCalculation.CompanyId);
      var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db,calcHeaderID);

      var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db,company.CompanyID, taxPeriod.TaxPeriodID);
      var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db,company.CompanyID, taxPeriod.TaxPeriodID);
      var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db,company.CompanyID, taxPeriod.TaxPeriodID);
      var calculationState = DatabaseSelector.SelectCalculationState(db, currentCalculation.CalculationStateId);
      var groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
      var calculationGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderID);
      var calculationItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
      var items = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
      // The new journal method check is made against the calculation's creation date, not the
      // current time.
      var now = currentCalculation.DateCreated;
      var newJnlMethod = await ManagerLogic.IsNewJnlMethodValid(db, now);

      bool newJNMethodValid = newJnlMethod;
      bool editable = false;
      // Item1 says whether the lock is held. Item2 is the lock entity, whose creator is looked up
      // next so the lock's user name can be shown.
      var lockTuple = await AccessLogic.TryGetLock(db, lockInfo);
      bool existingLock = lockTuple.Item1;
      RenveFen.Framework.Model.Entities.Lock lck = lockTuple.Item2;
      var user = await DatabaseSelector.SelectUser(db, lck.CreatedByUserID);

      // editable stays false unless the lock is held and IsCalculationEditable allows it for the
      // given roles, so without the lock every rate cell is read-only.
      if (existingLock) {
        editable = IsCalculationEditable(db, calcHeaderID, roles);
      }

      RenveFen.Data.CalcType calcType = new CalcType
      {
        Value = "DTC_Rate",
        NumberFormat = await GlobalLogic.CreateNumberFormat(db),
        PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
        ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
      };



      // LockInfo is left empty when the lock is held and is only filled from LockLogic when it is
      // not; CopyFrom then adds the lock entity's own fields.
      RenveFen.Data.Lock xmlLock = new RenveFen.Data.Lock()
      {
        UserName = user.FirstName + " " + user.LastName,
        LockInfo = existingLock == true ? "" : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lck),
        LockExpiry = LockLogic.GetLockExpiry(lck)
      }.CopyFrom(lck);

      RenveFen.Data.CurrentCalculation calc = new RenveFen.Data.CurrentCalculation
      {
        StateName = calculationState.StateName,
        Editable = editable,
        NewJNMethodValid = newJNMethodValid
      }.CopyFrom(currentCalculation);



      RenveFen.Data.TaxPeriod tp = new RenveFen.Data.TaxPeriod().CopyFrom(taxPeriod);
      RenveFen.Data.TaxYear ty = new RenveFen.Data.TaxYear().CopyFrom(taxYear);
      RenveFen.Data.Company comp = new RenveFen.Data.Company().CopyFrom(company);
      RenveFen.Data.Journal jrnl = new RenveFen.Data.Journal().CopyFrom(taxJournalHeader);
      // The "gl" list carries one Group object for each group of the company, whether or not it
      // holds the selected item.
      XmlList glList = new XmlList("gl");
      foreach (RenveFen.Framework.Model.Entities.Group group in groups) {
        RenveFen.Data.Group grp = new RenveFen.Data.Group().CopyFrom(group);
        glList.Add(grp);
      }
      RenveFen.Data.CTL ctl = new RenveFen.Data.CTL().CopyFrom(ctlHeader, ctlobHeader);
      RenveFen.Data.DDT ddt = new RenveFen.Data.DDT().CopyFrom(ddtHeader);
      RenveFen.Data.DISBS disbs = new RenveFen.Data.DISBS().CopyFrom(disbsHeader);
      RenveFen.Data.GLR glr = new RenveFen.Data.GLR().CopyFrom(glrHeader);

      // The "dtil" list holds the selected item and, when one exists, the item it is linked to.
      XmlList glItems = new XmlList("dtil");
      var dtcItem = EnumerableFilter.FilterItem(items, itemID);
      RenveFen.Data.DTCInfo linkedData = null;
      var linkedItem = EnumerableFilter.FilterLinkedItem(items, itemID);
      bool linkedFlag = false;
      // A nonzero CreatedByUserID on the linked item is read as an existing link; zero means no
      // linked entry is added.
      if (linkedItem.CreatedByUserID != 0) { //We have already linked to another "parent" item so don't require to "Link" this "child" item
        linkedFlag = true;
      }
      var item = new DTCInfo().CopyFrom(dtcItem);
      glItems.Add(item);
      if (linkedFlag) {
        linkedData = new DTCInfo().CopyFrom(linkedItem);
        glItems.Add(linkedData);
      }

      #region Generate HIDDEN columnlist and rowlist      
      // Each AddColumn takes the next value of i, so Item is 0, the first spacer 1, the closing
      // columns 2 to 6, the second spacer 7 and the opening columns 8 to 12, giving a count of 13.
      RenveFen.Data.Grid.ColumnList columnList = new RenveFen.Data.Grid.ColumnList();

      int i = 0;

      columnList.AddColumn<string>(i++, "Item", 300, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, true, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      //This is a spacer column... used between closing balances and items,
      columnList.AddColumn<string>(i++, "SpacerClosingBalances", 25, Column.ColumnTypes.Spacer, 25, 10,
        null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      //Closing balances
      columnList.AddColumn<decimal>(i++, "ClosingCA", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "ClosingTB", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "ClosingTD", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "ClosingRate", 55, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "ClosingDT", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      //This is a spacer column... used between closing and opening balances,
      columnList.AddColumn<string>(i++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10,
        null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      //Opening balances
      columnList.AddColumn<decimal>(i++, "OpeningCA", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "OpeningTB", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "OpeningTD", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "OpeningRate", 55, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

      columnList.AddColumn<decimal>(i++, "OpeningDT", 70, Column.ColumnTypes.Normal, 50, 10, null, null,
        null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);


      // row is incremented on every AddRow, so row indices follow insertion order.
      RenveFen.Data.Grid.RowList rowList = new RenveFen.Data.Grid.RowList();
      int row = 0;

      CellList cells = new CellList();
      // currentYear true gives the "After Current Year" heading, and false gives "During Current
      // Year".
      string descr = currentYear == true ? "Deferred Tax Calculation - Tax Rate Change After Current Year" :
        "Deferred Tax Calculation - Tax Rate Change During Current Year";

      // Spans columnList.Count, which is 13, so the title stretches across every column.
      cells.AddCell<string>(columnList.ColumnIndex("Item"), descr, StyleName.CalcHeading, columnList.Count, null, null, null, true );

      rowList.AddRow(row++, null, true, true, true, null, null, null, null, null, cells);

      cells = new CellList();
      // Each caption spans 5 columns: ClosingCA to ClosingDT (2 to 6) and OpeningCA to OpeningDT
      // (8 to 12).
      cells.AddCell<string>(columnList.ColumnIndex("ClosingCA"), taxYear.Description + " Closing Balances", StyleName.Header1, 5, null, null, null, true);
      cells.AddCell<string>(columnList.ColumnIndex("OpeningCA"), taxYear.Description + " Opening Balances", StyleName.Header1, 5, null, null, null, true);


      rowList.AddRow(row++, null, true, true, null, null, null, null, null, null, cells);

      cells = new CellList();
      // Third heading row; the short labels carry their full names in the last argument.
      cells.AddCell<string>(columnList.ColumnIndex("ClosingCA"), "CA\nDr / (Cr)", StyleName.Header1, null, null, null, null, true, "Carrying Amount");
      cells.AddCell<string>(columnList.ColumnIndex("ClosingTB"), "TB\nDr / (Cr)", StyleName.Header1, null, null, null, null, true, "Tax Base");
      cells.AddCell<string>(columnList.ColumnIndex("ClosingTD"), "TD", StyleName.Header1, null, null, null, null, true, "Temporary Difference");
      cells.AddCell<string>(columnList.ColumnIndex("ClosingRate"), "Rate (%)", StyleName.Header1, null, null, null, null, true);
      cells.AddCell<string>(columnList.ColumnIndex("ClosingDT"), "DT\nDr / (Cr)", StyleName.Header1, null, null, null, null, true, "Deferred Tax");

      cells.AddCell<string>(columnList.ColumnIndex("OpeningCA"), "CA\nDr / (Cr)", StyleName.Header1, null, null, null, null, true, "Carrying Amount");
      cells.AddCell<string>(columnList.ColumnIndex("OpeningTB"), "TB\nDr / (Cr)", StyleName.Header1, null, null, null, null, true, "Tax Base");
      cells.AddCell<string>(columnList.ColumnIndex("OpeningTD"), "TD", StyleName.Header1, null, null, null, null, true, "Temporary Difference");
      cells.AddCell<string>(columnList.ColumnIndex("OpeningRate"), "Rate (%)", StyleName.Header1, null, null, null, null, true);
      cells.AddCell<string>(columnList.ColumnIndex("OpeningDT"), "DT\nDr / (Cr)", StyleName.Header1, null, null, null, null, true, "Deferred Tax");

      rowList.AddRow(row++, null, true, true, true, null, null, null, null, null, cells);

      // Only groups that contain itemID produce rows; the others add nothing to the grid.
      foreach (var gl in EnumerableFilter.FilterAllGroups(items)) {

        var lis = EnumerableFilter.FilterAllItemsInGroup(items, gl.CalculationGroupID);
        //Make sure this group has the item defined
        bool found = false;
        // On a match the list is reduced to that one item, so the inner loop below emits a single
        // row. The break leaves the loop before it would step through the changed list.
        foreach (var i2 in lis) {
          if (i2.DTCItemID == itemID) {
            found = true;
            lis.Clear();
            lis.Add(i2);
            break;
          }
        }

        if (found) {

          var calcGroupItem = EnumerableFilter.FilterItem(calculationGroups, gl.CalculationGroupID);
          // An empty spacer row goes in ahead of each group heading.
          rowList.AddRow(row++, null, true, null, null, null, null, null, null);
          cells = new CellList();
          cells.AddCell(columnList.ColumnIndex("Item"), calcGroupItem.DisplayText, StyleName.GroupHeading, null, null, CellType.Normal, gl.DTCItemID, true );
          rowList.AddRow(row++, null, true, null, true, gl.CalculationGroupID, null, null, null, null, cells);

          foreach (var ii in lis) {
            // calcItem supplies the display text for the item cell.
            var calcItem = EnumerableFilter.FilterItem(calculationItems, ii.CalculationItemID);
            cells = new CellList();
            cells.AddCell(columnList.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Item, ii.DTCItemID, true );

            var info = new DTCInfo().CopyFrom(ii);
            // Rounding is repeated on each pass but gives the same value. For example, with ppct 2
            // a rate of 28.456 becomes 28.46, and that rounded value is stored and used for
            // deferred tax.
            rate = Math.Round(rate, ppct);
            info.ClosingRate = rate;
            // For a change after the current year the opening rate keeps its stored value, so only
            // the closing side moves.
            if (currentYear == false ) {
              info.OpeningRate = rate;
            }

            cells.AddCell(columnList.ColumnIndex("ClosingCA"), info.ClosingCA, StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true );
            cells.AddCell(columnList.ColumnIndex("ClosingTB"), info.ClosingTB, StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true );

            // TD comes from the unrounded closing CA and TB; it is rounded to precision only as it
            // goes into the cell.
            decimal TD = DTCLogic.GetTD(info.ClosingCA, info.ClosingTB);

            cells.AddCell(columnList.ColumnIndex("ClosingTD"), Math.Round(TD, precision), StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true);
            // In the current year the closing rate is the editable column. Its last argument is
            // !editable, where every other value cell passes true.
            if (currentYear == true) {
              //Current Year - Closing Balances, rate is editable 
              cells.AddCell(columnList.ColumnIndex("ClosingRate"), Math.Round(info.ClosingRate, ppct), editable ? StyleName.TaxRateEditable : StyleName.TaxRate, null, null, CellType.Grey, ii.DTCItemID, !editable );
            } else {
              cells.AddCell(columnList.ColumnIndex("ClosingRate"), Math.Round(info.ClosingRate, ppct), StyleName.TaxRateYellow, null, null, CellType.NoDisplay, ii.DTCItemID, true );
            }
            // Closing deferred tax uses the already rounded closing rate, so the shown rate and
            // the shown DT agree.
            decimal DT = DTCLogic.GetDT(info.ClosingCA, info.ClosingTB, info.ClosingRate);

            cells.AddCell(columnList.ColumnIndex("ClosingDT"), Math.Round(DT, precision), StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true);

            cells.AddCell(columnList.ColumnIndex("OpeningCA"), info.OpeningCA, StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true );
            cells.AddCell(columnList.ColumnIndex("OpeningTB"), info.OpeningTB, StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true );

            // TD is reused for the opening side, again from unrounded opening CA and TB.
            TD = DTCLogic.GetTD(info.OpeningCA, info.OpeningTB);

            cells.AddCell(columnList.ColumnIndex("OpeningTD"), Math.Round(TD, precision), StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true);
            // Mirror of the closing side: here the opening rate is fixed and highlighted, and
            // otherwise it is the editable column.
            if (currentYear == true) {
              cells.AddCell(columnList.ColumnIndex("OpeningRate"), Math.Round(info.OpeningRate, ppct), StyleName.TaxRateYellow, null, null, CellType.NoDisplay, ii.DTCItemID, true);
            } else {//Opening Balance, rate is editable
              cells.AddCell(columnList.ColumnIndex("OpeningRate"), Math.Round(info.OpeningRate, ppct), editable ? StyleName.TaxRateEditable : StyleName.TaxRate, null, null, CellType.Grey, ii.DTCItemID, !editable );
            }

            // When currentYear is false the opening rate is the new rate, so opening DT reflects
            // the change too.
            DT = DTCLogic.GetDT(info.OpeningCA, info.OpeningTB, info.OpeningRate);
            cells.AddCell(columnList.ColumnIndex("OpeningDT"), Math.Round(DT, precision), StyleName.Grey, null, null, CellType.NoDisplay, ii.DTCItemID, true);

            // The row's data object is keyed by the item's ID, and a null default journal is
            // replaced by an empty string.
            info.ID = ii.DTCItemID;
            if (info.DefaultJournal == null) {
              info.DefaultJournal = string.Empty;
            }

            // Sign rules come from the group, so every item row in a group shares the same
            // validation settings.
            var validate = new Validate() { EnforceSign = calcGroupItem.EnforceSign, NegativeNumbers = calcGroupItem.NegativeNumbers };
            var di = new XmlList("d") { info, validate };
            // .Value needs the item to have a CalculationItemID; a null one would throw
            // InvalidOperationException here.
            rowList.AddRow(row++, null, true, null, true, ii.CalculationGroupID, null, ii.CalculationItemID.Value, null, null, cells, null, di);
          }

        }
      }
      #endregion




      columnList.Sort();
      rowList.Sort();

      // The single heading column is Item, and the three heading rows are the title, the balance
      // captions and the column headers added above.
      PrintData printData = new PrintData()
      {
        Landscape = true,
        HeadingColumns = 1,
        HeadingRows = 3
      };

      var styleList = await GlobalLogic.GetGlobalStyleList(db);

      // Bundles every copied entity together with the "gl" and "dtil" lists under one "d" element,
      // which becomes the data half of the result.
      var dc = new XmlList("d") { calcType, xmlLock, calc, tp, ty, comp, jrnl, glList, ctl, ddt, disbs, glItems, glr };

      // Styles come from the global style list, while columns and rows are the lists built above.
      RenveFen.Data.Grid.Grid g = new RenveFen.Data.Grid.Grid()
      {
        PrintData = printData,
        Styles = styleList,
        Columns = columnList,
        Rows = rowList
      };



      // Pairs the data list with the grid, and this pair is what the caller receives.
      var results = new RenveFen.Logic.GridResult(dc, g);

      // Logged with the same trace arguments as on entry, plus the result.
      Log.TraceLeave(new StackTrace(), traceArgs, results);

      return results;
    }
  }
}
