/*
 * Text annotation settings add no fields to the shared annotation settings and save and load
 * exactly what the base does. Validation adds the same three checks the barcode settings use, with
 * a TextAnnotation prefix on two of the messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CECommon.Interfaces;
using CECommon.Settings;

namespace CEActAnnotations.Settings
{
    [Serializable]
    public class TextAnnotationSettings : BaseAnnotationSettings
    {
        public TextAnnotationSettings() { }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            // The output is the base element, named after this runtime type.
            return base.SaveToXml(xml);
        }

        public override ISettingsObject LoadFromXml(XmlNode xn, bool optional)
        {
            base.LoadFromXml(xn, optional);

            return this;
        }

        /// <summary>
        /// The checks run only for non-default profiles and add to the base results.
        /// </summary>
        public override List<ValidateResult> Validate()
        {
            var result = base.Validate();

            if (!IsDefault)
            {
                if (string.IsNullOrWhiteSpace(AnnotationText))
                {
                    result.Add(new ValidateResult("TextAnnotation: Annotation text not set"));
                }

                // Blank names and names containing "{ce" in any case skip the file existence
                // check.
                if (!string.IsNullOrWhiteSpace(CounterFileName) && !CounterFileName.ToLower().Contains("{ce") && !File.Exists(CounterFileName))
                {
                    result.Add(new ValidateResult("TextAnnotation: Counter file name does not exist"));
                }

                if (CounterFileType == CounterFileTypes.Extended && string.IsNullOrWhiteSpace(CounterFileExtractionFieldName))
                {
                    result.Add(new ValidateResult("Extended counter file option has no document extractionfield set"));
                }
            }

            return result;
        }

    }

}
