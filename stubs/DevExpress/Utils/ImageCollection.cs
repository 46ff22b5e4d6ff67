// Stand-in for the DevExpress WinForms library (DevExpress.Utils.ImageCollection, SvgImageCollection), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Svg;

namespace DevExpress.Utils
{
    /// <summary>A list of images addressed by index or key, like an ImageList, that keeps the images at their own size.</summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }
        public ImageCollectionImages Images { get; } = new ImageCollectionImages();
        public Size ImageSize { get; set; } = new Size(16, 16);
        /// <summary>
        /// The getter always gives null here, unlike the library, which serializes the images.
        /// Setting it appends the streamer's images, all with null keys.
        /// </summary>
        public ImageCollectionStreamer ImageStream { get => null; set { if (value?.Images == null) return; foreach (var pair in value.Images) Images.Add(pair.Value, pair.Key); } }
        public void AddImage(Image image) => Images.Add(image);
        public void AddImage(Image image, string key) => Images.Add(image, key);
        /// <summary>Puts an image (read from a resource class by the designer) at an index under a key.</summary>
        public void InsertImage(Image image, string key, Type resourceType, int index) => Images.Insert(index, image, key);
        public void BeginInit() { }
        public void EndInit() { }
        public static implicit operator ImageList(ImageCollection collection)
        {
            if (collection == null) return null;
            var list = new ImageList { ImageSize = collection.ImageSize, ColorDepth = ColorDepth.Depth32Bit };
            for (int i = 0; i < collection.Images.Count; i++) list.Images.Add(collection.Images.Keys[i] ?? i.ToString(), collection.Images[i]);
            return list;
        }
    }

    /// <summary>Serialized images of an image collection (as stored by the resource designer).</summary>
    [Serializable]
    public class ImageCollectionStreamer : System.Runtime.Serialization.ISerializable
    {
        public ImageCollectionStreamer() { }
        /// <summary>
        /// Only one image is read, from the Data entry, and any failure is swallowed, leaving the
        /// list empty. The library's streamer restores every image of the collection.
        /// </summary>
        protected ImageCollectionStreamer(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                var data = (byte[])info.GetValue("Data", typeof(byte[]));
                using (var ms = new System.IO.MemoryStream(data)) Images.Add(new KeyValuePair<string, Image>(null, Image.FromStream(ms)));
            }
            catch (Exception) { }
        }
        public List<KeyValuePair<string, Image>> Images { get; } = new List<KeyValuePair<string, Image>>();
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (Images.Count == 0) return;
            using (var ms = new System.IO.MemoryStream()) { Images[0].Value.Save(ms, System.Drawing.Imaging.ImageFormat.Png); info.AddValue("Data", ms.ToArray()); }
        }
    }

    public class ImageCollectionImages : IEnumerable<Image>
    {
        private readonly List<Image> images = new List<Image>();
        public List<string> Keys { get; } = new List<string>();
        public int Count => images.Count;
        public Image this[int index] => index >= 0 && index < images.Count ? images[index] : null;
        public Image this[string key] { get { var i = Keys.IndexOf(key); return i < 0 ? null : images[i]; } }
        public void Add(Image image) => Add(image, null);
        public void Add(Image image, string key) { images.Add(image); Keys.Add(key); }
        public void Insert(int index, Image image, string key) { index = Math.Max(0, Math.Min(index, images.Count)); images.Insert(index, image); Keys.Insert(index, key); }
        public void SetKeyName(int index, string key) { while (Keys.Count <= index) Keys.Add(null); Keys[index] = key; }
        public void Clear() { images.Clear(); Keys.Clear(); }
        public IEnumerator<Image> GetEnumerator() => images.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => images.GetEnumerator();
    }

    /// <summary>Named SVG images; GetImage renders one at the requested size.</summary>
    public class SvgImageCollection : Component, IEnumerable<SvgImage>, ISupportInitialize
    {
        private readonly List<SvgImage> images = new List<SvgImage>();
        private readonly List<string> keys = new List<string>();
        public SvgImageCollection() { }
        public SvgImageCollection(IContainer container) { container?.Add(this); }
        public Size ImageSize { get; set; } = new Size(16, 16);
        public int Count => images.Count;
        public SvgImage this[int index] => index >= 0 && index < images.Count ? images[index] : null;
        public SvgImage this[string key] { get { var i = keys.IndexOf(key); return i < 0 ? null : images[i]; } }
        public void Add(string key, SvgImage image) { keys.Add(key); images.Add(image); }
        public void Add(SvgImage image) => Add(null, image);
        /// <summary>
        /// The resource URI is ignored and an empty SvgImage is stored, where the library loads the
        /// SVG from the resource.
        /// </summary>
        public void Add(string key, string resourceUri) { keys.Add(key); images.Add(new SvgImage()); }
        public Image GetImage(int index) => this[index]?.Render(ImageSize);
        public Image GetImage(int index, Size size) => this[index]?.Render(size);
        public Image GetImage(string key) => this[key]?.Render(ImageSize);
        /// <summary>Renders the named image; a name not in the collection gives an empty (transparent) image of the size.</summary>
        public Image GetImage(string key, DevExpress.Utils.Design.ISvgPaletteProvider palette, Size size) => this[key]?.Render(size) ?? new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
        public Image GetImage(int index, DevExpress.Utils.Design.ISvgPaletteProvider palette, Size size) => this[index]?.Render(size);
        public Control ParentControl { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
        public IEnumerator<SvgImage> GetEnumerator() => images.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => images.GetEnumerator();
    }
}
