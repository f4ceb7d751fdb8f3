/*
 * Base for a list item bound to one entry: setting Entry stores it and calls OnChange, logging any
 * exception rather than throwing it from the setter. A pointer click raises Click with the entry
 * unless manualClick is set; in that case OnClick has to be called from elsewhere.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyvoVia.Gourmania.View.Core
{
	/// <summary>
	/// Элемент списка.
	/// </summary>
	/// <typeparam name="T">Элемент.</typeparam>
	public abstract class ListEntry<T> : MonoBehaviour, IPointerClickHandler where T : class
	{
		//Fields --------------------------------

		public Action<T> Click;
		[SerializeField]
		private bool manualClick = false;

		[SerializeField]
		private T entry = null;

		//Properties ----------------------------

		public T Entry
		{
			get { return entry; }
			set
			{
				entry = value;

				try
				{
					OnChange();
				}
				catch (Exception vException)
				{
					Debug.LogException(vException);
				}
			}
		}

		//Methods -------------------------------

		public abstract void OnChange();

		public virtual void OnClick()
		{
			if (Click != null)
			{
				Click(Entry);
			}
		}

		//Interfaces ----------------------------

		void IPointerClickHandler.OnPointerClick(PointerEventData pEventData)
		{
			if (!manualClick)
			{
				OnClick();
			}
		}
	}
}
