/*
 * Reports whether authentication is enabled and supplies a token asynchronously, with
 * cancellation.
 */
using Mibevex.Sun.Shared.Model;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Interface
{
    public interface IAuthenticationTokenService
    {
        bool IsEnabled { get; }
        Task<SunAuthenticationToken> GetToken(CancellationToken cancellationToken);
    }
}
