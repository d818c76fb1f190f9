using System.Windows.Forms;
using ElveRo.PG5.Printing;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// SetupDialogBase ist the base to the LabelEditor specific setup dialog.
	/// </summary>
	internal class SetupDialogBase : CustomPageSetupDialog<LESpecificPrintSettings>
	{
		/// <summary>
		/// The base dialog is typed to the label editor's print settings.
		/// </summary>
		public SetupDialogBase()
		{
		}
	}
}
