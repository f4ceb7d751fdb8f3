/*
 * An information window whose title and description are filled with translated strings chosen by
 * Type when it localizes.
 */
using System;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Информационное окно.
	/// </summary>
	internal sealed class InfoWindow : Window, IInfoWindow
	{
		#region Fields

		/// <summary>
		/// Заголовок
		/// </summary>
		public Text Title;

		/// <summary>
		/// Описание.
		/// </summary>
		public Text Description;

		#endregion

		#region Properties

		public InfoType Type { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Локализовать.
		/// </summary>
		protected override void OnLocalize()
		{
			base.OnLocalize();

			switch (Type)
			{
				// NoInternet is the only handled case; for any other Type the texts keep whatever
				// they already held.
				case InfoType.NoInternet:
				{
					Title.text = ViewUtils.Translate("no_internet_title");
					Description.text = ViewUtils.Translate("no_internet_message");

					break;
				}
			}
		}

		#endregion
	}
}
