namespace CyvoVia.Gourmania.View
{
    using System.Net;
    using System.Net.NetworkInformation;
    using CyvoVia.Gourmania.Model.Storage;

    /// <summary>
    /// HTTP for the game server: GET without data, POST with it; a failed request throws.
    /// </summary>
    public sealed class NetworkStorage : INetworkStorage
    {
        /// <summary>
        /// True when any network interface is up; it does not prove that the server answers.
        /// </summary>
        public bool IsInternetReachable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// One WebClient per request, disposed when the request returns.
        /// </summary>
        public byte[] Request(string pUri, byte[] pData)
        {
            using (var lClient = new WebClient())
                return pData == null ? lClient.DownloadData(pUri) : lClient.UploadData(pUri, pData);
        }
    }
}
