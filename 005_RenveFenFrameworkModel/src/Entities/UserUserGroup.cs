/*
 * Joins a user to a user group through two required integer IDs, each with its own navigation
 * property, and sets creation data and Active in the constructor.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
		public class UserUserGroup : ModifiedFieldsWithActiveBaseObject
		{
			public UserUserGroup()
			{
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;
			}
			/// <summary>
			/// Its own surrogate key, so nothing in this class stops the same UserID and
			/// UserGroupID pair appearing twice.
			/// </summary>
			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="User user group ID")]
			public int UserUserGroupID { get; set; }

			[Required]
			[Display(Name="User ID")]
			public int UserID { get; set; }

			[Required]
			[Display(Name="User group ID")]
			public int UserGroupID { get; set; }




			public User User_UserID { get; set; } 
			public UserGroup UserGroup { get; set; } 
		}
}
