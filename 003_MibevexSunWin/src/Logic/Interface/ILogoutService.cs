/*
 * Defines a service with a single asynchronous Logout operation.
 */
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Interface;
public interface ILogoutService
{
  Task Logout();
}
