#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended."
#pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword."
#pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
#pragma warning disable 612 // Disable "CS0612 '...' is obsolete"
#pragma warning disable 1573 // Disable "CS1573 Parameter '...' has no matching param tag in the XML comment for ...
#pragma warning disable 1591 // Disable "CS1591 Missing XML comment for publicly visible type or member ..."
#pragma warning disable 8073 // Disable "CS8073 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
namespace Mibevex.Wav2vecWorker.ApiClient
{
	using System = global::System;

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class Hypothesis
	{
		[Newtonsoft.Json.JsonProperty("transcript", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string? Transcript { get; set; }

		[Newtonsoft.Json.JsonProperty("processedTranscript", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string? ProcessedTranscript { get; set; }

		[Newtonsoft.Json.JsonProperty("likelihood", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double Likelihood { get; set; }

		[Newtonsoft.Json.JsonProperty("words", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<Word>? Words { get; set; }

		[Newtonsoft.Json.JsonProperty("phones", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<Phone>? Phones { get; set; }


		private System.Collections.Generic.IDictionary<string, object?>? _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
		{
			get { return _additionalProperties ??= new System.Collections.Generic.Dictionary<string, object?>(); }
			set { _additionalProperties = value; }
		}

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ManagerAudioStatus
	{
		[Newtonsoft.Json.JsonProperty("messagesReceived", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long MessagesReceived { get; set; }

		[Newtonsoft.Json.JsonProperty("messagesProcessed", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long MessagesProcessed { get; set; }

		[Newtonsoft.Json.JsonProperty("bytesReceived", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long BytesReceived { get; set; }

		[Newtonsoft.Json.JsonProperty("bytesProcessed", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long BytesProcessed { get; set; }

		[Newtonsoft.Json.JsonProperty("firstReceivedAt", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset? FirstReceivedAt { get; set; }

		[Newtonsoft.Json.JsonProperty("lastReceivedAt", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset? LastReceivedAt { get; set; }

		[Newtonsoft.Json.JsonProperty("messagesWaiting", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long MessagesWaiting { get; set; }

		[Newtonsoft.Json.JsonProperty("bytesWaiting", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long BytesWaiting { get; set; }

		[Newtonsoft.Json.JsonProperty("secondsReceived", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double SecondsReceived { get; set; }

		[Newtonsoft.Json.JsonProperty("secondsProcessed", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double SecondsProcessed { get; set; }

		[Newtonsoft.Json.JsonProperty("secondsWaiting", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double SecondsWaiting { get; set; }


		private System.Collections.Generic.IDictionary<string, object?>? _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
		{
			get { return _additionalProperties ??= new System.Collections.Generic.Dictionary<string, object?>(); }
			set { _additionalProperties = value; }
		}

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ManagerRecognitionStatus
	{
		[Newtonsoft.Json.JsonProperty("segmentsSubmitted", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int SegmentsSubmitted { get; set; }

		[Newtonsoft.Json.JsonProperty("recognitionsCompleted", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int RecognitionsCompleted { get; set; }

		[Newtonsoft.Json.JsonProperty("resultsDelivered", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int ResultsDelivered { get; set; }

		[Newtonsoft.Json.JsonProperty("segmentsWithoutWords", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int SegmentsWithoutWords { get; set; }

		[Newtonsoft.Json.JsonProperty("wordsRecognized", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int WordsRecognized { get; set; }

		[Newtonsoft.Json.JsonProperty("recognitionsPending", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int RecognitionsPending { get; set; }


		private System.Collections.Generic.IDictionary<string, object?>? _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
		{
			get { return _additionalProperties ??= new System.Collections.Generic.Dictionary<string, object?>(); }
			set { _additionalProperties = value; }
		}

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ManagerStatus
	{
		[Newtonsoft.Json.JsonProperty("recognitionManagerNumber", Required = Newtonsoft.Json.Required.Always)]
		public int RecognitionManagerNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("schemaVersion", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int SchemaVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("processId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int ProcessId { get; set; }

		[Newtonsoft.Json.JsonProperty("state", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string State { get; set; } = null!;

		[Newtonsoft.Json.JsonProperty("timestamp", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset Timestamp { get; set; }

		[Newtonsoft.Json.JsonProperty("managerStartedAt", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset ManagerStartedAt { get; set; }

		[Newtonsoft.Json.JsonProperty("initializationCompletedAt", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset? InitializationCompletedAt { get; set; }

		[Newtonsoft.Json.JsonProperty("sessionId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string? SessionId { get; set; }

		[Newtonsoft.Json.JsonProperty("sessionStartedAt", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.DateTimeOffset? SessionStartedAt { get; set; }

		[Newtonsoft.Json.JsonProperty("workerNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int? WorkerNumber { get; set; }

		[Newtonsoft.Json.JsonProperty("inputClosed", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool InputClosed { get; set; }

		[Newtonsoft.Json.JsonProperty("vadCompleted", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool VadCompleted { get; set; }

		[Newtonsoft.Json.JsonProperty("hotwordCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public int HotwordCount { get; set; }

		[Newtonsoft.Json.JsonProperty("audio", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public ManagerAudioStatus Audio { get; set; } = null!;

		[Newtonsoft.Json.JsonProperty("recognitions", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public ManagerRecognitionStatus Recognitions { get; set; } = null!;

		[Newtonsoft.Json.JsonProperty("timingsSeconds", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public ManagerTimingStatus TimingsSeconds { get; set; } = null!;

		[Newtonsoft.Json.JsonProperty("errorType", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string? ErrorType { get; set; }

		[Newtonsoft.Json.JsonProperty("errorMessage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string? ErrorMessage { get; set; }


		private System.Collections.Generic.IDictionary<string, object?>? _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
		{
			get { return _additionalProperties ??= new System.Collections.Generic.Dictionary<string, object?>(); }
			set { _additionalProperties = value; }
		}

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class ManagerTimingStatus
	{
		[Newtonsoft.Json.JsonProperty("initialization", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double Initialization { get; set; }

		[Newtonsoft.Json.JsonProperty("recognitionProcessingTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double RecognitionProcessingTotal { get; set; }

		[Newtonsoft.Json.JsonProperty("latestRecognitionProcessing", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double LatestRecognitionProcessing { get; set; }

		[Newtonsoft.Json.JsonProperty("latestInferenceQueue", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double LatestInferenceQueue { get; set; }

		[Newtonsoft.Json.JsonProperty("latestModelInference", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double LatestModelInference { get; set; }

		[Newtonsoft.Json.JsonProperty("latestTextDecode", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double LatestTextDecode { get; set; }

		[Newtonsoft.Json.JsonProperty("latestAcousticPronunciationDecode", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double LatestAcousticPronunciationDecode { get; set; }

		[Newtonsoft.Json.JsonProperty("vadAudioPreparationTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double VadAudioPreparationTotal { get; set; }

		[Newtonsoft.Json.JsonProperty("vadModelInferenceTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double VadModelInferenceTotal { get; set; }

		[Newtonsoft.Json.JsonProperty("uptime", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double Uptime { get; set; }

		[Newtonsoft.Json.JsonProperty("sessionElapsed", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double SessionElapsed { get; set; }

		[Newtonsoft.Json.JsonProperty("recognitionProcessingAverage", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double RecognitionProcessingAverage { get; set; }

		[Newtonsoft.Json.JsonProperty("recognitionToAudioRatio", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double RecognitionToAudioRatio { get; set; }


		private System.Collections.Generic.IDictionary<string, object?>? _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
		{
			get { return _additionalProperties ??= new System.Collections.Generic.Dictionary<string, object?>(); }
			set { _additionalProperties = value; }
		}

	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public partial class OpenAiTranscriptionSegment
	{
		[Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always)]
		public int Id { get; set; }

		[Newtonsoft.Json.JsonProperty("seek", Required = Newtonsoft.Json.Required.Always)]
		public int Seek { get; set; }

		[Newtonsoft.Json.JsonProperty("start", Required = Newtonsoft.Json.Required.Always)]
		public double Start { get; set; }

		[Newtonsoft.Json.JsonProperty("end", Required = Newtonsoft.Json.Required.Always)]
		public double End { get; set; }

		[Newtonsoft.Json.JsonProperty("text", Required = Newtonsoft.Json.Required.Always)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
		public string Text { get; set; } = null!;

		[Newtonsoft.Json.JsonProperty("tokens", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<int>? Tokens { get; set; }

		[Newtonsoft.Json.JsonProperty("temperature", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double Temperature { get; set; }

		[Newtonsoft.Json.JsonProperty("avg_logprob", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double Avg_logprob { get; set; }

		[Newtonsoft.Json.JsonProperty("compression_ratio", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double Compression_ratio { get; set; }

		[Newtonsoft.Json.JsonProperty("no_speech_prob", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public double No_speech_prob { get; set; }


		private System.Collections.Generic.IDictionary<string, object?>? _additionalProperties;

		[Newtonsoft.Json.JsonExtensionData]
		public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
		{
			get { return _additionalProperties ??= new System.Collections.Generic.Dictionary<string, object?>(); }
			set { _additionalProperties = value; }
		}

	}

}

#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore  612
#pragma warning restore 1573
#pragma warning restore 1591
#pragma warning restore 8073
