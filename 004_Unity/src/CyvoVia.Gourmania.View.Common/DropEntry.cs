using System;
using CyvoVia.Gourmania.Model.Static.Items;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Выпадающий элемент.
	/// </summary>
	internal sealed class DropEntry : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
	{
		#region Events

		/// <summary>
		/// Сбор.
		/// </summary>
		public Action<DropEntry> Collect;

		#endregion

		#region Properties

		/// <summary>
		/// Бонус.
		/// </summary>
		public Item Item { get; set; }

		/// <summary>
		/// Количество.
		/// </summary>
		public int Count { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Собрать.
		/// </summary>
		public void OnCollect()
		{
			// This can fire many times per entry; DropView acts only on the first call.
			if (Collect != null)
			{
				Collect(this);
			}
		}

		/// <summary>
		/// Нажатие.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			OnCollect();
		}

		/// <summary>
		/// Наведение.
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			// Entering also collects, so sliding the pointer over an entry gathers it without a
			// press.
			OnCollect();
		}

		#endregion
	}
}
