using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{

	/// <summary>
	/// There are no comments for ERHeader in the schema.
	/// </summary>
	public class ERHeader
	{
		/// <summary>
		/// Column: ERHeaderID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Key, Required, Display(Name="Erh eader ID"), Column(Order=1)]
		public int ERHeaderID { get; set; } // ERHeaderID (Primary key)

		/// <summary>
		/// Column: OriginCurrencyID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Origin currency ID")]
		public int OriginCurrencyID { get; set; } // OriginCurrencyID

		/// <summary>
		/// Column: DestinationCurrencyID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Destination currency ID")]
		public int DestinationCurrencyID { get; set; } // DestinationCurrencyID

		/// <summary>
		/// Column: CreatedByUserID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Created by user ID")]
		public int CreatedByUserID { get; set; } // CreatedByUserID

		/// <summary>
		/// Column: DateCreated. Type: <see cref="DateTime"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Date created")]
		public DateTime DateCreated { get; set; } // DateCreated

		/// <summary>
		/// Column: ModifiedByUserID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Modified by user ID")]
		public int ModifiedByUserID { get; set; } // ModifiedByUserID

		/// <summary>
		/// Column: DateModified. Type: <see cref="DateTime"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Date modified")]
		public DateTime DateModified { get; set; } // DateModified

		/// <summary>
		/// Column: Active. Type: <see cref="bool"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Active")]
		public bool Active { get; set; } // Active

		// Reverse navigation

		/// <summary>
		/// Child ERItems where [ERItem].[ERHeaderID] point to this entity (FK_ERItem_ERHeader)
		/// </summary>
		public ICollection<ERItem> ERItem { get; set; } // ERItem.FK_ERItem_ERHeader

		// Foreign keys

		/// <summary>
		/// Parent Currency pointed by [ERHeader].([DestinationCurrencyID]) (FK_ERHeader_Currency)
		/// </summary>
		public Currency DestinationCurrency { get; set; } // FK_ERHeader_Currency

		/// <summary>
		/// Parent Currency pointed by [ERHeader].([OriginCurrencyID]) (FK_ERHeader_Currency1)
		/// </summary>
		public Currency OriginCurrency { get; set; } // FK_ERHeader_Currency1

		/// <summary>
		/// Parent User pointed by [ERHeader].([CreatedByUserID]) (FK_ERHeader_User)
		/// </summary>
		public User CreatedByUser { get; set; } // FK_ERHeader_User

		/// <summary>
		/// Parent User pointed by [ERHeader].([ModifiedByUserID]) (FK_ERHeader_User1)
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_ERHeader_User1

		/// <summary>
		/// New headers start active with an empty item list and both audit dates set to local time.
		/// </summary>
		public ERHeader()
		{
			// The two DateTime.Now calls read the clock separately, so the two dates can differ by
			// a tick.
			DateCreated = System.DateTime.Now;
			DateModified = System.DateTime.Now;
			// Headers count as active unless the caller clears this flag before saving.
			Active = true;
			// The list starts empty and non-null, so code can add items to a new header without a
			// null check.
			ERItem = new List<ERItem>();
		}
	}

}
