// Stand-in for the workflow host's library (CECommon): the base of the settings profiles, their validation and migration.
using System;
using System.Collections.Generic;
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    [Serializable]
    public abstract class SettingsProfile : ISettingsObject
    {
        public bool IsDefault { get; set; }
        public int ProjectId { get; set; }

        public abstract XmlElement SaveToXml(XmlDocument xml);
        public abstract ISettingsObject LoadFromXml(XmlNode xn, bool optional);

        /// <summary>
        /// Writes the fields that every profile shares into the element and returns it.
        /// </summary>
        protected XmlElement SaveBaseToXml(XmlDocument xml, XmlElement e)
        {
            XmlElement xnb = xml.CreateElement("IsDefault");
            xnb.InnerText = IsDefault.ToString();
            e.AppendChild(xnb);

            xnb = xml.CreateElement("ProjectId");
            xnb.InnerText = ProjectId.ToString();
            e.AppendChild(xnb);
            return e;
        }

        protected void LoadBaseToXml(XmlNode xn)
        {
            IsDefault = SettingsLoader.LoadBoolean(xn, "IsDefault", true);
            ProjectId = SettingsLoader.LoadInteger(xn, "ProjectId", true);
        }

        public virtual List<ValidateResult> Validate()
        {
            return new List<ValidateResult>();
        }

        public virtual void Migrate(ConfigMigration migration)
        {
        }
    }

    public class ValidateResult
    {
        public ValidateResult(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public enum MigrationProperties
    {
        None
    }

    /// <summary>
    /// Moves the settings of a configuration from an old folder to a new one.
    /// </summary>
    public class ConfigMigration
    {
        private readonly string oldFolder;
        private readonly string newFolder;

        public ConfigMigration(string oldFolder, string newFolder)
        {
            this.oldFolder = oldFolder;
            this.newFolder = newFolder;
        }

        /// <summary>
        /// Gives the value with a leading old folder, matched ignoring case, replaced by the new one.
        /// </summary>
        public string Migrate(string value, MigrationProperties properties)
        {
            if (value.StartsWith(oldFolder, StringComparison.OrdinalIgnoreCase))
            {
                return newFolder + value.Substring(oldFolder.Length);
            }
            return value;
        }
    }
}
