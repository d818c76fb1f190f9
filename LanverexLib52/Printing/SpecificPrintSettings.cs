using System;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// The print settings of one program beside the page settings (font, what to print...), shown
	/// in the panel of its page setup dialog. The print manager keeps them between sessions by
	/// serializing them.
	/// </summary>
	[Serializable]
	public abstract class SpecificPrintSettings
	{
		/// <summary>
		/// Sets the defaults; the print manager calls it when no settings were kept.
		/// </summary>
		public abstract void InitializeSpecificValue();
	}
}
