/*
 * Maps the Update entity onto tbl_Update directly through EntityTypeConfiguration, with no base
 * configuration, relationships or indexes. It sets each column's SQL type, length and nullability,
 * and maps DateCreated, DateModified and Active itself.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System;
    using System.Data.Entity.ModelConfiguration;

    // Update
    public class UpdateConfiguration : EntityTypeConfiguration<Update>
    {
        public UpdateConfiguration()
            : this("dbo")
        {
        }
 
        public UpdateConfiguration(string schema)
        {
            ToTable("tbl_Update", schema);
            HasKey(x => x.UpdateID);

            // Option None means the database does not assign UpdateID, so the caller must set a
            // value before insert; a value already in use fails as a primary key violation.
            Property(x => x.UpdateID).HasColumnName(@"UpdateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.Version).HasColumnName(@"Version").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.FileName).HasColumnName(@"FileName").HasColumnType("nvarchar").IsRequired().HasMaxLength(2048);
            // The whole file is a required varbinary(max) column, so every materialised Update
            // entity carries its full binary content.
            Property(x => x.UpdateFile).HasColumnName(@"UpdateFile").HasColumnType("varbinary(max)").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
        }
    }
}
