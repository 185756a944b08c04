// Stand-in for the workflow host's library (CECommon): reads the values of a settings profile from its XML element.
using System;
using System.Xml;

namespace CECommon
{
    public static class SettingsLoader
    {
        /// <summary>
        /// Reads the child element of that name. A missing element gives null when optional is true,
        /// and otherwise throws.
        /// </summary>
        public static string LoadString(XmlNode node, string name, bool optional)
        {
            XmlElement element = node[name];
            if (element == null)
            {
                if (optional)
                {
                    return null;
                }
                throw new Exception(string.Format("Setting '{0}' is missing in '{1}'", name, node.Name));
            }
            return element.InnerText;
        }

        // Numbers are read in the current culture, as the profiles' SaveToXml writes them with ToString().
        public static int LoadInteger(XmlNode node, string name, bool optional)
        {
            string value = LoadString(node, name, optional);
            return value == null ? 0 : int.Parse(value);
        }

        public static float LoadFloat(XmlNode node, string name, bool optional)
        {
            string value = LoadString(node, name, optional);
            return value == null ? 0 : float.Parse(value);
        }

        public static bool LoadBoolean(XmlNode node, string name, bool optional)
        {
            string value = LoadString(node, name, optional);
            return value != null && bool.Parse(value);
        }
    }
}
