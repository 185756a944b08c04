// Stand-in for the workflow host's library (CECommon): the interfaces that the activities are written against.
using System.Collections.Generic;
using System.Xml;
using CECommon.Processing;
using CECommon.Settings;
using CECommon.Structures;

namespace CECommon.Interfaces
{
    /// <summary>
    /// A workflow activity that the host runs on a document process.
    /// </summary>
    public interface IActivity
    {
        bool Execute(IDocumentProcess docProcess, SettingsProfile settings, IFieldPopulator pop);
    }

    public interface IDocumentProcess
    {
        IEnumerable<WorkflowDocument> CurrentExportDocuments { get; }
        IEnumerable<WorkflowDocument> AllExportDocuments { get; }
        WorkflowDocument SelectedDocument { get; set; }
        Workflow ISelectedWorkflow { get; }
        int ProcessId { get; }
    }

    public interface IFieldPopulator
    {
        string ConvertText(string text, IDocumentProcess process);
    }

    public interface IExtractionResult
    {
        ExtractionField ExtractionField { get; }
        List<IAlternative> Alternatives { get; }
    }

    public interface IAlternative
    {
        int MediaIndex { get; }
        int PageIndex { get; set; }
        OcrLine Line { get; }
        string Value { get; }
    }

    public interface ISettingsObject
    {
        XmlElement SaveToXml(XmlDocument xml);
        ISettingsObject LoadFromXml(XmlNode xn, bool optional);
    }

    public interface IValidate
    {
        List<ValidateResult> Validate();
    }

    public interface IMigrate
    {
        void Migrate(ConfigMigration migration);
    }
}
