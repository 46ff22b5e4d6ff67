/*
 * Extends Company with the state a designated-entity check keeps for a company: a detail text,
 * eligibility, gold-mining difference and calculation-header flags, and a list of other companies
 * of the same type. Every property get and set runs inside a trace scope from one static tracer,
 * and setters pass the new value to that scope. ToString returns the inherited Name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;
using RenveFenTracer = RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class CompanyForDesignatedEntity : Company
    {
        /// <summary>
        /// Shared by every instance and created once per type.
        /// </summary>
        private static RenveFenTracer.LoggerAdapter CompanyForDesignatedEntityTracer = RenveFenTracer.LogManagerAdapter.GetLogger(typeof(CompanyForDesignatedEntity));
        private string detail;
        private bool eligable;
        private bool isGoldMiningDifference;
        private bool calcHeaderAvailable;
        /// <summary>
        /// Backing field for potentialDesignatedEntitiesWithGoldminingRateDifferenceCheck; the
        /// three bool fields default to false until set.
        /// </summary>
        private List<CompanyForDesignatedEntity> potentialDesignatedEntities;

        /// <summary>
        /// Leaves the object with an empty detail and an empty list rather than nulls.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CompanyForDesignatedEntity()
        {
            using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "5")))
            {
                detail = string.Empty;
                // Assigns through the property setter, not the field, so the setter's trace scope
                // also runs during construction.
                potentialDesignatedEntitiesWithGoldminingRateDifferenceCheck = new List<CompanyForDesignatedEntity>();
            }
        }

        public string Detail
        {
            [ExcludeFromCodeCoverage]
            get
            {
                // The returned value is read before the using block disposes the trace scope, so
                // the scope encloses the read.
                using (CompanyForDesignatedEntityTracer.ReturnEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4")))
                {
                    return detail;
                }
            }

            [ExcludeFromCodeCoverage]
            set
            {
                using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4"),
                    new System.Tuple<string, object>[] { new System.Tuple<string, object>("value", value) }))
                {
                    detail = value;
                }
            }
        }
        /// <summary>
        /// Starts false after construction; only the setter changes it.
        /// </summary>
        public bool Eligable
        {
            [ExcludeFromCodeCoverage]
            get
            {
                using (CompanyForDesignatedEntityTracer.ReturnEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4")))
                {
                    return eligable;
                }
            }

            [ExcludeFromCodeCoverage]
            set
            {
                using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4"),
                    new System.Tuple<string, object>[] { new System.Tuple<string, object>("value", value) }))
                {
                    eligable = value;
                }
            }
        }

        public bool IsGoldMiningDifference
        {
            [ExcludeFromCodeCoverage]
            get
            {
                using (CompanyForDesignatedEntityTracer.ReturnEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4")))
                {
                    return isGoldMiningDifference;
                }
            }

            [ExcludeFromCodeCoverage]
            set
            {
                using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4"),
                    new System.Tuple<string, object>[] { new System.Tuple<string, object>("value", value) }))
                {
                    isGoldMiningDifference = value;
                }
            }
        }

        public bool CalcHeaderAvailable
        {
            [ExcludeFromCodeCoverage]
            get
            {
                using (CompanyForDesignatedEntityTracer.ReturnEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4")))
                {
                    return calcHeaderAvailable;
                }
            }

            [ExcludeFromCodeCoverage]
            set
            {
                using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4"),
                    new System.Tuple<string, object>[] { new System.Tuple<string, object>("value", value) }))
                {
                    calcHeaderAvailable = value;
                }
            }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding to it changes this object's state.
        /// The setter replaces the reference and does not reject null.
        /// </summary>
        public List<CompanyForDesignatedEntity> potentialDesignatedEntitiesWithGoldminingRateDifferenceCheck
        {
            [ExcludeFromCodeCoverage]
            get
            {
                using (CompanyForDesignatedEntityTracer.ReturnEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4")))
                {
                    return potentialDesignatedEntities;
                }
            }

            [ExcludeFromCodeCoverage]
            set
            {
                using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                    new System.Tuple<string, string>("traceLevel", "4"),
                    new System.Tuple<string, object>[] { new System.Tuple<string, object>("value", value) }))
                {
                    potentialDesignatedEntities = value;
                }
            }
        }

        public override string ToString()
        {
            string _return = default;
            using (CompanyForDesignatedEntityTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "4")))
            {
                try
                {
                    // Name comes from Company; a null Name makes ToString return null.
                    _return = Name;
                }
                catch (System.Exception ex)
                {
                    _ = CompanyForDesignatedEntityTracer.ErrorStackTrace(ex);
                    // Logs the exception, then rethrows it with its stack trace intact.
                    throw;
                }
            }
            return _return;
        }
    }
}
