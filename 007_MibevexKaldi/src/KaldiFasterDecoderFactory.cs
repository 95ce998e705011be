/*
 * Turns a model folder into a factory whose decoders share one set of loaded models. Create reads
 * worker_config.yaml and takes descriptive metadata from its top-level keys. It merges caller
 * overrides into the 'decoder' section, checks the required entries and makes file paths absolute
 * against the folder. It then writes a rewritten i-vector config to a temporary file, strips the
 * keys Kaldi receives separately, loads both models and builds one KaldiFasterConfiguration.
 * CreateDecoder hands out decoders from that configuration under a lock and records each one.
 * Dispose takes the same lock and disposes every recorded decoder, then the configuration and both
 * models; after that, CreateDecoder throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using YamlDotNet.Serialization;

namespace Mibevex.Kaldi
{
    public class KaldiFasterDecoderFactory : IDisposable
    {
        /// <summary>
        /// Create expects this file directly inside the model folder, not in a subfolder.
        /// </summary>
        public const string WorkerConfigFileName = "worker_config.yaml";

        #region Keys
        // Settings for the decoder:
        private const string acousticModelKey = "model";
        private const string languageModelKey = "fst";
        private const string wordSymbolsKey = "word-syms";
        private const string phoneSymbolsKey = "phone-syms";
        /// <summary>
        /// Optional key; when it is present, Create requires the named file to exist.
        /// </summary>
        private const string wordBoundaryFileKey = "word-boundary-file";
        /// <summary>
        /// Holds a key name like its neighbours. A value of true in any letter case makes
        /// phone-syms mandatory.
        /// </summary>
        private const string enablePhoneAlignment = "enable-phone-alignment";
        private const string mfccConfigKey = "mfcc-config";
        private const string iVectorConfigKey = "ivector-extraction-config";
        /// <summary>
        /// Create reads this into ChunkLength and then removes it, so the native configuration
        /// never sees it.
        /// </summary>
        private const string chunkLengthInSecKey = "chunk-length-in-secs";
        private const string tracebackPeriodInSecsKey = "traceback-period-in-secs";
        /// <summary>
        /// Older spelling of the dotted key on the next line.
        /// </summary>
        private const string oldEndpointSilencePhonesKey = "endpoint-silence-phones";
        private const string newEndpointSilencePhonesKey = "endpoint.silence-phones";
        #endregion

        #region Private members

        /// <summary>
        /// Kept privately only so Dispose can release it; the language model is exposed through
        /// LanguageModel.
        /// </summary>
        private readonly KaldiAcousticModel acousticModel;

        private bool disposed = false;
        /// <summary>
        /// Set when managed teardown begins, while disposed is set when it ends. CreateDecoder
        /// rejects either, and both flags are written under lockObject.
        /// </summary>
        private bool disposing = false;
        /// <summary>
        /// Passed to each new decoder and then incremented under the lock, so the first decoder
        /// gets 0, the second 1, and so on.
        /// </summary>
        private long counter = 0;

        #endregion

        #region Public properties

        public KaldiLanguageModel LanguageModel { get; }
        public KaldiFasterConfiguration Config { get; }
        public int SampleFrequency { get; }
        public TimeSpan ChunkLength { get; }
        public TimeSpan TimeBetweenPartials { get; }
        public Guid ModelId { get; }
        public string FriendlyName { get; }
        public string FriendlyDescription { get; }
        public string Language { get; }
        public DateTime CreationDate { get; }
        public string Tag { get; }
        /// <summary>
        /// Initialised from recognizer-type-id and recognizer-type-name in the config file, but
        /// callers may overwrite both after creation.
        /// </summary>
        public Guid? RecognizerTypeId { get; set; }
        public string RecognizerTypeName { get; set; }

        /// <summary>
        /// True while at least one decoder this factory created is not closed. The list is only
        /// ever added to, so closed decoders stay in it and are checked too.
        /// </summary>
        public bool IsAnyDecodersRunning
        {
            get
            {
                return decoders.Any(d => !d.IsClosed);
            }
        }
        #endregion

        #region Public static
        /// <summary>
        /// sampleFrequency is not validated here and is passed unchanged to every decoder. Each
        /// entry in overrideConfigs replaces or adds a key in the 'decoder' section before the
        /// required-key check. So an override can supply a missing entry, and an override set to
        /// null makes a required key fail that check.
        /// </summary>
        public static KaldiFasterDecoderFactory Create(string folder, int sampleFrequency, Dictionary<object, object> overrideConfigs = null)
        {
            // Read the worker_config
            // Load the language and acoustic models
            // Delete temporary files
            // Create the factory

            var fullPath = Path.GetFullPath(folder);

            // GetFullPath above resolved a relative folder against the current directory, so every
            // path derived from fullPath is absolute.
            var configFile = Path.Combine(fullPath, WorkerConfigFileName);
            if (!File.Exists(configFile))
            {
                throw new FileNotFoundException("Config file not found", configFile);
            }

            var configContent = File.ReadAllText(configFile, Encoding.UTF8);
            var fileLines = deserializer.Deserialize<Dictionary<object, object>>(configContent);

            // YamlDotNet's default deserializer turns nested mappings into Dictionary<object,
            // object>. If 'decoder' is a scalar or a list, the 'as' cast yields null and the
            // exception below is thrown.
            var decoderConfig = fileLines.ContainsKey("decoder") ? fileLines["decoder"] as Dictionary<object, object> : null;

            if (decoderConfig == null)
            {
                throw new MissingFieldException("The config file does not contain property 'decoder': " + configFile);
            }

            // The id is optional: when it is absent, ModelId stays Guid.Empty, but a present value
            // that does not parse is an error.
            Guid modelId = default;
            if (fileLines.ContainsKey("id") && !Guid.TryParse(fileLines["id"].ToString(), out modelId))
            {
                throw new MissingFieldException($"Property 'id' is not a valid GUID '{fileLines["id"]}'. Config file: {configFile}");
            }

            var friendlyName = fileLines.ContainsKey("friendly-name") ? fileLines["friendly-name"].ToString() : null;
            var friendlyDescription = fileLines.ContainsKey("friendly-description") ? fileLines["friendly-description"].ToString() : null;
            var language = fileLines.ContainsKey("language") ? fileLines["language"].ToString() : null;
            // An absent creation-date gives DateTime.MinValue. A present one is parsed with the
            // current culture, and an unparsable string throws FormatException.
            var creationDate = !fileLines.ContainsKey("creation-date") ? default(DateTime) : DateTime.Parse(fileLines["creation-date"].ToString());
            var tag = fileLines.ContainsKey("tag") ? fileLines["tag"].ToString() : null;
            var recognizerTypeIdStr = fileLines.ContainsKey("recognizer-type-id") ? fileLines["recognizer-type-id"].ToString() : null;
            Guid? recognizerTypeId = null;
            // Unlike id, an absent or malformed recognizer-type-id is not an error and just leaves
            // the value null; TryParse returns false for null input.
            if (Guid.TryParse(recognizerTypeIdStr, out var recTempGuid))
            {
                recognizerTypeId = recTempGuid;
            }
            var recognizerTypeName = fileLines.ContainsKey("recognizer-type-name") ? fileLines["recognizer-type-name"].ToString() : null;

            if (overrideConfigs != null)
            {
                foreach (var overrideConfig in overrideConfigs)
                {
                    // Removing before adding replaces a value without triggering Add's
                    // duplicate-key exception. Keys compare by object equality, so an override key
                    // of the string "fst" replaces the YAML key "fst".
                    if (decoderConfig.ContainsKey(overrideConfig.Key))
                    {
                        decoderConfig.Remove(overrideConfig.Key);
                    }
                    decoderConfig.Add(overrideConfig.Key, overrideConfig.Value);
                }
            }

            // Check for required keys
            var requiredKeys = new List<string>();
            requiredKeys.Add(acousticModelKey);
            requiredKeys.Add(languageModelKey);
            requiredKeys.Add(wordSymbolsKey);
            requiredKeys.Add(mfccConfigKey);
            requiredKeys.Add(iVectorConfigKey);
            // A key written in YAML with no value deserializes to null and fails here just like a
            // missing key.
            foreach (var key in requiredKeys)
            {
                if (!decoderConfig.ContainsKey(key) ||
                    decoderConfig[key] == null)
                {
                    throw new MissingFieldException("Property 'decoder' is missing child property '" + key + "'. Config file: " + configFile);
                }
            }

            // Converting relative paths to absolute
            string modelFile = Path.Combine(fullPath, decoderConfig[acousticModelKey].ToString());
            // Path.Combine returns the second argument alone when it is rooted, so absolute paths
            // in the config are kept. A value of HCLG.fst in folder /models/a becomes
            // /models/a/HCLG.fst.
            string languageModelFile = Path.Combine(fullPath, decoderConfig[languageModelKey].ToString());
            string wordSymbolsFile = Path.Combine(fullPath, decoderConfig[wordSymbolsKey].ToString());
            string mfccConfigFile = Path.Combine(fullPath, decoderConfig[mfccConfigKey].ToString());

            var iVectorConfigFilePath = Path.Combine(fullPath, decoderConfig[iVectorConfigKey].ToString());

            if (decoderConfig.ContainsKey(wordBoundaryFileKey))
            {
                if (decoderConfig[wordBoundaryFileKey] == null)
                {
                    throw new MissingFieldException("Decoder setting \"word-boundary-file\" is set to an null value. Please remove the setting if it is not used.");
                }
                string wordBoundaryFile = Path.Combine(fullPath, decoderConfig[wordBoundaryFileKey].ToString());
                if (!File.Exists(wordBoundaryFile))
                {
                    throw new FileNotFoundException("Could not find Word Boundary File, please ensure it exists.", wordBoundaryFile);
                }
                // Unlike the model and symbol files, this path stays in the decoder config, so it
                // is rewritten there in absolute form.
                decoderConfig[wordBoundaryFileKey] = wordBoundaryFile;
            }

            // An absent or null phone-syms yields null. The language model loader accepts that and
            // leaves its Phones null.
            string phoneSymbolsFile = decoderConfig.ContainsKey(phoneSymbolsKey) && decoderConfig[phoneSymbolsKey] != null ? Path.Combine(fullPath, decoderConfig[phoneSymbolsKey].ToString()) : null;

            // The comparison ignores case, so True and TRUE enable alignment, while any other text
            // leaves it off.
            if (decoderConfig.ContainsKey(enablePhoneAlignment)
                && decoderConfig[enablePhoneAlignment].ToString().ToLower() == "true"
                && phoneSymbolsFile == null)
            {
                throw new MissingFieldException("Decoder setting \"enable-phone-alignment\" is set to true, but no phone symbols file is provided. To fix this please set \"phone-syms\"");
            }

            // Kaldi requires that these files contain the relative path to other config files.
            // This is why we need to specify the full path here. This way Kaldi will be able
            // to read all the dependencies.
            var tempMfccConfigFile = Path.GetTempFileName();
            // GetTempFileName creates an empty, uniquely named file, which the updater then fills
            // from the folder's i-vector extraction config.
            IVectorExtractionConfigUpdater.CreateFullyQualifiedIVectorConfigFile(iVectorConfigFilePath, tempMfccConfigFile);

            // Set the paths to our process spawner
            decoderConfig[mfccConfigKey] = mfccConfigFile;
            // From here on, the i-vector key points at the temporary file. That file must exist
            // until KaldiFasterConfiguration.Create has read the config, and it is deleted right
            // after.
            decoderConfig[iVectorConfigKey] = tempMfccConfigFile;

            // Check if config contains chunk-length-in-secs. Delete it if so.
            var chunkLength = TimeSpan.FromMilliseconds(250);
            // Parsed with the invariant culture: 0.5 gives 500 ms, and with AllowThousands, 1,000
            // gives 1000 s. An unparsable value keeps the 250 ms default, but the key is removed
            // either way.
            if (decoderConfig.ContainsKey(chunkLengthInSecKey))
            {
                float chunkLengthInSecsFromConfig;
                if (float.TryParse(decoderConfig[chunkLengthInSecKey].ToString(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out chunkLengthInSecsFromConfig))
                {
                    chunkLength = TimeSpan.FromSeconds(chunkLengthInSecsFromConfig);
                }
                decoderConfig.Remove(chunkLengthInSecKey);
            }

            // Check if config contains model, fst or word-syms. Delete it if so.
            // For some reason kaldi only allow for one acoustic model and one
            // language model per instance and won't let us set them as settings
            // when creating the decoder. So instead we remove them from the
            // config and pass the models when creating the decoder.
            decoderConfig.Remove(acousticModelKey);
            decoderConfig.Remove(languageModelKey);
            decoderConfig.Remove(wordSymbolsKey);
            if (decoderConfig.ContainsKey(phoneSymbolsKey))
            {
                decoderConfig.Remove(phoneSymbolsKey);
            }
            // The traceback period is dropped without being read; TimeBetweenPartials always comes
            // from DefaultTimeBetweenPartials.
            if (decoderConfig.ContainsKey(tracebackPeriodInSecsKey))
            {
                decoderConfig.Remove(tracebackPeriodInSecsKey);
            }

            if (decoderConfig.ContainsKey(oldEndpointSilencePhonesKey))
            {
                // Moves the value to the dotted name. If the config already holds
                // endpoint.silence-phones as a key, Add throws ArgumentException.
                decoderConfig.Add(newEndpointSilencePhonesKey, decoderConfig[oldEndpointSilencePhonesKey]);
                decoderConfig.Remove(oldEndpointSilencePhonesKey);
            }

            // Kaldi config settings uses only one thread to decode by default.
            Environment.SetEnvironmentVariable("MKL_NUM_THREADS", "1");
            Environment.SetEnvironmentVariable("MKL_DYNAMIC", "FALSE");
            Environment.SetEnvironmentVariable("OMP_NUM_THREADS", "1");
            Environment.SetEnvironmentVariable("OPENBLAS_NUM_THREADS", "1");

            // The models are loaded only after every config check above has passed, so a bad
            // config fails before any model is loaded.
            var acousticModel = KaldiAcousticModel.Load(modelFile);
            var languageModel = KaldiLanguageModel.Load(languageModelFile, wordSymbolsFile, phoneSymbolsFile);

            KaldiFasterConfiguration config;

            // Built from the two loaded models and the decoder section. By now that section lacks
            // the model, fst, word-syms, phone-syms, chunk and traceback keys and carries absolute
            // paths.
            config = KaldiFasterConfiguration.Create(acousticModel, languageModel, decoderConfig);

            File.Delete(tempMfccConfigFile);

            // The factory takes over both models and the configuration, and its Dispose releases
            // them.
            return new KaldiFasterDecoderFactory(modelId, friendlyName, friendlyDescription, language, creationDate, tag, recognizerTypeId, recognizerTypeName, acousticModel, languageModel, config, sampleFrequency, chunkLength, DefaultTimeBetweenPartials);
        }
        #endregion

        #region Private static
        private static readonly TimeSpan DefaultTimeBetweenPartials = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// One deserializer, built once and shared by every Create call.
        /// </summary>
        private static readonly IDeserializer deserializer = new DeserializerBuilder().Build();
        #endregion

        // Use this lock when creating decoder
        private readonly List<KaldiFasterDecoder> decoders = new List<KaldiFasterDecoder>();
        /// <summary>
        /// Guards the decoder list, the counter and the disposal flags, so CreateDecoder and
        /// Dispose cannot interleave.
        /// </summary>
        private readonly object lockObject = new object();

        private KaldiFasterDecoderFactory(Guid modelId,
                                          string friendlyName,
                                          string friendlyDescription,
                                          string language,
                                          DateTime creationDate,
                                          string tag,
                                          Guid? recognizerTypeId,
                                          string recognizerTypeName,
                                          KaldiAcousticModel acousticModel,
                                          KaldiLanguageModel languageModel,
                                          KaldiFasterConfiguration config,
                                          int sampleFrequency,
                                          TimeSpan chunkLength,
                                          TimeSpan timeBetweenPartials)
        {
            this.ModelId = modelId;
            this.FriendlyName = friendlyName;
            this.FriendlyDescription = friendlyDescription;
            this.Language = language;
            this.CreationDate = creationDate;
            this.Tag = tag;
            this.RecognizerTypeId = recognizerTypeId;
            this.RecognizerTypeName = recognizerTypeName;
            this.acousticModel = acousticModel;
            this.LanguageModel = languageModel;
            this.Config = config;
            this.SampleFrequency = sampleFrequency;
            this.ChunkLength = chunkLength;
            this.TimeBetweenPartials = timeBetweenPartials;
        }

        /// <summary>
        /// Throws ObjectDisposedException once disposal has begun. Each decoder is built from the
        /// shared Config with this factory's sample frequency, chunk length and partial interval.
        /// It is recorded so that Dispose can release it.
        /// </summary>
        public KaldiFasterDecoder CreateDecoder()
        {
            lock (lockObject)
            {
                if (disposed || disposing)
                {
                    throw new ObjectDisposedException("The factory have been disposed.");
                }

                var decoder = KaldiFasterDecoder.Create(Config, SampleFrequency, ChunkLength, TimeBetweenPartials, counter);
                decoders.Add(decoder);
                counter++;
                return decoder;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The early return makes repeated calls harmless. Decoders are disposed before Config and
        /// the models because they were created from Config, which was built from both models. With
        /// disposing false, nothing is released and the factory is only marked disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            lock (lockObject)
            {
                if (disposing)
                {
                    this.disposing = true;
                    foreach (var d in decoders)
                    {
                        d.Dispose();
                    }
                    Config.Dispose();
                    LanguageModel.Dispose();
                    acousticModel.Dispose();
                }
                disposed = true;
            }
        }
    }
}
