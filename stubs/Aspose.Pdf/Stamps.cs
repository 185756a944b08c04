// Stand-in for Aspose.Pdf: Stamp, ImageStamp and TextStamp, PDF work handed on to PDFsharp.
using System.IO;
using Aspose.Pdf.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
    public abstract class Stamp
    {
        // Points from the page's lower-left corner to the stamp's lower-left corner.
        public double XIndent { get; set; }

        public double YIndent { get; set; }

        // Applied to text only; images are drawn opaque.
        public double Opacity { get; set; } = 1;

        // True: drawn under the page's existing content; false: over it.
        public bool Background { get; set; }

        // Center: centred across the page, XIndent ignored.
        public HorizontalAlignment HorizontalAlignment { get; set; }

        // Stamps go on the page as it is shown, so a page's /Rotate is turned back first.
        internal void Draw(PdfPage page)
        {
            XGraphicsPdfPageOptions options = Background ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append;
            using (XGraphics gfx = XGraphics.FromPdfPage(page, options))
            {
                gfx.MultiplyTransform(Page.ShownToPage(page, out XSize shown));
                Draw(gfx, shown);
            }
        }

        internal abstract void Draw(XGraphics gfx, XSize page);

        // The left edge of a stamp of the given width.
        internal double Left(XSize page, double width)
        {
            return HorizontalAlignment == HorizontalAlignment.Center ? (page.Width - width) / 2 : XIndent;
        }

        // The bottom edge in XGraphics coordinates, whose origin is top-left with y down.
        internal double Bottom(XSize page)
        {
            return page.Height - YIndent;
        }
    }

    public sealed class ImageStamp : Stamp
    {
        private readonly byte[] image;

        public ImageStamp(Stream stream)
        {
            stream.Position = 0;
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            image = copy.ToArray();
        }

        // The size the image is scaled to.
        public double Width { get; set; }

        public double Height { get; set; }

        internal override void Draw(XGraphics gfx, XSize page)
        {
            using (XImage xImage = XImage.FromStream(new MemoryStream(image)))
            {
                // Unsmoothed, so that barcode modules keep sharp edges when enlarged.
                xImage.Interpolate = false;
                gfx.DrawImage(xImage, Left(page, Width), Bottom(page) - Height, Width, Height);
            }
        }
    }

    public sealed class TextStamp : Stamp
    {
        private readonly string value;

        public TextStamp(string value)
        {
            this.value = value;
        }

        public TextState TextState { get; } = new TextState();

        // Only stored: a single line needs no alignment inside its own box.
        public HorizontalAlignment TextAlignment { get; set; }

        // onN turns the stamp N degrees clockwise about its lower-left corner.
        public Rotation Rotate { get; set; }

        internal override void Draw(XGraphics gfx, XSize page)
        {
            XFont font = TextState.CreateXFont();
            System.Drawing.Color color = TextState.ForegroundColor?.Value ?? System.Drawing.Color.Black;
            XSolidBrush brush = new XSolidBrush(XColor.FromArgb((int)(color.A * Opacity), color.R, color.G, color.B));
            // The stamp's box is the text's line box, as wide as the measured string.
            XPoint corner = new XPoint(Left(page, gfx.MeasureString(value, font).Width), Bottom(page));
            gfx.RotateAtTransform(90 * (int)Rotate, corner);
            gfx.DrawString(value, font, brush, corner, XStringFormats.BottomLeft);
        }
    }
}
