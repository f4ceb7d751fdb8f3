namespace CyvoVia.Gourmania.View.Core
{
	/// <summary>
	/// Установка свойств.
	/// </summary>
	internal static class SetPropertyUtility
	{
		/// <summary>
		/// Присвоить, если значение изменилось.
		/// </summary>
		public static bool SetStruct<T>(ref T pCurrent, T pValue) where T : struct
		{
			// Returns true only when the value changed, so callers can skip work when it did not.
			if (pCurrent.Equals(pValue))
			{
				return false;
			}

			pCurrent = pValue;

			return true;
		}
	}
}
