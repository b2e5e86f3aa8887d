using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace _911Health.Properties
{
    [CompilerGenerated()]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("127.0.0.1")]
        public string OPCDA_machineName
        {
            get
            {
                return ((string)(this["OPCDA_machineName"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("SWToolbox.TOPServer.V5")]
        public string OPCDA_serverClass
        {
            get
            {
                return ((string)(this["OPCDA_serverClass"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("SCADA.WIN911SystemTags.SystemHealth.TeleDAC_Alarm")]
        public string OPCDA_TeleDAC_item
        {
            get
            {
                return ((string)(this["OPCDA_TeleDAC_item"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("SCADA.WIN911SystemTags.SystemHealth.Mobile-911_Alarm")]
        public string OPCDA_Mobile911_item
        {
            get
            {
                return ((string)(this["OPCDA_Mobile911_item"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("SCADA.WIN911SystemTags.SystemHealth.WIN911_SMS_Alarm")]
        public string OPCDA_WIN911SMS_item
        {
            get
            {
                return ((string)(this["OPCDA_WIN911SMS_item"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("SCADA.WIN911SystemTags.SystemHealth.WIN911_IP_Alarm")]
        public string OPCDA_WIN911IP_item
        {
            get
            {
                return ((string)(this["OPCDA_WIN911IP_item"]));
            }
        }
    }
}

namespace _911Health.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        public Settings()
        {
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
