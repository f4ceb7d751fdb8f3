using System.Collections;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Вью сцены.
	/// </summary>
	internal abstract class SceneView : View, ISceneView
	{
		#region Fields

		/// <summary>
		/// Сцена игры.
		/// </summary>
		protected abstract string Scene { get; }

		#endregion

		#region Properties

		public bool IsSceneActiveted { get; private set; }

		#endregion

		#region Methods

		public virtual void Play()
		{
			StartCoroutine(OnSceneActivete());
		}

			/// <summary>
			/// Сцена активирована.
			/// </summary>
			private IEnumerator OnSceneActivete()
			{
				// Locks the view queue for the whole switch; it is released only after
				// OnSceneActiveted returns.
				ViewController.LockQueue = true;

				//Уничтожаем все лишние окна
				Application.LoadLevel(Scene);
				// LoadLevel finishes at the end of the frame, so wait one frame before treating
				// the scene as active.
				yield return null;
				//Мы загрузили уровень
				IsSceneActiveted = true;

				//Освобождаем 
				OnSceneActiveted();
				ViewController.LockQueue = false;
			}

		/// <summary>
		/// Сцена была загружена.
		/// </summary>
		protected virtual void OnSceneActiveted()
		{
		}

		#endregion
	}
}
