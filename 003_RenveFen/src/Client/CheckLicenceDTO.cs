/*
 * Asks the server for licence details and returns false after warning the user when the "RenveFen
 * User" allocation is overdrawn, otherwise true.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Logic.Licencing;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client
{
    public class CheckLicenceDTO
    {
        public bool CheckLicenceCount()
        {
            var licenceInfo = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicenceDetail");
            foreach (var item in licenceInfo.LicenceCounts)
            {
                // Only entries named exactly "RenveFen User" are checked.
                if (item.Name!="RenveFen User") continue;
                // Only a negative count fails, so zero available still passes.
                if (item.AvailableLicenceCount < 0)
                {
                    XtraMessageBox.Show("The available licence allocation for RenveFen users has been exceeded." +
                                        "\nPlease contact your User Admin to resolve this issue.",
                        "Licence Information", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }

            // Also reached when no matching entry exists.
            return true;
        }
        static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CheckLicenceDTO));
    }
}
