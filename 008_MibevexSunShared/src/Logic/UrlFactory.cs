/*
 * Builds websocket and HTTP URLs for the server in ConnectionSettings. The scheme comes from
 * UseSecureConnection: wss or https when true, ws or http otherwise. Server is inserted as given,
 * so it must hold the host and optional port without a scheme or trailing slash. Each method
 * formats its own path and query string. Some values are escaped with Uri.EscapeUriString, some
 * with WebUtility.UrlEncode, and some are inserted unescaped.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Mibevex.Sun.Shared.Model;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Logic
{
    public class UrlFactory
    {
        private const string IS_WORD_REPORT_KEY = "IsWordReport";
        private readonly ConnectionSettings connection;
        
        public UrlFactory(ConnectionSettings connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Wraps the two values in a new ConnectionSettings, so this factory does not follow later
        /// changes to any other settings object.
        /// </summary>
        public UrlFactory(string server, bool useSecureConnection) : this(new ConnectionSettings {Server = server, UseSecureConnection = useSecureConnection})
        {
        }

        public string GetWebsocketSpeechUrl(int sampleRate, int channels, string modelId, Guid? sessionId = null)
        {
            // Example: rate 16000 and 1 channel give a content-type value where each space becomes
            // %20. session-id is added only when a Guid is given, in its default hyphenated form.
            return $"{GetWebSocketPrefix()}{connection.Server}/client/ws/speech?content-type={Uri.EscapeUriString($"audio/x-raw, layout=(string)interleaved, rate=(int){sampleRate}, format=(string)S16LE, channels=(int){channels}")}&model-id={modelId}" + (sessionId.HasValue == false ? "" : $"&session-id={(sessionId)}");
        }

        public string GetWebsocketSpeechUrl(int sampleRate, int channels, string modelId, string microphoneName, Guid? sessionId = null, string application = null, bool isWordReport = false)
        {
            // This speech URL also sends the runtime's OS description and the microphone name.
            // Application is added only when non-null, and IsWordReport=true only when the flag is
            // set; otherwise both are omitted.
            return $"{GetWebSocketPrefix()}{connection.Server}/client/ws/speech?content-type={Uri.EscapeUriString($"audio/x-raw, layout=(string)interleaved, rate=(int){sampleRate}, format=(string)S16LE, channels=(int){channels}")}&model-id={modelId}&OS={Uri.EscapeUriString(RuntimeInformation.OSDescription)}&microphone={Uri.EscapeUriString(microphoneName)}" + (sessionId.HasValue == false ? "" : $"&session-id={(sessionId)}") + (application != null ? $"&Application={Uri.EscapeUriString(application)}" : "") + (isWordReport ? $"&{IS_WORD_REPORT_KEY}=true" : "");
        }

        public string GetWebsocketWorkerSpeechUrl(string id, string name, string description, DateTime date, string tag)
        {
            // Each value is form-encoded, so spaces become "+". The date has no time-zone offset,
            // so the server receives local or UTC time exactly as the caller's DateTime holds it.
            return $"{GetWebSocketPrefix()}{connection.Server}/worker/ws/speech?id={WebUtility.UrlEncode(id)}&name={WebUtility.UrlEncode(name)}&description={WebUtility.UrlEncode(description)}&date={WebUtility.UrlEncode(date.ToString("yyyy-MM-ddTHH:mm:ss"))}&tag={WebUtility.UrlEncode(tag)}";
        }

        public string GetWebsocketStatusUrl()
        {
            return $"{GetWebSocketPrefix()}{connection.Server}/client/ws/status";
        }

        public string GetLoginUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/Account/Login";
        }

        public IEnumerable<string> GetLoginCompletedUrl()
        {
            var list = new List<string>();
            // Two forms of the root address are returned, with and without the "#" fragment, so a
            // caller can match either one.
            list.Add($"{GetWebRequestPrefix()}{connection.Server}/#");
            list.Add($"{GetWebRequestPrefix()}{connection.Server}/");

            return list;
        }
        
        public string GetLogoutUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Account/Logout";
        }

        public string GetLogoutCompletedUrl()
        {
            // This is the same address as GetLoginUrl: logging out is treated as complete once the
            // login page is reached.
            return $"{GetWebRequestPrefix()}{connection.Server}/Account/Login";
        }

        public string GetUserNameUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Account/GetUserName";
        }

        public string GetAuthenticationTokenFromCookiesUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Token/GetFromCookie";
        }

        public string GetRefreshAuthenticationTokenUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Token/Refresh";
        }

        public string GetUsersRecognizersUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Status/Recognizers";
        }
        
        public string GetServerStatusUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Status/Status";
        }

        public string GetSessionAudioUrl(Guid session, string requestee, TimeSpan from, TimeSpan duration)
        {
            // The TimeSpans use their default format. Example: 90 seconds becomes "00:01:30" in
            // the path.
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Session/get/{session}/{WebUtility.UrlEncode(requestee)}/{from}/{duration}";
        }

        public string GetApiLoginUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/Token/Login";
        }
        
        public string GetApiNormalizeSentencesUrl(Guid recognizerId, bool preprocessLanguageData)
        {
            // The bool is written by bool.ToString, so the query reads "True" or "False".
            return $"{GetWebRequestPrefix()}{connection.Server}/DictionaryApi/api/Recognizers/{recognizerId}/Sentences/Normalize?preprocessLanguageData={preprocessLanguageData}";
        }

        public string GetApiDeleteSentencesWithTagUrl(Guid recognizerId, Guid tagId)
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/DictionaryApi/api/Recognizers/{recognizerId}/Sentences/Tag/{tagId}";
        }

        public string GetApiAddSentenceUrl(Guid recognizerId)
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/DictionaryApi/api/Recognizers/{recognizerId}/Sentences";
        }

        public string GetApiAutoDetectNewWordsUrl(Guid recognizerId)
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/DictionaryApi/api/Recognizers/{recognizerId}/Reports/AutoDetectNewWords";
        }
        
        public string GetApiDeleteSentencesUrl(Guid recognizerId, IEnumerable<Guid> sentenceIds)
        {
            // Each id becomes its own sentence_ids parameter. Example: two ids give
            // "?sentence_ids=A&sentence_ids=B", and an empty list gives "?sentence_ids=" with no
            // value.
            return $"{GetWebRequestPrefix()}{connection.Server}/DictionaryApi/api/Recognizers/{recognizerId}/Sentences?" + "sentence_ids=" + string.Join("&sentence_ids=", sentenceIds);
        }

        public string GetBuildNewRecognizerUrl(Guid recognizerId, string workerName)
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/DictionaryApi/api/Recognizers/{recognizerId}/Builds?workerName={WebUtility.UrlEncode(workerName)}";
        }

        public string GetStatusUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/status";
        }

        public string GetServerUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}";
        }

        public string GetUploadCrashReportUrl()
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/CrashReport/Upload";
        }

        public string GetPostProcessUrl(string name)
        {
            return $"{GetWebRequestPrefix()}{connection.Server}/api/PostProcess?name={name}";
        }

        private string GetWebSocketPrefix()
        {
            // One flag selects both schemes, so websocket and HTTP URLs are always secure together
            // or plain together.
            return connection.UseSecureConnection ? $"wss://" : $"ws://";
        }

        private string GetWebRequestPrefix()
        {
            return connection.UseSecureConnection ? $"https://" : $"http://";
        }
    }
}
