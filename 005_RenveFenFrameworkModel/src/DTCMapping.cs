using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
	/// <summary>
	/// There are no comments for DTCMapping in the schema.
	/// </summary>
	public class DTCMapping
	{
		/// <summary>
		/// Column: DTCMappingID. Type: <see cref="long"/>. Nullable: False.
		/// </summary>
		[Key, Required, Display(Name="Dtcm apping ID"), Column(Order=1)]
		public long DTCMappingID { get; set; } // DTCMappingID (Primary key)

		/// <summary>
		/// Column: CalcHeaderID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Calc header ID")]
		public int CalcHeaderID { get; set; } // CalcHeaderID

		/// <summary>
		/// Column: DTCItemID. Type: <see cref="long"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Dtci tem ID")]
		public long DTCItemID { get; set; } // DTCItemID

		/// <summary>
		/// Column: CTCItemID. Type: <see cref="long"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Ctci tem ID")]
		public long CTCItemID { get; set; } // CTCItemID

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

		// Foreign keys

		/// <summary>
		/// Parent CalcHeader pointed by [DTCMapping].([CalcHeaderID]) (FK_DTCMapping_CalcHeader)
		/// </summary>
		public CalcHeader CalcHeader { get; set; } // FK_DTCMapping_CalcHeader

		/// <summary>
		/// Parent CTCItem pointed by [DTCMapping].([CTCItemID]) (FK_DTCMapping_CTCItem)
		/// </summary>
		public CTCItem CTCItem { get; set; } // FK_DTCMapping_CTCItem

		/// <summary>
		/// Parent DTCItem pointed by [DTCMapping].([DTCItemID]) (FK_DTCMapping_DTCItem)
		/// </summary>
		public DTCItem DTCItem { get; set; } // FK_DTCMapping_DTCItem

		/// <summary>
		/// Parent User pointed by [DTCMapping].([CreatedByUserID]) (FK_DTCMapping_User)
		/// </summary>
		public User CreatedByUser { get; set; } // FK_DTCMapping_User

		/// <summary>
		/// Parent User pointed by [DTCMapping].([ModifiedByUserID]) (FK_DTCMapping_User1)
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_DTCMapping_User1

		/// <summary>
		/// New mappings start active, with both audit dates set to local time when the object is
		/// built.
		/// </summary>
		public DTCMapping()
		{
			// DateTime.Now is local server time, and each of the two calls reads the clock
			// separately, so DateCreated and DateModified can differ slightly.
			DateCreated = System.DateTime.Now;
			// DateModified is only set here; code that edits an existing row has to update it
			// itself.
			DateModified = System.DateTime.Now;
			// Defaulting to active means a new mapping counts as live unless the caller clears
			// this flag before saving.
			Active = true;
		}
	}

}
