/*
 * Creates a device configuration file at a requested path from the first source it can find, then
 * saves it there. Create tries three sources in a fixed order: the requested file itself, then a
 * file of the same name with the .5hw extension read as an ini, then the default device
 * configuration file. Only the first source that exists is tried. If opening it fails, the call
 * traces a warning and returns false without trying the next source. IsCreateCommand tests whether
 * the command line asks for this operation.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.CommunicationWithSPM;


namespace ElveRo.PG5.ConfigurationConversion
{
    class CreateDeviceCommandManager
    {
        CommClient commClient;

        public CreateDeviceCommandManager(CommClient commClient)
        {
            this.commClient = commClient;
        }

        /// <summary>
        /// Returns true only when a source document was opened and written to sDeviceFilePath. For
        /// example, a missing "dir\dev.saiadev" leads to "dir\dev.5hw" being tried next.
        /// </summary>
        public bool Create(string sDeviceFilePath)
        {
            IDevConfAuto devConfAuto = new DevConfAuto.DevConfAuto();
            DevDocument devDoc = null;
            // When the requested file exists it is opened as it is, and the save below writes it
            // back to the same path.
            if (new FileInfo(sDeviceFilePath).Exists)
            {
                devDoc = devConfAuto.Open(sDeviceFilePath);
                if (devDoc == null)
                {
                    Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning,
                                            String.Format("Warning : unable to open device '{0}'.",
                                                                sDeviceFilePath));

                    return false;
                }
            }
            else
            {
                // Path.ChangeExtension replaces only the last extension, so "dir\dev.saiadev"
                // becomes "dir\dev.5hw". The literal has the same value as
                // CC_Global.sPG5_INI_EXTENSION.
                string sDevicePath = Path.ChangeExtension(sDeviceFilePath, ".5hw");
                if (new FileInfo(sDevicePath).Exists)
                {
                    bool isNotSupported;
                    // isNotSupported only chooses which warning text is traced. Either way the
                    // call returns false.
                    devDoc = devConfAuto.OpenFromDeviceIni(sDevicePath, out isNotSupported);
                    if (devDoc == null)
                    {
                        if (isNotSupported)
                        {
                            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning,
                                                    String.Format("Warning : unable to open device from ini file '{0}' (PCD type not supported).",
                                                                        sDevicePath));
                        }
                        else
                        {
                            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning,
                                                    String.Format("Warning : unable to open device from ini file '{0}'.",
                                                                        sDevicePath));
                        }

                        return false;
                    }
                }
                else
                {
                    // This is the last fallback, used only when neither the requested file nor its
                    // .5hw counterpart exists.
                    string sDefaultFilePath = LanverexLib.GetDefaultDeviceConfigurationFilePath();
                    if (!new FileInfo(sDefaultFilePath).Exists)
                    {
                        Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning,
                                                String.Format("Warning : default device file '{0}' is not defined.",
                                                                    sDefaultFilePath));

                        return false;
                    }

                    devDoc = devConfAuto.Open(sDefaultFilePath);
                    if (devDoc == null)
                    {
                        Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning,
                                                String.Format("Warning : unable to open default device file '{0}'.",
                                                                    sDefaultFilePath));
                        return false;
                    }
                }
            }

            // Every branch that reaches this point holds a non-null document, and it is always
            // saved to the requested path, not to the path it was read from.
            if (!devConfAuto.Save(devDoc, sDeviceFilePath, true, true))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning,
                                        String.Format("Warning : unable to save file '{0}'.",
                                                            sDeviceFilePath));

                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts exactly two arguments whose second is "/create", compared case-sensitively. For
        /// example, {"x", "/create"} is true, while {"x", "/CREATE"} and {"x", "/create", "y"} are
        /// false. The first argument is not examined, and a null array throws on Length.
        /// </summary>
        public static bool IsCreateCommand(string[] commandArguments)
        {
            if ((commandArguments.Length != 2) || (commandArguments[1] != "/create"))
            {
                return false;
            }

            return true;
        }
    }
}
