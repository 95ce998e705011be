/*
 * A plain, settable record of the application's name, executable location, version, machine and
 * user names, and the files and folders it uses; AboutViewModel reads Version and opens the parent
 * of Workfolder.
 */
namespace Mibevex.SunWin.Model
{
    public class ApplicationInformation
    {
        public string ApplicationName { get; set; }
        public string ExeFile { get; set; }
        public string ExeDirectory { get; set; }
        public Version Version { get; set; }
        public string? MachineUserName { get; set; }
        public string? MachineName { get; set; }
        public string Workfolder { get; set; }
        public string OfflineSpeechCommandsFile { get; set; }
        public string PersonalRecognizerModelsFolder { get; set; }
        public string RecognizerModelsFolder { get; set; }
        public string LocalInferenceFolder { get; set; }
        public string CommandsFile { get; set; }
        public string UserSettingsFile { get; set; }
        public string IAccessible2ProxyFolder { get; set; }
    }
}
