using System;
using System.Net.Http;
using CyvoVia.Gourmania.Model.Storage;

namespace Gourmania.Tests.Server
{
    /// <summary>
    /// INetworkStorage over HTTP for the tests: GET without data, POST with it; a failed request throws.
    /// </summary>
    sealed class HttpNetworkStorage : INetworkStorage
    {
        private static readonly HttpClient mClient = new HttpClient();

        public bool IsInternetReachable
        {
            get { return true; }
        }

        public byte[] Request(string pUri, byte[] pData)
        {
            var lResponse = pData == null
                ? mClient.GetAsync(pUri).Result
                : mClient.PostAsync(pUri, new ByteArrayContent(pData)).Result;
            return lResponse.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync().Result;
        }
    }
}
