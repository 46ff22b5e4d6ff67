// Stand-in for the DevExpress WinForms library. TEMPORARY: DefaultBoolean belongs to stubs/DevExpress.Document
// (requested in /work/tools/needs/devexpress-win-to-doc.txt); this file is removed as soon as that dll has it.
namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}
