using System;
using System.ComponentModel;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Represents the reference value for the net calorific value (NCV) of a fuel, including tier-specific characteristics.
    /// </summary>
    /// <remarks>The <see cref="NCVReferenceValue"/> class encapsulates the NCV value of a fuel, its tier,
    /// and additional metadata such as whether the fuel requires a tier text override or is considered problematic.</remarks>
    public partial class NCVReferenceValue
    {
        /// <summary>
        /// Mutable, so the flags computed in the constructor can be reassigned later through the
        /// public setters.
        /// </summary>
        private bool _requiresTierTextOverride;
        private bool _isProblematic;
        /// <summary>
        /// Id, reference value and tier are readonly and fixed at construction; only the two flags
        /// can change.
        /// </summary>
        private readonly int _id;
        private readonly ICompoundQuantity _referenceValue;
        private readonly NCVTier _tier;

        // Logger setup
#pragma warning disable IDE1006
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(NCVReferenceValue));
#pragma warning restore IDE1006

        /// <summary>
        /// Define the conditions under which we need to do a tier override.
        /// The customization only applies to emissions calculations from 2024 onwards.
        /// </summary>
        /// <param name="ncv"></param>
        /// <param name="tier"></param>
        /// <param name="id"></param>
        /// <param name="year"></param>
        /// <param name="calcLabel"></param>
        /// <exception cref="InvalidEnumArgumentException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public NCVReferenceValue(ICompoundQuantity ncv, NCVTier tier, int id, int year, CalculationLabel calcLabel)
        {
            // Every member runs inside a Level3 logging scope that records its arguments and
            // return values.
            using (_log.EnterMethod().EnterScope(new { ncv, tier, id, year, calcLabel }, LogLevel.Level3))
            {
                // Validate
                if (!Enum.IsDefined(typeof(NCVTier), tier)) throw new InvalidEnumArgumentException(nameof(tier), (int)tier, typeof(NCVTier));

                // The tier is checked before the null check, so an undefined tier with a null ncv
                // reports InvalidEnumArgumentException.
                _referenceValue = ncv ?? throw new ArgumentNullException(nameof(ncv));
                _tier = tier;
                _id = id;

                // True only for emissions calculations from year 2024 on; other labels or earlier
                // years leave both flags false.
                bool isAtLeastTier2 = year >= 2024 && calcLabel == CalculationLabel.Emissions;

                // Determine customization
                RequiresTierTextOverride = isAtLeastTier2 && tier != NCVTier.Tier3;
                // The two flags are mutually exclusive: under the 2024 emissions rule Tier3 is
                // marked problematic and every other tier needs a text override, e.g. 2024
                // Emissions with Tier3 gives false and true.
                IsProblematic = isAtLeastTier2 && tier == NCVTier.Tier3;
            }
        }

        /// <summary>
        /// Indicates whether a tier text override is required for this NCV process.
        /// </summary>
        /// <remarks>
        /// Using an override for NCV steps associated with tiers below 3 is only required starting 2024 reporting year.
        /// </remarks>
        public bool RequiresTierTextOverride
        {
            // Reads are logged as well as writes, so inspecting the flag adds trace output.
            get
            {
                using (_log.EnterMethod().EnterScope(LogLevel.Level3))
                    return LogReturnValue(_requiresTierTextOverride);
            }
            set
            {
                using (_log.EnterMethod().EnterScope(new { value }, LogLevel.Level3))
                    _requiresTierTextOverride = value;
            }
        }

        /// <summary>
        /// Indicates whether the NCV process used was problematic based on the year.
        /// </summary>
        public bool IsProblematic
        {
            get
            {
                using (_log.EnterMethod().EnterScope(LogLevel.Level3))
                    return LogReturnValue(_isProblematic);
            }
            set
            {
                using (_log.EnterMethod().EnterScope(new { value }, LogLevel.Level3))
                    _isProblematic = value;
            }
        }

        /// <summary>
        /// No setter, because the id is fixed at construction.
        /// </summary>
        public int Id
        {
            get
            {
                using (_log.EnterMethod().EnterScope(LogLevel.Level3))
                    return LogReturnValue(_id);
            }
        }
        
        public ICompoundQuantity ReferenceValue
        {
            get
            {
                using (_log.EnterMethod().EnterScope(LogLevel.Level3))
                    return LogReturnValue(_referenceValue);
            }
        }

        public NCVTier Tier
        {
            get
            {
                using (_log.EnterMethod().EnterScope(LogLevel.Level3))
                    return LogReturnValue(_tier);
            }
        }
    }
}
