// Stand-in for Aspose.Pdf: the one-based page collection, PDF work handed on to PDFsharp.
using System.Collections;
using System.Collections.Generic;
using PdfSharp;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
    public sealed class PageCollection : IEnumerable<Page>
    {
        private readonly Document document;

        internal PageCollection(Document document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return document.Pdf.Pages.Count; }
        }

        public Page this[int number]
        {
            get { return new Page(document, document.Pdf.Pages[number - 1]); }
        }

        // Inserts a blank page at the one-based position, the size of the page it goes before.
        public void Insert(int position)
        {
            PdfPages pages = document.Change().Pages;
            PdfPage sizeFrom = pages.Count == 0 ? null : pages[System.Math.Min(position, pages.Count) - 1];
            SetSize(pages.Insert(position - 1), sizeFrom);
        }

        // Appends a blank page the size of the last one, A4 in an empty document.
        public void Add()
        {
            PdfPages pages = document.Change().Pages;
            PdfPage sizeFrom = pages.Count == 0 ? null : pages[pages.Count - 1];
            SetSize(pages.Add(), sizeFrom);
        }

        // Appends a copy of a page of another document.
        public void Add(Page page)
        {
            PdfPage source = page.Owner.GetImportCopy().Pages[page.Index];
            document.Change().Pages.Add(source);
        }

        public IEnumerator<Page> GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static void SetSize(PdfPage page, PdfPage sizeFrom)
        {
            if (sizeFrom == null)
            {
                page.Size = PageSize.A4;
            }
            else
            {
                page.MediaBox = sizeFrom.MediaBox.Clone();
            }
        }
    }
}
