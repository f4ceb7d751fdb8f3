/*
 * Exchanges an oauth token for an auth key: the token goes out as the oauth_token parameter of an
 * auth.php request, and the akey field of the answer is kept in AuthKey.
 */
using System.Collections.Generic;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Model.Network.Operations
{
    internal sealed class AuthOperation : Operation
    {
        public AuthOperation(string pKey)
            : base("auth.php", null)
        {
            Parameters.Set("oauth_token", pKey);
        }

        public string AuthKey { get; private set; }

        protected override void OnData(IDictionary<string, object> pData)
        {
            AuthKey = Convert.ToString(pData, "akey");
        }
    }
}
