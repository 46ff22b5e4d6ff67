/*
 * Stores an attachment file with an integer SystemID as the key and a separate string ID of up to
 * 40 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
	public class WorkbookAttachments
	{
		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name="System ID")]
		public int SystemID { get; set; }
    
		[MaxLength(40)]
		[StringLength(40)]
		[Required(AllowEmptyStrings=true)]
		[Display(Name="Id")]
		public string ID { get; set; }
    
		[MaxLength(150)]
		[StringLength(150)]
		[Required(AllowEmptyStrings=true)]
		[Display(Name="File name")]
		public string FileName { get; set; }
    
		[Display(Name="File data")]
		public byte[] FileData { get; set; }
    
		/// <summary>
		/// On a byte array MaxLength caps the binary column at 20 bytes; StringLength is left off
		/// because the value is not text.
		/// </summary>
		[MaxLength(20)]
		[Display(Name="Hash")]
		public byte[] Hash { get; set; }
    
		} 
}
