/*
 * Sets the process-wide ServicePointManager certificate callback so that a server certificate is
 * accepted only when it has no SSL policy errors.
 */
using System.Net;
using System.Net.Security;

namespace Mibevex.Sun.Shared.Logic
{
    public class DisableSslCertificateValidation
    {
        public static void Disable()
        {
            ServicePointManager.ServerCertificateValidationCallback = (senderX, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
