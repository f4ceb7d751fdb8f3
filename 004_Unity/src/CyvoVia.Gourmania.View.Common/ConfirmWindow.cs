/*
 * A confirmation window: its title and description are filled with translated strings according to
 * Type when it localizes, and OnApply raises Apply for listeners.
 */
using System;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Окно подтверждения.
	/// </summary>
	internal sealed class ConfirmWindow : Window, IConfirmWindow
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

		#region Events

		public event Action Apply;

		#endregion

		#region Properties

		public ConfirmType Type { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Локализовать.
		/// </summary>
		protected override void OnLocalize()
		{
			base.OnLocalize();

			// ExitGame is the only case handled; any other Type leaves Title and Description
			// unchanged.
			switch (Type)
			{
				case ConfirmType.ExitGame:
				{
					Title.text = ViewUtils.Translate("exit_title");
					Description.text = ViewUtils.Translate("exit_desc");

					break;
				}
			}
		}

		/// <summary>
		/// Raises Apply only when something has subscribed.
		/// </summary>
		public void OnApply()
		{
			if (Apply != null)
			{
				Apply();
			}
		}

		#endregion
	}
}
