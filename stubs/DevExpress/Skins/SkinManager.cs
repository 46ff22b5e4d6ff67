// Stand-in for the DevExpress WinForms library (DevExpress.Skins), written from the project's callers.
namespace DevExpress.Skins
{
    /// <summary>Skin registration; the stand-in draws forms with the system look, so the switches are only recorded.</summary>
    public static class SkinManager
    {
        public static bool FormSkinsEnabled { get; private set; }
        public static void EnableFormSkins() => FormSkinsEnabled = true;
        public static void DisableFormSkins() => FormSkinsEnabled = false;
        public static void EnableMdiFormSkins() { }
    }
}
