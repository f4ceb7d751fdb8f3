/*
 * Clones prefabs as child views and keeps track of them: CreateContent instantiates a prefab under
 * this transform with the prefab's name, applies the prefab's transform to it, and passes it to
 * AddContent. AddContent records the object's View component and, if that view is an IContentView,
 * hands it this container. Every recorded view is disposed when this view is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.View.Common;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Common.Container
{
	internal abstract class ContainerView<T> : View
		where T : View
	{
		#region Fields

		private readonly IList<View> mContents = new List<View>();

		#endregion

		#region Properties

		/// <summary>
		/// Recorded views that are not T are skipped, and the filter runs again on each
		/// enumeration.
		/// </summary>
		protected IEnumerable<T> Contents { get { return mContents.OfType<T>(); } }

		#endregion

		#region Methods

		protected View CreateContent(GameObject pPrefab)
		{
			var vObject = Instantiate(pPrefab);

			vObject.name = pPrefab.name;
			vObject.transform.SetParent(transform, false);
			vObject.transform.Apply(pPrefab.transform);

			return AddContent(vObject);
		}

		protected View AddContent(GameObject pObject)
		{
			if (pObject == null)
			{
				return null;
			}

			var vView = pObject.GetComponent<View>();

			mContents.Add(vView);

			var vContent = vView as IContentView;

			if (vContent != null)
			{
				vContent.InitializeContainer(this);
			}

			return vView;
		}

		protected override void OnDestroyView()
		{
			base.OnDestroyView();

			foreach (var vContent in mContents)
			{
				vContent.Dispose();
			}
		}

		#endregion
	}
}
