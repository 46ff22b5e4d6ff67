/*
 * Maps Workbook to tbl_Workbook with the fluent API. It sets column names and SQL types for every
 * scalar property, a database-generated key, and three required foreign keys, all with cascade
 * delete off. Where the fluent settings and the entity's data annotations describe the same facet,
 * the fluent settings take precedence. The parameterless constructor supplies the dbo schema. The
 * mapping takes effect only once this class is added to a DbModelBuilder's configurations.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Model;

namespace RenveFen.Framework.Model
{
    public class WorkbookConfiguration : EntityTypeConfiguration<Workbook>
    {
        public WorkbookConfiguration()
            : this("dbo")
        {

        }

        public WorkbookConfiguration(String schema)
        {
            ToTable("tbl_Workbook", schema);
            HasKey(x => x.WorkbookID);
            // Identity key: WorkbookID stays 0 on a new Workbook until SaveChanges returns the
            // value the database assigned.
            Property(x => x.WorkbookID)
                .HasColumnName("WorkbookID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.CompanyID)
                .HasColumnName("CompanyID")
                .HasColumnType("int")
                .IsRequired();
            
            // IsRequired makes the column NOT NULL, but an empty string can still be stored. The
            // constructor default "TP" uses two of the ten allowed characters.
            Property(x => x.CalculationType)
                .HasColumnName("CalculationType")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(10);

            Property(x => x.CalculationID)
                .HasColumnName("CalculationID")
                .HasColumnType("int")
                .IsRequired();

            // varbinary(max) NOT NULL: a workbook cannot be saved with OriginalFile left null.
            Property(x => x.OriginalFile)
                .HasColumnName("OriginalFile")
                .HasColumnType("varbinary(max)")
                .IsRequired();

            Property(x => x.CreatedByUserID)
                .HasColumnName("CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();

            // SQL Server datetime rounds to about 3 ms, so a DateTime.Now value read back may not
            // equal the value written.
            Property(x => x.DateCreated)
                .HasColumnName("DateCreated")
                .HasColumnType("datetime")
                .IsRequired();

            Property(x => x.ModifiedByUserID)
                .HasColumnName("ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.DateModified)
                .HasColumnName("DateModified")
                .HasColumnType("datetime")
                .IsRequired();

            Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .IsRequired();

            // Foreign keys

            HasRequired(a => a.Company)
                .WithMany(b => b.Workbook)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);

            // Both this link and the next target User, and each is paired with its own inverse
            // collection. EF cannot tell two relationships to the same type apart by convention.
            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.Workbook_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);

            // Cascade stays off on all three links. With it on, two foreign keys from this table
            // to User would form multiple cascade paths, which SQL Server rejects. Deleting a
            // company or user that a workbook still references fails instead of removing the
            // workbook.
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.Workbook_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);

        }
    }
}
