/*
 * Holds the settings shared by every annotation type: the text to place, where in the document and
 * on the page, size, margins, borders, rotation and an optional counter file. The enums name the
 * choices and carry Description attributes for display. They are saved as their integer values, so
 * member order is part of the stored format. BaseAnnotationSettings writes each property as a
 * child of an element named after the runtime type and reads them back by the same element names;
 * derived classes call these methods and append their own fields. Migrate rewrites only the
 * counter file path.
 */
using System;
using System.ComponentModel;
using System.Xml;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;

namespace CEActAnnotations.Settings
{
    /// <summary>
    /// Values are FirstPage 0 and EveryPage 1, then PageN equals N, so Page2 is 2 and Page10 is 10.
    /// </summary>
    public enum DocumentLocations
    {
        [Description("First page")]
        FirstPage,

        [Description("Every page")]
        EveryPage,

        [Description("2")]
        Page2,

        [Description("3")]
        Page3,

        [Description("4")]
        Page4,

        [Description("5")]
        Page5,

        [Description("6")]
        Page6,

        [Description("7")]
        Page7,

        [Description("8")]
        Page8,

        [Description("9")]
        Page9,

        [Description("10")]
        Page10
    }

    /// <summary>
    /// Values are None 0 and BeforeEveryPage 1, then PageN is N + 1, so Page1 is 2, Page10 is 11
    /// and PageLast is 12.
    /// </summary>
    public enum PageLocations
    {
        [Description("None")]
        None,

        [Description("Before every page")]
        BeforeEveryPage,

        [Description("1")]
        Page1,

        [Description("2")]
        Page2,

        [Description("3")]
        Page3,

        [Description("4")]
        Page4,

        [Description("5")]
        Page5,

        [Description("6")]
        Page6,

        [Description("7")]
        Page7,

        [Description("8")]
        Page8,

        [Description("9")]
        Page9,

        [Description("10")]
        Page10,

        [Description("Last Page")]
        PageLast,
    }

    /// <summary>
    /// None is 0, IncrementBefore 1 and IncrementAfter 2; CounterOption is stored as one of these
    /// integers.
    /// </summary>
    public enum AnnotationCounterOptions
    {
        [Description("None")]
        None,

        [Description("Increment before adding")]
        IncrementBefore,

        [Description("Increment after adding")]
        IncrementAfter
    }

    /// <summary>
    /// Simple is 0 and Extended is 1; the derived Validate methods require
    /// CounterFileExtractionFieldName when Extended is chosen.
    /// </summary>
    public enum CounterFileTypes
    {
        [Description("Simple")]
        Simple,

        [Description("Extended")]
        Extended
    }

    [Serializable]
    public class BaseAnnotationSettings : SettingsProfile, IValidate, IMigrate
    {
        /// <summary>
        /// Values run from 0 to 3, with descriptions giving the degrees; the Rotation property
        /// below is a plain int and is saved as its number.
        /// </summary>
        public enum Rotations
        {
            [Description("0")]
            Rotate0,

            [Description("90")]
            Rotate90,

            [Description("180")]
            Rotate180,

            [Description("270")]
            Rotate270
        }

        public BaseAnnotationSettings() { }

        public int Rotation
        {
            get;
            set;
        }

        public DocumentLocations DocumentLocation
        {
            get;
            set;
        }

        public PageLocations PageLocation
        {
            get;
            set;
        }

        public string AnnotationText
        {
            get;
            set;
        }

        /// <summary>
        /// Height and Width are floats written with float.ToString(), which uses the current
        /// culture's number format, and read back with SettingsLoader.LoadFloat.
        /// </summary>
        public float Height
        {
            get;
            set;
        }

        public float Width
        {
            get;
            set;
        }

        public int LocX
        {
            get;
            set;
        }

        public int LocY
        {
            get;
            set;
        }

        public int MarginTop
        {
            get;
            set;
        }

        public int MarginLeft
        {
            get;
            set;
        }

        public int MarginBottom
        {
            get;
            set;
        }

        public int MarginRight
        {
            get;
            set;
        }

        /// <summary>
        /// The derived Validate methods check this path for existence, and it is the only value
        /// Migrate rewrites.
        /// </summary>
        public string CounterFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Required by the derived Validate methods when CounterFileType is Extended.
        /// </summary>
        public string CounterFileExtractionFieldName
        {
            get;
            set;
        }

        public bool CounterFileAddMissingKey
        {
            get;
            set;
        }

        public int CounterFileMinValueLength
        {
            get;
            set;
        }

        public CounterFileTypes CounterFileType
        {
            get;
            set;
        }

        public AnnotationCounterOptions CounterOption
        {
            get;
            set;
        }

        public int BorderTop
        {
            get;
            set;
        }

        public int BorderLeft
        {
            get;
            set;
        }

        public int BorderRight
        {
            get;
            set;
        }

        public int BorderBottom
        {
            get;
            set;
        }

        /// <summary>
        /// The element name comes from GetType().FullName, so a BarcodeAnnotationSettings instance
        /// writes an element named CEActAnnotations.Settings.BarcodeAnnotationSettings.
        /// SaveBaseToXml fills the profile's own fields first and returns the element the
        /// properties are appended to.
        /// </summary>
        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement e;
            XmlElement xnb;

            e = xml.CreateElement(GetType().FullName);
            e = SaveBaseToXml(xml, e);

            xnb = xml.CreateElement("AnnotationText");
            // String properties are written as they are; numeric properties use ToString().
            xnb.InnerText = AnnotationText;
            e.AppendChild(xnb);

            xnb = xml.CreateElement("MarginTop");
            xnb.InnerText = MarginTop.ToString();
            e.AppendChild(xnb);
            xnb = xml.CreateElement("MarginLeft");
            xnb.InnerText = MarginLeft.ToString();
            e.AppendChild(xnb);
            xnb = xml.CreateElement("MarginBottom");
            xnb.InnerText = MarginBottom.ToString();
            e.AppendChild(xnb);
            xnb = xml.CreateElement("MarginRight");
            xnb.InnerText = MarginRight.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("Height");
            xnb.InnerText = Height.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("Width");
            xnb.InnerText = Width.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("LocX");
            xnb.InnerText = LocX.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("LocY");
            xnb.InnerText = LocY.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CounterFileName");
            xnb.InnerText = CounterFileName;
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CounterFileAddMissingKey");
            xnb.InnerText = CounterFileAddMissingKey.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CounterFileMinValueLength");
            xnb.InnerText = CounterFileMinValueLength.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CounterOption");
            // Enum properties are cast to int before writing, so the saved text is a number; for
            // example, IncrementAfter is written as 2.
            xnb.InnerText = ((int)CounterOption).ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CounterFileExtractionFieldName");
            xnb.InnerText = CounterFileExtractionFieldName;
            e.AppendChild(xnb);

            xnb = xml.CreateElement("CounterFileType");
            xnb.InnerText = ((int)CounterFileType).ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("DocumentLocation");
            xnb.InnerText = ((int)DocumentLocation).ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("PageLocation");
            xnb.InnerText = ((int)PageLocation).ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("Rotation");
            xnb.InnerText = Rotation.ToString();
            e.AppendChild(xnb);

            // BorderSettings
            xnb = xml.CreateElement("BorderTop");
            xnb.InnerText = BorderTop.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("BorderLeft");
            xnb.InnerText = BorderLeft.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("BorderBottom");
            xnb.InnerText = BorderBottom.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("BorderRight");
            xnb.InnerText = BorderRight.ToString();
            e.AppendChild(xnb);

            return e;
        }

        public override ISettingsObject LoadFromXml(XmlNode xn, bool optional)
        {
            // Profile fields load first, then every property by the element name SaveToXml used;
            // optional is passed through to each SettingsLoader call.
            LoadBaseToXml(xn);
            
            AnnotationText = SettingsLoader.LoadString(xn, "AnnotationText", optional);
            MarginTop = SettingsLoader.LoadInteger(xn, "MarginTop", optional);
            MarginLeft = SettingsLoader.LoadInteger(xn, "MarginLeft", optional);
            MarginBottom = SettingsLoader.LoadInteger(xn, "MarginBottom", optional);
            MarginRight = SettingsLoader.LoadInteger(xn, "MarginRight", optional);
            Height = SettingsLoader.LoadFloat(xn, "Height", optional);
            Width = SettingsLoader.LoadFloat(xn, "Width", optional);
            LocX = SettingsLoader.LoadInteger(xn, "LocX", optional);
            LocY = SettingsLoader.LoadInteger(xn, "LocY", optional);
            CounterFileName = SettingsLoader.LoadString(xn, "CounterFileName", optional);
            CounterFileAddMissingKey = SettingsLoader.LoadBoolean(xn, "CounterFileAddMissingKey", optional);
            CounterFileMinValueLength = SettingsLoader.LoadInteger(xn, "CounterFileMinValueLength", optional);
            CounterFileExtractionFieldName = SettingsLoader.LoadString(xn, "CounterFileExtractionFieldName", optional);
            // Integers are cast to enums without a range check, so a number outside the defined
            // members is kept unchanged.
            CounterOption = (AnnotationCounterOptions)SettingsLoader.LoadInteger(xn, "CounterOption", optional);
            CounterFileType = (CounterFileTypes)SettingsLoader.LoadInteger(xn, "CounterFileType", optional);
            DocumentLocation = (DocumentLocations)SettingsLoader.LoadInteger(xn, "DocumentLocation", optional);
            PageLocation = (PageLocations)SettingsLoader.LoadInteger(xn, "PageLocation", optional);
            // Rotation is read back as a plain integer, matching how SaveToXml wrote it.
            Rotation = SettingsLoader.LoadInteger(xn, "Rotation", optional);
            BorderTop = SettingsLoader.LoadInteger(xn, "BorderTop", optional);
            BorderLeft = SettingsLoader.LoadInteger(xn, "BorderLeft", optional);
            BorderBottom = SettingsLoader.LoadInteger(xn, "BorderBottom", optional);
            BorderRight = SettingsLoader.LoadInteger(xn, "BorderRight", optional);
            
            return this;
        }

        /// <summary>
        /// Only a non-empty CounterFileName is passed to the migration; null or empty names are
        /// left as they are, and no other property changes.
        /// </summary>
        public override void Migrate(ConfigMigration migration)
        {
            if (!string.IsNullOrEmpty(CounterFileName))
            {
                CounterFileName = migration.Migrate(CounterFileName, MigrationProperties.None);
            }
        }

    }
}
