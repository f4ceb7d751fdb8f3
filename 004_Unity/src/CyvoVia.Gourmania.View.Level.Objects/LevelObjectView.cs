/*
 * Field objects come from a pool and reuse one component. Create therefore resets the object, the
 * handlers and both selection marks each time, and caches the renderers with their prefab sorting
 * orders only once. mAlive, set through UpdateAlive and cleared by Destroy, gates taps and drags.
 * The States and Increments arrays show one element at a time, chosen by index.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.View.Level.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyvoVia.Gourmania.View.Level.Objects
{
	/// <summary>
	/// The view of a field object, on a pooled prefab: its state, increment, ice and dirt, selection and the tap on it.
	/// </summary>
	internal class LevelObjectView : MonoBehaviour, IPointerDownHandler
	{
		public GameObject[] States;
		public GameObject[] Increments;
		public GameObject Frozen;
		public GameObject Dirty;
		public GameObject Selected;
		public GameObject BoostSelected;

		private bool mAlive;
		/// <summary>
		/// Found once, inactive children included. mOrders keeps each renderer's prefab order, so
		/// UpdateSorting adds to it instead of piling up across calls.
		/// </summary>
		private Renderer[] mRenderers;
		private int[] mOrders;

		public event Action<PlayObject> Select;

		public PlayObject Object { get; private set; }

		protected bool IsAlive
		{
			get { return this.mAlive; }
		}

		public virtual void Create(PlayObject pObject)
		{
			this.Object = pObject;
			this.Select = null;

			if (this.mRenderers == null)
			{
				this.mRenderers = this.GetComponentsInChildren<Renderer>(true);
				this.mOrders = Array.ConvertAll(this.mRenderers, i => i.sortingOrder);
			}

			this.UpdateSelect(LevelObjectSelectType.Selected, false);
			this.UpdateSelect(LevelObjectSelectType.Boost, false);
		}

		public void UpdateAlive(bool pAlive)
		{
			this.mAlive = pAlive;
		}

		public void UpdateSorting(Vector2i pPosition)
		{
			for (int i = 0; i < this.mRenderers.Length; i++)
				this.mRenderers[i].sortingOrder = this.mOrders[i] + pPosition.y * 10;
		}

		public void UpdateIncrement(int pIncrement)
		{
			SetActive(this.Increments, pIncrement);
		}

		public void UpdateFrozen(bool pFrozen)
		{
			if (this.Frozen != null)
				this.Frozen.SetActive(pFrozen);
		}

		public void SetState(int pState)
		{
			SetActive(this.States, pState);
		}

		public void UpdateState(int pState)
		{
			this.SetState(pState);
		}

		public void SetDirty(bool pDirty)
		{
			if (this.Dirty != null)
				this.Dirty.SetActive(pDirty);
		}

		public void UpdateDirty(bool pDirty)
		{
			this.SetDirty(pDirty);
		}

		public void UpdateSelect(LevelObjectSelectType pType, bool pSelect)
		{
			GameObject lMark = pType == LevelObjectSelectType.Boost ? this.BoostSelected : this.Selected;

			if (lMark != null)
				lMark.SetActive(pSelect);
		}

		/// <summary>
		/// Gives the object back to the level's pool.
		/// </summary>
		public void Destroy()
		{
			this.Destroy(0);
		}

		public void Destroy(float pDelay)
		{
			// Cleared first, so taps are ignored during the delay.
			this.mAlive = false;

			GameObjectPool lPool = FindObjectOfType<GameObjectPool>();

			// With no pool in the scene, the object is destroyed outright after the same delay.
			if (lPool == null)
				UnityEngine.Object.Destroy(this.gameObject, pDelay);
			else if (pDelay > 0)
				lPool.Release(this.gameObject, pDelay);
			else
				lPool.Release(this.gameObject);
		}

		public void OnPointerDown(PointerEventData pEventData)
		{
			if (this.mAlive && this.Select != null)
				this.Select(this.Object);
		}

		private static void SetActive(GameObject[] pObjects, int pIndex)
		{
			if (pObjects == null)
				return;

			// An index out of range, such as -1, hides every element.
			for (int i = 0; i < pObjects.Length; i++)
			{
				if (pObjects[i] != null)
					pObjects[i].SetActive(i == pIndex);
			}
		}
	}
}
