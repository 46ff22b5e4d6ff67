/*
 * Extension methods pick CTCItem rows from a sequence by calculation group, calculation item and
 * company income category, returning one row, a list of rows or a summed value. Every method
 * except FilterItemLevelRow calls ContainsFakeIncomeCategory on the whole input sequence, not the
 * filtered one. When that call is false, the method changes its filter by dropping the
 * income-category condition or by requiring or excluding a category ID. Single-row lookups return
 * a new CTCItem instead of null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
  public static partial class EnumerableFilter
  {
    public static CTCItem FilterDetailItem(this IEnumerable<CTCItem> items, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
    {
      Func<CTCItem, bool> getSingleBasic = x => x.CalculationGroupID == calculationGroupID &&
      x.CalculationItemID == calculationItemID &&
      x.CompanyIncomeCategoryID == companyIncomeCategoryID;

      // When the check is false, the category argument is ignored and a row matches on group and
      // item alone.
      if (!items.ContainsFakeIncomeCategory())
      {
        getSingleBasic = x => x.CalculationGroupID == calculationGroupID &&
        x.CalculationItemID == calculationItemID;
      }

      //re: Single Expression ORs SingleOrDefault already
      try
      {
        // SingleOrDefault throws InvalidOperationException when two or more rows match, which
        // sends control to the catch.
        return items.SingleOrDefault(getSingleBasic) ?? new CTCItem();
      }
      catch (InvalidOperationException ioe)
      {
        // With several matches the newest by CTCItemID wins: rows with IDs 4 and 9 give the row
        // with ID 9.
        return items.Where(getSingleBasic).OrderByDescending(x => x.CTCItemID).FirstOrDefault() ?? new CTCItem();
      }
    }

    public static List<CTCItem> FilterGroupLevelIncomeCategoryRowItems(this IEnumerable<CTCItem> items, int calculationGroupID)
    {
      IEnumerable<CTCItem> filteredItems = items.Where(x => x.CalculationGroupID == calculationGroupID);
      // When the check is false, only rows that carry an income category ID are kept, so the
      // group's uncategorised rows drop out.
      if (!items.ContainsFakeIncomeCategory())
      {
        filteredItems = filteredItems.Where(x => x.CompanyIncomeCategoryID.HasValue);
      }

      // Distinct removes repeated elements according to CTCItem's equality before the list is
      // built.
      return filteredItems.Distinct().ToList();
    }

    public static CTCItem FilterGroupLevelIncomeCategoryItem(this IEnumerable<CTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
    {
      Func<CTCItem, bool> getSingleBasic = x => x.CalculationGroupID == calculationGroupID &&
      x.CompanyIncomeCategoryID == companyIncomeCategoryID;

      // Unlike FilterDetailItem, this lookup has no fallback, so two or more matching rows make
      // SingleOrDefault throw InvalidOperationException to the caller.
      if (!items.ContainsFakeIncomeCategory())
      {
        getSingleBasic = x => x.CalculationGroupID == calculationGroupID;
      }

      return items.SingleOrDefault(getSingleBasic) ?? new CTCItem();
    }

    public static List<CTCItem> FilterItemLevelIncomeCategoryRowItems(this IEnumerable<CTCItem> items, int calculationGroupID, long? calculationItemID)
    {
      IEnumerable<CTCItem> filteredItems = items.Where(x => x.CalculationGroupID == calculationGroupID && x.CalculationItemID == calculationItemID);
      if (!items.ContainsFakeIncomeCategory())
      {
        filteredItems = filteredItems.Where(x => x.CompanyIncomeCategoryID.HasValue);
      }

      return filteredItems.Distinct().ToList();
    }

    public static List<CTCItem> FilterItemLevelRow(this IEnumerable<CTCItem> items, int calculationGroupID, long? calculationItemID)
    {
      return items.Where(x => x.CalculationGroupID == calculationGroupID && x.CalculationItemID == calculationItemID).Distinct().ToList();
    }

    public static List<CTCItem> FilterTotalColumnItems(this IEnumerable<CTCItem> items, int calculationGroupID)
    {
      // The item rows of the group: its group-level total row (no calculation item) is not one of them,
      // as the callers read each row's CalculationItem and keep the group total when there are none.
      IEnumerable<CTCItem> filteredItems = items.Where(x => x.CalculationGroupID == calculationGroupID && x.CalculationItemID != null);
      // When the check is false, the opposite of the income-category row filters applies: only
      // item rows without a category ID are kept.
      if (!items.ContainsFakeIncomeCategory())
      {
        filteredItems = filteredItems.Where(c => c.CompanyIncomeCategoryID.HasValue == false);
      }

      return filteredItems.ToList();
    }

    public static List<CTCItem> FilterIncomeCategoryColumnItems(this IEnumerable<CTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
    {
      IEnumerable<CTCItem> filteredItems = items.Where(x => x.CalculationGroupID == calculationGroupID && x.CompanyIncomeCategoryID == companyIncomeCategoryID);
      if (!items.ContainsFakeIncomeCategory())
      {
        filteredItems = filteredItems.Where(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID);
      }

      return filteredItems.Distinct().ToList();
    }

    public static decimal FilterGroupLevelTotal(this IEnumerable<CTCItem> items, int calculationGroupID)
    {
      IEnumerable<CTCItem> filteredItems = items.Where(x => x.CalculationGroupID == calculationGroupID);
      // The total counts only categorised rows when the check is false, so with values 10
      // (category 1), 5 (category 2) and 7 (no category) it returns 15; an empty match sums to 0.
      if (!items.ContainsFakeIncomeCategory())
      {
        filteredItems = filteredItems.Where(c => c.CompanyIncomeCategoryID.HasValue);
      }
      return filteredItems.Select(c => c.CalculationValue).Sum();
    }

    public static decimal FilterGroupLevelFCTotal(this IEnumerable<CTCItem> items, int calculationGroupID)
    {
      IEnumerable<CTCItem> filteredItems = items.Where(x => x.CalculationGroupID == calculationGroupID);
      if (!items.ContainsFakeIncomeCategory())
      {
        filteredItems = filteredItems.Where(c => c.CompanyIncomeCategoryID.HasValue);
      }
      // This is the same selection as FilterGroupLevelTotal, but it sums FCCalculationValue
      // instead of CalculationValue.
      return filteredItems.Select(c => c.FCCalculationValue).Sum();
    }
  }
}
