/*
 * Maps DataImportMappedColumn onto tbl_DataImportMappedColumn, one row per column of an import map
 * definition. Each row records the column name, whether it is a key column, the spreadsheet column
 * it maps to and whether it is imported. The required link to its definition does not cascade, so
 * a definition that still has column rows cannot be deleted.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DataImportMappedColumn
    public class DataImportMappedColumnConfiguration : EntityTypeConfiguration<DataImportMappedColumn>
    {
        public DataImportMappedColumnConfiguration()
            : this("dbo")
        {
        }
    
        public DataImportMappedColumnConfiguration(string schema)
        {
            ToTable("tbl_DataImportMappedColumn", schema);
            HasKey(x => x.Id );
    
            this.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // DefinitionID is the foreign key to DataImportMapDefinition.Id, bound below to the
            // DataImportMapDefinition navigation.
            this.Property(x => x.DefinitionID).HasColumnName("DefinitionID").HasColumnType("int").IsRequired();
            this.Property(x => x.ColumnName).HasColumnName("ColumnName").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(50);
            // Defaults to 0 in the database; nothing here limits how many columns of one
            // definition may be flagged as key columns.
            this.Property(x => x.IsPrimaryKeyColumn).HasColumnName("IsPrimaryKeyColumn").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            // Null when the column is not mapped to any spreadsheet column.
            this.Property(x => x.MapsToSpreadSheetColumn).HasColumnName("MapsToSpreadSheetColumn").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(50);
            this.Property(x => x.DoImport).HasColumnName("DoImport").HasColumnType("bit").IsRequired();
    
            // Foreign keys
            this.HasRequired(a => a.DataImportMapDefinition).WithMany(b => b.DataImportMappedColumn).HasForeignKey(c => c.DefinitionID).WillCascadeOnDelete(false);
        }
    }

}
