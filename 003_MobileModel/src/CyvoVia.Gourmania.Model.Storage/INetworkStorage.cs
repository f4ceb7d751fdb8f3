/*
 * Reports internet reachability and posts byte payloads to a URI.
 */
using System;

namespace CyvoVia.Gourmania.Model.Storage
{
	public interface INetworkStorage
	{
		Boolean IsInternetReachable { get;}

		Byte[] Request(String pUri, Byte[] pData);
	}
}
