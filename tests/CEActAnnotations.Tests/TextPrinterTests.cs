/*
 * Runs the text and barcode printers on generated PDFs through Workspace.Run and reads the results
 * back. The tests cover how a field and the counter fill each page's stamp, where the stamp lands,
 * which page Page10 picks, which rotations are allowed, and how a non-PDF is handled, depending on
 * the ignore-errors flag and on whether another document shares the run.
 */
using System;
using System.IO;
using System.Linq;
using CEActAnnotations.Settings;
using CECommon.Structures;
using UglyToad.PdfPig;
using Xunit;

namespace CEActAnnotations.Tests
{
    public class TextPrinterTests
    {
        [Fact]
        public void StampsFieldAndCounterOnEveryPageAtLocXLocY()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.TextSettings("{DocType} {CECounterFile}");
                settings.DocumentLocation = DocumentLocations.EveryPage;
                // IncrementBefore raises the counter before each stamp: the file's 7 becomes 8 on
                // page one and 9 on page two, and 9 is written back to the file.
                settings.CounterOption = AnnotationCounterOptions.IncrementBefore;
                settings.CounterFileName = workspace.File("counter.txt", "7");
                var document = Workspace.Document(workspace.Pdf("in.pdf", 2), "doctype", "Invoice");

                workspace.Run(settings, false, document);

                // The printer points the medium at a new file beside the input, named after it
                // with _txt added.
                Assert.Equal(workspace.File("in_txt.pdf"), document.Media[0].FileName);
                string[] texts = Workspace.PageTexts(document.Media[0].FileName);
                Assert.Contains("Invoice 8", texts[0]);
                Assert.Contains("Invoice 9", texts[1]);
                Assert.DoesNotContain("Invoice 9", texts[0]);
                Assert.Equal("9", File.ReadAllText(settings.CounterFileName));
                // The output data keeps the value of the last stamp, not the first.
                Assert.Equal("Invoice 9", document.AnnotationOutputData.TextAnnotationValue);

                using (var pdf = PdfDocument.Open(document.Media[0].FileName))
                {
                    var page = pdf.GetPage(1);
                    // One millimetre is about 2.8346 points, so LocX 20 is about 56.7 points and
                    // the word's left edge must fall between about 55.7 and 58.7.
                    var word = page.GetWords().First(w => w.Text == "Invoice").BoundingBox;
                    // LocX and LocY are millimetres from the page's left and top edges.
                    Assert.InRange(word.Left, 20 * 2.8346 - 1, 20 * 2.8346 + 2);
                    // LocY 15 is about 42.5 points; measured down from the page top, the word's
                    // top may sit up to 6 points below that.
                    Assert.InRange(page.Height - word.Top, 15 * 2.8346, 15 * 2.8346 + 6);
                }
            }
        }

        [Fact]
        public void Page10LocationStampsTheTenthPage()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.TextSettings("Tenth");
                settings.DocumentLocation = DocumentLocations.Page10;
                var document = Workspace.Document(workspace.Pdf("in.pdf", 10));

                workspace.Run(settings, false, document);

                string[] texts = Workspace.PageTexts(document.Media[0].FileName);
                // Indexes 0 to 9 are pages one to ten, so only index 9, the tenth page, may hold
                // the stamp.
                Assert.Equal(new[] { 9 }, Enumerable.Range(0, 10).Where(i => texts[i].Contains("Tenth")));

                // A document with fewer pages goes on without a stamp, for both printers.
                var shortDocument = Workspace.Document(workspace.Pdf("short.pdf", 3));
                workspace.Run(settings, false, shortDocument);
                Assert.DoesNotContain(Workspace.PageTexts(shortDocument.Media[0].FileName), text => text.Contains("Tenth"));
                var barcodeSettings = Workspace.BarcodeSettings("CODE", AnnotationBarcodeTypes.Code128);
                barcodeSettings.DocumentLocation = DocumentLocations.Page10;
                workspace.Run(barcodeSettings, false, shortDocument);
                // An empty list means page three carries no image at all.
                Assert.Empty(Workspace.Barcodes(shortDocument.Media[0].FileName, 3));
            }
        }

        [Fact]
        public void RotationOutsideTheFourAnglesIsRefused()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.TextSettings("Text");
                settings.Rotation = 45;

                // Assert.Throws needs exactly Exception, not a subclass, and the message must name
                // the refused angle.
                var error = Assert.Throws<Exception>(() => workspace.Run(settings, false, Workspace.Document(workspace.Pdf("in.pdf", 1))));
                Assert.Contains("Invalid text rotation '45'", error.Message);
            }
        }

        [Theory]
        [InlineData(true, DocumentState.DocumentStates.RejectDocument, "Text annotations can only be applied to PDF")]
        [InlineData(false, DocumentState.DocumentStates.Ignored, "Barcode annotations can only be applied to PDF")]
        public void ErrorDocumentsAreSetAsideOnlyBesideAnotherDocument(bool text, DocumentState.DocumentStates state, string note)
        {
            using (var workspace = new Workspace())
            {
                BaseAnnotationSettings settings = text
                    ? Workspace.TextSettings("Text")
                    : (BaseAnnotationSettings)Workspace.BarcodeSettings("CODE", AnnotationBarcodeTypes.Code128);
                string scan = workspace.File("scan.tif", "not a pdf");
                var bad = Workspace.Document(scan);
                var good = Workspace.Document(workspace.Pdf("in.pdf", 1));

                // With ignore-errors set and a valid PDF beside it, the scan is marked and noted
                // instead of stopping the run; the two printers give it different states.
                workspace.Run(settings, true, bad, good);

                Assert.Equal(state, bad.DocumentState.State);
                Assert.Equal(note, bad.DocumentState.Note);
                Assert.Equal(DocumentState.DocumentStates.InProcess, good.DocumentState.State);
                Assert.True(File.Exists(good.Media[0].FileName));
                // The good document's medium now names a new file that exists, not the input.
                Assert.NotEqual(workspace.File("in.pdf"), good.Media[0].FileName);
                Assert.Contains(workspace.Messages, m => m.Message.Contains(note));

                // The same scan throws when it is the only document, even with ignore-errors set,
                // and throws beside a valid PDF once ignore-errors is off.
                Assert.Throws<Exception>(() => workspace.Run(settings, true, Workspace.Document(scan)));
                Assert.Throws<Exception>(() => workspace.Run(settings, false, Workspace.Document(scan), Workspace.Document(workspace.Pdf("in2.pdf", 1))));
            }
        }
    }
}
