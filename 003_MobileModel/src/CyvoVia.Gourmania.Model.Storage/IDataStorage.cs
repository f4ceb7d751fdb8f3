/*
 * Loads a path's bytes, reporting progress through a float callback.
 */
using System;

namespace CyvoVia.Gourmania.Model.Storage
{
	public interface IDataStorage
	{
		Byte[] Load(String pPath, Action<Single> pProgress);
	}
}
