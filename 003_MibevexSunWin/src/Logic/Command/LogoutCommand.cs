/*
 * Enables logout only while OnlineClient reports being logged in and runs OnlineClient.Logout on a
 * thread-pool task without awaiting it. Every PropertyChanged of the client raises
 * CanExecuteChanged, so the enabled state follows IsLoggedIn.
 */
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class LogoutCommand : BaseCommand
    {
        #region Fields

        private readonly OnlineClient onlineClient;
        private readonly ILogger<LogoutCommand> logger;

        #endregion // Fields

        #region Constructors

        public LogoutCommand(OnlineClient onlineClient, ILogger<LogoutCommand> logger)
        {
            this.onlineClient = onlineClient;
            this.logger = logger;

            this.onlineClient.PropertyChanged += (s, e) =>
                { InvokeCanExecuteChangedEvent(); };
        }

        #endregion // Constructors

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            return onlineClient.IsLoggedIn;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executing command: LogoutCommand");
            // Execute returns before Logout finishes, so the log line records only that the
            // command started.
            Task.Run(onlineClient.Logout);
        }
        #endregion // ICommand Members
    }
}
