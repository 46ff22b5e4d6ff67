/*
 * Stores two global settings through the database context: a maintenance-mode flag kept as a
 * "Yes"/"No" reference code value, and proxy details saved on a user record. The maintenance flag
 * is written only when it differs from the requested state. Proxy updates first take a lock, log
 * the change, save, and then release a once-off lock.
 */
using RenveFen.Framework.Model;
using System;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Text;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using System.Runtime.ExceptionServices;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic.Calculations.Global {
  public static partial class GlobalLogic {

    #region SetMaintenanceMode

    public static async Task SetMaintenanceMode(IRenveFenDbContext db, Boolean maintenanceMode) {

      try {

        ReferenceCode referenceCode = await (FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "Maintenance Mode"));

        // Any stored value other than "Yes" or "No" falls to default and is overwritten, so stored
        // "Yes" with false requested becomes "No".
        switch(referenceCode.Value) {

          case "Yes" : {

            if (maintenanceMode)
              break;
            goto default;
          }

          case "No" : {

            if (!maintenanceMode)
              break;
            goto default;
          }

          default: {

            referenceCode = DatabaseSelector.TrackReferenceCode(db, referenceCode.ReferenceCodeID);
            referenceCode.Value = maintenanceMode ? "Yes" : "No";
            await db.SaveChangesAsync();
            break; // default
          }
        }

      } catch(Exception ex) {
        throw;

      } finally {

      }

    }

    #endregion

    #region SetProxyInformation

    public static async Task<bool> SetProxyInformation(IRenveFenDbContext db, ProxyInfo proxyInfo, LockInfo lockInfo) {

      bool returnValue = false;

      try {

        // The lock is taken outside the inner try, so if this throws, the once-off lock removal
        // below does not run.
        await AccessLogic.GetLockOrFail(db, lockInfo);

        try {

          User user = DatabaseSelector.TrackUser(db, lockInfo.UserID);

          // The inner finally still runs on this early return.
          if (user == null)
            return false;

          // The settings form one tab-separated string: address, domain, user name, password.
          StringBuilder sb = new StringBuilder(proxyInfo.Address);

          sb.AppendFormat("\t{0}", proxyInfo.Domain);
          sb.AppendFormat("\t{0}", proxyInfo.UserName);
          sb.AppendFormat("\t{0}", proxyInfo.Password);

          LogLogic.LogChange<User>(db.TransactionID, user.UserID, lockInfo.UserID, user, changedUser => {
            changedUser.ProxySettings = sb.ToString();
          });
          
          await db.SaveChangesAsync();
          returnValue = true;

        } catch(Exception ex) {
          throw;

        } finally {

          // This runs after a save, an early return or an exception.
          if (lockInfo.OnceOff) {
            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
          }
        }

        return returnValue;

      } catch(Exception ex) {
        throw;

      } finally {

      }

    }
    #endregion
  }
}
