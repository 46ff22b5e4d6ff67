// Stand-in for the DevExpress WinForms library (DevExpress.Utils.DxImageUri), written from the project's callers.
namespace DevExpress.Utils
{
    /// <summary>The name of an image in the image gallery ("Save", "Delete", ...) an item shows; the stand-in has no gallery, so
    /// the name is kept and the item shows no image for it.</summary>
    public class DxImageUri
    {
        public string Uri { get; set; }
        public bool HasImage => false;
        public override string ToString() => Uri ?? string.Empty;
    }
}
