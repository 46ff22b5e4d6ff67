/*
 * Holds one link between a user and an external authentication provider, with attributes setting
 * the key, the required fields and 255-character limits on both keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Data.Enumerations;

namespace RenveFen.Framework.Model.Entities
{
		public class UserExternalAuthentication
		{
			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="Id")]
			public int Id { get; set; }

			[Required]
			[Display(Name="User ID")]
			public int UserId { get; set; }

			[Required]
			[Display(Name="Authentication provider")]
			public AuthenticationProviders AuthenticationProvider { get; set; }

			[MaxLength(255)]
			[StringLength(255)]
			[Display(Name="Authentication key")]
			public string AuthenticationKey { get; set; }

			/// <summary>
			/// AllowEmptyStrings lets an empty string pass validation while null fails;
			/// AuthenticationKey above has no Required and may be null.
			/// </summary>
			[MaxLength(255)]
			[StringLength(255)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="Alternative authentication key")]
			public string AlternativeAuthenticationKey { get; set; }




			public User User { get; set; } 
		}
}
