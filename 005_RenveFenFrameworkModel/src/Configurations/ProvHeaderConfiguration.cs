/*
 * Maps ProvHeader, the parent row that the column and line-mode tables point at through
 * ProvHeaderID. Each header belongs to one provision tax period and carries a sequence, an
 * optional end date and group, an estimated tax payable amount and a calculation state. The unique
 * index on ProvTaxPeriodID and Sequence keeps each sequence number once per tax period.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Configurations
{
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.ModelConfiguration;
	using Entities;
    
    
    // tbl_ProvHeader
    public class ProvHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.ProvHeader>
    {
        public ProvHeaderConfiguration() : this("dbo")
        {
        }
    
        public ProvHeaderConfiguration(string schema)
        {
            ToTable("tbl_ProvHeader", schema);
			HasKey(x => x.ProvHeaderID);			
			Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			Property(x => x.ProvTaxPeriodID).HasColumnName("ProvTaxPeriodID").HasColumnType("int").IsRequired();
			Property(x => x.TaxPeriodEndDate).HasColumnName("TaxPeriodEndDate").HasColumnType("datetime").IsOptional();
			Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
			Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsOptional();
			// Uses the same 28,9 decimal layout as the column values: up to 19 integer digits and
			// 9 decimal places.
			Property(x => x.EstimatedTaxPayable).HasColumnName("EstimatedTaxPayable").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
			Property(x => x.CalculationStateID).HasColumnName("CalculationStateID").HasColumnType("int").IsRequired();

			// Foreign keys
			HasRequired(a => a.CalculationState).WithMany().HasForeignKey(c => c.CalculationStateID).WillCascadeOnDelete(false); // FK_tbl_ProvHeader_tbl_CalculationState
			// The CalculationState link above uses WithMany() with no collection, so a state has
			// no navigation back to its headers, while ProvTaxPeriod lists its headers in
			// ProvHeader.
			HasRequired(a => a.ProvTaxPeriod).WithMany(b => b.ProvHeader).HasForeignKey(c => c.ProvTaxPeriodID).WillCascadeOnDelete(false); // FK_tbl_ProvHeader_tbl_ProvTaxPeriod
			
			// Indexes
			HasIndex(x => new { x.ProvTaxPeriodID, x.Sequence }).HasName("IX_tbl_ProvHeader").IsUnique();
        }
    }

}
