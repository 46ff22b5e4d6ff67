/*
 * Collects per-item carbon calculation results under one identity object. It hands the children to
 * the base aggregate, then rejects any set whose items carry more than one rand-per-ton-of-CO2
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Logic.CarbonX
{
    public abstract class AggregateItemsCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentity> :
        AggregateCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentity>
        where TIdentityObject : DtoBase
        where TContainedCalc : ItemCarbonCalcResult<TContainedIdentity>
        where TContainedIdentity : DtoBase
    {
        protected AggregateItemsCarbonCalcResult(TIdentityObject identityObject,
            IEnumerable<TContainedCalc> childCalculations)
            : base(identityObject, childCalculations)
        {
            var enumerable = childCalculations;
            // The rand values 100, 100, 120 form two groups and throw. An empty set or all-equal
            // rates form at most one group and pass.
            if (enumerable.GroupBy(x => x.RandPerTonOfCO2).Count() > 1)
                throw new ArgumentException(
                    "The rand per ton of CO2 differs between the calculations that have been added to this aggregate.");
        }
    }
}
