using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Defines the configurations for BaseObject derived entities. This configuration also includes the BaseObject configuration in addition to the configuration defined in this class.
    /// </summary>
    public abstract class ModifiedFieldsWithActiveBaseObjectConfiguration<T> : ModifiedFieldsBaseObjectConfiguration<T> where T : Entities.ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModifiedFieldsWithActiveBaseObjectConfiguration{T}"/> class.
        /// </summary>
        protected ModifiedFieldsWithActiveBaseObjectConfiguration() : base()
        {
            // Property configurations
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
        }

        /// <summary>
        /// Maps the core column that is not one of the modified fields, Active, once more after a
        /// derived configuration has mapped its own columns, so the shared mapping is what stands.
        /// </summary>
        protected void InitializeRemainingCoreFields()
        {
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
        }
    }
}
