/*
 * Free-text comment attached to a tax period, a calculation type and a calculation group, and
 * optionally to a calculation header and a calculation item. Each id property pairs with a
 * navigation property for the same entity. ToString returns the comment text alone.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class CalcComment : ModifiedFieldsWithActiveBaseObject, ITemplateInfoProvider
    {
        [Required]
        [Display(Name="Calc comment ID")]
        [Column( Order =1)]
        [Key]
        public long Id { get; set; }
        
        [Required]
        [Display(Name="Tax period ID")]
        public int TaxPeriodId { get; set; }
        
        [Required]
        [Display(Name="Calculation type ID")]
        public int CalculationTypeId { get; set; }
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Comment")]
        public string Comment { get; set; }
        
        /// <summary>
        /// Nullable, so a comment need not belong to a header. CalculationItemID below works the
        /// same way for items.
        /// </summary>
        [Display(Name="Calc header ID")]
        public Nullable<int> CalcHeaderId { get; set; }

        public CalcHeader CalcHeader { get; set; }

        public CalculationType CalculationType { get; set; }

        public TaxPeriod TaxPeriod { get; set; }

        [Required]
        [Display(Name="Calculation group ID")]
        public int CalculationGroupID { get; set; }
        
        [Display(Name="Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }

        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

      
        /// <summary>
        /// Static, so one logger is created for the type and shared by every instance.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalcComment));
        
        /// <summary>
        /// Formats with the invariant culture. A null Comment yields an empty string rather than an
        /// exception.
        /// </summary>
        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture , "{0}", Comment);
        }
    }
}
