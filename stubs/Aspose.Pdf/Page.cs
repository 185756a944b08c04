// Stand-in for Aspose.Pdf: Page, its MediaBox rectangle and PageInfo, PDF work handed on to PDFsharp.
using System;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
    public sealed class Page : IDisposable
    {
        private PdfPage pdfPage;

        internal Page(Document owner, PdfPage pdfPage)
        {
            Owner = owner;
            this.pdfPage = pdfPage;
        }

        internal Document Owner { get; }

        internal PdfPage PdfPage
        {
            get
            {
                // After a save the owner works on a reopened copy: take the page at the same place.
                if (pdfPage.Owner != Owner.Pdf)
                {
                    pdfPage = Owner.Pdf.Pages[IndexIn(pdfPage.Owner.Pages, pdfPage)];
                }
                return pdfPage;
            }
        }

        // The zero-based place of the page in its document.
        internal int Index
        {
            get { return IndexIn(Owner.Pdf.Pages, PdfPage); }
        }

        // Read from the MediaBox itself: PdfPage.Width and Height swap for rotated pages.
        public Rectangle MediaBox
        {
            get { return new Rectangle(PdfPage.MediaBox.Width, PdfPage.MediaBox.Height); }
        }

        public Rotation Rotate
        {
            get { return (Rotation)((PdfPage.Rotate % 360 + 360) % 360 / 90); }
        }

        public PageInfo PageInfo
        {
            get { return new PageInfo(MediaBox.Width > MediaBox.Height); }
        }

        public void AddStamp(Stamp stamp)
        {
            Owner.Change();
            stamp.Draw(PdfPage);
        }

        public void Dispose()
        {
        }

        // Maps the page as it is shown (turned by its /Rotate, origin top-left, y down) to the
        // XGraphics space of the page, which PDFsharp leaves unturned; gives the shown size.
        internal static XMatrix ShownToPage(PdfPage page, out XSize shown)
        {
            int rotate = (page.Rotate % 360 + 360) % 360 / 90 * 90;
            double width = page.MediaBox.Width;
            double height = page.MediaBox.Height;
            shown = rotate % 180 == 0 ? new XSize(width, height) : new XSize(height, width);
            XMatrix matrix = XMatrix.Identity;
            matrix.TranslatePrepend(rotate >= 180 ? width : 0, rotate == 90 || rotate == 180 ? height : 0);
            matrix.RotatePrepend(-rotate);
            return matrix;
        }

        private static int IndexIn(PdfPages pages, PdfPage page)
        {
            int index = 0;
            while (pages[index] != page)
            {
                index++;
            }
            return index;
        }
    }

    public sealed class Rectangle
    {
        internal Rectangle(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public sealed class PageInfo
    {
        internal PageInfo(bool isLandscape)
        {
            IsLandscape = isLandscape;
        }

        public bool IsLandscape { get; }
    }
}
