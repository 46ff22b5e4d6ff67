/*
 * Configures how Entity Framework 6 maps the ProvHeader entity to the tbl_ProvHeader table in a
 * given schema, dbo by default. It sets the identity key, the column names and SQL types, and
 * which columns may hold NULL. It also declares four required parent links: to a calculation
 * state, a tax period, and the creating and modifying users. The property names used here must
 * match the entity's properties.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	#region ProvHeaderConfiguration

	/// <summary>
	/// Entity Framework Fluent Configuration for [dbo].[tbl_ProvHeader] table/view (auto generated)
	/// </summary>
	public class ProvHeaderConfiguration : EntityTypeConfiguration<ProvHeader>
	{
		/// <summary>
		/// ProvHeaderConfiguration constructor for [dbo].[tbl_ProvHeader] table/view (auto generated)
		/// </summary>
		public ProvHeaderConfiguration() : this("dbo")
		{
		}

		/// <summary>
		/// ProvHeaderConfiguration constructor for [dbo].[tbl_ProvHeader] table/view (auto generated)
		/// </summary>
		/// <param name="schema">The table/view schema</param>
		public ProvHeaderConfiguration(string schema)
		{
			// The schema passed in qualifies the table name, and the parameterless constructor
			// passes dbo.
			ToTable(@"tbl_ProvHeader", schema);
			HasKey(x => x.ProvHeaderID);

			// The database generates this key on insert, and Entity Framework reads it back after
			// saving.
			Property(x => x.ProvHeaderID).HasColumnName(@"ProvHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvTaxPeriodID).HasColumnName(@"ProvTaxPeriodID").HasColumnType("int").IsRequired();
			// TaxPeriodEndDate and GroupID below are the only columns mapped as optional, so only
			// they may be NULL.
			Property(x => x.TaxPeriodEndDate).HasColumnName(@"TaxPeriodEndDate").HasColumnType("datetime").IsOptional();
			Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
			Property(x => x.GroupID).HasColumnName(@"GroupID").HasColumnType("int").IsOptional();
			// decimal(28,9) keeps at most 9 fractional digits and 19 integer digits.
			Property(x => x.EstimatedTaxPayable).HasColumnName(@"EstimatedTaxPayable").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
			Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
			Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
			Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
			Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
			// This required int column is the foreign key of the CalculationState relationship
			// declared below.
			Property(x => x.CalculationStateID).HasColumnName(@"CalculationStateID").HasColumnType("int").IsRequired();


			// Foreign keys
			
			HasRequired(a => a.CalculationState).WithMany(b => b.ProvHeader).HasForeignKey(c => c.CalculationStateID).WillCascadeOnDelete(false); // FK_tbl_ProvHeader_tbl_CalculationState
			HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeader_tbl_User_CreatedByUserId
			HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvHeader_tbl_User_ModifiedByUserId
			// None of the four relationships cascades, so deleting a calculation state, tax period
			// or user does not delete the headers that point to it.
			HasRequired(a => a.ProvTaxPeriod).WithMany(b => b.ProvHeader).HasForeignKey(c => c.ProvTaxPeriodID).WillCascadeOnDelete(false); // FK_tbl_ProvHeader_tbl_ProvTaxPeriod
		}
	}

	#endregion

}
// </auto-generated>
