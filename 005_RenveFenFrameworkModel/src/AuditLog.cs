/*
 * Describes one audit record as a data-annotated entity whose key and two text fields are filled
 * on creation; its table mapping is set by AuditLogConfiguration.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model
{
  public class AuditLog
  {
		/// <summary>
		/// Each new instance gets a fresh Guid key, an empty TransactionId and a placeholder
		/// Description. EntityType, AuditData, UserData and TablePK stay null, which Required
		/// rejects even with AllowEmptyStrings. AuditDate stays DateTime.MinValue until it is set.
		/// </summary>
		public AuditLog()
		{
			AuditId = Guid.NewGuid();
			TransactionId = "";
			Description = "Details not recorded";
		}

		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Audit ID")]
		public Guid AuditId { get; set; }
		
		[MaxLength(500)]
		[StringLength(500)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Entity type")]
		public string EntityType { get; set; }
		
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Audit data")]
		public string AuditData { get; set; }
		
		[Required]
		[Display(Name = "Audit date")]
		public DateTime AuditDate { get; set; }
		
		[MaxLength(100)]
		[StringLength(100)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "User data")]
		public string UserData { get; set; }
		
		[MaxLength(100)]
		[StringLength(100)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Table pk")]
		public string TablePK { get; set; }
		
		[MaxLength(500)]
		[StringLength(500)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Transaction ID")]
		public string TransactionId { get; set; }
		
		[MaxLength(500)]
		[StringLength(500)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Description")]
		public string Description { get; set; }
  }
}
