/*
 * Option names for the Kaldi worker, kept as constants so code that builds its arguments can refer
 * to them by name. Each constant holds the exact flag text, leading dashes included. The spelling
 * changes by group: lowercase dashed names first, then PascalCase names, then Section:key names.
 */
namespace Mibevex.SunWin.Logic.LocalInference.Kaldi;

public static class KaldiWorkerOptions
{
  public const string ModelPath = "--model-path";
  /// <summary>
  /// The --model-path, --name, --host and --port flags, and the three log flags, have the same text
  /// as in Wav2vecWorkerOptions.
  /// </summary>
  public const string Name = "--name";
  public const string Host = "--host";
  public const string Port = "--port";
  public const string LogFolder = "--log-folder";
  public const string LogLevel = "--log-level";
  public const string LogFileMode = "--log-file-mode";
  public const string MaximumNumberOfWorkers = "--MaximumNumberOfWorkers";
  public const string WebSocketPath = "--WebSocketPath";
  /// <summary>
  /// The master options here are PascalCase, while Wav2vecWorkerOptions spells them with dashes,
  /// such as --master-url, so the strings differ between the two sets.
  /// </summary>
  public const string MasterUrl = "--MasterUrl";
  public const string MasterSecret = "--MasterSecret";
  public const string NumberOfMasterWorkers = "--NumberOfMasterWorkers";
  public const string WebsocketRecognitionTimeout = "--WebsocketRecognitionTimeout";
  public const string CanOverwriteModel = "--CanOverwriteModel";

  public const string QueueEnable = "--Queue:Enable";
  public const string QueuePath = "--Queue:Path";

  public const string TestDecoderEnabled = "--TestDecoder:Enabled";
  public const string TestDecoderPeriode = "--TestDecoder:Periode";

  public const string DecoderNumNbest = "--Decoder:num-nbest";
  public const string DecoderBeam = "--Decoder:beam";
  public const string DecoderLatticeBeam = "--Decoder:lattice-beam";
  public const string DecoderMaxActive = "--Decoder:max-active";
  public const string DecoderAcousticScale = "--Decoder:acoustic-scale";
  public const string DecoderChunkLengthInSecs = "--Decoder:chunk-length-in-secs";
  public const string DecoderEnableWordAlignment = "--Decoder:enable-word-alignment";
  public const string DecoderWordBoundaryFile = "--Decoder:word-boundary-file";
  public const string DecoderEnablePhoneAlignment = "--Decoder:enable-phone-alignment";
  public const string DecoderPhoneSyms = "--Decoder:phone-syms";
  public const string DecoderVerbose = "--Decoder:verbose";
}
