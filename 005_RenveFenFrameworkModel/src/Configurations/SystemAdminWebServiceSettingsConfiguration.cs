/*
 * Maps SystemAdminWebServiceSettings to tbl_SystemAdminWebServiceSettings with an identity int
 * key, a nullable URL of up to 500 characters and nullable JSON text of any length.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// This class derives directly from EntityTypeConfiguration rather than
    /// ModifiedFieldsWithActiveBaseObjectConfiguration, so none of the mappings that base class
    /// adds apply to this table.
    /// </summary>
    public class SystemAdminWebServiceSettingsConfiguration : EntityTypeConfiguration<SystemAdminWebServiceSettings>
    {         
        public SystemAdminWebServiceSettingsConfiguration()
            : this("dbo")
        {
        }
    
        public SystemAdminWebServiceSettingsConfiguration(string schema) 
        {
            this.ToTable("tbl_SystemAdminWebServiceSettings", schema);
            this.HasKey(x => x.ID);

            this.Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.URL).HasColumnName(@"URL").HasColumnType("nvarchar").IsOptional().HasMaxLength(500);
            this.Property(x => x.SettingsJson).HasColumnName(@"SettingsJson").HasColumnType("nvarchar(max)").IsOptional();
        }
    }
}
