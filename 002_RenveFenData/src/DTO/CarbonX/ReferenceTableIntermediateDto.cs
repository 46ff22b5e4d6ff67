/*
 * Holds one reference table row's fuel, unit and stationary-or-mobile classification, plus two
 * status flags, on top of ReferenceTableDtoBase. Each constructor, getter, setter and method with
 * a body opens a trace scope on one shared static logger, and setters also log the incoming value.
 * The tier-name cutoff flag can be assigned directly or derived by SetTierNameChangeCutoffMet from
 * a date and the inherited CalculationLabel. Clone returns a shallow member-wise copy.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using System;
    using System.ComponentModel.DataAnnotations;

    using Newtonsoft.Json;

    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities;

    public class ReferenceTableIntermediateDto : ReferenceTableDtoBase
    {
        #region Fields

        /// <summary>
        /// Static, so every instance writes to the same logger.
        /// </summary>
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ReferenceTableIntermediateDto));

        private bool _tierNameChangeCutoffMet;

        private bool _isOutOfDate;

        private string _fuel;

        private string _unit;

        private StationaryOrMobile _stationaryOrMobile;

        /// <summary>
        /// The comparison against this date is inclusive, so a date of exactly 1 January 2024 at
        /// midnight meets the cutoff.
        /// </summary>
        public static readonly DateTime TierNameChangeStartDate = new DateTime(2024, 1, 1);

        public const string CARBON_TAX_TIER_TEXT = "Tbl 1 Sch 1";

        #endregion

        #region Constructors

        public ReferenceTableIntermediateDto()
        {
            using (_logger.StartTrace(traceLevel: 5))
            {
            }
        }

        /// <summary>
        /// MemberwiseClone copies field values shallowly, so any reference-typed field ends up
        /// shared by the original and the copy rather than duplicated.
        /// </summary>
        public override object Clone()
        {
            using (_logger.StartTrace(traceLevel: 4))
            {
                var memberwiseClone = this.MemberwiseClone();

                return memberwiseClone;
            }
        }

        #endregion

        #region DTO Display

        /// <summary>
        /// Display text always mirrors Fuel, so it is null until Fuel is assigned; order 0 places
        /// it ahead of the other display members.
        /// </summary>
        [Display(Order = 0)]
        public virtual string DisplayValue
        {
            get
            {
                using (_logger.StartTrace(traceLevel: 4))
                {
                    return this.Fuel;
                }
            }
        }

        public bool TierNameChangeCutoffMet
        {
            get
            {
                using (_logger.StartTrace(traceLevel: 4))
                {
                    return _tierNameChangeCutoffMet;
                }
            }
            set
            {
                using (_logger.StartTrace($"{nameof(TierNameChangeCutoffMet)}({nameof(Boolean)})", traceLevel: 4, nameof(value), value))
                {
                    _tierNameChangeCutoffMet = value;
                }
            }
        }

        /// <summary>
        /// The argument is compared as a full DateTime, time of day included, not just its year.
        /// For example, 1 March 2024 with label Section4_2 yields true, while 31 December 2023
        /// yields false whatever the label.
        /// </summary>
        public void SetTierNameChangeCutoffMet(DateTime currentYear)
        {
            using (_logger.StartTrace(traceLevel: 4, nameof(currentYear), currentYear))
            {
                // Both conditions must hold, and the result overwrites any value previously
                // assigned through the property.
                TierNameChangeCutoffMet = currentYear >= TierNameChangeStartDate && this.CalculationLabel == CalculationLabel.Section4_2;
            }
        }

        public bool IsOutOfDate
        {
            get
            {
                using (_logger.StartTrace(traceLevel: 4))
                {
                    return _isOutOfDate;
                }
            }
            set
            {
                using (_logger.StartTrace($"{nameof(IsOutOfDate)}({nameof(Boolean)})", traceLevel: 4, nameof(value), value))
                {
                    _isOutOfDate = value;
                }
            }
        }

        /// <summary>
        /// Required marks Fuel as mandatory for data-annotation validation, and order 10 places it
        /// right after DisplayValue.
        /// </summary>
        [Display(Order = 10)]
        [Required]
        public string Fuel
        {
            get
            {
                using (_logger.StartTrace(traceLevel: 4))
                {
                    return _fuel;
                }
            }
            set
            {
                using (_logger.StartTrace($"{nameof(Fuel)}({nameof(String)})", traceLevel: 4, nameof(value), value))
                {
                    _fuel = value;
                }
            }
        }

        [Display(Order = 70)]
        [Required]
        public virtual string Unit
        {
            get
            {
                using (_logger.StartTrace(traceLevel: 4))
                {
                    return _unit;
                }
            }
            set
            {
                using (_logger.StartTrace($"{nameof(Unit)}({nameof(String)})", traceLevel: 4, nameof(value), value))
                {
                    _unit = value;
                }
            }
        }

        /// <summary>
        /// Orders 10, 70 and 80 leave gaps between them.
        /// </summary>
        [Display(Order = 80)]
        [Required]
        public StationaryOrMobile StationaryOrMobile
        {
            get
            {
                using (_logger.StartTrace(traceLevel: 4))
                {
                    return _stationaryOrMobile;
                }
            }
            set
            {
                using (_logger.StartTrace($"{nameof(StationaryOrMobile)}({nameof(StationaryOrMobile)})", traceLevel: 4, nameof(value), value))
                {
                    _stationaryOrMobile = value;
                }
            }
        }

        #endregion
    }
}
