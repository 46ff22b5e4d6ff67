/*
 * Shows a modal error box telling the user that a value they entered is not a number.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace RenveFen.Data
{
    public static class feedbackMessages
    {
        public static void FeedbackToUser(string value)
        {
            XtraMessageBox.Show("The figure " + value + " is not number please re-enter it", "Invalid", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
