// Stand-in for the DevExpress WinForms library (DevExpress.Utils.Svg), written from the project's callers.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

namespace DevExpress.Utils.Svg
{
    /// <summary>
    /// An SVG picture kept as its source bytes. Resource files deserialize it (ISerializable with a "Data" byte array);
    /// the stand-in has no SVG renderer, so Render draws a neutral placeholder of the requested size.
    /// </summary>
    [Serializable]
    public class SvgImage : ISerializable
    {
        public SvgImage() { Data = new byte[0]; }
        public SvgImage(Stream stream) { using (var ms = new MemoryStream()) { stream.CopyTo(ms); Data = ms.ToArray(); } }
        protected SvgImage(SerializationInfo info, StreamingContext context)
        {
            try { Data = (byte[])info.GetValue("Data", typeof(byte[])); } catch (SerializationException) { Data = new byte[0]; }
        }
        public byte[] Data { get; }
        public double Width { get; set; } = 16;
        public double Height { get; set; } = 16;
        public static SvgImage FromFile(string path) { using (var s = File.OpenRead(path)) return new SvgImage(s); }
        public static SvgImage FromStream(Stream stream) => new SvgImage(stream);
        public void GetObjectData(SerializationInfo info, StreamingContext context) { info.AddValue("Data", Data); }

        public Image Render(Size size)
        {
            var bmp = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.Transparent); g.DrawRectangle(Pens.Gray, 1, 1, bmp.Width - 3, bmp.Height - 3); }
            return bmp;
        }
        public static implicit operator SvgImage(byte[] data) => data == null ? null : new SvgImage(new MemoryStream(data));
    }
}
