/*
 * Converts a framework user entity into the data-layer User object through an extension method.
 */
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using User = RenveFen.Data.User;

namespace RenveFen.Logic
{
    public static class UserExtensions
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(UserExtensions));

        #region Data transfer methods

        /// <summary>
        /// Each listed field is copied one-to-one, with UserID becoming ID; fields not listed keep
        /// their defaults. A null user throws NullReferenceException.
        /// </summary>
        public static User MapToUserDto(this RenveFen.Framework.Model.Entities.User user)
        {
            return new User
            {
                UserName = user.UserName,
                AdditionalData = user.AdditionalData,
                DateModified = user.DateModified,
                DateCreated = user.DateCreated,
                CreatedByUserID = user.CreatedByUserID,
                FirstName = user.FirstName,
                LastName = user.LastName,
                ID = user.UserID,
                ModifiedByUserID = user.ModifiedByUserID
            };
        }

        #endregion

    }
}
