// Stand-in for the DevExpress library (DevExpress.Pdf): loads, edits (pages, AcroForm text fields, widget flags) and saves PDF files through PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;

namespace DevExpress.Pdf
{
    public class PdfDocumentProcessor : IDisposable
    {
        private SharpDocument _doc;
        private byte[] _bytes;

        public PdfDocument Document { get; private set; }
        public PdfDocumentFacade DocumentFacade => new PdfDocumentFacade(this);
        internal SharpDocument Sharp => _doc ?? throw new InvalidOperationException("No document is loaded.");

        public void LoadDocument(string path) => LoadDocument(File.ReadAllBytes(path));

        public void LoadDocument(Stream stream)
        {
            // The whole stream is copied into memory, from its start when it can seek, so the
            // caller may close it afterwards. DevExpress's LoadDocument(Stream) without detaching
            // keeps reading the stream, so there it must stay open while the document is used.
            if (stream.CanSeek) stream.Position = 0;
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            LoadDocument(ms.ToArray());
        }

        public void LoadDocument(byte[] data)
        {
            _bytes = data;
            _doc?.Dispose();
            _doc = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Modify);
            Document = new PdfDocument(this);
        }

        /// <summary>Writes the document; the processor keeps the saved state open for further edits.</summary>
        public void SaveDocument(Stream stream)
        {
            var ms = new MemoryStream();
            Sharp.Save(ms, false);
            byte[] bytes = ms.ToArray();
            stream.Write(bytes, 0, bytes.Length);
            LoadDocument(bytes);
        }

        public void SaveDocument(string path)
        {
            using (var fs = File.Create(path)) SaveDocument(fs);
        }

        /// <summary>The stream a document made with CreateEmptyDocument is written to after each change.</summary>
        private Stream _output;

        /// <summary>Starts a new document with no pages that is written to the stream as pages are appended.</summary>
        public void CreateEmptyDocument(Stream outputStream)
        {
            _doc?.Dispose();
            _doc = new SharpDocument();
            _bytes = null;
            _output = outputStream;
            Document = new PdfDocument(this);
        }

        /// <summary>Appends all pages of the PDF in the stream to the end of the document.</summary>
        public void AppendDocument(Stream stream)
        {
            if (stream.CanSeek) stream.Position = 0;
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            using (var source = PdfReader.Open(new MemoryStream(ms.ToArray()), PdfDocumentOpenMode.Import))
                foreach (var page in source.Pages) Sharp.AddPage(page);
            if (_output != null) WriteOutput();
        }

        private void WriteOutput()
        {
            if (Sharp.PageCount == 0) return;
            var ms = new MemoryStream();
            Sharp.Save(ms, false);
            byte[] bytes = ms.ToArray();
            if (_output.CanSeek) { _output.Position = 0; _output.SetLength(0); }
            _output.Write(bytes, 0, bytes.Length);
            if (_output.CanSeek) _output.Position = 0;
            var output = _output;
            LoadDocument(bytes);
            _output = output;
        }

        /// <summary>A copy of the loaded bytes opened for importing pages into another document.</summary>
        internal SharpDocument OpenForImport() => PdfReader.Open(new MemoryStream(_bytes), PdfDocumentOpenMode.Import);

        /// <summary>Adds text-box fields as widget annotations on their pages and as AcroForm fields.</summary>
        public void AddFormFields(params PdfAcroFormField[] fields)
        {
            var catalog = Sharp.Internals.Catalog;
            var acroForm = catalog.Elements.GetDictionary("/AcroForm");
            if (acroForm == null)
            {
                acroForm = new PdfDictionary(Sharp);
                Sharp.Internals.AddObject(acroForm);
                catalog.Elements["/AcroForm"] = acroForm.Reference;
            }
            var fieldArray = acroForm.Elements.GetArray("/Fields");
            if (fieldArray == null) { fieldArray = new PdfArray(Sharp); acroForm.Elements["/Fields"] = fieldArray; }
            // No appearance streams are built for the new widgets; this flag asks the viewer to
            // draw them. DevExpress builds each field's appearance itself.
            acroForm.Elements["/NeedAppearances"] = new PdfBoolean(true);
            if (!acroForm.Elements.ContainsKey("/DA")) acroForm.Elements["/DA"] = new PdfString("/Helv 0 Tf 0 g");

            foreach (var field in fields)
            {
                var page = Sharp.Pages[field.PageNumber - 1];
                var w = new PdfDictionary(Sharp);
                w.Elements["/Type"] = new PdfName("/Annot");
                w.Elements["/Subtype"] = new PdfName("/Widget");
                // Every field becomes a text field (/Tx) whatever its PdfAcroFormField type, and
                // only PdfAcroFormTextBoxField adds a value and alignment. DevExpress writes check
                // boxes, combo boxes and other kinds with their own field types.
                w.Elements["/FT"] = new PdfName("/Tx");
                w.Elements["/T"] = new PdfString(field.Name);
                var r = field.Rectangle;
                w.Elements["/Rect"] = new PdfArray(Sharp, new PdfReal(r.Left), new PdfReal(r.Bottom), new PdfReal(r.Right), new PdfReal(r.Top));
                w.Elements["/F"] = new PdfInteger((int)PdfAnnotationFlags.Print);
                w.Elements["/P"] = page.Reference;
                if (field.ReadOnly) w.Elements["/Ff"] = new PdfInteger(1);
                if (!string.IsNullOrEmpty(field.ToolTip)) w.Elements["/TU"] = new PdfString(field.ToolTip);
                // Courier maps to the standard Courier font and every other family to Helvetica,
                // always in black, whereas DevExpress uses the requested family.
                string font = string.Equals(field.Appearance.FontFamily, "Courier", StringComparison.OrdinalIgnoreCase) ? "/Cour" : "/Helv";
                w.Elements["/DA"] = new PdfString(font + " " + field.Appearance.FontSize.ToString(CultureInfo.InvariantCulture) + " Tf 0 g");
                if (field is PdfAcroFormTextBoxField text)
                {
                    if (text.Text != null) w.Elements["/V"] = new PdfString(text.Text);
                    w.Elements["/Q"] = new PdfInteger((int)text.TextAlignment);
                }
                Sharp.Internals.AddObject(w);
                var annots = page.Elements.GetArray("/Annots");
                if (annots == null) { annots = new PdfArray(Sharp); page.Elements["/Annots"] = annots; }
                annots.Elements.Add(w.Reference);
                fieldArray.Elements.Add(w.Reference);
            }
        }

        /// <summary>Page images need a PDF renderer, which this stand-in does not have.</summary>
        public Bitmap CreateBitmap(int pageNumber, int largestEdgeLength) =>
            throw new NotSupportedException("Rendering PDF pages to images is not supported by the DevExpress.Pdf stand-in.");

        /// <summary>
        /// Only the document is released here, and nothing is written to a stream given to
        /// CreateEmptyDocument. In DevExpress, closing such a processor completes that output, so
        /// here pages added through Document.Pages.Add after the last AppendDocument never reach
        /// the stream.
        /// </summary>
        public void Dispose() { _doc?.Dispose(); _doc = null; }

        /// <summary>The widget annotation dictionaries of a form field (the field itself when it has no kids).</summary>
        internal static IEnumerable<PdfDictionary> Widgets(PdfDictionary field)
        {
            var kids = field.Elements.GetArray("/Kids");
            if (kids == null || kids.Elements.Count == 0) { yield return field; yield break; }
            foreach (var item in kids.Elements)
            {
                var kid = (item as PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary;
                if (kid == null) continue;
                foreach (var w in Widgets(kid)) yield return w;
            }
        }

        internal static PdfRectangle RectOf(PdfDictionary dict, string key)
        {
            var arr = dict.Elements.GetArray(key);
            if (arr == null || arr.Elements.Count < 4) return null;
            double N(int i) => arr.Elements.GetReal(i);
            return new PdfRectangle(N(0), N(1), N(2), N(3));
        }
    }

    public class PdfDocument
    {
        private readonly PdfDocumentProcessor _processor;
        internal PdfDocument(PdfDocumentProcessor processor) { _processor = processor; Pages = new PdfPageCollection(processor); }
        public PdfPageCollection Pages { get; }
        public PdfAcroForm AcroForm => new PdfAcroForm(_processor);
    }

    public class PdfPage
    {
        internal PdfPage(PdfDocumentProcessor owner, int index) { Owner = owner; Index = index; }
        internal PdfDocumentProcessor Owner { get; }
        internal int Index { get; }
        private SharpPage Sharp => Owner.Sharp.Pages[Index];

        public PdfRectangle CropBox => PdfDocumentProcessor.RectOf(Sharp, "/CropBox") ?? MediaBox;
        public PdfRectangle MediaBox => PdfDocumentProcessor.RectOf(Sharp, "/MediaBox") ?? new PdfRectangle(0, 0, Sharp.Width.Point, Sharp.Height.Point);

        public IList<PdfAnnotation> Annotations
        {
            get
            {
                var result = new List<PdfAnnotation>();
                var annots = Sharp.Elements.GetArray("/Annots");
                if (annots == null) return result;
                foreach (var item in annots.Elements)
                {
                    var a = (item as PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary;
                    if (a == null) continue;
                    var rect = PdfDocumentProcessor.RectOf(a, "/Rect");
                    // Only widgets get a typed object here; any other subtype becomes a plain
                    // PdfAnnotation holding just its rectangle. DevExpress returns link, text,
                    // markup and other annotation classes.
                    if (a.Elements.GetName("/Subtype") == "/Widget")
                    {
                        var fieldDict = a.Elements.ContainsKey("/T") ? a : (a.Elements.GetReference("/Parent")?.Value as PdfDictionary ?? a);
                        result.Add(new PdfWidgetAnnotation(rect, new PdfInteractiveFormField(fieldDict.Elements.GetString("/T"), fieldDict.Elements.GetString("/TU"))));
                    }
                    else result.Add(new PdfAnnotation(rect));
                }
                return result;
            }
        }
    }

    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly PdfDocumentProcessor _processor;
        internal PdfPageCollection(PdfDocumentProcessor processor) { _processor = processor; }
        public int Count => _processor.Sharp.PageCount;
        public PdfPage this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
                return new PdfPage(_processor, index);
            }
        }

        /// <summary>Appends a copy of a page, which may come from another processor's document.</summary>
        public void Add(PdfPage page)
        {
            // The page is copied as it stood in the owner's last loaded or saved bytes, so changes
            // made since then, such as added form fields, are not carried over. DevExpress adds
            // the page as it currently is.
            using (var source = page.Owner.OpenForImport())
                _processor.Sharp.AddPage(source.Pages[page.Index]);
        }

        public IEnumerator<PdfPage> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return new PdfPage(_processor, i);
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The interactive form of a document.</summary>
    public class PdfAcroForm
    {
        private readonly PdfDocumentProcessor _processor;
        internal PdfAcroForm(PdfDocumentProcessor processor) { _processor = processor; }

        internal IEnumerable<PdfDictionary> FieldDictionaries
        {
            get
            {
                var form = _processor.Sharp.Internals.Catalog.Elements.GetDictionary("/AcroForm");
                var fields = form?.Elements.GetArray("/Fields");
                if (fields == null) yield break;
                foreach (var item in fields.Elements)
                {
                    var f = (item as PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary;
                    if (f != null) yield return f;
                }
            }
        }

        /// <summary>The top-level fields of the form.</summary>
        public IList<PdfInteractiveFormField> Fields =>
            FieldDictionaries.Select(f => new PdfInteractiveFormField(f.Elements.GetString("/T"), f.Elements.GetString("/TU"))).ToList();

        public PdfInteractiveFormField GetFormField(string name) => Fields.FirstOrDefault(f => f.Name == name);
    }

    public class PdfDocumentFacade
    {
        private readonly PdfDocumentProcessor _processor;
        internal PdfDocumentFacade(PdfDocumentProcessor processor) { _processor = processor; }
        public PdfAcroFormFacade AcroForm => new PdfAcroFormFacade(_processor);
    }

    public class PdfAcroFormFacade
    {
        private readonly PdfDocumentProcessor _processor;
        internal PdfAcroFormFacade(PdfDocumentProcessor processor) { _processor = processor; }
        public IList<PdfFormFieldFacade> GetFields() =>
            new PdfAcroForm(_processor).FieldDictionaries.Select(f => new PdfFormFieldFacade(f)).ToList();
    }

    /// <summary>A form field; enumerates its widgets.</summary>
    public class PdfFormFieldFacade : IEnumerable<PdfWidgetFacade>
    {
        private readonly PdfDictionary _field;
        internal PdfFormFieldFacade(PdfDictionary field) { _field = field; }
        public string FullName => _field.Elements.GetString("/T");
        public IEnumerator<PdfWidgetFacade> GetEnumerator() =>
            PdfDocumentProcessor.Widgets(_field).Select(w => new PdfWidgetFacade(w)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One widget of a form field; Flags are the annotation flags (/F).</summary>
    public class PdfWidgetFacade
    {
        private readonly PdfDictionary _widget;
        internal PdfWidgetFacade(PdfDictionary widget) { _widget = widget; }
        public PdfAnnotationFlags Flags
        {
            get => (PdfAnnotationFlags)_widget.Elements.GetInteger("/F");
            set => _widget.Elements["/F"] = new PdfInteger((int)value);
        }
    }
}
