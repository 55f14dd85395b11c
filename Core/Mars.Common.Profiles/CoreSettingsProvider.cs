/*
 * Stores one module's settings as an XML file of setting elements, each keyed by a name attribute
 * and holding the serialized value as text. Reading loads the whole file and matches elements to
 * the requested properties by name. Writing loads the current file, replaces the element of each
 * property that was read or changed, and saves, so settings outside the collection stay in the
 * file.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Mars.Common.Profiles
{
    /// <summary>
    /// Keeps one module's settings in its own file in the program's settings folder.
    /// </summary>
    public class CoreSettingsProvider : SettingsProvider
    {
        private readonly string moduleId;

        public CoreSettingsProvider(string moduleId)
        {
            this.moduleId = moduleId;
        }

        public override string ApplicationName
        {
            get { return AppInfo.ProductName; }
            // Assignments are ignored; the name always comes from AppInfo.
            set { }
        }

        /// <summary>
        /// The module's settings file.
        /// </summary>
        public string FileName
        {
            get { return Path.Combine(AppInfo.SettingsFolder, moduleId + ".settings.xml"); }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // An empty name falls back to the module id.
            base.Initialize(string.IsNullOrEmpty(name) ? moduleId : name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            // A missing file means no stored values, so every property keeps its default.
            var stored = File.Exists(FileName)
                ? XDocument.Load(FileName).Root.Elements("setting").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new System.Collections.Generic.Dictionary<string, string>();
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                string text;
                if (stored.TryGetValue(property.Name, out text))
                {
                    value.SerializedValue = text;
                    // The value was just read from the file, so it has nothing to save yet.
                    value.IsDirty = false;
                }
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var root = File.Exists(FileName) ? XDocument.Load(FileName).Root : new XElement("settings");
            // Properties that were never read or changed are left as they are in the file.
            foreach (SettingsPropertyValue value in collection.Cast<SettingsPropertyValue>().Where(v => v.Deserialized || v.IsDirty))
            {
                // Removing the old element first keeps one element per name.
                root.Elements("setting").Where(e => (string)e.Attribute("name") == value.Name).Remove();
                var serialized = value.SerializedValue as string;
                // A value that does not serialize to a string drops the setting from the file.
                if (serialized != null)
                    root.Add(new XElement("setting", new XAttribute("name", value.Name), serialized));
            }
            root.Save(FileName);
        }
    }
}
