using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MadWizard.WinUSBNet;

namespace DumpTool
{
    /// <summary>
    /// The tool's window: it picks a WinUSB device, a template file and a target folder, and runs
    /// one dump at a time on a fresh DumpWorker.
    /// </summary>
    internal class MainForm : Form
    {
        // The device-interface GUID that the controller's WinUSB driver registers. The shipped files
        // don't name it: this one is a placeholder, to be set to the GUID of the driver's .inf.
        private static readonly Guid DeviceInterfaceGuid = new Guid("d9217441-3d44-4313-b60e-28ffad5dd05a");
        private readonly ComboBox _devices = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "DevicePath" };
        private readonly TextBox _configFile = new TextBox { ReadOnly = true, Text = Path.Combine(Application.StartupPath, "DumpTemplates.xml") };
        private readonly TextBox _targetFolder = new TextBox { Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) };
        private readonly ComboBox _templates = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button _start = new Button { Text = "Start" };
        private readonly Button _cancel = new Button { Text = "Cancel" };
        private readonly ProgressBar _progress = new ProgressBar();
        private readonly Label _status = new Label();
        private ConfigLoader _configLoader;
        private DumpWorker _worker;

        internal MainForm()
        {
            Text = "Dump Tool";
            ClientSize = new Size(520, 230);
            AddRow(0, "Device:", _devices, null);
            AddRow(1, "Template file:", _configFile, BrowseConfigFile);
            AddRow(2, "Target folder:", _targetFolder, BrowseTargetFolder);
            AddRow(3, "Template:", _templates, null);
            _start.SetBounds(110, 130, 90, 25);
            _cancel.SetBounds(210, 130, 90, 25);
            _progress.SetBounds(10, 170, 500, 20);
            _status.SetBounds(10, 200, 500, 20);
            Controls.AddRange(new Control[] { _start, _cancel, _progress, _status });
            _start.Click += (s, e) => StartDump();
            // _worker is set only by StartDump, and Cancel is enabled only while a dump runs, so a
            // worker exists whenever this runs.
            _cancel.Click += (s, e) => _worker.CancelAsync();
            // The list holds the USBDeviceInfo objects themselves: DisplayMember shows their
            // DevicePath, and StartDump casts the selected item back.
            _devices.Items.AddRange(USBDevice.GetDevices(DeviceInterfaceGuid));
            if (_devices.Items.Count > 0)
            {
                _devices.SelectedIndex = 0;
            }
            LoadTemplates();
            // Start stays disabled when no device was found, since StartDump needs a selected
            // device.
            SetRunning(false);
        }

        private void AddRow(int row, string caption, Control control, Action browse)
        {
            // Rows are 30 pixels apart from y = 10, so row 3 sits at y = 100.
            int y = 10 + row * 30;
            var label = new Label { Text = caption };
            label.SetBounds(10, y + 3, 95, 20);
            // With a browse button the control is 360 wide and ends at x = 470, which leaves room
            // for the button at x = 475.
            control.SetBounds(110, y, browse == null ? 400 : 360, 23);
            Controls.Add(label);
            Controls.Add(control);
            if (browse != null)
            {
                var button = new Button { Text = "..." };
                button.SetBounds(475, y, 35, 23);
                button.Click += (s, e) => browse();
                Controls.Add(button);
            }
        }

        private void LoadTemplates()
        {
            _configLoader = new ConfigLoader(_configFile.Text);
            _configLoader.LoadConfig();
            _templates.Items.Clear();
            // Entry 0 is the automatic choice, so list entry n is ConfigList entry n - 1.
            _templates.Items.Add("Automatic (by serial number)");
            _templates.Items.AddRange(_configLoader.ConfigList.Select(c => (object)c.NamePattern).ToArray());
            _templates.SelectedIndex = 0;
        }

        private void BrowseConfigFile()
        {
            using (var dialog = new OpenFileDialog { FileName = _configFile.Text, Filter = "Templates (*.xml)|*.xml|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _configFile.Text = dialog.FileName;
                    LoadTemplates();
                }
            }
        }

        private void BrowseTargetFolder()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = _targetFolder.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _targetFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void StartDump()
        {
            USBDevice device;
            try
            {
                // The worker disposes the device after each dump, so every dump opens it anew.
                device = new USBDevice((USBDeviceInfo)_devices.SelectedItem);
            }
            catch (USBException ex)
            {
                // A device that can't be opened leaves the form idle, and no worker is made.
                ShowError(ex.Message);
                return;
            }
            // Each dump gets a new worker with its own handlers, so handlers from an earlier run
            // are never attached twice.
            _worker = new DumpWorker(_configLoader);
            _worker.ProgressChanged += (s, e) =>
            {
                _progress.Value = e.ProgressPercentage;
                _status.Text = (string)e.UserState;
            };
            _worker.RunWorkerCompleted += DumpCompleted;
            SetRunning(true);
            // Template is the list index less one: -1 for automatic by serial number, otherwise
            // the position in ConfigList.
            _worker.RunWorkerAsync(new DumpWorker.DumpWorkerArguments
            {
                Device = device,
                TargetPath = _targetFolder.Text,
                Template = _templates.SelectedIndex - 1,
            });
        }

        private void DumpCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Start is enabled again whatever the outcome: error, cancel or success.
            SetRunning(false);
            if (e.Error != null)
            {
                ShowError(e.Error.Message);
            }
            else if (!e.Cancelled)
            {
                // The bar is forced to 100 only on success; after a cancel, the bar and the status
                // keep their last values.
                _progress.Value = 100;
                _status.Text = "Dump saved in " + _targetFolder.Text;
            }
        }

        private void ShowError(string message)
        {
            _status.Text = message;
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void SetRunning(bool running)
        {
            _start.Enabled = !running && _devices.SelectedItem != null;
            _cancel.Enabled = running;
        }
    }
}
