/*
 * Adds a version label, a percentage label and animator-driven show and hide to the loader.
 */
using CyvoVia.Gourmania.View;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Предзагрузчик.
	/// </summary>
	internal sealed class PreloaderView : LoaderView, IPreloaderView
	{
		#region Properties

		public bool IsTest{ get; set; }

		#endregion

		#region Fields

		public Text PercentageText;
		public Text VersionText;

		#endregion

		#region Methods

		protected override void OnCreateView()
		{
			base.OnCreateView();

			if (VersionText != null)
			{
				// Built once when the view is created, so a later change to IsTest does not update
				// the label; test mode adds a red rich-text mark.
				string vVersion = Application.version + (IsTest ? " <color=red>TEST MODE</color>" : string.Empty);

				VersionText.text = vVersion;
			}
		}

		/// <summary>
		/// Показать.
		/// </summary>
		public void Show()
		{
			// Needs an Animator on the same object with a bool parameter named Show.
			GetComponent<Animator>().SetBool("Show", true);
		}
		/// <summary>
		/// Скрыть.
		/// </summary>
		public void Hide()
		{
			GetComponent<Animator>().SetBool("Show", false);
		}

		public void UpdatePercentage(float pValue)
		{
			if (PercentageText != null)
			{
				// Takes a fraction: 0.456 becomes 46%.
				PercentageText.text = string.Format("{0}%", Mathf.RoundToInt(pValue * 100.0F));
			}
		}

		#endregion
	}
}
