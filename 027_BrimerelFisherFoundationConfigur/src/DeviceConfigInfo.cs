using System;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// An installed device with the program ids and help files of its driver, read from its key
    /// under the Xcalibur Devices key.
    /// </summary>
    [Serializable]
    public class DeviceConfigInfo : DeviceInfo
    {
        public DeviceConfigInfo(string name) : base(name)
        {
        }

        public string AppID { get; private set; }
        public string ConfigUIProgId { get; private set; }
        public string UIProgId { get; private set; }
        public string StatusProgId { get; private set; }
        public string VirtualDeviceProgId { get; private set; }
        public string DirectControlProgId { get; private set; }
        public string RequiredDevice { get; private set; }
        public string HelpFileName { get; private set; }
        public string HelpFileLabel { get; private set; }
        public string TuneHelpFileName { get; private set; }
        public string TuneHelpFileLabel { get; private set; }
        public string Version { get; private set; }
        public string XcaliburVersion { get; private set; }

        protected override void Read(RegistryKey key)
        {
            base.Read(key);
            AppID = ReadString(key, "AppID");
            ConfigUIProgId = ReadString(key, "ConfigUIProgId");
            UIProgId = ReadString(key, "UIProgId");
            StatusProgId = ReadString(key, "StatusProgId");
            VirtualDeviceProgId = ReadString(key, "VirtualDeviceProgId");
            DirectControlProgId = ReadString(key, "DirectControlProgId");
            RequiredDevice = ReadString(key, "RequiredDevice");
            HelpFileName = ReadString(key, "HelpFileName");
            HelpFileLabel = ReadString(key, "HelpFileLabel");
            TuneHelpFileName = ReadString(key, "TuneHelpFileName");
            TuneHelpFileLabel = ReadString(key, "TuneHelpFileLabel");
            Version = ReadString(key, "Version");
            XcaliburVersion = ReadString(key, "XcaliburVersion");
        }
    }
}
