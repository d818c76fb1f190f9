using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.ExcelManager;
using ElveRo.PG5.XMLTools;
using ILanguage = ElveRo.PG5.LanguageManagement.ILanguage;

namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    /// <summary>
    ///     Contains the form used for exporting the content of the linkmap
    /// </summary>
    public partial class ExportForm : Form, ILanguage
    {
        #region Fields

        /// <summary>
        ///     Thehelp manager
        /// </summary>
        private readonly HelpManager _helpManager;

        /// <summary>
        ///     The language manager used for this form
        /// </summary>
        private LanguageManager _languageManager;

        /// <summary>
        ///     Contains the file dial document
        /// </summary>
        private readonly DevDocument _document;

        /// <summary>
        ///     Contains the path where the file is default stored
        /// </summary>
        private string _defaultPath;

        #endregion

        #region Constructor

        /// <summary>
        ///     Instantiates a new <see cref="ExportForm" />
        /// </summary>
        /// <param name="document">The document containing the file dial content</param>
        /// <param name="helpManager"> </param>
        public ExportForm(DevDocument document, HelpManager helpManager)
        {
            InitializeComponent();
            _helpManager = helpManager;
            _document = document;
            // This creates _languageManager, which btExport_Click needs for its messages and sheet
            // text.
            SetLanguage();
        }

        #endregion

        #region Private methods

        /// <summary>
        ///     Finds a new unused filename .xls
        /// </summary>
        /// <param name="currFilePath">The current file path</param>
        /// <returns>A unused filename</returns>
        private static string FindUnusedFilename(string currFilePath)
        {
            if (string.IsNullOrEmpty(currFilePath))
                return string.Empty;

            int count = 1;
            string fileNameOnly = Path.GetFileNameWithoutExtension(currFilePath);
            string extension = Path.GetExtension(currFilePath);
            string path = Path.GetDirectoryName(currFilePath);
            string newFileName = currFilePath;

            // " (n)" is appended to the original name, not to the previous attempt. If "Dev.xls"
            // exists, the next tries are "Dev (1).xls", then "Dev (2).xls".
            while (File.Exists(newFileName))
            {
                var tempFileName = string.Format("{0} ({1}){2}", fileNameOnly, count++, extension);
                newFileName = path != null ? Path.Combine(path, tempFileName) : tempFileName;
            }
            return newFileName;
        }

        /// <summary>
        ///     Adds the missing extension
        /// </summary>
        /// <param name="filename">The filename to verify</param>
        /// <returns> The filename with extension</returns>
        private static string AddMissingExtension(string filename)
        {
            // The lower-casing makes ".XLS" count as a match. "a.xlsx" does not match and becomes
            // "a.xlsx.xls".
            return string.IsNullOrEmpty(filename) ? string.Empty : filename.ToLower().EndsWith(".xls") ? filename : string.Format("{0}.xls", filename);
        }

        /// <summary>
        ///     Deletes the file if it exists
        /// </summary>
        /// <param name="filePath">The filepath</param>
        /// <returns>True if the file exists and is deleted;else false</returns>
        private static bool DeleteFileIfExists(string filePath)
        {
            try
            {
                // This returns true when the file is deleted and also when no file existed. It
                // returns false only when deletion throws, for example when another program holds
                // the file open.
                if (File.Exists(filePath)) File.Delete(filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Determines if the current loaded document contains mediamapping slots
        /// </summary>
        /// <returns>True if there is atleast one slot which accepts mediamapping, false otherwise</returns>
        private bool UsesMediaMapping()
        {
            // Resets the shared static root that FillTable also sets, before querying the slots.
            DevTool.xDeviceRoot = _document.GetDeviceElement();
            var mediaMappingSlots = new List<XmlNode>();
            DevTool.GetMediaMappingSlotList(ref mediaMappingSlots);

            return mediaMappingSlots.Count > 0;
        }

        /// <summary>
        /// Determines if the document contains memory (VMEM) slots.  
        /// </summary>
        private bool HasMemorySlots()
        {
            DevTool.xDeviceRoot = _document.GetDeviceElement();
            Dictionary<string, string> modules = DevTool.GetMemoryModules();

            // A null result counts as no memory modules.
            return modules != null && modules.Count > 0;
        }


        /// <summary>
        ///     Sets all the check boxes their checked state
        /// </summary>
        /// <param name="state">The checked state</param>
        private void SetCheckBoxes(bool state, bool childState, bool memState)
        {
            chkMemory.Checked = memState;
            chkIOSymbols.Checked = state;
            chkAddresses.Checked = childState;
            chkComments.Checked = childState;
            chkTags.Checked = childState;
        }

        /// <summary>
        ///     Enables/disable the check boxes depending on the specified parameter
        /// </summary>
        /// <param name="enable">True to enable them, false to disable them</param>
        /// <param name="childEnable">True to enable the children, false to disable them</param>
        /// <param name="memEnable"> </param>
        private void EnableCheckBoxes(bool enable, bool childEnable, bool memEnable)
        {
            chkMemory.Enabled = memEnable;
            chkIOSymbols.Enabled = enable;
            chkAddresses.Enabled = childEnable;
            chkComments.Enabled = childEnable;
            chkTags.Enabled = childEnable;
        }

        #endregion

        #region Event handling

        /// <summary>
        ///     Handles the load
        /// </summary>
        /// <param name="sender"> The sender</param>
        /// <param name="e"> THe argument</param>
        private void ExportForm_Load(object sender, EventArgs e)
        {
            // Options start enabled and checked only when the device has matching slots. Setting
            // Checked can raise chkIOSymbols_CheckedChanged, which enables the child boxes again
            // from that same state.
            var mediaMappingPresent = UsesMediaMapping();
            var memCheckBoxEnabled = HasMemorySlots();
            EnableCheckBoxes(mediaMappingPresent, mediaMappingPresent, memCheckBoxEnabled);
            SetCheckBoxes(mediaMappingPresent, mediaMappingPresent, memCheckBoxEnabled);

            // The default name is made unique so that a plain Export does not replace an existing
            // file. An empty default name leaves the box empty, and Export then does nothing.
            string filename = AddMissingExtension(_document.GetExportDefaultName());
            _defaultPath = FindUnusedFilename(filename);
            textFilePath.Text = _defaultPath;
        }

        /// <summary>
        ///     Handles the export button pressed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void btExport_Click(object sender, EventArgs e)
        {
            string fileName = textFilePath.Text;
            // The text box is read-only, so it holds only the default path or a name chosen in the
            // save dialog.
            if (string.IsNullOrEmpty(fileName))
                return;

            bool writeStarted = false;

            try
            {
                var table = new List<string[]>();                
                var options = new ExportOptions
                              {
                                  MemorySlots = chkMemory.Checked,
                                  IoSymbols = chkIOSymbols.Checked,
                                  Addresses = chkAddresses.Checked,
                                  Comments = chkComments.Checked,
                                  Tags = chkTags.Checked
                              };

                // This must happen before cancelling the export in case an error is thrown
                _document.FormatExport(table, options);
                
                // Retry is seeded so the first delete attempt runs. Cancel returns from inside the
                // try, so Close below is skipped and the dialog stays open with nothing written.
                DialogResult result = DialogResult.Retry;
                while (DeleteFileIfExists(fileName) == false && result == DialogResult.Retry)
                {
                    result = _languageManager.Show(this, "@Export_FileOpen", fileName,
                                                   "@Export_ErrorTitle", MessageBoxButtons.RetryCancel,
                                                   MessageBoxIcon.Exclamation);
                    if (result != DialogResult.Retry)
                        return;
                }
                writeStarted = true;
                // The using block ends the write even when a step throws; the catch then removes
                // the partly written file.
                using (var excel = new ExcelDataProvider(fileName, Access.Write))
                {
                    string sheetName = _languageManager.GetMessage("@Export_XLSWorkSheet");
                    // The header text is split on commas, so no column title may contain a comma;
                    // it should give one title per table column.
                    string[] header = _languageManager.GetMessage("@Export_XLSHeader").Split(new[] {','});

                    excel.CreateWorkSheet(sheetName, new List<string>(header));
                    excel.WriteData(sheetName, table);
                }
            }
            catch (Exception ex)
            {
                // The return value is ignored, so a file that cannot be deleted stays on disk.
                if (writeStarted)
                    DeleteFileIfExists(fileName);
                _languageManager.Show(this, "@Export_Error", ex.Message,
                                      "@Export_ErrorTitle", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This is reached after success and after an error alike; only cancelling the retry
            // prompt keeps the dialog open.
            Close();
        }

        /// <summary>
        ///     Handles the pressing of the search file button
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void btSearchFile_Click(object sender, EventArgs e)
        {
            // RestoreDirectory puts the process's current directory back once the dialog closes.
            var fileDialog = new SaveFileDialog
                             {
                                 Filter = "Excel Device File (*.xls)|*.xls",
                                 Title = "Enter a filename",
                                 RestoreDirectory = true,
                                 FileName = GetInitialFileName(),
                                 InitialDirectory = GetInitialDirectory()
                             };
            if (fileDialog.ShowDialog() == DialogResult.OK)
                textFilePath.Text = fileDialog.FileName;
            textFilePath.Focus();
        }

        /// <summary>
        ///     Gets the initial filename
        /// </summary>
        /// <returns>The initial file name</returns>
        private string GetInitialFileName()
        {
            string currentPath = !textFilePath.Text.Equals(string.Empty) ? textFilePath.Text : _defaultPath;
            return AddMissingExtension(Path.GetFileName(currentPath));
        }

        /// <summary>
        ///     Gets the initial directory
        /// </summary>
        /// <returns> The initial directory</returns>
        private string GetInitialDirectory()
        {
            string currentPath = !textFilePath.Text.Equals(string.Empty) ? textFilePath.Text : _defaultPath;
            if (currentPath.Equals(string.Empty))
                return string.Empty;

            // Path.GetDirectoryName returns null for a root path, and empty is used instead.
            return Path.GetDirectoryName(currentPath) ?? string.Empty;
        }

        /// <summary>
        ///     Handles the clicking of the help button
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The argument</param>
        private void btHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        ///     Handles the pressing of the F1 button
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="hlpevent">The argument</param>
        private void ExportForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            // Marking the event handled keeps F1 from also reaching the parent form.
            hlpevent.Handled = true;
        }

        /// <summary>
        ///     Shows the online help
        /// </summary>
        private void ShowHelp()
        {
            if (_helpManager == null)
                return;
            _helpManager.ShowTopic(this, @"TPC_ExportDialog");
        }

        /// <summary>
        ///     Handles the changing of the checkboxes checked state
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The argument</param>
        private void chkIOSymbols_CheckedChanged(object sender, EventArgs e)
        {
            // The child boxes follow the IO symbols check, while IO symbols and memory keep their
            // own enabled state. Disabled children keep their checked state, but without IO
            // symbols no mapping rows are written, so they have no effect.
            EnableCheckBoxes(chkIOSymbols.Enabled, chkIOSymbols.Checked, chkMemory.Enabled);
        }
        #endregion

        #region ILanguage methods

        /// <summary>
        ///     Sets the language to all the resources in the screen
        /// </summary>
        public void SetLanguage()
        {
            // The manager is created only once, so repeated calls reuse it.
            if (_languageManager == null)
                _languageManager = new LanguageManager(this);
            _languageManager.SetControlLanguage(this);
        }

        #endregion
    }
}
