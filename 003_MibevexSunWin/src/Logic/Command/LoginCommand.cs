/*
 * Enables login only while the OnlineClient is connected to the server and not logged in. Execute
 * starts OnlineClient.UpdateIsLoggedIn on a thread-pool task and returns without awaiting it.
 * IsLoggingIn only reports the state held by the ILoginService.
 */
using Mibevex.SunWin.Logic.Interface;
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.OnlineService;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class LoginCommand : BaseCommand
    {
        #region Fields

        private readonly OnlineClient onlineClient;
        private readonly ILogger<LoginCommand> logger;

        private readonly ILoginService loginService;

        /// <summary>
        /// True while the login service runs a login.
        /// </summary>
        public bool IsLoggingIn => loginService.IsLoggingIn;

        #endregion // Fields

        #region Constructors


        public LoginCommand(OnlineClient onlineClient, ILoginService loginService, ILogger<LoginCommand> logger)
        {
            this.onlineClient = onlineClient;
            this.loginService = loginService;
            this.logger = logger;

            // Any client property can change the CanExecute result, so every PropertyChanged
            // raises CanExecuteChanged without checking which property changed.
            this.onlineClient.PropertyChanged += (s, e) =>
                { InvokeCanExecuteChangedEvent(); };
        }

        #endregion // Constructors

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            return onlineClient.IsLoggedIn == false && onlineClient.IsConnectedToServer;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executing command: LoginCommand");
            // Errors from UpdateIsLoggedIn stay in the unobserved task and are not logged here.
            Task.Run(onlineClient.UpdateIsLoggedIn);
        }
        #endregion // ICommand Members
    }
}
