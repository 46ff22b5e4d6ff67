/*
 * Maps DataImportMapDefinition onto tbl_DataImportMapDefinition. Each definition is named, belongs
 * to one integration definition, and records its data source type, an optional binary payload,
 * last import details, a map version and settings text. DataImportMappedColumn rows refer back to
 * it through DefinitionID.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class DataImportMapDefinitionConfiguration : EntityTypeConfiguration<DataImportMapDefinition>
    {
        public DataImportMapDefinitionConfiguration() : this("dbo")
        {
        }

        public DataImportMapDefinitionConfiguration(string schema)
        {
            ToTable("tbl_DataImportMapDefinition", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // IsUnicode(false) keeps the text columns as varchar, so characters outside the
            // database's code page cannot be stored unchanged. HasMaxLength(50) caps the name at
            // 50 characters.
            Property(x => x.Name).HasColumnName("Name").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(50);
            Property(x => x.IntegrationDefinitionID).HasColumnName("IntegrationDefinitionID").HasColumnType("int").IsRequired();
            Property(x => x.DataSourceType).HasColumnName("DataSourceType").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            // varbinary(max) marked optional lets a definition exist with no stored binary data.
            Property(x => x.DataTableBytes).HasColumnName("DataTableBytes").HasColumnType("varbinary(max)").IsOptional();
            // Unlike the audit dates in the other tables, this column is datetime2, which accepts
            // DateTime.MinValue where the datetime type rejects it.
            Property(x => x.LastImportDate).HasColumnName("LastImportDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.LastImportRunBy).HasColumnName("LastImportRunBy").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.TaxPeriod).HasColumnName("TaxPeriod").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(50);
            Property(x => x.MapVersion).HasColumnName("MapVersion").HasColumnType("int").IsRequired();
            Property(x => x.Settings).HasColumnName("Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);

            // Foreign keys
            HasRequired(a => a.IntegrationDefinition).WithMany(b => b.DataImportMapDefinition).HasForeignKey(c => c.IntegrationDefinitionID).WillCascadeOnDelete(false); // FK_DataImportMapDefinition_IntegrationDefinition
        }
    }

}
