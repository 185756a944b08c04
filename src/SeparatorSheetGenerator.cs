/*
 * Builds a separator PDF from a template. It opens Separators/octobox.pdf next to the running
 * assembly and renders a barcode for the given text into a PNG stream. On the template's first
 * page it stamps the document type as a title, the barcode image twice and the barcode text below
 * them, then saves the result under the given file name. GenerateSeparator picks the sizes and
 * places the stamps, GenerateBarcodeStream renders the image with Aspose.BarCode, and
 * BarcodeTypeConversionAspose maps the settings enum to an Aspose encode type. Codabar,
 * DataMatrix, PDF417 and QR get a width of 0, which sends rendering down the library's own-size
 * path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Aspose.BarCode.Generation;
using Aspose.Pdf;
using Aspose.Pdf.Text;
using Color = Aspose.Pdf.Color;

namespace CEActAnnotations
{
    public class SeparatorSheetGenerator
    {

        /// <summary>
        /// Width and height start at 150 and 40; height goes to the generator as the bar height in
        /// millimeters and is reused as the stamp height on the page, so one value controls both.
        /// </summary>
        public void GenerateSeparator(Settings.AnnotationBarcodeTypes barcodeType, string barcodeText, string doctype, string fileName)
        {

            // Location for our barcode is center bottom
            var height = 40;
            var width = 150;
            // Only these four types change the defaults; Code128, both Code39 kinds and the EAN
            // kinds keep height 40 and width 150.
            switch (barcodeType)
            {
                case Settings.AnnotationBarcodeTypes.Codabar:
                case Settings.AnnotationBarcodeTypes.DataMatrix:
                case Settings.AnnotationBarcodeTypes.PDF417:
                case Settings.AnnotationBarcodeTypes.QR:
                    height = 65;
                    width = 0; // 0 presults fully square barcode         
                    break;
            }

            var resourcename = "octobox.pdf";
            // The template path is built from the assembly's folder, a Separators subfolder and
            // the fixed name octobox.pdf.
            var infile = Path.Combine(GetAssemblyDirectory(), "Separators", resourcename);

            using (var document = new Document(infile))
            {
                var ms = new MemoryStream();
                // The barcode PNG is written into ms and read back from its start. The same stream
                // then feeds both the Bitmap, used for its pixel size, and the ImageStamp.
                GenerateBarcodeStream(ms, barcodeType, barcodeText, width, height);
                // Rewinding is required: after writing, the position sits at the end of the PNG,
                // and Bitmap would find no image data there.
                ms.Position = 0;
                using (var barcodeImage = new Bitmap(ms))
                {
                    var documentHeight = document.Pages[1].MediaBox.Height;
                    var documentwidth = document.Pages[1].MediaBox.Width;

                    ImageStamp stampImage = new ImageStamp(ms);

                    // The stamp keeps the barcode's aspect ratio. For example, height 40 with a
                    // 100 x 300 pixel image gives a width of 40 / 100 * 300 = 120.
                    // multiply the stamp height by aspect ratio of barcode height/width 
                    var stampwidth = (float)height / barcodeImage.Height * barcodeImage.Width;

                    // Aspose page collections start at 1, so Pages[1] is the first page, and every
                    // stamp below is added to that page only.
                    var page = document.Pages[1];
                    // The title shows doctype centered at YIndent 570, above both barcode
                    // positions (360 and 430) and the code text (330).
                    var titleStamp = new TextStamp(doctype)
                    {
                        Background = false,
                        Opacity = 1,
                        TextAlignment = HorizontalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        YIndent = 570
                    };
                    titleStamp.TextState.Font = FontRepository.FindFont("Segoe UI Light");
                    titleStamp.TextState.FontSize = 65;
                    titleStamp.TextState.ForegroundColor = Color.FromRgb(System.Drawing.Color.Black);
                    page.AddStamp(titleStamp);
                    stampImage.HorizontalAlignment = HorizontalAlignment.Center;
                    // The first barcode placement is at YIndent 360, sized height by stampwidth.
                    stampImage.YIndent = 360;
                    stampImage.Height = height;
                    stampImage.Width = stampwidth;
                    stampImage.Opacity = 1;
                    page.AddStamp(stampImage);

                    // The same ImageStamp instance is given YIndent 430 and added to the page a
                    // second time.
                    stampImage.YIndent = 430;
                    page.AddStamp(stampImage);

                    // The readable line is barcodeText wrapped in asterisks, so ABC is shown as
                    // *ABC*, centered at YIndent 330 just under the lower barcode.
                    var codeTextStamp = new TextStamp("*" + barcodeText + "*")
                    {
                        Background = false,
                        Opacity = 1,
                        TextAlignment = HorizontalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        YIndent = 330
                    };
                    codeTextStamp.TextState.Font = FontRepository.FindFont("Arial");
                    codeTextStamp.TextState.FontSize = 15;
                    codeTextStamp.TextState.ForegroundColor = Color.FromRgb(System.Drawing.Color.Black);
                    page.AddStamp(codeTextStamp);

                    // The result is written to fileName; the template is only opened for reading
                    // here unless fileName names the same file.
                    document.Save(fileName);
                }
            }
        }

        /// <summary>
        /// Generates a barcode and places it in the memorystream ready to be used in a stamp
        /// </summary>
        /// <param name="width">Barcode stamp width in pixels</param>
        /// <param name="height">Barcode stamp height in pixels</param>
        private void GenerateBarcodeStream(Stream ms, Settings.AnnotationBarcodeTypes barcodeType, string barcodeText,
            float width, float height)
        {
            // Repeats the width reset done in GenerateSeparator, so these four types take the
            // width-0 branch even if a caller passes a nonzero width.
            switch (barcodeType)
            {
                case Settings.AnnotationBarcodeTypes.Codabar:
                case Settings.AnnotationBarcodeTypes.DataMatrix:
                case Settings.AnnotationBarcodeTypes.PDF417:
                case Settings.AnnotationBarcodeTypes.QR:
                    width = 0; // Width is always 0 for non-lineair barcodetypes
                    break;
            }

            using (var generator = new BarcodeGenerator(BarcodeTypeConversionAspose(barcodeType),
                barcodeText))
            {
                generator.Parameters.RotationAngle = 0;
                // The default height 40 gives 40 mm bars, and the height 65 used for the four
                // square types gives 65 mm.
                generator.Parameters.Barcode.BarHeight.Millimeters = height;
                // Code text and both captions are switched off so the image holds only the symbol;
                // GenerateSeparator stamps the readable text separately.
                generator.Parameters.Barcode.CodeTextParameters.Location = CodeLocation.None;
                generator.Parameters.CaptionAbove.Text = "";
                generator.Parameters.CaptionAbove.Visible = false;

                generator.Parameters.CaptionBelow.Text = "";
                generator.Parameters.CaptionBelow.Visible = false;


                // This first render is always made: it is the output when width is 0 and otherwise
                // supplies the pixel height for the fixed-size render; it is disposed at the end
                // of the method.
                var image = generator.GenerateBarCodeImage();

                // With width 0, the generator's own rendering is saved as PNG without a fixed
                // image size.
                if (width == 0)
                {
                    generator.Save(ms, BarCodeImageFormat.Png);
                }
                else
                {
                    // For a fixed size, the image height is set to the first image's pixel height
                    // and the width is scaled by that height over the requested height. With width
                    // 150, height 40 and a 100-pixel image, the width is 150 * (100 / 40) = 375.
                    // image.Height is an int but height is a float, so the division is not
                    // truncated.
                    generator.Parameters.AutoSizeMode = AutoSizeMode.Nearest;
                    generator.Parameters.ImageHeight.Millimeters = image.Height;
                    generator.Parameters.ImageWidth.Millimeters = width * (image.Height / height);
                    using (var fixedSizeImage = generator.GenerateBarCodeImage())
                    {
                        fixedSizeImage.Save(ms, ImageFormat.Png);
                    }
                }
                image.Dispose();
            }
        }

        /// <summary>
        /// Maps each of the ten AnnotationBarcodeTypes members to its Aspose encode type; any other
        /// value, such as an undefined integer cast to the enum, reaches the default case and
        /// throws.
        /// </summary>
        private SymbologyEncodeType BarcodeTypeConversionAspose(Settings.AnnotationBarcodeTypes barcodeType)
        {
            switch (barcodeType)
            {
                case Settings.AnnotationBarcodeTypes.Codabar:
                    return EncodeTypes.Codabar;
                case Settings.AnnotationBarcodeTypes.Code128:
                    return EncodeTypes.Code128;
                case Settings.AnnotationBarcodeTypes.Code39Extended:
                    return EncodeTypes.Code39Extended;
                case Settings.AnnotationBarcodeTypes.Code39Standard:
                    return EncodeTypes.Code39Standard;
                case Settings.AnnotationBarcodeTypes.DataMatrix:
                    return EncodeTypes.DataMatrix;
                case Settings.AnnotationBarcodeTypes.QR:
                    return EncodeTypes.QR;
                case Settings.AnnotationBarcodeTypes.PDF417:
                    return EncodeTypes.Pdf417;
                case Settings.AnnotationBarcodeTypes.EAN13:
                    return EncodeTypes.EAN13;
                case Settings.AnnotationBarcodeTypes.EAN14:
                    return EncodeTypes.EAN14;
                case Settings.AnnotationBarcodeTypes.EAN8:
                    return EncodeTypes.EAN8;
                default:
                    throw new Exception("Invalid AnnotationBarcodeType");
            }
        }

        /// <summary>
        /// Location is a plain file path, so its directory is taken as it stands; a '#' or '%'
        /// in a folder name is kept.
        /// </summary>
        public string GetAssemblyDirectory()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            return Path.GetDirectoryName(location);
        }

    }
}
