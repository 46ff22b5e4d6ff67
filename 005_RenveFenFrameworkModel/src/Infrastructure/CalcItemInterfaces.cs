using System;
using RenveFen.Framework.Model.Custom.CarbonX;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Infrastructure
{
    /// <summary>
    /// A calculation value row that belongs to a company income category (CTC, RTC, their
    /// provisional and tax-return variants); the calculation item caches group rows by it.
    /// </summary>
    public interface ICalcItemWithIncomeCategory : ICalcItem, ICalculationValueItem
    {
        int? CompanyIncomeCategoryID { get; set; }
    }

    /// <summary>
    /// A row that points at a template calculation group and, optionally, one of its items
    /// (comments, documents, review comments, provisional line modes and items). Migrations
    /// re-point these references when groups or items are replaced.
    /// </summary>
    public interface ITemplateInfoProvider
    {
        int CalculationGroupID { get; set; }

        long? CalculationItemID { get; set; }

        CalculationGroup CalculationGroup { get; set; }

        CalculationItem CalculationItem { get; set; }
    }

    /// <summary>
    /// A calculation value row with its template references; the value type handled by a
    /// calculation instance migration helper.
    /// </summary>
    public interface ICalcItemTemplateInfo : ICalcItem
    {
        CalculationGroup CalculationGroup { get; set; }

        CalculationItem CalculationItem { get; set; }
    }

    /// <summary>
    /// An item whose Id can be set, so a migration can give a new, not yet saved row a
    /// temporary (negative) Id.
    /// </summary>
    public interface IWritableIdItem : IIdItem
    {
        new int Id { get; set; }
    }

    /// <summary>
    /// An item ordered by a Sequence number within its parent.
    /// </summary>
    public interface ISequencedObject
    {
        int Sequence { get; set; }
    }

    /// <summary>
    /// Hands out the <see cref="IRenveFenDbContext"/> to use, for services that live longer than
    /// one context.
    /// </summary>
    public interface IDbContextFactory
    {
        IRenveFenDbContext GetContextInstance();
    }
}
