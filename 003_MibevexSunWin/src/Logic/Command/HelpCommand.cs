/*
 * Opens the help page in the browser, with the address built by ServerUrls from the connection
 * settings given at construction. The command ignores its parameter and does not override
 * CanExecute.
 */
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.Logic.Command
{
    public class HelpCommand : BaseCommand
    {
        #region Fields

        private readonly Mibevex.Sun.Shared.Model.ConnectionSettings connection;

        #endregion // Fields

        #region Constructors

        public HelpCommand(Mibevex.Sun.Shared.Model.ConnectionSettings connection)
        {
            this.connection = connection;
        }

        #endregion // Constructors

        #region ICommand Members

        public override void Execute(object parameter)
        {
            OpenBrowser.OpenUrl(ServerUrls.GetHelpUrl(connection));
        }
        #endregion // ICommand Members
    }
}
