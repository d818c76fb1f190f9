/*
 * Builds a PG5 device document from a controller upload and merges it with the device document the
 * caller already has open. The upload entry point copies the device's .5hw file into the temp
 * directory and clears stale temp files. It then runs the UpDownloader upload, takes either a
 * ready PCD.saiadev document or a document converted from the .5hw, and applies IO handling from
 * the DBx binary. The original document's values for RIO network, ODM, networkgroups and service
 * key are then copied back in, together with onboard info and SCFG data. Every step reports
 * through integer UpDownloader.ErrorCode values, and the temp files are deleted on most exits.
 */
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.IOHandlingDBxScript;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.XmlTemplateManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.XMLTools;
using System.Diagnostics;
using Lanverex;

namespace ElveRo.PG5.UpDownloadManagement
{
    /// <summary>
    /// Holds no fields, so calls do not share instance state. The private helpers point
    /// DevTool.xDeviceRoot at the document being edited before they use DevTool lookups.
    /// </summary>
    public class UpDownloadManager
    {
        /// <summary>
        /// Nothing to set up; every method works only from its arguments.
        /// </summary>
        public UpDownloadManager()
        {
        }

        #region Download IO handling settings in Device
        /// <summary>
        /// Calls the downloader to download the device settings (IO Handling, CRC file, etc.) from a device document.
        /// </summary>
        /// <param name="sDeviceFilePath">Device document file name</param>
        /// <param name="downloadOptions"></param>
        /// <returns>Error code (0: no error)</returns>
        public int DownloadDeviceSettings(string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions)
        {
            // Forwards straight to the static UpDownloader and returns its error code unchanged,
            // where 0 means no error.
            return UpDownloader.DownloadDeviceSettings(sDeviceFilePath, downloadOptions);
        }

        /// <summary>
        /// Calls the downloader to download a list of .cfg files.
        /// </summary>
        /// <param name="sDeviceFilePath">device document file name</param>
        /// <param name="downloadOptions"></param>
        /// <param name="dwldConfigFiles">list of .cfg file names with path to be downloaded </param>
        /// <returns>Error code (0: no error)</returns>
        public int DownloadDeviceSettings(string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions, List<string> dwldConfigFiles, List<String> delConfigFiles)
        {
            // Passes both the download list and the delete list through unchanged; this class does
            // no checking or filtering of them.
            return UpDownloader.DownloadDeviceSettings(sDeviceFilePath, downloadOptions, dwldConfigFiles, delConfigFiles);
        }
        #endregion

        #region Upload IO handling settings into PG5
        /// <summary>
        /// Needs the local .5hw path and the document currently open (originalDevDocument, which
        /// may be null). sSCFGPath and sInfoDeviceFilePath may be null to skip those uploads. The
        /// result is returned through deviceDocument, which stays null on the early failures.
        /// bUploadHWSettings is not read in this body.
        /// </summary>
        public int UploadDeviceSettingsAndIOHandlingDBx(string sDeviceFilePath, LanverexObjectManager objectManager, IWin32Window ownerForm, HelpManager helpManager, out DevDocument deviceDocument, DevDocument originalDevDocument, string sSCFGPath, string sInfoDeviceFilePath, bool bUploadHWSettings, bool bUploadIOSettings)
        {
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Upload device settings ({0}).", sDeviceFilePath));
            // An out parameter must be assigned on every path, and null tells the caller that no
            // document was built when one of the early returns is taken.
            deviceDocument = null;
            // The local file is never passed to the uploader; only its temp copy is, so a missing
            // source fails here before any temp file is created.
            if (!File.Exists(sDeviceFilePath))
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Device file does not exist ({0}).", sDeviceFilePath));
                return (int)UpDownloader.ErrorCode.FileNotFound;
            }

            // Copying 5hw into temporary directory
            string sTempIniDeviceFilePath = string.Empty;
            try
            {
                // Path.GetTempPath() ends with a directory separator, so plain concatenation gives
                // a valid path; for example, a device file named Dev.5hw becomes Dev.5hw directly
                // inside the temp directory.
                sTempIniDeviceFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
                if (File.Exists(sTempIniDeviceFilePath))
                {
                    // File.Delete throws on a read-only file, so the attribute is reset to Normal
                    // first; a read-only leftover from an earlier upload would otherwise fail this
                    // step.
                    File.SetAttributes(sTempIniDeviceFilePath, FileAttributes.Normal);
                    FileAttributes dummy = File.GetAttributes(sTempIniDeviceFilePath);

                    File.Delete(sTempIniDeviceFilePath);
                }
                // The overwrite flag covers the case where the delete above did not run because no
                // earlier copy existed.
                File.Copy(sDeviceFilePath, sTempIniDeviceFilePath, true);

                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : (step 1) *.5hw file copied into temporary directory '{0}'.", sTempIniDeviceFilePath));
            }
            catch (System.Exception ex)
            {
                // Any copy failure maps to CannotCopy5hwFile; nothing else has been created in
                // temp yet, so there is nothing to clean.
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : (step 1) unable to copy the *5hw into temp directory ({0}).", ex.Message));
                return (int)UpDownloader.ErrorCode.CannotCopy5hwFile;
            }

            // Get the IOHandling binary file path name.
            string sTempBinaryFilePath = string.Empty;
            try
            {
                // The DBx binary is named after the same temp .5hw, with only the extension
                // changed, so both files sit side by side in the temp directory.
                sTempBinaryFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
                sTempBinaryFilePath = LanverexLib.ChangeFileExtension(sTempBinaryFilePath, ".DBxbin");
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : (step 2) Binary file path for IO handling DBx is '{0}'.", sTempBinaryFilePath));
            }
            catch (System.Exception ex)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : (step 2) unable to create the binary file name ({0}).", ex.Message));
                return (int)UpDownloader.ErrorCode.CannotSetDBxFileName;
            }

            // Get the Single Device Configuration Files
            string sSCFGPathTemp = null;
            // Only the file name of the SCFG path is kept and rebased into temp. A file already
            // there is deleted first, so that a leftover from an earlier run cannot be read later
            // as if it had just been uploaded.
            if (sSCFGPath != null)
            {
                FileInfo fi = null;
                fi = new FileInfo(sSCFGPath);
                sSCFGPathTemp = Path.GetTempPath() + fi.Name;

                fi = new FileInfo(sSCFGPathTemp);
                if (fi.Exists == true)
                {
                    fi.Delete();
                }
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : (step 3) Binary SCFG file path is '{0}'.", sSCFGPathTemp));
            }

            // Get the Onboard Information device File
            string sInfoDeviceFilePathTemp = null;
            // Same rebasing and pre-delete for the onboard information file; a null path leaves
            // the temp path null, and the cleanup then skips it.
            if (sInfoDeviceFilePath != null)
            {
                FileInfo fi = null;
                fi = new FileInfo(sInfoDeviceFilePath);
                sInfoDeviceFilePathTemp = Path.GetTempPath() + fi.Name;

                fi = new FileInfo(sInfoDeviceFilePathTemp);
                if (fi.Exists == true)
                {
                    fi.Delete();
                }
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : (step 4) Onboard information file path is '{0}'.", sInfoDeviceFilePathTemp));
            }

            // Upload .5hw, .dbx files from controller
            int usUploadError = UpDownloader.UploadDeviceSettingsDBxAndSCFG(sTempIniDeviceFilePath, (int)UpDownloader.UploadOptions.all_except_PGES_online, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : (step 5) Upload device settings result is '{0}'.", usUploadError.ToString()));
            // Any non-zero upload code is returned unchanged. A user cancel is traced at Info
            // level and anything else as an error, so the caller can tell the two apart by the
            // code.
            if (usUploadError != (int)UpDownloader.ErrorCode.NoError)
            {
                if (usUploadError == (int)UpDownloader.ErrorCode.UploadCancelledByUser)
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info : (step 5) upload device settings and DBx cancelled by user (Error : {0}).", usUploadError.ToString()));
                }
                else
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : (step 5) unable to upload the DBx (Error : {0}).", usUploadError.ToString()));
                }
                return usUploadError;
            }

            // Check is device has been uploaded
            DevDocument newDoc = null;
            try
            {
                // If the uploader left a full device document at temp\SBC\PCD.saiadev, that
                // document is used as it is and the .5hw conversion is skipped. Exceptions are
                // swallowed so that a broken file only falls back to conversion.
                string sDeviceDoc = Path.Combine(Path.Combine(Path.GetTempPath(), "SBC"), "PCD.saiadev");
                if (File.Exists(sDeviceDoc))
                {
                    DevDocument devDoc = new DevDocument(objectManager);
                    string sError;
                    if (devDoc.Open(sDeviceDoc, out sError))
                    {
                        newDoc = devDoc;
                        // Marked as modified because it was read from a temp file and not from the
                        // project, so the caller treats it as unsaved.
                        newDoc.IsModified = true;
                    }
                }
            }
            catch
            {
            }

            // Create the device XML document from .5hw (ini file)  file.
            bool bPCDTypeNotSupported = false;

            //ini file --> xml file
            if (newDoc != null)
            {
                deviceDocument = newDoc;
            }
            else
            {
                SPM5hwToLanverexXml spm5hwToSaiaXml = new SPM5hwToLanverexXml(objectManager);
                // The converter sets bPCDTypeNotSupported so that an unsupported controller type
                // can be reported separately from a general conversion failure.
                deviceDocument = spm5hwToSaiaXml.GetXmlDocumentFromSettingsFile(sTempIniDeviceFilePath, sSCFGPathTemp, ownerForm, helpManager, out bPCDTypeNotSupported);
            }

            // Return if the device XML document has not be created.
            if (deviceDocument == null)
            {
                // Temp files are removed before either failure code is returned.
                CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);
                if (bPCDTypeNotSupported == true)
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, "Error : (step 6) PCD type not supported.");
                    return (int)UpDownloader.ErrorCode.DeviceTypeNotSupported;
                }
                else
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, "Error : (step 6) unable to create the device document from the 5hw file.");
                    return (int)UpDownloader.ErrorCode.CannotOpenXMLDevice;
                }
            }
            // Update the XML document with the IOHandling settings.
            #region Update

            // Update the XML document from the uploaded DBx file (if configuration is editable online)  
            // or from the old document (if configuration is not editable online.
            #region Eline CPU
            if (deviceDocument.DeviceCategory == "controllereline")
            {
                // For E-line controllers, IO is only merged when there is an original document
                // with the same DeviceName. With IO upload the generator updates the device
                // element from the directory of the temp .5hw; without it, the original IO config
                // is copied over. This branch then returns NoError and skips every later step,
                // including the status bar, onboard info, SCFG and service key.
                if (originalDevDocument != null && deviceDocument.DeviceName == originalDevDocument.DeviceName)
                {
                    if (bUploadIOSettings)
                    {
                        // Get the path of Configuration.cfg
                        string sConfigFileName = Path.GetDirectoryName(sTempIniDeviceFilePath);
                        ElineCpuFilesGenerator generator = new ElineCpuFilesGenerator();
                        generator.UpdateConfigurationWithIoConfiguration(sConfigFileName, deviceDocument.GetDeviceElement());
                    }
                    else
                    {
                        UpdateUploadedDeviceWithCurrentIOHandling(deviceDocument, originalDevDocument);
                    }
                }
                CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);
                return (int)UpDownloader.ErrorCode.NoError;
            }
            #endregion

            #region Irm CPU
            // IRM controllers follow the same rule as the E-line branch above, using
            // IrmCpuFilesGenerator, and return just as early.
            if (deviceDocument.DeviceCategory == "controllerirm")
            {
                if (originalDevDocument != null && deviceDocument.DeviceName == originalDevDocument.DeviceName)
                {
                    if (bUploadIOSettings)
                    {
                        // Get the path of Configuration.cfg
                        string sConfigFileName = Path.GetDirectoryName(sTempIniDeviceFilePath);
                        IrmCpuFilesGenerator generator = new IrmCpuFilesGenerator();
                        generator.UpdateConfigurationWithIoConfiguration(sConfigFileName, deviceDocument.GetDeviceElement());
                    }
                    else
                    {
                        UpdateUploadedDeviceWithCurrentIOHandling(deviceDocument, originalDevDocument);
                    }
                }
                CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);
                return (int)UpDownloader.ErrorCode.NoError;
            }
            #endregion

            // Rejects an upload whose RIO-ness differs from the original (see
            // IsNewDocCompatibleWithOriginal); a null original always passes.
            usUploadError = IsNewDocCompatibleWithOriginal(deviceDocument, originalDevDocument);
            if (usUploadError != (int)UpDownloader.ErrorCode.NoError)
            {
                CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, "Error : (step 6) device type is not compatible with the type precedently defined (this can happen with uploading RIO files.");
                return usUploadError;
            }

            // The DBx is applied only to a document converted from the .5hw; a ready PCD.saiadev
            // document is taken as it is. IoSettingsNotFoundInDBx is tolerated, and that value
            // stays in usUploadError, so the method can end by returning it even though the
            // document was built.
            if (bUploadIOSettings)
            {
                if (newDoc == null)
                {
                    usUploadError = UpdateXmlDocumentWithIOHandlingSettings(deviceDocument, sTempIniDeviceFilePath, sTempBinaryFilePath, objectManager);
                    if ((usUploadError != (int)UpDownloader.ErrorCode.NoError) && (usUploadError != (int)UpDownloader.ErrorCode.IoSettingsNotFoundInDBx))
                    {
                        CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);

                        if (usUploadError == (int)UpDownloader.ErrorCode.UploadCancelledByUser)
                        {
                            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info : (step 7) upload device settings and DBx cancelled by user (Error : {0}).", usUploadError.ToString()));
                        }
                        else
                        {
                            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : (step 7) unable to upload the DBx (Error : {0}).", usUploadError.ToString()));
                        }
                        return usUploadError;
                    }
                }
            }
            else
            {
                // When IO settings are not uploaded, the IO modules of the open document are
                // carried into the uploaded one instead.
                UpdateUploadedDeviceWithCurrentIOHandling(deviceDocument, originalDevDocument);
            }

            #endregion

            // The wait cursor and status message set here are reset only after the final cleanup
            // below.
            MainForm mainForm = Program.MainForm;
            mainForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            string message = mainForm.GetMessage("@Upload_Updating", "Updating configuration...");
            mainForm.SetStatusBarMessage(message, false);

            // These three merges only run for a document converted from the .5hw. They copy the
            // ethernet RIO network string, the ODM values and the ether-s-bus networkgroups from
            // the original, each helper doing nothing when the original is null.
            if (newDoc == null)
            {
                // 2013/08/23
                // RIO
                // Update the async and events to conserve the RIO/Groups settings
                // (Ethernetrionetwork, rithroughput, bandwidthriolocalmodule, periodicrio and groups)
                UpdateXmlDocumentWithOriginalEthernetRIOConfig(deviceDocument, originalDevDocument);
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 9) Update RIO network configuration from the original document.");

                // 2013/08/22
                // 3018
                // Update ODM settings (InitOpenDataMode, TelegramReadingTimeout)
                UpdateXmlDocumentWithOriginalODMSettings(deviceDocument, originalDevDocument);
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 10) Update ODM settings from the original document.");

                // 2013/08/13 
                // Update the networkgroups of ethersbus modules.
                UpdateXmlDocumentWithOriginalNetworkgroupsSettings(deviceDocument, originalDevDocument);
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 11) Update ether-s-bus networkgroups from the original document.");
            }

            // Update the XML document from Onboard.device ini file
            UpdateXmlDocumentFromOnboardInfo(sInfoDeviceFilePathTemp, deviceDocument, objectManager);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 12) Update General Info (FW Version , MAC Address).");

            // Update the XML document from SCFG
            int usUpdateError = 0;
            // Both the caller's path and the temp path must be set; the SCFG result is kept apart
            // from usUploadError so that it can take precedence at the end.
            if (sSCFGPath != null && sSCFGPathTemp != null)
            {
                // Update device document from .cfg and .ecfg4 or5 files
                usUpdateError = UpdateXmlDocumentFromConfigFiles(deviceDocument, sSCFGPathTemp, objectManager);
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 13) Update General Info (FW Version , MAC Address).");
            }

            // Runs for both document sources; it keeps the original's servicekey value if the
            // original has one.
            UpdateXmlDocumentWithOriginalServiceKeySettings(deviceDocument, originalDevDocument);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 14) Service Key attribut from original document.");

            // Deletes the temp .5hw, .DBxbin, SCFG and onboard files, plus PCD.ECFG4 and PCD.ECFG5
            // when an SCFG path was used.
            CleanTempFile( sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);

            mainForm.Cursor = System.Windows.Forms.Cursors.Default;
            mainForm.SetStatusBarMessage((string)null, false);

            // An SCFG update error wins; otherwise the upload code is returned, which may be
            // NoError or IoSettingsNotFoundInDBx.
            if (usUpdateError != 0)
            {
                return usUpdateError;
            }
            else
            {
                return usUploadError;
            }
        }


        /// <summary>
        /// Variant that works on files already on disk, with no temp copies, no original document
        /// and no cleanup. The .5hw is converted with an empty SCFG path, E-line and IRM devices
        /// are updated from the .5hw's directory, and other devices get the DBx, onboard info and
        /// config files applied.
        /// </summary>
        public int UploadDeviceSettingsAndIOHandlingDBx_ex(LanverexObjectManager objectManager, HelpManager helpManager, out DevDocument deviceDocument, string s5HwFileName, string dbxFileName, string cfgFileName, string onboardIoFileName)
        {
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : Upload device settings");

            // The converter requires an owner window, so a new Form stands in for the caller's
            // window.
            Form Form = new Form();    // dummy owner form for the conversion.
            #region Create XML Document form INI ini file

            bool bPCDTypeNotSupported = false;
            SPM5hwToLanverexXml spm5hwToSaiaXml = new SPM5hwToLanverexXml(objectManager);
            // ini file --> xml file
            deviceDocument = spm5hwToSaiaXml.GetXmlDocumentFromSettingsFile(s5HwFileName, string.Empty, Form, helpManager, out bPCDTypeNotSupported);

            if (deviceDocument == null)
            {

                // Same split as the main upload: an unsupported PCD type gets its own code, and
                // any other conversion failure gets CannotOpenXMLDevice.
                if (bPCDTypeNotSupported == true)
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, "Error : (step 6) PCD type not supported.");
                    return (int)UpDownloader.ErrorCode.DeviceTypeNotSupported;
                }
                else
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, "Error : (step 6) unable to create the device document from the 5hw file.");
                    return (int)UpDownloader.ErrorCode.CannotOpenXMLDevice;
                }
            }
            #endregion

            // Update the XML document with the IOHandling settings.
            #region Update
            #region Eline CPU
            if (deviceDocument.DeviceCategory == "controllereline")
            {
                // Get the path of Configuration.cfg
                string sConfigFileName = Path.GetDirectoryName(s5HwFileName);
                ElineCpuFilesGenerator generator = new ElineCpuFilesGenerator();
                generator.UpdateConfigurationWithIoConfiguration(sConfigFileName, deviceDocument.GetDeviceElement());

                return (int)UpDownloader.ErrorCode.NoError;
            }
            #endregion

            #region Irm CPU
            if (deviceDocument.DeviceCategory == "controllerirm")
            {
                // Get the path of Configuration.cfg
                string sConfigFileName = Path.GetDirectoryName(s5HwFileName);
                IrmCpuFilesGenerator generator = new IrmCpuFilesGenerator();
                generator.UpdateConfigurationWithIoConfiguration(sConfigFileName, deviceDocument.GetDeviceElement());

                return (int)UpDownloader.ErrorCode.NoError;
            }
            #endregion

            // No original document is passed, so this check returns NoError.
            var usUploadError = IsNewDocCompatibleWithOriginal(deviceDocument, null);
            if (usUploadError != (int)UpDownloader.ErrorCode.NoError)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, "Error : (step 6) device type is not compatible with the type precedently defined (this can happen with uploading RIO files.");
                return usUploadError;
            }

            usUploadError = UpdateXmlDocumentWithIOHandlingSettings(deviceDocument, s5HwFileName, dbxFileName, objectManager);
            // IoSettingsNotFoundInDBx is not treated as a failure; processing goes on and that
            // code can still be the final return value.
            if ((usUploadError != (int)UpDownloader.ErrorCode.NoError) && (usUploadError != (int)UpDownloader.ErrorCode.IoSettingsNotFoundInDBx))
            {
                if (usUploadError == (int)UpDownloader.ErrorCode.UploadCancelledByUser)
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info : (step 7) upload device settings and DBx cancelled by user (Error : {0}).", usUploadError));
                }
                else
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : (step 7) unable to upload the DBx (Error : {0}).", usUploadError));
                }
                return usUploadError;
            }

            #endregion

            // Update the XML document from Onboard.device ini file
            UpdateXmlDocumentFromOnboardInfo(onboardIoFileName, deviceDocument, objectManager);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 12) Update General Info (FW Version , MAC Address).");

            // Update the XML document from SCFG
            int usUpdateError = UpdateXmlDocumentFromConfigFiles(deviceDocument, cfgFileName, objectManager);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 13) Update General Info (FW Version , MAC Address).");

            UpdateXmlDocumentWithOriginalServiceKeySettings(deviceDocument, null);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, "Verbose : (step 14) Service Key attribut from original document.");

            // A non-zero result from the config-file update takes precedence over the DBx result.
            if (usUpdateError != 0)
            {
                return usUpdateError;
            }
            else
            {
                return usUploadError;
            }
        }
        #endregion

        /// <summary>
        /// Lighter upload that fetches only the device settings, with no DBx, SCFG or onboard info
        /// and no merge with an open document. It returns either the ready PCD.saiadev document or
        /// one converted from the temp .5hw copy.
        /// </summary>
        public int UploadDeviceSettings(string sDeviceFilePath, LanverexObjectManager objectManager, IWin32Window ownerForm, HelpManager helpManager, out DevDocument deviceDocument)
        {
            deviceDocument = null;
            if (!File.Exists(sDeviceFilePath))
            {
                return (int)UpDownloader.ErrorCode.FileNotFound;
            }



            // Copying 5hw into temporary directory
            string sTempIniDeviceFilePath = string.Empty;
            try
            {
                // File.Copy with overwrite set replaces a temp copy left by an earlier call.
                sTempIniDeviceFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
                File.Copy(sDeviceFilePath, sTempIniDeviceFilePath, true);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to copy the *5hw into temp directory ({0}).", ex.Message));
                return (int)UpDownloader.ErrorCode.CannotCopy5hwFile;
            }

            // Uploading the 5hw into temporary directory
            int usUploadError = UpDownloader.UploadDeviceSettings(sTempIniDeviceFilePath);
            // Any non-zero uploader code is passed back to the caller unchanged.
            if (usUploadError != 0)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to upload the device settings (Error : {0}).", usUploadError.ToString()));
                return usUploadError;
            }

            // Check if device has been uploaded
            // In this case no need to open ini file
            try
            {
                // A ready device document ends the method here with NoError and skips the .5hw
                // conversion entirely; exceptions fall through to the conversion below.
                string sDeviceDoc = Path.Combine(Path.Combine(Path.GetTempPath(), "SBC"), "PCD.saiadev");
                if (File.Exists(sDeviceDoc))
                {
                    DevDocument devDoc = new DevDocument(objectManager);
                    string sError;
                    if (devDoc.Open(sDeviceDoc, out sError))
                    {
                        deviceDocument = devDoc;
                        deviceDocument.IsModified = true;
                        return (int)UpDownloader.ErrorCode.NoError;
                    }
                }
            }
            catch
            {
            }

            // Create XML Document form INI ini file
            bool bPCDTypeNotSupported = false;
            SPM5hwToLanverexXml spm5hwToSaiaXml = new SPM5hwToLanverexXml(objectManager);
            // ini file --> xml file
            deviceDocument = spm5hwToSaiaXml.GetXmlDocumentFromSettingsFile(sTempIniDeviceFilePath, string.Empty, ownerForm, helpManager, out bPCDTypeNotSupported);
            // On conversion failure the temp copy is deleted, and a delete failure is only traced,
            // so the conversion error code is still what gets returned.
            if (deviceDocument == null)
            {
                try
                {
                    File.Delete(sTempIniDeviceFilePath);
                }
                catch (System.Exception exception)
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Unable to delete temporary Ini device file ({0}).", exception.Message));
                }

                if (bPCDTypeNotSupported == true)
                {
                    return (int)UpDownloader.ErrorCode.DeviceTypeNotSupported;
                }
                else
                {
                    return (int)UpDownloader.ErrorCode.CannotOpenXMLDevice;
                }
            }

            return (int)UpDownloader.ErrorCode.NoError;
        }


        #region Private Functions

        #region Upload Tools
        private bool SupportIOHandling(DevDocument deviceDocument)
        {
            // Points DevTool at this document's device element. The result is true only when the
            // device's own slot ("this"/"this") defines a mediamapping property category.
            DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();
            if (DevTool.IsPropertyCategoryDefined("this", "this", "mediamapping") == false)
            {
                // Does not support IO Handling
                return false;
            }
            return true;
        }
        #endregion

        #region Upload DBX files Tools
        /// <summary>
        /// Update the XmlDocument with the IOHandling binary file.
        /// </summary>
        private int UpdateXmlDocumentWithIOHandlingSettings(DevDocument deviceDocument, string sIniDeviceFilePath, string sIOHandlingBinFilePath, LanverexObjectManager objectManager)
        {
            // DBxReader reads the module list from the binary with the .5hw as context. A null or
            // empty list gives IoSettingsNotFoundInDBx, which both upload methods accept as a
            // non-fatal result.
            DBxReader dbxReader = new DBxReader();
            List<ModuleConfiguration> moduleConfigurationList = dbxReader.OpenAndRead(sIOHandlingBinFilePath, sIniDeviceFilePath);
            if (moduleConfigurationList == null || moduleConfigurationList.Count == 0)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, "Info : no IO handling data found in DBx");
                return (int)UpDownloader.ErrorCode.IoSettingsNotFoundInDBx;
            }

            // DevTool is pointed at this document so that the slot paths used below resolve inside
            // it.
            DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();

            // Update the XML document with the modules' settings found in the DBx file.
            bool bErrors = true;
            // sProperty changes during the loop: an Expansion entry appends ".expansion.slots", so
            // IOSlot entries after it resolve inside the expansion. For example, slot 2 gives
            // "onboardslots.slot2" before an Expansion entry and
            // "onboardslots.expansion.slots.slot2" after it, so the order of the list matters.
            string sProperty = "onboardslots";
            string sObjectOnboard = "onboardio";

            XmlNode objectNode;
            foreach (ModuleConfiguration mc in moduleConfigurationList)
            {
                SlotTypes slotType = mc.slotType;
                switch (slotType)
                {
                    case SlotTypes.OnboardIO:
                        {
                            // Slot numbers map directly into the path; for example, an onboard
                            // module with board slot 3 is looked up as "onboardio.slot3".
                            string sPropertyNode = string.Format("{0}.slot{1}", sObjectOnboard, mc.usBoardSlotNumber.ToString());
                            objectNode = DevTool.GetSlotObject(sPropertyNode);
                            // A missing slot is traced and clears bErrors. The break leaves only
                            // the switch, so the loop goes on with the next module.
                            if (objectNode == null)
                            {
                                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Object node '{0}' not found.", sPropertyNode));
                                bErrors = false;
                                break;
                            }

                            if (DevTool.GetSlotContents(sPropertyNode) != mc.sModuleIndentifier)
                            {
                                // The object in DBx file is not the same object than in the PG5 configuration.
                                // Update the device declaration with the object found in the DBx file 
                                // e.g. onboardio.D1 declaration is AL_16DI_A0 in PG5 configuration and 
                                // AL_12I_12DISWITCH in the DBx file
                                // set onboardio.D1 declaration to AL_12I_12DISWITCH
                                objectManager.SetObjectInSlotNode(objectNode, mc.sModuleIndentifier);
                            }

                            // A new script manager is used for each module. It loads the script
                            // source registered for the DBx module identifier, so it runs after
                            // any object replacement above, and its result is ANDed into bErrors.
                            IOHandlingFromDBxScriptManager scriptManager = new IOHandlingFromDBxScriptManager();
                            scriptManager.SetIOHandlingFromDBxScript(objectManager.GetIOHandlingFromDBxScriptSource(mc.sModuleIndentifier));
                            bErrors &= scriptManager.Run(deviceDocument.GetDeviceElement(), (XmlElement)objectNode, mc);
                            break;
                        }
                    case SlotTypes.IOSlot:
                        {
                            // Uses the current sProperty, which is "onboardslots" until an
                            // Expansion entry has been processed.
                            string sPropertyNode = string.Format("{0}.slot{1}", sProperty, mc.usBoardSlotNumber.ToString());

                            objectNode = DevTool.GetSlotObject(sPropertyNode);
                            if (objectNode == null)
                            {
                                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Object node '{0}' not found.", sPropertyNode));
                                bErrors = false;
                                break;
                            }

                            if (DevTool.GetSlotContents(sPropertyNode) != mc.sModuleIndentifier)
                            {
                                // The object in DBx file is not the same object than in the PG5 configuration.
                                // Update the device declaration with the object found in the DBx file 
                                // e.g. onboardio.D1 declaration is AL_16DI_A0 in PG5 configuration and 
                                // AL_12I_12DISWITCH in the DBx file
                                // set onboardio.D1 declaration to AL_12I_12DISWITCH
                                objectManager.SetObjectInSlotNode(objectNode, mc.sModuleIndentifier);
                            }

                            IOHandlingFromDBxScriptManager scriptManager = new IOHandlingFromDBxScriptManager();
                            scriptManager.SetIOHandlingFromDBxScript(objectManager.GetIOHandlingFromDBxScriptSource(mc.sModuleIndentifier));
                            bErrors &= scriptManager.Run(deviceDocument.GetDeviceElement(), (XmlElement)objectNode, mc);
                            break;
                        }
                    case SlotTypes.Socket:
                        {
                            string sSocketProperty;
                            // Maps board slot numbers 0 to 6 to socket names; for example, 4 gives
                            // "onboardcomms.socketB1". Any other number leaves an empty name,
                            // which is traced as an error, and that module is skipped.
                            switch (mc.usBoardSlotNumber)
                            {
                                case 0:
                                    sSocketProperty = "onboardcomms.socketA";
                                    break;
                                case 1:
                                    sSocketProperty = "onboardcomms.socketA1";
                                    break;
                                case 2:
                                    sSocketProperty = "onboardcomms.socketA2";
                                    break;
                                case 3:
                                    sSocketProperty = "onboardcomms.socketB";
                                    break;
                                case 4:
                                    sSocketProperty = "onboardcomms.socketB1";
                                    break;
                                case 5:
                                    sSocketProperty = "onboardcomms.socketB2";
                                    break;
                                case 6:
                                    sSocketProperty = "onboardcomms.socketC";
                                    break;
                                default:
                                    sSocketProperty = String.Empty;
                                    break;
                            }

                            if (String.IsNullOrEmpty(sSocketProperty) == true)
                            {
                                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : Board slot number '{0}' is not corresponding to a socket name.", mc.usBoardSlotNumber.ToString()));
                                bErrors = false;
                                break;
                            }

                            // From here a socket module is handled like an IO slot: find the node,
                            // replace the object if its identifier differs, then run its DBx
                            // script.
                            objectNode = DevTool.GetSlotObject(sSocketProperty);
                            if (objectNode == null)
                            {
                                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Object node '{0}' not found.", sSocketProperty));
                                bErrors = false;
                                break;
                            }

                            if (DevTool.GetSlotContents(sSocketProperty) != mc.sModuleIndentifier)
                            {
                                // The object in DBx file is not the same object than in the PG5 configuration.
                                // Update the device declaration with the object found in the DBx file 
                                // e.g. onboardio.D1 declaration is AL_16DI_A0 in PG5 configuration and 
                                // AL_12I_12DISWITCH in the DBx file
                                // set onboardio.D1 declaration to AL_12I_12DISWITCH
                                objectManager.SetObjectInSlotNode(objectNode, mc.sModuleIndentifier);
                            }

                            IOHandlingFromDBxScriptManager scriptManager = new IOHandlingFromDBxScriptManager();
                            scriptManager.SetIOHandlingFromDBxScript(objectManager.GetIOHandlingFromDBxScriptSource(mc.sModuleIndentifier));
                            bErrors &= scriptManager.Run(deviceDocument.GetDeviceElement(), (XmlElement)objectNode, mc);
                            break;
                        }
                    case SlotTypes.Expansion:
                        // The expansion object is looked up, and if needed replaced, only when its
                        // contents differ from the DBx identifier. If the node is missing, the
                        // break comes before the suffix is appended, so later IOSlot entries stay
                        // at the base "onboardslots" level.
                        if (DevTool.GetSlotContents(sProperty + ".expansion") != mc.sModuleIndentifier)
                        {
                            XmlNode onNode = DevTool.GetSlotObject(sProperty + ".expansion");
                            if (onNode == null)
                            {
                                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Expansion object node '{0}' not found.", sProperty + ".expansion"));
                                bErrors = false;
                                break;
                            }

                            objectManager.SetObjectInSlotNode(onNode, mc.sModuleIndentifier);
                        }

                        // A second Expansion entry would look for its object under
                        // "onboardslots.expansion.slots.expansion", because the suffix builds on
                        // the current value.
                        sProperty += ".expansion.slots";
                        break;
                }
            }

            // Update the device from DBx files
            if (dbxReader.PeripheralAddressDefType == PeripheralAddressDefinitionType.auto)
            {
                DevTool.SetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition", "auto");
            }
            else
            {
                DevTool.SetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition", "userdef");
            }
            // Base addresses are recalculated from 0 after every slot object has been settled, so
            // that module replacements above are taken into account.
            deviceDocument.UpdateBaseAddresses(deviceDocument.GetDeviceElement(), 0);
            return (int)UpDownloader.ErrorCode.NoError;
        }
        #endregion

        #region Update PG5 to actual Configuration

        private void UpdateUploadedDeviceWithCurrentIOHandling(DevDocument deviceDocument, DevDocument originalDevDocument)
        {
            // The DevDocument decides whether the original's IO modules can be applied to the
            // uploaded device; if not, the uploaded IO config is left as it is.
            if (deviceDocument.UploadedDeviceCanBeUpdatedWithIOModules(originalDevDocument, false) == false)
            {
                return;
            }
            deviceDocument.UpdateWithCurrentIOConfig(originalDevDocument);
        }
        #endregion

        #region Check Validity
        private int IsNewDocCompatibleWithOriginal(DevDocument deviceDocument, DevDocument originalDevDocument)
        {
            // With no original document there is nothing to compare, so any upload is accepted.
            if (originalDevDocument == null)
            {
                return (int)UpDownloader.ErrorCode.NoError;
            }

            // smartrio and ethernetrio count as one RIO group. A mismatch only occurs between a
            // RIO and a non-RIO category; smartrio against ethernetrio, for example, passes.
            bool bNewRIOIm350 = (deviceDocument.DeviceCategory == "controllersmartrio" || deviceDocument.DeviceCategory == "controllerethernetrio");
            bool bOldRIOIm350 = (originalDevDocument.DeviceCategory == "controllersmartrio" || originalDevDocument.DeviceCategory == "controllerethernetrio");
            if (bOldRIOIm350 != bNewRIOIm350)
            {
                // The code names the side that is RIO: IncoherentRIOTypeIM350 when the new upload
                // is RIO and the original is not, and IncoherentTypeIM350 in the reverse case.
                if (bNewRIOIm350)
                {
                    return (int)UpDownloader.ErrorCode.IncoherentRIOTypeIM350;
                }
                else
                {
                    return (int)UpDownloader.ErrorCode.IncoherentTypeIM350;
                }
            }

            return (int)UpDownloader.ErrorCode.NoError;
        }
        #endregion

        #region Update Xml Document
        private int UpdateXmlDocumentFromConfigFiles(DevDocument deviceDocument, string sSCFGPathTemp, LanverexObjectManager objectManager)
        {
            // The converter needs the object manager to resolve objects; its error code is
            // returned unchanged, with 0 meaning success.
            SCFGToXml scfgToXml = new SCFGToXml();
            scfgToXml.ObjectManager = objectManager;
            return scfgToXml.UpdateDevice(deviceDocument, sSCFGPathTemp);
        }
        #endregion

        private void UpdateXmlDocumentWithOriginalMediaMappingSymbols(DevDocument devDocument, DevDocument originalDevDocument, bool keepMediaMappingSettings)
        {
            // Copies media-mapping object IDs, and optionally the address and symbol settings,
            // from the original document to matching media mappings in the uploaded one. A null
            // original leaves the document unchanged.
            if (originalDevDocument == null)
            {
                return;
            }

            // After the loop the filter reads Category[@name='mediamapping0' or
            // @name='mediamapping1' or @name='mediamapping2' or @name='mediamapping3'], limited to
            // slots in the onboardio and onboardslots categories.
            StringBuilder sb = new StringBuilder("//SlotList/Category[@name='onboardio' or @name='onboardslots']//Slot/Object/PropertyList/Category[");
            string xPath;

            for (int i = 0; i < 4; i++)
            {
                if (i != 0)
                {
                    sb.Append(" or ");
                }
                sb.AppendFormat("@name='mediamapping{0}'", i.ToString());
            }
            sb.Append("]");
            xPath = sb.ToString();

            XmlNodeList mediaMappingNodes = devDocument.XmlDoc.SelectNodes(xPath);
            // The original root's current object ID is carried onto the uploaded root before
            // object IDs are reassigned below.
            DevTool.SetCurrentObjectID((XmlNode)devDocument.XmlDoc["LanverexObjectData"], DevTool.GetCurrentObjectID((XmlNode)originalDevDocument.XmlDoc["LanverexObjectData"]));
            foreach (XmlNode mediaMappingNode in mediaMappingNodes)
            {
                // The parent chain is media-mapping Category, then PropertyList, then Object, then
                // Slot, then slot Category; it is used to rebuild an equivalent path in the
                // original document.
                XmlNode objectNode = mediaMappingNode.ParentNode.ParentNode;
                XmlNode slotNode = objectNode.ParentNode;
                XmlNode categoryNode = slotNode.ParentNode;

                string sCategoryName = mediaMappingNode.Attributes["name"].Value;
                // The index is the last character of the category name; for example,
                // "mediamapping2" gives '2', which selects items such as numbermedia2 and
                // typemedia2.
                char sIndex = sCategoryName[sCategoryName.Length - 1];

                XmlNode uploadedNumberMedia = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='numbermedia{0}']", sIndex));
                // Mappings without a numbermedia item are skipped. The symbols item name is built
                // from the typemedia value; for example, a typemedia1 value of X selects
                // "Xsymbols1".
                if (uploadedNumberMedia != null)
                {
                    XmlNode uploadedTypeMedia = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='typemedia{0}']", sIndex));
                    XmlNode uploadedSymbolsMedia = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='{1}symbols{0}']", sIndex, uploadedTypeMedia.FirstChild.Value));
                    XmlNode uploadedDirectionMediaMapping = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='directionmediamapping{0}']", sIndex));

                    sb = new StringBuilder();
                    sb = sb.AppendFormat("//SlotList/Category[@name='{0}']", categoryNode.Attributes["name"].Value);
                    // Slots that carry a baseaddress attribute are matched in the original by
                    // address, and all others by name.
                    if (slotNode.Attributes["baseaddress"] == null)
                        sb = sb.AppendFormat("/Slot[@name='{0}']", slotNode.Attributes["name"].Value);
                    else
                        sb = sb.AppendFormat("/Slot[@baseaddress='{0}']", slotNode.Attributes["baseaddress"].Value);
                    sb = sb.AppendFormat("/Object/PropertyList/Category[@name='{0}'", sCategoryName);
                    // The original mapping must match the uploaded one on direction, media count
                    // and media type, as well as on category and slot.
                    sb = sb.AppendFormat(" and Item[@name='directionmediamapping{0}' and .='{1}']", sIndex, uploadedDirectionMediaMapping.FirstChild.Value);
                    sb = sb.AppendFormat(" and Item[@name='numbermedia{0}' and .='{1}']", sIndex, uploadedNumberMedia.FirstChild.Value);
                    sb = sb.AppendFormat(" and Item[@name='typemedia{0}' and .='{1}']", sIndex, uploadedTypeMedia.FirstChild.Value);
                    sb.Append("]");
                    xPath = sb.ToString();
                    // 2012/11/08
                    XmlNodeList originalMediaMapping = originalDevDocument.XmlDoc.SelectNodes(xPath);
                    // Only a single unambiguous match is used; zero matches or several matches
                    // leave the uploaded mapping unchanged.
                    if (originalMediaMapping.Count == 1)
                    {
                        // 2012/11/08
                        String mediaObjectId = DevTool.GetObjectId((XmlNode)devDocument.XmlDoc["LanverexObjectData"], originalMediaMapping[0].ParentNode.ParentNode, true);
                        DevTool.SetObjectId(null, objectNode, mediaObjectId);

                        // The media address, base symbols, and the type-specific symbols and
                        // address items are copied from the original only when the caller asks for
                        // it.
                        if (keepMediaMappingSettings)
                        {
                            // 2013/05/13
                            XmlNode originalAddressMedia = originalMediaMapping[0].SelectSingleNode(String.Format("Item[@name='addressmedia{0}']", sIndex));
                            XmlNode newAddressMedia = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='addressmedia{0}']", sIndex));
                            originalAddressMedia = originalMediaMapping[0].SelectSingleNode(String.Format("Item[@name='addressmedia{0}']", sIndex));
                            // An empty original address becomes an empty string in the uploaded
                            // document, instead of keeping the uploaded value.
                            if (originalAddressMedia.FirstChild == null)
                            {
                                newAddressMedia.FirstChild.Value = string.Empty;
                            }
                            else
                            {
                                newAddressMedia.FirstChild.Value = originalAddressMedia.FirstChild.Value;
                            }

                            XmlNode uploadedBaseSymbols = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='basesymbols{0}']", sIndex));
                            XmlNode originalBaseSymbols = originalMediaMapping[0].SelectSingleNode(String.Format("Item[@name='basesymbols{0}']", sIndex));
                            uploadedBaseSymbols.FirstChild.Value = originalBaseSymbols.FirstChild.Value;

                            uploadedSymbolsMedia = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='{1}symbols{0}']", sIndex, uploadedTypeMedia.FirstChild.Value));
                            XmlNode originalSymbolsMedia = originalMediaMapping[0].SelectSingleNode(String.Format("Item[@name='{1}symbols{0}']", sIndex, uploadedTypeMedia.FirstChild.Value));
                            uploadedSymbolsMedia.FirstChild.Value = originalSymbolsMedia.FirstChild.Value;

                            XmlNode uploadedAddressMedia = mediaMappingNode.SelectSingleNode(String.Format("Item[@name='{1}address{0}']", sIndex, uploadedTypeMedia.FirstChild.Value));
                            XmlNode originalAddressMedia2 = originalMediaMapping[0].SelectSingleNode(String.Format("Item[@name='{1}address{0}']", sIndex, uploadedTypeMedia.FirstChild.Value));
                            uploadedAddressMedia.FirstChild.Value = originalAddressMedia2.FirstChild.Value;
                        }
                    }
                }
            } // foreach (XmlNode mediaMappingNode in mediaMappingNodes)
        }

        private void UpdateXmlDocumentWithOriginalEthernetRIOConfig(DevDocument devDocument, DevDocument originalDevDocument)
        {
            if (originalDevDocument == null)
            {
                return;
            }

            // Only the first ethernetrionetwork item under an ethernet slot is considered, in both
            // documents.
            var uploadedEthernetRIONetworkConfigNode = devDocument.XmlDoc.SelectSingleNode("//Slot[@name='ethernet']/Object/PropertyList/Category/Item[@name='ethernetrionetwork']");
            if (uploadedEthernetRIONetworkConfigNode != null)
            {
                var originalEthernetRIONetworkConfigNode = originalDevDocument.XmlDoc.SelectSingleNode("//Slot[@name='ethernet']/Object/PropertyList/Category/Item[@name='ethernetrionetwork']");
                // The value is copied only when both items exist and the uploaded item already has
                // a text node to overwrite.
                if ((originalEthernetRIONetworkConfigNode != null) && (uploadedEthernetRIONetworkConfigNode.FirstChild != null))
                {
                    uploadedEthernetRIONetworkConfigNode.FirstChild.Value = originalEthernetRIONetworkConfigNode.FirstChild.Value;
                }
            }
        }

        private void UpdateXmlDocumentWithOriginalODMSettings(DevDocument deviceDocument, DevDocument originalDevDocument)
        {
            if (originalDevDocument == null)
            {
                return;
            }

            // Update the InitOpenDataMode value.
            XmlNode uploadedInitOpenDataModeNode = deviceDocument.XmlDoc.SelectSingleNode("//Slot[@name='http']/Object/PropertyList/Category[@name='opendatamode']/Item[@name='initopendatamode']");
            if (uploadedInitOpenDataModeNode != null)
            {
                XmlNode originalInitOpenDataModeNode = originalDevDocument.XmlDoc.SelectSingleNode("//Slot[@name='http']/Object/PropertyList/Category[@name='opendatamode']/Item[@name='initopendatamode']");
                if ((originalInitOpenDataModeNode != null) && (uploadedInitOpenDataModeNode.FirstChild != null))
                {
                    uploadedInitOpenDataModeNode.FirstChild.Value = originalInitOpenDataModeNode.FirstChild.Value;
                }
            }

            // Update the TelegramReadingTimeout value.
            uploadedInitOpenDataModeNode = deviceDocument.XmlDoc.SelectSingleNode("//Slot[@name='http']/Object/PropertyList/Category[@name='opendatamode']/Item[@name='telegramreadingtimeout']");
            if (uploadedInitOpenDataModeNode != null)
            {
                XmlNode originalInitOpenDataModeNode = originalDevDocument.XmlDoc.SelectSingleNode("//Slot[@name='http']/Object/PropertyList/Category[@name='opendatamode']/Item[@name='telegramreadingtimeout']");
                if ((originalInitOpenDataModeNode != null) && (originalInitOpenDataModeNode.FirstChild != null))
                {
                    uploadedInitOpenDataModeNode.FirstChild.Value = originalInitOpenDataModeNode.FirstChild.Value;
                }
            }
        }

        private void UpdateXmlDocumentWithOriginalNetworkgroupsSettings(DevDocument deviceDocument, DevDocument originalDevDocument)
        {
            if (originalDevDocument == null)
            {
                return;
            }

            // Each networkgroups item under an ethernet slot is matched with the one in the
            // original whose Object has the same name attribute.
            foreach (XmlNode networkgroupsNode in (IEnumerable)deviceDocument.XmlDoc.SelectNodes("//Slot[@name='ethernet']/Object/PropertyList/Category/Item[@name='networkgroups']"))
            {
                // Item, then Category, then PropertyList, then Object: the third parent is the
                // object whose name identifies the module.
                XmlNode objectSlotNode = networkgroupsNode.ParentNode.ParentNode.ParentNode;

                XmlNode otherNetworkgroupsNode = originalDevDocument.XmlDoc.SelectSingleNode(string.Format("//Slot[@name='ethernet']/Object[@name='{0}']/PropertyList/Category/Item[@name='networkgroups']", (object)objectSlotNode.Attributes["name"].Value));
                if (otherNetworkgroupsNode != null && networkgroupsNode.FirstChild != null)
                {
                    // An original item without text resets the uploaded value to "0;0"; uploaded
                    // items without a text node are left as they are.
                    if (otherNetworkgroupsNode.FirstChild == null)
                    {
                        networkgroupsNode.FirstChild.Value = "0;0";
                    }
                    else
                    {
                        networkgroupsNode.FirstChild.Value = otherNetworkgroupsNode.FirstChild.Value;
                    } // if (otherNetworkgroupsNode.FirstChild == null)...
                } // if (otherNetworkgroupsNode != null)...
            } // foreach (XmlNode networkgroupsNode in (IEnumerable)deviceDocument.XmlDoc.SelectNodes("//Slot[@name='ethernet']/Object/PropertyList/Category/Item[@name='networkgroups']"))...
        }

        private void UpdateXmlDocumentFromOnboardInfo(string sInfoDeviceFilePathTemp, DevDocument deviceDocument, LanverexObjectManager objectManager)
        {
            // The onboard info file is parsed as an ini file and turned into XML so that the
            // szFWVersion and MACAddress entries can be selected by name.
            IniFile ini = new IniFile();
            ini.Read(sInfoDeviceFilePathTemp);
            XmlDocument xmldoc = ini.IniFile2XML();

            XmlNode firmWareVersionIni = xmldoc.SelectSingleNode("//entry[@name='szFWVersion']");
            XmlNode macAddressIni = xmldoc.SelectSingleNode("//entry[@name='MACAddress']");

            string sFW = string.Empty;
            if (firmWareVersionIni != null)
            {
                sFW = firmWareVersionIni.FirstChild.Value;
            }

            // Get the controller firmware version.
            VersionEx currentFirmwareVersion;
            if (sFW != string.Empty)
            {
                try
                {
                    currentFirmwareVersion = VersionEx.Parse(sFW, '.');
                }
                catch
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, "Info : unable to get frimware version.");
                    currentFirmwareVersion = VersionEx.Zero;
                }
            }
            else
            {
                currentFirmwareVersion = VersionEx.Zero;
            }

            // Less than 0.0.0.0.1 means that the firmware will not appear in the "input" XmlNode
            // since the minimum value is 0.0.0.0.1 on the deviceconfiguration.xml file.
            if (currentFirmwareVersion == VersionEx.Zero)
            {
                currentFirmwareVersion = new VersionEx(0, 0, 0, 1);
            }
            XmlNode node;

            // Search the template firmware version with the device name.
            XmlNode templateFirmwareVersion = objectManager.GetTemplateNodeFirmwareVersion(deviceDocument.DeviceName);
            // When the object manager has a firmware-version template for this device name, the
            // code picks the template entry at or below the controller's firmware version, and the
            // entry above it.
            if (templateFirmwareVersion != null)
            {
                XmlNodeList stringItemNodes = templateFirmwareVersion.SelectSingleNode("Item/StringList").SelectNodes("StringItem");
                // The minimum starts at the first entry, so a controller version below every entry
                // still gets the lowest one as its minimum.
                string sMinVer = stringItemNodes[0].Attributes["value"].Value;
                string sMaxVer = string.Empty;
                int i;

                // Search the 2 minimum and maximum firmware version from the current firmware version.
                for (i = 0; i < stringItemNodes.Count; i++)
                {
                    string sFWValue = stringItemNodes[i].Attributes["value"].Value;
                    VersionEx fwVALValue = VersionEx.Parse(sFWValue, '.');

                    if (currentFirmwareVersion < fwVALValue)
                    {
                        sMaxVer = sFWValue;
                        break;
                    }

                    sMinVer = sFWValue;
                    if (currentFirmwareVersion == fwVALValue)
                    {
                        // An exact match uses the next entry as the maximum; if the match is the
                        // last entry, the maximum stays empty.
                        ++i;
                        if (i >= stringItemNodes.Count)
                        {
                            break;
                        }

                        sMaxVer = stringItemNodes[i].Attributes["value"].Value;
                        break;
                    }
                }

                // Update the device document with the past minimum firmware version
                node = deviceDocument.XmlDoc.SelectSingleNode("//Category[@name='this']/Slot[@name='this']//Category[@name='firmware']/Item[@name='firmwareversion']");
                // A text node is created when the item is empty, because FirstChild would
                // otherwise be null.
                if (node != null)
                {
                    if (node.ChildNodes.Count == 0)
                    {
                        XmlText text = deviceDocument.XmlDoc.CreateTextNode(sMinVer);
                        node.AppendChild(text);
                    }
                    else
                    {
                        node.FirstChild.Value = sMinVer;
                    }
                }

                // Update the device document with the next maximum firmware version
                if (node != null)
                {
                    // maxfirmwareversion is looked up in the same category as firmwareversion, so
                    // it is only updated when firmwareversion was found.
                    node = node.ParentNode.SelectSingleNode("./Item[@name='maxfirmwareversion']");
                }
                if (node != null)
                {
                    if (node.ChildNodes.Count == 0)
                    {
                        XmlText text = deviceDocument.XmlDoc.CreateTextNode(sMaxVer);
                        node.AppendChild(text);
                    }
                    else
                    {
                        node.FirstChild.Value = sMaxVer;
                    }
                }
            }

            string sMAC = string.Empty;
            if (macAddressIni != null)
            {
                sMAC = macAddressIni.FirstChild.Value;
            }

            // An uploaded MAC address is written as it is. Without one, the template default is
            // used; it is looked up by the name of the object three levels above the item.
            node = deviceDocument.XmlDoc.SelectSingleNode("//Category/Slot[@name='ethernet']//Category[@name='general']/Item[@name='mac']");
            if (node != null)
            {
                if (sMAC != string.Empty)
                {
                    node.FirstChild.Value = sMAC;
                }
                else
                {
                    templateFirmwareVersion = objectManager.GetTemplateNode(node.ParentNode.ParentNode.ParentNode.Attributes["name"].Value, "//Category[@name='general']/Item[@name='mac']/Default");
                    node.FirstChild.Value = templateFirmwareVersion.FirstChild.Value;
                }
            }
        }

        private void UpdateXmlDocumentWithOriginalServiceKeySettings(DevDocument deviceDocument, DevDocument originalDevDocument)
        {
            // Only the servicekey value of the device's own options category is copied, and only
            // when the original has a text value for it.
            if (originalDevDocument == null)
            {
                return;
            }

            // Update the ServiceKey value.
            XmlNode uploadedNode = deviceDocument.XmlDoc.SelectSingleNode("//Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category[@name='options']/Item[@name='servicekey']/.");
            if (uploadedNode != null)
            {
                XmlNode originalNode = originalDevDocument.XmlDoc.SelectSingleNode("//Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category[@name='options']/Item[@name='servicekey']/.");
                if ((originalNode != null) && (originalNode.FirstChild != null))
                {
                    uploadedNode.FirstChild.Value = originalNode.FirstChild.Value;
                }
            }
        }

        /// <summary>
        /// Clean temporary files.
        /// </summary>
        /// <param name="sTempIniDeviceFilePath">uploaded .5hw file</param>
        /// <param name="sTempBinaryFilePath">.DBbin file (use to update .5hw file)</param>
        /// <param name="sSCFGPathTemp">ECFG file</param>
        private void CleanTempFile(string sTempIniDeviceFilePath, string sTempBinaryFilePath, string sSCFGPathTemp, string sInfoDeviceFilePathTemp)
        {
            // When an SCFG file was used, the PCD.ECFG4 and PCD.ECFG5 files in the same directory
            // are also removed.
            if (!String.IsNullOrEmpty(sSCFGPathTemp))
            {
                string s = Path.GetDirectoryName(sSCFGPathTemp);
                DelFile(Path.Combine(s, "PCD.ECFG4"));
                DelFile(Path.Combine(s, "PCD.ECFG5"));
            }

            // Null or empty paths, such as a skipped SCFG or onboard file, are ignored by DelFile.
            DelFile(sTempIniDeviceFilePath);
            DelFile(sTempBinaryFilePath);
            DelFile(sSCFGPathTemp);
            DelFile(sInfoDeviceFilePathTemp);

        }

        private void DelFile(string sPath)
        {
            // A null or empty path is skipped. File.Delete does not throw when the file is absent,
            // and any other failure is only logged, so the cleanup goes on with the remaining
            // files.
            if (string.IsNullOrEmpty(sPath))
                return;
            try
            {
                File.Delete(sPath);
            }
            catch (System.Exception ex)
            {
                Program.Log(ex.Message);
            }
        }

        #endregion

    }
}
