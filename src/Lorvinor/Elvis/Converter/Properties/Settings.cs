/*
 * Holds two user-scoped string settings, each defaulting to "KNX", behind one shared synchronized
 * instance reached through Default.
 */
namespace Lorvinor.Elvis.Converter.Properties
{
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so that access from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("KNX")]
        public string GroupText
        {
            // The indexer gives the user's saved value, or the default "KNX" if none has been
            // saved.
            get { return ((string)(this["GroupText"])); }
            set { this["GroupText"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("KNX")]
        public string ProcessPortName
        {
            get { return ((string)(this["ProcessPortName"])); }
            set { this["ProcessPortName"] = value; }
        }
    }
}
