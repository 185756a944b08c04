using System.Linq;
using CEActAnnotations.Settings;
using CECommon.Processing;
using CECommon.Structures;
using UglyToad.PdfPig;
using Xunit;

namespace CEActAnnotations.Tests
{
    public class PagesAndBordersTests
    {
        private static OcrWord Word() => new OcrWord { Left = 0.2, Top = 0.5, Width = 0.1, Height = 0.05 };

        private static void AddOcrPages(Medium medium, int pages)
        {
            medium.OcrResults.Add(new OcrResult());
            for (int i = 0; i < pages; i++)
            {
                medium.OcrResults[0].Pages.Add(new OcrPage { PageIndex = i, Words = { Word() } });
            }
        }

        private static Alternative AddAlternative(WorkflowDocument document, int mediaIndex, int pageIndex)
        {
            var alternative = new Alternative { MediaIndex = mediaIndex, PageIndex = pageIndex, Value = "v", Line = new OcrLine { Words = { Word() } } };
            document.ExtractionResults.Results[0].Alternatives.Add(alternative);
            return alternative;
        }

        [Fact]
        public void BlankPageAtPage3MovesTheZonesAfterIt()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.TextSettings("Stamp");
                settings.PageLocation = PageLocations.Page3;
                var document = Workspace.Document(workspace.Pdf("in.pdf", 4), "Field", "v");
                AddOcrPages(document.Media[0], 4);
                var before = AddAlternative(document, 0, 1);
                var after = AddAlternative(document, 0, 2);
                var otherMedium = AddAlternative(document, 1, 2);

                workspace.Run(settings, false, document);

                string[] texts = Workspace.PageTexts(document.Media[0].FileName);
                Assert.Equal(5, texts.Length);
                Assert.Equal("", texts[2]);
                Assert.Contains("Page 3", texts[3]);
                Assert.Equal(new[] { 0, 1, 3, 4 }, document.Media[0].OcrResults[0].Pages.Select(p => p.PageIndex));
                Assert.Equal(new[] { 1, 3, 2 }, new[] { before.PageIndex, after.PageIndex, otherMedium.PageIndex });
            }
        }

        [Fact]
        public void BlankPageBeforeEveryPage()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.TextSettings("Stamp");
                settings.PageLocation = PageLocations.BeforeEveryPage;
                settings.DocumentLocation = DocumentLocations.Page2;
                var document = Workspace.Document(workspace.Pdf("in.pdf", 2), "Field", "v");
                AddOcrPages(document.Media[0], 2);
                var first = AddAlternative(document, 0, 0);
                var second = AddAlternative(document, 0, 1);

                workspace.Run(settings, false, document);

                Assert.Equal(new[] { "", "Page 1Stamp", "", "Page 2" }, Workspace.PageTexts(document.Media[0].FileName));
                Assert.Equal(new[] { 1, 3 }, document.Media[0].OcrResults[0].Pages.Select(p => p.PageIndex));
                Assert.Equal(new[] { 1, 3 }, new[] { first.PageIndex, second.PageIndex });
            }
        }

        [Fact]
        public void BordersShrinkTheChosenPageAndMoveItsZones()
        {
            using (var workspace = new Workspace())
            {
                var settings = Workspace.TextSettings("Stamp");
                settings.DocumentLocation = DocumentLocations.Page2;
                settings.BorderLeft = 10;
                settings.BorderTop = 20;
                var document = Workspace.Document(workspace.Pdf("in.pdf", 2), "Field", "v");
                AddOcrPages(document.Media[0], 2);
                var alternative = AddAlternative(document, 0, 1);

                workspace.Run(settings, false, document);

                Assert.Equal(workspace.File("in_txt.pdf"), document.Media[0].FileName);
                using (var pdf = PdfDocument.Open(workspace.File("in_bd.pdf")))
                {
                    var page1 = pdf.GetPage(1).GetWords().First().BoundingBox;
                    var page2 = pdf.GetPage(2).GetWords().First().BoundingBox;
                    Assert.Equal(100, page1.Left, 0);
                    // The content of page 2 is shrunk into the box right of 10% and under 20%.
                    Assert.Equal(0.1 * pdf.GetPage(2).Width + 0.9 * page1.Left, page2.Left, 0);
                    Assert.Equal(0.8 * page1.Bottom, page2.Bottom, 0);
                }

                var unmoved = document.Media[0].OcrResults[0].Pages[0].Words[0];
                Assert.Equal(new[] { 0.2, 0.5, 0.1, 0.05 }, new[] { unmoved.Left, unmoved.Top, unmoved.Width, unmoved.Height });
                foreach (OcrWord moved in new[] { document.Media[0].OcrResults[0].Pages[1].Words[0], alternative.Line.Words[0] })
                {
                    Assert.Equal(0.1 + 0.9 * 0.2, moved.Left, 5);
                    Assert.Equal(0.9 * 0.1, moved.Width, 5);
                    Assert.Equal(0.2 + 0.8 * 0.5, moved.Top, 5);
                    Assert.Equal(0.8 * 0.05, moved.Height, 5);
                }
            }
        }
    }
}
