using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// The bulk save for code that holds the context as <see cref="IRenveFenDbContext"/>: a real
    /// context goes through the DbContext bulk save (Z.EntityFramework.Extensions stand-in), any
    /// other implementation saves the usual way.
    /// </summary>
    public static class RenveFenDbContextBulkExtensions
    {
        public static Task<int> BulkSaveChangesAsync(this IRenveFenDbContext db, CancellationToken cancellationToken)
        {
            return db is DbContext context
                ? context.BulkSaveChangesAsync(cancellationToken)
                : db.SaveChangesAsync(cancellationToken);
        }
    }
}
