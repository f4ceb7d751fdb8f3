/*
 * Runs one Operation as a blocking round trip. It signs the parameters and builds the query URI,
 * AMF-encodes the optional body, and sends both through the model's NetworkStorage. It then
 * decodes the AMF answer, logs the exchange at debug level and passes the answer to the operation.
 */
using System;
using System.Linq;
using System.Text;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Model.Network
{
    internal sealed class NetworkClient
    {
        private readonly MobileModel mModel;

        public NetworkClient(MobileModel pModel)
        {
            mModel = pModel;
        }

        public MobileModel Model
        {
            get { return mModel; }
        }

        public void Request(Operation pOperation)
        {
            var uri = GetRequestUri(pOperation);
            byte[] data = null;
            if (pOperation.Data != null)
                AmfSerializer.Serialize(pOperation.Data, out data);
            var answerData = Model.NetworkStorage.Request(uri, data);

            try
            {
                var answer = AmfSerializer.Deserialize(answerData);
                LogOperation(uri, pOperation, answer);
                pOperation.OnAnswer(answer);
            }
            catch (Exception)
            {
                // Reached when decoding fails or OnAnswer throws, including a server error turned
                // into a ModelException. The raw answer bytes are logged as UTF-8 text, so an
                // exchange that was already logged is logged again, and the exception is rethrown.
                LogOperation(uri, pOperation, Encoding.UTF8.GetString(answerData));
                throw;
            }
        }

        private static void LogOperation(string pUri, Operation pOperation, object pAnswer)
        {
            var requestMessage = string.Format("Request: {0}\n", pUri);
            if (pOperation.Data != null)
                requestMessage += string.Format("Send: {0}\n", JsonSerializer.Serialize(pOperation.Data));
            var answerMessage = string.Format("Answer: {0}\n", JsonSerializer.Serialize(pAnswer));
            Log.Debug(MobileModel.LogTag, string.Format("{0}\n\n{1}{2}", pOperation.GetType().Name, requestMessage, answerMessage));
        }

        private string GetRequestUri(Operation pOperation)
        {
            // The signature is computed before sig is added, so it covers only the other
            // parameters.
            pOperation.Parameters.Add("sig", Signature(pOperation.Parameters, "secret"));

            var parameters = Utils.GetParametersString(pOperation.Parameters);
            return string.Format("{0}{1}?{2}", Model.ServerAddress, pOperation.Entry, parameters);
        }

        private static string Signature(System.Collections.Specialized.NameValueCollection pParameters, string pSalt)
        {
            var signature = new StringBuilder();
            // Keys are sorted and each key=value pair is concatenated with no separator, then the
            // salt is appended. For example, action=frnd and fids=1,2 give "action=frndfids=1,2"
            // plus the salt, which Utils.Hash turns into the sig value.
            foreach (var key in pParameters.AllKeys.OrderBy(key => key))
                signature.AppendFormat("{0}={1}", key, pParameters[key]);
            signature.Append(pSalt);
            return Utils.Hash(signature.ToString());
        }
    }
}
