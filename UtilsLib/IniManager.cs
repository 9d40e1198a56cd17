using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UtilsLib
{
    /// <summary>
    /// Reads and writes an ini file of "[Section]" lines followed by "Key=Value" lines.
    /// </summary>
    public class IniManager
    {
        #region Properties

        private string FilePath { get; set; }

        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the file when it exists; otherwise starts empty.
        /// </summary>
        public IniManager(string filePath)
        {
            FilePath = filePath;
            if (!File.Exists(filePath))
                return;

            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(filePath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = GetSection(line.Substring(1, line.Length - 2).Trim());
                }
                else if (section != null && line.IndexOf('=') > 0)
                {
                    int index = line.IndexOf('=');
                    section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when the section or key is absent.
        /// </summary>
        public string GetSetting(string sectionName, string settingName)
        {
            Dictionary<string, string> section;
            string value;
            if (sections.TryGetValue(sectionName, out section) && section.TryGetValue(settingName, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Adds the key, or replaces its value when it is already there.
        /// </summary>
        public void AddSetting(string sectionName, string settingName, string settingValue)
        {
            GetSection(sectionName)[settingName] = settingValue;
        }

        /// <summary>
        /// Writes every section back to the file it was read from.
        /// </summary>
        public void SaveSettings()
        {
            var text = new StringBuilder();
            foreach (var section in sections)
            {
                text.Append("[" + section.Key + "]" + Environment.NewLine);
                foreach (var setting in section.Value)
                    text.Append(setting.Key + "=" + setting.Value + Environment.NewLine);
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        private Dictionary<string, string> GetSection(string sectionName)
        {
            Dictionary<string, string> section;
            if (!sections.TryGetValue(sectionName, out section))
            {
                section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                sections[sectionName] = section;
            }
            return section;
        }

        #endregion
    }
}
