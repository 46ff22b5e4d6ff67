using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Framework.Model.FetchHelper;
using static RenveFen.Framework.Model.DatabaseSelector;

namespace RenveFen.Logic
{
  public static partial class JournalLogic
  {
    private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(JournalLogic));

    /// <summary>
    /// Builds the year-to-date current-tax journals for OCI and equity from the
    /// "CTC_Income_Recognised" group of one calculation header. It returns (OCI, equity) in that
    /// order.
    /// </summary>
    public static Tuple<TaxJournalItem, TaxJournalItem> CalculateEquityOciJournals
      (IRenveFenDbContext db, int calcHeaderId)
    {
      using (var l = log.TraceMethod()
        .P(nameof(db), db).P(nameof(calcHeaderId), calcHeaderId))
      {
        try
        {
          var CTC_Recognised_Group = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderId)
            .SingleOrDefault(x => x.GroupCode == "CTC_Income_Recognised");

          // When the recognised group is absent, both journals are returned as null instead of
          // throwing. Callers must allow for a null pair.
          if (CTC_Recognised_Group == null)
          {
            return Tuple.Create<TaxJournalItem, TaxJournalItem>(null, null);
          }

          var ctcList = DatabaseSelector.SelectCTCItems(db, calcHeaderId);

          var calcItemList = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderId);

          var ctlRecItems = ctcList.Where(x => x.CalculationGroupID == CTC_Recognised_Group.Id).ToList();

          var calcItems = calcItemList.Where(x => x.CalculationGroupID == CTC_Recognised_Group.Id).ToList();

          // Single throws unless exactly one calculation item in the recognised group carries each
          // display text. The lookup depends on these exact labels.
          var ociLine = calcItems.Single(y => y.DisplayText == "Other comprehensive income");
          var equityLine = calcItems.Single(y => y.DisplayText == "Equity");
          var patLine = calcItems.Single(y => y.DisplayText == "Profit or (loss)");

          // Only the header-level row, the one with no company income category, is taken. Single
          // throws when zero or several such rows exist for the line.
          var ociCTCItem = ctlRecItems.Single(x => x.CalculationItemID == ociLine.Id && !(x.CompanyIncomeCategoryID.HasValue));
          var equityCTCItem = ctlRecItems.Single(x => x.CalculationItemID == equityLine.Id && !(x.CompanyIncomeCategoryID.HasValue));

          // The CR and DR year-to-date values are both set to the same calculation value. The sign
          // only decides which side is labelled OCI and which is labelled asset or (liability). A
          // value of zero or less credits OCI.
          var ociJnlItem = new TaxJournalItem()
          {
            YearToDateCRValue = ociCTCItem.CalculationValue,
            YearToDateDRValue = ociCTCItem.CalculationValue,
            CompanyJournalID = -98,
            CompanyJournal = new RenveFen.Framework.Model.Entities.CompanyJournal()
            {
              CRDisplayText =
                ociCTCItem.CalculationValue <= 0 ? "Current tax - OCI" : "Current tax - asset or (liability)",
              DRDisplayText =
                ociCTCItem.CalculationValue <= 0 ? "Current tax - asset or (liability)" : "Current tax - OCI",
              Description = "Current tax - OCI",
              Code = "JN99_CTC_OCI",
              Id = -98
            }
          };

          var equityJournal = new TaxJournalItem()
          {
            YearToDateCRValue = equityCTCItem.CalculationValue,
            YearToDateDRValue = equityCTCItem.CalculationValue,
            CompanyJournalID = -99,
            CompanyJournal = new RenveFen.Framework.Model.Entities.CompanyJournal()
            {
              CRDisplayText = equityCTCItem.CalculationValue <= 0 ? "Current tax - Equity" : "Current tax - asset or (liability)",
              DRDisplayText = equityCTCItem.CalculationValue <= 0 ? "Current tax - asset or (liability)" : "Current tax - Equity",
              Description = "Current tax - Equity",
              Code = "JN99_CTC_Equity",
              Id = -99
            }
          };

          return Tuple.Create(ociJnlItem, equityJournal);
        }
        catch (Exception exception)
        {
          l.Error(exception);
          throw;
        }
      }
    }

    /// <summary>
    /// Returns the OCI and equity current tax journals with the movement against the previous calculation
    /// </summary>
    public static async Task<Tuple<TaxJournalItem, TaxJournalItem>> CalculateFullEquityOciJournals
      (IRenveFenDbContext db, int calcHeaderId)
    {
      using (var l = log.TraceMethod()
        .P(nameof(db), db).P(nameof(calcHeaderId), calcHeaderId))
      {
        try
        {
          var previousCalcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderId);

          // Both tuples come from CalculateEquityOciJournals, so either item may be null when that
          // header has no "CTC_Income_Recognised" group. A null current pair is returned as it is,
          // while the previous pair falls back to 0 through ?. and ??.
          var (ociJournal, equityJournal) = CalculateEquityOciJournals(db, calcHeaderId);
          if (ociJournal == null || equityJournal == null)
          {
            return Tuple.Create(ociJournal, equityJournal);
          }
          // previousCalcHeader is dereferenced directly, so a calculation with no previous header
          // throws here and the exception is logged and rethrown.
          var (previousOciJournal, previousEquityJournal) = CalculateEquityOciJournals(db, previousCalcHeader.Id);

          // Movement equals the year-to-date value minus the previous calculation's year-to-date
          // value. For example, a current 1,200 against a previous 800 gives 400. With no previous
          // journal, the full year-to-date value becomes the movement.
          ociJournal.CRValue = ociJournal.YearToDateCRValue - (previousOciJournal?.YearToDateCRValue ?? 0);
          ociJournal.DRValue = ociJournal.YearToDateDRValue - (previousOciJournal?.YearToDateDRValue ?? 0);
          equityJournal.CRValue = equityJournal.YearToDateCRValue - (previousEquityJournal?.YearToDateCRValue ?? 0);
          equityJournal.DRValue = equityJournal.YearToDateDRValue - (previousEquityJournal?.YearToDateDRValue ?? 0);

          return Tuple.Create(ociJournal, equityJournal);
        }
        catch (Exception exception)
        {
          l.Error(exception);
          throw;
        }
      }
    }

#if OTHER_VERSION // the copy built is JournalLogic.CreateDTCEditorXML.cs; this one is of another program version (Column/Row object model, CalculationStateFactory)
    /// <summary>
    /// Builds the grid for the deferred-tax journal picker. It has one header row and one combo
    /// row, and the combo row is preselected with the current DTC journal.
    /// </summary>
    internal static async Task<GridResult> CreateDTCEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo, string[] roles)
    {
      using (var l = log.TraceMethod()
        .P(nameof(db), db).P(nameof(calcHeaderID), calcHeaderID).P(nameof(itemID), itemID).P(nameof(lockInfo), lockInfo).P(nameof(roles), roles))
      {
        int taxPeriodID;
        int taxYearID;
        int companyID;

        try
        {
          var calcHeader = await SelectCalcHeader(db, calcHeaderID);
          // int.Parse throws when lockInfo.CompanyId is not a valid integer. That exception is
          // logged and rethrown like any other.
          var company = await SelectCompaniesCurrent(db, int.Parse(lockInfo.CompanyId));
          var taxPeriod = await SelectTaxPeriodCurrent(db, calcHeader.TaxPeriodID);

          taxYearID = taxPeriod.TaxYearID;
          taxPeriodID = taxPeriod.Id;
          companyID = company.Id;
          var groups = await SelectGroupsTextEditorNonCTLOnCalc(db, calcHeaderID);
          var taxPeriods = await SelectTaxPeriodsByTaxYear(db, taxYearID);

          var calculationState = await db.CalculationStateFactory.CreateAsync(calcHeaderID, taxPeriodID);

          // Single throws unless itemID matches exactly one item across the non-CTL groups on this
          // calculation.
          var item = groups
            .SelectMany(x => x.CalculationItems)
            .Single(y => y.Id == itemID);

          var journalItems = await SelectCompanyJournalsPermanent(db, companyID);

          var selectedJournalID = await SelectCurrentDTCJournalKey(db, calcHeaderID);

          taxPeriods.ForEach(x => x.CurrentCalcHeader = calcHeaderID);

          // An itemID of 0 selects the "Journal" header. Any other id selects "Current year".
          string colHeader = (itemID == 0) ? "Journal" : "Current year";    
          var columns = new ColumnList
          {
            new Column(ColumnTypes.text) {
              name = colHeader, tSection = "H", width = "#", fmt = new XElement("Fmt") }
          };

          // Journal JN55 and the two generated current-tax journals are kept out of the picker so
          // that users cannot select them. The remaining journals are ordered by description.
          var nonOverridingJournalItems = (from x in journalItems
                                           where x.Code != "JN55" && x.Code != "JN99_CTC_Equity" && x.Code != "JN99_CTC_OCI"
                                           orderby x.Description
                                           select new { x.Description, x.Id }).ToList();


          var pickList = new XElement("List");

          nonOverridingJournalItems.ForEach(y => {
            String displayText = y.Description;
            // The journal described as "None" gets a distinct style so that it stands apart from
            // the selectable journals.
            RenveFen.Data.Style styleItem = Styles.StyleXML((y.Description == "None") ? StyleCodes.Ovr_Normal_None : StyleCodes.Ovr_Unlocked); 
            var pickListItem = new XElement("item", new XAttribute("itemValue", y.Id), new XAttribute("itemLabel", displayText), new XElement("Fmt", xml(styleItem)));
            pickList.Add(pickListItem);
          }
          );

          var rows = new List<Row>
            {
              new Row { Tag = 0, Type = (int)RowTypes.text, TH_Style = (short)Styles.StyleCode(StyleCodes.Normal_Indent_Left),
                Collapsed = false, RowSpan=null, ColSpan=null, Id=null, Parent=null, Fmt = new XElement("Fmt", "", xml(Styles.StyleXML(StyleCodes.Normal_Indent_Left))),
                Expanded = true, Flags=0}
            };

          // Each ?. step allows for a missing state or group list, in which case refRow falls back
          // to 0 below. Only the first row tagged "DTC_Journal_Row" is used.
          var calcItemRow = calculationState
                ?.GroupList
                ?.SelectMany(x => x.RowList)
                ?.FirstOrDefault(y => y.Tag == "DTC_Journal_Row");

          // This row code is fixed rather than taken from the item. It is post-incremented, but
          // only one row uses it.
          int rowCode = 999002;

          var row1 = new Row()
          {
            ID = item.Id,
            Type = (int)RowTypes.comboList,
            TH_Style = (short)Styles.StyleCode(StyleCodes.Normal_Indent_Left),
            RowCode = rowCode++,
            Value = selectedJournalID,
            ValueType = (int)ValueTypes.reference,
            Expanded = true,
            Collapsed = false,

            note = new XElement("CL", "-Journal-"),
            refRow = calcItemRow?.Id ?? 0
          };

          row1.XML = new XElement(
           Grids.Tags.Row
            , new XAttribute("notes", xml(row1.Notes))
            , new XAttribute("refRow", row1.refRow)
            , new XAttribute("fl", row1.Flags)
            , new XElement(Grids.Tags.Values, new XAttribute("val", selectedJournalID ?? "0"))
            , new XElement(Grids.Tags.Styles, new XAttribute("style", (int)Styles.StyleCode(StyleCodes.Ovr_Normal_None)))
            , pickList
            );

          rows.Add(row1);

          var grid = new GridResult(
            new CellValueGroupList()
            , columns
            , rows
            , null
            , null
          );

          return grid;
        }
        catch (Exception exception)
        {
          l.Error(exception, new { calcHeaderID, lockInfo });
          throw;
        }
      }
    }
#endif

#if OTHER_VERSION // the copy built is JournalLogic.GetEditorAndViewerXML.cs; this one is of another program version (GridResult.XML)
    /// <summary>
    /// Returns grid xml for the DTC journal display cell
    /// </summary>
    public static async Task<string> GetDTCEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo, string[] roles)
    {
      using (var l = log.TraceMethod()
        .P(nameof(db), db).P(nameof(calcHeaderID), calcHeaderID).P(nameof(itemID), itemID).P(nameof(lockInfo), lockInfo).P(nameof(roles), roles))
      {
        try
        {
          var gridResult = await CreateDTCEditorXML(db, calcHeaderID, itemID, lockInfo, roles);
          return gridResult.XML;
        }
        catch (Exception exception)
        {
          l.Error(exception, new { calcHeaderID, lockInfo });
          throw;
        }
      }
    }
#endif


#if OTHER_VERSION // the copy built is JournalLogic.CreateEditorXML.cs; this one is of another program version (Column/Row object model, CalculationStateFactory)
    /// <summary>
    /// Builds the grid for the general journal picker for one calculation item. The loaded and
    /// saved values come from that item.
    /// </summary>
    internal static async Task<GridResult> CreateEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, JournalItemType itemType, string itemSource, LockInfo lockInfo, string[] roles)
    {
      using (var l = log.TraceMethod()
        .P(nameof(db), db).P(nameof(calcHeaderID), calcHeaderID).P(nameof(itemID), itemID).P(nameof(itemType), itemType).P(nameof(itemSource), itemSource).P(nameof(lockInfo), lockInfo).P(nameof(roles), roles))
      {
        var calcType = new RenveFen.Data.CalcType();
        int taxPeriodID;
        int taxYearID;
        int companyID;

        try
        {
          var calcHeader = await SelectCalcHeader(db, calcHeaderID);
          var company = await SelectCompaniesCurrent(db, int.Parse(lockInfo.CompanyId));
          var taxPeriod = await SelectTaxPeriodCurrent(db, calcHeader.TaxPeriodID);

          taxYearID = taxPeriod.TaxYearID;
          taxPeriodID = taxPeriod.Id;
          companyID = company.Id;
          var groups = await SelectGroupsTextEditorNonCTL(db, calcHeaderID);
          var taxPeriods = await SelectTaxPeriodsByTaxYear(db, taxYearID);
          var lock1 = await CheckStatusClaimSubmitLock(db, companyID, lockInfo.OR_ID_FK, CalcTypeFlags.Claim);

          // A calculation counts as secondary when the claim lock check reports true or when the
          // lock holder is an advisor.
          var isSecondaryCalc = lock1.Item1 || lock1.Item2.UserType == LockUserType.Advisor;

          calcType.Is_CTC_Easy = company.CTC_EasyCalcs;

          calcType.Is_Easy = calcHeader.Is_Easy;
          calcType.Is_Full = calcHeader.Is_Full;
          calcType.Is_Advisor = lock1.Item2.UserType == LockUserType.Advisor;
          calcType.Is_Client = calcHeader.Is_Client;
          calcType.Is_Build = lock1.Item1 == true && lock1.Item2.UserType == LockUserType.TaxUser;
          // The read-only role is matched without regard to case.
          calcType.Is_View = roles.Contains(Roles.AdvisorClient_ReadOnly, StringComparer.OrdinalIgnoreCase);
          calcType.Is_SecondaryCalc = isSecondaryCalc;

          var calculationState = await db.CalculationStateFactory.CreateAsync(calcHeaderID, taxPeriodID);

          var item = groups
            .SelectMany(x => x.CalculationItems)
            .Single(y => y.Id == itemID);

          // Candidate journals come from the in-memory calculation state, namely the Journals
          // group, and not from the company journal table that the DTC editor uses.
          var journalItems = FilterJournalItemsByGroupAndStyle(
          calculationState
          , new(string, StyleCodes?, bool)[]
             { (GroupCodes.Journals, null, true)
          }
          );

          var nonOverridingJournalItems = (from x in journalItems
                                           where x.Code != "JN55" && x.Code != "JN99_CTC_Equity" && x.Code != "JN99_CTC_OCI"
                                           orderby x.Description
                                           select new { x.Id, x.Description }).ToList();


          taxPeriods.ForEach(x => x.CurrentCalcHeader = calcHeaderID);

          var columns = new ColumnList
        {
          new Column(ColumnTypes.text) {name = parameters.labelCurrentName, width = "#", fmt = new XElement("Fmt") }
        };

          var pickList = new XElement("List");

          nonOverridingJournalItems.ForEach(y => pickList.Add(new XElement("item", new XAttribute("itemValue", y.Id), new XAttribute("itemLabel", y.Description), new XElement("Fmt"))));

          string loadedValueID = null;
          string savedValueID = null; 

          BuildEditorComboItemValues(item, ref loadedValueID, ref savedValueID);


          // An empty loaded id is normalised to null so that the row does not start out with the
          // value 0.
          if (string.IsNullOrEmpty(loadedValueID))
          {
            loadedValueID = null;//so it doesn't enter with value 0
          }

          var selectedValue = nonOverridingJournalItems.FirstOrDefault(x => x.Id.ToString() == loadedValueID);
          string displayText = selectedValue?.Description;

          // When the loaded id matches no listed journal, the note shows the text in angle
          // brackets. Because displayText is null at this point, the note reads "<>".
          if (selectedValue == null)
          {
            displayText = "<" + displayText + ">";
          }


          var rows = new List<Row>
            {
              new Row { Tag = 0, Type = (int)RowTypes.text, TH_Style = (short)Styles.StyleCode(StyleCodes.Normal_Indent_Left),
                Collapsed = false, RowSpan=null, ColSpan=null, Id=null, Parent=null, Fmt = new XElement("Fmt", "", xml(Styles.StyleXML(StyleCodes.Normal_Indent_Left))),
                Expanded = true, Flags=0}
        };

          // Unlike the DTC editor, this row takes both its row code and refRow from the item's
          // RowCalc.
          var row1 = new Row()
          {
            ID = item.Id,
            Type = (int)RowTypes.comboList,
            TH_Style = (short)Styles.StyleCode(StyleCodes.Normal_Indent_Left),
            RowCode = item.RowCalc,
            SaveValue = savedValueID,
            Value = loadedValueID,
            ValueType = (int)ValueTypes.reference,
            Expanded = true,
            Collapsed = false,

            note = new XElement("CL", displayText),
            refRow = item.RowCalc
          };

          row1.XML = new XElement(
           Grids.Tags.Row
            , new XAttribute("notes", xml(row1.Notes))
            , new XAttribute("refRow", row1.refRow)
            , new XAttribute("fl", row1.Flags)
            , new XElement(Grids.Tags.Values, new XAttribute("val", savedValueID ?? "0"))
            , new XElement(Grids.Tags.Styles, new XAttribute("style", (int)Styles.StyleCode((row1.Flags & Rows.Flags.Overridden) != 0 ? StyleCodes.Ovr_Normal_None : StyleCodes.None)))
            , pickList
            );

          rows.Add(row1);

          var grid = new GridResult(
            new CellValueGroupList()
            , columns
            , rows
            , null
            , null
          );

          return grid;
        }
        catch (Exception exception)
        {
          l.Error(exception, new { calcHeaderID, lockInfo });
          throw;
        }
      }
    }
#endif

#if OTHER_VERSION // the copy built is JournalLogic.GetEditorAndViewerXML.cs; this one is of another program version (GridResult.XML)
    /// <summary>
    /// Returns grid xml for editor panels
    /// </summary>
    public static async Task<string> GetEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, JournalItemType itemType, string itemSource, LockInfo lockInfo, string[] roles)
    {
      using (var l = log.TraceMethod()
        .P(nameof(db), db).P(nameof(calcHeaderID), calcHeaderID).P(nameof(itemID), itemID).P(nameof(itemType), itemType).P(nameof(itemSource), itemSource).P(nameof(lockInfo), lockInfo).P(nameof(roles), roles))
      {
        try
        {
          var gridResult = await CreateEditorXML(db, calcHeaderID, itemID, itemType, itemSource, lockInfo, roles);
          return gridResult.XML;
        }
        catch (Exception exception)
        {
          l.Error(exception, new { calcHeaderID, lockInfo });
          throw;
        }
      }
    }
#endif
  }
}
