/*
 * Option names for the wav2vec worker, each constant holding the exact text of one flag with its
 * leading dashes. The groups cover model files, the server and master connection, recognition and
 * batching, language model decoding, acoustic pronunciation settings, test and health check input,
 * logging and voice activity detection. Every name here is lowercase and dash-separated, unlike
 * the PascalCase and Section:key names in KaldiWorkerOptions.
 */
namespace Mibevex.SunWin.Logic.LocalInference.Wav2vec;

public static class Wav2vecWorkerOptions
{
  /// <summary>
  /// Model file flags: the model folder, the ONNX file, the Silero model, and the KenLM model and
  /// library paths.
  /// </summary>
  public const string ModelPath = "--model-path";
  public const string OnnxFile = "--onnx-file";
  public const string SileroModelPath = "--silero-model-path";
  public const string KenLmModelPath = "--ken-lm-model-path";
  public const string KenLmLibraryPath = "--ken-lm-library-path";

  public const string Name = "--name";
  public const string Host = "--host";
  public const string Port = "--port";
  /// <summary>
  /// These master flags use dashes here, but KaldiWorkerOptions spells them in PascalCase, so the
  /// strings differ between the two sets.
  /// </summary>
  public const string MasterUrl = "--master-url";
  public const string MasterSecret = "--master-secret";
  public const string MasterAllowUntrustedCertificates = "--master-allow-untrusted-certificates";
  public const string NumberOfWorkers = "--number-of-workers";
  /// <summary>
  /// The -s and -ms endings are part of the flag text and mark the unit the name gives, seconds or
  /// milliseconds.
  /// </summary>
  public const string MasterNoRecognitionTimeoutS = "--master-no-recognition-timeout-s";
  public const string EnablePartialRecognitionResults = "--enable-partial-recognition-results";
  public const string PartialRecognitionIntervalS = "--partial-recognition-interval-s";
  public const string PartialRecognitionRateWindowS = "--partial-recognition-rate-window-s";
  public const string PartialRecognitionMaxAudioSecondsPerSecond = "--partial-recognition-max-audio-seconds-per-second";
  public const string RecognitionManagerPoolSize = "--recognition-manager-pool-size";
  public const string InferenceBatchSize = "--inference-batch-size";
  public const string InferenceBatchWaitMs = "--inference-batch-wait-ms";

  public const string UseLmIfPossible = "--use-lm-if-possible";
  public const string HardwareAcceleration = "--hardware-acceleration";
  public const string OnnxIntraOpThreads = "--onnx-intra-op-threads";

  public const string Hotwords = "--hotwords";
  public const string HotwordsFile = "--hotwords-file";
  public const string HotwordWeight = "--hotword-weight";
  public const string BeamWidth = "--beam-width";
  public const string TokenMinLogp = "--token-min-logp";
  public const string BeamPruneLogp = "--beam-prune-logp";
  public const string DecodeAlpha = "--decode-alpha";
  public const string DecodeBeta = "--decode-beta";
  public const string LmDecodeArgs = "--lm-decode-args";

  // Accepted by the worker as JSON args (YamlDotNet snake_case / lowercase keys), not as command
  // line flags. Carried here so SunWin can edit them on the same settings surface as the flags
  // above; they are intentionally not managed in any preset, because their yaml list/map shapes
  // would flatten to indexed JSON keys when written as a command line flag.
  public const string AcousticPronunciationPath = "--acoustic-pronunciation-path";
  public const string AcousticPronunciationMatchThreshold = "--acoustic-pronunciation-match-threshold";
  public const string AcousticPronunciationMaxLengthRatio = "--acoustic-pronunciation-max-length-ratio";
  public const string DebugMarkAcousticPronunciationReplacements = "--debug-mark-acoustic-pronunciation-replacements";
  public const string DebugAllPronunciationDetails = "--debug-all-pronunciation-details";
  public const string DebugOutput = "--debug-output";

  public const string AudioFile = "--audio-file";
  public const string TestCorpus = "--test-corpus";
  public const string UseDummyWorkerConfig = "--use-dummy-worker-config";
  public const string HealthCheckAudioFile = "--health-check-audio-file";
  /// <summary>
  /// The degraded and unhealthy thresholds match the Degraded and Unhealthy members of
  /// LocalWorkerHealth by name.
  /// </summary>
  public const string HealthCheckIntervalS = "--health-check-interval-s";
  public const string HealthCheckDegradedAfterS = "--health-check-degraded-after-s";
  public const string HealthCheckUnhealthyAfterS = "--health-check-unhealthy-after-s";

  /// <summary>
  /// The text of the log flags matches KaldiWorkerOptions exactly.
  /// </summary>
  public const string LogLevel = "--log-level";
  public const string LogFolder = "--log-folder";
  public const string LogFileMode = "--log-file-mode";

  /// <summary>
  /// The VAD flags mix thresholds with durations. The durations carry -ms in their names, while
  /// VadHardmaxCutWindowSize has no unit in its name.
  /// </summary>
  public const string VadSpeechStartThreshold = "--vad-speech-start-threshold";
  public const string VadSpeechEndThreshold = "--vad-speech-end-threshold";
  public const string VadMinSpeechDurationMs = "--vad-min-speech-duration-ms";
  public const string VadHardmaxSpeechDurationMs = "--vad-hardmax-speech-duration-ms";
  public const string VadHardmaxCutMinimumSpeechMs = "--vad-hardmax-cut-minimum-speech-ms";
  public const string VadHardmaxCutWindowSize = "--vad-hardmax-cut-window-size";
  public const string VadMinSilenceDurationMs = "--vad-min-silence-duration-ms";
  public const string VadSpeechLpadMs = "--vad-speech-lpad-ms";

  /// <summary>
  /// UseLm and NoLm are a pair of opposite flags, separate from UseLmIfPossible above. Each is its
  /// own constant, not a value passed to a single flag.
  /// </summary>
  public const string UseLm = "--use-lm";
  public const string NoLm = "--no-lm";
}
