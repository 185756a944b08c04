// Stand-in for Aspose.Pdf.Facades: PdfFileEditor.ResizeContents, PDF work handed on to PDFsharp.
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf.Facades
{
    public sealed class PdfFileEditor
    {
        // Each listed one-based page keeps its size and has its content shrunk into the box the
        // margins leave; every other page is copied as it is.
        public bool ResizeContents(string source, string destination, int[] pages, ContentsResizeParameters parameters)
        {
            byte[] bytes = File.ReadAllBytes(source);
            using (PdfDocument input = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
            using (XPdfForm form = XPdfForm.FromStream(new MemoryStream(Unturned(bytes))))
            using (PdfDocument output = new PdfDocument())
            {
                for (int i = 0; i < input.Pages.Count; i++)
                {
                    if (!pages.Contains(i + 1))
                    {
                        output.AddPage(input.Pages[i]);
                        continue;
                    }
                    PdfPage page = output.AddPage();
                    page.MediaBox = input.Pages[i].MediaBox.Clone();
                    page.Rotate = input.Pages[i].Rotate;
                    form.PageNumber = i + 1;
                    // The margins are taken on the page as it is shown, then mapped to the
                    // unturned page that the unturned content is drawn on.
                    XMatrix toPage = Page.ShownToPage(page, out XSize shown);
                    XRect box = parameters.ContentsBox(shown);
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        gfx.DrawImage(form, new XRect(toPage.Transform(box.TopLeft), toPage.Transform(box.BottomRight)));
                    }
                }
                output.Save(destination);
            }
            return true;
        }

        // PDFsharp turns a rotated page's content inside an XPdfForm but keeps the unturned
        // size, so the forms are made from a copy whose pages have no /Rotate.
        private static byte[] Unturned(byte[] bytes)
        {
            using (PdfDocument document = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Modify))
            {
                foreach (PdfPage page in document.Pages)
                {
                    page.Rotate = 0;
                }
                MemoryStream ms = new MemoryStream();
                document.Save(ms, false);
                return ms.ToArray();
            }
        }

        public sealed class ContentsResizeParameters
        {
            private readonly ContentsResizeValue leftMargin;
            private readonly ContentsResizeValue contentsWidth;
            private readonly ContentsResizeValue rightMargin;
            private readonly ContentsResizeValue topMargin;
            private readonly ContentsResizeValue contentsHeight;
            private readonly ContentsResizeValue bottomMargin;

            public ContentsResizeParameters(ContentsResizeValue leftMargin, ContentsResizeValue contentsWidth, ContentsResizeValue rightMargin,
                ContentsResizeValue topMargin, ContentsResizeValue contentsHeight, ContentsResizeValue bottomMargin)
            {
                this.leftMargin = leftMargin;
                this.contentsWidth = contentsWidth;
                this.rightMargin = rightMargin;
                this.topMargin = topMargin;
                this.contentsHeight = contentsHeight;
                this.bottomMargin = bottomMargin;
            }

            // The contents rectangle in XGraphics coordinates (origin top-left, y down); a null
            // contents width or height is what the margins leave.
            internal XRect ContentsBox(XSize page)
            {
                double left = Points(leftMargin, page.Width);
                double top = Points(topMargin, page.Height);
                double width = contentsWidth?.Points(page.Width) ?? page.Width - left - Points(rightMargin, page.Width);
                double height = contentsHeight?.Points(page.Height) ?? page.Height - top - Points(bottomMargin, page.Height);
                return new XRect(left, top, width, height);
            }

            private static double Points(ContentsResizeValue value, double size)
            {
                return value?.Points(size) ?? 0;
            }
        }

        public sealed class ContentsResizeValue
        {
            private readonly double percents;

            private ContentsResizeValue(double percents)
            {
                this.percents = percents;
            }

            // Percent of the page's width (left, right, contents width) or height (the others).
            public static ContentsResizeValue Percents(double value)
            {
                return new ContentsResizeValue(value);
            }

            internal double Points(double size)
            {
                return size * percents / 100;
            }
        }
    }
}
