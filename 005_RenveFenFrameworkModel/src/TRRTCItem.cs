/*
 * Entity Framework entity for one row under a TRRTCHeader. It holds an optional stored calculation
 * value, a required new value, audit columns and navigation properties. It also implements
 * ICalcItem, so generic calculation code sees the header ID as the item's identifier. Through that
 * interface, code reads and writes NewCalculationValue rather than the nullable stored
 * CalculationValue. The constructor sets both audit dates to local time and marks the row active,
 * so a new instance passes the Required checks on those fields without further setup.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using RenveFen.Framework;
using RenveFen.Framework.Audit;
using RenveFen.Framework.Collections;
using RenveFen.Framework.Data;
using RenveFen.Framework.Calculation;
using RenveFen.Framework.Configuration;
using RenveFen.Framework.Extensions;
using RenveFen.Framework.Logging;
using RenveFen.Framework.Model;
using RenveFen.Utilities.EnsureThat;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Framework.Model
{
    public class TRRTCItem : ICalcItem
    {
        public TRRTCItem()
        {           
            // DateTime.Now is local time and is read twice, so DateCreated and DateModified can
            // differ by a few ticks on a new row.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        [Key]
        [Column(Order = 1)]
        [Required()]
        [Display(Name = "Trrtci tem ID")]
        public long TRRTCItemID { get; set; }
     
        [Required()]
        [Display(Name = "Trrtch eader ID")]
        public int TRRTCHeaderID { get; set; }

        [Required()]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
     
        /// <summary>
        /// Nullable, so the CalculationItem navigation is optional and a row can exist without
        /// being linked to a calculation item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }
     
        [Display(Name = "Company income category ID")]
        public Nullable<int> CompanyIncomeCategoryID { get; set; }
     
        /// <summary>
        /// Nullable stored value, kept separate from NewCalculationValue; the interface member
        /// below never reads or writes it.
        /// </summary>
        [Display(Name = "Calculation value")]
        public Nullable<decimal> CalculationValue { get; set; }

        [Required()]
        [Display(Name = "New calculation value")]
        public decimal NewCalculationValue { get; set; }
     
        [Required()]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
     
        [Required()]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
     
        [Required()]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
     
        [Required()]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
     
        [Required()]
        [Display(Name = "Active")]
        public bool Active { get; set; }
     
        public CalculationGroup CalculationGroup { get; set; }
     
        public CalculationItem CalculationItem { get; set; }
     
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
     
        public TRRTCHeader TRRTCHeader { get; set; }
     
        public User CreatedByUser { get; set; }
     
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Every item under the same header yields the same identifier; the property has no setter,
        /// so EF6 does not map it to a column.
        /// </summary>
        public int CalculationIdentifierId => this.TRRTCHeaderID;

        /// <summary>
        /// Explicit implementation is needed because the public CalculationValue is decimal?. When
        /// code assigns 5 to CalculationValue through an ICalcItem reference, NewCalculationValue
        /// becomes 5 and the entity's own CalculationValue keeps its old value.
        /// </summary>
        decimal ICalcItem.CalculationValue { 
            get => this.NewCalculationValue; 
            set => this.NewCalculationValue = value; 
        }
    }
}
