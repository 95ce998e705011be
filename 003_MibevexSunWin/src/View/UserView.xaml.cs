using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// The user page of the settings window: account, microphone, language model, display language
    /// and the general switches (UserViewModel).
    /// </summary>
    public partial class UserView : UserControl
    {
        public UserView()
        {
            InitializeComponent();
        }
    }
}
