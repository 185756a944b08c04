// Does the workflow host's part for a try: loads a profile, hands the activities a batch of files
// through IActivity.Execute and prints what became of each document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CEActAnnotations.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;

namespace CEActAnnotations.Example
{
    public static class Program
    {
        private const string Usage = "usage: text|barcode <profile.xml> <file.pdf>... [name=value]... [--ignore-errors]\n"
            + "       separator <barcodeType> <barcodeText> <doctype> <out.pdf>";

        public static int Main(string[] args)
        {
            try
            {
                if (args.Length == 5 && args[0] == "separator")
                {
                    var barcodeType = (AnnotationBarcodeTypes)Enum.Parse(typeof(AnnotationBarcodeTypes), args[1], true);
                    new SeparatorSheetGenerator().GenerateSeparator(barcodeType, args[2], args[3], Path.GetFullPath(args[4]));
                    Console.WriteLine(Path.GetFullPath(args[4]));
                    return 0;
                }
                if (args.Length < 3 || (args[0] != "text" && args[0] != "barcode"))
                {
                    Console.WriteLine(Usage);
                    return 1;
                }
                return Annotate(args);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }

        private static int Annotate(string[] args)
        {
            bool text = args[0] == "text";
            SettingsProfile settings = text ? new TextAnnotationSettings() : (SettingsProfile)new BarcodeAnnotationSettings();
            var xml = new XmlDocument();
            xml.Load(args[1]);
            settings.LoadFromXml(xml.DocumentElement, true);
            List<ValidateResult> errors = settings.Validate();
            errors.ForEach(e => Console.WriteLine(e.Message));
            if (errors.Count > 0)
            {
                return 1;
            }

            string[] rest = args.Skip(2).Where(a => a != "--ignore-errors").ToArray();
            var documents = rest.Where(a => !a.Contains("=")).Select(file => new WorkflowDocument
            {
                Media = { new Medium { FileName = Path.GetFullPath(file) } },
                ExtractionResults = { Results = rest.Where(a => a.Contains("=")).Select(Field).ToList() }
            }).ToList();
            var process = new DocumentProcess
            {
                CurrentExportDocuments = documents,
                AllExportDocuments = documents,
                ISelectedWorkflow = new Workflow { IgnoreErrorDocuments = args.Contains("--ignore-errors") }
            };

            var progress = new ConsoleProgress();
            IActivity activity = text
                ? new AnnotationTextPrinter(progress, process.ProcessId, CancellationToken.None)
                : (IActivity)new AnnotationBarcodePrinter(progress, process.ProcessId, CancellationToken.None);
            activity.Execute(process, settings, new FieldPopulator());

            foreach (WorkflowDocument document in documents)
            {
                Console.WriteLine("{0}: {1} {2}", document.Media[0].FileName, document.DocumentState.State, document.DocumentState.Note);
            }
            return 0;
        }

        private static IExtractionResult Field(string nameValue)
        {
            string[] parts = nameValue.Split(new[] { '=' }, 2);
            return new ExtractionResult
            {
                ExtractionField = { Name = parts[0] },
                Alternatives = { new Alternative { Value = parts[1] } }
            };
        }

        /// <summary>
        /// Prints each message at once, as the host's progress window shows it.
        /// </summary>
        private class ConsoleProgress : IProgress<ProgressMessage>
        {
            public void Report(ProgressMessage value)
            {
                Console.WriteLine("{0}: {1}", value.Type, value.Message);
            }
        }
    }
}
