/*
 * Returns the names of all UnitsNet quantity types, such as Length or Mass, not of individual
 * units.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;
using UnitsNet;

namespace RenveFen.Logic.CarbonX
{
    public class UnitsInformationService
    {

        public IEnumerable<string> GetUnits()
        {
            // Deferred: the names are read only when the caller enumerates the result.
            var unitsInfo = Quantity.Infos.Select(x => x.Name);
            return unitsInfo;
        }
    }
}
