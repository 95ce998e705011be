/*
 * A login service whose Login can log out first and returns a LoginResult.
 */
using Mibevex.SunWin.Model;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Interface;
public interface ILoginService
{
  bool IsLoggingIn { get; }
  Task<LoginResult> Login(bool logoutBeforeLogin = false);
  void Highlight();
}
