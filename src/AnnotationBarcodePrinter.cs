using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Aspose.BarCode.Generation;
using Aspose.Pdf;
using CEActAnnotations.Settings;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;

namespace CEActAnnotations
{
    public class AnnotationBarcodePrinter:AnnotationBasePrinter
    {
        public AnnotationBarcodePrinter(IProgress<ProgressMessage> progress, int processId, CancellationToken ct): base(progress, processId, ct)
        {
        }

        public override bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop)
        {


            BarcodeAnnotationSettings settings = baseSettings as BarcodeAnnotationSettings;
            foreach (WorkflowDocument doc in docProcess.CurrentExportDocuments)
            {
                try
                {
                    // SelectedDocument is set only while converting the texts, so field
                    // placeholders resolve against this document, then it is cleared.
                    docProcess.SelectedDocument = doc;
                    string annotationText = pop.ConvertText(settings.AnnotationText, docProcess);
                    string cntrFileName  = pop.ConvertText(settings.CounterFileName, docProcess); 
                    docProcess.SelectedDocument = null;
                    for (int i = 0; i < doc.Media.Count; i++)
                    {
                        // The output data is created once per document and shared by all its
                        // media, so counter state carries across the media of one document.
                        if (doc.AnnotationOutputData == null)
                        {
                            doc.AnnotationOutputData = new AnnotationOutputData();
                        }
                        PrintBarcode(doc, doc.Media[i], settings, annotationText ,cntrFileName, doc.AnnotationOutputData);
                    }
                }
                catch (Exception e)
                {
                    if (docProcess.ISelectedWorkflow.IgnoreErrorDocuments)
                    {
                        // Skipping is only allowed when another export document that is not ignored
                        // exists; if there is none, the error is rethrown so an export never ends with every
                        // document ignored.
                        if (docProcess.AllExportDocuments.Any(p => p != doc && p.DocumentState.State != DocumentState.DocumentStates.Ignored))
                        {
                            doc.DocumentState.State = DocumentState.DocumentStates.Ignored;
                            doc.DocumentState.Note = e.Message;
                            this.progress.Report(new ProgressMessage($"Error processing file: {doc.Media[0].FileName}. File will be ignored from further processing. Message: {e.Message}", docProcess.ProcessId, ProgressTypes.Warning));
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Annotation function for barcode
        /// </summary>
        /// <param name="wfDoc">      Current file</param>
        /// <param name="medium">     Medium for virtual printing</param>
        /// <param name="settings">   Pre-loaded settings</param>
        /// <param name="annotationText"> </param>
        /// <param name="cntrFileName"></param>
        public void PrintBarcode(WorkflowDocument wfDoc, Medium medium, BarcodeAnnotationSettings settings, string annotationText, string cntrFileName, AnnotationOutputData output)
        {
            // The extension check ignores case and the dot, so "file.Pdf" passes; any other type
            // throws and goes to the error handling in Execute.
            if(Path.GetExtension(medium.FileName).ToUpper().Replace(".", "").Equals("PDF"))
            {
                PrintBarcodeToPdf(medium, settings,wfDoc, cntrFileName, output, annotationText);
            }
            else
            {
                throw new Exception("Barcode annotations can only be applied to PDF");
            }
        }

        /// <summary>
        /// Get the next annotation value. Can contain counter file
        /// </summary>
        /// <param name="wfDoc"></param>
        /// <param name="settings"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        private string GetNextAnnotationValue(WorkflowDocument wfDoc, BarcodeAnnotationSettings settings, string annotationText, string cntrFileName, AnnotationOutputData output)
        {
            //Only check once for counter file
            int counterFilePos = annotationText.ToLower().IndexOf("{cecounterfile}");
            if (counterFilePos >= 0)
            {
                if (settings.CounterFileType == CounterFileTypes.Simple)
                {
                    output.BarcodeAnnotationCntr = UpdateBarcodeCounterSimple(cntrFileName, settings.CounterOption, settings);
                }
                else
                {
                    output.BarcodeAnnotationCntr = UpdateBarcodeCounterExtended(cntrFileName, settings.CounterOption, wfDoc, settings);
                }
                // The placeholder "{cecounterfile}" is 15 characters long, so 15 skips exactly
                // past it; the search is case-insensitive but the token is replaced at its found
                // position, so any casing works.
                output.BarcodeAnnotationValue = annotationText.Substring(0, counterFilePos) + output.BarcodeAnnotationCntr + annotationText.Substring(counterFilePos + 15);
            }
            else
            {
                output.BarcodeAnnotationValue = annotationText;
            }


            //Add start and stop for specific formats
            if (settings.BarcodeType == AnnotationBarcodeTypes.Code39Extended ||
                settings.BarcodeType == AnnotationBarcodeTypes.Code39Standard)
            {
                // Code 39 cannot encode lowercase letters or braces, so the text is uppercased and
                // braces removed before the start and stop characters are added.
                output.BarcodeAnnotationValue = output.BarcodeAnnotationValue.ToUpper().Replace("{", "").Replace("}", "");

                // Start and stop characters are added only when missing, so text that already
                // carries them is not wrapped twice.
                if (!output.BarcodeAnnotationValue.StartsWith(AnnotationSetting.START_STOP_CHAR))
                {
                    output.BarcodeAnnotationValue = AnnotationSetting.START_STOP_CHAR + output.BarcodeAnnotationValue;
                }

                if (!output.BarcodeAnnotationValue.EndsWith(AnnotationSetting.START_STOP_CHAR))
                {
                    output.BarcodeAnnotationValue = output.BarcodeAnnotationValue + AnnotationSetting.START_STOP_CHAR;
                }
            }

            return output.BarcodeAnnotationValue;
        }

        

        /// <summary>
        /// Creates a barcode directly on the pdf as image. 
        /// </summary>
        /// <param name="settings">   Annotation settings</param>
        /// <param name="medium">     Medium containing pdf file</param>
        private void PrintBarcodeToPdf(Medium medium, BarcodeAnnotationSettings settings, WorkflowDocument wfDoc, string cntrFileName, AnnotationOutputData output, string orgAnnotationText)
        {
            string annotationValue = "";
            this.progress.Report(new ProgressMessage($"Adding barcode to file: {Path.GetFileName(medium.FileName)}", processId, ProgressTypes.Info));
            string newFileName = medium.FileName.Replace(Path.GetFileName(medium.FileName), Path.GetFileNameWithoutExtension(medium.FileName) + "_bc" + Path.GetExtension(medium.FileName));

            // The source is read into memory, so the rebuilt copy can be saved over it.
            using (Document pdfDocument = new Document(new MemoryStream(File.ReadAllBytes(medium.FileName))))
            {
                // Convert the source .pdf document to PDF 1.4 format
                try
                {
                    // The conversion output is discarded; it serves as a check for whether the
                    // file can be processed, and a FormatException triggers rebuilding the file
                    // page by page below.
                    pdfDocument.Convert(new MemoryStream(), PdfFormat.v_1_4, ConvertErrorAction.Delete);
                }
                catch (Exception convertEx)
                {
                    if (convertEx is FormatException)
                    {
                        using (Document pdfDocumentCopy = new Document())
                        {
                            // Pages are copied into a fresh document and saved over the source
                            // file, so the later steps reopen a rewritten PDF rather than the one
                            // that failed conversion.
                            foreach (Page page in pdfDocument.Pages)
                            {
                                pdfDocumentCopy.Pages.Add(page);
                                page.Dispose();
                            }
                            pdfDocumentCopy.Save(medium.FileName, SaveFormat.Pdf);
                        }
                    }
                }
            }

            // Margins are applied first, and the returned file name replaces the medium's file, so
            // all following steps work on the file with margins.
            medium.FileName = AddPageMarginsPdf(settings, medium, wfDoc);

            //Perform barcode adding in memory only by using memory stream to eliminate recompression
            using (MemoryStream msInLoop = new MemoryStream())
            {
                // The page-location change is saved into memory and reopened, so stamping works on
                // the updated page set without writing an intermediate file.
                using (Document document = new Document(medium.FileName))
                {
                    AddPageToPdf(settings.PageLocation, document, medium, wfDoc);
                    document.Save(msInLoop);
                }

                //Add annotation with document stream
                using (Document document = new Document(msInLoop))
                {
                    int firstPage = 0;
                    int lastPage = 0;

                    //Determine first and last page.
                    if (settings.DocumentLocation.Equals(DocumentLocations.FirstPage))
                    {
                        firstPage = 1;
                        lastPage = 1;
                    }
                    else if (settings.DocumentLocation.Equals(DocumentLocations.EveryPage))
                    {
                        firstPage = 1;
                        lastPage = document.Pages.Count;
                    }
                    else if (settings.DocumentLocation.ToString().StartsWith("Page"))
                    {
                        // The whole number after "Page" is read, so "Page3" gives page 3 and
                        // "Page10" page 10. The value is used as a one-based page index, and a
                        // page past the last one gets no barcode.
                        firstPage = Convert.ToInt32(settings.DocumentLocation.ToString().Substring("Page".Length));
                        lastPage = Math.Min(firstPage, document.Pages.Count);
                    }

                    for (int i = firstPage; i <= lastPage; i++)
                    {
                        // The value is fetched per stamped page, so a counter placeholder advances
                        // once for each page that gets a barcode.
                        annotationValue = GetNextAnnotationValue(wfDoc, settings, orgAnnotationText, cntrFileName, output);

                        //Create the image for barcode
                        MemoryStream barcodeImgStream = new MemoryStream();
                        float margin = GenerateBarcodeStream(barcodeImgStream, settings, annotationValue);
                        barcodeImgStream.Position = 0;

                        Bitmap loadFileBarcodeImage = new Bitmap(barcodeImgStream);

                        //Get the page and page dimension to define page size.
                        int pageHeight = (int)document.Pages[i].MediaBox.Height;
                        int pageWidth = (int)document.Pages[i].MediaBox.Width;
                        //Check if Portrait / Landscape
                        if (document.Pages[i].Rotate == Rotation.on270 || document.Pages[i].Rotate == Rotation.on90)
                        {
                            if (!document.Pages[i].PageInfo.IsLandscape)
                            {
                                pageWidth = (int)document.Pages[i].MediaBox.Height;
                                pageHeight = (int)document.Pages[i].MediaBox.Width;
                            }
                        }

                        //Calculate the page size in millimetres, at 2.8346457 points per millimetre
                        float pageHeightMm = pageHeight / 2.8346457f;
                        float pageWidthMm = pageWidth / 2.8346457f;

                        MemoryStream ms = null;
                        ImageStamp imageStamp = null;

                        if (settings.Rotation > 0)
                        {
                            barcodeImgStream.Position = 0;
                            System.Drawing.Image image = System.Drawing.Image.FromStream(barcodeImgStream);

                            switch (settings.Rotation)
                            {
                                case 90:
                                    image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                    break;
                                case 180:
                                    image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                    break;
                                case 270:
                                    image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                    break;
                                default:
                                    throw new Exception($"Unhandled rotation: {settings.Rotation}");

                            }
                            ms = new MemoryStream();
                            image.Save(ms, ImageFormat.Png);
                            image.Dispose();
                            imageStamp = new ImageStamp(ms);
                        }
                        else
                        {
                            imageStamp = new ImageStamp(barcodeImgStream);
                        }

                        //Calculate marging
                        float barcodeHeight = 0F;
                        float barcodeWidth = 0f;
                        if (settings.Rotation == 90 || settings.Rotation == 270)
                        {
                            barcodeWidth = (settings.Height) + (settings.Width == 0 ? margin + (settings.CodeLocation == Aspose.BarCode.Generation.CodeLocation.None ? 0 : 8.8f) : 0);
                            // For 90 and 270 degree rotation the configured height becomes the
                            // stamp width, and the other side is scaled from the unrotated image's
                            // aspect ratio, so the rotated image keeps its proportions.
                            barcodeHeight = (barcodeWidth / loadFileBarcodeImage.Height) * loadFileBarcodeImage.Width;
                        }
                        else
                        {
                            // With automatic width (Width 0) the returned margin is added, plus
                            // 8.8 mm for the code text when it is shown, so the stamp grows
                            // instead of squeezing the bars. Example: Height 15, margins 2 and 2,
                            // text shown gives 15 + 4 + 8.8 = 27.8 mm.
                            barcodeHeight = (settings.Height) + (settings.Width == 0 ? margin + (settings.CodeLocation == Aspose.BarCode.Generation.CodeLocation.None ? 0 : 8.8f) : 0);
                            barcodeWidth = (barcodeHeight / loadFileBarcodeImage.Height) * loadFileBarcodeImage.Width;
                        }

                        //Calculate fast positions.
                        float xPos = (pageWidth / pageWidthMm) * settings.LocX;
                        float xPosMax = (pageWidth / pageWidthMm) * (settings.LocX + barcodeWidth);

                        // PDF y runs upward from the bottom edge while LocY is measured from the
                        // top, so the barcode's lower edge is page height minus LocY minus barcode
                        // height, all in millimetres.
                        float yPos = pageHeightMm - settings.LocY - barcodeHeight;
                        float yPosMax = pageHeightMm - settings.LocY;

                        //Calculate barcode in pdf file.
                        float posBarcode = yPos * (pageHeight / pageHeightMm);
                        float posBarcodeMax = yPosMax * (pageHeight / pageHeightMm);


                        //Load page and add barcode image as a stamp.
                        Page annotationPage = document.Pages[i];
                        imageStamp.XIndent = xPos;
                        imageStamp.YIndent = posBarcode;
                        imageStamp.Height = posBarcodeMax - posBarcode;
                        imageStamp.Width = xPosMax - xPos;

                        imageStamp.Opacity = 1;
                        annotationPage.AddStamp(imageStamp);
                        loadFileBarcodeImage.Dispose();
                    }

                    //Save pdf with new barcode images.
                    document.Save(newFileName);
                }
            }

        //New file is always generated
            medium.FileName = newFileName;
    }

        /// <summary>
        /// Generate barcode drawing to memory stream. Return extra margin required for text
        /// </summary>
        /// <param name="ms"> Memory stream where to save barcode image</param>
        /// <param name="settings">Current Barcode Settings</param>
        /// <param name="barcodeText">Text to convert ot barcode</param>
        private int GenerateBarcodeStream(Stream ms, BarcodeAnnotationSettings settings, string barcodeText)
        {
            int margin = 0;

            //AutoWidth max only works for 1D, cap to minimum size for 2D barcodes
            if (settings.BarcodeType == AnnotationBarcodeTypes.Codabar ||
                settings.BarcodeType == AnnotationBarcodeTypes.DataMatrix ||
                settings.BarcodeType == AnnotationBarcodeTypes.PDF417 ||
                settings.BarcodeType == AnnotationBarcodeTypes.QR )
            {
                settings.Width = 0;
            }

            using (BarcodeGenerator generator = new BarcodeGenerator(settings.BarcodeTypeConversionAspose, barcodeText))
            {
                // Bars fill 80% of the image height, leaving space so the bars are not tight
                // against the image edge, which can cause misreads.
                const float baseScaleFactor = 0.8f; //Scale barcodes to smaller than maximum on mm allowance

                //For these settings, to work on a fixed container size when height is maxed, we need to fix the image width
                //The reason we need a width is because the barcode height cannot be too tight to the paper. This will cause the
                //barcode reader to misinterpret the barcode. 
                generator.Parameters.AutoSizeMode = AutoSizeMode.None;
                generator.Parameters.Resolution = settings.Resolution;
                generator.Parameters.RotationAngle = 0;
                generator.Parameters.ImageHeight.Millimeters = settings.Height;
                
                generator.Parameters.Barcode.BarHeight.Millimeters = settings.Height * baseScaleFactor;
                generator.Parameters.Barcode.CodeTextParameters.Alignment = settings.CodeTextAlignment;
                generator.Parameters.Barcode.CodeTextParameters.Location = settings.CodeLocation;
                generator.Parameters.Barcode.Pdf417.AspectRatio = 2; 

                //Clip margins
                float calculateScaleFactor = 0;
                if (settings.BarcodeType == AnnotationBarcodeTypes.QR)
                {
                    //QR auto size functions bad when height does not equal width. So lower to account for bad rearly printers
                    calculateScaleFactor = baseScaleFactor / 2;
                    margin = (int)(settings.MarginTop / 2f + settings.MarginBottom / 2f);
                }
                else
                {
                    calculateScaleFactor = baseScaleFactor;
                    // The returned margin is in millimetres and is added to the stamp height by
                    // the caller when width is automatic.
                    margin = settings.MarginTop + settings.MarginBottom;
                }

                
                generator.Parameters.Barcode.Padding.Left.Millimeters = settings.MarginLeft * calculateScaleFactor;
                generator.Parameters.Barcode.Padding.Right.Millimeters = settings.MarginRight * calculateScaleFactor;
                generator.Parameters.Barcode.Padding.Bottom.Millimeters = settings.MarginBottom * calculateScaleFactor;
                generator.Parameters.Barcode.Padding.Top.Millimeters = settings.MarginTop * calculateScaleFactor;

                //Don't want further opnions on the code text, we standardized the output.
                generator.Parameters.CaptionAbove.Visible = false;
                generator.Parameters.CaptionBelow.Visible = false;

                // The first image is generated only to read its pixel height, which sets the
                // proportions for the fixed-size image.
                Bitmap tempImage = generator.GenerateBarCodeImage();

                if (settings.Width == 0)
                {
                    //Keep aspect ratio - qr codes
                    generator.Save(ms, BarCodeImageFormat.Png);
                }
                else
                {
                    //Set Fixed Size
                    generator.Parameters.AutoSizeMode = AutoSizeMode.Nearest;
                    generator.Parameters.ImageHeight.Millimeters = tempImage.Height;
                    // Width is scaled by the same ratio that maps the configured height to the
                    // generated height, so the Width to Height proportion is kept. Height/Width
                    // are integer-typed here only as far as the caller's arithmetic shows; the
                    // division ratio depends on their types.
                    generator.Parameters.ImageWidth.Millimeters = (settings.Width * (tempImage.Height / settings.Height));
    
                    Bitmap fixedSizeImage = generator.GenerateBarCodeImage();
                    fixedSizeImage.Save(ms, ImageFormat.Png);
                    fixedSizeImage.Dispose();
                }
                tempImage.Dispose();
            }
            return margin;
        }

    }
}
