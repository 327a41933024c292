/*
 * Keeps per-user settings through ApplicationSettingsBase; Default is the single synchronized
 * instance the program reads and saves.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace VelveZo.Properties
{
    /// <summary>
    /// The user's settings: the last ProjectWise folder chosen per datasource, as two parallel
    /// lists. Both start empty, never null.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// This is the XML form of an empty string array, which StringCollection settings
        /// deserialize from as their default.
        /// </summary>
        private const string EmptyList = "<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />";

        /// <summary>
        /// Synchronized makes access to the settings thread-safe, so a worker thread and the UI can
        /// share them.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection LastSelectedDSs
        {
            // The indexer key must match the property name, or the setting is not found.
            get { return (StringCollection)this["LastSelectedDSs"]; }
            set { this["LastSelectedDSs"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection LastSelectedFolderIDs
        {
            get { return (StringCollection)this["LastSelectedFolderIDs"]; }
            set { this["LastSelectedFolderIDs"] = value; }
        }
    }
}
