/*
 * Keeps named profiles, each an XML file in the Profiles folder that holds the LoadAndSave
 * settings of every module. Save runs each module's saving callback, writes the file, makes the
 * name current, persists all module settings and then runs the updated callbacks. Load follows the
 * same order with the changed callbacks, after it has written the file's values into the module
 * settings. While it writes them, the loading flag stays set so that the SettingChanging handlers,
 * which the constructor attaches, do not report them as edits to the current profile.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mars.quariVia.Core;
using CoreSettings = Mars.quariVia.Core.Properties.Settings;

namespace Mars.Common.Profiles
{
    /// <summary>
    /// Profiles: named sets of every module's LoadAndSave settings, one file each in the Profiles folder
    /// of the settings folder.
    /// </summary>
    [ServiceMeta(RegisterSelf = true, Shared = true)]
    public class ProfileService : IService
    {
        /// <summary>
        /// Copied once, so the handlers attached in the constructor and every later loop cover the
        /// same set of modules.
        /// </summary>
        private readonly ModuleAppSettings[] modules;
        /// <summary>
        /// Set only while Load assigns values; OnSettingChanging reads it.
        /// </summary>
        private bool loading;

        public ProfileService(IEnumerable<ModuleAppSettings> modules)
        {
            this.modules = modules.ToArray();
            // Each lambda captures its own module, so a change is reported against the module
            // whose settings raised it.
            foreach (var module in this.modules)
                module.ModuleSettings.SettingChanging += (s, e) => OnSettingChanging(module, e);
        }

        /// <summary>
        /// An empty string means no current profile, and Delete sets it that way.
        /// </summary>
        public string Current
        {
            get { return CoreSettings.Default.CurrentProfile; }
            private set { CoreSettings.Default.CurrentProfile = value; }
        }

        public string[] Names
        {
            // A profile's name is its file name without ".xml"; for example, b.xml and a.xml give
            // ["a", "b"].
            get { return Directory.GetFiles(Folder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray(); }
        }

        private static string Folder
        {
            // The directory is created on each access, so Names returns an empty array on first
            // use instead of throwing.
            get { return Directory.CreateDirectory(Path.Combine(AppInfo.SettingsFolder, "Profiles")).FullName; }
        }

        /// <summary>
        /// Saves the modules' settings under the name and makes it the current profile.
        /// </summary>
        public void Save(string name)
        {
            // The callbacks run before serialization, so any values they store in the settings end
            // up in the file.
            foreach (var module in modules)
                module.ProfileSavingCallback();
            // Gives <profile><module id><setting name>value</setting></module></profile>, and it
            // overwrites an existing file of that name.
            new XElement("profile", modules.Select(m => new XElement("module", new XAttribute("id", m.ModuleId),
                    Profiled(m).Select(n => new XElement("setting", new XAttribute("name", n), Serialize(m.ModuleSettings, n))))))
                .Save(FileOf(name));
            Current = name;
            SaveModules();
            foreach (var module in modules)
                module.ProfileUpdatedCallback(name);
        }

        /// <summary>
        /// Loads the profile's settings into every module and makes it the current profile.
        /// </summary>
        public void Load(string name)
        {
            // A missing or malformed file throws here, before any setting or Current changes.
            var profile = XElement.Load(FileOf(name));
            loading = true;
            try
            {
                // Only module elements whose id matches are read; a module absent from the file
                // keeps its values.
                foreach (var module in modules)
                    foreach (var setting in profile.Elements("module").Where(e => (string)e.Attribute("id") == module.ModuleId).Elements("setting"))
                    {
                        // The property's own metadata turns the stored text back into a typed
                        // value.
                        var value = new SettingsPropertyValue(module.ModuleSettings.Properties[(string)setting.Attribute("name")]) { SerializedValue = setting.Value };
                        // A null attribute restores null whatever the element's text is.
                        module.ModuleSettings[value.Name] = setting.Attribute("null") != null ? null : value.PropertyValue;
                    }
            }
            finally
            {
                // Cleared even when an assignment throws; in that case Current, the save and the
                // callbacks are all skipped.
                loading = false;
            }
            Current = name;
            SaveModules();
            foreach (var module in modules)
                module.ProfileChangedCallback(name);
        }

        public void Delete(string name)
        {
            // File.Delete does not throw when the file is already gone.
            File.Delete(FileOf(name));
            if (Current == name)
                Current = "";
        }

        private static string FileOf(string name)
        {
            return Path.Combine(Folder, name + ".xml");
        }

        private static IEnumerable<string> Profiled(ModuleAppSettings module)
        {
            return module.ConfigSettings.Where(s => s.Value == SettingsType.LoadAndSave).Select(s => s.Key);
        }

        private static object Serialize(ApplicationSettingsBase settings, string name)
        {
            var value = new SettingsPropertyValue(settings.Properties[name]) { PropertyValue = settings[name] };
            // A null value becomes a null="true" attribute and no text; otherwise the value's
            // serialized string becomes the element content.
            return settings[name] == null ? new XAttribute("null", true) : (object)value.SerializedValue;
        }

        private void SaveModules()
        {
            foreach (var module in modules)
                module.ModuleSettings.Save();
        }

        private void OnSettingChanging(ModuleAppSettings module, SettingChangingEventArgs e)
        {
            // The callback runs only outside Load, while a profile is current, for a listed
            // setting whose value really differs; setting 5 over 5 reports nothing.
            if (!loading && !string.IsNullOrEmpty(Current) && module.ConfigSettings.ContainsKey(e.SettingName)
                && !Equals(module.ModuleSettings[e.SettingName], e.NewValue))
                module.LatestProfileModifiedCallback();
        }
    }
}
