/*
 * Gives a child view a typed link to its container, set by InitializeContainer from
 * ContainerView.AddContent or, failing that, found on first read as the nearest T among the
 * parents and then cached.
 */
using UnityEngine;

namespace CyvoVia.Gourmania.View.Common.Container
{
	internal abstract class ContentView<T> : View, IContentView
		where T : class, IView
	{
		//Fields --------------------------------

		private T mContainer = null;

		//Properties ----------------------------

		public T Container
		{
			get
			{
				if (mContainer == null)
				{
					mContainer = GetComponentInParent<T>();
				}

				return mContainer;
			}
		}

		//Methods -------------------------------

		public void InitializeContainer(IView pContainer)
		{
			mContainer = pContainer as T;
		}
	}
}
