using UnityEngine;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Модальное окно с ошибкой.
	/// </summary>
	internal sealed class ErrorView : View, IErrorView
	{
		#region Properties

		/// <summary>
		/// Plain data holder; nothing in this class displays ErrorCode or Message.
		/// </summary>
		public int ErrorCode { get; set; }

		public string Message { get; set; }

		#endregion
	}
}
