using System;
using System.IO;
using CEActAnnotations.Settings;
using CECommon.Structures;
using Xunit;

namespace CEActAnnotations.Tests
{
    public class CounterFileTests
    {
        /// <summary>
        /// Stamps "{CECounterFile}" on a one-page document and gives the number it got.
        /// </summary>
        private static string Next(Workspace workspace, BaseAnnotationSettings settings, WorkflowDocument document = null)
        {
            document = document ?? Workspace.Document(workspace.Pdf("in.pdf", 1));
            workspace.Run(settings, false, document);
            return document.AnnotationOutputData.TextAnnotationCntr;
        }

        private static TextAnnotationSettings Counter(Workspace workspace, string content, AnnotationCounterOptions option, int minLength = 0)
        {
            var settings = Workspace.TextSettings("{CECounterFile}");
            settings.CounterFileName = workspace.File("counter.txt", content);
            settings.CounterOption = option;
            settings.CounterFileMinValueLength = minLength;
            return settings;
        }

        [Theory]
        [InlineData(AnnotationCounterOptions.IncrementAfter, "0099", 0, "0099", "0100")]
        [InlineData(AnnotationCounterOptions.IncrementAfter, "7", 3, "7", "008")]
        [InlineData(AnnotationCounterOptions.IncrementBefore, "7", 5, "00008", "00008")]
        [InlineData(AnnotationCounterOptions.None, " 12\n", 5, "12", " 12\n")]
        public void SimpleCounterFile(AnnotationCounterOptions option, string stored, int minLength, string given, string storedAfter)
        {
            using (var workspace = new Workspace())
            {
                var settings = Counter(workspace, stored, option, minLength);

                Assert.Equal(given, Next(workspace, settings));
                Assert.Equal(storedAfter, File.ReadAllText(settings.CounterFileName));
                Assert.False(File.Exists(settings.CounterFileName + ".lck"));
            }
        }

        [Fact]
        public void SimpleCounterFileErrors()
        {
            using (var workspace = new Workspace())
            {
                var settings = Counter(workspace, "abc", AnnotationCounterOptions.IncrementBefore);
                var error = Assert.Throws<Exception>(() => Next(workspace, settings));
                Assert.Contains("Counter file does not contain a valid value", error.Message);
                Assert.False(File.Exists(settings.CounterFileName + ".lck"));

                settings.CounterFileName = workspace.File("missing.txt");
                Assert.Equal("", Next(workspace, settings));
            }
        }

        [Fact]
        public void KeyedCounterFile()
        {
            using (var workspace = new Workspace())
            {
                var settings = Counter(workspace, "INV;5\nCRN ; 10\n", AnnotationCounterOptions.IncrementBefore);
                settings.CounterFileType = CounterFileTypes.Extended;
                settings.CounterFileExtractionFieldName = "doctype";
                string pdf = workspace.Pdf("in.pdf", 1);

                Assert.Equal("11", Next(workspace, settings, Workspace.Document(pdf, "DocType", "crn")));
                Assert.Equal(new[] { "INV;5", "CRN;11" }, File.ReadAllLines(settings.CounterFileName));

                var error = Assert.Throws<Exception>(() => Next(workspace, settings, Workspace.Document(pdf, "DocType", "NEW")));
                Assert.Contains("Requested key cannot be found in the counter file: NEW", error.Message);

                settings.CounterFileAddMissingKey = true;
                Assert.Equal("1", Next(workspace, settings, Workspace.Document(pdf, "DocType", "NEW")));
                Assert.Equal(new[] { "INV;5", "CRN;11", "NEW;1" }, File.ReadAllLines(settings.CounterFileName));

                settings.CounterOption = AnnotationCounterOptions.IncrementAfter;
                settings.CounterFileMinValueLength = 3;
                Assert.Equal("005", Next(workspace, settings, Workspace.Document(pdf, "DocType", "inv")));
                Assert.Equal(new[] { "INV;006", "CRN;11", "NEW;1" }, File.ReadAllLines(settings.CounterFileName));

                // A key with an accented letter still matches after the file is written back.
                File.WriteAllText(settings.CounterFileName, "Société;5\n", System.Text.Encoding.GetEncoding("iso-8859-1"));
                Assert.Equal("005", Next(workspace, settings, Workspace.Document(pdf, "DocType", "Société")));
                Assert.Equal("006", Next(workspace, settings, Workspace.Document(pdf, "DocType", "Société")));
            }
        }

        [Theory]
        [InlineData("INV;5\n", "Other", "Extraction field 'doctype' does not exist")]
        [InlineData("INV;5\nbroken\n", "DocType", "Error processing counter file")]
        public void KeyedCounterFileErrors(string content, string field, string message)
        {
            using (var workspace = new Workspace())
            {
                var settings = Counter(workspace, content, AnnotationCounterOptions.IncrementBefore);
                settings.CounterFileType = CounterFileTypes.Extended;
                settings.CounterFileExtractionFieldName = "doctype";
                var document = Workspace.Document(workspace.Pdf("in.pdf", 1), field, "INV");

                Assert.Contains(message, Assert.Throws<Exception>(() => Next(workspace, settings, document)).Message);
                Assert.Equal(content, File.ReadAllText(settings.CounterFileName));
            }
        }
    }
}
