namespace GooglePlayGames
{
    /// <summary>
    /// Version info for the plugin.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// The version key in preprocessor define form for the C++ plugin.
        /// </summary>
        public const string VersionKeyCPP = "00911";

        /// <summary>
        /// The version key in preprocessor define form for the unity 5 plugin.
        /// </summary>
        public const string VersionKeyU5 = "00915";

        /// <summary>
        /// The version of the installed plugin, as a hexadecimal number (eg: 0x00211)
        /// </summary>
        public const int VersionInt = 0x00921;

        /// <summary>
        /// The version of the installed plugin, as a string (eg: "0.2.1")
        /// </summary>
        public const string VersionString = "0.9.21";

        /// <summary>
        /// The version of the installed plugin, as a key (eg: "00201")
        /// </summary>
        public const string VersionKey = "00921";

        /// <summary>
        /// The minGMSVersionCode that this plugin can be used with.
        /// </summary>
        public const int MinGmsCoreVersionCode = 0;
    }
}
