using System;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Загрузчик.
	/// </summary>
	internal class LoaderView : View, ILoaderView
	{
		#region Events

		/// <summary>
		/// Событие готовности.
		/// </summary>
		public event Action Ready;

		/// <summary>
		/// Событие ошибки.
		/// </summary>
		public event Action Error;

		#endregion

		#region Constants

		/// <summary>
		/// The bar needs at least this many seconds to go from 0 to 1. At a 1/60 s step it moves
		/// about 0.0083 per frame, and never past the last Progress set.
		/// </summary>
		private const float MinLoadTime = 2.0F;

		#endregion

		#region Fields

		/// <summary>
		/// Бар.
		/// </summary>
		public Slider Bar;

			private float mViewProgress = 0.0F;
			private float mProgress = 0.0F;
		
		#endregion
		
		#region Properties

		public string ErrorMessage { get { return null; } set { } }

		/// <summary>
		/// Getter and setter use different fields: setting moves the bar's target, and reading
		/// returns mViewProgress.
		/// </summary>
		public float Progress { get { return mViewProgress; } set { mProgress = value; } }

		#endregion

		#region Methods

		/// <summary>
		/// Загрузить контент.
		/// </summary>
		public void LoadAssets()
		{
			// Marks the view complete and raises Ready within this call.
			mViewProgress = 1.0F;
			OnAssetsLoaded();
		}

		/// <summary>
		/// Обновить.
		/// </summary>
		private void Update()
		{
			//Обновляем бар
			Bar.value = Math.Min(Bar.value + Time.smoothDeltaTime / MinLoadTime, mProgress);
		}

		#endregion

		#region Events

			#region OnAssetsLoaded

			/// <summary>
			/// Контент загружен.
			/// </summary>
			protected virtual void OnAssetsLoaded()
			{
				if (Ready != null)
				{
					Ready();
				}
			}

			#endregion
			#region OnAssetsError

			/// <summary>
			/// Ошибка загрузки.
			/// </summary>
			protected virtual void OnAssetsError()
			{
				if (Error != null)
				{
					Error();
				}
			}

			#endregion

		#endregion
	}
}
