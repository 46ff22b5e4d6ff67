/*
 * Maps DataImportMappedColumn onto tbl_DataImportMappedColumn, with one row per column of an
 * import map definition. Each row carries a column name, flags for key columns and for whether to
 * import, and an optional spreadsheet column name.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class DataImportMappedColumnConfiguration : EntityTypeConfiguration<DataImportMappedColumn>
    {
        public DataImportMappedColumnConfiguration() : this("dbo")
        {
        }

        public DataImportMappedColumnConfiguration(string schema)
        {
            ToTable("tbl_DataImportMappedColumn", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // DefinitionID is the foreign key to DataImportMapDefinition. Deleting a definition
            // does not cascade, so its mapped columns are not removed with it and must be deleted
            // or moved first.
            Property(x => x.DefinitionID).HasColumnName("DefinitionID").HasColumnType("int").IsRequired();
            Property(x => x.ColumnName).HasColumnName("ColumnName").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(50);
            Property(x => x.IsPrimaryKeyColumn).HasColumnName("IsPrimaryKeyColumn").HasColumnType("bit").IsRequired();
            // Optional, so a column may be left without a spreadsheet source.
            Property(x => x.MapsToSpreadSheetColumn).HasColumnName("MapsToSpreadSheetColumn").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(50);
            Property(x => x.DoImport).HasColumnName("DoImport").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.DataImportMapDefinition).WithMany(b => b.DataImportMappedColumn).HasForeignKey(c => c.DefinitionID).WillCascadeOnDelete(false); // FK_DataImportMappedColumn_DataImportMapDefinition
        }
    }

}
