/*
 * Exposes TAF's application-scoped settings through ApplicationSettingsBase. Each property reads
 * and writes its value under its own name, and the attribute default applies when the config file
 * gives none. Default is one synchronized instance shared by the whole process, so a value set on
 * it is seen by every later reader in the run.
 */
using System.Configuration;

namespace TAF.Workflow
{
    /// <summary>
    /// Settings of TAF, read from the applicationSettings section of TAF.exe.config.
    /// A value set here holds for the run.
    /// </summary>
    public sealed class TAFSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads goes through one
        /// lock.
        /// </summary>
        private static TAFSettings defaultInstance = (TAFSettings)Synchronized(new TAFSettings());

        public static TAFSettings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string TestSuite
        {
            // The indexer key must match the property name exactly; ApplicationSettingsBase throws
            // for a name it has no setting for.
            get { return (string)this["TestSuite"]; }
            set { this["TestSuite"] = value; }
        }

        /// <summary>
        /// The default is the same FileManager constant that XmlReport uses when it is given no
        /// directory.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(FileManager.DefaultReportDirectory)]
        public string TestResultsDirectory
        {
            get { return (string)this["TestResultsDirectory"]; }
            set { this["TestResultsDirectory"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultConfiguration
        {
            get { return (string)this["DefaultConfiguration"]; }
            set { this["DefaultConfiguration"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string TestScenarios
        {
            get { return (string)this["TestScenarios"]; }
            set { this["TestScenarios"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string BeginTestCaseID
        {
            get { return (string)this["BeginTestCaseID"]; }
            set { this["BeginTestCaseID"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string EndTestCaseID
        {
            get { return (string)this["EndTestCaseID"]; }
            set { this["EndTestCaseID"] = value; }
        }

        /// <summary>
        /// The template's {0} is where a bug id goes; with the default, the id is left as it is.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("{0}")]
        public string BugLinkTemplate
        {
            get { return (string)this["BugLinkTemplate"]; }
            set { this["BugLinkTemplate"] = value; }
        }
    }
}
