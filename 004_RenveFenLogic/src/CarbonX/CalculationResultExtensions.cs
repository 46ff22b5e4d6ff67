/*
 * Merges many CalculationResult values into one result and turns a result into a grid cell. The
 * Sum overloads share one pattern. If any item has an error, the merged result is empty (null or
 * default). Otherwise the values are added. In both cases the issues of all items are merged and
 * deduplicated by DeduplicateCalculationIssues. The AddCell overloads attach a result's issues to
 * the cell as XML children. They pick the cell style from the result's error and warning state,
 * then pass everything to the CellList's own AddCell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EnumsNET;
using MoreLinq.Extensions;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Utilities;
using UnitsNet;

namespace RenveFen.Logic.CarbonX;

public static class CalculationResultExtensions
{
  public static CalculationResult<double?> Sum(this IEnumerable<CalculationResult<double?>> source)
  {
    IEnumerable<CalculationIssue> calculationIssues1;
    CalculationResult<double?> calculationResult;
    try
    {
      double? result;
      // Any error makes the total meaningless, so it is checked before adding. The nullable Sum
      // skips null results, so results 2, null and 3 without errors give 5. An empty source gives
      // 0 here, not null.
      if (!source.Any(x => x.HasError))
      {
        IEnumerable<CalculationResult<double?>> items = source;
        result = items.Sum(x => x.Result);
      }
      else
        result = new double?();
      // Issues are gathered whether or not an error occurred, so warnings from good items still
      // reach the caller.
      calculationIssues1 = source.SelectMany(x => x.Issues).DeduplicateCalculationIssues();
      calculationResult = new CalculationResult<double?>(result, calculationIssues1);
    }
    catch (Exception ex)
    {
      throw;
    }
    return calculationResult;
  }

  public static CalculationResult<double?> Sum<TSource>(
    this IEnumerable<TSource> source,
    Func<TSource, CalculationResult<double?>> selector)
  {
    try
    {
      // The projection is lazy and the parameterless Sum walks it more than once (Any, then Sum,
      // then SelectMany), so the selector runs again for each item on every pass.
      return source.Select<TSource, CalculationResult<double?>>(selector).Sum();
    }
    catch (Exception ex)
    {
      throw;
    }
  }

  public static CalculationResult<TQuantity> Sum<TSource, TQuantity>(
    this IEnumerable<TSource> source,
    Func<TSource, CalculationResult<TQuantity>> selector,
    Enum unitType)
    where TQuantity : IQuantity
  {
    CalculationResult<TQuantity> calculationResult;
    try
    {
      // Unlike the double? overload, an empty source yields a null result instead of a zero total.
      if (!source.Any<TSource>())
        return (CalculationResult<TQuantity>) null;
      TQuantity result;
      // The selector is applied afresh in each of these chains, so it runs several times per item.
      if (!source.Select<TSource, CalculationResult<TQuantity>>(selector).Any<CalculationResult<TQuantity>>(x => x.HasError))
        result = source.Select<TSource, CalculationResult<TQuantity>>(selector).Select<CalculationResult<TQuantity>, TQuantity>(x => x.Result).Sum<TQuantity>(unitType);
      else
        result = default (TQuantity);
      // Issues are collected from every item even when the sum was skipped because of an error.
      IEnumerable<CalculationIssue> calculationIssues = source.Select<TSource, CalculationResult<TQuantity>>(selector).SelectMany<CalculationResult<TQuantity>, CalculationIssue>(x => x.Issues).DeduplicateCalculationIssues();
      calculationResult = new CalculationResult<TQuantity>(result, calculationIssues);
    }
    catch (Exception ex)
    {
      throw;
    }
    return calculationResult;
  }

  public static CalculationResult<TQuantity> Sum<TSource, TQuantity>(
    this IEnumerable<TSource> source,
    Func<TSource, CalculationResult<TQuantity>> selector)
    where TQuantity : class, IQuantity
  {
    CalculationResult<TQuantity> calculationResult;
    try
    {
      if (!source.Any<TSource>())
        return (CalculationResult<TQuantity>) null;
      TQuantity result;
      // The unit of the first item's result is passed to the quantity Sum, so every item is added
      // in that unit.
      if (!source.Select<TSource, CalculationResult<TQuantity>>(selector).Any<CalculationResult<TQuantity>>(x => x.HasError))
        result = source.Select<TSource, CalculationResult<TQuantity>>(selector).Select<CalculationResult<TQuantity>, TQuantity>(x => x.Result).Sum<TQuantity>(source.Select<TSource, CalculationResult<TQuantity>>(selector).First<CalculationResult<TQuantity>>().Result.Unit);
      else
        result = default (TQuantity);
      IEnumerable<CalculationIssue> calculationIssues = source.Select<TSource, CalculationResult<TQuantity>>(selector).SelectMany<CalculationResult<TQuantity>, CalculationIssue>(x => x.Issues).DeduplicateCalculationIssues();
      calculationResult = new CalculationResult<TQuantity>(result, calculationIssues);
    }
    catch (Exception ex)
    {
      throw;
    }
    return calculationResult;
  }

  public static CalculationResult<Mass?> Sum<TSource>(
    this IEnumerable<TSource> source,
    Func<TSource, CalculationResult<Mass?>> selector)
  {
    CalculationResult<Mass?> calculationResult;
    try
    {
      if (!source.Any<TSource>())
        return (CalculationResult<Mass?>) null;
      Mass? nullable1;
      // Errors are checked first, so the Value reads below only happen when no item failed.
      if (!source.Select<TSource, CalculationResult<Mass?>>(selector).Any<CalculationResult<Mass?>>((Func<CalculationResult<Mass?>, bool>) (x => x.HasError)))
      {
        Mass firstMass = source.Select<TSource, CalculationResult<Mass?>>(selector).First<CalculationResult<Mass?>>((Func<CalculationResult<Mass?>, bool>) (x => !x.HasError)).Result.Value;
        // For 1 kg followed by 500 g, the first unit is kilogram, the values become 1 and 0.5, and
        // the result is 1.5 kg.
        double num = source.Select<TSource, CalculationResult<Mass?>>(selector).Sum<CalculationResult<Mass?>>((Func<CalculationResult<Mass?>, double>) (x =>
        {
          Mass? nullable2 = x.Result;
          return nullable2.Value.As(firstMass.Unit);
        }));
        // The unit is taken from the first result, and each value is converted to that unit before
        // it is summed.
        nullable1 = new Mass?(new Mass(num, firstMass.Unit));
      }
      else
        nullable1 = new Mass?();
      // The issue list is built in the same way as the other overloads, whatever the outcome of
      // the sum.
      IEnumerable<CalculationIssue> calculationIssues = source.Select<TSource, CalculationResult<Mass?>>(selector).SelectMany<CalculationResult<Mass?>, CalculationIssue>(x => x.Issues).DeduplicateCalculationIssues();
      calculationResult = new CalculationResult<Mass?>(nullable1, calculationIssues);
    }
    catch (Exception ex)
    {
      throw;
    }
    return calculationResult;
  }

  public static CellList AddCell<TValue>(
    this CellList cellList,
    CalculationResult<TValue> value,
    int index,
    StyleName? style = null,
    StyleName? errorStyle = null,
    StyleName? warningStyle = null,
    int? spanColumns = null,
    string valueGroup = null,
    CellType? tagType = null,
    long? tagValue = null,
    bool readOnly = true,
    string toolTip = null,
    Color? indicatorColour = null,
    string indicatorText = null,
    Color? indicatorTextColour = null,
    IndicatorAlignment indicatorAlignment = IndicatorAlignment.BottomRight,
    params IXmlGenerator[] children)
  {
    // An identity selector makes the cell show the result's value unchanged.
    return cellList.AddCell<TValue, TValue>(value, index, (Func<TValue, TValue>) (x => x), style, errorStyle, warningStyle, spanColumns, valueGroup, tagType, tagValue, readOnly, toolTip, indicatorColour, indicatorText, indicatorTextColour, indicatorAlignment, children);
  }

  public static CellList AddCell<TResult, TValue>(
    this CellList cellList,
    CalculationResult<TResult> value,
    int index,
    Func<TResult, TValue> valueSelector,
    StyleName? style = null,
    StyleName? errorStyle = null,
    StyleName? warningStyle = null,
    int? spanColumns = null,
    string valueGroup = null,
    CellType? tagType = null,
    long? tagValue = null,
    bool readOnly = true,
    string toolTip = null,
    Color? indicatorColour = null,
    string indicatorText = null,
    Color? indicatorTextColour = null,
    IndicatorAlignment indicatorAlignment = IndicatorAlignment.BottomRight,
    params IXmlGenerator[] children)
  {
    CellList cellList1;
    try
    {
      // A null result is replaced by one built from an empty issue list, so a cell is still added
      // instead of failing.
      if (value == null)
        value = new CalculationResult<TResult>((IEnumerable<CalculationIssue>) new List<CalculationIssue>());
      IXmlGenerator[] xmlGeneratorArray = children;
      if (value.Issues.Any<CalculationIssue>())
      {
        // Each issue is copied into the data-layer CalculationIssue, with its severity written as
        // the enum member's name.
        List<IXmlGenerator> list = value.Issues.Select<CalculationIssue, RenveFen.Data.CalculationIssue>((Func<CalculationIssue, RenveFen.Data.CalculationIssue>) (x => new RenveFen.Data.CalculationIssue()
        {
          Message = x.Message,
          Severity = x.Severity.AsString(EnumFormat.Name)
        })).Cast<IXmlGenerator>().ToList<IXmlGenerator>();
        XmlList xmlList = new XmlList("CalculationIssues", (IList<IXmlGenerator>) list);
        // Issues go inside an XmlList named "d". If the children already hold one, the issue list
        // is appended to it. Otherwise a new "d" list is placed ahead of the other children.
        // SingleOrDefault throws if two such lists are passed.
        XmlList xmlList1 = children.SingleOrDefault<IXmlGenerator>((Func<IXmlGenerator, bool>) (x => x.XmlElementName == "d" && x is XmlList)) as XmlList;
        if (xmlList1 != null)
          xmlList1.Add((IXmlGenerator) xmlList);
        else
          xmlGeneratorArray = new IXmlGenerator[1]
          {
            (IXmlGenerator) new XmlList("d")
            {
              (IXmlGenerator) new XmlList("CalculationIssues", (IList<IXmlGenerator>) list)
            }
          }.Concat<IXmlGenerator>((IEnumerable<IXmlGenerator>) children).ToArray<IXmlGenerator>();
      }
      // Error outranks warning, and each falls back to the plain style when its own style is null.
      // For example, a warning with no warningStyle uses style.
      StyleName? style1 = !value.HasError ? (!value.HasWarning ? style : warningStyle ?? style) : errorStyle ?? style;
      // With an error, the raw Result is passed and the selector is never called. Without an
      // error, a null Result gives default(TValue) instead of calling the selector.
      cellList1 = cellList.AddCell<TValue>(index, !value.HasError ? (value.Result != null ? (object) valueSelector(value.Result) : (object) default (TValue)) : (object) value.Result, style1, spanColumns, valueGroup, tagType, tagValue, readOnly, toolTip, indicatorColour, indicatorText, indicatorTextColour, indicatorAlignment, xmlGeneratorArray);
    }
    catch (Exception ex)
    {
      throw;
    }
    return cellList1;
  }

  public static IEnumerable<CalculationIssue> DeduplicateCalculationIssues(
    this IEnumerable<CalculationIssue> calculationIssues)
  {
    IEnumerable<CalculationIssue> source;
    try
    {
      // The key is "Severity - Message", so issues with the same severity and message collapse to
      // the first one. The same message at two severities is kept twice. ToList reads the input
      // once before the distinct pass.
      source = calculationIssues.ToList<CalculationIssue>().DistinctBy<CalculationIssue, string>((Func<CalculationIssue, string>) (x => string.Format("{0} - {1}", (object) x.Severity, (object) x.Message)));
    }
    catch (Exception ex)
    {
      throw;
    }
    return source;
  }
}
