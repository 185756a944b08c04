/*
 * Checks annotation profiles from three sides. A barcode profile written to XML and read back must
 * match on every writable property. Validate must list each missing item in a fixed order for text
 * and barcode profiles alike. Migrate must move a counter file from the old folder to the new one.
 */
using System.Linq;
using System.Xml;
using CEActAnnotations.Settings;
using CECommon.Settings;
using Xunit;

namespace CEActAnnotations.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void BarcodeProfileLoadsBackWhatItSaved()
        {
            var saved = new BarcodeAnnotationSettings
            {
                IsDefault = true, ProjectId = 3, AnnotationText = "{DocType}-{CECounterFile}", Height = 12.5f, Width = 40.25f,
                LocX = 11, LocY = 12, MarginTop = 1, MarginLeft = 2, MarginBottom = 3, MarginRight = 4,
                CounterFileName = "cnt.txt", CounterFileExtractionFieldName = "DocType", CounterFileAddMissingKey = true,
                CounterFileMinValueLength = 6, CounterFileType = CounterFileTypes.Extended, CounterOption = AnnotationCounterOptions.IncrementAfter,
                DocumentLocation = DocumentLocations.Page10, PageLocation = PageLocations.PageLast, Rotation = 270,
                BorderTop = 5, BorderLeft = 6, BorderRight = 7, BorderBottom = 8,
                BarcodeType = AnnotationBarcodeTypes.PDF417, CodeLocation = Aspose.BarCode.Generation.CodeLocation.Above,
                Resolution = 300, CodeTextAlignment = Aspose.BarCode.Generation.TextAlignment.Right
            };
            // SaveToXml is given the document that will own the node, and appending that node
            // makes it DocumentElement, the element LoadFromXml then reads.
            var xml = new XmlDocument();
            xml.AppendChild(saved.SaveToXml(xml));

            var loaded = new BarcodeAnnotationSettings().LoadFromXml(xml.DocumentElement, false);

            // Every public writable property is compared by reflection, so a property set above
            // that the XML round trip drops fails here.
            foreach (var property in typeof(BarcodeAnnotationSettings).GetProperties().Where(p => p.CanWrite))
            {
                Assert.Equal(property.GetValue(saved), property.GetValue(loaded));
            }
        }

        [Theory]
        [InlineData(true, "TextAnnotation")]
        [InlineData(false, "BarcodeAnnotation")]
        public void ValidateReportsWhatIsMissing(bool text, string prefix)
        {
            BaseAnnotationSettings settings = text ? new TextAnnotationSettings() : (BaseAnnotationSettings)new BarcodeAnnotationSettings();
            // A single space counts as no text, so whitespace-only text is reported as not set.
            settings.AnnotationText = " ";
            settings.CounterFileName = "no-such-counter.txt";
            settings.CounterFileType = CounterFileTypes.Extended;

            // The messages come in this order; the first two carry the profile's prefix and the
            // extended-counter one has none.
            Assert.Equal(new[]
            {
                prefix + ": Annotation text not set",
                prefix + ": Counter file name does not exist",
                "Extended counter file option has no document extractionfield set"
            }, settings.Validate().Select(r => r.Message));

            // A placeholder name is resolved later, and a default profile is not checked.
            settings.CounterFileName = "{CEProjectFolder}/cnt.txt";
            settings.AnnotationText = "Text";
            settings.CounterFileExtractionFieldName = "DocType";
            Assert.Empty(settings.Validate());
            settings.AnnotationText = "";
            settings.IsDefault = true;
            Assert.Empty(settings.Validate());
        }

        [Fact]
        public void MigrateMovesTheCounterFilesFolder()
        {
            var settings = new TextAnnotationSettings { CounterFileName = @"C:\Old\cnt.txt" };
            // The old folder differs from the file's path only in letter case, yet it still
            // matches and is replaced by D:\New.
            var migration = new ConfigMigration(@"c:\old", @"D:\New");

            settings.Migrate(migration);
            Assert.Equal(@"D:\New\cnt.txt", settings.CounterFileName);

            // An empty counter file name has no folder to move and stays empty.
            settings.CounterFileName = "";
            settings.Migrate(migration);
            Assert.Equal("", settings.CounterFileName);
        }
    }
}
