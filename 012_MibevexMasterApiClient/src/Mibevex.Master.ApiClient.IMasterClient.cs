namespace Mibevex.Master.ApiClient
{
    using System = global::System;

    #pragma warning disable 1591 // Disable missing XML comment warnings

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IMasterClient
    {
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task AddRoleAsync(string code);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task AddRoleAsync(string code, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetUserNameGETAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetUserNameGETAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetUserNamePOSTAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetUserNamePOSTAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task LogoutGETAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task LogoutGETAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task LogoutPOSTAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task LogoutPOSTAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task GetActorSystemAsync(System.Guid? actorSystemId, int? errorSizeLimit);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task GetActorSystemAsync(System.Guid? actorSystemId, int? errorSizeLimit, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActorSystemsOverview> GetActorSystemsAsync(System.DateTimeOffset? before, System.DateTimeOffset? after, ActorSystemState? actorSystemState, System.Guid? userId);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ActorSystemsOverview> GetActorSystemsAsync(System.DateTimeOffset? before, System.DateTimeOffset? after, ActorSystemState? actorSystemState, System.Guid? userId, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task StopActorSystemAsync(System.Guid? actorSystemId);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task StopActorSystemAsync(System.Guid? actorSystemId, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task SaveRoleAsync(string models, System.Guid? id, string name);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task SaveRoleAsync(string models, System.Guid? id, string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetLatestWindowsInstallerAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetLatestWindowsInstallerAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetWindowsInstallerAsync(System.Guid? id);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetWindowsInstallerAsync(System.Guid? id, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<WindowsClientUpdate>> GetWindowsUpdatesAsync(int? major, int? minor, int? build, int? revision);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<WindowsClientUpdate>> GetWindowsUpdatesAsync(int? major, int? minor, int? build, int? revision, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UploadAsync(int? major, int? minor, int? build, int? revision, FileParameter msi);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UploadAsync(int? major, int? minor, int? build, int? revision, FileParameter msi, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DeleteAudioWavFilesAsync(System.Collections.Generic.IEnumerable<System.Guid> audioFileIds);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DeleteAudioWavFilesAsync(System.Collections.Generic.IEnumerable<System.Guid> audioFileIds, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadAudioFilesAsCorpusAsync(System.Collections.Generic.IEnumerable<System.Guid> audioFileIds, bool? createTestCorpus, bool? skipGdpr);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadAudioFilesAsCorpusAsync(System.Collections.Generic.IEnumerable<System.Guid> audioFileIds, bool? createTestCorpus, bool? skipGdpr, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadAudioFileUsageAsCsvAsync(System.Collections.Generic.IEnumerable<System.Guid> audioFileIds);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadAudioFileUsageAsCsvAsync(System.Collections.Generic.IEnumerable<System.Guid> audioFileIds, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> DownloadAudioWavFileAsync(System.Guid? audioFileId, System.TimeSpan? startTime, System.TimeSpan? length);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> DownloadAudioWavFileAsync(System.Guid? audioFileId, System.TimeSpan? startTime, System.TimeSpan? length, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> DownloadAudioWavFileApiAsync(System.Guid? audioFileId, System.TimeSpan? startTime, System.TimeSpan? length);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> DownloadAudioWavFileApiAsync(System.Guid? audioFileId, System.TimeSpan? startTime, System.TimeSpan? length, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserSpeechCommandsDto> GetClientApplicationSpeechCommandsAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserSpeechCommandsDto> GetClientApplicationSpeechCommandsAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SavedClientApplicationSpeechCommandsResult> SaveClientApplicationSpeechCommandsAsync(System.Guid? postProcessId, string body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SavedClientApplicationSpeechCommandsResult> SaveClientApplicationSpeechCommandsAsync(System.Guid? postProcessId, string body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CompoundedWordsResponse> GetCompoundedWordsAsync(CompoundedWordRequest body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CompoundedWordsResponse> GetCompoundedWordsAsync(CompoundedWordRequest body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UploadCrashReportAsync(Mibevex.Sun.Shared.Model.CrashReport body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UploadCrashReportAsync(Mibevex.Sun.Shared.Model.CrashReport body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task GetHealthDetailsAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task GetHealthDetailsAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetHealthAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetHealthAsync(System.Threading.CancellationToken cancellationToken);

        [System.Obsolete]
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SpacyPostProcessConnection>> GetPostProcessesAsync();

        [System.Obsolete]
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SpacyPostProcessConnection>> GetPostProcessesAsync(System.Threading.CancellationToken cancellationToken);

        [System.Obsolete]
        System.Threading.Tasks.Task<PostProcessResult> PostProcessAsync(string name, System.Collections.Generic.IEnumerable<Mibevex.Sun.Shared.Model.RecognitionResult> body);

        [System.Obsolete]
        System.Threading.Tasks.Task<PostProcessResult> PostProcessAsync(string name, System.Collections.Generic.IEnumerable<Mibevex.Sun.Shared.Model.RecognitionResult> body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadPostProcessSessionJsonFileAsync(System.Guid? postProcessSessionId, System.TimeSpan? startTime, System.TimeSpan? length);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadPostProcessSessionJsonFileAsync(System.Guid? postProcessSessionId, System.TimeSpan? startTime, System.TimeSpan? length, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadPostProcessSessionVttFileAsync(System.Guid? postProcessSessionId, System.TimeSpan? startTime, System.TimeSpan? length);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadPostProcessSessionVttFileAsync(System.Guid? postProcessSessionId, System.TimeSpan? startTime, System.TimeSpan? length, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<LatestPrivacyPolicies> GetLatestPrivacyPoliciesAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<LatestPrivacyPolicies> GetLatestPrivacyPoliciesAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PrivacyPolicyUserResponses> GetUserPrivacyPolicyResponsesAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PrivacyPolicyUserResponses> GetUserPrivacyPolicyResponsesAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UpdatePrivacyPolicyUserResponseAsync(System.Guid privacyPolicyId, bool privacyPolicyResponse, System.Guid privacyPolicyTextId);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UpdatePrivacyPolicyUserResponseAsync(System.Guid privacyPolicyId, bool privacyPolicyResponse, System.Guid privacyPolicyTextId, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadRecognitionSessionAsCorpusAsync(System.Collections.Generic.IEnumerable<System.Guid> recognitionSessionIds, bool? createTestCorpus, bool? skipGdpr);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadRecognitionSessionAsCorpusAsync(System.Collections.Generic.IEnumerable<System.Guid> recognitionSessionIds, bool? createTestCorpus, bool? skipGdpr, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Download results of a recognition session as a json file.
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadRecognitionSessionJsonFileAsync(System.Guid? recognitionSessionId, System.TimeSpan? startTime, System.TimeSpan? length);

        /// <summary>
        /// Download results of a recognition session as a json file.
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadRecognitionSessionJsonFileAsync(System.Guid? recognitionSessionId, System.TimeSpan? startTime, System.TimeSpan? length, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadRecognitionSessionVttFileAsync(System.Guid? recognitionSessionId, System.TimeSpan? startTime, System.TimeSpan? length);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadRecognitionSessionVttFileAsync(System.Guid? recognitionSessionId, System.TimeSpan? startTime, System.TimeSpan? length, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> CountUserSessionsAsync(System.DateTimeOffset? from, System.DateTimeOffset? to);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> CountUserSessionsAsync(System.DateTimeOffset? from, System.DateTimeOffset? to, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadSessionAudioAsync(System.Guid sessionId, System.TimeSpan? startTime, System.TimeSpan? durationTime);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadSessionAudioAsync(System.Guid sessionId, System.TimeSpan? startTime, System.TimeSpan? durationTime, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetLatestAsync(string recognizerType);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetLatestAsync(string recognizerType, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<string> GetLatestParliamentModelAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<string> GetLatestParliamentModelAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Mibevex.Sun.Shared.Model.RecognizerModel>> RecognizersAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Mibevex.Sun.Shared.Model.RecognizerModel>> RecognizersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task RecognizersNewAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task RecognizersNewAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Status of the master
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> StatusAsync();

        /// <summary>
        /// Status of the master
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> StatusAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<GetTimelinesResponse>> GetTimelinesAsync(string userNameRegex, System.Collections.Generic.IEnumerable<System.Guid> userIds, System.DateTimeOffset? before, System.DateTimeOffset? after, string timelineNameRegex);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<GetTimelinesResponse>> GetTimelinesAsync(string userNameRegex, System.Collections.Generic.IEnumerable<System.Guid> userIds, System.DateTimeOffset? before, System.DateTimeOffset? after, string timelineNameRegex, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Guid> CreateTimelineAsync(CreateTimelineRequest body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Guid> CreateTimelineAsync(CreateTimelineRequest body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ImportMibevexEditorApiFromFilesAsync(ImportMibevexEditorApiFromFilesConfiguration body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ImportMibevexEditorApiFromFilesAsync(ImportMibevexEditorApiFromFilesConfiguration body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ImportMibevexEditorApiFromFilesOnlyFixDatesAsync(ImportMibevexEditorApiFromFilesConfiguration body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ImportMibevexEditorApiFromFilesOnlyFixDatesAsync(ImportMibevexEditorApiFromFilesConfiguration body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> AddAudioChunkToTimelineAsync(System.Guid timelineId, AddAudioChunkToTimelineRequest body);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> AddAudioChunkToTimelineAsync(System.Guid timelineId, AddAudioChunkToTimelineRequest body, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetTimelineAudioAsync(System.Guid timelineId, System.DateTimeOffset from, System.DateTimeOffset to);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetTimelineAudioAsync(System.Guid timelineId, System.DateTimeOffset from, System.DateTimeOffset to, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetTimelineRecognitionResultsResponse> GetTimelineRecognitionResultsAsync(System.Guid timelineId, System.DateTimeOffset from, System.DateTimeOffset to, System.Collections.Generic.IEnumerable<System.Guid> recognizerTypes, System.Collections.Generic.IEnumerable<System.Guid> recognizers);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetTimelineRecognitionResultsResponse> GetTimelineRecognitionResultsAsync(System.Guid timelineId, System.DateTimeOffset from, System.DateTimeOffset to, System.Collections.Generic.IEnumerable<System.Guid> recognizerTypes, System.Collections.Generic.IEnumerable<System.Guid> recognizers, System.Threading.CancellationToken cancellationToken);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task GetFromCookieAsync();

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task GetFromCookieAsync(System.Threading.CancellationToken cancellationToken);

        [System.Obsolete]
        System.Threading.Tasks.Task LoginAsync(string username, string password);

        [System.Obsolete]
        System.Threading.Tasks.Task LoginAsync(string username, string password, System.Threading.CancellationToken cancellationToken);

        [System.Obsolete]
        System.Threading.Tasks.Task RefreshAsync(string refresh_token);

        [System.Obsolete]
        System.Threading.Tasks.Task RefreshAsync(string refresh_token, System.Threading.CancellationToken cancellationToken);

        [System.Obsolete]
        System.Threading.Tasks.Task GetAbbreviationsAsync();

        [System.Obsolete]
        System.Threading.Tasks.Task GetAbbreviationsAsync(System.Threading.CancellationToken cancellationToken);

        [System.Obsolete]
        System.Threading.Tasks.Task<System.Guid?> PredictSessionAsync(Mibevex.Sun.Shared.Model.WordReportDTO body);

        [System.Obsolete]
        System.Threading.Tasks.Task<System.Guid?> PredictSessionAsync(Mibevex.Sun.Shared.Model.WordReportDTO body, System.Threading.CancellationToken cancellationToken);
    }
}

#pragma warning restore  1591
