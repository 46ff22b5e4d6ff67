/*
 * Maps one value row of an ITLOBHeader for Entity Framework, linking it to a calculation group, an
 * optional calculation item and a tax year. The ID properties carry the foreign keys, the object
 * properties hold the related entities once loaded, and the constructor presets the audit dates
 * and the Active flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Globalization;
using System.Web;
using System.Web.Security;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class ITLOBItem
    {
        
        #region Properties

        [Key, Column(Order = 1)]
        [Required]
        [Display(Name = "Itlobi tem ID")]
        public long ITLOBItemID { get; set; }

        [Required]
        [Display(Name = "Itlobh eader ID")]
        public int ITLOBHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// This is the only nullable link, so a row may have no calculation item, and
        /// CalculationItem then stays null.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        [Required]
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }

        [Required]
        [Display(Name = "Value")]
        public decimal Value { get; set; }

        [Required]
        [Display(Name = "Fcv alue")]
        public decimal FCValue { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// These are not virtual, so EF cannot lazy-load them; they stay null unless pulled in with
        /// Include or already tracked by the context.
        /// </summary>
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public ITLOBHeader ITLOBHeader { get; set; }
        public TaxYear TaxYear { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion

        /// <summary>
        /// EF also runs this constructor when loading rows and then overwrites the properties with
        /// stored values, so these defaults only shape new rows.
        /// </summary>
        public ITLOBItem()
        {
            DateCreated   = DateTime.Now;
            DateModified  = DateTime.Now;
            Active  = true;
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the separator, and decimal keeps its scale: a Value
            // of 1234.50m gives "Value: 1234.50".
            return string.Format(CultureInfo.InvariantCulture,
                                 "Value: {0}",
                                 this.Value);
        }
    }
}
