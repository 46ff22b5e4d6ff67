/*
 * Converts SupportedAuthentication records between the Framework entity type and the DTO type.
 * Each conversion copies the same seven fields into a new object. The single-item and list
 * MapToDto overloads turn entities into DTOs, and MapToDBObj turns a DTO back into an entity.
 * Because each method repeats the field copy, adding a field means changing all three.
 */
using RenveFen.Data.DTO;
using RenveFen.Tracer.Serilog.Adapters;
using System;
using System.Collections.Generic;

namespace RenveFen.Logic.Extensions
{
    public static class SupportedAuthenticationExtensions
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(SupportedAuthenticationExtensions));

        public static SupportedAuthentication MapToDto(this Framework.Model.Entities.SupportedAuthentication dbResult)
        {
            // A null entity is rejected with a NullReferenceException before any field is read.
            if (dbResult == null)
            {
                throw new NullReferenceException();
            }

            var result = new SupportedAuthentication()
            {
                Id = dbResult.Id,
                Audience = dbResult.Audience,
                Authority = dbResult.Authority,
                ClientId = dbResult.ClientId,
                TenantId = dbResult.TenantId,
                RedirectUrl = dbResult.RedirectUrl,
                Active = dbResult.Active
            };

            return result;
        }

        /// <summary>
        /// The field copy is repeated here rather than calling the single-item overload. A null
        /// list throws at the foreach, and a null item throws when item.Id is read. An empty list
        /// returns an empty list, and the output keeps the input order.
        /// </summary>
        public static List<SupportedAuthentication> MapToDto(this List<Framework.Model.Entities.SupportedAuthentication> dbResults)
        {
            var results = new List<SupportedAuthentication>();

            foreach (var item in dbResults)
            {
                var result = new SupportedAuthentication()
                {
                    Id = item.Id,
                    Audience = item.Audience,
                    Authority = item.Authority,
                    ClientId = item.ClientId,
                    TenantId = item.TenantId,
                    RedirectUrl = item.RedirectUrl,
                    Active = item.Active
                };

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// There is no null check here, so a null DTO throws when data.Id is read. The result is a
        /// new entity instance that no context is tracking yet.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.SupportedAuthentication MapToDBObj(this SupportedAuthentication data)
        {
            RenveFen.Framework.Model.Entities.SupportedAuthentication result = new RenveFen.Framework.Model.Entities.SupportedAuthentication()
            {
                Id = data.Id,
                Audience = data.Audience,
                Authority = data.Authority,
                ClientId = data.ClientId,
                TenantId = data.TenantId,
                RedirectUrl = data.RedirectUrl,
                Active = data.Active
            };
            return result;
        }
    }
}
