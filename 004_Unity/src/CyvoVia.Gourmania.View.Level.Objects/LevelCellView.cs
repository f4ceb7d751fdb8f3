/*
 * Shows a cell's increment and dirt as pooled child objects. Create must run first, since it
 * stores the pool; the cell it receives is not kept.
 */
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.View.Level.Utils;
using DG.Tweening;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level.Objects
{
	/// <summary>
	/// The view of a field cell: its increment and its dirt, from the level's pool.
	/// </summary>
	internal sealed class LevelCellView : MonoBehaviour
	{
		private GameObjectPool mPool;
		private GameObject mIncrement;
		private GameObject mDirty;

		public void Create(GameObjectPool pPool, PlayFieldCell pCell)
		{
			this.mPool = pPool;
		}

		public void UpdateIncrement(int pIncrement, bool pAnimate)
		{
			// The pool name carries the value: increment 3 asks for level_cell_increment_3, and 0
			// or less removes the object.
			this.mIncrement = this.Replace(this.mIncrement, pIncrement > 0 ? "level_cell_increment_" + pIncrement : null, pAnimate);
		}

		public void UpdateDirty(bool pDirty, bool pAnimate)
		{
			this.mDirty = this.Replace(this.mDirty, pDirty ? "level_cell_dirty" : null, pAnimate);
		}

		private GameObject Replace(GameObject pOld, string pName, bool pAnimate)
		{
			// An object whose name equals the requested one is kept as it is, and no animation
			// replays.
			if (pOld != null && pOld.name == pName)
				return pOld;

			if (pOld != null)
				this.mPool.Release(pOld);

			GameObject lObject = pName != null ? this.mPool.Create(pName) : null;

			// No name, or a pool that yields nothing, leaves the cell with no object of this kind.
			if (lObject == null)
				return null;

			lObject.transform.SetParent(this.transform, false);
			lObject.transform.Reset();

			if (pAnimate)
			{
				lObject.transform.localScale = Vector3.zero;
				lObject.transform.DOScale(1, 0.3f);
			}

			return lObject;
		}
	}
}
