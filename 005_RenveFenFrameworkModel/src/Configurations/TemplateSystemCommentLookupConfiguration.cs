/*
 * Maps TemplateSystemCommentLookup onto tbl_TemplateSystemCommentLookup in the dbo schema unless
 * told otherwise. It derives straight from Entity Framework's EntityTypeConfiguration, not from
 * the base the template tables use, so nothing that base configures applies here. Apart from the
 * identity key, every column is nullable, and there are no relations or indexes.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class TemplateSystemCommentLookupConfiguration : global::System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TemplateSystemCommentLookup>
    {
        public TemplateSystemCommentLookupConfiguration()
            : this("dbo")
        {
        }
    
        public TemplateSystemCommentLookupConfiguration(string schema)
        {
            ToTable("tbl_TemplateSystemCommentLookup", schema);
            HasKey(x => x.ID);
            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(global::System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.ScreenCode).HasColumnName(@"ScreenCode").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            Property(x => x.Details).HasColumnName(@"Details").HasColumnType("nvarchar(max)").IsOptional();
            // ColumnKey is an int here, whereas the simple info lookup stores its ColumnKey as
            // nvarchar(max).
            Property(x => x.ColumnKey).HasColumnName(@"ColumnKey").HasColumnType("int").IsOptional();
        }
    }

}
