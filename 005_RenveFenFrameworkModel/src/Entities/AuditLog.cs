/*
 * Audit entry recording an entity type, audit data, user, table key and transaction for one
 * change. The constructor fills the key and two text fields, so a new entry starts partly filled.
 * EntityType, AuditData, UserData and TablePK stay null until set, and Required rejects null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class AuditLog
    {
        public AuditLog()
        {
            // The key is generated in memory, so each entry is unique before it is saved.
            AuditId = Guid.NewGuid();  
            // Empty text satisfies the Required rule below, which only rejects null.
            TransactionId = "";
            Description = "Details not recorded";
        }

       [Required]
        [Display(Name="Audit ID")]
        [Column( Order =1)]
        [Key]
        public Guid AuditId { get; set; }
        
        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Entity type")]
        public string EntityType { get; set; }
        
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Audit data")]
        public string AuditData { get; set; }
        
        /// <summary>
        /// If left unset this is DateTime.MinValue, which Required does not reject.
        /// </summary>
        [Required]
        [Display(Name="Audit date")]
        public DateTime AuditDate { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="User data")]
        public string UserData { get; set; }
        
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Table pk")]
        public string TablePK { get; set; }
        
        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Transaction ID")]
        public string TransactionId { get; set; }
        
        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Description")]
        public string Description { get; set; }
    }
}
