/*
 * Defines the barcode kinds a barcode annotation can use and the settings class that adds barcode
 * options to the shared annotation settings. BarcodeAnnotationSettings writes and reads its four
 * extra values as integers after the base class has handled the common fields. It maps its barcode
 * kind to an Aspose encode type on request and adds checks on the annotation text and counter file
 * to the inherited validation.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Aspose.BarCode.Generation;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using System.IO;

namespace CEActAnnotations.Settings
{
    /// <summary>
    /// Saved in XML as the integer value, so Codabar is 0 and PDF417 is 9; inserting or reordering
    /// members changes how existing saved settings load.
    /// </summary>
    public enum AnnotationBarcodeTypes
    {
        Codabar,
        Code128,
        Code39Extended,
        Code39Standard,
        DataMatrix,
        EAN13,
        EAN14,
        EAN8,
        QR,
        PDF417
    }

    [Serializable]
    public class BarcodeAnnotationSettings : BaseAnnotationSettings
    {
        public BarcodeAnnotationSettings() { }

        public AnnotationBarcodeTypes BarcodeType
        {
            get;
            set;
        }

        /// <summary>
        /// CodeLocation and CodeTextAlignment use Aspose.BarCode types and are stored by their
        /// integer values.
        /// </summary>
        public CodeLocation CodeLocation
        {
            get;
            set;
        }

        public int Resolution
        {
            get;
            set;
        }

        public TextAlignment CodeTextAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the encodetype associated with the BarcodeType
        /// </summary>
        public SymbologyEncodeType BarcodeTypeConversionAspose
        {
            // Uses the same mapping as SeparatorSheetGenerator.BarcodeTypeConversionAspose;
            // reading it throws when BarcodeType holds a value outside the ten members, which a
            // cast from a loaded integer can produce.
            get
            {
                switch (BarcodeType)
                {
                    case AnnotationBarcodeTypes.Codabar:
                        return EncodeTypes.Codabar;
                    case AnnotationBarcodeTypes.Code128:
                        return EncodeTypes.Code128;
                    case AnnotationBarcodeTypes.Code39Extended:
                        return EncodeTypes.Code39Extended;
                    case AnnotationBarcodeTypes.Code39Standard:
                        return EncodeTypes.Code39Standard;
                    case AnnotationBarcodeTypes.DataMatrix:
                        return EncodeTypes.DataMatrix;
                    case AnnotationBarcodeTypes.QR:
                        return EncodeTypes.QR;
                    case AnnotationBarcodeTypes.PDF417:
                        return EncodeTypes.Pdf417;
                    case AnnotationBarcodeTypes.EAN13:
                        return EncodeTypes.EAN13;
                    case AnnotationBarcodeTypes.EAN14:
                        return EncodeTypes.EAN14;
                    case AnnotationBarcodeTypes.EAN8:
                        return EncodeTypes.EAN8;
                    default:
                        throw new Exception("Invalid AnnotationBarcodeType");
                }
            }
        }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            // The base call creates the element named after the runtime type's full name and fills
            // the common fields, so the four barcode elements are appended after them inside that
            // element.
            XmlElement e = base.SaveToXml(xml);
            XmlElement xnb;

            xnb = xml.CreateElement("BarcodeType");
            xnb.InnerText = ((int)BarcodeType).ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CodeLocation");
            xnb.InnerText = ((int)CodeLocation).ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("Resolution");
            xnb.InnerText = Resolution.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CodeTextAlignment");
            xnb.InnerText = ((int)CodeTextAlignment).ToString();
            e.AppendChild(xnb);

            return e;
        }

        public override ISettingsObject LoadFromXml(XmlNode xn, bool optional)
        {
            // Base fields load first; each integer is then cast to its enum without a range check,
            // so an unknown number is kept as it is.
            base.LoadFromXml(xn, optional);

            BarcodeType = (AnnotationBarcodeTypes)SettingsLoader.LoadInteger(xn, "BarcodeType", optional);
            CodeLocation = (CodeLocation)SettingsLoader.LoadInteger(xn, "CodeLocation", optional);
            Resolution = SettingsLoader.LoadInteger(xn, "Resolution", optional);
            CodeTextAlignment = (TextAlignment)SettingsLoader.LoadInteger(xn, "CodeTextAlignment", optional);

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            var result = base.Validate();

            // The checks below run only when the profile is not the default one.
            if (!IsDefault)
            {
                if (string.IsNullOrWhiteSpace(AnnotationText))
                {
                    result.Add(new ValidateResult("BarcodeAnnotation: Annotation text not set"));
                }

                // A counter file must exist on disk unless the name is blank or contains "{ce" in
                // any letter case; those names skip the existence check.
                if (!string.IsNullOrWhiteSpace(CounterFileName) && !CounterFileName.ToLower().Contains("{ce") && !File.Exists(CounterFileName))
                {
                    result.Add(new ValidateResult("BarcodeAnnotation: Counter file name does not exist"));
                }

                // Extended counter files need an extraction field name; Simple files do not.
                if (CounterFileType == CounterFileTypes.Extended && string.IsNullOrWhiteSpace(CounterFileExtractionFieldName))
                {
                    result.Add(new ValidateResult(
                        "Extended counter file option has no document extractionfield set"));
                }
            }

            return result;
        }
    }

}
