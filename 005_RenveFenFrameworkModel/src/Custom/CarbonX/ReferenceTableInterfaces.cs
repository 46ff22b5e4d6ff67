using System;

using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Framework.Model.Custom.CarbonX
{
    /// <summary>
    /// An interface for objects having Ids
    /// </summary>
    public interface IIdItem
    {
        /// <summary>
        /// The Id
        /// </summary>
        int Id { get; }
    }

    /// <summary>
    /// An interface for objects in carbonx reference tables
    /// </summary>
    public interface IReferenceTableItem : IIdItem
    {
        /// <summary>
        /// Effective date of this reference row; rows for the same item can differ only by this
        /// date.
        /// </summary>
        DateTime EffectiveDate { get; }
        CalculationLabel CalculationLabel { get; }
    }

    /// <summary>
    /// An interface for objects in carbonx reference tables with a Fuel and Tier
    /// </summary>
    /// <typeparam name="TTier"></typeparam>
    public interface IReferenceTableItem<TTier> : IReferenceTableItem where TTier : Enum
    {
        /// <summary>
        /// Fuel, mode and tier together identify the row within a reference table; TTier is
        /// restricted to enum types.
        /// </summary>
        string Fuel { get; set; }
        StationaryOrMobile StationaryOrMobile { get; set; }
        TTier Tier { get; set; }
    }
}
