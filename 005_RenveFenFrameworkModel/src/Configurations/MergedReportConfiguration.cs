/*
 * Maps the merged report entity to tbl_MergedReport. A row holds an identity key and its owning
 * company. It also holds the calculation it belongs to: a type code, an id, and an optional
 * worksheet row and version. The remaining columns are the required original file bytes, text
 * columns for selected columns, column types, designators and selected rows, and a key column
 * number. The parameterless constructor uses the "dbo" schema, and the single company relation
 * does not cascade on delete. Three indexes serve calculation lookups and company lookups, and one
 * enforces uniqueness.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
  public class MergedReportConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<MergedReport>
  {
    public MergedReportConfiguration()
        : this("dbo")
    {
    }

    public MergedReportConfiguration(string schema)
    {
      ToTable("tbl_MergedReport", schema);
      HasKey(x => x.MergedReportID);

      // With Identity, SQL Server assigns the key on insert, and any value set on a new entity is
      // replaced by the generated one.
      Property(x => x.MergedReportID)
          .HasColumnName("MergedReportID")
          .HasColumnType("int")
          .IsRequired()
          .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
      Property(x => x.CompanyID)
          .HasColumnName("CompanyID")
          .HasColumnType("int")
          .IsRequired();
      // The calculation type code is limited to 10 characters, and "TP" is passed to
      // HasStringDefaultSqlValue as its SQL default.
      Property(x => x.CalculationType)
          .HasColumnName("CalculationType")
          .HasColumnType("nvarchar")
          .IsRequired()
          .HasMaxLength(10)
          .HasStringDefaultSqlValue("TP");
      Property(x => x.CalculationID)
          .HasColumnName("CalculationID")
          .HasColumnType("int")
          .IsRequired();
      // WorksheetRow and Version are nullable, and both belong to the unique index below.
      Property(x => x.WorksheetRow)
          .HasColumnName("WorksheetRow")
          .HasColumnType("int")
          .IsOptional();
      Property(x => x.Version)
          .HasColumnName("Version")
          .HasColumnType("int")
          .IsOptional();
      // varbinary(max) stores the whole original file in the row. The column is required, so an
      // insert without file bytes fails.
      Property(x => x.OriginalFile)
          .HasColumnName("OriginalFile")
          .HasColumnType("varbinary(max)")
          .IsRequired();
      Property(x => x.SelectedColumns)
          .HasColumnName("SelectedColumns")
          .HasColumnType("nvarchar")
          .IsRequired()
          .HasMaxLength(200);
      Property(x => x.ColumnTypes)
          .HasColumnName("ColumnTypes")
          .HasColumnType("nvarchar")
          .IsRequired()
          .HasMaxLength(1000);
      Property(x => x.Designators)
          .HasColumnName("Designators")
          .HasColumnType("nvarchar")
          .IsRequired()
          .HasMaxLength(2000)
          .HasEmptyStringDefaultSqlValue();
      // Unlike the other text columns, which are capped at 200, 1000 and 2000 characters,
      // SelectedRows has no length limit.
      Property(x => x.SelectedRows)
          .HasColumnName("SelectedRows")
          .HasColumnType("nvarchar(max)")
          .IsRequired();
      Property(x => x.KeyColumn)
          .HasColumnName("KeyColumn")
          .HasColumnType("int")
          .IsRequired();

      //Table Relations
      HasRequired(a => a.Company)
          .WithMany(b => b.MergedReport)
          .HasForeignKey(c => c.CompanyID)
          .WillCascadeOnDelete(false);

      //Table indexes
      HasIndex(x => new { x.CalculationType, x.CalculationID, x.WorksheetRow })
          .HasName("IX_tbl_MergedReport_CalculationType_CalculationID_WorksheetRow");
      // A separate single-column index on CompanyID supports queries filtered by company alone.
      HasIndex(x => x.CompanyID)
          .HasName("IX_tbl_MergedReport_CompanyID");
      // In SQL Server a unique index treats NULLs as equal. So two rows for company 5, type "TP"
      // and calculation 40 that both leave WorksheetRow and Version null collide, and only one of
      // them can be stored.
      HasIndex(x => new { x.CompanyID, x.CalculationType, x.CalculationID, x.WorksheetRow, x.Version })
          .HasName("IX_tbl_MergedReport_Unique")
          .IsUnique();
    }
  }
}
