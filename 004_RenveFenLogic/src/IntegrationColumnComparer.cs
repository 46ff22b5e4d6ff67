/*
 * Compares IntegrationColumn objects by UniqueID alone, so hash-based collections using this
 * comparer treat columns that share an ID as duplicates.
 */
using System.Collections.Generic;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public class IntegrationColumnComparer : IEqualityComparer<IntegrationColumn>
    {
        public bool Equals(IntegrationColumn x, IntegrationColumn y)
        {

            return x.UniqueID == y.UniqueID;

        }

        /// <summary>
        /// Hashing the same UniqueID that Equals compares keeps equal columns in one hash bucket.
        /// </summary>
        public int GetHashCode(IntegrationColumn obj)
        {

            return obj.UniqueID.GetHashCode();

        }


        public IntegrationColumnComparer()
        {
        }
        static readonly LoggerAdapter tracer = LogManagerAdapter.GetLogger(typeof(IntegrationColumnComparer));
    }
}
