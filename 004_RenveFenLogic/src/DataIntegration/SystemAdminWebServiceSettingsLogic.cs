/*
 * Reads, saves and deletes web service settings rows through an IRenveFenDbContext. Save treats an
 * ID of 0 as a new row; any other ID updates the row already stored. Delete runs one set-based
 * query from Z.EntityFramework.Plus.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Z.EntityFramework.Plus;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.DataIntegration
{
    public static class SystemAdminWebServiceSettingsLogic
    {
        public static async Task<List<SystemAdminWebServiceSettings>> GetSystemAdminWebServiceSettings(IRenveFenDbContext db)
        {
            var result = await db.SystemAdminWebServiceSettings.ToListAsync();
            return result;
        }


        public static async Task<Boolean> SaveSystemAdminWebServiceSettings(
            IRenveFenDbContext db,
            SystemAdminWebServiceSettings settings
        )
        {
            if (settings.ID == 0)
            {
                db.SystemAdminWebServiceSettings.Add(settings);
            }
            else
            {
                // Single throws when no row has this ID, so saving an unknown nonzero ID fails
                // instead of inserting. Only SettingsJson and URL are copied over; the row's other
                // fields keep their stored values.
                var existingSetting = db.SystemAdminWebServiceSettings.Single(setting => setting.ID == settings.ID);
                existingSetting.SettingsJson = settings.SettingsJson;
                existingSetting.URL = settings.URL;
            }
            // Returns false when no rows were written, for example when the update leaves the
            // stored values unchanged.
            var result = await db.SaveChangesAsync() > 0;

            return result;
        }

        public static async Task<Boolean> DeleteSystemAdminWebServiceSettings(
            IRenveFenDbContext db,
            int systemAdminWebServiceSettingID
        )
        {
            // DeleteFromQueryAsync deletes in the database without loading entities and returns
            // the affected row count, so an unknown ID yields false.
            var result = (await db.SystemAdminWebServiceSettings
                .Where(x => x.ID == systemAdminWebServiceSettingID)
                .DeleteFromQueryAsync()) > 0;
            return result;
        }
    }
}
