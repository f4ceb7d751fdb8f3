/*
 * Keeps a dictionary of list entries in step with a list of keys. Stale entries are destroyed
 * first. Each missing key then gets a new entry from the prefab under pLayout, wired to pClick.
 * Entries that already exist are left in place, so layout order follows when entries were added
 * rather than the order of pItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Core
{
	/// <summary>
	/// Списки элементов.
	/// </summary>
	public static class ListEntryExtensions
	{
		/// <summary>
		/// Привести элементы к списку: новые создаются из префаба, ушедшие уничтожаются.
		/// </summary>
		public static void Refresh<TKey, TEntry>(this IDictionary<TKey, TEntry> pEntries, IList<TKey> pItems, GameObject pPrefab, Transform pLayout, Action<TKey> pClick)
			where TKey : class
			where TEntry : ListEntry<TKey>
		{
			// ToList takes a copy, because removing from the dictionary while enumerating its keys
			// would throw.
			foreach (var vKey in pEntries.Keys.Where(i => !pItems.Contains(i)).ToList())
			{
				UnityEngine.Object.Destroy(pEntries[vKey].gameObject);
				pEntries.Remove(vKey);
			}

			foreach (var vItem in pItems)
			{
				if (pEntries.ContainsKey(vItem))
				{
					continue;
				}

				var vObject = UnityEngine.Object.Instantiate(pPrefab);
				vObject.name = pPrefab.name;
				vObject.transform.SetParent(pLayout, false);

				var vEntry = vObject.GetComponent<TEntry>();
				vEntry.Entry = vItem;
				vEntry.Click += pClick;

				pEntries.Add(vItem, vEntry);
			}
		}
	}
}
