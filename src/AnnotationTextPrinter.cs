using System;
using CECommon.Structures;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using System.IO;
using System.Drawing;
using Aspose.BarCode.Generation;
using CECommon.Interfaces;
using CEActAnnotations.Settings;
using Aspose.Pdf.Text;
using System.Threading;
using Image = System.Drawing.Image;
using System.Linq;

namespace CEActAnnotations
{
    /// <summary>
    /// Text annotation printer.
    /// </summary>
    public class AnnotationTextPrinter : AnnotationBasePrinter
    {
        #region constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="progress">Progress object</param>
        /// <param name="processId">Unique process identifier.</param>
        /// <param name="ct">Cancellation token.</param>
        public AnnotationTextPrinter(IProgress<ProgressMessage> progress, int processId, CancellationToken ct) : base(progress, processId, ct)
        {
        }
        #endregion
        #region public methods
        /// <summary>
        /// Executes the text annotation printer for each file in the batch.
        /// </summary>
        /// <param name="docProcess">Current document process.</param>
        /// <param name="baseSettings">Text annoation settings.</param>
        /// <param name="pop">Field populator.</param>
        /// <returns>True if success and False if user document should be skipped/quarantined.</returns>
        public override bool Execute(IDocumentProcess docProcess, CECommon.Settings.SettingsProfile baseSettings, IFieldPopulator pop)
        {
            TextAnnotationSettings settings = baseSettings as TextAnnotationSettings;
            foreach (WorkflowDocument doc in docProcess.CurrentExportDocuments)
            {
                try
                {
                    docProcess.SelectedDocument = doc;
                    String textVal = pop.ConvertText(settings.AnnotationText, docProcess);
                    String cntrFile = pop.ConvertText(settings.CounterFileName, docProcess);
                    // The selection is needed only while field placeholders are converted and is
                    // cleared before printing.
                    docProcess.SelectedDocument = null;
                    for (int i = 0; i < doc.Media.Count; i++)
                    {
                        if (doc.AnnotationOutputData == null)
                        {
                            doc.AnnotationOutputData = new AnnotationOutputData();
                        }
                        PrintText(doc, doc.Media[i], settings, textVal, cntrFile, doc.AnnotationOutputData);
                    }

                }
                catch (Exception ex)
                {
                    // Rejecting a document is only allowed while another export document remains;
                    // otherwise the error stops the whole process.
                    if (docProcess.ISelectedWorkflow.IgnoreErrorDocuments && docProcess.AllExportDocuments.Any(p => p != doc && p.DocumentState.State != DocumentState.DocumentStates.RejectDocument))
                    {
                        doc.DocumentState.State = DocumentState.DocumentStates.RejectDocument;
                        doc.DocumentState.Note = ex.Message;
                        progress.Report(new ProgressMessage("Error processing file: " + doc.Media[0].FileName + ". File will be ignored from further processing. Message: " + ex.Message, docProcess.ProcessId, ProgressTypes.Error));
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return true;
        }
        #endregion
        #region public text methods
        /// <summary>
        /// Print a line of text on the pages of a medium.
        /// </summary>
        /// <param name="wfDoc">Current workflow document.</param>
        /// <param name="medium">Current medium.</param>
        /// <param name="settings">Text printer settings.</param>
        /// <param name="annotationText">Text to print.</param>
        /// <param name="cntrFileName">Barcode counter filename.</param>
        /// <param name="output">Annotation output data.</param>
        public void PrintText(WorkflowDocument wfDoc, Medium medium, TextAnnotationSettings settings, String annotationText, String cntrFileName, AnnotationOutputData output)
        {
            if (Path.GetExtension(medium.FileName).ToUpper().Replace(".", "").Equals("PDF"))
            {
                PrintTextToPdf(medium, settings, wfDoc, cntrFileName, output, annotationText);
            }
            else
            {
                throw new Exception("Text annotations can only be applied to PDF");
            }
        }

        private string GetNextAnnotationValue(WorkflowDocument wfDoc, TextAnnotationSettings settings, string annotationText, string cntrFileName, AnnotationOutputData output)
        {
            // Check if annotationtext contains {CECounterFile} parameter - if so, a barcode counter file will be used instead the normal annotation text
            int cntrFilePos = annotationText.ToLower().IndexOf("{cecounterfile}");
            if (cntrFilePos >= 0)
            {
                if (settings.CounterFileType == CounterFileTypes.Simple)
                {
                    output.TextAnnotationCntr = UpdateBarcodeCounterSimple(cntrFileName, settings.CounterOption, settings);
                }
                else
                {
                    output.TextAnnotationCntr = UpdateBarcodeCounterExtended(cntrFileName, settings.CounterOption, wfDoc, settings);                    
                }

                // The literal "{cecounterfile}" is 15 characters long; only its first occurrence,
                // found ignoring case, is replaced.
                output.TextAnnotationValue = annotationText.Substring(0, cntrFilePos) + output.TextAnnotationCntr + annotationText.Substring(cntrFilePos + 15);
            }
            else
            {
                output.TextAnnotationValue = annotationText;
            }

            return output.TextAnnotationValue;
        }
        #endregion

        #region public PDF methods
        /// <summary>
        /// Print text to a PDF-file.
        /// </summary>
        /// <param name="medium">Current medium.</param>
        /// <param name="settings">Text printer settings.</param>
        /// <param name="wfDoc">Current workflow document.</param>
        /// <param name="cntrFileName">Barcode counter filename.</param>
        /// <param name="output">Annotation output data.</param>
        /// <param name="orgAnnotationText">Text to annotate.</param>
        public void PrintTextToPdf(Medium medium, TextAnnotationSettings settings, WorkflowDocument wfDoc, String cntrFileName, AnnotationOutputData output, String orgAnnotationText)
        {
            progress.Report(new ProgressMessage("Adding text to file: " + Path.GetFileName(medium.FileName), processId, ProgressTypes.Busy));
            // Update the original file with new pdf document which may also contain some margins
            String newFileName = medium.FileName.Replace(Path.GetFileName(medium.FileName), Path.GetFileNameWithoutExtension(medium.FileName) + "_txt" + Path.GetExtension(medium.FileName));

            // The source is read into memory, so the rebuilt file can be saved over it.
            using (Document inputDocument = new Document(new MemoryStream(File.ReadAllBytes(medium.FileName))))
            {
                try
                {
                    // This is a trial conversion into a discarded stream. A FormatException
                    // triggers rebuilding the file page by page over the original, and other
                    // errors are ignored.
                    inputDocument.Convert(new MemoryStream(), PdfFormat.v_1_4, ConvertErrorAction.Delete);
                }
                catch (Exception ex)
                {
                    if (ex is FormatException)
                    {
                        using (Document tmpDoc = new Document())
                        {
                            foreach (Page p in inputDocument.Pages)
                            {
                                tmpDoc.Pages.Add(p);
                                p.Dispose();
                            }
                            tmpDoc.Save(medium.FileName, SaveFormat.Pdf);
                        }
                    }

                }
            }

            // Add page to existing PDF file for additional margins if required (when border settings are used)
            medium.FileName = AddPageMarginsPdf(settings, medium, wfDoc);

            // The blank page is inserted and saved to memory, then reloaded, so stamping sees the
            // final page numbering.
            using (MemoryStream ms = new MemoryStream())
            {
                using (Document doc = new Document(medium.FileName))
                {
                    AddPageToPdf(settings.PageLocation, doc, medium, wfDoc);
                    doc.Save(ms);
                }

                // Update the file
                using (Document doc = new Document(ms))
                {
                    int startPage = 0;
                    int endPage = 0;
                    if (settings.DocumentLocation.Equals(DocumentLocations.FirstPage))
                    {
                        startPage = 1;
                        endPage = 1;
                    }
                    else if (settings.DocumentLocation.Equals(DocumentLocations.EveryPage))
                    {
                        startPage = 1;
                        endPage = doc.Pages.Count;
                    }
                    else if (settings.DocumentLocation.ToString().StartsWith("Page"))
                    {
                        startPage = Convert.ToInt32(settings.DocumentLocation.ToString().Substring("Page".Length));
                        // A page past the last one gets no stamp.
                        endPage = Math.Min(startPage, doc.Pages.Count);
                    }
                    // The counter is fetched once per stamped page, so with EveryPage and an
                    // increment option each page gets its own number.
                    for (int i = startPage; i <= endPage; i++)
                    {
                        // Check if annotationtext contains {CECounterFile} parameter - if so, a barcode counter file will be used instead the normal annotation text
                        string annotationVal = GetNextAnnotationValue(wfDoc, settings, orgAnnotationText, cntrFileName, output);

                        // Calulcate the black border to set the correct location of the box in mmm
                        int pageHeight = (int)doc.Pages[i].MediaBox.Height;
                        int pageWidth = (int)doc.Pages[i].MediaBox.Width;
                        // 2.8346457 points make one millimetre, so the LocX and LocY settings are
                        // in millimetres; 0.35277778 mm is one point, converting the font height
                        // for the top-down Y origin.
                        float pageHeightMm = pageHeight / 2.8346457f;
                        float pageWidthMm = pageWidth / 2.8346457f;
                        float pointsPerMm = pageWidth / pageWidthMm;
                        float imgXPosition = pointsPerMm * settings.LocX;
                        float imgYPosition = (pageHeightMm - settings.LocY - (0.35277778f * settings.Height)) * (pageHeight / pageHeightMm);
                        imgXPosition = imgXPosition < 0 ? 0 : imgXPosition > pageWidth ? pageWidth : imgXPosition;
                        // The position is clamped into the page box so the stamp never starts
                        // outside the page.
                        imgYPosition = imgYPosition < 0 ? 0 : imgYPosition > pageHeight ? pageHeight : imgYPosition;

                        // this is the equivalent of the text annotation only we use a cstamp
                        TextStamp textStamp = new TextStamp(annotationVal)
                        {
                            Background = false,
                            Opacity = 1,
                            XIndent = imgXPosition,
                            YIndent = imgYPosition
                        };
                        Rotation rotationVal;
                        switch (settings.Rotation)
                        {
                            // Aspose's rotation runs opposite to the configured angle, so 90 maps
                            // to on270 and 270 maps to on90.
                            case 0:
                                rotationVal = Rotation.None;
                                break;
                            case 90:
                                rotationVal = Rotation.on270;
                                break;
                            case 180:
                                rotationVal = Rotation.on180;
                                break;
                            case 270:
                                rotationVal = Rotation.on90;
                                break;
                            default:
                                throw new Exception(string.Format("Invalid text rotation '{0}'. Only 0, 90, 180, 270 are valid.", settings.Rotation));
                        }
                        textStamp.Rotate = rotationVal;
                        textStamp.TextState.Font = FontRepository.FindFont("Arial");
                        textStamp.TextState.FontSize = settings.Height;
                        textStamp.TextState.ForegroundColor = Aspose.Pdf.Color.FromRgb(System.Drawing.Color.Black);
                        doc.Pages[i].AddStamp(textStamp);
                    }
                    doc.Save(newFileName);
                }
            }

            // From here on the medium points at the stamped "_txt" copy, so later steps work on
            // it.
            medium.FileName = newFileName;
        }
        #endregion
    }
}
