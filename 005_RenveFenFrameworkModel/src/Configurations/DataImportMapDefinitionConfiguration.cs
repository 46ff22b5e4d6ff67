/*
 * Maps DataImportMapDefinition onto tbl_DataImportMapDefinition. Each row is a named import map
 * for one integration definition and stores the data source type, an optional binary payload,
 * details of the last import run, a map version and a settings string. DataImportMappedColumn rows
 * refer back to a definition through their DefinitionID.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;


    // DataImportMapDefinition
    public class DataImportMapDefinitionConfiguration : EntityTypeConfiguration<DataImportMapDefinition>
    {
        public DataImportMapDefinitionConfiguration()
            : this("dbo")
        {
        }
    
        public DataImportMapDefinitionConfiguration(string schema)
        {
            ToTable("tbl_DataImportMapDefinition", schema);
            HasKey(x => x.Id );
    
            this.Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // IsUnicode(false) matches the varchar column type, so EF sends non-Unicode
            // parameters; names are limited to 50 characters.
            this.Property(x => x.Name).HasColumnName("Name").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(50);
            this.Property(x => x.IntegrationDefinitionID).HasColumnName("IntegrationDefinitionID").HasColumnType("int").IsRequired();
            this.Property(x => x.DataSourceType).HasColumnName("DataSourceType").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            // varbinary(max) has no length limit and is optional, so it is null when no bytes are
            // stored; the whole array is loaded with the entity.
            this.Property(x => x.DataTableBytes).HasColumnName("DataTableBytes").HasColumnType("varbinary(max)").IsOptional();
            // datetime2 accepts DateTime.MinValue, which the older datetime type rejects because
            // its range starts in 1753.
            this.Property(x => x.LastImportDate).HasColumnName("LastImportDate").HasColumnType("datetime2").IsRequired();
            this.Property(x => x.LastImportRunBy).HasColumnName("LastImportRunBy").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            // The tax period is stored here as optional text of up to 50 characters, not as a
            // foreign key to a tax period row.
            this.Property(x => x.TaxPeriod).HasColumnName("TaxPeriod").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(50);
            this.Property(x => x.MapVersion).HasColumnName("MapVersion").HasColumnType("int").IsRequired();
            // Settings is required, so null is rejected, but an empty string is accepted.
            this.Property(x => x.Settings).HasColumnName("Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);
    
            // Foreign keys
            this.HasRequired(a => a.IntegrationDefinition).WithMany(b => b.DataImportMapDefinition).HasForeignKey(c => c.IntegrationDefinitionID).WillCascadeOnDelete(false);
        }
    }

}
