/*
 * Gives each test a private folder under the system temp path, writes input PDFs and workflow
 * documents, runs a printer the way the host calls it, and reads back page text and barcodes. The
 * workspace is also the printers' progress sink, so every message they report lands in Messages
 * for the tests to inspect. Create one per test in a using block; Dispose removes the folder
 * together with every file the printers wrote into it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Aspose.Pdf;
using Aspose.Pdf.Text;
using CEActAnnotations.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;
using UglyToad.PdfPig;
using Xunit;
using ZXing;

namespace CEActAnnotations.Tests
{
    /// <summary>
    /// A temporary folder of PDF files, the host's process that hands them to a printer, and readers
    /// for what the printers wrote.
    /// </summary>
    public sealed class Workspace : IDisposable, IProgress<ProgressMessage>
    {
        /// <summary>
        /// A fresh GUID in N format, 32 hex digits with no hyphens, keeps each workspace in its own
        /// folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ceact-" + Guid.NewGuid().ToString("N"));
        public readonly List<ProgressMessage> Messages = new List<ProgressMessage>();

        public Workspace()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so output files the printers added go with the inputs.
            Directory.Delete(Folder, true);
        }

        public void Report(ProgressMessage value)
        {
            Messages.Add(value);
        }

        /// <summary>
        /// Without content it only builds the path, which lets tests name an output file they
        /// expect a printer to create.
        /// </summary>
        public string File(string name, string content = null)
        {
            string path = Path.Combine(Folder, name);
            if (content != null)
            {
                System.IO.File.WriteAllText(path, content);
            }
            return path;
        }

        /// <summary>
        /// Writes a PDF whose pages read "Page 1", "Page 2", ..., each at 100, 400 points.
        /// </summary>
        public string Pdf(string name, int pages)
        {
            using (var document = new Document())
            {
                for (int i = 1; i <= pages; i++)
                {
                    // Pages are 1-based, so the page just added is Pages[i].
                    document.Pages.Add();
                    var stamp = new TextStamp("Page " + i) { XIndent = 100, YIndent = 400 };
                    stamp.TextState.Font = FontRepository.FindFont("Arial");
                    stamp.TextState.FontSize = 20;
                    stamp.TextState.ForegroundColor = Aspose.Pdf.Color.FromRgb(System.Drawing.Color.Black);
                    document.Pages[i].AddStamp(stamp);
                }
                // File(name) without content only returns the path, so the PDF is saved there and
                // the same path is returned after the document is closed.
                document.Save(File(name));
            }
            return File(name);
        }

        /// <summary>
        /// A workflow document of one file, with an extraction field for each name and value.
        /// </summary>
        public static WorkflowDocument Document(string file, params string[] nameValues)
        {
            var document = new WorkflowDocument { Media = { new Medium { FileName = file } } };
            // Arguments pair up as name, value: "doctype", "Invoice" gives one field named doctype
            // whose only alternative is Invoice.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                document.ExtractionResults.Results.Add(new ExtractionResult
                {
                    ExtractionField = { Name = nameValues[i] },
                    Alternatives = { new Alternative { Value = nameValues[i + 1] } }
                });
            }
            return document;
        }

        /// <summary>
        /// Runs the printer that the profile is for through IActivity.Execute, as the host does.
        /// </summary>
        public void Run(BaseAnnotationSettings settings, bool ignoreErrors, params WorkflowDocument[] documents)
        {
            // The same array serves as current and all export documents, so the printer sees every
            // document of the run as one batch.
            var process = new DocumentProcess
            {
                CurrentExportDocuments = documents,
                AllExportDocuments = documents,
                ISelectedWorkflow = { IgnoreErrorDocuments = ignoreErrors }
            };
            // Any profile that is not a TextAnnotationSettings goes to the barcode printer.
            IActivity printer = settings is TextAnnotationSettings
                ? new AnnotationTextPrinter(this, 1, CancellationToken.None)
                : (IActivity)new AnnotationBarcodePrinter(this, 1, CancellationToken.None);
            // Execute must return true; an exception passes straight out to the test, which the
            // error tests rely on.
            Assert.True(printer.Execute(process, settings, new FieldPopulator()));
        }

        /// <summary>
        /// LocX 20 and LocY 15 are the millimetre offsets the text position test checks.
        /// </summary>
        public static TextAnnotationSettings TextSettings(string text) => new TextAnnotationSettings
        {
            AnnotationText = text, Height = 12, LocX = 20, LocY = 15
        };

        public static BarcodeAnnotationSettings BarcodeSettings(string text, AnnotationBarcodeTypes type) => new BarcodeAnnotationSettings
        {
            AnnotationText = text, BarcodeType = type, Height = 15, Width = 50, LocX = 20, LocY = 20, Resolution = 150
        };

        public static string[] PageTexts(string pdf)
        {
            using (var document = PdfDocument.Open(pdf))
            {
                // Index 0 holds page one's text.
                return document.GetPages().Select(page => page.Text).ToArray();
            }
        }

        /// <summary>
        /// Decodes every image on a page as a barcode; null for an image that holds none.
        /// </summary>
        public static List<string> Barcodes(string pdf, int pageNumber)
        {
            using (var document = PdfDocument.Open(pdf))
            {
                return document.GetPage(pageNumber).GetImages().Select(image =>
                {
                    // Every image must convert to PNG; otherwise the assertion fails rather than
                    // yielding null.
                    Assert.True(image.TryGetPng(out byte[] png));
                    using (var bitmap = new Bitmap(new MemoryStream(png)))
                    {
                        // TryHarder makes the reader search the image more thoroughly, and Code 39
                        // extended mode is on for Code 39 codes.
                        var reader = new BarcodeReader { Options = { TryHarder = true, UseCode39ExtendedMode = true } };
                        return reader.Decode(bitmap)?.Text;
                    }
                }).ToList();
            }
        }
    }
}
