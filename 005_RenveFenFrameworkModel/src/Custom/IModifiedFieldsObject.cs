/*
 * Audit contract recording which user, by integer ID, created and last modified an object, and
 * when.
 */
using System;

namespace RenveFen.Framework.Model.Infrastructure
{
    public interface IModifiedFieldsObject
    {
        int CreatedByUserID { get; set; }
        DateTime DateCreated { get; set; }
        int ModifiedByUserID { get; set; }
        DateTime DateModified { get; set; }

    }
}
