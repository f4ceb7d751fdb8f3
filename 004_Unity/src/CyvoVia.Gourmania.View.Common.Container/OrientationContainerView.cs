/*
 * Keeps a horizontal and a vertical copy of its content and shows the one that fits the current
 * shape. On Awake it instantiates both prefabs through CreateContent. It then adds an
 * OrientationSwitcher that toggles their game objects, and passes each switcher change on to
 * ChangeContent listeners. Content reads the switcher, so it is usable only after Initialize has
 * run.
 */
using System;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Common.Container
{
	internal abstract class OrientationContainerView<T> : ContainerView<T>, IOrientationView
		where T : View
	{
		//Events --------------------------------

		public event Action ChangeContent;

		//Fields --------------------------------

		public GameObject HorizontalPrefab;
		public GameObject VerticalPrefab;

		protected bool mInitialized = false;
		protected T mHorizontal;
		protected T mVertical;
		protected OrientationSwitcher mSwitcher;

		//Properties ----------------------------

		public T Content
		{
			get
			{
				if (mSwitcher.IsHorizontal)
				{
					return mHorizontal;
				}

				return mVertical;
			}
		}

		//Methods -------------------------------

		protected override void Awake()
		{
			base.Awake();

			Initialize();
		}

			protected virtual void Initialize()
			{
				// The flag limits Initialize to a single run, even when a subclass calls it
				// besides Awake.
				if(mInitialized)
				{
					return ;
				}

				mInitialized = true;

				mHorizontal = CreateContent(HorizontalPrefab) as T;
				mVertical = CreateContent(VerticalPrefab) as T;

				mSwitcher = gameObject.AddComponent<OrientationSwitcher>();
				mSwitcher.HorizontalObjects = new [] { mHorizontal.gameObject };
				mSwitcher.VerticalObjects = new [] { mVertical.gameObject };
				mSwitcher.onChange.AddListener(OnOrientationChange);
			}

			protected virtual void OnOrientationChange()
			{
				if(ChangeContent != null)
				{
					ChangeContent();
				}
			}
	}
}
