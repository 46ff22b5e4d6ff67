/*
 * Defines the MergedReport entity. It holds an uploaded original file for one company and
 * calculation, along with the column, row, designator and key-column selections made on it. Data
 * annotations give validation limits and display names. The constructor fills in defaults so that
 * a new instance passes its required-string checks and can take classifier rows straight away.
 * Classifier rows come through the MergedReportClassifier collection, and each of them points back
 * by MergedReportID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model    
{
    public class MergedReport
    {
        /// <summary>
        /// The key is marked only by annotations here. No fluent configuration for this entity is
        /// in the document.
        /// </summary>
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Merged report ID")]
        public int MergedReportID { get; set; }
        
        
        [Required]
        [Display(Name="Company ID")]
        public int CompanyID { get; set; }
        
        
        /// <summary>
        /// Limited to 10 characters. The constructor default "TP" uses 2 of them.
        /// </summary>
        [MaxLength(10)]
        [StringLength(10)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Calculation type")]
        public string CalculationType { get; set; }
        
        
        [Required]
        [Display(Name="Calculation ID")]
        public int CalculationID { get; set; }
        
        
        /// <summary>
        /// WorksheetRow and Version are nullable and may stay null. Every other scalar except the
        /// strings is required.
        /// </summary>
        [Display(Name="Worksheet row")]
        public Nullable<int> WorksheetRow { get; set; }
        
        
        [Display(Name="Version")]
        public Nullable<int> Version { get; set; }
        
        
        /// <summary>
        /// Required on a byte array means null fails validation.
        /// </summary>
        [Required]
        [Display(Name="Original file")]
        public byte[] OriginalFile { get; set; }
        
        
        /// <summary>
        /// SelectedColumns, ColumnTypes and Designators have limits of 200, 1000 and 2000
        /// characters.
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Selected columns")]
        public string SelectedColumns { get; set; }
        
        
        [MaxLength(1000)]
        [StringLength(1000)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Column types")]
        public string ColumnTypes { get; set; }
        
        
        [MaxLength(2000)]
        [StringLength(2000)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Designators")]
        public string Designators { get; set; }
        
        
        /// <summary>
        /// SelectedRows has no length attribute, so only null is rejected.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Selected rows")]
        public string SelectedRows { get; set; }
        
        
        /// <summary>
        /// KeyColumn is a required int, so it starts at 0 unless set.
        /// </summary>
        [Required]
        [Display(Name="Key column")]
        public int KeyColumn { get; set; }
        
        
        [Required]
        [Display(Name="Created by user ID")]
        public int CreatedByUserID { get; set; }
        
        
        [Required]
        [Display(Name="Date created")]
        public DateTime DateCreated { get; set; }
        
        
        [Required]
        [Display(Name="Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        
        
        [Required]
        [Display(Name="Date modified")]
        public DateTime DateModified { get; set; }
        
        
        [Required]
        [Display(Name="Active")]
        public bool Active { get; set; }
        
        
        // Reverse navigation
        public ICollection<MergedReportClassifier> MergedReportClassifier { get; set; } // Many to many mapping
        
        // Foreign keys
        public Company Company { get; set; } // FK_MergedReport_Company
        /// <summary>
        /// The creator and modifier are two separate navigations to the same user type.
        /// </summary>
        public User CreatedByUser { get; set; } // FK_MergedReport_CreatedByUser
        public User ModifiedByUser { get; set; } // FK_MergedReport_ModifiedByUser
    
        /// <summary>
        /// New instances get usable defaults. Properties that are not set here, such as the IDs and
        /// OriginalFile, keep their type defaults.
        /// </summary>
        public MergedReport()
        {
            this.CalculationType = "TP";
            // Setting an empty string lets Designators pass its Required(AllowEmptyStrings=true)
            // check, which would fail on null.
            this.Designators = "";
            // Both timestamps use DateTime.Now, which is local time, and they are read separately,
            // so they can differ by a few ticks.
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
            // A new report starts with an empty collection, so code can add classifiers without a
            // null check.
            this.MergedReportClassifier = new List<MergedReportClassifier>();
        }
    }
}
