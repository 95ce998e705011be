#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended."
#pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword."
#pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
#pragma warning disable 414 // Disable "CS0414 The private field 'Mibevex.Wav2vecWorker.ApiClient.Phone._additionalProperties' is assigned but its value is never used"
#pragma warning disable 8073 // Disable "CS8073 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
#pragma warning disable 3016 // Disable "CS3016 Arrays as attribute arguments is not CLS-compliant"
#pragma warning disable 8603 // Disable "CS8603 Possible null reference return"
#pragma warning disable 8625 // Disable "CS8625 Cannot convert null literal to non-nullable reference type"
#pragma warning disable 8765 // Disable "CS8765 Nullability of type of parameter doesn't match overridden member (possibly because of nullability attributes)."
#pragma warning disable 8767 // Disable "CS8767 Nullability of reference types in type of parameter doesn't match implicitly implemented member (possibly because of nullability attributes)."
#pragma warning disable 8603 // Disable "CS8604 Possible null reference argument"
#pragma warning disable 1573 // Disable "CS1573 Parameter has no matching param tag in the XML comment"

namespace Mibevex.Wav2vecWorker.ApiClient
{
    using System = global::System;

    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IWav2vecWorkerClient
    {
        /// <summary>Check service health</summary>
        /// <returns>Worker is healthy</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<string> GetHealthAsync();
        
        /// <summary>Check service health</summary>
        /// <returns>Worker is healthy</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<string> GetHealthAsync(System.Threading.CancellationToken cancellationToken);


        /// <summary>Get worker information</summary>
        /// <returns>Worker information retrieved successfully</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<WorkerInformationResponse> GetWorkerInformationAsync();
        
        /// <summary>Get worker information</summary>
        /// <returns>Worker information retrieved successfully</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<WorkerInformationResponse> GetWorkerInformationAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>Get recognition status</summary>
        /// <returns>Worker ok</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IDictionary<string, ManagerStatus>> GetRecognitionStatusAsync();
        
        /// <summary>Get recognition status</summary>
        /// <returns>Worker ok</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IDictionary<string, ManagerStatus>> GetRecognitionStatusAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>Stop the worker service</summary>
        /// <returns>Worker stopped</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task StopWorkerAsync();
        
        /// <summary>Stop the worker service</summary>
        /// <returns>Worker stopped</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task StopWorkerAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>Update speech recognition model</summary>
        /// <returns>Speech recognition model updated</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<DetailResponse> UpdateModelAsync(FileParameter modelFile);
        
        /// <summary>Update speech recognition model</summary>
        /// <returns>Speech recognition model updated</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<DetailResponse> UpdateModelAsync(FileParameter modelFile, System.Threading.CancellationToken cancellationToken);

        /// <summary>Create a transcription of speech from an audio file</summary>
        /// <returns>Transcription of speech from audio file</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<RecognitionResult>> RecognizeFromFileAsync(string x_Session_ID, FileParameter audioFile);
        
        /// <summary>Create a transcription of speech from an audio file</summary>
        /// <returns>Transcription of speech from audio file</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<RecognitionResult>> RecognizeFromFileAsync(string x_Session_ID, FileParameter audioFile, System.Threading.CancellationToken cancellationToken);

        /// <summary>Test pronunciations by synthesizing speech and measuring its recognition</summary>
        /// <returns>Pronunciation diagnostics on speech audio</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<FileResponse> RunDiagnosticsOnAudioFileAsync(string x_Session_ID, FileParameter audioFile, System.Collections.Generic.IEnumerable<FileParameter> acousticPronunciations);
        
        /// <summary>Test pronunciations by synthesizing speech and measuring its recognition</summary>
        /// <returns>Pronunciation diagnostics on speech audio</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<FileResponse> RunDiagnosticsOnAudioFileAsync(string x_Session_ID, FileParameter audioFile, System.Collections.Generic.IEnumerable<FileParameter> acousticPronunciations, System.Threading.CancellationToken cancellationToken);

        /// <summary>Establish a WebSocket connection to recognize speech from an audio stream</summary>
        /// <returns>WebSocket connection established</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task RecognizeWebSocketAsync(string session_id);
        
        /// <summary>Establish a WebSocket connection to recognize speech from an audio stream</summary>
        /// <returns>WebSocket connection established</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task RecognizeWebSocketAsync(string session_id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Successful Response</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Response> CreateTranscriptionV1Async(FileParameter file, System.Collections.Generic.IEnumerable<FileParameter> acousticPronunciations, System.Collections.Generic.IEnumerable<string> acousticPronunciationTexts, string model, string? language, string response_format, System.Collections.Generic.IEnumerable<string> timestamp_granularities, string? prompt, double? temperature, bool? stream);
        
        /// <returns>Successful Response</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Response> CreateTranscriptionV1Async(FileParameter file, System.Collections.Generic.IEnumerable<FileParameter> acousticPronunciations, System.Collections.Generic.IEnumerable<string> acousticPronunciationTexts, string model, string? language, string response_format, System.Collections.Generic.IEnumerable<string> timestamp_granularities, string? prompt, double? temperature, bool? stream, System.Threading.CancellationToken cancellationToken);

        /// <summary>Creates a transcription for the given audio file.</summary>
        /// <returns>A transcription object, token buffer or streaming response in case of SSE stream.</returns>
        /// <exception cref="Wav2vecWorkerException">Unprocessable Content. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<Response2> CreateTranscriptionAsync(FileParameter file, System.Collections.Generic.IEnumerable<FileParameter> acousticPronunciations, System.Collections.Generic.IEnumerable<string> acousticPronunciationTexts, string? model, string? language, string response_format, System.Collections.Generic.IEnumerable<string> timestamp_granularities, string? prompt, double? temperature, bool? stream);
        
        /// <summary>Creates a transcription for the given audio file.</summary>
        /// <returns>A transcription object, token buffer or streaming response in case of SSE stream.</returns>
        /// <exception cref="Wav2vecWorkerException">Unprocessable Content. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<Response2> CreateTranscriptionAsync(FileParameter file, System.Collections.Generic.IEnumerable<FileParameter> acousticPronunciations, System.Collections.Generic.IEnumerable<string> acousticPronunciationTexts, string? model, string? language, string response_format, System.Collections.Generic.IEnumerable<string> timestamp_granularities, string? prompt, double? temperature, bool? stream, System.Threading.CancellationToken cancellationToken);

        /// <returns>Successful Response</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<VadResult> DetectVoiceActivityAsync(FileParameter audioFile);
        
        /// <returns>Successful Response</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<VadResult> DetectVoiceActivityAsync(FileParameter audioFile, System.Threading.CancellationToken cancellationToken);

        /// <returns>Split audio file by voice activity succeeded</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<FileResponse> SplitAudioByVoiceActivityAsync(bool? includeSilence, FileParameter audioFile);
        
        /// <returns>Split audio file by voice activity succeeded</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task<FileResponse> SplitAudioByVoiceActivityAsync(bool? includeSilence, FileParameter audioFile, System.Threading.CancellationToken cancellationToken);

        /// <returns>WebSocket connection established</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task StreamVoiceActivityAsync();
        
        /// <returns>WebSocket connection established</returns>
        /// <exception cref="Wav2vecWorkerException">Bad request. The exception 'Result' property contains the status code and response.</exception>
        System.Threading.Tasks.Task StreamVoiceActivityAsync(System.Threading.CancellationToken cancellationToken);

    }

    #pragma warning restore 1591
}

#pragma warning restore 108
#pragma warning restore 114
#pragma warning restore 472
#pragma warning restore 414
#pragma warning restore 8073
#pragma warning restore 3016
#pragma warning restore 8603
#pragma warning restore 8625
#pragma warning restore 8765
#pragma warning restore 8767
#pragma warning restore 8603
#pragma warning restore 1573
