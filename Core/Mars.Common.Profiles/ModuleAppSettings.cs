using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq.Expressions;

namespace Mars.Common.Profiles
{
    /// <summary>
    /// How a module's settings take part in profiles.
    /// </summary>
    public enum SettingsType
    {
        LoadAndSave
    }

    /// <summary>
    /// A module's settings as profiles see them: which settings a profile keeps, and the callbacks
    /// a profile change calls.
    /// </summary>
    public abstract class ModuleAppSettings
    {
        private readonly Dictionary<string, SettingsType> configSettings = new Dictionary<string, SettingsType>();

        public abstract string ModuleId { get; }

        public abstract ApplicationSettingsBase ModuleSettings { get; }

        public virtual Action<string> ProfileChangedCallback { get { return name => { }; } }

        public virtual Action<string> ProfileUpdatedCallback { get { return name => { }; } }

        public virtual Action ProfileSavingCallback { get { return () => { }; } }

        public virtual Action LatestProfileModifiedCallback { get { return () => { }; } }

        /// <summary>
        /// The setting names and how each takes part.
        /// </summary>
        public IDictionary<string, SettingsType> ConfigSettings
        {
            get { return configSettings; }
        }

        protected void AddConfigSettings(IEnumerable<string> names, SettingsType type)
        {
            foreach (var name in names)
                configSettings[name] = type;
        }

        protected static PropertyNames<T> PropertiesFor<T>()
        {
            return new PropertyNames<T>();
        }

        /// <summary>
        /// Collects property names from expressions.
        /// </summary>
        protected class PropertyNames<T>
        {
            private readonly List<string> names = new List<string>();

            public PropertyNames<T> Property(Expression<Func<T, object>> property)
            {
                var body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
                names.Add(((MemberExpression)body).Member.Name);
                return this;
            }

            public string[] GetNames()
            {
                return names.ToArray();
            }
        }
    }
}
