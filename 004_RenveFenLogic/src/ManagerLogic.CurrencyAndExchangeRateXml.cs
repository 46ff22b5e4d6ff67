/*
 * Builds compact XML strings for currencies, country codes and exchange-rate headers. Entities are
 * loaded through DatabaseSelector, and each one is copied into its Data counterpart with
 * InitHelper.CopyFrom. The copies are collected in a named XmlList, which is serialized without
 * formatting. The currency and exchange-rate views put a list and a Grid from the Create helpers
 * under a single "u" root. Every method brackets its work with Tracer.Enter and Tracer.Leave,
 * passing its result to Leave.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Xml.Linq;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;

using DateTime = System.DateTime;
using Entities = RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
  using Tracer = RenveFen.Tracer.CodeInfo;

  public static partial class ManagerLogic
  {
    public static async Task<string> GetCurrencyListXML(IRenveFenDbContext db, bool onlyReportingCurrencies = false)
    {
      Tracer.Enter(1);

      List<Entities.Currency> currencyList = await DatabaseSelector.SelectAllCurrencies(db);
      // When onlyReportingCurrencies is true, the reporting-only selection replaces the full list
      // loaded above, so only reporting currencies reach the XML.
      if (onlyReportingCurrencies) currencyList = DatabaseSelector.SelectAllReportingCurrencies(db);

      XmlList currencies = new XmlList("cl");
      foreach (Entities.Currency item in currencyList)
      {
        Data.Currency currency = InitHelper.CopyFrom(new Data.Currency(), item);
        currencies.Add(currency);
      }

      // DisableFormatting serializes the XML on one line, with no indentation or line breaks
      // added.
      string result = currencies.ToXML().ToString(SaveOptions.DisableFormatting);

      Tracer.Leave(1, result);
      return result;
    }

    public static async Task<string> GetCountryCodeListXML(IRenveFenDbContext db)
    {
      Tracer.Enter(1);

      List<Entities.CountryCode> countryCodeList = await DatabaseSelector.SelectAllCountryCodes(db);

      // The "ccl" root name sets this list apart from the currency list's "cl" root.
      XmlList currencies = new XmlList("ccl");
      foreach (Entities.CountryCode item in countryCodeList)
      {
        Data.CountryCode countryCode = InitHelper.CopyFrom(new Data.CountryCode(), item);
        currencies.Add(countryCode);
      }

      string result = currencies.ToXML().ToString(SaveOptions.DisableFormatting);

      Tracer.Leave(1, result);
      return result;
    }

    public static async Task<string> GetERListXML(IRenveFenDbContext db)
    {
      Tracer.Enter(1);

      List<Entities.ERHeader> erHeaderList = await DatabaseSelector.SelectAllERHeaders(db);
      // All currencies are loaded once, so each header's two currency IDs can be resolved in
      // memory without a query per header.
      List<Entities.Currency> currencyList = await DatabaseSelector.SelectAllCurrencies(db);

      XmlList erhl = new XmlList("erhl");
      for(int idx = 0; idx < erHeaderList.Count; idx++)
      {
        Entities.ERHeader erHeader = erHeaderList[idx];
        var currency1 = currencyList.FilterItem(erHeader.OriginCurrencyID);
        var currency2 = currencyList.FilterItem(erHeader.DestinationCurrencyID);
        // A header is emitted when at least one side is a reporting currency. For example, a pair
        // where only the destination is reporting is kept, and a pair where neither side is
        // reporting is skipped.
        if (currency1.IsReportingCurrency || currency2.IsReportingCurrency)
        {
          var erHeader1 = InitHelper.CopyFrom(new Data.ERHeader(), erHeader);
          var originCurrency = InitHelper.CopyFrom(new Data.OriginCurrency(), currency1);
          var destinationCurrency = InitHelper.CopyFrom(new Data.DestinationCurrency(), currency2);
          // The origin currency is added before the destination, so the header's children keep
          // that order in the XML.
          erHeader1.Children.Add(originCurrency);
          erHeader1.Children.Add(destinationCurrency);
          erhl.Add(erHeader1);
        }
      }

      string result = erhl.ToXML().ToString(SaveOptions.DisableFormatting);

      Tracer.Leave(1, result);
      return result;
    }

    public static async Task<string> GetCurrencyXML(IRenveFenDbContext db)
    {
      Tracer.Enter(1);

      (XmlList currencyList, Grid currencyGrid) = await CreateCurrencyXML(db);

      // Putting the list and the grid under one "u" element lets both serialize as a single XML
      // document.
      XmlList u = new XmlList("u");
      u.Add(currencyList);
      u.Add(currencyGrid);

      string result = u.ToXML().ToString(SaveOptions.DisableFormatting);

      Tracer.Leave(1, result);
      return result;
    }

    public static async Task<string> GetExchangeRateXML(IRenveFenDbContext db, int erHeaderID)
    {
      Tracer.Enter(1);

      (XmlList xmlList, Grid grid) = await CreateExchangeRateXML(db, erHeaderID);

      XmlList u = new XmlList("u");
      u.Add(xmlList);
      u.Add(grid);

      string result = u.ToXML().ToString(SaveOptions.DisableFormatting);

      Tracer.Leave(1, result);
      return result;
    }

    public static async Task<DateTime> GetDateForSystemRefCode(IRenveFenDbContext db, string code)
    {
      Tracer.Enter(2);

      var referenceCode = await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", code);

      // MaxValue is returned when no "System Defaults" reference code matches the given code.
      DateTime dateTime = DateTime.MaxValue;
      if (referenceCode != null)
        dateTime = DateTime.Parse(referenceCode.Value);

      Tracer.Leave(2, dateTime);
      return dateTime;
    }
  }
}
