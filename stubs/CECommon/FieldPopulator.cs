// Stand-in for the workflow host's library (CECommon): fills the {FieldName} placeholders of a text.
using System.Linq;
using System.Text.RegularExpressions;
using CECommon.Interfaces;

namespace CECommon
{
    public class FieldPopulator : IFieldPopulator
    {
        /// <summary>
        /// Replaces each {FieldName}, matched ignoring case, with the value of the first alternative of that
        /// extraction field of the selected document. Other placeholders, such as {CECounterFile}, stay.
        /// </summary>
        public string ConvertText(string text, IDocumentProcess process)
        {
            if (text == null)
            {
                return null;
            }
            return Regex.Replace(text, @"\{([^{}]+)\}", m =>
            {
                IExtractionResult field = process.SelectedDocument?.ExtractionResults.Results
                    .FirstOrDefault(p => p.ExtractionField.Name.Equals(m.Groups[1].Value, System.StringComparison.OrdinalIgnoreCase));
                return field?.Alternatives.FirstOrDefault()?.Value ?? m.Value;
            });
        }
    }
}
