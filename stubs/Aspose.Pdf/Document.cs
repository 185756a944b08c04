// Stand-in for Aspose.Pdf: Document, PDF work handed on to PDFsharp.
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public sealed class Document : IDisposable
    {
        // PDFsharp saves a document only once and refuses changes after that, so the saved
        // bytes are kept and the document is reopened from them when it is used again.
        private PdfDocument pdf;
        private byte[] saved;
        private PdfDocument importCopy;

        public Document()
        {
            pdf = new PdfDocument();
            Pages = new PageCollection(this);
        }

        // The file is read into memory first, so it is not held open and may be overwritten.
        public Document(string path)
            : this(new MemoryStream(File.ReadAllBytes(path)))
        {
        }

        public Document(Stream stream)
        {
            stream.Position = 0;
            pdf = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
            Pages = new PageCollection(this);
        }

        public PageCollection Pages { get; }

        internal PdfDocument Pdf
        {
            get
            {
                if (pdf == null)
                {
                    pdf = PdfReader.Open(new MemoryStream(saved), PdfDocumentOpenMode.Modify);
                }
                return pdf;
            }
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, GetBytes());
        }

        public void Save(string path, SaveFormat format)
        {
            Save(path);
        }

        public void Save(Stream stream)
        {
            byte[] bytes = GetBytes();
            stream.Write(bytes, 0, bytes.Length);
        }

        public bool Convert(Stream output, PdfFormat format, ConvertErrorAction action)
        {
            Change().Version = 14;
            Save(output);
            return true;
        }

        public void Dispose()
        {
            pdf?.Dispose();
            importCopy?.Dispose();
        }

        // To be called before each change; gives the document to change.
        internal PdfDocument Change()
        {
            PdfDocument current = Pdf;
            saved = null;
            importCopy?.Dispose();
            importCopy = null;
            return current;
        }

        // PDFsharp imports pages only from a document opened for import, so this document's
        // bytes are opened that way; the copy is kept until this document changes.
        internal PdfDocument GetImportCopy()
        {
            if (importCopy == null)
            {
                importCopy = PdfReader.Open(new MemoryStream(GetBytes()), PdfDocumentOpenMode.Import);
            }
            return importCopy;
        }

        private byte[] GetBytes()
        {
            if (saved == null)
            {
                MemoryStream ms = new MemoryStream();
                pdf.Save(ms, false);
                saved = ms.ToArray();
                pdf = null;
            }
            return saved;
        }
    }
}
