/*
 * Shows one set of objects or the other depending on whether its RectTransform is at least as wide
 * as it is tall. Every dimension change calls Refresh. Refresh toggles both sets, then fires
 * onHorizontal or onVertical, then onChange. It also runs in edit mode. OrientationContainerView
 * listens to onChange and reads IsHorizontal to pick its content.
 */
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CyvoVia.Gourmania.View.Core
{
	/// <summary>
	/// Переключатель ориентации.
	/// </summary>
	[ExecuteInEditMode]
	internal sealed class OrientationSwitcher : UIBehaviour
	{
		#region Fields

		public GameObject[] HorizontalObjects;
		public GameObject[] VerticalObjects;
		/// <summary>
		/// When set, Refresh hides both sets, but the orientation events still fire.
		/// </summary>
		public bool ForceDisable;

		[System.NonSerialized]
		private RectTransform m_Rect;

		[System.Serializable]
		public class OrientationChangedEvent : UnityEvent { }
		
		[SerializeField]
		private OrientationChangedEvent m_OnChange = new OrientationChangedEvent();

		[SerializeField]
		private OrientationChangedEvent m_OnHorizontal = new OrientationChangedEvent();

		[SerializeField]
		private OrientationChangedEvent m_OnVertical = new OrientationChangedEvent();

		#endregion

		#region Properties

		/// <summary>
		/// Горизонтальная ориентация.
		/// </summary>
		public bool IsHorizontal
		{
			// A square rect counts as horizontal: 800x800 is horizontal, 799x800 is vertical.
			get { return rectTransform.rect.width >= rectTransform.rect.height; }
		}

		/// <summary>
		/// Вертикальная ориентация.
		/// </summary>
		public bool IsVertical
		{
			get { return !IsHorizontal; }
		}

		/// <summary>
		/// Событие изменения ориентации.
		/// </summary>
		public OrientationChangedEvent onChange
		{
			get { return m_OnChange; }
			set { m_OnChange = value; }
		}

		/// <summary>
		/// Событие изменения ориентации.
		/// </summary>
		public OrientationChangedEvent onHorizontal
		{
			get { return m_OnHorizontal; }
			set { m_OnHorizontal = value; }
		}

		/// <summary>
		/// Событие изменения ориентации.
		/// </summary>
		public OrientationChangedEvent onVertical
		{
			get { return m_OnVertical; }
			set { m_OnVertical = value; }
		}

			/// <summary>
			/// RectTransfrom.
			/// </summary>
			private RectTransform rectTransform
			{
				get
				{
					if (m_Rect == null)
					{
						// Cached on first use, since IsHorizontal reads it twice on every call.
						m_Rect = GetComponent<RectTransform>();
					}

					return m_Rect;
				}
			}

		#endregion

		#region Methods

		/// <summary>
		/// Обновить.
		/// </summary>
		[ContextMenu("Refresh")]
		public void Refresh()
		{
			// Both sets are switched before any event fires, so listeners already see the matching
			// objects active.
			SetActive(HorizontalObjects, !ForceDisable && IsHorizontal);
			SetActive(VerticalObjects, !ForceDisable && IsVertical);

			if (IsHorizontal)
			{
				onHorizontal.Invoke();
			}
			
			if (IsVertical)
			{
				onVertical.Invoke();
			}

			// Fires on every Refresh, including size changes that keep the same orientation.
			onChange.Invoke();
		}

			/// <summary>
			/// Сделать активным/неактивным.
			/// </summary>
			private static void SetActive(GameObject[] pObjects, bool pActive)
			{
				// A null array is skipped, leaving nothing to toggle.
				if (pObjects != null)
				{
					foreach (var vObject in pObjects)
					{
						vObject.SetActive(pActive);
					}
				}
			}

		/// <summary>
		/// Размеры прямоугольника были изменены.
		/// </summary>
		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();
			Refresh();
		}

		#endregion
	}
}
