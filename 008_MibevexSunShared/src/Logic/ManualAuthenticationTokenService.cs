/*
 * Returns whatever token was last assigned to Token, already completed and without any network
 * call; IsEnabled is only stored.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Sun.Shared.Logic
{
    public class ManualAuthenticationTokenService : IAuthenticationTokenService
    {
        public bool IsEnabled { get; set; }
        public SunAuthenticationToken Token { get; set; }

        public Task<SunAuthenticationToken> GetToken(CancellationToken cancellationToken)
        {
            return Task.FromResult(Token);
        }
    }
}
