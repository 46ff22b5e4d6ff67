/*
 * Stores one user's settings row; the constructor defaults CalculationDisplayMode to "C", both
 * timestamps to local now and Active to true.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
		public class UserSetting : ModifiedFieldsWithActiveBaseObject
		{
			public UserSetting()
			{
				 CalculationDisplayMode = "C";
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;
			}
			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="User setting ID")]
			public int UserSettingID { get; set; }

			[Required]
			[Display(Name="User ID")]
			public int UserID { get; set; }

			[MaxLength(20)]
			[StringLength(20)]
			[Display(Name="Calculation display mode")]
			public string CalculationDisplayMode { get; set; }

			/// <summary>
			/// Nullable, so a settings row can exist with no default group ID.
			/// </summary>
			[Display(Name="Default user group ID")]
			public int? DefaultUserGroupID { get; set; }



			public User User_UserID { get; set; } 
			public UserGroup UserGroup { get; set; } 
		}
}
