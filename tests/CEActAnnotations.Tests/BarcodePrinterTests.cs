using System;
using System.Linq;
using CEActAnnotations.Settings;
using UglyToad.PdfPig;
using Xunit;

namespace CEActAnnotations.Tests
{
    public class BarcodePrinterTests
    {
        [Theory]
        [InlineData(AnnotationBarcodeTypes.Code128, "{DocType}-7", "Invoice-7", "Invoice-7")]
        [InlineData(AnnotationBarcodeTypes.Code39Standard, "inv{Missing}", "*INVMISSING*", "INVMISSING")]
        [InlineData(AnnotationBarcodeTypes.QR, "{DocType} 7", "Invoice 7", "Invoice 7")]
        public void StampedBarcodeDecodesToItsValue(AnnotationBarcodeTypes type, string text, string value, string decoded)
        {
            using (var workspace = new Workspace())
            {
                var document = Workspace.Document(workspace.Pdf("in.pdf", 1), "DocType", "Invoice");

                workspace.Run(Workspace.BarcodeSettings(text, type), false, document);

                Assert.Equal(workspace.File("in_bc.pdf"), document.Media[0].FileName);
                Assert.Equal(value, document.AnnotationOutputData.BarcodeAnnotationValue);
                Assert.Equal(new[] { decoded }, Workspace.Barcodes(document.Media[0].FileName, 1));
            }
        }

        [Fact]
        public void RotatedBarcodeStandsUpright()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.BarcodeSettings("ROT-1", AnnotationBarcodeTypes.Code128);
                settings.Rotation = 90;
                var document = Workspace.Document(workspace.Pdf("in.pdf", 1));

                workspace.Run(settings, false, document);

                using (var pdf = PdfDocument.Open(document.Media[0].FileName))
                {
                    var bounds = pdf.GetPage(1).GetImages().Single().BoundingBox;
                    Assert.True(bounds.Height > bounds.Width);
                    // Rotated, the configured height becomes the stamp's width in millimetres.
                    Assert.InRange(bounds.Width, 15 * 2.8346 - 1, 15 * 2.8346 + 30);
                }
                Assert.Equal(new[] { "ROT-1" }, Workspace.Barcodes(document.Media[0].FileName, 1));
            }
        }

        [Fact]
        public void UnknownRotationAndBarcodeTypeAreRefused()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.BarcodeSettings("X", AnnotationBarcodeTypes.Code128);
                settings.Rotation = 45;
                var error = Assert.Throws<Exception>(() => workspace.Run(settings, false, Workspace.Document(workspace.Pdf("in.pdf", 1))));
                Assert.Equal("Unhandled rotation: 45", error.Message);

                settings = Workspace.BarcodeSettings("X", (AnnotationBarcodeTypes)99);
                error = Assert.Throws<Exception>(() => workspace.Run(settings, false, Workspace.Document(workspace.Pdf("in2.pdf", 1))));
                Assert.Equal("Invalid AnnotationBarcodeType", error.Message);
            }
        }
    }
}
