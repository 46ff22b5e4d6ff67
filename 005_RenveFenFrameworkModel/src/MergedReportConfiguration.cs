/*
 * Maps MergedReport onto tbl_MergedReport for Entity Framework 6 code-first, in dbo unless another
 * schema is given. The constructor sets a database-generated integer key, a required binary column
 * holding a whole file, several length-capped text columns and two nullable integers. It then
 * links each row to a company and to its creating and modifying users.
 * MergedReportClassifierConfiguration links back to this table through MergedReportID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using System.Data.Entity;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public class MergedReportConfiguration : EntityTypeConfiguration<MergedReport>
    {
        public MergedReportConfiguration() : this("dbo") { }

        public MergedReportConfiguration(string schema) 
        {
            ToTable("tbl_MergedReport", schema);
            HasKey(x => x.MergedReportID);

            // With Identity, SQL Server assigns the key on insert and EF fills the property after
            // SaveChanges. By contrast, the classifier table's Guid key must be set in code.
            Property(x => x.MergedReportID).HasColumnName(@"MergedReportID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationType).HasColumnName(@"CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(10);
            Property(x => x.CalculationID).HasColumnName(@"CalculationID").HasColumnType("int").IsRequired();
            // WorksheetRow and Version are the only columns in this table that may hold NULL.
            Property(x => x.WorksheetRow).HasColumnName(@"WorksheetRow").HasColumnType("int").IsOptional();
            Property(x => x.Version).HasColumnName(@"Version").HasColumnType("int").IsOptional();
            // varbinary(max) keeps the whole file inside the row, so loading a full MergedReport
            // entity also reads the file.
            Property(x => x.OriginalFile).HasColumnName(@"OriginalFile").HasColumnType("varbinary(max)").IsRequired();
            Property(x => x.SelectedColumns).HasColumnName(@"SelectedColumns").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            Property(x => x.ColumnTypes).HasColumnName(@"ColumnTypes").HasColumnType("nvarchar").IsRequired().HasMaxLength(1000);
            Property(x => x.Designators).HasColumnName(@"Designators").HasColumnType("nvarchar").IsRequired().HasMaxLength(2000);
            Property(x => x.SelectedRows).HasColumnName(@"SelectedRows").HasColumnType("nvarchar(max)").IsRequired();
            Property(x => x.KeyColumn).HasColumnName(@"KeyColumn").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.MergedReport).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.MergedReport_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.MergedReport_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
