/*
 * The observable outcome of a login attempt: an error message and an authentication token;
 * IsLoggedIn reports whether a token is present.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.Model
{
    public class LoginResult : ViewModelBase
    {
        private string _ErrorMessage;
        private SunAuthenticationToken _Token;

        public bool IsLoggedIn => Token != null;

        public string ErrorMessage
        {
            get => _ErrorMessage;
            set => SetField(ref _ErrorMessage, value);
        }

        public SunAuthenticationToken Token
        {
            get => _Token;
            set => SetField(ref _Token, value);
        }
    }
}
