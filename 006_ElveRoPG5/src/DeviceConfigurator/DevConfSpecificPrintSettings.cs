/*
 * Holds device-configurator print options on top of the shared print settings;
 * InitializeSpecificValue resets them to nothing hidden and the Arial font.
 */
using System;

using ElveRo.PG5.Printing;

namespace ElveRo.PG5.DeviceConfigurator
{
	[Serializable]
	public class DevConfSpecificPrintSettings: SpecificPrintSettings
	{
		public bool HideDisabled { get; set; }

		public bool HideProperties { get; set; }

		public string FontName { get; set; }

		public override void InitializeSpecificValue()
		{
			HideDisabled = false;
			HideProperties = false;
			FontName = "Arial";
		}
	}
}
