/*
 * Maps the CalculationStateHistory entity to tbl_CalculationStateHistory, defaulting to the dbo
 * schema, by declaring its columns, a check constraint and its relationships. Each row records a
 * move to a required NewStateID from an optional PreviousStateID by ChangedUserID. Each row
 * belongs to exactly one of four owners: a calc header, a TR year, a prov header or a carbon tax
 * period. The parameterless constructor only forwards "dbo", and the schema constructor does all
 * the mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalculationStateHistoryConfiguration : EntityTypeConfiguration<CalculationStateHistory>
    {
        public CalculationStateHistoryConfiguration()
            : this("dbo")
        {
        }

        public CalculationStateHistoryConfiguration(string schema)
        {
            ToTable("tbl_CalculationStateHistory", schema);
            HasKey(x => x.CalculationStateHistoryID);
            
            // The SQL adds 1 for each of CalcHeaderID, TRYearID, ProvHeaderID and
            // CarbonTaxPeriodId that is not null and requires a total of exactly 1. A row with
            // CalcHeaderID 5 and the other three null sums to 1 and passes. Setting both
            // CalcHeaderID and TRYearID gives 2 and fails, and so does leaving all four null,
            // which is why each of these columns is optional below.
            this.HasCheckConstraint("CHK_CalculationStateHistoryOneForeignKeyPresent", "((((CASE\r\n  WHEN [CalcHeaderID] IS NULL THEN (0)\r\n  ELSE (1)\r\nEND +\r\nCASE\r\n  WHEN [TRYearID] IS NULL THEN (0)\r\n  ELSE (1)\r\nEND) +\r\nCASE\r\n  WHEN [ProvHeaderID] IS NULL THEN (0)\r\n  ELSE (1)\r\nEND) +\r\nCASE\r\n  WHEN [CarbonTaxPeriodId] IS NULL THEN (0)\r\n  ELSE (1)\r\nEND) = (1))");

            // The key is a bigint identity, so the database assigns it on insert.
            Property(x => x.CalculationStateHistoryID).HasColumnName("CalculationStateHistoryID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsOptional();
            Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsOptional();
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsOptional();
            Property(x => x.PreviousStateID).HasColumnName("PreviousStateID").HasColumnType("int").IsOptional();
            Property(x => x.NewStateID).HasColumnName("NewStateID").HasColumnType("int").IsRequired();
            Property(x => x.ChangedUserID).HasColumnName("ChangedUserID").HasColumnType("int").IsRequired();
            // The default expression uses GETUTCDATE(), UTC time, while the carbonx Activity
            // ValidFrom column uses GETDATE().
            Property(x => x.ChangeDateTime).HasColumnName("ChangeDateTime").HasColumnType("datetime").IsRequired().HasDefaultSqlValue("GETUTCDATE()");
            Property(x => x.CarbonTaxPeriodId).HasColumnName("CarbonTaxPeriodId").HasColumnType("int").IsOptional();

            // None of these relationships cascade, so deleting a header, TR year, state or user
            // that still has history rows is refused by the foreign key and does not remove the
            // history.
            HasOptional(a => a.CalcHeader).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            
            // WithMany() has no argument, so the state entity gets no collection of history rows
            // for PreviousState or NewState.
            HasOptional(a => a.PreviousState).WithMany().HasForeignKey(c => c.PreviousStateID).WillCascadeOnDelete(false);
            HasOptional(a => a.ProvHeader).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);
            
            HasOptional(a => a.TRYear).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);
            
            HasRequired(a => a.NewState).WithMany().HasForeignKey(c => c.NewStateID).WillCascadeOnDelete(false);
            HasRequired(a => a.User).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.ChangedUserID).WillCascadeOnDelete(false);
        }
    }
}
