/*
 * Generates a separator sheet for both Code128 and QR and reads it back: page one must show the
 * title and the code text wrapped in asterisks, and carry exactly two images that each decode to
 * the code.
 */
using CEActAnnotations.Settings;
using Xunit;

namespace CEActAnnotations.Tests
{
    public class SeparatorSheetTests
    {
        [Theory]
        [InlineData(AnnotationBarcodeTypes.Code128)]
        [InlineData(AnnotationBarcodeTypes.QR)]
        public void SheetHoldsTitleCodeTextAndTwoBarcodes(AnnotationBarcodeTypes type)
        {
            using (var workspace = new Workspace())
            {
                string sheet = workspace.File("sheet.pdf");

                new SeparatorSheetGenerator().GenerateSeparator(type, "SEP123", "Invoice", sheet);

                string text = Workspace.PageTexts(sheet)[0];
                Assert.Contains("Invoice", text);
                Assert.Contains("*SEP123*", text);
                Assert.Equal(new[] { "SEP123", "SEP123" }, Workspace.Barcodes(sheet, 1));
            }
        }
    }
}
