/*
 * Maps ProvTaxPeriod to tbl_ProvTaxPeriod using Entity Framework's fluent API. Each period belongs
 * to one ProvTaxYear through a required foreign key. The mapping sets dates, a percentage with
 * nine decimal places, an optional penalty range, two flags with database defaults, and a unique
 * index that keeps periods distinct within a year. The "dbo" default schema and the final
 * InitializeRemainingCoreFields call follow the same pattern as the other configurations derived
 * from the same base.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;


namespace RenveFen.Framework.Model.Configurations
{
    public class ProvTaxPeriodConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvTaxPeriod>
    {
        public ProvTaxPeriodConfiguration() : this("dbo")
        {
        }

        public ProvTaxPeriodConfiguration(string schema)
        {
            ToTable("tbl_ProvTaxPeriod", schema);
            HasKey(x => x.ProvTaxPeriodID);

            // The identity key is an int here, while line modes use a bigint key.
            Property(x => x.ProvTaxPeriodID)
                .HasColumnName("ProvTaxPeriodID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvTaxYearID)
                .HasColumnName("ProvTaxYearID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(300);
            Property(x => x.StartDate)
                .HasColumnName("StartDate")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.PaymentDate)
                .HasColumnName("PaymentDate")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.DisplayDate)
                .HasColumnName("DisplayDate")
                .HasColumnType("datetime")
                .IsRequired();
            // decimal(28,9) allows 19 digits before the point and 9 after, so 12.5 is stored as
            // 12.500000000.
            Property(x => x.Percentage)
                .HasColumnName("Percentage")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);
            // A default of "0" means the flag is false when an insert leaves the column out.
            Property(x => x.HasUnderestimatePenalty)
                .HasColumnName("HasUnderestimatePenalty")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue("0");
            // PenaltyRange is the only nullable value column and has the same scale as Percentage.
            Property(x => x.PenaltyRange)
                .HasColumnName("PenaltyRange")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            Property(x => x.ForceRecalculate)
                .HasColumnName("ForceRecalculate")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue("0");

            // With cascade delete off, removing a tax year does not delete its periods.
            HasRequired(a => a.ProvTaxYear).WithMany(b => b.ProvTaxPeriod).HasForeignKey(c => c.ProvTaxYearID).WillCascadeOnDelete(false);
            // No two periods of the same tax year can share both a start date and a payment date.
            // Two periods with the same start date are still allowed if their payment dates
            // differ.
            HasIndex(x => new
                        {
                            x.ProvTaxYearID,
                            x.StartDate,
                            x.PaymentDate
                        })
                    .HasName("IX_tbl_ProvTaxPeriod")
                    .IsUnique();
            InitializeRemainingCoreFields();
        }
    }
}
