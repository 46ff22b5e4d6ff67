/*
 * Holds one row of a fuel reference table: a fuel type, its CO2, CH4 and N2O figures, a default
 * calorific value and a tier, with validation and display attributes on each value. The read-only
 * Fuel property builds a label from FuelType and Tier, and Clone gives a shallow copy.
 */
using System.ComponentModel.DataAnnotations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    public class ReferenceTableA2Dto : ReferenceTableDtoBase
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ReferenceTableA2Dto));

        private string fuelType;
        private decimal cO2;
        private decimal cH4;
        private decimal n2O;
        private decimal defaultCalorificValue;
        private int tier;

        /// <summary>
        /// Joins two pieces, the first ending and the second starting with a space, so FuelType
        /// "Diesel" with Tier 2 reads "Diesel -  Tier 2" with two spaces; a null FuelType gives " -
        /// Tier 2".
        /// </summary>
        public string Fuel => $"{FuelType} - " + $" Tier {Tier}";

        /// <summary>
        /// AllowEmptyStrings lets "" pass the Required check while null still fails; MaxLength and
        /// StringLength both cap the value at 100 characters.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name="Fuel type")]
        public string FuelType 
        {
            get
            {
                return this.fuelType;
            }
            set
            {
                this.fuelType = value;
            }
        }

        [Required]
        [Display(Name="Co 2")]
        public decimal CO2 
        {
            get
            {
                return this.cO2;
            }
            set
            {
                this.cO2 = value;
            }
        }

        [Required]
        [Display(Name="Ch 4")]
        public decimal CH4 
        {
            get
            {
                return this.cH4;
            }
            set
            {
                this.cH4 = value;
            }
        }

        [Required]
        [Display(Name="N 2 o")]
        public decimal N2O 
        {
            get
            {
                return this.n2O;
            }
            set
            {
                this.n2O = value;
            }
        }

        [Required]
        [Display(Name="Default calorific value")]
        public decimal DefaultCalorificValue 
        {
            get
            {
                return this.defaultCalorificValue;
            }
            set
            {
                this.defaultCalorificValue = value;
            }
        }

        [Required]
        public int Tier 
        {
            get
            {
                return this.tier;
            }
            set
            {
                this.tier = value;
            }
        }

        /// <summary>
        /// MemberwiseClone copies fields one to one; the fields declared here are decimals, an int
        /// and an immutable string, so changing the copy's values leaves this instance as it is.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
