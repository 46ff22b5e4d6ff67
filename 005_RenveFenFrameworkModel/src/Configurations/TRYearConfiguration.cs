/*
 * Maps the TRYear entity to the tbl_TRYear table through Entity Framework 6 code-first fluent
 * configuration. It declares column names, SQL types and nullability, two required relationships
 * and a unique index. It builds on ModifiedFieldsWithActiveBaseObjectConfiguration, so whatever
 * that base maps is applied alongside these settings. The parameterless constructor fixes the
 * schema to dbo, while the other lets a caller choose it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // TRYear
    public class TRYearConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRYear>
    {
        /// <summary>
        /// Chains to the schema constructor so both ways of building the configuration apply the
        /// same mappings.
        /// </summary>
        public TRYearConfiguration()
            : this("dbo")
        {
        }
 
        public TRYearConfiguration(string schema)
        {
            ToTable("tbl_TRYear", schema);
            HasKey(x => x.TRYearID);

            Property(x => x.TRYearID).HasColumnName(@"TRYearID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.StartDate).HasColumnName(@"StartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.EndDate).HasColumnName(@"EndDate").HasColumnType("datetime").IsRequired();
            // Precision 28 and scale 9 leave 19 digits before the point and 9 after, so a rate of
            // 0.175 is held as 0.175000000.
            Property(x => x.TaxRate).HasColumnName(@"TaxRate").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.CalculationStateID).HasColumnName(@"CalculationStateID").HasColumnType("int").IsRequired();
            Property(x => x.ForceRecalculate).HasColumnName(@"ForceRecalculate").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.DateApproved).HasColumnName(@"DateApproved").HasColumnType("datetime").IsOptional();
            Property(x => x.IsProvisional).HasColumnName(@"IsProvisional").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // Foreign keys
            HasRequired(a => a.CalculationState).WithMany().HasForeignKey(c => c.CalculationStateID).WillCascadeOnDelete(false);
            // Cascade delete is off for both links, so the database rejects deleting a company or
            // calculation state that a year still references.
            HasRequired(a => a.Company).WithMany(b => b.TRYear).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);

            // Active is part of the unique key, so a company may reuse a description only if the
            // rows differ in Active; two rows alike in all three columns fail on save.
            HasIndex(x => new { x.CompanyID, x.Description, x.Active }).HasName("IX_tbl_TRYear_Unique").IsUnique();
        }
    }
}
