/*
 * Provides the shared machinery for annotation printers that stamp PDF media in a workflow
 * document. AddPageToPdf inserts blank pages and shifts the zero-based page indices stored in the
 * medium and in the extraction alternatives of that medium. The two counter methods read a counter
 * from a plain or key;value file, may increment it and write it back, holding a ".lck" file as a
 * lock and retrying while another process holds it. AddPageMarginsPdf shrinks page content into
 * percentage margins, writes a "_bd" copy and moves OCR word and alternative zones by the same
 * mapping. The text printer calls AddPageMarginsPdf before AddPageToPdf, so the zones are remapped
 * before blank pages shift their indices.
 */
using System;
using System.Collections.Generic;
using CECommon.Structures;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using CECommon.Processing;
using CECommon.Interfaces;
using CEActAnnotations.Settings;
using System.IO;
using System.Threading;
using CECommon.Settings;
using CEActRouting.Settings;
using System.Linq;

namespace CEActAnnotations
{
    /// <summary>
    /// Abstract annotationprinter.
    /// </summary>
    public abstract class AnnotationBasePrinter : IActivity, IDisposable
    {
        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="progress">Progress object</param>
        /// <param name="processId">Unique process identifier.</param>
        /// <param name="ct">Cancellation token.</param>
        public AnnotationBasePrinter(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.ct = ct;
            // processId is passed into the progress messages that derived printers report.
            this.processId = processId;
        }
        #endregion

        #region members
        /// <summary>
        /// Progress object for sending progress (errors) back to UI
        /// </summary>
        protected IProgress<ProgressMessage> progress;
        /// <summary>
        /// Cancellation token.
        /// </summary>
        protected CancellationToken ct;
        /// <summary>
        /// Thread identification.
        /// </summary>
        protected int processId;
        #endregion
        #region public methods
        /// <summary>
        /// Execute abstract method.
        /// </summary>
        /// <param name="docProcess">Document process.</param>
        /// <param name="settings">Settings object must be an AnnotationBaseSettings derived class.</param>
        /// <param name="pop">Field populator.</param>
        /// <returns>True if success, otherwise False</returns>
        public abstract bool Execute(IDocumentProcess docProcess, SettingsProfile settings, IFieldPopulator pop);
        #endregion

        #region protected methods
        /// <summary>
        /// Adds an empty page to a PDF file at the given location
        /// </summary>
        /// <param name="pageLocation">Page location to insert a page.</param>
        /// <param name="doc">Document target to insert the page into.</param>
        /// <param name="medium">Medium.</param>
        /// <param name="wfDoc">Current workflow document.</param>
        /// <returns>True if page is added or is set by settings to not insert an extra page and False if an invalid option has been given.</returns>
        protected Boolean AddPageToPdf(PageLocations pageLocation, Document doc, Medium medium, WorkflowDocument wfDoc)
        {
            // Stays true for every known location, even when the document is too short and nothing
            // is inserted; only an unrecognised enum value yields false.
            bool bSuccess = true;
            // Zero-based indices of the new blank pages, later used to shift stored page indices
            // of the medium and of the alternatives.
            List<int> addedPages = new List<int>();
            switch (pageLocation)
            {
                case PageLocations.Page1: // add page on first position
                    // Aspose page numbers are one-based, so Insert(1) puts a blank page before the
                    // current first page, which is zero-based index 0.
                    doc.Pages.Insert(1);
                    addedPages.Add(0);
                    break;
                case PageLocations.Page2: // add page on second position
                    // Page2 to Page10 insert only when the document already has at least that many
                    // pages; Page5 on a 3-page document inserts nothing and still returns true.
                    if (doc.Pages.Count >= 2)
                    {
                        doc.Pages.Insert(2);
                        addedPages.Add(1);
                    }
                    break;
                case PageLocations.Page3: // add page on third position
                    if (doc.Pages.Count >= 3)
                    {
                        doc.Pages.Insert(3);
                        addedPages.Add(2);
                    }
                    break;
                case PageLocations.Page4: // add page on fourth position
                    if (doc.Pages.Count >= 4)
                    {
                        doc.Pages.Insert(4);
                        addedPages.Add(3);
                    }
                    break;
                case PageLocations.Page5: // add page on fifth position
                    if (doc.Pages.Count >= 5)
                    {
                        doc.Pages.Insert(5);
                        addedPages.Add(4);
                    }
                    break;
                case PageLocations.Page6: // add page on sixth position
                    if (doc.Pages.Count >= 6)
                    {
                        doc.Pages.Insert(6);
                        addedPages.Add(5);
                    }
                    break;
                case PageLocations.Page7: // add page on seventh position
                    if (doc.Pages.Count >= 7)
                    {
                        doc.Pages.Insert(7);
                        addedPages.Add(6);
                    }
                    break;
                case PageLocations.Page8: // add page on eigth position
                    if (doc.Pages.Count >= 8)
                    {
                        doc.Pages.Insert(8);
                        addedPages.Add(7);
                    }
                    break;
                case PageLocations.Page9: // add page on ninth position
                    if (doc.Pages.Count >= 9)
                    {
                        doc.Pages.Insert(9);
                        addedPages.Add(8);
                    }
                    break;
                case PageLocations.Page10: // add page on tenth position
                    if (doc.Pages.Count >= 10)
                    {
                        doc.Pages.Insert(10);
                        addedPages.Add(9);
                    }
                    break;
                case PageLocations.PageLast: // add page on last position
                    // The page is appended after every existing page, so no stored index moves;
                    // nothing is recorded and no shifting happens for this case.
                    doc.Pages.Add();
                    break;
                case PageLocations.BeforeEveryPage: // add page before every existing page
                    // Runs from the last page down, so each insert happens below positions that
                    // have already been handled. With 3 pages it inserts at 3, 2, 1 and records 2,
                    // 1, 0, giving blank, p1, blank, p2, blank, p3.
                    for (int x = doc.Pages.Count; x > 0; x--)
                    {
                        doc.Pages.Insert(x);
                        addedPages.Add(x - 1);
                    }
                    break;
                default: // invalid page location
                    bSuccess = false;
                    break;
            }
            // A null wfDoc falls back to 0, but the alternatives are then skipped. A medium that
            // is not in Media gives -1, so no alternative matches.
            int mediaIndex = wfDoc?.Media.IndexOf(medium) ?? 0;
            // Walks the inserted positions in the order they were added, from the highest to the
            // lowest, so each shift of page indices is applied against positions that earlier
            // shifts have not yet moved.
            for (int x = 0; x < addedPages.Count; x++)
            {
                medium.UpdateInsertedPage(addedPages[x]);
                if (wfDoc != null)
                {
                    foreach (IExtractionResult extractionResult in wfDoc.ExtractionResults.Results)
                    {
                        foreach (IAlternative alternative in extractionResult.Alternatives.Where(p => p.MediaIndex == mediaIndex))
                        {
                            // An alternative on or after the new index moves down one page. For
                            // BeforeEveryPage on 3 pages, an alternative on index 2 goes 2→3
                            // (x=2), 3→4 (x=1), 4→5 (x=0), which is where p3 now sits.
                            if (alternative.PageIndex >= addedPages[x])
                            {
                                alternative.PageIndex = alternative.PageIndex + 1;
                            }
                        }
                    }
                }
            }
            return bSuccess;
        }
        /// <summary>
        /// Update barcode counter and retrieve next counter.
        /// </summary>
        /// <param name="sFile">File location</param>
        /// <param name="counterOption">Counter option</param>
        /// <param name="settings">Current settings.</param>
        /// <returns>Next counter number which should be used if none exists or 0 or some internal error has occurred.</returns>
        protected String UpdateBarcodeCounterSimple(String sFile, AnnotationCounterOptions counterOption, BaseAnnotationSettings settings)
        {
            // The path is resolved through ProjectsCollection.ParseRelativePath with the project
            // id, so a project-relative counter file name also works.
            sFile = ProjectsCollection.ParseRelativePath(sFile, settings.ProjectId);
            // Start time for the 20 second wait on a locked counter file.
            DateTime start = DateTime.Now;
            // A missing counter file is not an error: the caller gets an empty string, which then
            // replaces the counter placeholder.
            if (File.Exists(sFile))
            {
                bool success = false;
                while (!success)
                {
                    // success loop
                    try
                    {
                        // The lock stream on the next line is opened with CreateNew, so it fails
                        // while another holder's ".lck" file exists. DeleteOnClose removes the
                        // lock when the stream is disposed as the try block is left.
                        String sRetVal = "";
                        using FileStream lockstrm = new FileStream(sFile + ".lck", FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                        // The whole trimmed file content is the counter; the file is read only
                        // after the lock is held.
                        String sCntrTxt = File.ReadAllText(sFile).Trim();
                        double dblCntr = 0;
                        try
                        {
                            // Any parse failure is replaced by a message without the lock phrases,
                            // so the catch below wraps it and rethrows instead of retrying.
                            dblCntr = double.Parse(sCntrTxt);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Counter file does not contain a valid value");
                        }
                        switch (counterOption)
                        {
                            case AnnotationCounterOptions.IncrementAfter: // increment counter after printing
                                // The current text is returned unchanged and the next value is
                                // written, left-padded with zeros to the longer of the old length
                                // and CounterFileMinValueLength. For "0041" the method returns
                                // "0041" and writes "0042"; for "99" with a minimum of 0 it writes
                                // "100".
                                sRetVal = sCntrTxt;
                                dblCntr++;
                                String sWriteTxt = dblCntr.ToString("0");
                                while (sWriteTxt.Length < Math.Max(sCntrTxt.Length, settings.CounterFileMinValueLength))
                                    sWriteTxt = "0" + sWriteTxt;
                                File.WriteAllText(sFile, sWriteTxt);
                                break;
                            case AnnotationCounterOptions.IncrementBefore: // increment counter before printing
                                // The incremented value is both written and returned, padded the
                                // same way: "0041" gives "0042".
                                dblCntr++;
                                sRetVal = dblCntr.ToString("0");
                                while (sRetVal.Length < Math.Max(sCntrTxt.Length, settings.CounterFileMinValueLength))
                                    sRetVal = "0" + sRetVal;
                                File.WriteAllText(sFile, sRetVal);
                                break;
                            case AnnotationCounterOptions.None: // do not increment
                                // Read-only: the file is left as it is.
                                sRetVal = sCntrTxt;
                                break;
                            default:
                                // This exception is wrapped by the catch below and ends the loop.
                                throw new Exception("Invalid counteroption: " + counterOption.ToString());
                        }
                        success = true;
                        // Returning disposes the lock stream, which deletes the ".lck" file.
                        return sRetVal;
                    }
                    catch (Exception ex)
                    {
                        // Error message System.IO.IOException: The process can not open the fiel because it's being used by another process. These messages indicate another process or thread is busy and we should wait.
                        if (!ex.Message.Contains("being used by another process") && !ex.Message.Contains("already exists"))
                        {
                            // Failures other than lock conflicts, such as a bad value or an
                            // invalid option, are rethrown with the file path and end the retry
                            // loop.
                            File.Delete(sFile + ".lck");
                            throw new Exception(String.Format("Error processing counter file '{0}'. Message: {1}", sFile, ex.Message));
                        }
                        else
                            if (DateTime.Now.Subtract(start).Seconds > 20)
                            {
                                // A lock conflict is retried after a 300 ms sleep. The timeout
                                // test reads the Seconds component of the elapsed TimeSpan.
                                throw new Exception(String.Format("Timeout processing counter file '{0}'. File was locked for more then 20 seconds.", sFile));
                            }
                            else
                                Thread.Sleep(300);
                    }
                }
            }
            else // if the counter-file does not exist - return an empty string
                return "";
            return "";
        }

        /// <summary>
        /// Update barcode counter and retrieve next counter.
        /// </summary>
        /// <param name="sFile">File location</param>
        /// <param name="counterOption">Counter option</param>
        /// <param name="doc">Current workflow document.</param>
        /// <param name="settings">Current settings.</param>
        /// <returns>Next counter number which should be used if none exists or 0 or some internal error has occurred.</returns>
        protected String UpdateBarcodeCounterExtended(String sFile, AnnotationCounterOptions counterOption, WorkflowDocument doc, BaseAnnotationSettings settings)
        {
            // Same path resolution, lock file and retry handling as UpdateBarcodeCounterSimple,
            // but the file holds one key;value entry per line.
            sFile = ProjectsCollection.ParseRelativePath(sFile, settings.ProjectId);
            DateTime start = DateTime.Now;
            if (File.Exists(sFile))
            {
                bool success = false;
                while (!success)
                {
                    // success loop
                    try
                    {
                        string sRetVal = "";
                        // The key field is found by a case-insensitive name match. If
                        // ExtractionResults is null, field is null and the exception below is
                        // thrown.
                        IExtractionResult field = (doc.ExtractionResults?.Results.FirstOrDefault(p => p.ExtractionField.Name.ToLower().Equals(settings.CounterFileExtractionFieldName.ToLower())));
                        if (field == null)
                        {
                            throw new Exception("Error updating counter file. Extraction field '" + settings.CounterFileExtractionFieldName + "' does not exist");
                        }
                        // The first alternative must have a non-blank value; it also becomes the
                        // key for a new entry when no key matches.
                        if (!field.Alternatives.Any() || string.IsNullOrWhiteSpace(field.Alternatives.First().Value))
                        {
                            throw new Exception("Error updating counter file. Extraction field '" + settings.CounterFileExtractionFieldName + "' is empty");
                        }

                        using FileStream lockstrm = new FileStream(sFile + ".lck", FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                        // The entries are read only after the lock on the previous line is
                        // acquired.
                        List<CounterFileData> cntrFileData = new List<CounterFileData>();
                        // Lines are read as ISO-8859-1 and split on ';' with empty parts dropped.
                        // A line with fewer than two parts, such as a blank line, throws and is
                        // reported as a processing error. Parts after the second are not kept on
                        // rewrite.
                        string[] allLines = File.ReadAllLines(sFile, System.Text.Encoding.GetEncoding("iso-8859-1"));
                        var seperator = new[] { ";" };
                        foreach (var line in allLines)
                        {
                            string[] dataLine = line.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
                            // CounterFileData trims the key and the value.
                            CounterFileData cntrDataLine = new CounterFileData(dataLine[0], dataLine[1]);
                            cntrFileData.Add(cntrDataLine);
                        }

                        bool newKeyAdded = false;
                        // Picks the first file entry, in file order, whose key equals the value of
                        // any alternative, ignoring case.
                        CounterFileData foundKey = cntrFileData.FirstOrDefault(p => field.Alternatives.Any(q => q.Value.Equals(p.Key, StringComparison.InvariantCultureIgnoreCase)));
                        if (foundKey == null)
                        {
                            // A missing key is added with value "1" and is appended after the
                            // existing entries when the file is written.
                            if (settings.CounterFileAddMissingKey)
                            {
                                foundKey = new CounterFileData(field.Alternatives.First().Value, "1");
                                cntrFileData.Add(foundKey);
                                newKeyAdded = true;
                            }
                            else
                            {
                                // Without CounterFileAddMissingKey, an unknown key fails the
                                // document.
                                throw new Exception("Requested key cannot be found in the counter file: " + field.Alternatives.FirstOrDefault()?.Value);
                            }
                        }

                        double dblCntr = 0;
                        try
                        {
                            // double.Parse follows the current culture.
                            dblCntr = double.Parse(foundKey.Value);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Counter file does not contain a valid value");
                        }

                        System.Text.StringBuilder sbWriteTxt = new System.Text.StringBuilder();
                        switch (counterOption)
                        {
                            case AnnotationCounterOptions.IncrementAfter: // increment counter after printing
                                // The returned value is the current one padded to the minimum
                                // length, and the incremented value is stored. With "7" and a
                                // minimum of 3 it returns "007" and stores "008"; a newly added
                                // key returns "001" and stores "002".
                                sRetVal = foundKey.Value;
                                while (sRetVal.Length < Math.Max(foundKey.Value.Length, settings.CounterFileMinValueLength))
                                    sRetVal = "0" + sRetVal;
                                dblCntr++;
                                String sWriteAfterCntr = dblCntr.ToString("0");
                                while (sWriteAfterCntr.Length < Math.Max(foundKey.Value.Length, settings.CounterFileMinValueLength))
                                    sWriteAfterCntr = "0" + sWriteAfterCntr;
                                foundKey.Value = sWriteAfterCntr;
                                // Every entry is written back in its original order, so the other
                                // keys keep their values.
                                foreach (CounterFileData cntrDataLine in cntrFileData)
                                {
                                    sbWriteTxt.AppendLine(cntrDataLine.Key + ";" + cntrDataLine.Value);
                                }
                                File.WriteAllText(sFile, sbWriteTxt.ToString(), System.Text.Encoding.GetEncoding("iso-8859-1"));
                                break;
                            case AnnotationCounterOptions.IncrementBefore: // increment counter before printing
                                // A newly added key is not incremented, so its first use returns
                                // and stores "1", padded. An existing "7" with a minimum of 3
                                // becomes "008".
                                if (!newKeyAdded)
                                {
                                    dblCntr++;
                                }

                                sRetVal = dblCntr.ToString("0");
                                while (sRetVal.Length < Math.Max(foundKey.Value.Length, settings.CounterFileMinValueLength))
                                    sRetVal = "0" + sRetVal;
                                foundKey.Value = sRetVal;
                                foreach (CounterFileData cntrDataLine in cntrFileData)
                                {
                                    sbWriteTxt.AppendLine(cntrDataLine.Key + ";" + cntrDataLine.Value);
                                }
                                File.WriteAllText(sFile, sbWriteTxt.ToString(), System.Text.Encoding.GetEncoding("iso-8859-1"));
                                break;
                            case AnnotationCounterOptions.None: // do not increment
                                // Returns the raw value without padding and writes nothing, so a
                                // newly added key is not saved either.
                                sRetVal = foundKey.Value;
                                break;
                            default:
                                throw new Exception("Invalid counteroption: " + counterOption.ToString());
                        }
                        success = true;
                        return sRetVal;
                    }
                    catch (Exception ex)
                    {
                        // Error message System.IO.IOException: The process can not open the fiel because it's being used by another process. These messages indicate another process or thread is busy and we should wait.
                        if (!ex.Message.Contains("being used by another process") && !ex.Message.Contains("already exists"))
                        {
                            // Same error and timeout handling as the simple variant.
                            File.Delete(sFile + ".lck");
                            throw new Exception(String.Format("Error processing counter file '{0}'. Message: {1}", sFile, ex.Message));
                        }
                        else
                            if (DateTime.Now.Subtract(start).Seconds > 20)
                            {
                                throw new Exception(String.Format("Timeout processing counter file '{0}'. File was locked for more then 20 seconds.", sFile));
                            }
                            else
                                Thread.Sleep(300);
                    }
                }
            }
            else // if the counter-file does not exist - return an empty string
                return "";
            return "";
        }

        /// <summary>
        /// Dummy implementation to avoid sonar rule S3881
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region protected PDF methods
        /// <summary>
        /// Applies the configured page margins to the PDF file before text annotation insertion.
        /// </summary>
        /// <param name="settings">Annotation settings holding the borders.</param>
        /// <param name="medium">Current medium.</param>
        /// <param name="wfDoc">Current workflow document.</param>
        /// <returns>File name of the resized PDF, or the original file name if no borders are set.</returns>
        protected string AddPageMarginsPdf(BaseAnnotationSettings settings, Medium medium, WorkflowDocument wfDoc)
        {
            // With no border above 0, the original file name is returned and no zones change.
            if (settings.BorderTop > 0 || settings.BorderBottom > 0 || settings.BorderLeft > 0 || settings.BorderRight > 0)
            {
                List<int> affectedPageIndices = new List<int>();
                PdfFileEditor pdfEditor = new PdfFileEditor();
                // Each border is a percentage of page size for the margin on that side; content
                // width and height are passed as null.
                PdfFileEditor.ContentsResizeParameters resizeParameters = 
                    new PdfFileEditor.ContentsResizeParameters(
                        PdfFileEditor.ContentsResizeValue.Percents(settings.BorderLeft),
                        null,
                        PdfFileEditor.ContentsResizeValue.Percents(settings.BorderRight),
                        PdfFileEditor.ContentsResizeValue.Percents(settings.BorderTop),
                        null,
                        PdfFileEditor.ContentsResizeValue.Percents(settings.BorderBottom));

                // One-based inclusive page range that gets the margins.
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
                    using Document doc = new Document(medium.FileName);
                    // The document is opened only to count its pages.
                    endPage = doc.Pages.Count;
                }
                else if (settings.DocumentLocation.ToString().StartsWith("Page"))
                {
                    // The whole number after "Page" is parsed, so Page10 gives page 10.
                    startPage = Convert.ToInt32(settings.DocumentLocation.ToString().Substring("Page".Length));
                    // A single page is resized for a PageN location.
                    endPage = startPage;
                }
                List<Int32> rgiPageNumFullDoc = new List<int>();
                for (int i = startPage; i <= endPage; i++)
                {
                    // The zones use zero-based indices while ResizeContents takes one-based page
                    // numbers; Page3 gives [2] and [3].
                    affectedPageIndices.Add(i - 1);
                    rgiPageNumFullDoc.Add(i);
                }
                // "_bd" is added before the extension, for example "scan.pdf" becomes
                // "scan_bd.pdf"; the original file is left in place.
                String sTmpFile = medium.FileName.Replace(Path.GetFileName(medium.FileName), Path.GetFileNameWithoutExtension(medium.FileName) + "_bd" + Path.GetExtension(medium.FileName));
                // The resized PDF goes to the new file; medium.FileName is not changed here, so
                // the caller must use the returned name.
                pdfEditor.ResizeContents(medium.FileName, sTmpFile, rgiPageNumFullDoc.ToArray(), resizeParameters);
                ApplyBordersToOcrZones(medium, settings, affectedPageIndices);
                // wfDoc is dereferenced here, so unlike AddPageToPdf this method needs a workflow
                // document.
                ApplyBordersToAlternativeZones(wfDoc, settings, affectedPageIndices, wfDoc.Media.IndexOf(medium));

                return sTmpFile;
            }
            return medium.FileName;
        }

        /// <summary>
        /// Apply borders to ocr zones in pdf document. 
        /// </summary>
        /// <param name="medium">Medium holding the OCR results.</param>
        /// <param name="settings">Annotation settings holding the borders.</param>
        /// <param name="affectedPageIndices">Zero based indices of the resized pages.</param>
        protected void ApplyBordersToOcrZones(Medium medium, BaseAnnotationSettings settings, List<int> affectedPageIndices)
        {
            if (settings.BorderLeft > 0 || settings.BorderTop > 0 || settings.BorderRight > 0 || settings.BorderBottom > 0)
            {
                // The formulas treat word coordinates as fractions of page size, with Right = Left
                // + Width and Bottom = Top + Height.
                foreach (OcrResult ocrResult in medium.OcrResults)
                {
                    foreach (OcrPage ocrPage in ocrResult.Pages)
                    {
                        if (affectedPageIndices.Contains(ocrPage.PageIndex))
                        {
                            foreach (OcrWord word in ocrPage.Words)
                            {
                                // All deltas are computed from the original word values and
                                // applied together at the end. Left and right borders l and r map
                                // x to l + x(1 − l − r), and width becomes Width(1 − l − r); top
                                // and bottom work the same way.
                                double left = 0;
                                double width = 0;
                                double top = 0;
                                double height = 0;

                                if (settings.BorderLeft > 0)
                                {
                                    // Shifts the word right by its share of the left margin: l(1 −
                                    // Left).
                                    left = settings.BorderLeft / 100f * (1f - word.Left);
                                    // The change in width is the new right minus the new left
                                    // minus the old width, that is Width(1 − l) − Width.
                                    width = (word.Right + settings.BorderLeft / 100f * (1f - word.Right)) - (word.Left + left) - word.Width;
                                }

                                if (settings.BorderTop > 0)
                                {
                                    top = settings.BorderTop / 100f * (1f - word.Top);
                                    height = (word.Bottom + (settings.BorderTop / 100f * (1f - word.Bottom))) - (word.Top + top) - word.Height;
                                }

                                if (settings.BorderRight > 0)
                                {
                                    // The right margin pulls x towards 0 by r·Left. Left 0.5 and
                                    // Width 0.2 with l = r = 0.1 gives a net left change of 0 and
                                    // a new width of 0.16, which is 0.2 × 0.8.
                                    left -= settings.BorderRight / 100f * (word.Left);
                                    double r2 = word.Right - (settings.BorderRight / 100f * (word.Right));
                                    width += r2 - (word.Left - (settings.BorderRight / 100f * (word.Left))) - word.Width;
                                }

                                if (settings.BorderBottom > 0)
                                {
                                    // Same as the right border, applied vertically for the bottom
                                    // margin.
                                    top -= settings.BorderBottom / 100f * (word.Top);
                                    double b2 = word.Bottom - (settings.BorderBottom / 100f * (word.Bottom));
                                    height += b2 - (word.Top - (settings.BorderBottom / 100f * (word.Top))) - word.Height;
                                }

                                word.Left += left;
                                word.Width += width;
                                word.Top += top;
                                word.Height += height;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Apply borders to the zones of the extraction alternatives of a document. 
        /// </summary>
        /// <param name="doc">Current workflow document.</param>
        /// <param name="settings">Annotation settings holding the borders.</param>
        /// <param name="affectedPageIndices">Zero based indices of the resized pages.</param>
        /// <param name="mediaIndex">Index of the medium within the document.</param>
        protected void ApplyBordersToAlternativeZones(WorkflowDocument doc, BaseAnnotationSettings settings, List<int> affectedPageIndices, int mediaIndex)
        {
            if (settings.BorderLeft > 0 || settings.BorderTop > 0 || settings.BorderRight > 0 || settings.BorderBottom > 0)
            {
                foreach (IExtractionResult extr in doc.ExtractionResults.Results)
                {
                    // Only alternatives of this medium that have a line of words are moved; the
                    // words are changed in place.
                    foreach (IAlternative alt in extr.Alternatives.Where(p=> p.Line != null && p.MediaIndex == mediaIndex))
                    {
                        foreach(OcrWord word in alt.Line.Words)
                        {
                            double left = 0;
                            double width = 0;
                            double top = 0;
                            double height = 0;
                                                    
                            if (settings.BorderLeft > 0)
                            {
                                // Same mapping as in ApplyBordersToOcrZones: x becomes l + x(1 − l
                                // − r), and height follows the top and bottom borders.
                                left = settings.BorderLeft / 100f * (1f - word.Left);
                                width = (word.Right + settings.BorderLeft / 100f * (1f - word.Right)) - (word.Left + left) - word.Width;
                            }
                                                    
                            if (settings.BorderTop > 0)
                            {
                                top = settings.BorderTop / 100f * (1f - word.Top);
                                height = (word.Bottom + (settings.BorderTop / 100f * (1f - word.Bottom))) - (word.Top + top) - word.Height;
                            }
                                                    
                            if (settings.BorderRight > 0)
                            {
                                left -= settings.BorderRight / 100f * (word.Left);
                                double r2 = word.Right - (settings.BorderRight / 100f * (word.Right));
                                width += r2 - (word.Left - (settings.BorderRight / 100f * (word.Left))) - word.Width;
                            }
                                                    
                            if (settings.BorderBottom > 0)
                            {
                                top -= settings.BorderBottom / 100f * (word.Top);
                                double b2 = word.Bottom - (settings.BorderBottom / 100f * (word.Bottom));
                                height += b2 - (word.Top - (settings.BorderBottom / 100f * (word.Top))) - word.Height;
                            }
                                                    
                            // The deltas are added only after all four borders are computed, so
                            // each formula reads the original coordinates.
                            word.Left += left;
                            word.Width += width;
                            word.Top += top;
                            word.Height += height;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
