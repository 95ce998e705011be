/*
 * Configures local recognition: model folders, optional mouse-grid and wake-up models, and
 * post-processing options, which are non-null by default.
 */
namespace Mibevex.SunWin.Model
{
    public class LocalRecognizerSettings
    {
        public List<string> ModelFolders { get; set; } = new List<string>();
        public string? MouseGridModel { get; set; }
        public string? WakeupModel { get; set; }

        public LocalPostProcessorSettings PostProcess { get; set; } = new LocalPostProcessorSettings();
    }
}
