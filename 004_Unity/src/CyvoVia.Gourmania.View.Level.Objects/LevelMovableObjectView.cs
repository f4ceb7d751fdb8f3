/*
 * Turns a drag into a one-cell move. Once the pointer is 20 units from where it was pressed, the
 * larger axis picks the neighbour, and Drag fires once with this object and the object in that
 * cell.
 */
using System;
using CyvoVia.Gourmania.Model.Play.Objects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyvoVia.Gourmania.View.Level.Objects
{
	/// <summary>
	/// An object that can be dragged onto its neighbour.
	/// </summary>
	internal sealed class LevelMovableObjectView : LevelObjectView, IBeginDragHandler, IDragHandler
	{
		private const float DragDistance = 20f;

		private bool mDragged;

		public event Action<PlayObject, PlayObject> Drag;

		public override void Create(PlayObject pObject)
		{
			base.Create(pObject);

			// Drops handlers left from the pooled object's previous use.
			this.Drag = null;
		}

		public void OnBeginDrag(PointerEventData pEventData)
		{
			this.mDragged = false;
		}

		public void OnDrag(PointerEventData pEventData)
		{
			if (this.mDragged || !this.IsAlive || this.Drag == null)
				return;

			float lX = pEventData.position.x - pEventData.pressPosition.x;
			float lY = pEventData.position.y - pEventData.pressPosition.y;

			if (Mathf.Max(Math.Abs(lX), Math.Abs(lY)) < DragDistance)
				return;

			this.mDragged = true;

			// the field's y grows downwards, the screen's upwards
			int lDx = Math.Abs(lX) >= Math.Abs(lY) ? Math.Sign(lX) : 0;
			// With lX 5 and lY 25 (upwards on screen), lDx is 0 and lDy is -1, the field row
			// above.
			int lDy = Math.Abs(lX) >= Math.Abs(lY) ? 0 : -Math.Sign(lY);
			int lToX = this.Object.Position.x + lDx;
			int lToY = this.Object.Position.y + lDy;

			// A move off the field fires nothing. mDragged stays set, so the same drag does not
			// try again.
			if (lToX < 0 || lToY < 0 || lToX >= this.Object.Field.Matrix.Size.x || lToY >= this.Object.Field.Matrix.Size.y)
				return;

			this.Drag(this.Object, this.Object.Field.Matrix[lToX, lToY]);
		}
	}
}
