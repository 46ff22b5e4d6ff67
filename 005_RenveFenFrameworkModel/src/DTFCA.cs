using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
	/// <summary>
	/// There are no comments for DTFCA in the schema.
	/// </summary>
	public class DTFCA
	{
		/// <summary>
		/// Column: DTFCAID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Key, Required, Display(Name="Dtfcaid"), Column(Order=1)]
		public int DTFCAID { get; set; } // DTFCAID (Primary key)

		/// <summary>
		/// Column: CalcHeaderID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Calc header ID")]
		public int CalcHeaderID { get; set; } // CalcHeaderID

		/// <summary>
		/// Column: CalculationGroupID. Type: <see cref="int"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Calculation group ID")]
		public int CalculationGroupID { get; set; } // CalculationGroupID

		/// <summary>
		/// Column: Value. Type: <see cref="decimal"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Value")]
		public decimal Value { get; set; } // Value

		/// <summary>
		/// Column: VAValue. Type: <see cref="decimal"/>. Nullable: False.
		/// </summary>
		[Required, Display(Name="Vav alue")]
		public decimal VAValue { get; set; } // VAValue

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
		/// Parent CalcHeader pointed by [DTFCA].([CalcHeaderID]) (FK_DTFCA_CalcHeader)
		/// </summary>
		public CalcHeader CalcHeader { get; set; } // FK_DTFCA_CalcHeader

		/// <summary>
		/// Parent CalculationGroup pointed by [DTFCA].([CalculationGroupID]) (FK_DTFCA_CalculationGroup)
		/// </summary>
		public CalculationGroup CalculationGroup { get; set; } // FK_DTFCA_CalculationGroup

		/// <summary>
		/// Parent User pointed by [DTFCA].([CreatedByUserID]) (FK_DTFCA_User)
		/// </summary>
		public User CreatedByUser { get; set; } // FK_DTFCA_User

		/// <summary>
		/// Parent User pointed by [DTFCA].([ModifiedByUserID]) (FK_DTFCA_User1)
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_DTFCA_User1

		/// <summary>
		/// New records start active with a VAValue of zero, and both audit dates are taken from
		/// local time.
		/// </summary>
		public DTFCA()
		{
			// VAValue is a required non-null column; starting it at 0 means a record saved without
			// ever setting it stores zero.
			VAValue = 0M;
			// DateTime.Now is local time, and the two calls read the clock separately, so the two
			// dates may differ slightly.
			DateCreated = System.DateTime.Now;
			DateModified = System.DateTime.Now;
			// Records count as active unless the caller clears this flag before saving.
			Active = true;
		}
	}

}
