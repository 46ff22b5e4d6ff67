/*
 * Defines the MergedReportClassifier entity. It links one key value of a merged report to a
 * classifier within a company, and it carries audit users, dates and an Active flag. Unlike the
 * database-generated GUID keys mapped elsewhere in the model, this key is created in code by the
 * constructor, so each instance has its ID before it is saved.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model    
{
    public class MergedReportClassifier
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="Merged report classifier ID")]
        public Guid MergedReportClassifierID { get; set; }
        
        
        [Required]
        [Display(Name="Company ID")]
        public int CompanyID { get; set; }
        
        
        [Required]
        [Display(Name="Merged report ID")]
        public int MergedReportID { get; set; }
        
        
        /// <summary>
        /// KeyValue allows up to 300 characters. An empty string passes validation, but null does
        /// not.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Key value")]
        public string KeyValue { get; set; }
        
        
        [Required]
        [Display(Name="Classifier ID")]
        public int ClassifierID { get; set; }
        
        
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
        
        
        // Foreign keys
        public Classifier Classifier { get; set; } // FK_MergedReportClassifier_Classifier
        public Company Company { get; set; } // FK_MergedReportClassifier_Company
        /// <summary>
        /// MergedReport is the reverse of the MergedReportClassifier collection on MergedReport,
        /// matched through MergedReportID.
        /// </summary>
        public MergedReport MergedReport { get; set; } // FK_MergedReportClassifier_MergedReport
        public User CreatedByUser { get; set; } // FK_MergedReportClassifier_CreatedByUser
        public User ModifiedByUser { get; set; } // FK_MergedReportClassifier_ModifiedByUser
    
        /// <summary>
        /// The constructor sets the defaults, starting with a client-side key.
        /// </summary>
        public MergedReportClassifier()
        {
            // EF calls this constructor when it loads a row as well, and then overwrites the new
            // GUID with the stored key.
            this.MergedReportClassifierID = System.Guid.NewGuid();
            // Both dates use the local DateTime.Now and are read separately.
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            this.Active = true;
        }
    }
}
