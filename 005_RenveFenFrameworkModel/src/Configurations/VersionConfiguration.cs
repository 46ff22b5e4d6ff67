/*
 * Maps the Version entity to tbl_Version with an identity key and date and active columns, and
 * declares no relationships or indexes. The entity is named by its full namespace because the
 * using System directive also brings System.Version into scope.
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

    // Version
    public class VersionConfiguration : EntityTypeConfiguration<RenveFen.Framework.Model.Entities.Version>
    {
        public VersionConfiguration()
            : this("dbo")
        {
        }
 
        public VersionConfiguration(string schema)
        {
            ToTable("tbl_Version", schema);
            HasKey(x => x.VersionID);

            // Scale 0 keeps no fractional digits, so the column holds whole numbers of up to 18
            // digits.
            Property(x => x.VersionNumber).HasColumnName(@"VersionNumber").HasColumnType("decimal").IsRequired().HasPrecision(18,0);
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            Property(x => x.VersionID).HasColumnName(@"VersionID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
