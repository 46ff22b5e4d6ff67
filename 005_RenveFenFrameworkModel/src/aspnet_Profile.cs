/*
 * Stores one user's profile data as property names plus string and binary value blobs, mapped to
 * the aspnet_Profile table. As with membership, UserId is both the primary key and the required
 * one-to-zero-or-one link to aspnet_Users, so each user has at most one profile row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class aspnet_Profile
    {
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name="User ID")]
        public System.Guid UserId { get; set; }

        [MaxLength]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Property names")]
        public string PropertyNames { get; set; }

        [MaxLength]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Property values string")]
        public string PropertyValuesString { get; set; }

        /// <summary>
        /// The limit is int.MaxValue bytes, about 2 GB. Required rejects a null array, but an empty
        /// array passes validation.
        /// </summary>
        [MaxLength(2147483647)]
        [Required]
        [Display(Name="Property values binary")]
        public byte[] PropertyValuesBinary { get; set; }

        [Required]
        [Display(Name="Last updated date")]
        public System.DateTime LastUpdatedDate { get; set; }

        public aspnet_Users aspnet_Users { get; set; }
    }
}

#pragma warning disable 1591    // Ignore "Missing XML Comment" warning

namespace RenveFen.Framework.Model
{
	using System;
	using System.Data.Entity;
	using System.Data.Entity.ModelConfiguration;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;

    // aspnet_Profile
    public class aspnet_ProfileConfiguration : EntityTypeConfiguration<aspnet_Profile>
    {
        public aspnet_ProfileConfiguration()
            : this("dbo")
        {
        }

        public aspnet_ProfileConfiguration(string schema)
        {
            ToTable("aspnet_Profile", schema);
            HasKey(x => x.UserId);

            // The key is not generated, so UserId must already hold the owning user's id when the
            // row is added.
            Property(x => x.UserId).HasColumnName("UserId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.PropertyNames).HasColumnName("PropertyNames").HasColumnType("ntext").IsRequired().IsMaxLength();
            Property(x => x.PropertyValuesString).HasColumnName("PropertyValuesString").HasColumnType("ntext").IsRequired().IsMaxLength();
            Property(x => x.PropertyValuesBinary).HasColumnName("PropertyValuesBinary").HasColumnType("image").IsRequired().HasMaxLength(2147483647);
            Property(x => x.LastUpdatedDate).HasColumnName("LastUpdatedDate").HasColumnType("datetime").IsRequired();

            // Foreign keys
            HasRequired(a => a.aspnet_Users).WithOptional(b => b.aspnet_Profile).WillCascadeOnDelete(false);
        }
    }

}
