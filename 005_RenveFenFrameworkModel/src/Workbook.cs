/*
 * Describes one stored workbook: its company, a calculation reference, the original file bytes,
 * the creating and modifying user IDs with their dates, an active flag, and navigation links to
 * integration definitions, attachment link rows, the company and both users. The data annotations
 * drive validation and display labels, while WorkbookConfiguration sets the table, column types
 * and foreign keys. The constructor seeds the calculation type, both dates, the flag and empty
 * collections, and the caller fills in the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Model;
using RenveFen.Utilities;
using RenveFen.Framework;

namespace RenveFen.Framework.Model
{
    public class Workbook
    {
        #region Properties

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Workbook ID")]
        public Int32 WorkbookID { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public Int32 CompanyID { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets validation accept "" but still reject null, and both length
        /// attributes cap the value at 10 characters, matching the nvarchar(10) column.
        /// </summary>
        [Required(AllowEmptyStrings=true)]
        [MaxLength(10)]
        [StringLength(10)]
        [Display(Name = "Calculation type")]
        public String CalculationType { get; set; }

        [Required]
        [Display(Name = "Calculation ID")]
        public Int32 CalculationID { get; set; }

        /// <summary>
        /// Holds the whole file and maps to varbinary(max), so the column does not bound its size.
        /// </summary>
        [Required]
        [Display(Name = "Original file")]
        public Byte[] OriginalFile { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public Int32 CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public Int32 ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public Boolean Active { get; set; }

        /// <summary>
        /// The constructor sets this to an empty list, so items can be added to a new instance
        /// without a null check.
        /// </summary>
        public ICollection<IntegrationDefinition> IntegrationDefinition { get; set; }

        /// <summary>
        /// Inverse side of WorkbookAttachmentToWorkbook.Workbook; each link row here ties this
        /// workbook to one stored attachment file.
        /// </summary>
        public ICollection<WorkbookAttachmentToWorkbook> WorkbookAttachmentToWorkbook { get; set; }

        public Company Company { get; set; }

        /// <summary>
        /// CreatedByUser and ModifiedByUser both point at User and are paired with separate inverse
        /// collections in WorkbookConfiguration, which keeps the two relationships apart.
        /// </summary>
        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }
        #endregion

        public Workbook()
        {
            CalculationType = "TP";
            // DateTime.Now is read separately for each date, so DateCreated and DateModified can
            // differ by a few ticks. Both values are local time, not UTC.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            IntegrationDefinition = new List<IntegrationDefinition>();
            WorkbookAttachmentToWorkbook = new List<WorkbookAttachmentToWorkbook>();
        }
    }
}
