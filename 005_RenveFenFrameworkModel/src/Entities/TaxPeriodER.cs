/*
 * Records an average exchange rate for one TaxPeriod, with a flag marking it as swapped, and
 * formats both into a short label.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Globalization;

    public class TaxPeriodER : ModifiedFieldsWithActiveBaseObject
    {
        public TaxPeriodER()
        {
            SwapAverage = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Tax period erid")]
        public int TaxPeriodERID { get; set; }
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }
        [Required]
        [Display(Name = "Average rate")]
        public decimal AverageRate { get; set; }
        [Required]
        [Display(Name = "Swap average")]
        public bool SwapAverage { get; set; }

        public TaxPeriod TaxPeriod { get; set; }
        /// <summary>
        /// Appends " (Swapped)" only when SwapAverage is true. An AverageRate of 1.2500 gives
        /// either "Average Rate: 1.2500" or "Average Rate: 1.2500 (Swapped)", with a dot decimal
        /// point from the invariant culture.
        /// </summary>
        public override string ToString()
        {
            string s = string.Format(CultureInfo.InvariantCulture, "Average Rate: {0}{1}", this.AverageRate,
                       this.SwapAverage ? " (Swapped)" : string.Empty);
            return s;
        }
    }
}
