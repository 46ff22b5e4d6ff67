/*
 * Maps calculation states onto tbl_CalculationState as an identity key plus a required name of at
 * most 100 characters. A unique index on StateName makes the database reject a second state that
 * has an existing name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
	public class CalculationStateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CalculationState>
	{
		public CalculationStateConfiguration() : this("dbo") { }
		public CalculationStateConfiguration(string schema)
			: base()
		{
			ToTable("tbl_CalculationState", schema);

			HasKey(x => x.CalculationStateID);

			Property(x => x.CalculationStateID).HasColumnName("CalculationStateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.StateName).HasColumnName("StateName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);

			HasIndex(x => x.StateName).HasName("IX_tbl_CalculationState_Unique").IsUnique();
		}
	}
}
