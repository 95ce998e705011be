namespace Mibevex.DictionaryBackend.ApiClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WordUpdate 
    {
        [Newtonsoft.Json.JsonProperty("orthography", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Orthography { get; set; }
    
        [Newtonsoft.Json.JsonProperty("isDeleted", Required = Newtonsoft.Json.Required.Always)]
        public bool IsDeleted { get; set; }
    
        [Newtonsoft.Json.JsonProperty("tagIds", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<System.Guid> TagIds { get; set; } = new System.Collections.ObjectModel.Collection<System.Guid>();

        [Newtonsoft.Json.JsonProperty("spellingAlternatives", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<string> SpellingAlternatives { get; set; } = new System.Collections.ObjectModel.Collection<string>();

        [Newtonsoft.Json.JsonProperty("phoneticTranscriptions", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<string> PhoneticTranscriptions { get; set; } = new System.Collections.ObjectModel.Collection<string>();
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WordsBulkChanges 
    {
        [Newtonsoft.Json.JsonProperty("created", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset Created { get; set; }

        [Newtonsoft.Json.JsonProperty("user", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? User { get; set; }

        [Newtonsoft.Json.JsonProperty("mappingErrors", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<ChangeError>? MappingErrors { get; set; }

        [Newtonsoft.Json.JsonProperty("newWords", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<ChangeWord>? NewWords { get; set; }

        [Newtonsoft.Json.JsonProperty("changedWords", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<ChangeWord>? ChangedWords { get; set; }

        [Newtonsoft.Json.JsonProperty("deletedWords", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<ChangeWord>? DeletedWords { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WorkerConfig 
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("friendlyName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? FriendlyName { get; set; }

        [Newtonsoft.Json.JsonProperty("friendlyDescription", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? FriendlyDescription { get; set; }

        [Newtonsoft.Json.JsonProperty("language", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Language { get; set; }

        [Newtonsoft.Json.JsonProperty("creationDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? CreationDate { get; set; }

        [Newtonsoft.Json.JsonProperty("tag", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Tag { get; set; }

        [Newtonsoft.Json.JsonProperty("recognizerTypeId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid? RecognizerTypeId { get; set; }

        [Newtonsoft.Json.JsonProperty("recognizerTypeName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? RecognizerTypeName { get; set; }

        [Newtonsoft.Json.JsonProperty("decoder", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public WorkerConfigDecoder? Decoder { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WorkerConfigDecoder 
    {
        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Model { get; set; }

        [Newtonsoft.Json.JsonProperty("wordSymbols", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? WordSymbols { get; set; }

        [Newtonsoft.Json.JsonProperty("fst", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Fst { get; set; }

        [Newtonsoft.Json.JsonProperty("mfccConfig", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? MfccConfig { get; set; }

        [Newtonsoft.Json.JsonProperty("iVectorExtractionConfig", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? IVectorExtractionConfig { get; set; }

        [Newtonsoft.Json.JsonProperty("maxActive", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public float MaxActive { get; set; }

        [Newtonsoft.Json.JsonProperty("beam", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public float Beam { get; set; }

        [Newtonsoft.Json.JsonProperty("latticeBeam", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public float LatticeBeam { get; set; }

        [Newtonsoft.Json.JsonProperty("acousticScale", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public float AcousticScale { get; set; }

        [Newtonsoft.Json.JsonProperty("doEndpointing", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool DoEndpointing { get; set; }

        [Newtonsoft.Json.JsonProperty("endpointSilencePhones", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? EndpointSilencePhones { get; set; }

        [Newtonsoft.Json.JsonProperty("tracebackPeriodInSecs", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public float TracebackPeriodInSecs { get; set; }

        [Newtonsoft.Json.JsonProperty("chunkLengthInSecs", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public float ChunkLengthInSecs { get; set; }

        [Newtonsoft.Json.JsonProperty("numNbest", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int NumNbest { get; set; }

        [Newtonsoft.Json.JsonProperty("frameSubsamplingFactor", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int FrameSubsamplingFactor { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WorkerModelChange 
    {
        [Newtonsoft.Json.JsonProperty("success", Required = Newtonsoft.Json.Required.Always)]
        public bool Success { get; set; }

        [Newtonsoft.Json.JsonProperty("error", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Error { get; set; }

        [Newtonsoft.Json.JsonProperty("workerStatus", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public WorkerStatus? WorkerStatus { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WorkerStatus 
    {
        [Newtonsoft.Json.JsonProperty("baseUrl", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string BaseUrl { get; set; }
    
        [Newtonsoft.Json.JsonProperty("workerName", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string WorkerName { get; set; }

        [Newtonsoft.Json.JsonProperty("isOnline", Required = Newtonsoft.Json.Required.Always)]
        public bool IsOnline { get; set; }

        [Newtonsoft.Json.JsonProperty("connectionError", Required = Newtonsoft.Json.Required.AllowNull)]
        public string? ConnectionError { get; set; }

        [Newtonsoft.Json.JsonProperty("machineName", Required = Newtonsoft.Json.Required.AllowNull)]
        public string? MachineName { get; set; }

        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.AllowNull)]
        public string? Type { get; set; }

        [Newtonsoft.Json.JsonProperty("version", Required = Newtonsoft.Json.Required.AllowNull)]
        public string? Version { get; set; }

        [Newtonsoft.Json.JsonProperty("numberOfWorkers", Required = Newtonsoft.Json.Required.Always)]
        public int NumberOfWorkers { get; set; }

        [Newtonsoft.Json.JsonProperty("numberOfAvailableWorkers", Required = Newtonsoft.Json.Required.Always)]
        public int NumberOfAvailableWorkers { get; set; }

        [Newtonsoft.Json.JsonProperty("numberOfWorkerInUse", Required = Newtonsoft.Json.Required.Always)]
        public int NumberOfWorkerInUse { get; set; }

        [Newtonsoft.Json.JsonProperty("modelPath", Required = Newtonsoft.Json.Required.AllowNull)]
        public string? ModelPath { get; set; }

        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.AllowNull)]
        public Mibevex.Sun.Shared.Model.RecognizerModel? Model { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ChangeErrorTypes 
    {
        [System.Runtime.Serialization.EnumMember(Value = @"InvalidId")]
        InvalidId = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"NoIdOrOrthography")]
        NoIdOrOrthography = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"IdIsAlreadyInUse")]
        IdIsAlreadyInUse = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotDeleteNewWord")]
        CannotDeleteNewWord = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotBothDeleteAndKeepWord")]
        CannotBothDeleteAndKeepWord = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"ChangeOrthographyMultipleTimes")]
        ChangeOrthographyMultipleTimes = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"AddedWordWithAndWithoutId")]
        AddedWordWithAndWithoutId = 6,

        [System.Runtime.Serialization.EnumMember(Value = @"OrthographyAlreadyExists")]
        OrthographyAlreadyExists = 7,

        [System.Runtime.Serialization.EnumMember(Value = @"OrthographyExistsAsSpellingAlternative")]
        OrthographyExistsAsSpellingAlternative = 8,

        [System.Runtime.Serialization.EnumMember(Value = @"NewWordMissingOrthography")]
        NewWordMissingOrthography = 9,

        [System.Runtime.Serialization.EnumMember(Value = @"TagIsBothAddedAndRemoved")]
        TagIsBothAddedAndRemoved = 10,

        [System.Runtime.Serialization.EnumMember(Value = @"RecognizerDoesNotContainTag")]
        RecognizerDoesNotContainTag = 11,

        [System.Runtime.Serialization.EnumMember(Value = @"SpeechRecognizerTagRequiresTranscription")]
        SpeechRecognizerTagRequiresTranscription = 12,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotRemoveTranscriptionDueToSpeechRecognizerTag")]
        CannotRemoveTranscriptionDueToSpeechRecognizerTag = 13,

        [System.Runtime.Serialization.EnumMember(Value = @"RequiresMinimumOneTag")]
        RequiresMinimumOneTag = 14,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidTranscription")]
        InvalidTranscription = 15,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidTranscriptionId")]
        InvalidTranscriptionId = 16,

        [System.Runtime.Serialization.EnumMember(Value = @"DublicateTranscritpion")]
        DublicateTranscritpion = 17,

        [System.Runtime.Serialization.EnumMember(Value = @"TranscritpionIdAlreadyInUse")]
        TranscritpionIdAlreadyInUse = 18,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotAddAndDeleteTranscription")]
        CannotAddAndDeleteTranscription = 19,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotChangeAndDeleteTranscription")]
        CannotChangeAndDeleteTranscription = 20,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotChangeTranscriptionMultipleTimes")]
        CannotChangeTranscriptionMultipleTimes = 21,

        [System.Runtime.Serialization.EnumMember(Value = @"FailedToAutoGenerateTranscriptions")]
        FailedToAutoGenerateTranscriptions = 22,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidSpellingAlternativeId")]
        InvalidSpellingAlternativeId = 23,

        [System.Runtime.Serialization.EnumMember(Value = @"SpellingAlternativeIdAlreadyInUse")]
        SpellingAlternativeIdAlreadyInUse = 24,

        [System.Runtime.Serialization.EnumMember(Value = @"SpellingAlternativeAlreadyInUse")]
        SpellingAlternativeAlreadyInUse = 25,

        [System.Runtime.Serialization.EnumMember(Value = @"SpellingAlternativeExistsAsFullWord")]
        SpellingAlternativeExistsAsFullWord = 26,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotAddAndDeleteSameSpellingAlternative")]
        CannotAddAndDeleteSameSpellingAlternative = 27,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotChangeAndDeleteSpellingAlternative")]
        CannotChangeAndDeleteSpellingAlternative = 28,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotChangeSpellingAlternativeMultipleTimes")]
        CannotChangeSpellingAlternativeMultipleTimes = 29,
    }
}
