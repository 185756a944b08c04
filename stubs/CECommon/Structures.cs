// Stand-in for the workflow host's library (CECommon): the documents of a workflow and the host's process that holds them.
using System.Collections.Generic;
using CECommon.Interfaces;
using CECommon.Processing;

namespace CECommon.Structures
{
    public class WorkflowDocument
    {
        public List<Medium> Media { get; set; } = new List<Medium>();
        public AnnotationOutputData AnnotationOutputData { get; set; }
        public DocumentState DocumentState { get; set; } = new DocumentState();
        public ExtractionResults ExtractionResults { get; set; } = new ExtractionResults();
    }

    public class ExtractionResults
    {
        public List<IExtractionResult> Results { get; set; } = new List<IExtractionResult>();
    }

    /// <summary>
    /// One file of a document with its OCR results.
    /// </summary>
    public class Medium
    {
        public string FileName { get; set; }
        public List<OcrResult> OcrResults { get; set; } = new List<OcrResult>();

        /// <summary>
        /// A page was inserted at the zero-based pageIndex: every OCR page at or after it moves one page on.
        /// </summary>
        public void UpdateInsertedPage(int pageIndex)
        {
            foreach (OcrResult ocrResult in OcrResults)
            {
                foreach (OcrPage page in ocrResult.Pages)
                {
                    if (page.PageIndex >= pageIndex)
                    {
                        page.PageIndex++;
                    }
                }
            }
        }
    }

    public class DocumentState
    {
        public enum DocumentStates
        {
            InProcess,
            Ignored,
            RejectDocument
        }

        public DocumentStates State { get; set; }
        public string Note { get; set; }
    }

    public class AnnotationOutputData
    {
        public string BarcodeAnnotationCntr { get; set; }
        public string BarcodeAnnotationValue { get; set; }
        public string TextAnnotationCntr { get; set; }
        public string TextAnnotationValue { get; set; }
    }

    public enum ProgressTypes
    {
        Info,
        Busy,
        Warning,
        Error
    }

    public class ProgressMessage
    {
        public ProgressMessage(string message, int processId, ProgressTypes type)
        {
            Message = message;
            ProcessId = processId;
            Type = type;
        }

        public string Message { get; }
        public int ProcessId { get; }
        public ProgressTypes Type { get; }
    }

    /// <summary>
    /// The host's process of one batch: the documents to export and the workflow that runs them.
    /// </summary>
    public class DocumentProcess : IDocumentProcess
    {
        public IEnumerable<WorkflowDocument> CurrentExportDocuments { get; set; } = new List<WorkflowDocument>();
        public IEnumerable<WorkflowDocument> AllExportDocuments { get; set; } = new List<WorkflowDocument>();
        public WorkflowDocument SelectedDocument { get; set; }
        public Workflow ISelectedWorkflow { get; set; } = new Workflow();
        public int ProcessId { get; set; }
    }

    public class Workflow
    {
        public bool IgnoreErrorDocuments { get; set; }
    }

    public class ExtractionField
    {
        public string Name { get; set; }
    }

    public class ExtractionResult : IExtractionResult
    {
        public ExtractionField ExtractionField { get; set; } = new ExtractionField();
        public List<IAlternative> Alternatives { get; set; } = new List<IAlternative>();
    }

    public class Alternative : IAlternative
    {
        public int MediaIndex { get; set; }
        public int PageIndex { get; set; }
        public OcrLine Line { get; set; }
        public string Value { get; set; }
    }
}
