/*
 * A data transfer object for one reference-table row: an IPCC code, an integer gas type, an
 * optional decimal value, two optional flags and units. Each property reads and writes its own
 * private field, and the annotations drive validation and display. The DisplayColumns list passes
 * "StationaryOrMobile" as a plain string rather than through nameof.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Attributes;
namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Represents a standard data model.
    /// </summary>
    [DisplayColumns(nameof(ReferenceTableB1Dto), nameof(ReferenceTableB1Dto.IPCCCode), nameof(ReferenceTableB1Dto.GasType), nameof(ReferenceTableB1Dto.NoData), nameof(ReferenceTableB1Dto.NotApplicable), nameof(ReferenceTableB1Dto.Units), "StationaryOrMobile", nameof(ReferenceTableB1Dto.EffectiveDate))]

    public class ReferenceTableB1Dto : ReferenceTableDtoBase
    {
        /// <summary>
        /// AllowEmptyStrings lets "" pass while null fails.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Ipccc ode")]

        public string IPCCCode
        {
            get { return ipccCode; }

            set { ipccCode = value; }
        }

        /// <summary>
        /// On a non-nullable Int32, Required never fails; an unset gas type is 0.
        /// </summary>
        [Required]
        [Display(Name = "Gas type")]

        public Int32 GasType
        {
            get { return gasType; }

            set { gasType = value; }
        }

        /// <summary>
        /// Nullable, so an unset value stays null instead of reading as 0.
        /// </summary>
        [Display(Name = "Value")]

        public decimal? Value
        {
            get { return tableValue; }

            set { tableValue = value; }
        }

        /// <summary>
        /// Nullable bool holds three states: true, false, or unset.
        /// </summary>
        [Display(Name = "No data")]

        public bool? NoData
        {
            get { return noData; }

            set { noData = value; }
        }

        [Display(Name = "Not applicable")]

        public bool? NotApplicable
        {
            get { return notApplicable; }

            set { notApplicable = value; }
        }

        /// <summary>
        /// Units has no Required, so null passes; any non-null string over 10 characters fails.
        /// </summary>
        [MaxLength(10)]
        [StringLength(10)]
        [Display(Name = "Units")]

        public string Units
        {
            get { return units; }

            set { units = value; }
        }

        public override object Clone()
        {
            // The copy shares the string fields, but strings are immutable, so edits to one copy
            // cannot reach the other.
            return MemberwiseClone();
        }

        #region private members
        private string ipccCode;
        #endregion

        #region private members
        private Int32 gasType;
        #endregion

        #region private members
        private decimal? tableValue;
        #endregion

        #region private members
        private bool? noData;
        #endregion

        #region private members
        private bool? notApplicable;
        #endregion

        #region private members
        private string units;
        #endregion

    }
}
