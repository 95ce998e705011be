/*
 * Options for local post-processing of recognized text: on/off flags for specific rule sets, a
 * replacement map and a list of abbreviations.
 */
using Mibevex.Sun.Shared.DanishBuiltInPostProcess;
using Mibevex.Sun.Shared.Logic.TextNormalization;

namespace Mibevex.SunWin.Model
{
    public class LocalPostProcessorSettings
    {
        public bool Prescription { get; set; }
        public bool InsertDots { get; set; }
        public bool BloodPressure { get; set; }
        public bool Oftalmologi { get; set; }
        public bool Medicine { get; set; }
        public bool AnatomicAndClassificationSystem { get; set; }
        public Dictionary<string, string> Replacement { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// This is get-only and always holds a FakeFetchAbbreviation created for each settings
        /// object; no setter can replace it.
        /// </summary>
        public IFecthAbbreviation FecthAbbreviation { get; } = new FakeFetchAbbreviation();
        public List<string> Abbreviations { get; set; } = new();
    }
}
