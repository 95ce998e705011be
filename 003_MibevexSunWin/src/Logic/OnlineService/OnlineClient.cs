/*
 * Tracks whether the desktop client can reach its server and whether a user is signed in, and
 * exposes both as change-notifying properties. Construction restores a token from the stored
 * encrypted settings. The public calls depend on each other in order: UpdateIsLoggedIn returns
 * false until UpdateIsConnectedToServer has set the connected flag, and UpdateAvailableRecognizers
 * returns an empty list until a login has succeeded. Sign-in first tries the stored token, then a
 * refresh of it, then an interactive login. After that it reloads speech commands and checks
 * privacy-policy responses. A failed server call resets the flags to disconnected and logged out.
 */
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Mibevex.SunWin.Logic.OnlineService
{
    public class OnlineClient : BaseNotifyPropertyChanged
    {
        /// <summary>
        /// With an initial count of 1 this works as an async mutex. Each public operation checks
        /// its flag, waits on it, then checks the flag again, because another call may have changed
        /// the state while it waited. The helpers run while it is held, so none of them may wait on
        /// it.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new(1);

        private bool _IsConnectedToServer = false;
        public bool IsConnectedToServer
        {
            get => _IsConnectedToServer;
            private set => SetField(ref _IsConnectedToServer, value);
        }

        private bool _IsLoggedIn = false;
        public bool IsLoggedIn
        {
            get => _IsLoggedIn;
            private set => SetField(ref _IsLoggedIn, value);
        }

        private string _UserName = null;
        public string UserName
        {
            get => _UserName;
            private set => SetField(ref _UserName, value);
        }

        private SunAuthenticationToken _AuthenticationToken = null;
        public SunAuthenticationToken AuthenticationToken
        {
            get => _AuthenticationToken;
            // Every assignment also pushes the value into tokenService and enables it only for a
            // non-null token, so clearing the token on logout disables it as well.
            private set
            {
                SetField(ref _AuthenticationToken, value);
                tokenService.IsEnabled = value != null;
                tokenService.Token = value;
            }
        }
        /// <summary>
        /// Holds the last responses fetched from the master client so a repeat login can skip the
        /// lookup. It is cleared on logout so the next user is checked again.
        /// </summary>
        private PrivacyPolicyUserResponses cachedPrivacyPolicyUserResponses = null;

        private readonly ClientVersionValidator clientVersionValidator;
        private readonly UserService userService;
        private readonly ILoginService loginService;
        private readonly ILogoutService logoutService;
        private readonly ValidateMicrophone validateMicrophone;
        private readonly ManualAuthenticationTokenService tokenService;
        private readonly SpeechCommandsService speechCommandsService;
        private readonly IMasterClient masterClient;
        private readonly OpenPrivacyPolicyCommand openPrivacyPolicyCommand;
        private readonly ILogger<OnlineClient> logger;

        public OnlineClient(ClientVersionValidator clientVersionValidator, UserService userService, ILoginService loginService, ILogoutService logoutService, ValidateMicrophone validateMicrophone, StoredUserSettings storedUserSettings, ManualAuthenticationTokenService tokenService, SpeechCommandsService speechCommandsService, IMasterClient masterClient, OpenPrivacyPolicyCommand openPrivacyPolicyCommand, ILogger<OnlineClient> logger)
        {
            this.clientVersionValidator = clientVersionValidator;
            this.userService = userService;
            this.loginService = loginService;
            this.logoutService = logoutService;
            this.validateMicrophone = validateMicrophone;
            this.tokenService = tokenService;
            this.speechCommandsService = speechCommandsService;
            this.masterClient = masterClient;
            this.openPrivacyPolicyCommand = openPrivacyPolicyCommand;
            this.logger = logger;

            // This must stay after tokenService is assigned above, because the property setter
            // writes to tokenService and would hit a null field if it ran earlier.
            AuthenticationToken = ReadAuthenticationToken(storedUserSettings.EncryptedAuthenticationToken);
        }

        /// <summary>
        /// Returns null for a blank input, a decryption failure or a deserialization failure. Each
        /// failure is logged rather than thrown, so a corrupt stored token does not abort
        /// construction. On success it also assigns the property itself before returning the same
        /// value.
        /// </summary>
        private SunAuthenticationToken ReadAuthenticationToken(string encryptedAuthenticationToken)
        {
            if (!string.IsNullOrWhiteSpace(encryptedAuthenticationToken))
            {
                string decrypted;
                try
                {
                    decrypted = EncryptionService.Decrypt(encryptedAuthenticationToken);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, $"Failed to decrypt authentication token. For user: {Environment.UserName}");
                    return null;
                }

                try
                {
                    AuthenticationToken = Newtonsoft.Json.JsonConvert.DeserializeObject<SunAuthenticationToken>(decrypted);
                    return AuthenticationToken;
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, $"Failed to deserialize the decrypted authentication token. For user: {Environment.UserName}");
                }
            }

            return null;
        }

        /// <summary>
        /// Only clears the local flags and makes no server call. The token is kept, so a later
        /// UpdateIsLoggedIn can sign the user in again silently.
        /// </summary>
        public async Task DisconnectFromServer()
        {
            // Unlocked fast path; the same test is repeated once the semaphore is held.
            if (!IsConnectedToServer)
            {
                return;
            }
            await semaphore.WaitAsync();

            try
            {
                if (!IsConnectedToServer)
                {
                    return;
                }
                
                IsConnectedToServer = false;
                IsLoggedIn = false;
                UserName = null;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// The server is pinged on every call, even when already connected. The client version
        /// check runs only on the transition from disconnected to connected. An outdated client
        /// returns false and leaves the flag false. Any exception, including one from the version
        /// check, resets all three state fields but keeps the token.
        /// </summary>
        public async Task<bool> UpdateIsConnectedToServer()
        {
            await semaphore.WaitAsync();

            try
            {
                logger.LogInformation("Validates the server connection...");
                await userService.ValidateServerConnection();
                logger.LogInformation("Successfully got a respond from the server");

                if (!IsConnectedToServer)
                {
                    if (!await clientVersionValidator.IsClientVersionUpToDate())
                    {
                        return false;
                    }
                    IsConnectedToServer = true;
                }
                return true;

            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to connect to server");
                IsConnectedToServer = false;
                IsLoggedIn = false;
                UserName = null;

                return false;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// The logout service is awaited before any state is cleared. If it throws, the exception
        /// propagates after the semaphore is released and the client stays marked as logged in.
        /// </summary>
        public async Task Logout()
        {
            if (!IsLoggedIn)
            {
                return;
            }
            
            await semaphore.WaitAsync();

            try
            {
                if (!IsLoggedIn)
                {
                    return;
                }

                await logoutService.Logout();
                IsLoggedIn = false;
                UserName = null;
                AuthenticationToken = null;
                cachedPrivacyPolicyUserResponses = null;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Returns true only when the user ends up logged in and has answered the latest privacy
        /// policies. An exception from any step, including the one NewLogin throws when the
        /// username lookup fails, is treated as a lost connection.
        /// </summary>
        public async Task<bool> UpdateIsLoggedIn()
        {
            if (!IsConnectedToServer)
            {
                return false;
            }

            // This check sits before the semaphore wait because an interactive login runs inside
            // the lock while it awaits the user. Waiting here would block until that login window
            // closed, so the window is brought forward instead.
            if (loginService.IsLoggingIn)
            {
                logger.LogInformation("The login is already in process, highlights the login");
                loginService.Highlight();
                return false;
            }

            await semaphore.WaitAsync();

            try
            {
                if (!IsConnectedToServer)
                {
                    return false;
                }

                logger.LogInformation("Validates user is logged in...");
                if (!IsConnectedToServer)
                {
                    logger.LogInformation($"Cannot log in user, due to not being connected to the server.");
                    return false;
                }

                // A null or unusable stored token makes this fail, which falls through to the
                // interactive login below.
                var tryAuthenticate = await TryLoginUsingToken(AuthenticationToken);
                if (tryAuthenticate.Success)
                {
                    return await OnLoggedIn(tryAuthenticate.Success, tryAuthenticate.UserName, tryAuthenticate.Token);
                }
                else
                {
                    var newLogin = await NewLogin();
                    if (newLogin.Success)
                    {
                        return await OnLoggedIn(newLogin.Success, newLogin.UserName, newLogin.Token);
                    }
                    else
                    {
                        IsLoggedIn = false;
                        UserName = null;
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to login user");
                IsConnectedToServer = false;
                IsLoggedIn = false;
                UserName = null;
                return false;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// The parameters shadow the properties, hence the explicit this. The return can be false
        /// even though IsLoggedIn was just set true. For example, a first login with an unanswered
        /// policy stores the user and token, opens the policy window and returns false. The next
        /// call refetches the responses because the cached value still says not responded.
        /// </summary>
        private async Task<bool> OnLoggedIn(bool IsLoggedIn, string UserName, Sun.Shared.Model.SunAuthenticationToken token)
        {
            // Captured before the flag is overwritten so that speech commands and the microphone
            // check run only on a change from logged out to logged in, not on every revalidation.
            var wasNotLoggedIn = !this.IsLoggedIn;
            this.IsLoggedIn = IsLoggedIn;
            this.UserName = UserName;
            this.AuthenticationToken = token;

            if (wasNotLoggedIn)
            {
                await speechCommandsService.ReloadSpeechCommands();
                validateMicrophone.IsMicrophoneAvailable();
            }

            // The fetch is skipped only when the user was already logged in and the cached
            // responses show the latest policies were answered.
            if (wasNotLoggedIn || cachedPrivacyPolicyUserResponses == null || !cachedPrivacyPolicyUserResponses.HasRespondedToLatestPrivacyPolicies)
            {
                logger.LogInformation("Checks if the user have responded to the latest privacy policies...");
                cachedPrivacyPolicyUserResponses = await masterClient.GetUserPrivacyPolicyResponsesAsync();

                if (!cachedPrivacyPolicyUserResponses.HasRespondedToLatestPrivacyPolicies)
                {
                    logger.LogInformation("The user have not responded to latest privacy policies. Pop up the privacy policy window");
                    openPrivacyPolicyCommand.Execute(null);
                    return false;
                }
                else
                {
                    logger.LogInformation("The user have responded to latest privacy policies");
                }
            }

            return this.IsLoggedIn;
        }

        private async Task<(bool Success, string UserName, SunAuthenticationToken Token)> NewLogin()
        {
            // The task is started before the notification is raised, so listeners that read the
            // login service's flag see the login in progress.
            var login = loginService.Login(false);
            // IsLoggingIn is the login service's; the speechbar re-raises it under this name.
            OnPropertyChanged(nameof(ILoginService.IsLoggingIn));
            var loginResult = await login;
            OnPropertyChanged(nameof(ILoginService.IsLoggingIn));

            // A result that reports success but carries no token is handled as a failure and shows
            // the message box.
            if (loginResult.IsLoggedIn && loginResult.Token != null)
            {
                logger.LogInformation("User successfully logged in");
                logger.LogInformation("Recieved the authentication token, gets the username");
                var tryGetUserName = await userService.GetUserName(loginResult.Token);
                if (tryGetUserName.Succeeded)
                {
                    return (true, tryGetUserName.UserName, loginResult.Token);
                }
                else
                {
                    logger.LogWarning("Warning - Unhandled case: User successfully loggin in, but failed to get username. How did this happen?");
                    // Throwing instead of returning a failure sends UpdateIsLoggedIn into its
                    // catch block, which marks the client disconnected as well as logged out.
                    throw new Exception("Unhandled case: User successfully loggin in, got an AuthenticationToken but failed to get username. Is there a configuration error on the server?");
                }
            }
            else
            {
                logger.LogWarning($"Login failed: {loginResult.ErrorMessage}.");

                // The localized template receives the service's error message as its first format
                // argument. The box is modal and shown while the semaphore is still held.
                MessageBox.Show(
                    string.Format(Localize.Value<string>("OnlineRecognizerClient.LoginFailed.Message"), loginResult.ErrorMessage),
                    Localize.Value<string>("OnlineRecognizerClient.LoginFailed.Title"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return (false, null, null);
            }
        }

        /// <summary>
        /// Has three outcomes. The existing token still works, a refreshed token works, or the
        /// caller must do a full login. A null token fails at once without any server call.
        /// </summary>
        private async Task<(bool Success, string UserName, SunAuthenticationToken Token)> TryLoginUsingToken(SunAuthenticationToken existingToken)
        {
            if (existingToken != null)
            {
                logger.LogInformation("Tries to recieve the username using the AuthenticationToken");
                var tryGetUserName = await userService.GetUserName(existingToken);
                if (tryGetUserName.Succeeded)
                {
                    // The username is passed as a structured-logging argument bound to the named
                    // placeholder instead of being interpolated into the string.
                    logger.LogInformation("The AuthenticationToken is valid, and the user is logged in. Username: {@username}", [tryGetUserName.UserName]);
                    return (true, tryGetUserName.UserName, existingToken);
                }
                //If there is a Authentication token, and it is not valid, try to refresh
                else
                {
                    logger.LogInformation("The AuthenticationToken is no longer valid, will try to refresh it");
                    // The refresh uses the refresh part of the expired token. The new token
                    // returned here becomes the stored one only when OnLoggedIn assigns it.
                    var isTryRefreshSuccessful = await userService.RefreshAuthenticationToken(existingToken.RefreshToken);

                    if (isTryRefreshSuccessful.Success && isTryRefreshSuccessful.Token != null)
                    {
                        logger.LogInformation("The AuthenticationToken is successfully refreshed");
                        var tryRecieveName = await userService.GetUserName(isTryRefreshSuccessful.Token);
                        if (tryRecieveName.Succeeded)
                        {
                            logger.LogInformation("The AuthenticationToken is valid, and the user is logged in");
                            return (true, tryRecieveName.UserName, isTryRefreshSuccessful.Token);
                        }
                        else
                        {
                            logger.LogWarning($"The refreshed AuthenticationToken did not work, is there an configuration error on the authentication server? The user have to do a full login again");
                            return (false, null, null);
                        }
                    }
                    else
                    {
                        logger.LogInformation("Refreshing the AuthenticationToken failed, the user have to do a full login again");
                        return (false, null, null);
                    }
                }
            }
            else
            {
                return (false, null, null);
            }
        }

        /// <summary>
        /// Every failure path returns a new empty list rather than null, so callers can always
        /// enumerate the result. An exception while fetching is treated as a lost connection and
        /// clears the login state, but keeps the token.
        /// </summary>
        public async Task<IEnumerable<RecognizerModel>> UpdateAvailableRecognizers()
        {
            if (!IsLoggedIn)
            {
                return new List<RecognizerModel>();
            }

            await semaphore.WaitAsync();

            try
            {
                if (!IsLoggedIn)
                {
                    return new List<RecognizerModel>();
                }

                logger.LogInformation("Starts updating the list of available recognizers");
                if (!IsConnectedToServer)
                {
                    logger.LogInformation("Failed to update the list of available recognizers, is not connected to the server.");
                    return new List<RecognizerModel>();
                }

                if (!IsLoggedIn)
                {
                    logger.LogInformation("Failed to update the list of available recognizers, is not logged in.");
                    return new List<RecognizerModel>();
                }

                // The token setter enables tokenService only for a non-null value, so this guards
                // against a logged-in flag that has no token behind it.
                if (AuthenticationToken == null)
                {
                    logger.LogInformation("Failed to update the list of available recognizers, no Authentication Token available. Is the user correctly logged in?");
                    return new List<RecognizerModel>();
                }

                var tryGetRecognizers = await userService.GetRecognizers();
                if (!tryGetRecognizers.Success || tryGetRecognizers.Recognizers == null)
                {
                    logger.LogWarning("Failed to update the list of available recognizers. Did not recieve anything from the server.");
                    return new List<RecognizerModel>();
                }

                // With two recognizers this logs, for example, "Recieved 2 available recognizers:
                // A (Id: 1), B (Id: 2)".
                logger.LogInformation($"Recieved {tryGetRecognizers.Recognizers.Count} available recognizers: {string.Join(", ", tryGetRecognizers.Recognizers.Select(r => $"{r.Name} (Id: {r.Id})"))}");

                return tryGetRecognizers.Recognizers;
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to update the list of available recognizers");
                this.IsConnectedToServer = false;
                this.IsLoggedIn = false;
                this.UserName = null;

                return new List<RecognizerModel>();
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
