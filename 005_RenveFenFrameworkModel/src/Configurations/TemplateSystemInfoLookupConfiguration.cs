/*
 * Maps TemplateSystemInfoLookup onto tbl_TemplateSystemInfoLookup, with an identity int key and
 * two nullable nvarchar(max) text columns. It derives directly from EntityTypeConfiguration and
 * declares no relations or indexes, so its rows stand alone.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class TemplateSystemInfoLookupConfiguration : global::System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TemplateSystemInfoLookup>
    {
        public TemplateSystemInfoLookupConfiguration()
            : this("dbo")
        {
        }
    
        public TemplateSystemInfoLookupConfiguration(string schema)
        {
            ToTable("tbl_TemplateSystemInfoLookup", schema);
            HasKey(x => x.ID);
            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(global::System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.Text).HasColumnName(@"Text").HasColumnType("nvarchar(max)").IsOptional();
            // FlagData is stored as unbounded text, unlike the int Flags column in the simple info
            // lookup.
            Property(x => x.FlagData).HasColumnName(@"FlagData").HasColumnType("nvarchar(max)").IsOptional();
        }
    }

}
