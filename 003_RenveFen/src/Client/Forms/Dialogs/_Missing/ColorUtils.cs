using System.Drawing;

namespace RenveFen.Client.Helpers
{
    /// <summary>Colours the client paints with outside the skin.</summary>
    public static class ColorUtils
    {
        /// <summary>The light grey of the flat bars, used to mark cells the user picks a value in.</summary>
        public static readonly Color FlatBarBackColor = Color.FromArgb(240, 240, 240);
    }
}
