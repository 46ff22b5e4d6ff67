/*
 * Represents one attachment file stored against a calculation, identified by calculation type and
 * ID. Each row carries a sequence number, a file name, a defined name, the file bytes, the
 * creating and modifying user IDs with their dates, and an active flag. The constructor sets the
 * defaults, and WorksheetAttachmentConfiguration supplies the table mapping and the two user
 * foreign keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class WorksheetAttachment
    {
        public WorksheetAttachment()
        {
            CalculationType = "TP";
            // Sequence starts at 0, and nothing in this class makes it unique per calculation.
            Sequence = 0;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        /// <summary>
        /// The Int64 key maps to bigint, unlike the Int32 keys of the workbook tables.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Worksheet attachment ID")]
        public Int64 WorksheetAttachmentID { get; set; }

        [Required(AllowEmptyStrings = true)]
        [MaxLength(10)]
        [StringLength(10)]
        [Display(Name = "Calculation type")]
        public String CalculationType { get; set; }

        [Required]
        [Display(Name = "Calculation ID")]
        public Int32 CalculationID { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public Int32 Sequence { get; set; }

        /// <summary>
        /// Allows up to 2048 characters; validation accepts an empty name and rejects null.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [MaxLength(2048)]
        [StringLength(2048)]
        [Display(Name = "File name")]
        public String FileName { get; set; }

        /// <summary>
        /// Allows up to 100 characters; validation accepts "" but rejects null.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name = "Defined name")]
        public String DefinedName { get; set; }

        [Required]
        [Display(Name = "Attachment")]
        public Byte[] Attachment { get; set; }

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

        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }
    }
}
