// Stand-in for the DevExpress WinForms library (DevExpress.Utils tooltip enums), written from the project's callers.
namespace DevExpress.Utils
{
    public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }
}
