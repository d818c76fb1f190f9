using System;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.ConfigurationConversion
{
    public class SPM5hwInfo
    {
        /// <summary>
        /// Builds a one-line summary of the [GoOnline] connection, or an empty string when no
        /// channel is set.
        /// </summary>
        public static string GetOnlineChannel(string sDeviceFilePath)
        {
            IniStructure iniConfig = IniStructure.ReadIni(sDeviceFilePath);

            // Get the value of the Channel key in the [GoOnline] section
            string sChannel = iniConfig.GetValue("GoOnline", "Channel");
            string sAutostation = iniConfig.GetValue("GoOnline", "AutoStation");

            // No channel name
            if (string.IsNullOrEmpty(sChannel))
                return string.Empty;
            
            // Order matters: "S-Bus USB" and "S-Bus Modem" must be tested before the general
            // "S-Bus" prefix, or they would take its shorter summary.
            if (sChannel.StartsWith("S-Bus USB"))
            {
                // Get the PGU mode
                if (iniConfig.GetValue("GoOnline", "PguMode") == "1")
                    return string.Format("{0}, PGU", sChannel);

                // Get the autostation mode
                if (sAutostation == "1")
                    return string.Format("{0}, Auto Station", sChannel);

                // Get the value of the Station key in the [GoOnline] section.
                string sStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station :{1}", sChannel, sStation);
            }

            if (sChannel.StartsWith("S-Bus Modem"))
            {
                // Get the phone number
                string sPhoneNumber = iniConfig.GetValue("GoOnline", "PhoneNumber");
                // A dash stands in for a missing phone number so the summary never shows an empty
                // field.
                if (string.IsNullOrEmpty(sPhoneNumber))
                    sPhoneNumber = "-";

                // Get the autostation mode
                if (sAutostation == "1")
                    return string.Format("{0}, Auto Station, Phone Number: {1}", sChannel, sPhoneNumber);

                // Get the value of the Station key in the [GoOnline] section.
                string sStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station: {1}, Phone Number: {2}", sChannel, sStation, sPhoneNumber);
            }

            if (sChannel.StartsWith("S-Bus"))
            {
                // Get the autostation mode
                if (sAutostation == "1")
                    return string.Format("{0}, Auto Station", sChannel);

                // Get the value of the Station key in the [GoOnline] section.
                string sStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station: {1}", sChannel, sStation);
            }

            // The DeviceName key holds the IP or MAC address shown for socket channels.
            if (sChannel.StartsWith("SOCKET"))
            {
                // Get the IP/MAC address
                string sIP = iniConfig.GetValue("GoOnline", "DeviceName");

                // Get the autostation mode
                if (sAutostation == "1")
                    return string.Format("{0}, Auto Station, IP : {1}", sChannel, sIP);

                // Get the value of the Station key in the [GoOnline] section.
                string sStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station: {1}, IP: {2}", sChannel, sStation, sIP); ;
            }

            // Here the FDL address comes from FdlStation and the station from Station, so the
            // variable names are swapped against their keys.
            if (sChannel.StartsWith("Profi-S-Bus"))
            {
                // Get the FDL address
                string sStation = iniConfig.GetValue("GoOnline", "FdlStation");

                // Get the autostation mode
                if (sAutostation == "1")
                    return string.Format("{0}, Auto Station, FDL Address: {1}", sChannel, sStation);

                // Get the value of the Station key in the [GoOnline] section.
                string sFdlStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station: {1}, FDL Address: {2}", sChannel, sFdlStation, sStation);
            }

            // BUES channels have no auto station mode and always show the station number.
            if (sChannel.StartsWith("BUES"))
            {
                // Get the station number
                string sStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station: {1}", sChannel, sStation);
            }

            if (sChannel.StartsWith("PC104"))
            {
                // Get the autostation mode
                if (sAutostation == "1")
                    return string.Format("{0}, Auto Station", sChannel);

                // Get the value of the Station key in the [GoOnline] section.
                string sStation = iniConfig.GetValue("GoOnline", "Station");
                return string.Format("{0}, Station: {1}", sChannel, sStation);
            }
            // Channels with no known prefix are shown unchanged.
            return sChannel;
        }
    }
}
