/*
 * Binds the generic page setup dialog to device configurator print settings.
 */
using System.Windows.Forms;
using System.Drawing.Printing;


namespace ElveRo.PG5.DeviceConfigurator
{
	internal class SetupDialogBase : ElveRo.PG5.Printing.CustomPageSetupDialog<DevConfSpecificPrintSettings>
	{
		public SetupDialogBase()
		{
            
		}
	
    }

}
